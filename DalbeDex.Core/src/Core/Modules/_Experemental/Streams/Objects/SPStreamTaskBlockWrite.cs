/*
 * Copies Size elements of Type from the block at Offset into the stream on the task manager's
 * worker thread, and then raises OnWrite.
 */
using System;
using DalbeDex.Core.Modules._Experemental.Blocks.Objects;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Streams.Args;


namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// Задача записи блоков
    /// </summary>
    public class SPStreamTaskBlockWrite : SPStreamTaskBlock
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public SPStreamTaskBlockWrite(SPStream owner, SPStreamBlockArgs args, Action<Exception> callback)
            : base(owner, args, callback)
        {
        }


        /// <summary>
        /// Метод выполняет обработку задачи
        /// </summary>
        protected override void RunInternal(SPStream owner, SPStreamBlockArgs args)
        {
            SPBlock block = (SPBlock)args.Block;
            SPValType type = (SPValType)args.Type;

            // For example, Size 3 with a 4-byte type gives 12 bytes.
            int size = args.Size.Value * type.ByteCount;
            byte[] buff = block.Read(args.Offset.Value, size, null);
            // Blocks until every byte is written, or until WriteTimeout passes if it is above 0;
            // when RemoveEcho is set, it also reads back the same number of bytes.
            owner.WriteSync(buff);
            // Reached only after the whole write succeeds; an exception skips it and goes to the
            // task callback.
            owner.OnWrite.Raise(args.Callback);
        }


        /// <summary>
        /// Свойство Выводит, является ли задача управляющей выводом
        /// </summary>
        public override bool IsWrite { get { return true; } }
    }
}
