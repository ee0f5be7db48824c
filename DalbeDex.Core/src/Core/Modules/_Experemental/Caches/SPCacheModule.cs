using DalbeDex.Core.Modules._Experemental.Caches.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.Events;
using DalbeDex.Core.Platforms.Attributes;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Modules._Experemental.Caches
{
    /// <summary>
    /// Cache calls for scripts on any SP_Cache (block cache, Fennelin region, block file).
    /// </summary>
    [PlatformModule(14)]
    public class SPCacheModule : SPModuleBase
    {
        /// <summary>
        /// State bits of a cache unit; a mask may combine them.
        /// </summary>
        [PlatformConst(20)]
        public const byte VALIDATED = 1;

        [PlatformConst(23)]
        public const byte INVALIDATED = 2;

        [PlatformConst(26)]
        public const byte MODIFIED = 4;

        /// <summary>
        /// A Push or Pull ended; the argument is 0 on success, else the error code.
        /// </summary>
        [PlatformConst(32)]
        public static readonly int ON_PUSH = SPEventModule.NewHndl("SP_CACHE_ON_PUSH");

        [PlatformConst(35)]
        public static readonly int ON_PULL = SPEventModule.NewHndl("SP_CACHE_ON_PULL");

        public SPCacheModule(Platform platform, SP_Factory factory)
            : base(platform, factory)
        {
        }

        /// <summary>
        /// Reads every INVALIDATED unit from the source, in the background.
        /// </summary>
        [PlatformFunction(46, Type = PlatformFunctionType.ObjProp)]
        public void Pull(SP_Cache obj, SPCacheOperationArgs args = null)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            obj.Pull(args);
        }

        /// <summary>
        /// Sends every MODIFIED unit to the source, in the background.
        /// </summary>
        [PlatformFunction(57, Type = PlatformFunctionType.ObjProp)]
        public void Push(SP_Cache obj, SPCacheOperationArgs args = null)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            obj.Push(args);
        }

        [PlatformFunction(65, Type = PlatformFunctionType.ObjProp)]
        public void Validate(SP_Cache obj, SPSegment segment)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (segment == null)
                throw SPErrModule.WrongProps("SPSegment");
            obj.Validate(segment.Offset, segment.Size);
        }

        [PlatformFunction(75, Type = PlatformFunctionType.ObjProp)]
        public void Invalidate(SP_Cache obj, SPSegment segment)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (segment == null)
                throw SPErrModule.WrongProps("SPSegment");
            obj.Invalidate(segment.Offset, segment.Size);
        }

        [PlatformFunction(85, Type = PlatformFunctionType.ObjProp)]
        public void Modify(SP_Cache obj, SPSegment segment)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (segment == null)
                throw SPErrModule.WrongProps("SPSegment");
            obj.Modify(segment.Offset, segment.Size);
        }

        /// <summary>
        /// True when the state bits of every unit of the segment lie inside the mask.
        /// </summary>
        [PlatformFunction(98, Type = PlatformFunctionType.ObjProp)]
        public bool State(SP_Cache obj, SPSegment segment, int mask)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (segment == null)
                throw SPErrModule.WrongProps("SPSegment");
            return obj.State(segment.Offset, segment.Size, (byte)mask);
        }
    }
}
