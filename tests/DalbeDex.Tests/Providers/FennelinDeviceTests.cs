/*
 * StandInDevices launches two device processes through stubs/device/start, each serving a pty path
 * in a temporary folder, and waits until each prints "ready". Through IClassFixture, xUnit creates
 * it once and shares it among the tests of a class. FennelinDeviceTests calls FennelinModule as a
 * device script does. Connect opens a connection from an option table and AddRegion maps a region
 * onto it. The tests write into the region's local buffer, send it with DeviceUpdate or fetch it
 * with BufferUpdate, and poll RegionState until the background transfer ends. NLog goes to a
 * memory target so a failed transfer can be seen in its log lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using DalbeDex.Core.IO.Ports.Com;
using DalbeDex.Core.Luas;
using DalbeDex.Platforms;
using DalbeDex.Providers.Fennelin.Modules;
using DalbeDex.Threading;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace DalbeDex.Tests.Providers
{
    /// <summary>
    /// Two stand-in devices (stubs/device/start): one in full duplex with 1-byte cells and 4096
    /// bytes a region, one in half duplex (echo) with 4-byte cells. The test process needs
    /// LD_PRELOAD=stubs/device/bin/libptymodem.so so that Mono's SerialPort opens a pty.
    /// </summary>
    public sealed class StandInDevices : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "dalbedex-device-" + Guid.NewGuid().ToString("N"));
        private readonly Process[] _processes;

        public StandInDevices()
        {
            // Checked first, so a missing preload fails with instructions instead of as a serial
            // port error later.
            if ((Environment.GetEnvironmentVariable("LD_PRELOAD") ?? "").IndexOf("libptymodem.so", StringComparison.Ordinal) < 0)
                throw new InvalidOperationException("Run the tests with LD_PRELOAD=<repository>/stubs/device/bin/libptymodem.so (stubs/device/start --build)");

            Directory.CreateDirectory(_dir);
            Full = Path.Combine(_dir, "full");
            Half = Path.Combine(_dir, "half");
            _processes = new[] { Start(Full, "-s 4096"), Start(Half, "-e -c 4") };
        }

        public string Full { get; }
        public string Half { get; }

        private static Process Start(string port, string options)
        {
            var root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder to the first folder that holds
            // stubs/device/start.
            while (!File.Exists(Path.Combine(root, "stubs", "device", "start")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));

            var process = Process.Start(new ProcessStartInfo("sh", "\"" + Path.Combine(root, "stubs", "device", "start") + "\" \"" + port + "\" " + options)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // ReadLine runs on a task so a process that never prints is given up after 30 seconds.
            // Its first line must be exactly "ready".
            var ready = Task.Run(() => process.StandardOutput.ReadLine());
            Assert.True(ready.Wait(30000) && ready.Result == "ready", "the stand-in device did not start");
            return process;
        }

        public void Dispose()
        {
            // SIGTERM lets the start script stop socat and the device it started.
            foreach (var process in _processes)
                Process.Start("kill", process.Id.ToString()).WaitForExit();
            foreach (var process in _processes)
                process.WaitForExit(5000);
            Directory.Delete(_dir, true);
        }
    }

    /// <summary>
    /// The device script's calls of FennelinModule, with tables as the Lua bridge hands them
    /// over (integers as long), against the stand-in devices. ConnectionClose is not run: it
    /// stops the worker through ThreadStopHelper, which names the WPF FennelinApplication and so
    /// does not load under Mono.
    /// </summary>
    public class FennelinDeviceTests : IClassFixture<StandInDevices>
    {
        /// <summary>
        /// Static and shared by all test instances. The constructor makes it NLog's only rule again
        /// and clears earlier tests' lines. The layout keeps exception text so retry messages can
        /// be matched.
        /// </summary>
        private static readonly MemoryTarget Log = new MemoryTarget { Layout = "${message} ${exception}" };

        private readonly StandInDevices _devices;
        private readonly FennelinModule _module;
        private int _device;

        public FennelinDeviceTests(StandInDevices devices)
        {
            _devices = devices;
            _module = new FennelinModule(UnstartedPlatform());

            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(Log);
            LogManager.Configuration = config;
            Log.Logs.Clear();
        }

        /// <summary>
        /// The platform before its script starts: logs and callbacks are dropped. Its constructor
        /// builds the WPF canvas objects, which do not load under Mono.
        /// </summary>
        private static Platform UnstartedPlatform()
        {
            // GetUninitializedObject skips the constructor, so every field stays null or zero
            // except _lua, set by reflection to a LuaThreadQueue for this platform.
            var platform = (Platform)FormatterServices.GetUninitializedObject(typeof(Platform));
            typeof(Platform).GetField("_lua", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(platform, new LuaThreadQueue(platform));
            return platform;
        }

        private static LuaTableWrapper Table(params object[] pairs)
        {
            var table = new LuaTableWrapper();
            // Arguments alternate key and value; an odd count throws IndexOutOfRangeException.
            for (var i = 0; i < pairs.Length; i += 2)
                table[pairs[i]] = pairs[i + 1];
            return table;
        }

        private static LuaTableWrapper List(params long[] values)
        {
            var table = new LuaTableWrapper();
            for (var i = 0; i < values.Length; i++)
                table[(long)(i + 1)] = values[i];
            return table;
        }

        private void Connect(string port, bool duplex, long addressBits, long maxDataLength = 128)
        {
            _device = _module.ConnectionCreate(FennelinModule.SERIAL_PORT, Table(
                "port", port, "baudRate", 38400L, "duplex", duplex, "messageTimeout", 300L,
                "resendCount", 2L, "maxDataLength", maxDataLength, "addressBits", addressBits));
        }

        private int AddRegion(long number, long offset, long length)
        {
            // byteOrder32 {3, 2, 1, 0} shows in TypedWrites: -123456789, which is 0xF8A432EB,
            // comes back as bytes F8 A4 32 EB, most significant first.
            return _module.RegionAdd(_device, Table("number", number, "offset", offset, "length", length,
                "byteOrder16", List(1, 0), "byteOrder32", List(3, 2, 1, 0)));
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 10 seconds (200 × 50 ms), then asserts the condition once more so a
            // timeout fails the test.
            for (var i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void ComportList_NamesTheSerialPortsAndNoBlePortWithoutTheBleLibrary()
        {
            var list = _module.ComportList();
            var names = ComPort.GetList().Select(p => p.Name).ToArray();

            // The list is a Lua-style table: its "length" and entries 1 to n must equal the serial
            // port names in order, with no extra port.
            Assert.Equal(names.Length, list["length"]);
            Assert.Equal(names, Enumerable.Range(1, names.Length).Select(i => list[i]).ToArray());
        }

        [Fact]
        public void DeviceUpdateAndBufferUpdate_CarryTheRegionToTheDeviceAndBackInChunks()
        {
            // maxDataLength 3 is below the region's length of 8, so each transfer has to be split.
            Connect(_devices.Full, true, FennelinModule.ADDRESS_BITS_8, 3);
            var region = AddRegion(3, 16, 8);
            var bytes = new long[] { 0xDE, 0xAD, 0xBE, 0xEF, 1, 2, 3, 4 };
            // A new region starts INVALID. It becomes MODIFIED after a local Write and VALID once
            // DeviceUpdate has sent it.
            Assert.Equal(FennelinModule.REGION_INVALID, _module.RegionState(region, 16, 8));

            _module.Write(region, 16, 8, List(bytes));
            Assert.Equal(FennelinModule.REGION_MODIFIED, _module.RegionState(region, 16, 8));
            _module.DeviceUpdate(region);
            WaitFor(() => _module.RegionState(region, 16, 8) == FennelinModule.REGION_VALID);

            // Zeroing the buffer before BufferUpdate means the final read can only match if the
            // bytes came back from the device.
            _module.Write(region, 16, 8, List(0, 0, 0, 0, 0, 0, 0, 0));
            _module.BufferUpdate(region);
            WaitFor(() => _module.RegionState(region, 16, 8) == FennelinModule.REGION_VALID);

            var read = _module.Read(region, 16, 8);
            Assert.Equal(bytes, Enumerable.Range(1, 8).Select(i => Convert.ToInt64(read[i])).ToArray());
        }

        [Fact]
        public void TypedWrites_PassAHalfDuplexDeviceWith32BitCellsAndReadBackInTheirByteOrder()
        {
            Connect(_devices.Half, false, FennelinModule.ADDRESS_BITS_32);
            // Cells here are 4 bytes: the region is 10 cells from address 4, and each typed write
            // takes one address. "Fennel" padded to 8 takes addresses 12 and 13. The whole-region
            // calls below pass 40, the region's size in bytes.
            var region = AddRegion(1, 4, 10);

            _module.WriteInt8(region, 4, 0x9C);
            _module.WriteInt16(region, 5, -1234);
            _module.WriteUInt16(region, 6, 65000);
            _module.WriteInt32(region, 7, -123456789);
            _module.WriteUInt32(region, 8, 4000000000);
            _module.WriteIQ22(region, 9, -2.5);
            _module.WriteSprc_t(region, 10, 12.34);
            _module.WriteSmeas_t(region, 11, -5.67);
            _module.WriteASCII(region, 12, "Fennel", 8);
            _module.DeviceUpdate(region);
            WaitFor(() => _module.RegionState(region, 4, 40) == FennelinModule.REGION_VALID);

            _module.Write(region, 4, 40, List(new long[40]));
            _module.BufferUpdate(region);
            WaitFor(() => _module.RegionState(region, 4, 40) == FennelinModule.REGION_VALID);

            Assert.Equal(0x9C, _module.ReadInt8(region, 4));
            Assert.Equal(-1234, _module.ReadInt16(region, 5));
            Assert.Equal(65000, _module.ReadUInt16(region, 6));
            Assert.Equal(-123456789, _module.ReadInt32(region, 7));
            Assert.Equal(4000000000u, _module.ReadUInt32(region, 8));
            Assert.Equal(-2.5, _module.ReadIQ22(region, 9));
            Assert.Equal(12.34, _module.ReadSprc_t(region, 10));
            Assert.Equal(-5.67, _module.ReadSmeas_t(region, 11));
            Assert.Equal("Fennel\0\0", _module.ReadASCII(region, 12, 8));
            var int32 = _module.Read(region, 7, 4);
            Assert.Equal(new byte[] { 0xF8, 0xA4, 0x32, 0xEB }, Enumerable.Range(1, 4).Select(i => Convert.ToByte(int32[i])).ToArray());
        }

        [Fact]
        public void DeviceUpdate_PastTheDevicesMemory_FailsAfterItsTriesAndLeavesTheCellsModified()
        {
            Connect(_devices.Full, true, FennelinModule.ADDRESS_BITS_8);
            // 4090 plus 16 is past the 4096 bytes the Full device has for a region.
            var region = AddRegion(5, 4090, 16);
            _module.WriteInt32(region, 4090, 7);

            _module.DeviceUpdate(region);
            // The failure reaches the test only through the log, so it waits for the message of
            // try 2.
            WaitFor(() => Log.Logs.Any(line => line.Contains("Try #2: DeviceUpdateTask(5-4090-16): wrong count 0")));

            // The states are bit flags: the cells stay MODIFIED because their data never reached
            // the device, and are INVALID as well.
            Assert.Equal(FennelinModule.REGION_MODIFIED | FennelinModule.REGION_INVALID, _module.RegionState(region, 4090, 16));
        }
    }
}
