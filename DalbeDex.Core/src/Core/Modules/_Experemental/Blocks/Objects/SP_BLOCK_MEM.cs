/*
 * Block stored in a byte array: Get, Set and segment read, write and fill work on it directly, and
 * each Size change reallocates it to the new size.
 */
using System;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Utils;

namespace DalbeDex.Core.Modules._Experemental.Blocks.Objects
{
	public class SP_BLOCK_MEM : SPBlock
	{
		private byte[] _buffer;

		public SP_BLOCK_MEM(SP_Factory factory) : base(factory)
		{
			// Null until the first Size change, so Get and Set before then throw.
			_buffer = null;
		}

		public override byte Get(int index)
		{
			return _buffer[index];
		}

		public override void Set(int index, byte value)
		{
			_buffer[index] = value;
		}

		protected override void OnSizeChanged(SPValueEventArgs<int> args)
		{
			if (_buffer == null)
			{
				_buffer = new byte[Size.Value];
				return;
			}

			// Growing keeps every old byte and zero-fills the rest, so 4 to 6 keeps bytes 0 to 3;
			// shrinking keeps the first Size bytes.
			if (_buffer.Length < Size.Value)
			{
				var temp = new byte[Size.Value];
				Array.Copy(_buffer, 0, temp, 0, _buffer.Length);
				_buffer = temp;
			}
			else if (_buffer.Length > Size.Value)
			{
				var temp = new byte[Size.Value];
				Array.Copy(_buffer, 0, temp, 0, temp.Length);
				_buffer = temp;
			}
		}

		protected override byte[] ReadInternal(SPSegment segment)
		{
			byte[] data = new byte[segment.Size];
			Array.Copy(_buffer, segment.Offset, data, 0, segment.Size);
			return data;
		}

		protected override void WriteInternal(SPSegment segment, byte[] data)
		{
			Array.Copy(data, 0, _buffer, segment.Offset, segment.Size);
		}

		protected override void FillInternal(SPSegment segment, byte value)
		{
			for (int i = segment.Offset; i <= segment.Last; i++)
			{
				_buffer[i] = value;
			}
		}

		public byte[] Buffer
		{
			// The live array, replaced on each resize, so a reference held across a resize no
			// longer tracks the block.
			get { return _buffer; }
		}
	}
}
