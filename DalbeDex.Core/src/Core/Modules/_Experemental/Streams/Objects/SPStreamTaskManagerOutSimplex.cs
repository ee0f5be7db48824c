using DalbeDex.Core.Modules._Experemental.Errors;

namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// Менеджер обработки задач в потоке STREAM_MODE_OUT_SIMPLEX
    /// </summary>
    public class SPStreamTaskManagerOutSimplex : SPStreamTaskManagerHalfDuplex
    {

        #region Конструктор

        /// <summary>
        /// Конструктор потока
        /// </summary>
        public SPStreamTaskManagerOutSimplex(SPStream stream, object syncRoot)
            : base(stream, syncRoot)
        {
        }

        #endregion

        #region Методы

        /// <summary>
        /// Метод, добавляем задачи в менеджер
        /// </summary>
        protected override void AddTaskInternal(SPStreamTask task)
        {
            // Если пришла задача не на запись для потока - генерируем ошибку
            if (!task.IsWrite)
            {
                // Read tasks are refused when they are added, while the caller still holds the
                // manager lock, so the caller gets the exception directly.
                throw SPErrModule.NotSupported("read method not supported at OUT_SIMPLEX stream");
            }

            // Accepted tasks go into the shared half-duplex queue.
            base.AddTaskInternal(task);
        }

        #endregion

        #region Свойства


        /// <summary>
        /// Режим работы
        /// </summary>
        public override int Mode { get { return 258; } }

        #endregion
    }
}
