/*
 * Allocates byte blocks that Lua scripts use as shared memory. Each block is stored under a handle
 * and accessed through the stream interface. A plain MemoryBlock raises Changed on writes and
 * fills and reports every range as MODIFIED. A MemoryCachedBlock also keeps one state byte per
 * data byte: it starts INVALID, writes set it to MODIFIED, and each state change raises Changed.
 * Settings replaces the module-wide byte-order defaults used by later allocations, and Monitor
 * opens a window listing the blocks.
 */
using System;
using DalbeDex.Luas;
using DalbeDex.Core.Utils;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using DalbeDex.UI;
using DalbeDex.Utils;

namespace DalbeDex.Modules
{
    [PlatformModule]
    public class MemoryModule : PlatformModule
    {
        /// <summary>
        /// The flags are distinct powers of two, so GetState can OR several of them into one
        /// result.
        /// </summary>
        [PlatformConst]
        public const int VALID = 1;
        [PlatformConst]
        public const int INVALID = 2;
        [PlatformConst]
        public const int MODIFIED = 4;

        /// <summary>
        /// Default block size of 256 bytes, used when the allocation settings give no length.
        /// </summary>
        public const int LENGTH = 0x100;

        /// <summary>
        /// StreamModule places byte i of a value (0 = least significant) at position ByteOrder[i].
        /// With these identity tables, the least significant byte is stored first, which is
        /// little-endian.
        /// </summary>
        public static readonly byte[] BYTE_ORDER_16 = {0, 1};
        public static readonly byte[] BYTE_ORDER_32 = {0, 1, 2, 3};

        private byte[] _byteOrder16;
        private byte[] _byteOrder32;
        
        public object UITools { get; private set; }

        public class MemoryBlockChanged : EventArgs
        {
            public MemoryBlockChanged(int offset, int length)
            {
                Offset = offset;
                Length = length;
            }

            public int Offset { get; private set; }
            public int Length { get; private set; }
        }

        public class MemoryBlock : LuaElementStream
        {
            private string _name;
            private int _number;
            private int _offset;

            private readonly byte[] _data;
            private readonly byte[] _byteOrder16;
            private readonly byte[] _byteOrder32;

            /// <summary>
            /// The data array has a fixed size. A read or write past its end makes Array.Copy or
            /// the indexer throw; the array never grows.
            /// </summary>
            public MemoryBlock(int length, byte[] byteOrder16, byte[] byteOrder32)
            {
                _data = new byte[length];
                _byteOrder16 = byteOrder16;
                _byteOrder32 = byteOrder32;
            }

            public event EventHandler<MemoryBlockChanged> Changed;

            protected virtual void OnChanged(int offset, int length)
            {
                if (Changed == null) return;
                Changed(this, new MemoryBlockChanged(offset, length));
            }

            protected virtual byte[] ReadInternal(int offset, int length)
            {
                var data = new byte[length];
                Array.Copy(_data, offset, data, 0, length);
                return data;
            }

            protected virtual void WriteInternal(int offset, int length, byte[] data)
            {
                Array.Copy(data, 0, _data, offset, length);
            }

            protected virtual void FillInternal(int offset, int length, byte value)
            {
                for (var i = offset; i < offset + length; i++) _data[i] = value;
            }

            public override byte[] Read(int offset, int length)
            {
                return ReadInternal(offset, length);
            }

            public override void Write(int offset, int length, byte[] data)
            {
                WriteInternal(offset, length, data);
                OnChanged(offset, length);
            }

            public override void Fill(int offset, int length, byte value)
            {
                FillInternal(offset, length, value);
                // Fill reports the whole block (offset 0, full length) as changed, not just the
                // filled range.
                OnChanged(0, _data.Length);
            }

            /// <summary>
            /// Plain blocks keep no per-byte state: SetState does nothing, and GetState reports
            /// MODIFIED for any range.
            /// </summary>
            public override void SetState(int offset, int length, byte state) { }

            public override int GetState(int offset, int length)
            {
                return MODIFIED;
            }

            public override int Length { get { return _data.Length; } }

            public override byte[] ByteOrder16 { get { return _byteOrder16; } }
            public override byte[] ByteOrder32 { get { return _byteOrder32; } }

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            public int Number
            {
                get { return _number; }
                set { _number = value; }
            }

            public int Offset
            {
                get { return _offset; }
                set { _offset = value; }
            }

            public byte[] Data { get { return _data; } }
        }

        public class MemoryCachedBlock : MemoryBlock
        {
            private readonly byte[] _state;

            public MemoryCachedBlock(int length, byte[] byteOrder16, byte[] byteOrder32) : base(length, byteOrder16, byteOrder32)
            {
                _state = new byte[length];
                // Marks every byte INVALID at creation. This also raises Changed for the whole
                // block, but no handler can be attached yet at that point.
                SetState(0, length, INVALID);
            }

            public override void SetState(int offset, int length, byte state)
            {
                for (var i = offset; i < offset + length; i++) _state[i] = state;
                OnChanged(offset, length);
            }

            /// <summary>
            /// ORs the flags of every byte in the range, so a mixed range returns a combination.
            /// One INVALID byte and one MODIFIED byte give 2 | 4 = 6, and a range of length 0 gives
            /// 0.
            /// </summary>
            public override int GetState(int offset, int length)
            {
                var out_state = 0;
                for (var i = offset; i < offset + length; i++) out_state |= _state[i];
                return out_state;
            }

            public override void Write(int offset, int length, byte[] data)
            {
                WriteInternal(offset, length, data);
                // Writes go through SetState instead of calling OnChanged directly, so listeners
                // get one Changed event for the range after its state has become MODIFIED.
                SetState(offset, length, MODIFIED);
            }

            public override void Fill(int offset, int length, byte value)
            {
                FillInternal(offset, length, value);
                // Unlike the base class, a cached Fill reports only the filled range.
                SetState(offset, length, MODIFIED);
            }

            public byte[] State { get { return _state; } }
        }

        public MemoryModule(Platform platform) : base(platform)
        {
            _byteOrder16 = BYTE_ORDER_16;
            _byteOrder32 = BYTE_ORDER_32;
        }

        public MemoryModule() : this(null)
        {
        }

        [PlatformFunction]
        public void Settings(NLua.LuaTable settings)
        {
            // A missing table keeps the current default. New values affect only blocks allocated
            // afterwards, because each block holds the arrays it was given.
            var byteOrder16 = LuaHelper.GetTable(settings, "byteOrder16")?.ToByteArray(2);
            var byteOrder32 = LuaHelper.GetTable(settings, "byteOrder32")?.ToByteArray(4);

            if (byteOrder16 != null) _byteOrder16 = byteOrder16;
            if (byteOrder32 != null) _byteOrder32 = byteOrder32;
        }

        [PlatformFunction]
        public int Alloc(NLua.LuaTable settings)
        {
            var length = LuaHelper.GetInt32(settings, "length");
            var byteOrder16 = LuaHelper.GetTable(settings, "byteOrder16")?.ToByteArray(2);
            var byteOrder32 = LuaHelper.GetTable(settings, "byteOrder32")?.ToByteArray(4);

            var number = LuaHelper.GetInt32(settings, "number");
            var offset = LuaHelper.GetInt32(settings, "offset");
            var name = LuaHelper.GetString(settings, "name");

            // Each missing setting falls back: length to LENGTH and the byte orders to the
            // module's current defaults, while number, offset and name stay unset. For example, a
            // table with only name = "rx" gives a 256-byte block using the module byte orders.
            var block = new MemoryBlock(length ?? LENGTH, byteOrder16 ?? _byteOrder16, byteOrder32 ?? _byteOrder32);
            if (number.HasValue) block.Number = number.Value;
            if (offset.HasValue) block.Offset = offset.Value;
            if (name != null) block.Name = name;

            return Handles.Add(block).Handle;
        }

        [PlatformFunction]
        public int AllocCached(NLua.LuaTable settings)
        {
            var length = LuaHelper.GetInt32(settings, "length");
            var byteOrder16 = LuaHelper.GetTable(settings, "byteOrder16")?.ToByteArray(2);
            var byteOrder32 = LuaHelper.GetTable(settings, "byteOrder32")?.ToByteArray(4);

            var number = LuaHelper.GetInt32(settings, "number");
            var offset = LuaHelper.GetInt32(settings, "offset");
            var name = LuaHelper.GetString(settings, "name");

            // Uses the same defaults as Alloc, but every byte of the new block starts as INVALID.
            var block = new MemoryCachedBlock(length ?? LENGTH, byteOrder16 ?? _byteOrder16, byteOrder32 ?? _byteOrder32);

            if (number.HasValue) block.Number = number.Value;
            if (offset.HasValue) block.Offset = offset.Value;
            if (name != null) block.Name = name;

            return Handles.Add(block).Handle;
        }

        [PlatformFunction]
        public void Free(int handle)
        {
            Handles.Remove<MemoryBlock>(handle);
        }

        [PlatformFunction]
        public int Length(int handle)
        {
            return Handles.Get<MemoryBlock>(handle).Length;
        }

        [PlatformFunction]
        public void Monitor()
        {
            // Window creation is handed to App.UITools.Invoke rather than done on the calling
            // thread. The window receives the MemoryBlock elements held in this module's handles.
            App.UITools.Invoke(() =>
            {
                new MemoryMonitorWindow(Handles.GetAll<MemoryBlock>()) {WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen}.Show();
            });
            
        }
    }
}
