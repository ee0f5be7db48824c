/*
 * Holds one grid row's height as an unparsed string.
 */
namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Grids
{
    public class SPGridRowSettings
    {
        public string Height { get; set; }
    }
}
