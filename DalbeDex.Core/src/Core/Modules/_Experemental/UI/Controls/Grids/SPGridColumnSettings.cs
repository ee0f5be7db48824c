/*
 * Holds one grid column's width as an unparsed string.
 */
namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Grids
{
    public class SPGridColumnSettings
    {
        public string Width { get; set; }
    }
}
