using System.Windows;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Interfaces
{
    /// <summary>
    /// A control with a border; SPUIBorderMediator gives its object BorderColor, BorderWidth and
    /// BorderCorners.
    /// </summary>
    public interface ISPUIBorderControl : ISPUIControl
    {
        Brush BorderColor { get; set; }

        Thickness BorderWidth { get; set; }

        CornerRadius BorderCorners { get; set; }
    }
}
