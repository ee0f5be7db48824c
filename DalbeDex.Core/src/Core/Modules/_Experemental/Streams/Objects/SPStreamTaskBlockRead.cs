/*
 * Reads Size elements of Type from the stream on the task manager's worker thread, stores the
 * bytes into the block at Offset, and then raises OnRead.
 */
using System;
using DalbeDex.Core.Modules._Experemental.Blocks.Objects;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Streams.Args;


namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// Задача чтения блоков
    /// </summary>
    public class SPStreamTaskBlockRead : SPStreamTaskBlock
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public SPStreamTaskBlockRead(SPStream owner, SPStreamBlockArgs args, Action<Exception> callback)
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

            // For example, Size 4 with a 2-byte type reads 8 bytes; ReadSync polls until all of
            // them arrive, or until ReadTimeout passes if it is above 0.
            byte[] buff = owner.ReadSync(args.Size.Value * type.ByteCount);
            block.Write(args.Offset.Value, buff, null);
            // Raised only after the block write succeeds; a failure skips it and goes to the task
            // callback.
            owner.OnRead.Raise(args.Callback);
        }


        /// <summary>
        /// Свойство Выводит, является ли задача управляющей выводом
        /// </summary>
        public override bool IsWrite { get { return false; } }
    }
}
