using System;
using System.IO;

namespace DalbeDex.Core.IO.Ports.Ble
{
	/// <summary>
	/// Bluetooth port over BleNative. The library drives one device at a time; the name "BLE<n>"
	/// picks its device number n.
	/// </summary>
	public class BlePort : Port
	{
		private const string PREFIX = "BLE";

		private bool _isOpen;


		/// <summary>
		/// One entry per device the library reports. A negative code, also a missing library,
		/// gives an empty list.
		/// </summary>
		public static PortInfo[] GetList()
		{
			var count = BleNative.GetDeviceNumbers();
			var result = new PortInfo[Math.Max(count, 0)];

			for (var i = 0; i < result.Length; i++)
			{
				result[i] = new PortInfo(PortType.BLE, PREFIX + i);
			}

			return result;
		}

		private static int Check(int code)
		{
			if (code < 0)
				throw new IOException("BLE error " + code);

			return code;
		}


		public BlePort(string name, int baudRate)
			: base(name, baudRate)
		{
		}

		/// <summary>
		/// The worker calls Open before every pass, so an open port is left as it is.
		/// </summary>
		public override void Open()
		{
			if (_isOpen)
				return;

			Check(BleNative.DeviceOpen(int.Parse(Name.Substring(PREFIX.Length)), BaudRate));
			_isOpen = true;
		}

		public override void Close()
		{
			if (!_isOpen)
				return;

			_isOpen = false;
			Check(BleNative.DeviceClose());
		}

		public override int Write(byte[] data, int offset, int length)
		{
			var buffer = new byte[length];
			Array.Copy(data, offset, buffer, 0, length);
			Check(BleNative.DeviceWrite(buffer, length));
			return length;
		}

		/// <summary>
		/// Returns the count read, 0 when nothing has arrived yet.
		/// </summary>
		public override int Read(byte[] data, int offset, int length)
		{
			var buffer = new byte[length];
			var count = Check(BleNative.DeviceRead(buffer, length));
			Array.Copy(buffer, 0, data, offset, count);
			return count;
		}

		public override void Clear()
		{
			Check(BleNative.ClearReadBuffer());
		}
	}
}
