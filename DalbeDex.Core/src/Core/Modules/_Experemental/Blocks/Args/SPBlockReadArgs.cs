/*
 * Options for reading from a block, filled from a script table by FromLua; an absent key leaves
 * its nullable field null rather than zero.
 */
using DalbeDex.Core.Modules._Experemental.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.Blocks.Args
{
	public class SPBlockReadArgs : SPCallbackArgs
	{
		public int? Offset { get; set; }
		public SP_Type Type { get; set; }
		public int? Size { get; set; }
		public int? Mask { get; set; }
		public double? Koef { get; set; }
		public string Round { get; set; }
		public byte? StartBit { get; set; }
		public byte? EndBit { get; set; }
	}
}
