/*
 * Reads and writes a 16-bit signed integer stored little-endian, with an optional mask and bit
 * range applied on read; the scaling and rounding arguments are ignored.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;

namespace DalbeDex.Core.Modules._Experemental.SP.Types
{
    public class SP_INT16 : SPValType<short>
    {
        public SP_INT16(SP_Factory factory)
            : base(factory)
        {
        }

        protected override short FromBytesInternal(byte[] data, int? mask, double? koef, string round, byte? startBit, byte? endBit)
        {
            // Low byte first: FE FF gives 0xFFFE, which the short cast at the end turns into -2.
            var result = data[1] << 8 | data[0];
            if (mask.HasValue)
            {
                result &= mask.Value;
            }
            // The mask is applied before the bit range, and the range is used only when both ends
            // are given.
            if (startBit.HasValue && endBit.HasValue)
            {
                result = GetBits(result, startBit.Value, endBit.Value);
            }
            return (short)result;
        }

        protected override void ToBytesInternal(byte[] data, short value)
        {
            data[0] = unchecked((byte)value);
            data[1] = unchecked((byte)(value >> 8));
        }

        public override int ByteCount => 2;
    }
}
