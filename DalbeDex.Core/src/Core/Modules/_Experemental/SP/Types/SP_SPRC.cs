/*
 * Converts a little-endian 16-bit field counted in hundredths to a double and back. Reading
 * zero-extends the two bytes, applies the mask and bit range, divides by 100, then applies an
 * optional factor and rounding format. Writing rounds to hundredths.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.Modules._Experemental.SP.Types
{
    public class SP_SPRC : SPValType<double>
    {
        public SP_SPRC(SP_Factory factory)
            : base(factory)
        {
        }

        protected override double FromBytesInternal(byte[] data, int? mask, double? koef, string round, byte? startBit, byte? endBit)
        {
            // Both bytes are zero-extended, so results span 0.00 to 655.35 before any factor.
            var result = data[1] << 8 | data[0];
            if (mask.HasValue)
            {
                result &= mask.Value;
            }
            if (startBit.HasValue && endBit.HasValue)
            {
                result = GetBits(result, startBit.Value, endBit.Value);
            }
            // 0x2710 is 10000, which gives 100.00; a koef of 0.5 then makes 50.
            var num = result / 100d;
            if (koef.HasValue)
            {
                num *= koef.Value;
            }
            if (!StringExtension.IsNullOrEmpty(round))
            {
                return double.Parse(num.ToString(round));
            }
            return num;
        }

        /// <summary>
        /// Math.Round rounds halves to even by default, so 0.125 scales to 12.5 and is stored as
        /// 12.
        /// </summary>
        protected override void ToBytesInternal(byte[] data, double value)
        {
            // Only the low 16 bits of the scaled value are stored, so negative inputs
            // come back as large positives when read.
            var result = (int)System.Math.Round(value * 100);
            data[0] = unchecked((byte)result);
            data[1] = unchecked((byte)(result >> 8));
        }

        public override int ByteCount => 2;
    }
}
