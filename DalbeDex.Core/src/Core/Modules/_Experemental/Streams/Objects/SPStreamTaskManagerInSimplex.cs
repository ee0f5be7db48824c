using DalbeDex.Core.Modules._Experemental.Errors;

namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// Менеджер обработки задач в потоке STREAM_MODE_IN_SIMPLEX
    /// </summary>
    public class SPStreamTaskManagerInSimplex : SPStreamTaskManagerHalfDuplex
    {

        #region Конструктор

        /// <summary>
        /// Конструктор потока
        /// </summary>
        public SPStreamTaskManagerInSimplex(SPStream stream, object syncRoot)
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
            // Если пришла задача на запись для потока - генерируем ошибку
            if (task.IsWrite)
            {
                // Write tasks are refused when they are added, and the exception goes back to the
                // caller of AddTask.
                throw SPErrModule.NotSupported("write method not supported at IN_SIMPLEX stream");
            }

            // Accepted read tasks go into the shared half-duplex queue.
            base.AddTaskInternal(task);
        }

        #endregion

        #region Свойства


        /// <summary>
        /// Режим работы
        /// </summary>
        public override int Mode { get { return 257; } }


        #endregion
    }
}
