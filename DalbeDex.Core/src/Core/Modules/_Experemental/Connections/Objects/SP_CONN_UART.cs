using System;
using System.Linq;
using DalbeDex.Core.IO.Ports.Com;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Errors;

namespace DalbeDex.Core.Modules._Experemental.Connections.Objects
{
    /// <summary>
    /// Serial line through Core's ComPort: 8 data bits, no parity, BaudRate. On a one-wire line
    /// every written byte comes back and is read off after the write.
    /// </summary>
    public class SP_CONN_UART : SPConn
    {
        #region Константы

        private const int DEFAULT_BAUD_RATE = 38400;

        /// <summary>
        /// A port with no device behind it never answers, and a device search waits for every
        /// port, so a read or write on a line gives up after this many milliseconds.
        /// </summary>
        private const int DEFAULT_LINE_TIMEOUT = 1000;

        #endregion

        #region Переменные

        private readonly object _portRoot;
        private readonly SP_ObjectProperty<string> _port;
        private readonly SP_ObjectProperty<int> _baudRate;
        private readonly SP_ObjectProperty<bool> _oneWire;
        private ComPort _comPort;

        #endregion

        #region Конструктор

        public SP_CONN_UART(SP_Factory factory) : base(factory)
        {
            _portRoot = new object();
            _port = RegisterProperty<string>(nameof(Port), null);
            _baudRate = RegisterProperty(nameof(BaudRate), DEFAULT_BAUD_RATE);
            _oneWire = RegisterProperty(nameof(OneWire), false);
            ReadTimeout.Value = DEFAULT_LINE_TIMEOUT;
            WriteTimeout.Value = DEFAULT_LINE_TIMEOUT;
        }

        public override void Dispose()
        {
            base.Dispose();
            DisconnectInternal();
        }

        #endregion

        #region Методы

        /// <summary>
        /// Applies the given properties (Port, BaudRate, ...) and opens the port again.
        /// </summary>
        protected override void ConnectInternal(SP_PropertyList info)
        {
            Update(info);
            if (string.IsNullOrEmpty(_port.Value))
                throw SPErrModule.WrongProps("Port");

            lock (_portRoot)
            {
                DisconnectInternal();
                var port = new ComPort(_port.Value, _baudRate.Value);
                port.Open();
                _comPort = port;
            }
        }

        protected override void DisconnectInternal()
        {
            lock (_portRoot)
            {
                if (_comPort != null)
                {
                    _comPort.Close();
                    _comPort = null;
                }
            }
        }

        /// <summary>
        /// Gives the callback the serial ports of this machine, sorted by name.
        /// </summary>
        protected override void SearchInternal(Action<SPConnInfo[]> callback)
        {
            callback(ComPort.GetList()
                .Select(p => new SPUartInfo { Port = p.Name })
                .OrderBy(i => i.Port)
                .ToArray<SPConnInfo>());
        }

        /// <summary>
        /// Returns the bytes that have arrived, 0 when none; the caller polls.
        /// </summary>
        protected override int ReadSync(byte[] buffer, int offset, int size)
        {
            return GetPort().Read(buffer, offset, size);
        }

        protected override int WriteSync(byte[] buffer, int offset, int size)
        {
            return GetPort().Write(buffer, offset, size);
        }

        private ComPort GetPort()
        {
            var port = _comPort;
            if (port == null)
                throw SPErrModule.WrongState("port is not connected");
            return port;
        }

        #endregion

        #region Свойства

        public SP_ObjectProperty<string> Port { get { return _port; } }

        public SP_ObjectProperty<int> BaudRate { get { return _baudRate; } }

        public SP_ObjectProperty<bool> OneWire { get { return _oneWire; } }

        protected override bool RemoveEcho { get { return _oneWire.Value; } }

        #endregion
    }
}
