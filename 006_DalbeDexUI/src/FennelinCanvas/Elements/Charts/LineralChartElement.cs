using System.Windows.Media;
using DalbeDex.UI.Controls.Charts;
using DalbeDex.Core.Utils;
using NLua;

namespace DalbeDex.UI.FennelinCanvas.Elements.Charts {

    public class LineralChartElement : UIElement<LineralChartControl> {
        
        public LineralChartElement(UIModule module, LineralChartControl element, int handle, LuaTable settings) : base(module, element, handle, settings) {
            
        }

        protected override void UpdateInternal(LuaTable settings) {
            base.UpdateInternal(settings);

            
            string backColor = LuaHelper.GetString(settings, "backgroundColor");

            // When the setting is absent the current background is kept, so an update that omits
            // it leaves the earlier colour in place.
            if (backColor != null) {
                // ColorConverter accepts named colours and hex forms such as "#FF0000" or
                // "#80FF0000"; an unrecognised string throws rather than falling back to a
                // default.
                Color color = (Color)ColorConverter.ConvertFromString(backColor);

                Element.Background = new SolidColorBrush(color);
            }
        }
    }
}
