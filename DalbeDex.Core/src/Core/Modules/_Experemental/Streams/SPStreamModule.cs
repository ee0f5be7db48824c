using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.Events;
using DalbeDex.Core.Modules._Experemental.Streams.Args;
using DalbeDex.Core.Modules._Experemental.Streams.Objects;
using DalbeDex.Core.Platforms.Attributes;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Modules._Experemental.Streams
{
    /// <summary>
    /// Streams for scripts: the SP_STREAM_FIFO type and queued block reads and writes on any
    /// stream (FIFO, UART connection).
    /// </summary>
    [PlatformModule(17)]
    public class SPStreamModule : SPModuleBase
    {
        /// <summary>
        /// A queued read has filled its block, or a queued write has sent it.
        /// </summary>
        [PlatformConst(23)]
        public static readonly int ON_READ = SPEventModule.NewHndl("SP_STREAM_ON_READ");

        [PlatformConst(26)]
        public static readonly int ON_WRITE = SPEventModule.NewHndl("SP_STREAM_ON_WRITE");

        #region SPObjects

        private readonly SPObjType<SP_STREAM_FIFO> _spFifoType;

        public SPObjType<SP_STREAM_FIFO> SPFifoType => _spFifoType;

        #endregion

        public SPStreamModule(Platform platform, SP_Factory factory)
            : base(platform, factory)
        {
            _spFifoType = new SPObjType<SP_STREAM_FIFO>(Factory);
        }

        /// <summary>
        /// Queues a read of Size values of Type into Block at Offset.
        /// </summary>
        [PlatformFunction(46, Type = PlatformFunctionType.ObjProp)]
        public void Read(SPStream obj, SPStreamBlockArgs args)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            obj.Read(args);
        }

        /// <summary>
        /// Queues a write of Size values of Type from Block at Offset.
        /// </summary>
        [PlatformFunction(57, Type = PlatformFunctionType.ObjProp)]
        public void Write(SPStream obj, SPStreamBlockArgs args)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            obj.Write(args);
        }
    }
}
