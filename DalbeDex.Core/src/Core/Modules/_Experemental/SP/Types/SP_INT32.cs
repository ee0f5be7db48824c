/*
 * Reads and writes a 32-bit signed integer stored little-endian, applying an optional mask and
 * then a bit range on read; the scaling and rounding arguments are ignored.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;

namespace DalbeDex.Core.Modules._Experemental.SP.Types
{
    public class SP_INT32 : SPValType<int>
    {
        public SP_INT32(SP_Factory factory)
            : base(factory)
        {
        }

        protected override int FromBytesInternal(byte[] data, int? mask, double? koef, string round, byte? startBit, byte? endBit)
        {
            // A top byte of 0x80 or more lands in the sign bit: 01 00 00 80 gives 0x80000001,
            // which is -2147483647.
            var result = data[3] << 24 | data[2] << 16 | data[1] << 8 | data[0];
            if (mask.HasValue)
            {
                result &= mask.Value;
            }
            if (startBit.HasValue && endBit.HasValue)
            {
                result = GetBits(result, startBit.Value, endBit.Value);
            }
            return result;
        }

        protected override void ToBytesInternal(byte[] data, int value)
        {
            // Each shift takes the next byte up, the reverse of the read above.
            data[0] = unchecked((byte)value);
            data[1] = unchecked((byte)(value >> 8));
            data[2] = unchecked((byte)(value >> 16));
            data[3] = unchecked((byte)(value >> 24));
        }

        public override int ByteCount => 4;
    }
}
