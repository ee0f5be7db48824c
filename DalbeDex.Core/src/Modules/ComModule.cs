/*
 * Exposes serial ports to Lua. Create stores a ComPort with its settings under a handle, and
 * Connect opens it. Read and Write move bytes between the port and a stream element named by a
 * second handle. Connect and Disconnect run synchronously, while Read and Write run on the thread
 * pool. Each outcome is reported by queuing the optional Lua callback with the platform: with no
 * argument on success and with the caught exception on failure, so errors are never thrown to the
 * caller.
 */
using System;
using System.IO.Ports;
using System.Threading;
using DalbeDex.Core.Utils;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using DalbeDex.Utils;
using Task = System.Threading.Tasks.Task;

namespace DalbeDex.Modules
{
    [PlatformModule]
    public class ComModule : PlatformUtilModule
    {
        public ComModule(Platform platform) : base(platform)
        {
        }

        public ComModule() : this(null)
        {
        }

        [PlatformFunction]
        public int Create(NLua.LuaTable settings)
        {
            var port = new ComPort();
            port.Init(settings);
            return Handles.Add(port).Handle;
        }

        [PlatformFunction]
        public void Update(int handle, NLua.LuaTable settings)
        {
            // This only changes the stored settings. An open port keeps its old values until the
            // next Connect builds a new SerialPort from them.
            Handles.Get<ComPort>(handle).Init(settings);
        }

        [PlatformFunction]
        public void Destroy(int handle)
        {
            Handles.Remove<ComPort>(handle);
        }

        [PlatformFunction]
        public void Connect(int handle, NLua.LuaFunction callback)
        {
            var port = Handles.Get<ComPort>(handle);

            // Any exception from opening the port is caught and passed to the callback instead of
            // being thrown back to Lua.
            try
            {
                port.Connect();
                if (callback != null) Platform.AddFunction(callback);
            }
            catch (Exception ex)
            {
                if (callback != null) Platform.AddFunction(callback, ex);
            }
        }

        [PlatformFunction]
        public void Disconnect(int handle, NLua.LuaFunction callback)
        {
            var port = Handles.Get<ComPort>(handle);

            try
            {
                port.Disconnect();
                if (callback != null) Platform.AddFunction(callback);
            }
            catch (Exception ex)
            {
                if (callback != null) Platform.AddFunction(callback, ex);
            }
        }

        [PlatformFunction]
        public NLua.LuaTable List()
        {
            var portNames = SerialPort.GetPortNames();
            var lTable = Platform.NewTable();

            // Lua gets a 1-based array plus an explicit length field. With two ports found, the
            // table holds length = 2 and names at keys 1 and 2; with none found, it holds only
            // length = 0.
            if (portNames.IsNullOrEmpty())
            {
                lTable["length"] = 0;
            }
            else
            {
                lTable["length"] = portNames.Length;
                for (var i = 0; i < portNames.Length; i++)
                {
                    lTable[i + 1] = portNames[i];
                }
            }

            return lTable;
        }

        [PlatformFunction]
        public void Read(int handle, int memoryBlock, int offset, int length, NLua.LuaFunction callback)
        {
            var comport = Handles.Get<ComPort>(handle);
            var block = GetElement<Luas.LuaElementStream>(memoryBlock);

            Task.Run(() =>
            {
                    try
                    {
                        // Read returns exactly length bytes even when it times out, so the block
                        // always receives a full-length write, with zeros where nothing arrived.
                        var data = comport.Read(length);
                        block.Write(offset, length, data);
                        if (callback != null) Platform.AddFunction(callback);
                    }
                    catch (Exception ex)
                    {
                        if (callback != null) Platform.AddFunction(callback, ex);
                    }
            });
        }

        [PlatformFunction]
        public void Write(int handle, int memoryBlock, int offset, int length, NLua.LuaFunction callback)
        {
            var comport = Handles.Get<ComPort>(handle);
            var block = GetElement<Luas.LuaElementStream>(memoryBlock);
            // The bytes are taken from the block before the task starts. For a MemoryBlock, Read
            // returns a fresh array, so later changes to the block do not alter what is sent.
            var data = block.Read(offset, length);

            Task.Run(() =>
            {
                try
                {
                    comport.Write(data);
                    if (callback != null) Platform.AddFunction(callback);
                }
                catch (Exception ex)
                {
                    if (callback != null) Platform.AddFunction(callback, ex);
                }
            });
        }

        /// <summary>
        /// Holds the connection settings and the SerialPort opened from them. A SerialPort exists
        /// only between Connect and the next Disconnect or Dispose.
        /// </summary>
        public class ComPort : Luas.LuaElement
        {
            private const int DEFAULT_BAUD_RATE = 38400;
            private const int DEFAULT_DATA_BITS = 8;
            private const int DEFAULT_TIMEOUT = 100;
            private const bool DEFAULT_DUPLEX = true;
            private const Parity DEFAULT_PARITY = Parity.None;

            private SerialPort _serialPort;

            public int ReadTimeout { get; set; }
            public int WriteTimeout { get; set; }
            public string Port { get; set; }
            public int BaudRate { get; set; }
            public int DataBits { get; set; }
            public bool Duplex { get; set; }

            public ComPort()
            {
                BaudRate = DEFAULT_BAUD_RATE;
                DataBits = DEFAULT_DATA_BITS;
                ReadTimeout = DEFAULT_TIMEOUT;
                WriteTimeout = DEFAULT_TIMEOUT;
                Duplex = DEFAULT_DUPLEX;
            }

            public override void Dispose()
            {
                // Closing before disposing and then clearing the field lets Dispose run
                // repeatedly, which Connect and Disconnect both rely on.
                if (_serialPort != null)
                {
                    if (_serialPort.IsOpen) _serialPort.Close();
                    _serialPort.Dispose();
                    _serialPort = null;
                }
            }

            /// <summary>
            /// Only keys present in the table overwrite the current value, so Update can change one
            /// field and keep the rest. An empty port string is ignored, just like a missing one.
            /// </summary>
            public void Init(NLua.LuaTable settings)
            {
                var port = LuaHelper.GetString(settings, "port");
                if (!string.IsNullOrEmpty(port)) Port = port;
                var baudRate = LuaHelper.GetInt32(settings, "baudRate");
                if (baudRate.HasValue) BaudRate = baudRate.Value;
                var dataBits = LuaHelper.GetInt32(settings, "dataBits");
                if (dataBits.HasValue) DataBits = dataBits.Value;
                var readTimeout = LuaHelper.GetInt32(settings, "readTimeout");
                if (readTimeout.HasValue) ReadTimeout = readTimeout.Value;
                var writeTimeout = LuaHelper.GetInt32(settings, "writeTimeout");
                if (writeTimeout.HasValue) WriteTimeout = writeTimeout.Value;
                var duplex = LuaHelper.GetBool(settings, "duplex");
                if (duplex.HasValue) Duplex = duplex.Value;
            }

            public void Connect()
            {
                // Any open port is closed first, so a second Connect reopens the port with the
                // current settings rather than leaving the old one open.
                Disconnect();

                _serialPort = new SerialPort
                {
                    PortName = Port,
                    BaudRate = BaudRate,
                    DataBits = DataBits,
                    Parity = Parity.None,
                    ReadTimeout = ReadTimeout,
                    WriteTimeout = WriteTimeout
                };

                _serialPort.Open();
            }

            public void Disconnect()
            {
                Dispose();
            }

            /// <summary>
            /// Polls until count bytes have arrived or ReadTimeout milliseconds have passed,
            /// sleeping 1 ms whenever nothing is waiting. The array always has count bytes, and any
            /// part not filled stays zero. For example, with count 4 and ReadTimeout 100, if three
            /// bytes arrive in time, the result is those three bytes followed by 0.
            /// </summary>
            public byte[] Read(int count)
            {
                var startTick = Environment.TickCount;
                var buffer = new byte[count];
                var remainCount = count;

                while (Environment.TickCount - startTick < ReadTimeout)
                {
                    if (_serialPort.BytesToRead <= 0)
                    {
                        Thread.Sleep(1);
                        continue;
                    }

                    // SerialPort.Read may return fewer bytes than requested, so the write index
                    // count - remainCount advances only by what was actually read.
                    remainCount -= _serialPort.Read(buffer, count - remainCount, remainCount);
                    if (remainCount <= 0) break;
                }

                return buffer;
            }

            public void Write(byte[] data)
            {
                _serialPort.Write(data, 0, data.Length);
            }
        }
    }
}
