/*
 * Reads and writes a single unsigned byte, with an optional mask and bit range applied on read;
 * the scaling and rounding arguments are ignored.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;

namespace DalbeDex.Core.Modules._Experemental.SP.Types
{
    public class SP_UINT8 : SPValType<byte>
    {
        public SP_UINT8(SP_Factory factory)
            : base(factory)
        {
        }

        protected override byte FromBytesInternal(byte[] data, int? mask, double? koef, string round, byte? startBit, byte? endBit)
        {
            // The byte is widened to int so the mask and GetBits work on an int; the byte cast at
            // the end keeps the low 8 bits.
            int result = data[0];
            if (mask.HasValue)
            {
                result &= mask.Value;
            }
            if (startBit.HasValue && endBit.HasValue)
            {
                result = GetBits(result, startBit.Value, endBit.Value);
            }
            return (byte)result;
        }

        protected override void ToBytesInternal(byte[] data, byte value)
        {
            // The value is stored as it is, since one unsigned byte needs no conversion.
            data[0] = value;
        }

        public override int ByteCount => 1;
    }
}
