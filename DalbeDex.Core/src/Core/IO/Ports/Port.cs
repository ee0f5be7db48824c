/*
 * Abstract byte port with a factory: Create returns a BLE port when the name starts with "BLE" and
 * a COM port otherwise, and subclasses supply open, close, read, write and clear. PortInfo pairs
 * one of the type constants with a port name.
 */
using System;

namespace DalbeDex.Core.IO.Ports
{
	public abstract class Port
	{
		public const int BLE = 0x1;
		public const int COM = 0x2;

		private const int DEFAULT_BAUD_RATE = 38400;

		public static Port Create(string name, int baudRate)
		{
			// The prefix test is case-sensitive, so "ble1" gives a COM port, and a null name
			// throws.
			if (name.StartsWith("BLE"))
			{
				return new Ble.BlePort(name, baudRate);
			}
			else
			{
				return new Com.ComPort(name, baudRate);
			}
		}

		public Port(string name, int baudRate)
		{
			Name = name;
			BaudRate = baudRate;		
		}

		public abstract void Open();
		public abstract void Close();
		public abstract int Write(byte[] data, int offset, int length);
		public abstract int Read(byte[] data, int offset, int length);
		public abstract void Clear();

		public int Write(byte[] data)
		{
			return Write(data, 0, data.Length);
		}

		public int Read(byte[] data)
		{
			return Read(data, 0, data.Length);
		}

		public string Name { get; }
		public int BaudRate { get; }
	}

	public class PortInfo
	{
		public PortInfo(int type, string name)
		{
			Type = type;
			Name = name;
		}

		public int Type { get; }
		public string Name { get; }
	}
}
