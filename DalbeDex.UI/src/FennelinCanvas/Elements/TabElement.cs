/*
 * Applies container-wide tab settings to a TabContainerControl. These are the header looks for the
 * default, active and disabled states, which each TabPageElement uses as the base for its own page
 * settings; the side the tab strip sits on; and the background of the inner Tab.
 */
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class TabElement : UIElement<TabContainerControl>
    {
        public TabElement(UIElement parent, UIModule module, TabContainerControl element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            // header
            Element.DefaultPage.Update(LuaWrapperHelper.GetTable(settings, "defaultPage"));
            // Each state's Update, like the default one above, receives its sub-table, or null
            // when that key is missing.
            Element.ActivePage.Update(LuaWrapperHelper.GetTable(settings, "activePage"));
            Element.DisabledPage.Update(LuaWrapperHelper.GetTable(settings, "disabledPage"));

            // Maps the UIModule dock constants onto WPF Dock; any other number leaves the
            // placement unchanged.
            var headerPlacement = LuaWrapperHelper.GetInt32(settings, "headerPlacement");
            if (headerPlacement != null)
            {
                switch (headerPlacement.Value)
                {
                    case UIModule.DOCK_LEFT: Element.TabStripPlacement = Dock.Left; break;
                    case UIModule.DOCK_RIGHT: Element.TabStripPlacement = Dock.Right; break;
                    case UIModule.DOCK_TOP: Element.TabStripPlacement = Dock.Top; break;
                    case UIModule.DOCK_BOTTOM: Element.TabStripPlacement = Dock.Bottom; break;
                }
            }

            var backgroundColor = LuaWrapperHelper.GetString(settings, "backgroundColor");
            if (backgroundColor != null)
            {
                var backgroundColorC = (Color)ColorConverter.ConvertFromString(backgroundColor);
                // The color goes on the inner Tab, not on the container element itself.
                Element.Tab.Background = new SolidColorBrush(backgroundColorC);
            }
        }
    }
}
