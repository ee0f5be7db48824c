/*
 * Reads and writes a single signed byte, with an optional mask and bit range applied on read; the
 * scaling and rounding arguments are ignored.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;

namespace DalbeDex.Core.Modules._Experemental.SP.Types
{
    public class SP_INT8 : SPValType<sbyte>
    {
        public SP_INT8(SP_Factory factory)
            : base(factory)
        {
        }

        protected override sbyte FromBytesInternal(byte[] data, int? mask, double? koef, string round, byte? startBit, byte? endBit)
        {
            // The byte is read unsigned, 0 to 255; the sbyte cast at the end maps 0xFF to -1 in
            // the default unchecked context.
            int result = data[0];
            if (mask.HasValue)
            {
                result &= mask.Value;
            }
            if (startBit.HasValue && endBit.HasValue)
            {
                result = GetBits(result, startBit.Value, endBit.Value);
            }
            return (sbyte)result;
        }

        protected override void ToBytesInternal(byte[] data, sbyte value)
        {
            // Writes the two's-complement byte, so -1 becomes 0xFF.
            data[0] = unchecked((byte)value);
        }

        public override int ByteCount => 1;
    }
}
