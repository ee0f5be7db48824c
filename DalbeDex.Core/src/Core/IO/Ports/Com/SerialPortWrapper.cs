using System;
using System.IO.Ports;

namespace DalbeDex.Core.IO.Ports.Com
{
    /// <summary>
    /// Opens a System.IO.Ports.SerialPort with one stop bit and no handshake, and gives ComPort
    /// the few calls it makes. Dispose closes the port.
    /// </summary>
    public class SerialPortWrapper : IDisposable
    {
        public SerialPortWrapper(string name, int baudRate, int dataBits, Parity parity)
        {
            _serialPort = new SerialPort(name, baudRate, parity, dataBits, StopBits.One);
            _serialPort.Handshake = Handshake.None;
            _serialPort.Open();
        }


        public int BytesToRead
        {
            get { return _serialPort.BytesToRead; }
        }


        public int Read(byte[] buffer, int offset, int count)
        {
            return _serialPort.Read(buffer, offset, count);
        }


        public void Write(byte[] buffer, int offset, int count)
        {
            _serialPort.Write(buffer, offset, count);
        }


        /// <summary>Drops what is waiting in the input and the output buffer.</summary>
        public void Discard()
        {
            _serialPort.DiscardInBuffer();
            _serialPort.DiscardOutBuffer();
        }


        public void Dispose()
        {
            _serialPort.Dispose();
        }


        SerialPort _serialPort;
    }
}
