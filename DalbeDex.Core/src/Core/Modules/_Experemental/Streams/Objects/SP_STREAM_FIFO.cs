using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using System.Collections.Generic;

namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// An in-memory stream where written bytes are read back in the same order. It uses full
    /// duplex, so reading and writing run on separate threads.
    /// </summary>
    public class SP_STREAM_FIFO : SPStream
    {
        #region Переменные

        /// <summary>
        /// Данные потока передачи данных
        /// </summary>
        private readonly List<byte> _data;

        #endregion

        #region Конструктор

        /// <summary>
        /// Создает экземпляр нового потока данных типа FIFO
        /// </summary>
        public SP_STREAM_FIFO(SP_Factory factory) : base(factory)
        {
            _data = new List<byte>();
        }


        #endregion

        #region Методы

        /// <summary>
        /// Метод создает экземпляр нового менеджера задач для обработки задач приема/передачи
        /// </summary>
        protected override SPStreamTaskManager CreateTaskManager() { return new SPStreamTaskManagerFullDuplex(this, SyncRoot); }


        /// <summary>
        /// Метод выполняет синхронное чтение из потока
        /// </summary>
        protected override int ReadSync(byte[] buffer, int offset, int size)
        {
            // The list is locked on its own, not through SyncRoot, because reads and writes arrive
            // from different worker threads.
            lock (_data)
            {
                // В буфере нет данных
                if (_data.Count == 0)
                {
                    // Returning 0 makes ReadSync(int) in the base class sleep and try again.
                    return 0;
                }

                // Уменьшаем считываемое количество, если в буфере недостаточно данных
                if (_data.Count < size)
                {
                    // A partial read is allowed. With 3 bytes stored and 5 requested, 3 are
                    // returned and the caller keeps waiting for the other 2.
                    size = _data.Count;
                }

                // Считываем данные в buffer и удаляем их из буфера потока
                _data.CopyTo(0, buffer, offset, size);
                // Bytes are removed from the front, which keeps the first-in, first-out order.
                _data.RemoveRange(0, size);
                return size;
            }
        }


        /// <summary>
        /// Метод выполняет синхронную запись в FIFO поток
        /// </summary>
        protected override int WriteSync(byte[] buffer, int offset, int size)
        {
            // Добавляем данные buffer в буфер потока
            byte[] bytes = new byte[size];
            // The bytes are copied before taking the lock, so the caller may reuse its buffer and
            // the lock is held only briefly.
            System.Array.Copy(buffer, offset, bytes, 0, size);
            lock (_data)
            {
                _data.AddRange(bytes);
            }
            // A write always succeeds in full, so WriteSync(byte[]) in the base class never has to
            // wait.
            return size;
        }


        #endregion
    }
}
