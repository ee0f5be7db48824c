using DalbeDex.Core.Modules._Experemental.Streams.Args;
using System;

namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// Менеджер управления задачами для потока
    /// </summary>
    public abstract class SPStreamTaskManager : IDisposable
    {
        #region Константы


        /// <summary>
        /// Константа ожидания при долго паузы
        /// </summary>
        protected const int THREAD_LONG_WAIT = 10;


        /// <summary>
        /// Константа ожидания при короткой паузе
        /// </summary>
        protected const int THREAD_SHORT_WAIT = 0;


        #endregion


        #region Переменные


        /// <summary>
        /// Объект синхронизации
        /// </summary>
        private readonly object _syncRoot;

        /// <summary>
        /// Не обхлодимо, чтобы потом, при диспоузе обрабатывались процессы
        /// </summary>
        private readonly SPStream _stream;


        #endregion


        #region Констркутор


        /// <summary>
        /// Конструктор потока
        /// </summary>
        public SPStreamTaskManager(SPStream stream, object syncRoot)
        {
            _syncRoot = syncRoot;
            _stream = stream;
        }


        #endregion


        #region Методы


        /// <summary>
        /// Метод добавляет задачу на чтения
        /// </summary>
        /// <param name="args">Параметры задачи</param>
        public void Read(SPStreamBlockArgs args)
        {
            // Read and Write create tasks with no callback. Use AddTask with your own task to find
            // out whether it succeeded.
            AddTask(new SPStreamTaskBlockRead(_stream, args, null));
        }


        /// <summary>
        /// Метод добавляет задачу на запись
        /// </summary>
        /// <param name="args">Параметры задачи</param>
        public void Write(SPStreamBlockArgs args)
        {
            AddTask(new SPStreamTaskBlockWrite(_stream, args, null));
        }

        /// <summary>
        /// Метод добавляет задачу
        /// </summary>
        /// <param name="task">Задача</param>
        public void AddTask(SPStreamTask task)
        {
            // AddTask and the worker threads lock the same SyncRoot object, so queue changes never
            // overlap with a dequeue.
            lock (_syncRoot)
            {
                AddTaskInternal(task);
            }
        }


        /// <summary>
        /// Метод добавляет задачу
        /// </summary>
        /// <param name="task">Задача</param>
        protected abstract void AddTaskInternal(SPStreamTask task);


        /// <summary>
        /// Метод ненужных объектов
        /// </summary>
        public void Dispose()
        {
            // Dispose takes the same lock, so no task can be queued while the threads are being
            // stopped.
            lock (_syncRoot)
            {
                DisposeInternal();
            }
        }


        /// <summary>
        /// Метод дополнительной обработки в диспоузе
        /// </summary>
        protected abstract void DisposeInternal();

        
        #endregion


        #region Свойства


        /// <summary>
        /// Свойство объекта синхронизации
        /// </summary>
        protected object SyncRoot { get { return _syncRoot; } }


        /// <summary>
        /// Текущий режим работы
        /// </summary>
        public abstract int Mode { get; }


        #endregion

    }
}
