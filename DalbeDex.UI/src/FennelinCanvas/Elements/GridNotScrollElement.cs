/*
 * Applies Lua settings to a grid made of a container inside a border. The container takes the
 * general settings, and the border takes background, corner radius, padding, margin and a nested
 * border table.
 */
using System.Windows;
using System.Windows.Controls;
using NLua;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class GridNotScrollElement : UIElement<NotScrollableGrid>
    {
        public GridNotScrollElement(UIElement parent, UIModule module, NotScrollableGrid element, LuaTableWrapper settings) :
            base(parent, module, element, settings)
        { }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            SettingsExtractor.FromLua(Element.Container, settings);

            var background = LuaWrapperHelper.GetBrush(settings, FennelinLua.BackgroundColor);
            if (background != null)
            {
                Element.Border.Background = background;
            }

            var cornerRadius = LuaWrapperHelper.GetDouble(settings, FennelinLua.CornerRadius);
            if (cornerRadius != null)
            {
                // A single value rounds all four corners equally.
                Element.Border.CornerRadius = new CornerRadius(cornerRadius.Value);
            }

            // Margin keys that are absent keep the border's current margin.
            SettingsExtractor.PaddingFromLua(Element.Border, settings);
            SettingsExtractor.MarginFromLua(Element.Border, settings, Element.Border.Margin);

            // The nested Border table is applied last, so any property it sets overrides the
            // top-level value written just before.
            SettingsExtractor.FromLua(Element.Border, LuaWrapperHelper.GetTable(settings, FennelinLua.Border));
        }
    }
}
