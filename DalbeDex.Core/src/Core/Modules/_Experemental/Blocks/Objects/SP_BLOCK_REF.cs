/*
 * Block that views another Block. Index i maps to Offset + i, or, when PeriodSize and PeriodSkip
 * are both positive, to a strided layout of PeriodSize bytes followed by PeriodSkip skipped bytes.
 * Get and Set map single indices through GetIndex. Read, write and fill split a segment into
 * contiguous runs of the target with GetReferenceSegments and forward each run.
 */
using System;
using System.Collections.Generic;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.Blocks.Objects
{
	public class SP_BLOCK_REF : SPBlock
	{
		private readonly SP_ObjectProperty<SP_Block> _block;
		private readonly SP_ObjectProperty<int> _offset;
		private readonly SP_ObjectProperty<int> _periodSize;
		private readonly SP_ObjectProperty<int> _periodSkip;

		public SP_BLOCK_REF(SP_Factory factory) : base(factory)
		{
			_block = RegisterProperty(nameof(Block), (SP_Block)null);
			_offset = RegisterProperty(nameof(Offset), 0);
			_periodSize = RegisterProperty(nameof(PeriodSize), 0);
			_periodSkip = RegisterProperty(nameof(PeriodSkip), 0);
		}

		#region Core
		public override byte Get(int index)
		{
			// Needs Block set; the period mapping comes first and Offset is added after it.
			return _block.Value.Get((HasPeriod ? GetIndex(index) : index) + Offset);
		}

		public override void Set(int index, byte value)
		{
			_block.Value.Set((HasPeriod ? GetIndex(index) : index) + Offset, value);
		}
		#endregion

		#region Base
		protected override byte[] ReadInternal(SPSegment segment)
		{
			List<byte> result = new List<byte>();

			var segments = GetReferenceSegments(segment);

			segments.ForEach(s =>
			{
				result.AddRange(_block.Value.Read(s.Offset, s.Size, null));
			});

			return result.ToArray();
		}

		protected override void WriteInternal(SPSegment segment, byte[] data)
		{
			var segments = GetReferenceSegments(segment);

			int offset = 0;
			// Data is consumed in run order, so it must hold at least the runs' total size.
			segments.ForEach(s =>
			{
				byte[] dataChunk = new byte[s.Size];
				Array.Copy(data, offset, dataChunk, 0, s.Size);
				offset += s.Size;

				_block.Value.Write(s.Offset, dataChunk, null);
			});
		}

		protected override void FillInternal(SPSegment segment, byte value)
		{
			var segments = GetReferenceSegments(segment);

			segments.ForEach(s =>
			{
				_block.Value.Fill(s.Offset, s.Size, value, null);
			});
		}
		#endregion

		#region Helpers
		private int GetIndex(int i)
		{
			// With PeriodSize 4 and PeriodSkip 2, index 5 is in period 1 at position 1, so it maps
			// to 1 * 6 + 1 = 7.
			return (i / PeriodSize) * (PeriodSize + PeriodSkip) + (i % PeriodSize);
		}

		private List<SPSegment> GetReferenceSegments(SPSegment segment)
		{
			List<SPSegment> result = new List<SPSegment>();

			if (HasPeriod)
			{
				// f and l bound the periods the segment touches. For PeriodSize 4, PeriodSkip 2,
				// Offset 2 and Size 5: f = 0, l = 7 / 4 + 1 = 2, giving full runs at 0 and 6.
				int f = segment.Offset / PeriodSize;
				int l = (segment.Offset + segment.Size) / PeriodSize + ((segment.Offset + segment.Size) % PeriodSize == 0 ? 0 : 1);

				for (int i = f; i < l; i++)
				{
					result.Add(new SPSegment() { Offset = i * (PeriodSize + PeriodSkip), Size = PeriodSize });
				}

				if (result.Count > 0)
				{
					var first = result[0];
					// The first run is moved to start at the segment's mapped start, so in that
					// example it becomes offset 2, size 2; the last run is cut to end at the
					// mapped last index.
					int offset = GetIndex(segment.Offset) - first.Offset;
					first.Offset += offset;
					first.Size -= offset;

					var last = result[result.Count - 1];
					int size = last.Last - GetIndex(segment.Last);
					last.Size -= size;
				}

				result.ForEach(s =>
				{
					s.Offset += Offset;
				});
			}
			else
			{
				result.Add(new SPSegment(segment.Offset + Offset, segment.Size));
			}

			return result;
		}
		#endregion

		#region Properties
		public SP_ObjectProperty<SP_Block> Block
		{
			get { return _block; }
		}

		public int Offset
		{
			get { return _offset.Value; }
			set { _offset.Value = value; }
		}

		public int PeriodSize
		{
			get { return _periodSize.Value; }
			set { _periodSize.Value = value; }
		}

		public int PeriodSkip
		{
			get { return _periodSkip.Value; }
			set { _periodSkip.Value = value; }
		}

		public bool HasPeriod
		{
			// Both must be positive; this also keeps GetIndex from dividing by zero.
			get { return PeriodSize > 0 && PeriodSkip > 0; }
		}
		#endregion
	}
}
