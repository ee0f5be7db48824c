/*
 * Keeps a device's memory regions in step with the hardware over a serial port, and loads or saves
 * region contents as S-record text. BufferUpdate and DeviceUpdate queue tasks that one background
 * thread serves. Each round the thread copies the queue under _syncRoot, opens the port and lets
 * each task exchange one chunk of at most MaxDataLength bytes. Tasks that finish or fail are
 * removed. Every exchange starts with the six-byte header from GetHeader: a read copies the
 * device's reply into the Region, and a write sends the Region's bytes. Progress and outcome reach
 * Lua through the task's callback, which is queued on the platform.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using NLog;
using NLua;
using DalbeDex.Core.IO.Ports;
using DalbeDex.Exceptions;
using DalbeDex.Providers.Fennelin.Modules;
using DalbeDex.Core.DataContexts.Objects.Devices;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Threading;
using DalbeDex.Core.Services.Dtos.Objects.Devices;
using DalbeDex.Luas;
using DalbeDex.Utils;

namespace DalbeDex.Providers.Fennelin.Devices
{
    public class Device : LuaElement
    {
        #region Fields
        /// <summary>
        /// Used when BaudRate is left at 0; OpenPort picks it when it creates the port.
        /// </summary>
        private const int DEFAULT_BAUD_RATE = 38400;
        /// <summary>
        /// Used for the settings a script leaves out: one byte per cell, and chunks that a
        /// length byte can carry and that stay whole cells of every size.
        /// </summary>
        private const int DEFAULT_ADDRESS_BITS = 1;
        /// <summary>
        /// Milliseconds allowed for one whole exchange (header, read-back, reply and body
        /// together), because Write and Read share one start tick.
        /// </summary>
        private const int DEFAULT_MESSAGE_TIMEOUT = 500;
        /// <summary>
        /// Attempts per chunk before the task fails.
        /// </summary>
        private const int DEFAULT_RESEND_COUNT = 3;
        /// <summary>
        /// Bytes sent or received per exchange. GetHeader casts the length to one byte, so values
        /// over 255 would wrap in the header.
        /// </summary>
        private const int DEFAULT_MAX_DATA_LENGTH = 128;
        private const int HEADER_SIZE = 6;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly FennelinModule _module;

        /// <summary>
        /// Regions keyed by Number. The number also fills the low four bits of each header's first
        /// byte, so only regions 0 to 15 can be exchanged.
        /// </summary>
        private readonly Dictionary<int, Region> _regions;
        /// <summary>
        /// Region numbers whose exchanges are logged as hex; each UpdateTask checks this list once,
        /// when it is created.
        /// </summary>
        private readonly List<int> _logProtocolRegions;

        /// <summary>
        /// Guards _tasks, which the public update calls add to and the worker thread removes from.
        /// </summary>
        private readonly object _syncRoot;
        private readonly List<UpdateTask> _tasks;
        /// <summary>
        /// Created lazily by ThreadStart.
        /// </summary>
        private Thread _tasksThread;
        #endregion

        #region Properties
        public string Name { get; set; }
        public int BaudRate { get; set; }
        public int AddressBits { get; set; }

        public int MessageTimeout { get; set; }
        public int ResendCount { get; set; }
        public int MaxDataLength { get; set; }

        public bool Duplex { get; set; }

        public Dictionary<int, Region> Regions
        {
            get { return _regions; }
        }

        public FennelinModule Module
        {
            get { return _module; }
        }

        public List<int> LogProtocolRegions
        {
            get { return _logProtocolRegions; }
        }
        #endregion

        #region Classes
        /// <summary>
        /// Raised when the device's reply reports a byte count other than the one requested;
        /// UpdateTask retries the chunk on it.
        /// </summary>
        private class WrongCountException : Exception
        {
            public WrongCountException(int count)
            {
                Count = count;
            }

            public int Count { get; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Lowercase hex without separators, for protocol logs: {0x0A, 0xFF} gives "0aff".
        /// </summary>
        protected static string ByteArrayToString(byte[] ba)
        {
            var hex = new StringBuilder(ba.Length*2);
            foreach (var b in ba)
            {
                hex.AppendFormat("{0:x2}", b);
            }
            return hex.ToString();
        }

        /// <summary>
        /// First header byte: bit 7 is the write flag, bits 6 to 4 are fixed at 101, and bits 3 to
        /// 0 carry the region. Example: a write to region 3 gives 1101 0011 = 0xD3, and a read
        /// gives 0x53. A region needing more than four binary digits, including any negative
        /// number, throws.
        /// </summary>
        protected static byte GetSig(bool write, int region)
        {
            var binaryRegion = Convert.ToString(region, 2);
            while (binaryRegion.Length > 4) throw new Exception("Wrong region number");
            while (binaryRegion.Length < 4) binaryRegion = "0" + binaryRegion;

            var binaryResult = (write ? "1" : "0") + "101" + binaryRegion;
            return (byte) Convert.ToInt32(binaryResult, 2);
        }

        /// <summary>
        /// Builds the request header: signature, start address as three bytes most significant
        /// first, length as one byte, then a zero. BitConverter returns host byte order, so on a
        /// little-endian host start 0x012345 yields 01 23 45. Bits of start above 24 and of length
        /// above 8 are dropped.
        /// </summary>
        protected static byte[] GetHeader(int region, int start, int length, bool write)
        {
            var bytes = BitConverter.GetBytes(start);
            return new[]
                {
                    GetSig(write, region),
                    bytes[2],
                    bytes[1],
                    bytes[0],
                    (byte)length,
                    (byte)0
                };
        }

        /// <summary>
        /// Turns each pair of hex digits into a byte, so "0aff" becomes {0x0A, 0xFF}. An odd-length
        /// string throws on the last pair.
        /// </summary>
        protected static byte[] StringToByteArray(string hex)
        {
            return
               Enumerable.Range(0, hex.Length)
                    .Where(x => x%2 == 0)
                    .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                    .ToArray();
        }

        /// <summary>
        /// Concatenates the data bytes of every S1, S2 and S3 record in file order and discards
        /// their addresses. Other record types and empty lines are skipped. The count byte covers
        /// address, data and checksum, so the data length is count minus 3, 4 or 5 for 2-, 3- or
        /// 4-byte addresses. Slicing by count also leaves out the checksum and any trailing
        /// carriage return.
        /// </summary>
        protected static byte[] SRecToBuffer(string content)
        {
            var result = new List<byte>();

            foreach (var line in content.Split('\n'))
            {
                if (string.IsNullOrEmpty(line)) continue;
                switch (line.Substring(0, 2))
                {
                    case "S1":
                        var sizeS1 = int.Parse(line.Substring(2, 2), NumberStyles.HexNumber);
                        var offsetS1 = int.Parse(line.Substring(4, 4), NumberStyles.HexNumber);
                        var bufferS1 = StringToByteArray(line.Substring(8, (sizeS1 - 3) * 2));
                        result.AddRange(bufferS1);
                        break;
                    case "S2":
                        var sizeS2 = int.Parse(line.Substring(2, 2), NumberStyles.HexNumber);
                        var regionS2 = int.Parse(line.Substring(4, 6), NumberStyles.HexNumber);
                        var bufferS2 = StringToByteArray(line.Substring(10, (sizeS2 - 4) * 2));
                        result.AddRange(bufferS2);
                        break;
                    case "S3":
                        var sizeS3 = int.Parse(line.Substring(2, 2), NumberStyles.HexNumber);
                        var offsetS3 = int.Parse(line.Substring(6, 6), NumberStyles.HexNumber);
                        var bufferS3 = StringToByteArray(line.Substring(12, (sizeS3 - 5)*2));
                        result.AddRange(bufferS3);
                        break;
                }
            }

            return result.ToArray();
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Only the settings below get defaults. Name, BaudRate and Duplex keep their type defaults
        /// until set, and a BaudRate of 0 falls back to DEFAULT_BAUD_RATE when the port opens.
        /// </summary>
        public Device(FennelinModule module)
        {
            _module = module;

            _regions = new Dictionary<int, Region>();
            _logProtocolRegions = new List<int>();

            _syncRoot = new object();
            _tasks = new List<UpdateTask>();

            AddressBits = DEFAULT_ADDRESS_BITS;
            MessageTimeout = DEFAULT_MESSAGE_TIMEOUT;
            ResendCount = DEFAULT_RESEND_COUNT;
            MaxDataLength = DEFAULT_MAX_DATA_LENGTH;
        }
        #endregion

        #region LuaScriptObject implementation
        public override void Dispose()
        {
            Close();
        }
        #endregion

        #region Public
        /// <summary>
        /// Stops the worker first, then drops the queued tasks without calling their callbacks.
        /// </summary>
        public void Close()
        {
            ThreadStop();
            lock (_syncRoot)
            {
                _tasks.Clear();
            }
        }

        /// <summary>
        /// Queues a read from the device into the region. start is a cell address and length a byte
        /// count (Region passes cells times Bits). A null step becomes 0, which suppresses
        /// intermediate progress calls but keeps the final one.
        /// </summary>
        public virtual void BufferUpdate(int region, int start, int length, int? step, LuaFunction callback = null)
        {
            ThreadStart();
            lock (_syncRoot)
            {
                _tasks.Add(new BufferUpdateTask(this, region, start, length, step == null ? 0 : step.Value, callback));
            }
        }

        /// <summary>
        /// Queues a write of the region's current bytes to the device; the arguments are as in
        /// BufferUpdate.
        /// </summary>
        public virtual void DeviceUpdate(int region, int start, int length, int? step, LuaFunction callback = null)
        {
            ThreadStart();
            lock (_syncRoot)
            {
                _tasks.Add(new DeviceUpdateTask(this, region, start, length, step == null ? 0 : step.Value, callback));
            }
        }

        /// <summary>
        /// Dictionary.Add throws if a region with the same Number is already present.
        /// </summary>
        public void AddRegion(Region region)
        {
            _regions.Add(region.Number, region);
        }

        public void RemoveRegion(Region region)
        {
            _regions.Remove(region.Number);
        }

        /// <summary>
        /// Flattens the firmware S-record file into one buffer and writes it into the region from
        /// its first cell, marking those cells with Write's default state. The region must be large
        /// enough to hold the whole buffer.
        /// </summary>
        public void FirmwareLoad(string id, int regionHandle, string key = null)
        {
            var region = Module.Handles.Get<Region>(regionHandle);
            var buffer = SRecToBuffer(Module.Platform.IO.FileRead(Module.Platform.Context.Folder.GetFirmwarePath(id, key)));
            region.Write(buffer, region.Offset, buffer.Length);
        }

        /// <summary>
        /// Loads an S-record file into regions. S3 addresses are split into one region byte and a
        /// three-byte cell offset, the layout BufferSave writes; a given regionHandle overrides the
        /// region byte. S1 and S2 records take their region only from regionHandle, so files
        /// containing them need it. Written cells get Write's default state. Always returns 1.
        /// </summary>
        public int BufferLoad(string path, bool validatePath, int? regionHandle = null)
        {
            Region regionConstant = null;
            if (regionHandle != null)
            {
                regionConstant = Module.Handles.Get<Region>(regionHandle.Value);
            }

            var content = validatePath
                ? Module.Platform.IO.FileRead(path)
                : Module.Platform.IO.FileReadDirect(path);

            foreach (var line in content.Split('\n'))
            {
                if (string.IsNullOrEmpty(line)) continue;
                switch (line.Substring(0, 2))
                {
                    case "S1":
                        var sizeS1 = int.Parse(line.Substring(2, 2), NumberStyles.HexNumber);
                        var regionS1 = regionConstant.Number;
                        var offsetS1 = int.Parse(line.Substring(4, 4), NumberStyles.HexNumber);
                        var bufferS1 = StringToByteArray(line.Substring(8, (sizeS1 - 3) * 2));
                        _regions[regionS1].Write(bufferS1, offsetS1, bufferS1.Length);
                        break;
                    case "S2":
                        var sizeS2 = int.Parse(line.Substring(2, 2), NumberStyles.HexNumber);
                        var regionS2 = regionConstant.Number;
                        var offsetS2 = int.Parse(line.Substring(4, 6), NumberStyles.HexNumber);
                        var bufferS2 = StringToByteArray(line.Substring(10, (sizeS2 - 4) * 2));
                        _regions[regionS2].Write(bufferS2, offsetS2, bufferS2.Length);
                        break;
                    case "S3":
                        var sizeS3 = int.Parse(line.Substring(2, 2), NumberStyles.HexNumber);
                        // Example: an S3 record with count 09 and address 02000010 writes 4 data
                        // bytes to region 2 from cell 0x10.
                        var regionS3 = regionConstant == null ? int.Parse(line.Substring(4, 2), NumberStyles.HexNumber) : regionConstant.Number;
                        var offsetS3 = int.Parse(line.Substring(6, 6), NumberStyles.HexNumber);
                        var bufferS3 = StringToByteArray(line.Substring(12, (sizeS3 - 5) * 2));
                        _regions[regionS3].Write(bufferS3, offsetS3, bufferS3.Length);
                        break;
                }
            }
            return 1;
        }

        /// <summary>
        /// Appends regions to the file as S3 lines. regions is a Lua table of region handles;
        /// non-integer values are skipped. An absent or empty selection saves every region. Always
        /// returns 1.
        /// </summary>
        public int BufferSave(string path, bool validatePath, LuaTableWrapper regions)
        {
            List<Region> regionList = null;
            if (regions != null)
            {
                foreach (var key in regions.Keys)
                {
                    var region = regions[key].GetInt32();
                    if (region != null)
                    {
                        var regionValue = Module.Handles.Get<Region>(region.Value);
                        if (regionList == null) regionList = new List<Region>();
                        regionList.Add(regionValue);
                    }
                }
            }

            if (regionList == null)
            {
                regionList = _regions.Select(p => p.Value).ToList();
            }

            var result = string.Empty;
            foreach (var region in regionList)
            {
                // Byte size of the region; i counts bytes, and index converts them back to a cell
                // address.
                var regionSize = region.Length*region.Bits;
                var i = 0;
                const int size = 16;
                while (i < regionSize)
                {
                    // Works in chunks of 16 bytes, the last one shorter. Example: Number 2, Offset
                    // 0x100, Bits 2 and Length 20 give 40 bytes in chunks of 16, 16 and 8 at cells
                    // 0x100, 0x108 and 0x110. The first line starts S31502000100.
                    var bodySize = i + size > regionSize ? regionSize - i : size;
                    var index = region.Offset + i/region.Bits;
                    var regionData = region.Read(index, bodySize);
                    if (result != string.Empty) result += "\n";
                    var regionName = region.Number.ToString("X2") + index.ToString("X6");
                    // Count is data plus 5, so BufferLoad's count minus 5 recovers the data
                    // length. The eight address digits are the region, then the cell offset. Lines
                    // are joined by newlines, with none after the last.
                    result += "S3" + (bodySize + 5).ToString("X2") + regionName + BitConverter.ToString(regionData).Replace("-", "");

                    i += bodySize;
                }
            }
            if (!validatePath) Module.Platform.IO.FileAppendDirect(path, result);
            else Module.Platform.IO.FileAppend(path, result);

            return 1;
        }
        #endregion

        #region Private
        /// <summary>
        /// Starts a single background worker on first use; later calls find it already set.
        /// </summary>
        private void ThreadStart()
        {
            if (_tasksThread == null)
            {
                _tasksThread = new Thread(ThreadWorker);
                _tasksThread.IsBackground = true;
                _tasksThread.Start();
            }
        }

        private void ThreadStop()
        {
            if (_tasksThread != null) ThreadStopHelper.Stop(ref _tasksThread, "Fennelin device '" + Name + "'");
        }

        /// <summary>
        /// Serves all tasks in rounds. The queue is copied under the lock, so Update, which blocks
        /// on the port, runs without holding the lock and new tasks can be queued meanwhile. Each
        /// round every task sends one chunk, so several tasks interleave chunk by chunk. A task
        /// returning true, whether finished or failed, leaves the queue.
        /// </summary>
        private void ThreadWorker()
        {
            Port port = null;

            while (true)
            {
                try
                {
                    UpdateTask[] tasks = null;
                    lock (_syncRoot)
                    {
                        tasks = _tasks.ToArray();
                    }

                    if (tasks.Length > 0)
                    {
                        // The port is opened every round. If that fails, the exception is handed
                        // to every task, and each one reports it and is removed.
                        var exception = OpenPort(ref port);
                        for (var i = 0; i < tasks.Length; i++)
                        {
                            if (tasks[i].Update(port, exception))
                            {
                                lock (_syncRoot)
                                {
                                    _tasks.Remove(tasks[i]);
                                }
                            }
                        }
                        // Yields between busy rounds; an empty queue is polled every 10 ms.
                        Thread.Sleep(0);
                    }
                    else
                    {
                        Thread.Sleep(10);
                    }
                }
                catch (ThreadAbortException)
                {
                    ClosePort(ref port);
                }
                catch (Exception e)
                {
                    // Any other error is logged and the loop continues, leaving the remaining
                    // queued tasks for the next round.
                    logger.Error(e);
                    Module.Platform.LogError(e);
                }
            }
        }

        /// <summary>
        /// Creates the port once, named by Name, and calls Open on it each round. On failure the
        /// port is closed and dropped so the next round recreates it, and the error is returned
        /// rather than thrown.
        /// </summary>
        private Exception OpenPort(ref Port port)
        {
            try
            {
                if (port == null)
                {
                    port = Port.Create(Name, BaudRate == 0
                        ? DEFAULT_BAUD_RATE
                        : BaudRate);
                }
                port.Open();

                return null;
            }
            catch (Exception e)
            {
                logger.Error(e, "Method: OpenPort");
                ClosePort(ref port);
                return e;
            }
        }

        /// <summary>
        /// Nulls the reference only after a successful Close; a failing Close is logged and the
        /// reference is kept.
        /// </summary>
        private void ClosePort(ref Port port)
        {
            try
            {
                if (port != null)
                {
                    port.Close();
                    port = null;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Method: ClosePort");
            }
        }
        #endregion

        #region Inner classes
        /// <summary>
        /// Moves one range between a region and the device in chunks of at most MaxDataLength
        /// bytes, one chunk per Update call. Subclasses supply the single exchange (UpdateInternal)
        /// and the step that runs once every chunk has succeeded (UpdateComplete).
        /// </summary>
        private abstract class UpdateTask
        {
            #region Constants
            /// <summary>
            /// Pause in milliseconds before retrying a chunk after a count mismatch or a timeout.
            /// </summary>
            protected const int RESEND_TIMEOUT = 500;
            #endregion

            #region Fields
            private Device _device;

            private int _region;
            private int _start;
            private int _length;
            private int _step;
            private LuaFunction _callback;

            /// <summary>
            /// Cell address of the next chunk.
            /// </summary>
            private int _currentStart;
            /// <summary>
            /// Bytes not yet taken into a chunk.
            /// </summary>
            private int _currentLength;
            /// <summary>
            /// Last progress percentage reported. Starting at -step lets the first chunk report as
            /// soon as progress reaches 0.
            /// </summary>
            private int _currentDone;

            private bool _logProtocol;
            #endregion

            #region Properties
            public Device Device
            {
                get { return _device; }
            }
            #endregion

            #region Constructors
            public UpdateTask(Device device, int region, int start, int length, int step, LuaFunction callback)
            {
                _device = device;

                _region = region;
                _start = start;
                _length = length;
                _step = step;
                _callback = callback;

                _currentStart = _start;
                _currentLength = _length;
                _currentDone = -_step;

                _logProtocol = Device.LogProtocolRegions.IndexOf(_region) >= 0;
            }
            #endregion

            #region Methods
            /// <summary>
            /// Splits off the next chunk, tries it up to ResendCount times, then advances the
            /// cursor. Returns true when the task is done: either after UpdateComplete and a final
            /// callback with 100, or after any failure, which passes the error message and current
            /// progress to the callback. False means more chunks remain.
            /// </summary>
            public bool Update(Port port, Exception exception)
            {
                var currentLength = _currentLength;
                var currentStart = _currentStart;
                // Only the part beyond MaxDataLength stays pending. Example: length 300 with
                // MaxDataLength 128 gives chunks of 128, 128 and 44.
                if (currentLength > _device.MaxDataLength)
                {
                    currentLength = _device.MaxDataLength;
                    _currentLength -= _device.MaxDataLength;
                }
                else
                {
                    _currentLength = 0;
                }

                // Progress counts the current chunk as done before it is sent, so 300 bytes give
                // 43, 85 and then 100.
                var progress = 100 - (int)Math.Round(100 * (double)_currentLength / _length, 0);

                try
                {
                    // A port that failed to open fails the task without any attempt.
                    if (exception != null) throw exception;

                    string message = null;
                    // Only count mismatches and timeouts are retried, each after a pause and a
                    // port Clear. The last failing try skips the platform log here, because the
                    // PlatformException thrown after the loop reports it. Any other exception
                    // fails the task at once.
                    for (var i = 0; i < Device.ResendCount; i++)
                    {
                        try
                        {
                            message = null;
                            UpdateInternal(port, _region, currentStart, currentLength);
                            break;
                            
                        }
                        catch (WrongCountException e)
                        {
                            logger.Error(e);
                            message = string.Format("Try #{0}: {1}({2}-{3}-{4}): wrong count {5}", i+1, GetType().Name, _region, currentStart, currentLength, e.Count);
							if(i != Device.ResendCount - 1 ) Device.Module.Platform.LogError(message);

                            Thread.Sleep(RESEND_TIMEOUT);
                            port.Clear();
                        }
                        catch (TimeoutException e)
                        {
                            logger.Error(e);
                            message = string.Format("Try #{0}: {1}({2}-{3}-{4}): timeout", i + 1, GetType().Name, _region, currentStart, currentLength);
							if(i != Device.ResendCount - 1 ) Device.Module.Platform.LogError(message);

                            Thread.Sleep(RESEND_TIMEOUT);
                            port.Clear();
                        }
                    }

                    if (message != null) throw new PlatformException(message);

                    // Only a full chunk is ever followed by another, so advancing by MaxDataLength
                    // bytes converted to cells lands exactly; with Bits 2, 128 bytes move 64
                    // cells.
                    _currentStart += _device.MaxDataLength / _device.Regions[_region].Bits;

                    // At most one intermediate callback per chunk, and only once progress reaches
                    // the next step. With step 25, the 300-byte example reports 43 after chunk one
                    // (43 ≥ 0) and 85 after chunk two (85 ≥ 25); 100 is left to completion.
                    if (_step > 0 && _callback != null && progress < 100 && progress >= (_currentDone + _step))
                    {
                        _currentDone += _step;

                        _device.Module.Platform.AddFunction(_callback, null, progress);
                    }

                    if (_currentLength == 0)
                    {
                        UpdateComplete(port, _region, _start, _length);

                        if (_callback != null)
                        {
                            _device.Module.Platform.AddFunction(_callback, null, 100);
                        }
                        return true;
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e);
                    // Unwraps one level so a wrapped error's own message reaches the log and the
                    // callback; a PlatformException is logged by its message alone.
                    e = e.InnerException ?? e;
                    if (e is PlatformException)
                    {
                        _device.Module.Platform.LogError(e.Message);
                    }
                    else
                    {
                        _device.Module.Platform.LogError(e);
                    }
                    if (_callback != null)
                    {
                        _device.Module.Platform.AddFunction(_callback, e.Message, progress);
                    }

                    // A failed task is removed, not retried on a later round.
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Writes all of data, continuing after partial writes, within MessageTimeout counted
            /// from ts, the start of the whole exchange. Without Duplex, the same number of bytes
            /// is then read back and dropped before returning.
            /// </summary>
            protected void Write(Port port, byte[] data, int ts)
            {
                var count = data.Length;
                while (Environment.TickCount - ts < _device.MessageTimeout)
                {
                    count -= port.Write(data, data.Length - count, count);
                    if (count == 0)
                    {
                        LogProtocol("write", data);
                        if (!_device.Duplex) Read(port, data.Length, ts);
                        return;
                    }
                    Thread.Sleep(1);
                }
                throw new TimeoutException();
            }

            /// <summary>
            /// Fills a buffer of exactly length bytes from partial reads under the same shared
            /// deadline. Running out of time throws TimeoutException, which Update retries.
            /// </summary>
            protected byte[] Read(Port port, int length, int ts)
            {
                var buffer = new byte[length];
                var count = length;
                while (Environment.TickCount - ts < _device.MessageTimeout)
                {
                    count -= port.Read(buffer, length - count, count);
                    if (count == 0)
                    {
                        LogProtocol("read", buffer);
                        return buffer;
                    }
                    Thread.Sleep(1);
                }
                throw new TimeoutException();
            }

            private void LogProtocol(string message, byte[] buffer)
            {
                if (_logProtocol) _device.Module.Platform.Log(message + " : " + Device.ByteArrayToString(buffer));
            }

            protected abstract void UpdateInternal(Port port, int region, int start, int length);

            protected abstract void UpdateComplete(Port port, int region, int start, int length);
            #endregion

        }

        /// <summary>
        /// Reads a range from the device, collecting each chunk's reply body in order. All of it is
        /// stored into the region only when the last chunk arrives.
        /// </summary>
        private class BufferUpdateTask : UpdateTask
        {
            #region Fields
            /// <summary>
            /// Grows only after a chunk's body is fully read, so a retried chunk is not added
            /// twice.
            /// </summary>
            private readonly List<byte> _result;
            #endregion

            #region Constructors
            public BufferUpdateTask(Device device, int region, int start, int length, int step, LuaFunction callback)
                : base(device, region, start, length, step, callback)
            {
                _result = new List<byte>();
            }
            #endregion

            #region Methods
            /// <summary>
            /// Sends a read header, then reads a header-sized reply whose fifth byte is the number
            /// of bytes the device will send. A count different from length throws
            /// WrongCountException before any body is read.
            /// </summary>
            protected override void UpdateInternal(Port port, int region, int start, int length)
            {
                var data = GetHeader(region, start, length, false);
                var ts = Environment.TickCount;

                Write(port, data, ts);

                var answer = Read(port, data.Length, ts);
                var rdl = answer[4];
                if (rdl != length) throw new WrongCountException(rdl);

                var body = Read(port, rdl, ts);
                _result.AddRange(body);
            }

            /// <summary>
            /// Writes the collected bytes from the task's original start and marks those cells
            /// REGION_VALID.
            /// </summary>
            protected override void UpdateComplete(Port port, int region, int start, int length)
            {
                Device.Regions[region].Write(_result.ToArray(), start, length, FennelinModule.REGION_VALID);
            }
            #endregion
        }

        /// <summary>
        /// Writes a range of region bytes to the device chunk by chunk and marks it valid once
        /// every chunk is acknowledged.
        /// </summary>
        private class DeviceUpdateTask : UpdateTask
        {
            #region Constructors
            public DeviceUpdateTask(Device device, int region, int start, int length, int step, LuaFunction callback)
                : base(device, region, start, length, step, callback)
            {
            }
            #endregion

            #region Methods
            /// <summary>
            /// Sends the write header followed by the chunk's bytes as they are in the region now.
            /// It then checks the acknowledged count in the fifth byte of the header-sized reply.
            /// </summary>
            protected override void UpdateInternal(Port port, int region, int start, int length)
            {
                var header = GetHeader(region, start, length, true);
                var body = Device.Regions[region].Read(start, length);
                var data = new byte[header.Length + body.Length];
                Array.Copy(header, 0, data, 0, header.Length);
                Array.Copy(body, 0, data, header.Length, body.Length);

                var ts = Environment.TickCount;

                Write(port, data, ts);

                var answer = Read(port, header.Length, ts);
                var count = answer[4];
                if (count != length) throw new WrongCountException(count);
            }

            /// <summary>
            /// The region's bytes are left untouched; only their state becomes REGION_VALID.
            /// </summary>
            protected override void UpdateComplete(Port port, int region, int start, int length)
            {
                Device.Regions[region].SetState(start, length, FennelinModule.REGION_VALID);
            }
            #endregion
        }
        #endregion
    }
}
