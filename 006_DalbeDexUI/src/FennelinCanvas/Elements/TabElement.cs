using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    /// <summary>
    /// Tab container holding the shared page settings that its tabs use as defaults.
    /// </summary>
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
            Element.ActivePage.Update(LuaWrapperHelper.GetTable(settings, "activePage"));
            Element.DisabledPage.Update(LuaWrapperHelper.GetTable(settings, "disabledPage"));

            var headerPlacement = LuaWrapperHelper.GetInt32(settings, "headerPlacement");
            if (headerPlacement != null)
            {
                // 1 to 4 map to left, right, top and bottom; any other value keeps the current
                // placement.
                switch (headerPlacement.Value)
                {
                    case 1: Element.TabStripPlacement = Dock.Left; break;
                    case 2: Element.TabStripPlacement = Dock.Right; break;
                    case 3: Element.TabStripPlacement = Dock.Top; break;
                    case 4: Element.TabStripPlacement = Dock.Bottom; break;
                }
            }

            var backgroundColor = LuaWrapperHelper.GetString(settings, "backgroundColor");
            if (backgroundColor != null)
            {
                var backgroundColorC = (Color)ColorConverter.ConvertFromString(backgroundColor);
                Element.Tab.Background = new SolidColorBrush(backgroundColorC);
            }
        }
    }
}
