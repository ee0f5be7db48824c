using System.Windows;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Interfaces
{
    /// <summary>
    /// The WPF control behind an SP UI object; SPUIObject pushes its properties through these
    /// members.
    /// </summary>
    public interface ISPUIControl
    {
        /// <summary>
        /// Set by the container's Add and cleared by its Remove.
        /// </summary>
        ISPUIControlContainer Parent { get; set; }

        VerticalAlignment VerticalAlignment { get; set; }
        HorizontalAlignment HorizontalAlignment { get; set; }
        VerticalAlignment VerticalContentAlignment { get; set; }
        HorizontalAlignment HorizontalContentAlignment { get; set; }

        double Width { get; set; }
        double Height { get; set; }
        double MinWidth { get; set; }
        double MaxWidth { get; set; }
        double MinHeight { get; set; }
        double MaxHeight { get; set; }

        int Row { get; set; }
        int RowSpan { get; set; }
        int Column { get; set; }
        int ColumnSpan { get; set; }

        Thickness Margin { get; set; }
        Thickness Padding { get; set; }

        Brush BackgroundColor { get; set; }
        Brush BackgroundColorHover { get; set; }

        Visibility Visibility { get; set; }
        bool Disabled { get; set; }
        double Opacity { get; set; }

        event SizeChangedEventHandler SizeChanged;
    }
}
