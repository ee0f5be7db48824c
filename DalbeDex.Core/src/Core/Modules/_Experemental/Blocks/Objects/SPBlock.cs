using System;
using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.Errors;

namespace DalbeDex.Core.Modules._Experemental.Blocks.Objects
{
	/// <summary>
	/// Base of the memory blocks. Read, Write and Fill check the range against Size, run the
	/// subclass's Internal method and then raise OnRead or OnWrite with the script callback.
	/// </summary>
	public abstract class SPBlock : SPObject, SP_Block
	{
		private readonly SP_ObjectProperty<int> _size;
		private readonly SP_ObjectEventProperty _onRead;
		private readonly SP_ObjectEventProperty _onWrite;

		public SPBlock(SP_Factory factory) : base(factory)
		{
			_size = RegisterProperty(nameof(Size), 0);
			_size.ValueChanged += (object sender, SPValueEventArgs<int> args) => { OnSizeChanged(args); };
			_onRead = RegisterEventProperty(nameof(OnRead), SPBlockModule.ON_READ);
			_onWrite = RegisterEventProperty(nameof(OnWrite), SPBlockModule.ON_WRITE);
		}

		#region Core
		public abstract byte Get(int index);

		public abstract void Set(int index, byte value);

		public byte[] Read(int offset, int size, LuaFunction callback)
		{
			var data = ReadInternal(GetSegment(offset, size));
			_onRead.Raise(callback);
			return data;
		}

		public void Write(int offset, byte[] data, LuaFunction callback)
		{
			if (data == null)
				throw SPErrModule.WrongProps("data");
			WriteInternal(GetSegment(offset, data.Length), data);
			_onWrite.Raise(callback);
		}

		public void Fill(int offset, int size, byte value, LuaFunction callback)
		{
			FillInternal(GetSegment(offset, size), value);
			_onWrite.Raise(callback);
		}
		#endregion

		#region Base
		protected abstract byte[] ReadInternal(SPSegment segment);

		protected abstract void WriteInternal(SPSegment segment, byte[] data);

		protected abstract void FillInternal(SPSegment segment, byte value);

		protected virtual void OnSizeChanged(SPValueEventArgs<int> args)
		{
		}

		/// <summary>
		/// The range offset .. offset + size must lie inside the block.
		/// </summary>
		protected SPSegment GetSegment(int offset, int size)
		{
			if (offset < 0 || size < 0 || offset + size > _size.Value)
				throw SPErrModule.WrongProps($"offset {offset}, size {size} (block size {_size.Value})");
			return new SPSegment(offset, size);
		}

		/// <summary>
		/// Tells the listeners of the object table that the block's data or state changed.
		/// </summary>
		protected void OnChanged()
		{
			Factory.Objects.OnChanged(EventArgs.Empty);
		}
		#endregion

		#region Properties
		public SP_ObjectProperty<int> Size
		{
			get { return _size; }
		}

		public SP_ObjectEventProperty OnRead
		{
			get { return _onRead; }
		}

		public SP_ObjectEventProperty OnWrite
		{
			get { return _onWrite; }
		}
		#endregion
	}
}
