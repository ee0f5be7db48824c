/*
 * Holds a region number, offset, size and Lua callback taken from a property list. FromList copies
 * each value only when the list supplies it, so keys that are absent leave the earlier values
 * untouched.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Utils;
using NLua;

namespace DalbeDex.Core.Modules._Experemental.Fennelin.Objects
{
  public class SPFennelinDeviceValidator : SP_PropertyListCompatible
  {
    public byte Region { get; set; }

    public int Offset { get; set; }

    public byte Size { get; set; }

    public LuaFunction Callback { get; set; }

    public void FromList(SP_PropertyList list)
    {
      // A null list is ignored and every property keeps its current value.
      if (list == null)
        return;

      byte? region = list.GetByte("Region");
      if (region.HasValue == true)
        Region = region.Value;

      int? offset = list.GetInt32("Offset");
      if (offset.HasValue == true)
        Offset = offset.Value;

      byte? size = list.GetByte("Size");
      if (size.HasValue == true)
        Size = size.Value;

      LuaFunction callback = list.GetFunc("Callback");
      if (callback != null)
        Callback = callback;
    }
  }
}
