using System;
using NLog;
using System.Collections.Generic;
using System.Threading;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Threading;

namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// Менеджер обработки задач в потоке HALF_DUPLEX
    /// </summary>
    public class SPStreamTaskManagerHalfDuplex : SPStreamTaskManager
    {
        #region Объявления

        
        /// <summary>
        /// Logger для логирования ошибок и исключений
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Список задач
        /// </summary>
        private readonly List<SPStreamTask> _tasks;


        /// <summary>
        /// Переменная потока
        /// </summary>
        private Thread _thread;


        #endregion


        #region Конструктор


        /// <summary>
        /// Конструктор потока
        /// </summary>
        public SPStreamTaskManagerHalfDuplex(SPStream stream, object syncRoot)
            : base(stream, syncRoot)
        {
            // There is a single queue and a single thread, so reads and writes run strictly one
            // after another in the order they were added.
            _tasks = new List<SPStreamTask>();
            _thread = new Thread(ThreadMethod);
            _thread.IsBackground = true;
            _thread.Start();
        }


        #endregion


        #region Методы
        

        /// <summary>
        /// Добавление задачи в менеджер HD
        /// </summary>
        protected override void AddTaskInternal(SPStreamTask task)
        {
            _tasks.Add(task);
        }

        /// <summary>
        /// Метод останавливает поток обработки задач
        /// </summary>
        protected override void DisposeInternal()
        {
            // Tasks still queued are left in the list without running after the thread is stopped.
            if (_thread != null)
            {
                ThreadStopHelper.Stop(ref _thread, GetType().Name);
                _thread = null;
            }
        }

        /// <summary>
        /// Потоковый метод, выполняющий задачи
        /// </summary>
        private void ThreadMethod()
        {
            while (true)
            {
                // Выполняем задачу, если нужно то ожидаем
                SPStreamTask task = null;
                // Only the dequeue is done under SyncRoot. The task runs outside the lock, so a
                // long read does not block AddTask.
                lock (SyncRoot)
                {
                    if (_tasks.Count > 0)
                    {
                        // Выбираем метод из обработки
                        task = _tasks[0];
                        _tasks.RemoveAt(0);
                    }
                }
                if (task == null)
                    Thread.Sleep(THREAD_LONG_WAIT);
                else
                {
                    try
                    {
                        // Run reports task errors through the callback, so this catch sees
                        // exceptions thrown by the callback itself or by a task without one.
                        task.Run();
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, task.GetType().Name);
                    }
                    // The worker pauses for THREAD_LONG_WAIT when idle and only yields briefly
                    // between tasks.
                    Thread.Sleep(THREAD_SHORT_WAIT);
                }
            }
        }


        #endregion


        #region Свойства


        /// <summary>
        /// Режим работы
        /// </summary>
        public override int Mode { get { return 259; } }


        #endregion
    }
}
