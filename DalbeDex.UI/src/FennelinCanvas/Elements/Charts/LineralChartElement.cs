/*
 * Wraps a LineralChartControl as a canvas element configured from a Lua settings table, adding an
 * optional background colour on top of the base update.
 */
using System.Windows.Media;
using DalbeDex.UI.Controls.Charts;
using DalbeDex.Core.Luas;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements.Charts {

    public class LineralChartElement : UIElement<LineralChartControl> {
        
        public LineralChartElement(UIElement parent, UIModule module, LineralChartControl element, LuaTableWrapper settings) : base(parent, module, element, settings) {
            
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings) {
            // The base update runs first, so the background below is applied after it.
            base.UpdateInternal(parent, settings);

            
            string backColor = LuaWrapperHelper.GetString(settings, "backgroundColor");

            // A null result leaves the current background as it is; otherwise the string is parsed
            // by WPF's ColorConverter, for example "#FF0000" or "Red".
            if (backColor != null) {
                Color color = (Color)ColorConverter.ConvertFromString(backColor);

                // Each update assigns a new brush.
                Element.Background = new SolidColorBrush(color);
            }
        }
    }
}
