using System;

namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// Базовый родитель задачи
    /// </summary>
    public abstract class SPStreamTask
    {
        #region Переменные

        /// <summary>
        /// Экземпляр потока
        /// </summary>
        private readonly SPStream _owner;

        /// <summary>
        /// Коллбэк для вызова после срабатывания задачи
        /// </summary>
        private readonly Action<Exception> _callback;

        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public SPStreamTask(SPStream owner, Action<Exception> callback)
        {
            // Both values are stored as given. A null callback is allowed and is simply skipped
            // when the task runs.
            _owner = owner;
            _callback = callback;
        }

        #endregion

        #region Методы

        /// <summary>
        /// Метод выполняет задачу
        /// </summary>
        public abstract void Run();

        #endregion

        #region Свойства


        /// <summary>
        /// Свойство Выводит, является ли задача управляющей вываодом
        /// </summary>
        public abstract bool IsWrite { get; }


        /// <summary>
        /// Свойство для получения экземпляра потока
        /// </summary>
        public SPStream Owner { get { return _owner; } }

        
        /// <summary>
        /// Свойство коллбэка для вызова после срабатывания задачи
        /// </summary>
        public Action<Exception> Callback { get { return _callback; } }


        #endregion
    }
}
