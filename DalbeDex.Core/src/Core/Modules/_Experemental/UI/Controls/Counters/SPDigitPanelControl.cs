/*
 * Gives SPDigitPanel the frame of SPBorderControl through its type argument, adding no members of
 * its own.
 */
using DalbeDex.Core.Modules._Experemental.UI.Controls.Borders;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Counters
{
    /// <summary>
    /// A framed SPDigitPanel.
    /// </summary>
    public class SPDigitPanelControl : SPBorderControl<SPDigitPanel>
    {
        public SPDigitPanelControl()
        {
        }
    }
}
