/*
 * Holds a local copy of one device memory area as an array of cells, each Bits bytes wide with a
 * state byte, and converts typed values to and from those bytes. Addresses are cell numbers
 * starting at Offset. Lengths passed to Read, Write, GetState and SetState are in bytes, and a
 * partial last cell counts as touched. Write marks cells REGION_MODIFIED by default, and the
 * owner's update tasks mark them REGION_VALID after an exchange. BufferUpdate and DeviceUpdate
 * hand ranges to the owning Device with lengths converted from cells to bytes.
 */
using System;
using NLua;
using DalbeDex.Luas;
using DalbeDex.Providers.Fennelin.Modules;

namespace DalbeDex.Providers.Fennelin.Devices
{
    public class Region : LuaElement
    {
        #region Fields
        /// <summary>
        /// One entry per cell, indexed by address minus Offset; an address outside Offset to
        /// Offset+Length-1 throws IndexOutOfRangeException.
        /// </summary>
        private State[] _buffer;
        private Device _owner;
        #endregion

        #region Properties
        /// <summary>
        /// Position of each byte within a 2-byte value: ByteOrder16[0] is the index of the low byte
        /// and ByteOrder16[1] that of the high byte; ByteOrder32 works the same for four bytes.
        /// </summary>
        public byte[] ByteOrder16 { get; private set; }
        public byte[] ByteOrder32 { get; private set; }

        public int Number { get; private set; }
        public int Bits { get; private set; }
        public int Offset { get; private set; }
        public int Length { get; private set; }
        #endregion

        #region Constructors
        public Region(Device owner, int number, int offset, int length, byte[] byteOrder16, byte[] byteOrder32)
        {
            _owner = owner;
            // ADDRESS_BITS_32 (3) stands for 4-byte cells; 1 and 2 are the byte counts themselves.
            Bits = _owner.AddressBits == FennelinModule.ADDRESS_BITS_32 ? 4 : _owner.AddressBits;
            Number = number;
            Offset = offset;
            Length = length;
            ByteOrder16 = byteOrder16;
            ByteOrder32 = byteOrder32;

            Init();
        }

        private class State
        {
            public byte[] data;
            public byte state;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Every cell starts zeroed and REGION_INVALID.
        /// </summary>
        private void Init()
        {
            _buffer = new State[Length];
            for (var i = 0; i < _buffer.Length; i++)
            {
                _buffer[i] = new State {data = new byte[Bits], state = FennelinModule.REGION_INVALID};
            }
        }

        /// <summary>
        /// ORs the state bytes of all cells the byte range touches, so a flag set on any one cell
        /// shows in the result.
        /// </summary>
        public int GetState(int start, int length)
        {
            var bodySize = length/Bits;
            if ((length%Bits) > 0) bodySize++;
            var index = start - Offset;
            var lastIndex = index + bodySize - 1;
            var result = 0;
            for (var i = index; i <= lastIndex; i++)
            {
                result = result | _buffer[i].state;
            }
            return result;
        }

        /// <summary>
        /// Example: Bits 2, start Offset+3 and length 5 touch cells 3, 4 and 5 and copy 2, 2 and 1
        /// bytes; the last cell's second byte is not returned.
        /// </summary>
        public byte[] Read(int start, int length)
        {
            var result = new byte[length];
            var bodySize = length/Bits;
            var tail = length%Bits;

            if (tail > 0) bodySize++;

            var index = start - Offset;
            var lastIndex = index + bodySize - 1;

            for (var i = index; i <= lastIndex; i++)
            {
                var count = (i == lastIndex) && (tail > 0) ? tail : Bits;

                Array.Copy(_buffer[i].data, 0, result, (i - index) * Bits, count);
            }

            return result;
        }

        /// <summary>
        /// Every touched cell gets the new state, even when only part of it is overwritten; its
        /// other bytes are kept.
        /// </summary>
        public void Write(byte[] data, int start, int length, byte state = FennelinModule.REGION_MODIFIED)
        {
            var bodySize = length/Bits;
            var tail = length%Bits;

            if (tail > 0) bodySize++;

            var index = start - Offset;
            var lastIndex = index + bodySize - 1;

            for (var i = index; i <= lastIndex; i++)
            {
                _buffer[i].state = state;
                var count = (i == lastIndex) && (tail > 0) ? tail : Bits;

                Array.Copy(data, (i - index)*Bits, _buffer[i].data, 0, count);
            }
        }

        public void SetState(int start, int length, byte state = FennelinModule.REGION_MODIFIED)
        {
            var bodySize = length/Bits;
            if ((length%Bits) > 0) bodySize++;
            var index = start - Offset;
            var lastIndex = index + bodySize - 1;
            for (var i = index; i <= lastIndex; i++)
            {
                _buffer[i].state = state;
            }
        }

        /// <summary>
        /// start is a cell address that defaults to Offset, and length a cell count that defaults
        /// to the whole region; the length is passed on in bytes.
        /// </summary>
        internal void BufferUpdate(int? start, int? length, int? step, LuaFunction callback)
        {
            _owner.BufferUpdate(Number, start == null ? Offset : start.Value, length == null ? Length * Bits : length.Value * Bits, step, callback);
        }

        internal void DeviceUpdate(int? start, int? length, int? step, LuaFunction callback)
        {
            _owner.DeviceUpdate(Number, start == null ? Offset : start.Value, length == null ? Length*Bits : length.Value*Bits, step, callback);
        }

        public byte ReadInt8(int start)
        {
            var data = Read(start, 1);
            return data[0];
        }

        /// <summary>
        /// Example: ByteOrder16 {1,0} with bytes 12 34 gives 0x1234, while {0,1} gives 0x3412.
        /// </summary>
        public short ReadInt16(int start)
        {
            var data = Read(start, 2);
            return (short)((data[ByteOrder16[1]] << 8) | data[ByteOrder16[0]]);
        }

        public ushort ReadUInt16(int start)
        {
            var data = Read(start, 2);
            return (ushort)((data[ByteOrder16[1]] << 8) | data[ByteOrder16[0]]);
        }

        public int ReadInt32(int start)
        {
            var data = Read(start, 4);

            // ByteOrder32[3] points at the most significant byte and ByteOrder32[0] at the least.
            return (data[ByteOrder32[3]] << 24) |
                   (data[ByteOrder32[2]] << 16) |
                   (data[ByteOrder32[1]] << 8) |
                   (data[ByteOrder32[0]]);
        }

        public uint ReadUInt32(int start)
        {
            var data = Read(start, 4);

            return (uint)((data[ByteOrder32[3]] << 24) |
                          (data[ByteOrder32[2]] << 16) |
                          (data[ByteOrder32[1]] << 8) |
                          (data[ByteOrder32[0]]));
        }

        public string ReadASCII(int start, int length)
        {
            var bytes = Read(start, length);
            return System.Text.Encoding.ASCII.GetString(bytes);
        }

        /// <summary>
        /// Signed fixed point with 22 fraction bits: 0x00400000 reads as 1.0 and 0x00600000 as 1.5.
        /// </summary>
        public double ReadIQ22(int start)
        {
            var value = ReadInt32(start);
            return value/Math.Pow(2, 22);
        }

        /// <summary>
        /// The value is stored in hundredths, so 1234 reads as 12.34.
        /// </summary>
        public double ReadSprc_t(int start)
        {
            return ReadInt16(start)/100.0;
        }

        public double ReadSmeas_t(int start)
        {
            return ReadInt16(start)/100.0;
        }

        public void WriteInt8(int start, byte value)
        {
            var data = new[]{value};
            Write(data, start, data.Length);
        }

        /// <summary>
        /// Inverse of ReadInt16: the low byte goes to index ByteOrder16[0].
        /// </summary>
        public void WriteInt16(int start, short value)
        {
            var b1 = (byte)value;
            var b2 = (byte)(value >> 8);

            var data = new byte[2];
            data[ByteOrder16[0]] = b1;
            data[ByteOrder16[1]] = b2;

            Write(data, start, data.Length);
        }

        public void WriteUInt16(int start, ushort value)
        {
            var b1 = (byte)value;
            var b2 = (byte)(value >> 8);

            var data = new byte[2];
            data[ByteOrder16[0]] = b1;
            data[ByteOrder16[1]] = b2;

            Write(data, start, data.Length);
        }

        public void WriteInt32(int start, int value)
        {
            var b1 = (byte) value;
            var b2 = (byte) (value >> 8);
            var b3 = (byte) (value >> 16);
            var b4 = (byte) (value >> 24);

            var data = new byte[4];
            data[ByteOrder32[0]] = b1;
            data[ByteOrder32[1]] = b2;
            data[ByteOrder32[2]] = b3;
            data[ByteOrder32[3]] = b4;

            Write(data, start, data.Length);
        }

        public void WriteUInt32(int start, uint value)
        {
            var b1 = (byte)value;
            var b2 = (byte)(value >> 8);
            var b3 = (byte)(value >> 16);
            var b4 = (byte)(value >> 24);

            var data = new byte[4];
            data[ByteOrder32[0]] = b1;
            data[ByteOrder32[1]] = b2;
            data[ByteOrder32[2]] = b3;
            data[ByteOrder32[3]] = b4;

            Write(data, start, data.Length);
        }

        /// <summary>
        /// Always writes exactly length bytes: shorter strings are padded with NUL and longer ones
        /// are cut. Characters outside ASCII are encoded as '?'.
        /// </summary>
        public void WriteASCII(int start, string value, int length)
        {
            if (value.Length < length)
            {
                var delta = length - value.Length;
                for (var i = 0; i < delta; i++)
                {
                    value += "\0";
                }
            }
            else if (value.Length > length)
            {
                value = value.Substring(0, length);
            }

            var bytes = System.Text.Encoding.ASCII.GetBytes(value);
            Write(bytes, start, bytes.Length);
        }

        /// <summary>
        /// The cast truncates toward zero, so any part finer than 2^-22 is dropped.
        /// </summary>
        public void WriteIQ22(int start, double value)
        {
            WriteInt32(start, (int)(value * Math.Pow(2, 22)));
        }

        /// <summary>
        /// Rounds to the nearest hundredth before storing.
        /// </summary>
        public void WriteSprc_t(int start, double value)
        {
            WriteInt16(start, (short)Math.Round(value*100));
        }

        public void WriteSmeas_t(int start, double value)
        {
            WriteInt16(start, (short)Math.Round(value * 100));
        }
        #endregion

        /// <summary>
        /// The Device passed at construction. Its AddressBits fixed Bits, and it carries out this
        /// region's BufferUpdate and DeviceUpdate.
        /// </summary>
        public Device Owmer
        {
            get { return _owner; }
        }
    }
}
