/*
 * Applies Lua settings to a ScrollableStackPanel, whose Container, Border and ScrollViewer each
 * take different keys. Background and orientation go to the stacking container, padding and margin
 * go to the border, and scroll modes go to the scroll viewer. Keys missing from the table leave
 * the current values in place, so repeated updates may carry only the changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class StackPanelElement : UIElement<ScrollableStackPanel>
    {
        public StackPanelElement(UIElement parent, UIModule module, ScrollableStackPanel element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {
            
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            string backgroundColor = settings.GetString("backgroundColor");
            if (backgroundColor != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(backgroundColor);
                // Painted on the stacking container, not on the border.
                Element.Container.Background = new SolidColorBrush(color);
            }

            // Keys that are absent keep the border's current padding and margin.
            Element.Border.Padding = GetThickness("padding", Element.Border.Padding, settings);
            Element.Border.Margin = GetThickness("margin", Element.Border.Margin, settings);

            int? orientation = settings.GetInt32("orientation");
            if (orientation.HasValue)
            {
                // Cast directly to WPF's Orientation, so 0 is Horizontal and 1 is Vertical.
                Element.Container.Orientation = (Orientation)orientation.Value;
            }

            int? scrollVertical = settings.GetInt32("scrollVertical");
            if (scrollVertical.HasValue)
            {
                // Uses the same mapping as the grid: SCROLL_NONE hides the bar (Hidden, not
                // Disabled), and values outside the three constants change nothing.
                switch (scrollVertical.Value)
                {
                    case UIModule.SCROLL_NONE:
                        Element.ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        break;
                    case UIModule.SCROLL_VISIBLE:
                        Element.ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                        break;
                    case UIModule.SCROLL_AUTO:
                        Element.ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                        break;
                }
            }

            // Horizontal mode uses the same constants; SCROLL_AUTO, for example, shows the bar
            // only when the content is wider than the viewport.
            int? scrollHorizontal = settings.GetInt32("scrollHorizontal");
            if (scrollHorizontal.HasValue)
            {
                switch (scrollHorizontal.Value)
                {
                    case UIModule.SCROLL_NONE:
                        Element.ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        break;
                    case UIModule.SCROLL_VISIBLE:
                        Element.ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                        break;
                    case UIModule.SCROLL_AUTO:
                        Element.ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                        break;
                }
            }
        }
    }
}
