/*
 * Builds and parses the six-byte header of a read or write transfer, which may be followed by
 * data. Read creates a packet with an empty buffer of the requested size. Write takes the given
 * bytes and uses their length as the size. GetHeader packs the signature and region into the first
 * byte, the start address into three big-endian bytes, then the size and a zero byte. SetHeader
 * unpacks the same layout and throws on an unknown signature.
 */
using DalbeDex.Core.Modules._Experemental.Errors;
using System;

namespace DalbeDex.Core.Modules._Experemental.Fennelin.Objects
{
  public class SPFennelinPacket
  {
    #region Constants
    const byte SIG_READ = 0x50;
    const byte SIG_WRITE = 0xd0;
    #endregion

    #region Fields
    private byte _sig;
    private byte _region;
    private int _start;
    private byte _size;
    private byte[] _data;
    #endregion

    #region Methods
    public static SPFennelinPacket Read(byte region, int start, byte size)
    {
      return new SPFennelinPacket(region, start, size);
    }
    public static SPFennelinPacket Write(byte region, int start, byte[] data)
    {
      return new SPFennelinPacket(region, start, data);
    }

    private SPFennelinPacket(byte region, int start, byte size)
    {
      _sig = SIG_READ;
      _region = region;
      _start = start;
      _size = size;
      _data = new byte[_size];
    }
    private SPFennelinPacket(byte region, int start, byte[] data)
    {
      _sig = SIG_WRITE;
      _region = region;
      _start = start;
      // The cast keeps only the low 8 bits of the length: 300 bytes gives a size of 44.
      _size = (byte)data.Length;
      _data = data;
    }
    public SPFennelinPacket()
    {
    }
    #endregion

    #region Methods
    public byte[] GetHeader()
    {
      // Example: a read of region 3 at start 0x012345 with size 16 gives 0x53, 0x01, 0x23, 0x45,
      // 0x10, 0x00. Only the low 24 bits of start are sent.
      return new byte[6] { (byte)(_sig + _region), (byte)((_start >> 16) & 0xff), (byte)((_start >> 8) & 0xff), (byte)((_start >> 0) & 0xff), _size, 0x00 };
    }
    public byte[] GetBuffer()
    {
      // Data is read directly, so the packet must come from Read or Write, or have Data set; the
      // public constructor leaves it null.
      byte[] header = GetHeader();
      byte[] buffer = new byte[header.Length + Data.Length];
      Array.Copy(header, 0, buffer, 0, header.Length);
      Array.Copy(Data, 0, buffer, header.Length, Data.Length);

      return buffer;
    }

    public void SetHeader(byte[] buffer)
    {
      _sig = (byte)(buffer[0] & 0xf0);
      _region = (byte)(buffer[0] & 0x0f);
      _start = ((int)buffer[1] << 16) | ((int)buffer[2] << 8) | (int)buffer[3];
      _size = buffer[4];

      // Only the high nibble is checked, so any region value from 0 to 15 is accepted.
      switch (_sig)
      {
        case SIG_READ:
        case SIG_WRITE:
          return;
      }

      throw SPErrModule.WrongState("invalid fennelin packet sig = 0x" + _sig.ToString("X2"));
    }


    #endregion

    #region Properties
    public bool IsWrite => _sig == SIG_WRITE;

    public bool IsRead => _sig == SIG_READ;

    public byte Sig => _sig;

    public byte Region => _region;

    public int Start => _start;

    public byte Size => _size;

    public byte[] Data { get => _data; set => _data = value; }
    #endregion
  }
}
