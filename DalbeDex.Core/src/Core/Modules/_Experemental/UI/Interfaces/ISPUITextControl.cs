using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Interfaces
{
    /// <summary>
    /// A control that shows text; SPUITextMediator gives its object TextSize and ForegroundColor.
    /// </summary>
    public interface ISPUITextControl : ISPUIControl
    {
        double TextSize { get; set; }

        Brush ForegroundColor { get; set; }

        Brush SelectionColor { get; set; }
    }
}
