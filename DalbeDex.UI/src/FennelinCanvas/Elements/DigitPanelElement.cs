/*
 * Applies Lua settings to a digit panel: four optional brushes, an optional size, and then a call
 * to Init with the integer digit count, fractional digit count and value. Unlike the other keys,
 * Init runs on every update and receives null for any of those three keys that is absent. The
 * element's value is read back from the panel's Value.
 */
using System.Windows.Media;
using NLua;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls.Digits;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class DigitPanelElement : UIElement<DigitPanel>
    {
        public DigitPanelElement(UIElement parent, UIModule module, DigitPanel element, LuaTableWrapper settings) :
            base(parent, module, element, settings)
        {
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            var background = LuaWrapperHelper.GetString(settings, FennelinLua.BackgroundColor);
            if (background != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(background);
                Element.Background = new SolidColorBrush(color);
            }

            var foreground = LuaWrapperHelper.GetString(settings, FennelinLua.ForegroundColor);
            if (foreground != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(foreground);
                Element.Foreground = new SolidColorBrush(color);
            }

            var digitBackground = LuaWrapperHelper.GetString(settings, FennelinLua.DigitBackgroundColor);
            if (digitBackground != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(digitBackground);
                Element.DigitBackground = new SolidColorBrush(color);
            }

            var digitForeground = LuaWrapperHelper.GetString(settings, FennelinLua.DigitForegroundColor);
            if (digitForeground != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(digitForeground);
                Element.DigitForeground = new SolidColorBrush(color);
            }

            var size = LuaWrapperHelper.GetDouble(settings, FennelinLua.Size);
            if (size != null)
            {
                Element.Size = size.Value;
            }

            // Init comes last, so the brushes and Size are already applied when it runs. With
            // integerCount 3, fractionalCount 2 and value 12.5 the call is Init(3, 2, 12.5). A
            // table with none of these keys still calls Init(null, null, null).
            Element.Init(LuaWrapperHelper.GetInt32(settings, FennelinLua.IntegerCount),
                LuaWrapperHelper.GetInt32(settings, FennelinLua.FractionalCount),
                LuaWrapperHelper.GetDouble(settings, FennelinLua.Value));
        }

        protected override object GetValueInternal()
        {
            return Element.Value;
        }
    }
}
