/*
 * Plain data holder for one firmware entry: identifier, numeric version, description, type and Ts
 * text.
 */
namespace DalbeDex.Core.Modules._Experemental.Fennelin.Objects
{
  public class SPFirmwareInfo
  {
    public string Id { get; set; }
    public int Version { get; set; }
    public string Description { get; set; }
    public string Type { get; set; }
    public string Ts { get; set; }
  }
}
