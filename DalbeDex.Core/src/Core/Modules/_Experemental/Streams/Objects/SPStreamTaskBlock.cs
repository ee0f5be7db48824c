/*
 * Checks block task arguments and fills their defaults, so the read and write tasks can cast and
 * unwrap them without further checks. ValidateArgs runs from the SPStreamTask<T> constructor, so
 * bad arguments throw while the task is being built, before the manager queues it.
 */
using System;
using DalbeDex.Core.Modules._Experemental.Blocks.Objects;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.SP.Types;
using DalbeDex.Core.Modules._Experemental.Streams.Args;

namespace DalbeDex.Core.Modules._Experemental.Streams.Objects
{
    /// <summary>
    /// Базовый класс для задачи записи или чтения блоков
    /// </summary>
    public abstract class SPStreamTaskBlock : SPStreamTask<SPStreamBlockArgs>
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public SPStreamTaskBlock(SPStream owner, SPStreamBlockArgs args, Action<Exception> callback)
            : base(owner, args, callback)
        {
        }


        /// <summary>
        /// Метод проверяет валидность аргументов
        /// </summary>
        /// <exception cref="SPException">Если параметры задачи не соответствуют типу задачи</exception>
        /// <param name="args">Аргументы задачи</param>
        protected sealed override void ValidateArgs(SPStreamBlockArgs args)
        {
            if (args == null)
            {
                throw SPErrModule.WrongProps($"No args");
            }

            // A missing block or one that is not an SPBlock is rejected here.
            if (!(args.Block is SPBlock))
            {
                throw SPErrModule.WrongProps("No block");
            }

            // Defaults are written back into the caller's args object.
            if (!args.Offset.HasValue)
            {
                args.Offset = 0;
            }

            if (!args.Size.HasValue)
            {
                // Size counts elements of Type, not bytes.
                args.Size = 1;
            }

            if (!(args.Type is SPValType))
            {
                // Owner is already set here because the SPStreamTask constructor runs first.
                args.Type = Owner.Factory.Objects.GetType<SP_UINT8>();
            }

        }

    }
}
