using System;
using NLua;
using DalbeDex.Core.Modules._Experemental.Blocks.Objects;
using DalbeDex.Core.Modules._Experemental.Caches.Args;
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.FS.Objects {
    /// <summary>
    /// File object that also acts as a block cache; block and cache members are forwarded to a
    /// nested SPBlockFile that pulls and pushes through this file's stream.
    /// </summary>
    public class SP_FS_BLOCK_FILE : SPFSFile, SP_Cache {
        private readonly SPBlockFile _block;

        public SP_FS_BLOCK_FILE(SP_Factory factory) : base(factory) {
            _block = new SPBlockFile(this);

            // Registering the block as a mediator ties its lifetime and events to this file
            // object.
            RegisterMediator(_block);
        }

        /// <summary>
        /// The base is disposed first, so the block is disposed after the file's own teardown has
        /// run.
        /// </summary>
        public override void Dispose() {
            base.Dispose();

            if(_block != null) _block.Dispose();
        }

        public byte Get(int index) => _block.Get(index);
        public void Set(int index, byte value) => _block.Set(index, value);

        /// <summary>
        /// Explicit interface members keep the block and cache API off the public surface while
        /// still satisfying SP_Block and SP_Cache.
        /// </summary>
        byte[] SP_Block.Read(int offset, int size, LuaFunction callback) => _block.Read(offset, size, callback);
        void SP_Block.Write(int offset, byte[] data, LuaFunction callback) => _block.Write(offset, data, callback);
        void SP_Block.Fill(int offset, int size, byte value, LuaFunction callback) => _block.Fill(offset, size, value, callback);
        SP_ObjectProperty<int> SP_Block.Size => _block.Size;
        SP_ObjectEventProperty SP_Block.OnRead => _block.OnRead;
        SP_ObjectEventProperty SP_Block.OnWrite => _block.OnWrite;

        void SP_Cache.Validate(int offset, int size) => _block.Validate(offset, size);
        void SP_Cache.Invalidate(int offset, int size) => _block.Invalidate(offset, size);
        void SP_Cache.Modify(int offset, int size) => _block.Modify(offset, size);
        bool SP_Cache.State(int offset, int size, byte state) => _block.State(offset, size, state);

        void SP_Cache.Pull(SPCacheOperationArgs args) => _block.Pull(args);
        void SP_Cache.Push(SPCacheOperationArgs args) => _block.Push(args);
        SP_ObjectEventProperty SP_Cache.OnPush => _block.OnPush;
        SP_ObjectEventProperty SP_Cache.OnPull => _block.OnPull;
        SP_ObjectProperty<int> SP_Cache.PageSize => _block.PageSize;
        SP_ObjectProperty<int> SP_Cache.AutoPullPeriod => _block.AutoPullPeriod;
        SP_ObjectProperty<int> SP_Cache.AutoPushPeriod => _block.AutoPushPeriod;

        public class SPBlockFile : SPBlockCache {
            private readonly SP_FS_BLOCK_FILE _file;

            public SPBlockFile(SP_FS_BLOCK_FILE file) : base(file.Factory) => _file = file;

            protected override void OnSizeChanged(SPValueEventArgs<int> args) {
                base.OnSizeChanged(args);
            }

            /// <summary>
            /// Fills the segment of the cache buffer from the same offset of the file; callback
            /// receives null, so read errors surface as exceptions rather than through the callback.
            /// </summary>
            protected override void PullInternal(SPSegment segment, Action<Exception> callback) {
                _file.Stream.Seek(segment.Offset, System.IO.SeekOrigin.Begin);
                // The byte count returned by Read is ignored, so past end of file the tail of
                // the segment keeps its previous contents.
                _file.Stream.Read(Buffer, segment.Offset, segment.Size);

                callback(null);
            }

            /// <summary>
            /// Writes the segment of the buffer at the same offset of the file, which can extend
            /// the file.
            /// </summary>
            protected override void PushInternal(SPSegment segment, Action<Exception> callback) {
                _file.Stream.Seek(segment.Offset, System.IO.SeekOrigin.Begin);
                _file.Stream.Write(Buffer, segment.Offset, segment.Size);

                // Flushing on every push makes the data reach the file before the callback reports
                // completion.
                _file.Stream.Flush();

                callback(null);
            }
        }
    }
}
