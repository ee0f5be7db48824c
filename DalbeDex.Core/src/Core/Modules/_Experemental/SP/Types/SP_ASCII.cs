/*
 * Converts between ASCII text and fixed-size byte fields. Reading decodes the whole buffer and
 * ignores size, mask, scaling and bit range. Writing truncates or zero-pads to the requested size.
 */
using System;
using System.Text;

using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;

namespace DalbeDex.Core.Modules._Experemental.SP.Types
{
    public class SP_ASCII : SPValType
    {
        public SP_ASCII(SP_Factory factory)
            : base(factory)
        {
        }

        public override object FromBytes(byte[] data, int size, int? mask, double? koef, string round, byte? startBit, byte? endBit)
        {
            // Every byte is decoded, so trailing zero padding comes back as '\0' characters.
            return Encoding.ASCII.GetString(data);
        }

        public override byte[] ToBytes(object data, int size)
        {
            // Null data throws here; characters outside ASCII are encoded as '?'.
            var dataBytes = Encoding.ASCII.GetBytes(data.ToString());
            var resBytes = new byte[size];

            // "ABCDEF" at size 4 gives 41 42 43 44, and "AB" at size 4 gives 41 42 00 00.
            if (dataBytes.Length > size)
            {
                Array.Copy(dataBytes, 0, resBytes, 0, size);
            }
            else
            {
                Array.Copy(dataBytes, 0, resBytes, 0, dataBytes.Length);
            }

            return resBytes;
        }

        public override int ByteCount => 1;
    }
}
