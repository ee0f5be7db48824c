using DalbeDex.Core.Luas;
using DalbeDex.Core.Modules._Experemental.Blocks.Args;
using DalbeDex.Core.Modules._Experemental.Blocks.Objects;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.Events;
using DalbeDex.Core.Platforms.Attributes;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Modules._Experemental.Blocks
{
    /// <summary>
    /// Memory blocks for scripts: the block types and typed reads, writes and copies on any
    /// SP_Block (memory, reference, cache, region or block file).
    /// </summary>
    [PlatformModule(18)]
    public class SPBlockModule : SPModuleBase
    {
        /// <summary>
        /// A block was read (Read) or changed (Write, Fill, Copy).
        /// </summary>
        [PlatformConst(24)]
        public static readonly int ON_READ = SPEventModule.NewHndl("SP_BLOCK_ON_READ");

        [PlatformConst(27)]
        public static readonly int ON_WRITE = SPEventModule.NewHndl("SP_BLOCK_ON_WRITE");

        #region SPObjects

        private readonly SPObjType<SP_BLOCK_MEM> _spBlockMemType;
        private readonly SPObjType<SP_BLOCK_REF> _spBlockRefType;
        private readonly SPObjType<SP_BLOCK_CACHE> _spBlockCacheType;

        public SPObjType<SP_BLOCK_MEM> SPBlockMemType => _spBlockMemType;
        public SPObjType<SP_BLOCK_REF> SPBlockRefType => _spBlockRefType;
        public SPObjType<SP_BLOCK_CACHE> SPBlockCacheType => _spBlockCacheType;

        #endregion

        public SPBlockModule(Platform platform, SP_Factory factory)
            : base(platform, factory)
        {
            _spBlockMemType = new SPObjType<SP_BLOCK_MEM>(Factory);
            _spBlockRefType = new SPObjType<SP_BLOCK_REF>(Factory);
            _spBlockCacheType = new SPObjType<SP_BLOCK_CACHE>(Factory);
        }

        /// <summary>
        /// Reads Size values of Type from Offset: one value for Size 1, else a table. Mask, Koef,
        /// Round, StartBit and EndBit go to the value type.
        /// </summary>
        [PlatformFunction(54, Type = PlatformFunctionType.ObjProp)]
        public object Read(SP_Block obj, SPBlockReadArgs args)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (args == null)
                throw SPErrModule.WrongProps("SPBlockReadArgs");

            var type = GetValType(args.Type);
            var size = args.Size ?? 1;
            var data = obj.Read(args.Offset ?? 0, size * type.ByteCount, args.Callback);
            return SPObject.ToLua(Factory, type.FromBytes(data, size, args.Mask, args.Koef, args.Round, args.StartBit, args.EndBit));
        }

        /// <summary>
        /// Writes Size values of Type at Offset; Value is one number or a table of numbers.
        /// </summary>
        [PlatformFunction(71, Type = PlatformFunctionType.ObjProp)]
        public void Write(SP_Block obj, SPBlockWriteArgs args)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (args == null)
                throw SPErrModule.WrongProps("SPBlockWriteArgs");

            // A table reaches an object member of the args as a LuaTableWrapper; the value type
            // reads a LuaTable.
            var value = args.Value is LuaTableWrapper table ? table.ToLua(Factory) : args.Value;
            var type = GetValType(args.Type);
            obj.Write(args.Offset ?? 0, type.ToBytes(value, args.Size ?? 1), args.Callback);
        }

        /// <summary>
        /// Copies Size bytes from Offset of the block to TargetOffset of Target.
        /// </summary>
        [PlatformFunction(89, Type = PlatformFunctionType.ObjProp)]
        public void Copy(SP_Block obj, SPBlockCopyArgs args)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (args == null || args.Target == null)
                throw SPErrModule.WrongProps("SPBlockCopyArgs");

            var data = obj.Read(args.Offset ?? 0, args.Size ?? 1, null);
            args.Target.Write(args.TargetOffset ?? 0, data, args.Callback);
        }

        /// <summary>
        /// A missing type, or one that is no value type, reads and writes bytes (SP_UINT8).
        /// </summary>
        private SPValType GetValType(SP_Type type)
        {
            return type as SPValType ?? Factory.SPModule.SPUint8Type;
        }
    }
}
