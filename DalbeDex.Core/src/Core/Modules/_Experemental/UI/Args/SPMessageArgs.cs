/*
 * Arguments made of three strings: icon (lower-case as declared), Header and Message.
 */
using DalbeDex.Core.Modules._Experemental.Args;

namespace DalbeDex.Core.Modules._Experemental.UI.Args
{
  public class SPMessageArgs : SPArgs
  {
    public string icon { get; set; }
    public string Header { get; set; }
    public string Message { get; set; }
  }
}
