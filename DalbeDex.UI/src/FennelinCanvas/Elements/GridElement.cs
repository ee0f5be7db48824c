/*
 * Maps Lua settings onto two grid wrappers. GridElement drives a ScrollableGrid: layout settings
 * go to its Container; background, corner radius, padding, margin and the nested "border" table go
 * to its Border; scroll modes go to its ScrollViewer. GridElementRoot drives a plain
 * SPGridControl, places child elements straight into its Content panel and paints the control's
 * own background. In both classes, keys absent from the table leave current values untouched.
 */
using System.Windows;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Grids;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class GridElement : UIElement<ScrollableGrid>
    {
        public GridElement(UIElement parent, UIModule module, ScrollableGrid element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {

        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);
            // Grid layout settings target the inner container, not the border or the scroll
            // viewer.
            SettingsExtractor.FromLua(Element.Container, settings);

            // GetBrush yields a ready Brush rather than a color string. It paints the Border,
            // whose cornerRadius below rounds it.
            var backgroundColor = settings.GetBrush("backgroundColor");
            if (backgroundColor != null)
            {
                Element.Border.Background = backgroundColor;
            }

            var cornerRadius = settings.GetDouble("cornerRadius");
            if (cornerRadius != null)
            {
                Element.Border.CornerRadius = new CornerRadius(cornerRadius.Value);
            }

            SettingsExtractor.PaddingFromLua(Element.Border, settings);
            // Margin keys that are absent keep the border's current margin.
            SettingsExtractor.MarginFromLua(Element.Border, settings, Element.Border.Margin);

            // The nested "border" subtable is read separately and applied to the same Border by
            // the generic extractor.
            SettingsExtractor.FromLua(Element.Border, DalbeDex.Utils.LuaWrapperHelper.GetTable(settings, "border"));

            int? scrollVertical = settings.GetInt32("scrollVertical");
            if (scrollVertical.HasValue)
            {
                // SCROLL_NONE maps to Hidden rather than Disabled, so no bar is shown but the
                // content is still measured without a limit in that direction and can scroll. Any
                // value other than the three constants leaves the current visibility.
                switch (scrollVertical.Value)
                {
                    case UIModule.SCROLL_NONE:
                        Element.ScrollViewer.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
                        break;
                    case UIModule.SCROLL_VISIBLE:
                        Element.ScrollViewer.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Visible;
                        break;
                    case UIModule.SCROLL_AUTO:
                        Element.ScrollViewer.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                        break;
                }
            }

            int? scrollHorizontal = settings.GetInt32("scrollHorizontal");
            if (scrollHorizontal.HasValue)
            {
                switch (scrollHorizontal.Value)
                {
                    case UIModule.SCROLL_NONE:
                        Element.ScrollViewer.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Hidden;
                        break;
                    case UIModule.SCROLL_VISIBLE:
                        Element.ScrollViewer.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Visible;
                        break;
                    case UIModule.SCROLL_AUTO:
                        Element.ScrollViewer.HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Root variant with no scroll viewer or border wrapper.
    /// </summary>
    public class GridElementRoot : UIElement<SPGridControl>
    {
        public GridElementRoot(UIElement parent, UIModule module, SPGridControl element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {

        }

        /// <summary>
        /// Each child's WPF element is put directly into the Content panel's Children.
        /// </summary>
        protected override void AddChildInternal(UIElement element)
        {
            Element.Content.Children.Add(element.Element);
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);
            // Rows and columns go to the content panel.
            SettingsExtractor.FromLua(Element.Content, settings);

            var backgroundColor = settings.GetBrush("backgroundColor");
            if (backgroundColor != null)
            {
                // Painted on the control itself, not on its Content panel.
                Element.Background = backgroundColor;
            }
        }
    }
}
