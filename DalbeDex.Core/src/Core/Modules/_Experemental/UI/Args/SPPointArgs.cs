/*
 * Arguments that carry an X and a Y coordinate as doubles.
 */
using DalbeDex.Core.Modules._Experemental.Args;

namespace DalbeDex.Core.Modules._Experemental.UI.Args
{
  public class SPPointArgs : SPArgs
  {
    public double X { get; set; }
    public double Y { get; set; }
  }
}
