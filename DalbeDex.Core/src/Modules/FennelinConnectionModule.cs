/*
 * Exposes serial-port connections to Lua scripts as platform functions that work on integer
 * handles. Create builds a ComPort from a settings table and registers it in Handles. Update,
 * Connect, Disconnect, Read, Write and Destroy then look the port up again by that handle. Connect
 * and Disconnect catch any exception and pass it, or nothing on success, to Platform.AddFunction
 * with the Lua callback instead of throwing. Read and Write find their memory block through the
 * modules registered with Add, and parse their trailing Lua arguments with ActionParams. Settings
 * reach the SerialPort only when Connect runs.
 */
using NLua;
using DalbeDex.Core.Utils;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using DalbeDex.Utils;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Timers;

namespace DalbeDex.Modules
{
    [PlatformModule]
    public class FennelinConnectionModule : PlatformUtilModule
    {
        public FennelinConnectionModule(Platform platform) : base(platform)
        {
        }

        public FennelinConnectionModule() : this(null)
        {
        }

        [PlatformFunction]
        public int Create(int type, LuaTable settings)
        {
            // Only SERIAL_PORT is handled. Any other type registers nothing and returns 0.
            switch (type)
            {
                case SERIAL_PORT:
                    ComPort port = new ComPort();
                    // Init applies the table over the constructor defaults. A table that sets only
                    // port gives 38400 baud, 8 data bits and 100 ms read and write timeouts.
                    port.Init(settings);
                    // The port stays in Handles until Destroy, and Lua holds only the returned
                    // handle.
                    return Handles.Add(port).Handle;
                default:
                    break;
            }
            return 0;
        }

        [PlatformFunction]
        public void Update(int handle, LuaTable settings)
        {
            // Init overrides only the keys present in the table. The values reach the SerialPort
            // only on the next Connect, so an Update on an open port changes nothing until it
            // reconnects.
            var port = Handles.Get<ComPort>(handle);
            port.Init(settings);
        }

        [PlatformFunction]
        public void Destroy(int handle)
        {
            Handles.Remove<ComPort>(handle);
        }

        [PlatformFunction]
        public void Connect(int handle, LuaFunction callback)
        {
            var port = Handles.Get<ComPort>(handle);
            // Failures from the port, such as SerialPort.Open throwing, are caught here. They are
            // passed with the callback to Platform.AddFunction rather than thrown back into Lua.
            // When callback is null, nothing reports them.
            try
            {
                port.Connect();
                if (callback != null)
                {
                    // On success the callback is passed without an exception argument, which is
                    // how the two outcomes differ.
                    Platform.AddFunction(callback);
                }
            }
            catch (Exception ex)
            {
                if(callback != null)
                {
                    Platform.AddFunction(callback, ex);
                }
            }
        }

        [PlatformFunction]
        public void Disconnect(int handle, LuaFunction callback)
        {
            var port = Handles.Get<ComPort>(handle);
            try
            {
                // Disconnect disposes the SerialPort but leaves the ComPort registered, so Connect
                // can reopen it later under the same handle.
                port.Disconnect();
                if (callback != null)
                {
                    Platform.AddFunction(callback);
                }
            }
            catch (Exception ex)
            {
                if (callback != null)
                {
                    Platform.AddFunction(callback, ex);
                }
            }
        }

        [PlatformFunction]
        public void Read(int handle, int memoryBlock, params object[] args)
        {
            var port = Handles.Get<ComPort>(handle);
            // The memory block belongs to another module. GetElement searches the modules added to
            // this one and throws when none of them holds the handle.
            var block = GetElement<MemoryModule.MemoryBlock>(memoryBlock);
            // ActionParams reads the optional start, length, step and callback from the trailing
            // Lua arguments.
            port.Read(block, new ActionParams(args));
        }

        [PlatformFunction]
        public void Write(int handle, int memoryBlock, params object[] args)
        {
            var port = Handles.Get<ComPort>(handle);
            var block = GetElement<MemoryModule.MemoryBlock>(memoryBlock);
            port.Write(block, new ActionParams(args));
        }

        /// <summary>
        /// Holds the connection settings as properties, plus a SerialPort that exists only from
        /// Connect until Disconnect or Dispose.
        /// </summary>
        public class ComPort : Luas.LuaElement
        {
            private const int DEFAULT_BAUD_RATE = 38400;
            private const int DEFAULT_DATA_BITS = 8;
            /// <summary>
            /// SerialPort timeouts are in milliseconds, so reads and writes default to 100 ms.
            /// </summary>
            private const int DEFAULT_TIMEOUT = 100;
            private const bool DEFAULT_DUPLEX = true;
            /// <summary>
            /// Parity has no property and no settings key, so every Connect opens the port with no
            /// parity.
            /// </summary>
            private const Parity DEFAULT_PARITY = Parity.None;

            private SerialPort _serialPort;

            /// <summary>
            /// Port has no default, so a port name must come from Init before Connect. SerialPort
            /// throws when PortName is set to null.
            /// </summary>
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
                // Closing before disposing, then clearing the field, makes a second call do
                // nothing and lets Connect build a fresh SerialPort.
                if(_serialPort != null)
                {
                    if (_serialPort.IsOpen)
                    {
                        _serialPort.Close();
                    }
                    _serialPort.Dispose();
                    _serialPort = null;
                }
            }

            /// <summary>
            /// Each key is applied only when present, and port only when non-empty, so the table
            /// acts as a partial update. For example, {baudRate = 9600} changes the baud rate and
            /// keeps the port name and timeouts already set.
            /// </summary>
            public void Init(LuaTable settings)
            {
                string port = settings.GetString("port");
                if (!string.IsNullOrEmpty(port))
                {
                    Port = port;
                }
                int? baudRate = settings.GetInt32("baudRate");
                if (baudRate != null)
                {
                    BaudRate = baudRate.Value;
                }
                int? dataBits = settings.GetInt32("dataBits");
                if (dataBits != null)
                {
                    DataBits = dataBits.Value;
                }
                int? readTimeout = settings.GetInt32("readTimeout");
                if (readTimeout != null)
                {
                    ReadTimeout = readTimeout.Value;
                }
                int? writeTimeout = settings.GetInt32("writeTimeout");
                if (writeTimeout != null)
                {
                    WriteTimeout = writeTimeout.Value;
                }
                bool? duplex = settings.GetBool("duplex");
                if (duplex != null)
                {
                    Duplex = duplex.Value;
                }
                int? resendCount = settings.GetInt32("resendCount");
                if(resendCount != null)
                {
                    ResendCount = resendCount.Value;
                }
                int? maxDataLength = settings.GetInt32("maxDataLength");
                if(maxDataLength != null)
                {
                    MaxDataLength = maxDataLength.Value;
                }
                bool? crc = settings.GetBool("crc");
                if (crc != null)
                {
                    CRC = crc.Value;
                }
                int? addressBits = settings.GetInt32("addressBits");
                if (addressBits != null)
                {
                    AddressBits = addressBits.Value;
                }
            }

            public void Connect()
            {
                // Releasing any existing SerialPort first means repeated Connect calls never leave
                // an earlier instance open.
                Disconnect();
                _serialPort = new SerialPort();
                _serialPort.PortName = Port;
                _serialPort.BaudRate = BaudRate;
                _serialPort.DataBits = DataBits;
                _serialPort.Parity = DEFAULT_PARITY;
                _serialPort.ReadTimeout = ReadTimeout;
                _serialPort.WriteTimeout = WriteTimeout;
                // If Open throws, _serialPort stays assigned but closed. Dispose checks IsOpen, so
                // a later Disconnect or Connect still disposes it.
                _serialPort.Open();
            }

            public void Disconnect()
            {
                Dispose();
            }

            public void Read(MemoryModule.MemoryBlock block, ActionParams args)
            {
                block.SetState(0, block.Length, MemoryModule.VALID);
            }

            public void Write(MemoryModule.MemoryBlock block, ActionParams args)
            {
                block.SetState(0, block.Length, MemoryModule.VALID);
            }

            private byte[] ReadInternal(int count)
            {
                int tickBegin = Environment.TickCount;
                byte[] readData = new byte[count];
                int readLength = count;
                while (Environment.TickCount - tickBegin < ReadTimeout)
                {
                    if (_serialPort.BytesToRead > 0)
                    {
                        readLength -= _serialPort.Read(readData, count - readLength, readLength);
                        if (readLength <= 0)
                        {
                            break;
                        }
                    }
                    else
                    {
                        Thread.Sleep(1);
                    }
                }
                return readData;
            }

            private void WriteInternal(byte[] data)
            {
                _serialPort.Write(data, 0, data.Length);
            }

            #region Properties
            /// <summary>
            /// The timeouts, port name, baud rate and data bits are copied into the SerialPort only
            /// in Connect. Changing them on an open port has no effect until the next Connect.
            /// </summary>
            public int ReadTimeout { get; set; }
            public int WriteTimeout { get; set; }
            public string Port { get; set; }
            public int BaudRate { get; set; }
            public int DataBits { get; set; }
            public bool Duplex { get; set; }
            public int ResendCount { get; set; }
            public int MaxDataLength { get; set; }
            public bool CRC { get; set; }
            public int AddressBits { get; set; }
            #endregion
        }

        /// <summary>
        /// Reads the trailing Lua arguments of Read and Write by their count. Four give start,
        /// length, step and callback; three give start, length and callback; two give step and
        /// callback; one gives only the callback. Any other count, including none, leaves every
        /// field null. For example, (0, 16, cb) sets Start 0, Length 16 and leaves Step null.
        /// </summary>
        public class ActionParams
        {
            public ActionParams(object[] args)
            {
                Start = null;
                Length = null;
                Step = null;
                Callback = null;
                switch (args.Length)
                {
                    case 4:
                        Start = args[0].GetInt32();
                        Length = args[1].GetInt32();
                        Step = args[2].GetInt32();
                        // The as cast makes Callback null, without throwing, when the last
                        // argument is not a LuaFunction.
                        Callback = args[3] as LuaFunction;
                        break;
                    case 3:
                        Start = args[0].GetInt32();
                        Length = args[1].GetInt32();
                        Callback = args[2] as LuaFunction;
                        break;
                    case 2:
                        Step = args[0].GetInt32();
                        Callback = args[1] as LuaFunction;
                        break;
                    case 1:
                        Callback = args[0] as LuaFunction;
                        break;
                }
            }
            public int? Start { get; set; }
            public int? Length { get; set; }
            public int? Step { get; set; }
            public LuaFunction Callback { get; set; }
        }

        #region PlatformConst
        /// <summary>
        /// These are exposed to Lua as constants. SERIAL_PORT is the only type value Create
        /// recognizes.
        /// </summary>
        [PlatformConst]
        public const int SERIAL_PORT = 1;
        /// <summary>
        /// Init stores addressBits as given and does not check it against these values.
        /// </summary>
        [PlatformConst]
        public const int ADDRESS_BITS_8 = 1;
        [PlatformConst]
        public const int ADDRESS_BITS_16 = 2;
        [PlatformConst]
        public const int ADDRESS_BITS_32 = 3;
        #endregion
    }
}
