using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.Streams.Args
{
    /// <summary>
    /// Параметры асинхрогенных методов объекта SUBJECT
    /// </summary>
    public class SPStreamBlockArgs : DalbeDex.Core.Modules._Experemental.Args.SPCallbackArgs
    {
        /// <summary>
        /// Блок, который можно читать или записывать
        /// </summary>
        public SP_Object Block { get; set; }

        /// <summary>
        /// Смещение относительно начала блока для начала записи
        /// Если не задано, то начало с 0
        /// </summary>
        public int? Offset { get; set; }

        /// <summary>
        /// Тип данных блока для использования
        /// Если не задано, то используется uint8
        /// </summary>
        public SP_Type Type { get; set; }

        /// <summary>
        /// Количество байт из блока для записи
        /// Если не задано то пишет первый элемент
        /// </summary>
        public int? Size { get; set; }

    }
}
