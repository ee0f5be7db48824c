using DalbeDex.Core.Modules._Experemental.Errors;
using System;
using System.Collections.Generic;
using System.Threading;
using NLog;
using DalbeDex.Core.Threading;

namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// Менеджер обработки задач в потоке FULL_DUPLEX
    /// </summary>
    public class SPStreamTaskManagerFullDuplex : SPStreamTaskManager
    {
        #region Объявления

        
        /// <summary>
        /// Logger для логирования ошибок и исключений
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Список задач на чтение и принятие
        /// </summary>
        private readonly List<SPStreamTask> _tasksRead;


        /// <summary>
        /// Список задач на запись и передачу
        /// </summary>
        private readonly List<SPStreamTask> _tasksWrite;


        /// <summary>
        /// Переменная потока по чтению
        /// </summary>
        private Thread _threadRead;

        /// <summary>
        /// Переменная потока по записи
        /// </summary>
        private Thread _threadWrite;

        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор потока
        /// </summary>
        public SPStreamTaskManagerFullDuplex(SPStream stream, object syncRoot)
            : base(stream, syncRoot)
        {
            // Reads and writes have separate queues, so a write is not held up behind a read that
            // is waiting for data.
            _tasksRead = new List<SPStreamTask>();
            _tasksWrite = new List<SPStreamTask>();

            _threadRead = new Thread(ThreadReadMethod);
            _threadRead.IsBackground = true;
            // Both threads are background threads, so they do not keep the process alive after the
            // main thread exits.
            _threadRead.Start();

            _threadWrite = new Thread(ThreadWriteMethod);
            _threadWrite.IsBackground = true;
            _threadWrite.Start();
        }



        #endregion

        #region Методы

        /// <summary>
        /// Метод, добавляет задачи в менеджер
        /// </summary>
        protected override void AddTaskInternal(SPStreamTask task)
        {
            // Формируем задачи в различные потоки
            if (task.IsWrite)
                _tasksWrite.Add(task);
            else
                _tasksRead.Add(task);
        }

        /// <summary>
        /// Метод останавливает потоки и очищает списки задач
        /// </summary>
        protected override void DisposeInternal()
        {
            if (_threadRead != null)
            {
                // Each thread is stopped through ThreadStopHelper and the field is cleared, so
                // calling DisposeInternal again skips that thread.
                ThreadStopHelper.Stop(ref _threadRead, GetType().Name);
                _threadRead = null;
            }
            if (_threadWrite != null)
            {
                ThreadStopHelper.Stop(ref _threadWrite, GetType().Name);
                _threadWrite = null;
            }
            // Tasks still queued are dropped without running, and their callbacks are never
            // called.
            _tasksRead.Clear();
            _tasksWrite.Clear();
        }


        /// <summary>
        /// Потоковый метод, выполняющий задачи
        /// </summary>
        private void ThreadReadMethod()
        {
            while (true)
            {
                // Выполняем задачу, если нужно то ожидаем
                SPStreamTask task = null;
                // Only the dequeue is done under SyncRoot. The task runs outside the lock, so
                // AddTask is not blocked while I/O is in progress.
                lock (SyncRoot)
                {
                    if (_tasksRead.Count > 0)
                    {
                        // Выбираем метод из обработки
                        task = _tasksRead[0];
                        _tasksRead.RemoveAt(0);
                    }
                }
                // When the queue is empty the thread polls every THREAD_LONG_WAIT milliseconds
                // instead of waiting for a signal.
                if (task == null)
                    Thread.Sleep(THREAD_LONG_WAIT);
                else
                {
                    try
                    {
                        task.Run();
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are caught so one failed task does not end the worker loop.
                        logger.Error(ex, task.GetType().Name);
                    }
                    // Sleep(0) only gives up the rest of the time slice before the next task is
                    // taken.
                    Thread.Sleep(THREAD_SHORT_WAIT);
                }
            }
        }



        /// <summary>
        /// Потоковый метод, выполняющий задачи
        /// </summary>
        private void ThreadWriteMethod()
        {
            while (true)
            {
                // Выполняем задачу, если нужно то ожидаем
                SPStreamTask task = null;
                // This loop works the same way as the read loop, but on the write queue.
                lock (SyncRoot)
                {
                    if (_tasksWrite.Count > 0)
                    {
                        // Выбираем метод из обработки
                        task = _tasksWrite[0];
                        _tasksWrite.RemoveAt(0);
                    }
                }
                if (task == null)
                    Thread.Sleep(THREAD_LONG_WAIT);
                else
                {
                    try
                    {
                        task.Run();
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, task.GetType().Name);
                    }
                    Thread.Sleep(THREAD_SHORT_WAIT);
                }
            }
        }

        #endregion

        #region Свойства


        /// <summary>
        /// Режим работы
        /// </summary>
        public override int Mode { get { return 260; } }


        #endregion
    }


}
