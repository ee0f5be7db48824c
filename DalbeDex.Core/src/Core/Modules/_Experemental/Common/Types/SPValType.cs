/*
 * Base for value types that turn raw bytes into script values and back. The non-generic class
 * fixes the interface callers use with any element count, while the generic class splits a buffer
 * into ByteCount-sized pieces for FromBytesInternal and packs values through ToBytesInternal into
 * one buffer. Subclasses supply ByteCount and the per-element conversions.
 */
using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Utils;
using DalbeDex.Utils;
using System;
using System.Linq;

namespace DalbeDex.Core.Modules._Experemental.Common.Types
{
    public abstract class SPValType : SPTypeBase
    {
        public SPValType(SP_Factory factory) : base(factory)
        {
        }
        /// <summary>
        /// The size argument is the number of elements, not bytes; the buffer is expected to hold
        /// size times ByteCount bytes.
        /// </summary>
        public abstract object FromBytes(byte[] data, int size, int? mask, double? koef, string round, byte? startBit, byte? endBit);
        public abstract byte[] ToBytes(object data, int size);

        protected override string GetName()
        {
            return this.GetType().Name;
        }
        
        public abstract int ByteCount { get; }
    }

    public abstract class SPValType<T> : SPValType
    {
        public SPValType(SP_Factory factory) : base(factory)
        {
        }

        protected abstract T FromBytesInternal(byte[] data, int? mask, double? koef, string round, byte? startBit, byte? endBit);
        protected abstract void ToBytesInternal(byte[] data, T value);
        public sealed override object FromBytes(byte[] data, int size, int? mask, double? koef, string round, byte? startBit, byte? endBit)
        {
            // A length mismatch returns null rather than throwing. For example, ByteCount 2 with
            // size 3 needs exactly 6 bytes, and 5 or 7 gives null.
            if (data == null || data.Length != size * ByteCount)
            {
                return null;
            }
            // A single element comes back as the value itself, while two or more come back as an
            // object array, so callers must handle both shapes.
            if (size == 1)
            {
                return FromBytesInternal(data, mask, koef, round, startBit, endBit);
            }
            var values = new object[size];
            for (int j = 0; j < size; j++)
            {
                // Element j is copied from offset j * ByteCount; with ByteCount 2 the third
                // element reads bytes 4 and 5. Size 0 with an empty buffer yields an empty array.
                var itemBytes = new byte[ByteCount];
                Array.Copy(data, j * ByteCount, itemBytes, 0, ByteCount);
                values[j] = FromBytesInternal(itemBytes, mask, koef, round, startBit, endBit);
            }
            return values;
        }

        /// <summary>
        /// Extracts bits from through to, both inclusive, shifted down to bit 0. For from=2 and
        /// to=4, the mask is 7&lt;&lt;2 = 28, and 54 (110110 in binary) gives (54 &amp; 28)
        /// &gt;&gt; 2 = 5.
        /// </summary>
        protected int GetBits(int number, int from, int to)
        {
            var mask = ((1 << ((to - from) + 1)) - 1) << from;
            return (number & mask) >> from;
        }
        public sealed override byte[] ToBytes(object value, int size)
        {
            Array items;
            // A Lua table supplies one value per element. Any other value is wrapped as a
            // single-element array, so writing it with size above 1 needs more items than exist.
            if (value is LuaTable values)
            {
                items = LuaHelper.ToArray(values);
            }
            else
            {
                items = new[] { value };
            }
            var bytes = new byte[ByteCount * size];
            // The loop reads exactly size items; a source with fewer items makes GetValue throw
            // IndexOutOfRangeException, and extra items are ignored.
            for (int j = 0; j < size; j++)
            {
                var itemBytes = new byte[ByteCount];
                // Convert.ChangeType rounds to even for integer T, so 2.5 gives 2 and 3.5 gives 4.
                // Whole numbers come from the script as long.
                if(items.GetValue(j) is double || items.GetValue(j) is long) 
                    ToBytesInternal(itemBytes, (T)Convert.ChangeType(items.GetValue(j), typeof(T)));
                else if(items.GetValue(j) is T)
                    ToBytesInternal(itemBytes, (T)items.GetValue(j));
                // Elements that are neither a number nor T leave their slot zero-filled.
                Array.Copy(itemBytes, 0, bytes, j * ByteCount, ByteCount);
            }
            return bytes;
        }
    }
}
