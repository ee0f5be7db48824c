/*
 * Converts a little-endian 32-bit fixed-point value with 22 fraction bits to a double and back.
 * Reading applies the mask, the bit range, division by 2^22, an optional factor and an optional
 * rounding format, in that order. Writing only scales and truncates.
 */
using System;

using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.Modules._Experemental.SP.Types
{
    public class SP_IQ22 : SPValType<double>
    {
        public SP_IQ22(SP_Factory factory)
            : base(factory)
        {
        }

        protected override double FromBytesInternal(byte[] data, int? mask, double? koef, string round, byte? startBit, byte? endBit)
        {
            var result = data[3] << 24 | data[2] << 16 | data[1] << 8 | data[0];
            if (mask.HasValue)
            {
                result &= mask.Value;
            }
            if (startBit.HasValue && endBit.HasValue)
            {
                result = GetBits(result, startBit.Value, endBit.Value);
            }
            // 0x00600000 is 6291456, which divided by 2^22 gives 1.5; a negative raw value gives a
            // negative result.
            var num = result / Math.Pow(2, 22);
            if (koef.HasValue)
            {
                num *= koef.Value;
            }
            if (!StringExtension.IsNullOrEmpty(round))
            {
                // The round string is used as a numeric format and the text is parsed back, so
                // 1.2345 with "F2" returns 1.23; both steps use the current culture.
                return double.Parse(num.ToString(round));
            }
            return num;
        }

        protected override void ToBytesInternal(byte[] data, double value)
        {
            // The cast truncates toward zero: 2.5 gives 10485760, stored as 00 00 A0 00.
            var result = (int)(value * Math.Pow(2, 22));
            data[0] = unchecked((byte)result);
            data[1] = unchecked((byte)(result >> 8));
            data[2] = unchecked((byte)(result >> 16));
            data[3] = unchecked((byte)(result >> 24));
        }

        public override int ByteCount => 4;
    }
}
