using System;

namespace DalbeDex.Core.Modules._Experemental.Blocks.Objects
{
	/// <summary>
	/// Cache state bits, indexed by byte offset. With a page size the bytes of a page share one
	/// state (offset / pageSize), else every byte has its own.
	/// </summary>
	public class SPBlockCacheState
	{
		private byte[] _states;
		private int _pageSize;

		public SPBlockCacheState()
		{
			_states = new byte[0];
			_pageSize = 0;
		}

		/// <summary>
		/// Rebuilds the states for a new block size or page size. Units that stay keep their
		/// state when the page size is unchanged; new units start at 0.
		/// </summary>
		public void Update(int size, int pageSize)
		{
			int count = Math.Max(0, pageSize > 0 ? (size + pageSize - 1) / pageSize : size);
			var states = new byte[count];
			if (pageSize == _pageSize)
			{
				Array.Copy(_states, states, Math.Min(_states.Length, count));
			}
			_states = states;
			_pageSize = pageSize;
		}

		public byte this[int offset]
		{
			get { return _states[GetUnit(offset)]; }
			set { _states[GetUnit(offset)] = value; }
		}

		private int GetUnit(int offset)
		{
			return _pageSize > 0 ? offset / _pageSize : offset;
		}
	}
}
