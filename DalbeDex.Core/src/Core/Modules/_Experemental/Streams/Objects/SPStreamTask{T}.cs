using System;

namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// Простая задача
    /// </summary>
    public abstract class SPStreamTask<T> : SPStreamTask
    {
        #region Переменные

        /// <summary>
        /// Аргументы операции
        /// </summary>
        private readonly T _args;

        #endregion
        #region Конструктор

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public SPStreamTask(SPStream owner, T args, Action<Exception> callback) : base(owner, callback)
        {
            // The args are stored before validation because ValidateArgs may fill in missing
            // values on the same object.
            _args = args;
            ValidateArgs(_args);
        }

        #endregion
        #region Методы

        /// <summary>
        /// Метод выполняет чтение или запись данных
        /// </summary>
        public sealed override void Run()
        {
            try
            {
                // The callback gets null on success and the exception on failure. Because of this,
                // Run only throws if there is no callback or the callback itself throws.
                RunInternal(Owner, _args);
                Callback?.Invoke(null);
            }
            catch (Exception e)
            {
                // A task with no callback rethrows, so the exception reaches the worker thread's
                // own handler and is logged there.
                if (Callback == null)
                    throw;
                Callback(e);
            }
        }


        /// <summary>
        /// Метод выполняет чтение или запись данных
        /// </summary>
        /// <param name="owner">Владелец задачи</param>
        /// <param name="args">Параметры выполнения задачи</param>
        protected abstract void RunInternal(SPStream owner, T args);


        /// <summary>
        /// Метод проверяет валидность аргументов
        /// </summary>
        /// <exception cref="SPException">Если параметры задачи не соответствуют типу задачи</exception>
        /// <param name="args">Аргументы задачи</param>
        protected abstract void ValidateArgs(T args);


        #endregion
        #region Свойства


        /// <summary>
        /// Аргументы задачи
        /// </summary>
        public T Args { get { return _args; } }

        
        #endregion
    }
}
