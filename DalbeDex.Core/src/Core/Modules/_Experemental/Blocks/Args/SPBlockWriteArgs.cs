/*
 * Options for writing a value to a block, filled from a script table; absent keys leave the
 * nullable fields null.
 */
using DalbeDex.Core.Modules._Experemental.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.Blocks.Args
{
	public class SPBlockWriteArgs : SPCallbackArgs
	{
		public int? Offset { get; set; }
		public object Value { get; set; }
		public SP_Type Type { get; set; }
		public int? Size { get; set; }
	}
}
