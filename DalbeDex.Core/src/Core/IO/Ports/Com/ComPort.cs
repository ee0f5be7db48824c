/*
 * Exposes a system serial port through the Port base class, addressed by name and baud rate. Open
 * builds a SerialPortWrapper with 8 data bits and no parity. Close disposes it and resets the
 * field so Open can build a new one. Clear, Read and Write act on that wrapper, and Read and Write
 * use it without a null check, so Open must come first. GetList turns the system's port names into
 * COM PortInfo entries.
 */
using System;
using System.IO.Ports;

namespace DalbeDex.Core.IO.Ports.Com
{
    /// <remarks>
    /// 为了线程的安全性，方法都不支持多线程调用，除非特别说明。
    /// </remarks>
    public class ComPort : Port
    {
        #region static fields

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();


        #endregion


        #region static methods

        /// <summary>获取端口的状态信息列表</summary>
        /// <remarks>
        /// 如果有异常，返回空列表。
        /// </remarks>
        public static PortInfo[] GetList()
        {
            try
            {
                var names = SerialPort.GetPortNames();
                var result = new PortInfo[names?.Length ?? 0];

                for (var i = 0; i < names.Length; i++)
                {
                    result[i] = new PortInfo(PortType.COM, names[i]);
                }

                return result;
            }
            catch (Exception ex)
            {
                logger.Error(ex, nameof(GetList));
                return new PortInfo[0];
            }
        }


        #endregion


        public ComPort(string name, int baudRate)
            : base(name, baudRate)
        {   }


        public override void Open()
        {
            // A second Open keeps the existing wrapper rather than opening the port again.
            if (_serialPort == null)
            {
                _serialPort = new SerialPortWrapper(Name, BaudRate, DEFAULT_DATA_BITS, DEFAULT_PARITY);
            }
        }


        public override void Close()
        {
            if (_serialPort != null)
            {
                try
                {
                    _serialPort.Dispose();
                }
                finally
                {
                    // Cleared in finally so that a failing Dispose still lets a later Open create
                    // a fresh wrapper.
                    _serialPort = null;
                }
            }
        }


        public override void Clear()
        {
            if (_serialPort != null)
            {
                _serialPort.Discard();
            }
        }


        public override int Read(byte[] data, int offset, int length)
        {
            // An empty receive buffer returns 0 without calling the wrapper's Read.
            if (_serialPort.BytesToRead <= 0)
            {
                return 0;
            }

            return _serialPort.Read(data, offset, length);
        }


        public override int Write(byte[] data, int offset, int length)
        {
            _serialPort.Write(data, offset, length);
            // Reports the requested length as written, not a count taken from the wrapper.
            return length;
        }


        const int DEFAULT_DATA_BITS = 8;
        const Parity DEFAULT_PARITY = Parity.None;


        SerialPortWrapper _serialPort;
    }
}
