using System;

namespace DalbeDex.Core.IO.Ports
{
	/// <summary>
	/// Port kinds as PortInfo carries them, the same values as Port.BLE and Port.COM.
	/// </summary>
	public static class PortType
	{
		public const int BLE = Port.BLE;
		public const int COM = Port.COM;
	}
}
