/*
 * Options for a copy between blocks; keys absent from the script's table leave these nullable
 * fields null.
 */
using DalbeDex.Core.Modules._Experemental.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.Blocks.Args
{
	public class SPBlockCopyArgs : SPCallbackArgs
	{
		public SP_Block Target { get; set; }
		public int? TargetOffset { get; set; }
		public int? Offset { get; set; }
		public int? Size { get; set; }
	}
}
