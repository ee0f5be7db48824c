/*
 * Lua functions that read and write typed values in any stream element found by handle: raw byte
 * tables, 8-, 16- and 32-bit integers, ASCII and hex strings, plus copy, fill and state queries.
 * Multi-byte values are assembled and split through the stream's own ByteOrder16 and ByteOrder32
 * tables, so the same script code works on blocks of different byte order.
 */
using System.Text;
using NLua;
using DalbeDex.Core.Utils;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using DalbeDex.Utils;
using LuaElementStream = DalbeDex.Luas.LuaElementStream;

namespace DalbeDex.Modules
{
    [PlatformModule]
    public class StreamModule : PlatformUtilModule
    {
        public StreamModule(Platform platform) : base(platform)
        {
        }

        public StreamModule() : this(null)
        {
        }

        [PlatformFunction]
        public LuaTable Read(int handle, int offset, int length)
        {
            var bytes = ReadInternal(handle, offset, length);
            var lTable = Platform.NewTable();
            for (var i = 0; i < length; i++) lTable[i + 1] = bytes[i];
            return lTable;
        }

        [PlatformFunction]
        public byte ReadInt8(int handle, int offset)
        {
            return ReadInternal(handle, offset, 1)[0];
        }

        [PlatformFunction]
        public short ReadInt16(int handle, int offset)
        {
            LuaElementStream stream;
            var bytes = ReadInternal(handle, offset, 2, out stream);

            // ByteOrder16[i] gives the buffer position of byte i, where 0 is the least
            // significant. With {0, 1}, bytes {0x34, 0x12} give 0x1234; with {1, 0}, the same
            // bytes give 0x3412. The short cast makes {0xFF, 0xFF} read as -1.
            return (short) ((bytes[stream.ByteOrder16[1]] << 8) | (bytes[stream.ByteOrder16[0]]));
        }

        [PlatformFunction]
        public ushort ReadUInt16(int handle, int offset)
        {
            LuaElementStream stream;
            var bytes = ReadInternal(handle, offset, 2, out stream);

            // Same assembly as ReadInt16, but {0xFF, 0xFF} reads as 65535.
            return (ushort) ((bytes[stream.ByteOrder16[1]] << 8) | (bytes[stream.ByteOrder16[0]]));
        }

        [PlatformFunction]
        public int ReadInt32(int handle, int offset)
        {
            LuaElementStream stream;
            var bytes = ReadInternal(handle, offset, 4, out stream);

            // With {0, 1, 2, 3}, bytes {0x78, 0x56, 0x34, 0x12} give 0x12345678. A top byte of
            // 0x80 or more gives a negative int.
            return (bytes[stream.ByteOrder32[3]] << 24) | (bytes[stream.ByteOrder32[2]] << 16) |
                   (bytes[stream.ByteOrder32[1]] << 8) | (bytes[stream.ByteOrder32[0]]);
        }

        [PlatformFunction]
        public uint ReadUInt32(int handle, int offset)
        {
            LuaElementStream stream;
            var bytes = ReadInternal(handle, offset, 4, out stream);

            // The cast keeps the same 32 bits, so four 0xFF bytes read as 4294967295 instead of
            // -1.
            return (uint) ((bytes[stream.ByteOrder32[3]] << 24) | (bytes[stream.ByteOrder32[2]] << 16) |
                           (bytes[stream.ByteOrder32[1]] << 8) | (bytes[stream.ByteOrder32[0]]));
        }

        [PlatformFunction]
        public string ReadASCII(int handle, int offset, int length)
        {
            var bytes = ReadInternal(handle, offset, length);
            return Encoding.ASCII.GetString(bytes);
        }

        [PlatformFunction]
        public string ReadHEX(int handle, int offset, int length)
        {
            var bytes = ReadInternal(handle, offset, length);

            // Each byte becomes two uppercase hex digits with no separator, so {0x0A, 0xFF} gives
            // "0AFF", the format WriteHEX accepts.
            var result = string.Empty;
            foreach (var b in bytes)
                result += b.ToString("X2");

            return result;
        }

        [PlatformFunction]
        public void Write(int handle, int offset, int length, LuaTable buffer)
        {
            WriteInternal(handle, offset, length, buffer.ToByteArray(length));
        }

        [PlatformFunction]
        public void WriteInt8(int handle, int offset, byte value)
        {
            var buffer = new[]
            {
                value
            };

            WriteInternal(handle, offset, buffer.Length, buffer);
        }

        [PlatformFunction]
        public void WriteInt16(int handle, int offset, short value)
        {
            // The stream is fetched first because its byte-order table decides where each byte
            // lands in the buffer.
            var stream = GetElement<LuaElementStream>(handle);

            var b0 = (byte) value;
            var b1 = (byte) (value >> 8);

            var buffer = new byte[2];
            // Mirror of ReadInt16: byte i of the value goes to position ByteOrder16[i], so a write
            // and a read with the same table round-trip. With {0, 1}, 0x1234 is stored as {0x34,
            // 0x12}.
            buffer[stream.ByteOrder16[0]] = b0;
            buffer[stream.ByteOrder16[1]] = b1;

            WriteInternal(stream, offset, buffer.Length, buffer);
        }

        [PlatformFunction]
        public void WriteUInt16(int handle, int offset, ushort value)
        {
            var stream = GetElement<LuaElementStream>(handle);

            var b0 = (byte) value;
            var b1 = (byte) (value >> 8);

            var buffer = new byte[2];
            buffer[stream.ByteOrder16[0]] = b0;
            buffer[stream.ByteOrder16[1]] = b1;

            WriteInternal(stream, offset, buffer.Length, buffer);
        }

        [PlatformFunction]
        public void WriteInt32(int handle, int offset, int value)
        {
            var stream = GetElement<LuaElementStream>(handle);

            var b0 = (byte) value;
            var b1 = (byte) (value >> 8);
            var b2 = (byte) (value >> 16);
            var b3 = (byte) (value >> 24);

            var buffer = new byte[4];
            // With {0, 1, 2, 3}, 0x12345678 is stored as {0x78, 0x56, 0x34, 0x12}.
            buffer[stream.ByteOrder32[0]] = b0;
            buffer[stream.ByteOrder32[1]] = b1;
            buffer[stream.ByteOrder32[2]] = b2;
            buffer[stream.ByteOrder32[3]] = b3;

            WriteInternal(stream, offset, buffer.Length, buffer);
        }

        [PlatformFunction]
        public void WriteUInt32(int handle, int offset, uint value)
        {
            var stream = GetElement<LuaElementStream>(handle);

            var b0 = (byte) value;
            var b1 = (byte) (value >> 8);
            var b2 = (byte) (value >> 16);
            var b3 = (byte) (value >> 24);

            var buffer = new byte[4];
            buffer[stream.ByteOrder32[0]] = b0;
            buffer[stream.ByteOrder32[1]] = b1;
            buffer[stream.ByteOrder32[2]] = b2;
            buffer[stream.ByteOrder32[3]] = b3;

            WriteInternal(stream, offset, buffer.Length, buffer);
        }

        [PlatformFunction]
        public void WriteASCII(int handle, int offset, string value, int length)
        {
            // The string is padded with NUL characters or cut to exactly length characters. "AB"
            // with length 4 becomes "AB\0\0", and "ABCDEF" becomes "ABCD".
            if (value.Length < length)
            {
                var delta = length - value.Length;
                for (var i = 0; i < delta; i++) value += "\0";
            }
            else if (value.Length > length)
            {
                value = value.Substring(0, length);
            }

            var buffer = Encoding.ASCII.GetBytes(value);
            WriteInternal(handle, offset, buffer.Length, buffer);
        }

        [PlatformFunction]
        public void WriteHEX(int handle, int offset, int length, string hex)
        {
            var buffer = new byte[length];

            // The hex string must hold exactly two digits per byte, so length 2 needs 4 characters
            // such as "0AFF". Convert.ToByte throws on a pair that is not hex.
            if (hex.Length != length * 2) throw new System.Exception("Wrong hex string length.");

            for (var i = 0; i < length; i++)
                buffer[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);

            WriteInternal(handle, offset, length, buffer);
        }

        [PlatformFunction]
        public void Copy(int sourceHandle, int sourceOffset, int destinationHandle, int destinationOffset, int length)
        {
            // The whole source range is read before anything is written. When the source is a
            // MemoryBlock, Read returns a separate array, so overlapping ranges in the same block
            // copy correctly.
            var buffer = ReadInternal(sourceHandle, sourceOffset, length);
            WriteInternal(destinationHandle, destinationOffset, length, buffer);
        }

        [PlatformFunction]
        public void Fill(int handle, int offset, int length, byte value)
        {
            GetElement<LuaElementStream>(handle).Fill(offset, length, value);
        }

        [PlatformFunction]
        public int GetState(int handle, int offset, int length)
        {
            // The handle is looked up as a MemoryCachedBlock, the stream shown here that keeps
            // per-byte state. The result ORs the VALID, INVALID and MODIFIED flags across the
            // range.
            var block = GetElement<MemoryModule.MemoryCachedBlock>(handle);
            return block.GetState(offset, length);
        }

        /// <summary>
        /// The out parameter hands back the resolved stream, so the integer readers can use its
        /// byte order without a second lookup.
        /// </summary>
        private byte[] ReadInternal(int handle, int offset, int length, out LuaElementStream stream)
        {
            stream = GetElement<LuaElementStream>(handle);
            return stream.Read(offset, length);
        }

        private byte[] ReadInternal(int handle, int offset, int length)
        {
            return GetElement<LuaElementStream>(handle).Read(offset, length);
        }

        private void WriteInternal(int handle, int offset, int length, byte[] data)
        {
            GetElement<LuaElementStream>(handle).Write(offset, length, data);
        }

        private void WriteInternal(LuaElementStream stream, int offset, int length, byte[] data)
        {
            stream.Write(offset, length, data);
        }
    }
}
