/*
 * Reads and writes a 16-bit unsigned integer stored little-endian, with an optional mask and bit
 * range applied on read; the scaling and rounding arguments are ignored.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;

namespace DalbeDex.Core.Modules._Experemental.SP.Types
{
    public class SP_UINT16 : SPValType<ushort>
    {
        public SP_UINT16(SP_Factory factory)
            : base(factory)
        {
        }

        protected override ushort FromBytesInternal(byte[] data, int? mask, double? koef, string round, byte? startBit, byte? endBit)
        {
            // 34 12 gives 0x1234, which is 4660; a mask of 0x00FF keeps only 0x34, which is 52.
            var result = data[1] << 8 | data[0];
            if (mask.HasValue)
            {
                result &= mask.Value;
            }
            if (startBit.HasValue && endBit.HasValue)
            {
                result = GetBits(result, startBit.Value, endBit.Value);
            }
            return (ushort)result;
        }

        protected override void ToBytesInternal(byte[] data, ushort value)
        {
            data[0] = unchecked((byte)value);
            data[1] = unchecked((byte)(value >> 8));
        }

        public override int ByteCount => 2;
    }
}
