/*
 * Cache block whose Buffer is filled from and written back to a backing Block, or, in virtual
 * mode, to Lua functions. Pull copies the segment from Block into Buffer, or calls ImplPull with
 * offset and size and stores the bytes of the returned table. Push does the reverse, or queues
 * ImplPush with offset, size and the data as a table. Size follows Block whenever Block is
 * assigned.
 */
using System;
using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Utils;

namespace DalbeDex.Core.Modules._Experemental.Blocks.Objects
{
	public class SP_BLOCK_CACHE : SPBlockCache
	{
		private readonly SP_ObjectProperty<SP_Block> _block;
		private readonly SP_ObjectProperty<LuaFunction> _implPull;
		private readonly SP_ObjectProperty<LuaFunction> _implPush;

		public SP_BLOCK_CACHE(SP_Factory factory) : base(factory)
		{
			_block = RegisterProperty(nameof(Block), (SP_Block)null);
			_implPull = RegisterProperty(nameof(ImplPull), (LuaFunction)null);
			_implPush = RegisterProperty(nameof(ImplPush), (LuaFunction)null);
			// Only assigning Block updates Size here; a later change to the backing block's own
			// size is not tracked.
			_block.ValueChanged += (sender, args) => OnBlockChanged(args);
		}

		#region Base
		protected override void PushInternal(SPSegment segment, Action<Exception> callback)
		{
			// In virtual mode, push calls the script only when ImplPush is set. The script call is
			// queued, and the callback fires without waiting for it.
			if (IsVirtual)
			{
				if (ImplPush.Value != null)
				{
					var data = ReadInternal(segment);
					Factory.Platform.AddFunctionConvert(ImplPush.Value, null, () =>
					{
						return new object[] { segment.Offset, segment.Size, data.ToTable(Factory.Platform) };
					});
				}
				callback(null);
			}
			else
			{
				// Non-virtual push and pull need Block set, and copy one byte at a time through
				// its Set and Get.
				for (int i = segment.Offset; i <= segment.Last; i++)
				{
					_block.Value.Set(i, Buffer[i]);
				}

				callback(null);
			}
		}

		protected override void PullInternal(SPSegment segment, Action<Exception> callback)
		{
			if (IsVirtual)
			{
				if (ImplPull.Value != null)
				{
					var task = Factory.Platform.AddFunctionConvert(ImplPull.Value, (data) =>
					{
						// A result that is not a table converts to null.
						return (data as LuaTable)?.ToByteArray();
					}, () =>
					{
						return new object[] { segment.Offset, segment.Size };
					});

					// A null task means nothing was queued: the script is not running.
					if (task == null)
					{
						callback(SPErrModule.WrongState("script is not running"));
						return;
					}

					// Blocks the caller until the script function has run; the inner task's Result
					// holds the converted bytes.
					var result = task.Wait();
					result.Wait();

					WriteInternal(segment, (byte[])result.Result);
				}
				// With only ImplPush set, pull changes nothing and still reports success.
				callback(null);
			}
			else
			{
				for (int i = segment.Offset; i <= segment.Last; i++)
				{
					Buffer[i] = _block.Value.Get(i);
				}

				callback(null);
			}
		}
		#endregion

		#region Event Handlers
		protected virtual void OnBlockChanged(Common.Args.SPValueEventArgs<SP_Block> args)
		{
			// A null Block gives size 0.
			Size.Value = _block.Value == null ? 0 : _block.Value.Size.Value;
		}
		#endregion

		#region Properties
		public SP_ObjectProperty<SP_Block> Block
		{
			get { return _block; }
		}

		public SP_ObjectProperty<LuaFunction> ImplPush
		{
			get { return _implPush; }
		}

		public SP_ObjectProperty<LuaFunction> ImplPull
		{
			get { return _implPull; }
		}
		#endregion

		public bool IsVirtual
		{
			get
			{
				return ImplPush.Value != null || ImplPull.Value != null;
			}
		}
	}
}
