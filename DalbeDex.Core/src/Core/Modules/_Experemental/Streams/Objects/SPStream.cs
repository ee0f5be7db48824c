using DalbeDex.Core.Modules._Experemental.Args;
using DalbeDex.Core.Modules._Experemental.Blocks.Objects;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.SP.Types;
using DalbeDex.Core.Modules._Experemental.Streams.Args;
using System;
using System.Threading;
using Environment = System.Environment;

namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// Родитель потоков данных
    /// </summary>
    public abstract class SPStream : SPObject
    {
        #region Константы


        /// <summary>
        /// Константа по умолчанию для определения, что поток нужно очистить от эха
        /// </summary>
        private const bool DEFAULT_REMOVE_ECHO = false;

        /// <summary>
        /// Константа по умолчанию для определения режима работы потока
        /// </summary>
        private const int DEFAULT_MODE = 259;

        /// <summary>
        /// Константа по умолчанию, определения какое время можно ждать выполнения команды
        /// </summary>
        protected const int DEFAULT_TIMEOUT = 0;
        
        /// <summary>
        /// Константа определения таймаута ожидания при чтении или записи если нет данных
        /// </summary>
        protected const int READ_WRITE_WAIT = 1; // 1 мс это приемлемо для потока

        #endregion


        #region Переменные


        /// <summary>
        /// Объект синхронизации
        /// </summary>
        private readonly object _syncRoot;

        /// <summary>
        /// Свойство таймаута чтения
        /// </summary>
        private readonly SP_ObjectProperty<int> _readTimeout;

        /// <summary>
        /// Свойство таймаута записи
        /// </summary>
        private readonly SP_ObjectProperty<int> _writeTimeout;

        /// <summary>
        /// Свойство события чтения
        /// </summary>
        private readonly SP_ObjectEventProperty _onRead;

        /// <summary>
        /// Свойство события записи
        /// </summary>
        private readonly SP_ObjectEventProperty _onWrite;

        /// <summary>
        /// Менеджер обработки задач
        /// </summary>
        private SPStreamTaskManager _taskManager;


        #endregion


        #region Конструктор


        /// <summary>
        /// Конструктор
        /// </summary>
        public SPStream(SP_Factory factory) : base(factory)
        {
            // The lock object is created first because CreateTaskManager below passes SyncRoot to
            // the manager, and that manager starts its worker thread straight away.
            _syncRoot = new object();
            _readTimeout = RegisterProperty<int>("ReadTimeout", DEFAULT_TIMEOUT);
            _writeTimeout = RegisterProperty<int>("WriteTimeout", DEFAULT_TIMEOUT);
            _onRead = RegisterEventProperty("OnRead", SPStreamModule.ON_READ);
            _onWrite = RegisterEventProperty("OnWrite", SPStreamModule.ON_WRITE);
            // This virtual call runs before any subclass constructor body, so an override must not
            // depend on subclass fields being set yet.
            _taskManager = CreateTaskManager();
        }


        /// <summary>
        /// Метод создает экземпляр нового менеджера задач для обработки задач приема/передачи
        /// </summary>
        protected virtual SPStreamTaskManager CreateTaskManager() { return new SPStreamTaskManagerHalfDuplex(this, SyncRoot); }


        /// <summary>
        /// Деструктор объекта
        /// </summary>
        public override void Dispose()
        {
            // The task manager is disposed after the base object, and the field is set to null so
            // that a second Dispose call does nothing.
            base.Dispose();
            if (_taskManager != null)
            {
                _taskManager.Dispose();
                _taskManager = null;
            }
        }


        #endregion


        #region Методы

        #region Асинхронные методы управления блоками


        /// <summary>
        /// Метод выполняет асинхронно операцию чтения
        /// </summary>
        public virtual void Read(SPStreamBlockArgs args)
        {
            // Once the stream is disposed the manager is null, and Read, Write and AddTask
            // silently ignore the request.
            _taskManager?.Read(args);
        }


        /// <summary>
        /// Метод выполняет асинхронно операцию записи
        /// </summary>
        public virtual void Write(SPStreamBlockArgs args)
        {
            _taskManager?.Write(args);
        }

        /// <summary>
        /// Метод добавляет новую задачу на чтение/запись данных в поток
        /// </summary>
        public void AddTask(SPStreamTask task)
        {
            _taskManager?.AddTask(task);
        }


        #endregion


        #region Синхронные методы управления блоками


        /// <summary>
        /// Метод реализует синхронное чтение из потока. При неудачном чтении возникает TimeoutException.
        /// </summary>
        public byte[] ReadSync(int size)
        {
            // Environment.TickCount wraps around, but the subtraction in int arithmetic still
            // gives the right elapsed time for intervals shorter than about 24 days.
            int startTime = Environment.TickCount;

            byte[] buffer = new byte[size];

            // n counts the bytes still missing. For size 8, reading 3 bytes leaves n at 5, and the
            // next call fills the buffer from offset 3.
            int n = size;
            while (true)
            {
                // Ждем возможности читать и проверяем таймаут
                if (ReadTimeout.Value > 0 && Environment.TickCount - startTime >= ReadTimeout.Value)
                {
                    throw SPErrModule.Timeout("read");
                }

                n -= ReadSync(buffer, size - n, n);
                if (n == 0)
                {
                    return buffer;
                }

                // The pause avoids spinning on the CPU while the source has no data yet.
                Thread.Sleep(READ_WRITE_WAIT);
            }
        }


        /// <summary>
        /// Метод реализует синхронную запись в поток. При неудачной записи выброс TimeoutException.
        /// </summary>
        public void WriteSync(byte[] buffer)
        {
            int startTime = Environment.TickCount;

            // For an empty buffer n starts at 0, so WriteSync returns after one call that writes
            // nothing.
            int n = buffer.Length;
            while (true)
            {
                // Ждем возможности писать и проверяем таймаут
                if (WriteTimeout.Value > 0 && Environment.TickCount - startTime >= WriteTimeout.Value)
                {
                    throw SPErrModule.Timeout("write");
                }

                n -= WriteSync(buffer, buffer.Length - n, n);
                if (n == 0)
                {
                    // Если нужно, очищаем поток от перемешанных данных
                    if (RemoveEcho)
                    {
                        // The echo is as long as the data just written and is read back and
                        // discarded into the same buffer. This read is limited by ReadTimeout, not
                        // WriteTimeout.
                        ReadSync(buffer.Length);
                    }
                    return;
                }

                Thread.Sleep(READ_WRITE_WAIT);
            }
        }


        /// <summary>
        /// Метод реализует синхронное чтение из потока
        /// </summary>
        protected abstract int ReadSync(byte[] buffer, int offset, int size);


        /// <summary>
        /// Метод реализует синхронную запись в поток
        /// </summary>
        protected abstract int WriteSync(byte[] buffer, int offset, int size);


        #endregion

        #endregion

        #region Свойства


        /// <summary>
        /// Свойство объекта синхронизации
        /// </summary>
        protected object SyncRoot { get { return _syncRoot; } }


        /// <summary>
        /// Свойство таймаута чтения
        /// </summary>
        public SP_ObjectProperty<int> ReadTimeout { get { return _readTimeout; } }


        /// <summary>
        /// Свойство таймаута записи
        /// </summary>
        public SP_ObjectProperty<int> WriteTimeout { get { return _writeTimeout; } }


        /// <summary>
        /// Свойство события по приему
        /// </summary>
        public SP_ObjectEventProperty OnRead { get { return _onRead; } }


        /// <summary>
        /// Свойство события по передачи
        /// </summary>
        public SP_ObjectEventProperty OnWrite { get { return _onWrite; } }


        /// <summary>
        /// Метод определения, что поток нужно очистить от эха
        /// </summary>
        protected virtual bool RemoveEcho { get { return DEFAULT_REMOVE_ECHO; } }


        #endregion

    }
}
