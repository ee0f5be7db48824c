/*
 * Tests the experimental SP modules through a factory that builds only the modules these tests
 * use, hands out handles and records every raised event. Each test makes objects with Create<T>,
 * which goes through SPObjModule.Create as a script would and reads the object back from Objects
 * by handle. The test then drives block, cache, thread, stream or file operations and checks
 * buffers, returned error codes and recorded events. Work that finishes off the test thread is
 * awaited by polling the event log with WaitFor. LuaPlatform is assembled by reflection, so reads
 * that build Lua tables run on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using NLua;
using DalbeDex.Core.Modules._Experemental.Blocks;
using DalbeDex.Core.Modules._Experemental.Blocks.Args;
using DalbeDex.Core.Modules._Experemental.Blocks.Objects;
using DalbeDex.Core.Modules._Experemental.Caches;
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.PropertyLists;
using DalbeDex.Core.Modules._Experemental.Connections;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.Fennelin;
using DalbeDex.Core.Modules._Experemental.FS;
using DalbeDex.Core.Modules._Experemental.FS.Args;
using DalbeDex.Core.Modules._Experemental.FS.Objects;
using DalbeDex.Core.Modules._Experemental.Objects;
using DalbeDex.Core.Modules._Experemental.SP;
using DalbeDex.Core.Modules._Experemental.Streams;
using DalbeDex.Core.Modules._Experemental.Streams.Args;
using DalbeDex.Core.Modules._Experemental.Streams.Objects;
using DalbeDex.Core.Modules._Experemental.Threads;
using DalbeDex.Core.Modules._Experemental.UI;
using DalbeDex.Core.Platforms;
using DalbeDex.Threading;
using Xunit;

namespace DalbeDex.Tests.Core
{
    /// <summary>
    /// The SP modules a device script reaches, without the platform: SPFactory itself builds
    /// SPUIModule, whose WPF-typed fields do not load under Mono, so this factory holds the
    /// modules that load and records the events the objects raise.
    /// </summary>
    public sealed class ModulesWithoutUI : SP_Factory
    {
        /// <summary>
        /// Backs the Objects property, where Create&lt;T&gt; looks up each newly made object by its
        /// handle.
        /// </summary>
        private readonly SPHash<SP_Object> _objects = new SPHash<SP_Object>();
        /// <summary>
        /// Each entry pairs an event number with the first argument raised with it. RaiseEvent and
        /// Events both lock the list, so WaitFor can poll it while events are being added.
        /// </summary>
        private readonly List<Tuple<int, object>> _events = new List<Tuple<int, object>>();
        /// <summary>
        /// NewHandle increments this before returning it, so the first handle given out is 1000001.
        /// </summary>
        private int _handle = 1000000;

        public ModulesWithoutUI()
        {
            SPModule = new SPModule(null, this);
            SPBlockModule = new SPBlockModule(null, this);
            SPConnModule = new SPConnModule(null, this);
            Obj = new SPObjModule(null, this);
            Cache = new SPCacheModule(null, this);
            Thread = new SPThreadModule(null, this);
            Stream = new SPStreamModule(null, this);
            Fennelin = new SPFennelinModule(null, this);
        }

        public SPObjModule Obj { get; }
        public SPCacheModule Cache { get; }
        public SPThreadModule Thread { get; }
        public SPStreamModule Stream { get; }
        public SPFennelinModule Fennelin { get; }

        /// <summary>
        /// Stays null until a test assigns one, as the block test does before a read that returns a
        /// Lua table.
        /// </summary>
        public DalbeDex.Platforms.Platform Platform { get; set; }
        public SP_Hash Objects => _objects;
        /// <summary>
        /// These three members return null because the factory does not build these modules.
        /// </summary>
        public SP_Type SPTypeType => null;
        public SPModule SPModule { get; }
        public SPBlockModule SPBlockModule { get; }
        public SPConnModule SPConnModule { get; }
        public SPFSModule SPFSModule => null;
        public SPUIModule SPUIModule => null;

        public void Init(Lua lua)
        {
        }

        public int NewHandle()
        {
            // Interlocked keeps handles distinct when objects are created on several threads.
            return Interlocked.Increment(ref _handle);
        }

        public SP_Converter Converter<T>()
        {
            return null;
        }

        public SP_Converter Converter(Type type)
        {
            return null;
        }

        /// <summary>
        /// Expects args to be an object[] and keeps only its first element. An empty array is
        /// recorded as null, and any other type throws InvalidCastException.
        /// </summary>
        public void RaiseEvent(SP_ObjectEventPropertyValue evnt, object args)
        {
            lock (_events)
                _events.Add(Tuple.Create(evnt.Event, ((object[])args).FirstOrDefault()));
        }

        /// <summary>The first argument of each event of this kind raised so far.</summary>
        public object[] Events(int evnt)
        {
            lock (_events)
                return _events.Where(e => e.Item1 == evnt).Select(e => e.Item2).ToArray();
        }

        /// <summary>
        /// Takes alternating names and values, so ("Size", 8L) makes one property. An odd count
        /// throws when it reads pairs[i + 1], and a name that is not a string fails its cast.
        /// </summary>
        public static SPPropertyList Props(params object[] pairs)
        {
            var list = new SPPropertyList();
            for (var i = 0; i < pairs.Length; i += 2)
                list.CreateProperty((string)pairs[i]).Value = pairs[i + 1];
            return list;
        }

        /// <summary>Creates an object as a script's SP_OBJ_Create does, with integers as Lua gives them.</summary>
        public T Create<T>(SP_Type type, params object[] pairs) where T : class, SP_Object
        {
            // A handle at or below zero is an error code, and it fails the test with that code in
            // the message.
            var handle = Obj.Create(type, Props(pairs));
            Assert.True(handle > 0, "SP_OBJ_Create gave " + handle);
            return (T)Objects[handle];
        }

        /// <summary>
        /// A platform whose Lua state runs on the calling thread, so values reach the test as a
        /// script gets them. Its constructor builds the WPF canvas objects, which do not load
        /// under Mono.
        /// </summary>
        public static DalbeDex.Platforms.Platform LuaPlatform()
        {
            // Sets a private instance field by name. A wrong name makes GetField return null, so
            // SetValue throws.
            void Set(object target, string name, object value) =>
                target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
            // GetUninitializedObject skips the constructor, so the platform only has the fields
            // set below.
            var platform = (DalbeDex.Platforms.Platform)FormatterServices.GetUninitializedObject(typeof(DalbeDex.Platforms.Platform));
            // The queue gets its own Lua state and the current thread, and the platform's _lua
            // field then points at this queue.
            var queue = new LuaThreadQueue(platform);
            Set(queue, "_lua", new Lua());
            Set(queue, "_thread", System.Threading.Thread.CurrentThread);
            Set(queue, "_valid", true);
            Set(platform, "_lua", queue);
            return platform;
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Polls up to 100 times at 50 ms, about five seconds. The final assert checks the
            // condition again, so a timeout fails the test.
            for (var i = 0; i < 100 && !condition(); i++)
                System.Threading.Thread.Sleep(50);
            Assert.True(condition());
        }

        public event SPEventHandler OnEvent;

        public void Dispose()
        {
        }
    }

    public class SPObjectTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with a fresh factory,
        /// handle counter and event log.
        /// </summary>
        private readonly ModulesWithoutUI _sp = new ModulesWithoutUI();

        [Fact]
        public void BlockWriteReadAndCopy_CarryAUInt16ThroughTwoMemoryBlocks()
        {
            var block = _sp.Create<SP_BLOCK_MEM>(_sp.SPBlockModule.SPBlockMemType, "Size", 8L);
            var target = _sp.Create<SP_BLOCK_MEM>(_sp.SPBlockModule.SPBlockMemType, "Size", 8L);

            // 4660 is 0x1234. As a uint16 at offset 2 it takes two bytes, and Copy moves those two
            // bytes to offset 5 of target, where they read 0x34 then 0x12.
            _sp.SPBlockModule.Write(block, new SPBlockWriteArgs { Offset = 2, Type = _sp.SPModule.SPUint16Type, Value = 4660L });
            _sp.SPBlockModule.Copy(block, new SPBlockCopyArgs { Target = target, Offset = 2, TargetOffset = 5, Size = 2 });

            Assert.Equal(4660, Convert.ToInt32(_sp.SPBlockModule.Read(block, new SPBlockReadArgs { Offset = 2, Type = _sp.SPModule.SPUint16Type })));
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0x34, 0x12, 0 }, target.Buffer);
            // The test expects two ON_WRITE events from the Write and the Copy together.
            Assert.Equal(2, _sp.Events(SPBlockModule.ON_WRITE).Length);

            _sp.Platform = ModulesWithoutUI.LuaPlatform();
            // A read with a Size and no Type gives a LuaTable, which needs the platform's Lua
            // state. Its indexes start at 1.
            var bytes = (LuaTable)_sp.SPBlockModule.Read(target, new SPBlockReadArgs { Offset = 5, Size = 2 });
            Assert.Equal(new[] { 0x34L, 0x12L }, new[] { bytes[1], bytes[2] }.Select(Convert.ToInt64));
        }

        [Fact]
        public void WrongHandlesAndProperties_GiveTheirErrorCodes()
        {
            var block = _sp.Create<SP_BLOCK_MEM>(_sp.SPBlockModule.SPBlockMemType, "Size", 8L);

            // A uint16 at offset 7 needs bytes 7 and 8, and an 8-byte block ends at 7, so the read
            // throws WRONG_PROPS.
            var pastTheEnd = Assert.Throws<PlatformModuleException>(() =>
                _sp.SPBlockModule.Read(block, new SPBlockReadArgs { Offset = 7, Type = _sp.SPModule.SPUint16Type }));
            var noBlock = Assert.Throws<PlatformModuleException>(() =>
                _sp.SPBlockModule.Read(null, new SPBlockReadArgs()));

            Assert.Equal(SPErrModule.WRONG_PROPS, pastTheEnd.ErrorCode);
            Assert.Equal(SPErrModule.WRONG_HNDL, noBlock.ErrorCode);
            // Create and Update return their error codes rather than throwing. Passing a block
            // where a type is expected gives WRONG_HNDL, and an unknown property name or a string
            // for Size gives WRONG_PROPS.
            Assert.Equal(SPErrModule.WRONG_HNDL, _sp.Obj.Create(block, ModulesWithoutUI.Props("Size", 8L)));
            Assert.Equal(SPErrModule.WRONG_PROPS, _sp.Obj.Update(block, ModulesWithoutUI.Props("Length", 8L)));
            Assert.Equal(SPErrModule.WRONG_PROPS, _sp.Obj.Update(block, ModulesWithoutUI.Props("Size", "eight")));
            Assert.Equal(SPErrModule.WRONG_HNDL, _sp.Obj.Destroy(null));
        }

        [Fact]
        public void CachePullAndPush_FollowTheBlockBehindTheCache()
        {
            var block = _sp.Create<SP_BLOCK_MEM>(_sp.SPBlockModule.SPBlockMemType, "Size", 4L);
            block.Write(0, new byte[] { 1, 2, 3, 4 }, null);
            var cache = _sp.Create<SP_BLOCK_CACHE>(_sp.SPBlockModule.SPBlockCacheType, "Block", block);

            // Pull completes off the test thread, so the test waits for ON_PULL. Its first
            // argument, 0, is the result, and after it the whole 0..4 segment counts as validated.
            _sp.Cache.Pull(cache);
            ModulesWithoutUI.WaitFor(() => _sp.Events(SPCacheModule.ON_PULL).Length == 1);
            Assert.Equal(0, _sp.Events(SPCacheModule.ON_PULL)[0]);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, cache.Read(0, 4, null));
            Assert.True(_sp.Cache.State(cache, new SPSegment(0, 4), SPCacheModule.VALIDATED));

            // A write without a Type changes one byte in the cache. Push then copies it back, so
            // offset 1 of the block goes from 2 to 9.
            _sp.SPBlockModule.Write(cache, new SPBlockWriteArgs { Offset = 1, Value = 9L });
            _sp.Cache.Push(cache);
            ModulesWithoutUI.WaitFor(() => _sp.Events(SPCacheModule.ON_PUSH).Length == 1);
            Assert.Equal(0, _sp.Events(SPCacheModule.ON_PUSH)[0]);
            Assert.Equal(new byte[] { 1, 9, 3, 4 }, block.Buffer);

            // This view covers bytes 2 and 3 of the block, so a cache over it pulls {3, 4}.
            var view = _sp.Create<SP_BLOCK_REF>(_sp.SPBlockModule.SPBlockRefType, "Block", block, "Offset", 2L, "Size", 2L);
            var viewCache = _sp.Create<SP_BLOCK_CACHE>(_sp.SPBlockModule.SPBlockCacheType, "Block", view);
            _sp.Cache.Pull(viewCache);
            ModulesWithoutUI.WaitFor(() => _sp.Events(SPCacheModule.ON_PULL).Length == 2);
            Assert.Equal(new byte[] { 3, 4 }, viewCache.Read(0, 2, null));
        }

        [Fact]
        public void ThreadTimer_TicksWhileItsPeriodIsAboveZero()
        {
            var timer = _sp.Create<SP_Object>(_sp.Thread.SPTimerType, "Period", 20L);
            ModulesWithoutUI.WaitFor(() => _sp.Events(SPThreadModule.ON_TICK).Length >= 3);

            // A period of 0 stops the timer. The 60 ms sleep lets any tick already under way land
            // before counting, and then 100 ms more must add none.
            Assert.Equal(SPModule.OK, _sp.Obj.Update(timer, ModulesWithoutUI.Props("Period", 0L)));
            Thread.Sleep(60);
            var ticks = _sp.Events(SPThreadModule.ON_TICK).Length;
            Thread.Sleep(100);
            Assert.Equal(ticks, _sp.Events(SPThreadModule.ON_TICK).Length);
        }

        [Fact]
        public void StreamFifo_CarriesBytesWrittenFromOneBlockIntoAnother()
        {
            var source = _sp.Create<SP_BLOCK_MEM>(_sp.SPBlockModule.SPBlockMemType, "Size", 4L);
            source.Write(0, new byte[] { 5, 6, 7, 8 }, null);
            var target = _sp.Create<SP_BLOCK_MEM>(_sp.SPBlockModule.SPBlockMemType, "Size", 4L);
            var fifo = _sp.Create<SP_Object>(_sp.Stream.SPFifoType);

            // The read is queued before any data exists. The write then supplies source bytes 1 to
            // 3, which are 6, 7 and 8, into target offsets 1 to 3, leaving byte 0 at 0.
            _sp.Stream.Read((SPStream)fifo, new SPStreamBlockArgs { Block = target, Offset = 1, Size = 3 });
            _sp.Stream.Write((SPStream)fifo, new SPStreamBlockArgs { Block = source, Offset = 1, Size = 3 });

            ModulesWithoutUI.WaitFor(() => _sp.Events(SPStreamModule.ON_READ).Length == 1);
            Assert.Equal(new byte[] { 0, 6, 7, 8 }, target.Buffer);
        }

        [Fact]
        public void TextFile_SeekMovesByCharactersPastWrittenAndBufferedText()
        {
            // The stream is placed into the private _file field directly, the same way the file
            // would be opened.
            var path = System.IO.Path.GetTempFileName();
            var file = new SP_FS_TEXT_FILE(_sp);
            // SP_FS_File_Open opens the stream as here; its file dialog code does not load under Mono.
            typeof(SPFSFile).GetField("_file", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(file, new System.IO.FileStream(path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite));
            try
            {
                file.WriteLine(new SPFSTextWriteArgs { Value = "first" });
                file.WriteLine(new SPFSTextWriteArgs { Value = "second" });

                file.Seek(new SPFSSeekArgs { Offset = 0, Origin = SPFSModule.SEEK_ORIGIN_BEGIN });
                Assert.Equal("first", file.ReadLine());
                // Offset 3 skips "fir", so the rest of the first line is "st".
                file.Seek(new SPFSSeekArgs { Offset = 3, Origin = SPFSModule.SEEK_ORIGIN_BEGIN });
                Assert.Equal("st", file.ReadLine());
            }
            finally
            {
                // Dispose closes the stream before Delete runs, so the temporary file is not held
                // open.
                file.Dispose();
                System.IO.File.Delete(path);
            }
        }
    }
}
