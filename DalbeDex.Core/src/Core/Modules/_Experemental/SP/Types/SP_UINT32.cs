/*
 * Reads and writes a 32-bit unsigned integer stored little-endian, with an optional mask and bit
 * range applied on read; the scaling and rounding arguments are ignored.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;

namespace DalbeDex.Core.Modules._Experemental.SP.Types
{
    public class SP_UINT32 : SPValType<uint>
    {
        public SP_UINT32(SP_Factory factory)
            : base(factory)
        {
        }

        protected override uint FromBytesInternal(byte[] data, int? mask, double? koef, string round, byte? startBit, byte? endBit)
        {
            // The bytes are assembled in an int, so FF FF FF FF is -1 here; the uint cast at the
            // end turns it back into 4294967295.
            var result = data[3] << 24 | data[2] << 16 | data[1] << 8 | data[0];
            if (mask.HasValue)
            {
                // The mask works on the signed int form, whose bit pattern is the same as the
                // unsigned value's.
                result &= mask.Value;
            }
            if (startBit.HasValue && endBit.HasValue)
            {
                result = GetBits(result, startBit.Value, endBit.Value);
            }
            return (uint)result;
        }

        protected override void ToBytesInternal(byte[] data, uint value)
        {
            data[0] = unchecked((byte)value);
            data[1] = unchecked((byte)(value >> 8));
            data[2] = unchecked((byte)(value >> 16));
            data[3] = unchecked((byte)(value >> 24));
        }

        public override int ByteCount => 4;
    }
}
