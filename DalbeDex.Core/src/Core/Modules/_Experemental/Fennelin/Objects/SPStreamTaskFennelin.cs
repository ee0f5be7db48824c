/*
 * Runs one packet exchange on a stream synchronously. A write sends the header and data, then
 * reads back a six-byte reply header. A read sends only the header, reads the reply header, then
 * reads as many data bytes as the reply's size field gives.
 */
using System;
using DalbeDex.Core.Modules._Experemental.Streams.Objects;

namespace DalbeDex.Core.Modules._Experemental.Fennelin.Objects
{
  public class SPStreamTaskFennelin : SPStreamTask<SPFennelinPacket>
  {
    public SPStreamTaskFennelin(SPStream owner, SPFennelinPacket args, Action<Exception> callback) : base(owner, args, callback)
    {
    }

    protected override void RunInternal(SPStream owner, SPFennelinPacket args)
    {
      if (args.IsWrite == true)
      {
        byte[] buff = args.GetBuffer();
        owner.WriteSync(buff);

        SPFennelinPacket info = new SPFennelinPacket();
        byte[] hdr = owner.ReadSync(6);
        // SetHeader throws on an unknown signature, so a malformed reply fails the task. Otherwise
        // the parsed header is discarded.
        info.SetHeader(hdr);
      }
      else // is read
      {
        byte[] buff = args.GetHeader();
        owner.WriteSync(buff);

        SPFennelinPacket info = new SPFennelinPacket();
        byte[] hdr = owner.ReadSync(buff.Length);
        info.SetHeader(hdr);

        // The byte count comes from the reply's size, not from the size that was requested.
        args.Data = owner.ReadSync(info.Size);
      }
    }

    protected override void ValidateArgs(SPFennelinPacket args)
    {
    }

    public override bool IsWrite => Args.IsWrite;
  }
}
