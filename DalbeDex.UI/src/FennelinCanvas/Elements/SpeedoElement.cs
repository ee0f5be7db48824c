/*
 * Maps Lua settings onto a speedometer-style control: label, value and range, colors, font,
 * padding, gradient color pairs and a recent-values history. The label is either a literal string
 * or a resource table. A table is kept in _textPath so that Resources_Changed can re-resolve it on
 * the control's dispatcher whenever resources change. Every key is optional and leaves the
 * matching property untouched when absent. The control's label and value are reported back as the
 * element's text and value.
 */
using System.Windows.Media;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class SpeedoElement : UIElement<SpeedoControl>
    {
        /// <summary>
        /// Resource table for the current label, or null when the label was set as plain text or
        /// never set.
        /// </summary>
        private LuaTableWrapper _textPath;

        public SpeedoElement(UIElement parent, UIModule module, SpeedoControl element, LuaTableWrapper settings) :
            base(parent, module, element, settings)
        {
            Module.Platform.Resources.Changed += Resources_Changed;
        }

        private void Resources_Changed(object sender, System.EventArgs e)
        {
            // Returning here keeps a plain-text label from being replaced by a resource lookup.
            if (_textPath == null)
            {
                return;
            }

            Element.Dispatcher.Invoke(() =>
            {
                // Invoke runs the lookup and assignment on the control's UI thread and blocks the
                // raising thread until both are done.
                Element.Label = Module.Platform.Resources.GetString(_textPath);
            });
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            // A string label takes precedence and clears an earlier _textPath, so a resource
            // change does not overwrite that string.
            var value = LuaWrapperHelper.GetString(settings, FennelinLua.Label);
            if (value != null)
            {
                _textPath = null;
                Element.Label = value;
            }
            else
            {
                // When the key holds neither a string nor a table, _textPath is left as it was, so
                // an earlier resource label keeps following resource changes.
                var arrayTable = LuaWrapperHelper.GetTable(settings, FennelinLua.Label);
                if (arrayTable != null)
                {
                    _textPath = arrayTable;
                    Element.Label = Module.Platform.Resources.GetString(_textPath);
                }
            }

            var num = LuaWrapperHelper.GetDouble(settings, FennelinLua.Value);
            if (num != null)
            {
                Element.Value = num.Value;
            }

            // min, max, the grow flags, the six gradient keys and the two lastValues keys are read
            // by literal strings rather than FennelinLua constants.
            var min = LuaWrapperHelper.GetDouble(settings, "min");
            if (min != null)
            {
                Element.MinValue = min.Value;
            }

            var max = LuaWrapperHelper.GetDouble(settings, "max");
            if (max != null)
            {
                Element.MaxValue = max.Value;
            }

            var labelColor = LuaWrapperHelper.GetString(settings, FennelinLua.LabelColor);
            if (labelColor != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(labelColor);
                // LabelColor and ValueColor take brushes built from color strings, while the six
                // gradient keys below take plain Color values.
                Element.LabelColor = new SolidColorBrush(color);
            }

            var valueColor = LuaWrapperHelper.GetString(settings, FennelinLua.ValueColor);
            if (valueColor != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(valueColor);
                Element.ValueColor = new SolidColorBrush(color);
            }

            var valueFormat = LuaWrapperHelper.GetString(settings, FennelinLua.ValueFormat);
            if (valueFormat != null)
            {
                Element.ValueFormat = valueFormat;
            }

            var growMaxValue = LuaWrapperHelper.GetBool(settings, "growMaxValue");
            if (growMaxValue != null)
            {
                // GrowMaxValue and GrowMinValue are passed through only as flags; how the range
                // grows is decided by the control.
                Element.GrowMaxValue = growMaxValue.Value;
            }

            var growMinValue = LuaWrapperHelper.GetBool(settings, "growMinValue");
            if (growMinValue != null)
            {
                Element.GrowMinValue = growMinValue.Value;
            }

            var backgroundColor = LuaWrapperHelper.GetString(settings, FennelinLua.BackgroundColor);
            if (backgroundColor != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(backgroundColor);
                Element.Background = new SolidColorBrush(color);
            }

            var foregroundColor = LuaWrapperHelper.GetString(settings, FennelinLua.ForegroundColor);
            if (foregroundColor != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(foregroundColor);
                Element.Foreground = new SolidColorBrush(color);
            }

            var fontSize = LuaWrapperHelper.GetDouble(settings, FennelinLua.FontSize);
            if (fontSize != null)
            {
                Element.FontSize = fontSize.Value;
            }

            var padding = LuaWrapperHelper.GetDouble(settings, FennelinLua.Padding);
            if (padding != null)
            {
                // A single number pads all four sides: padding 6 gives Thickness(6,6,6,6).
                Element.Padding = new System.Windows.Thickness(padding.Value);
            }

            var outerColorStart = LuaWrapperHelper.GetString(settings, "outerColorStart");
            if (outerColorStart != null)
            {
                // Outer, inner and path each take a start and a stop color. Each of the six is set
                // on its own, so one end of a pair can change without the other.
                Element.OuterColorStart = (Color)ColorConverter.ConvertFromString(outerColorStart);
            }

            var outerColorStop = LuaWrapperHelper.GetString(settings, "outerColorStop");
            if (outerColorStop != null)
            {
                Element.OuterColorStop = (Color)ColorConverter.ConvertFromString(outerColorStop);
            }

            var innerColorStart = LuaWrapperHelper.GetString(settings, "innerColorStart");
            if (innerColorStart != null)
            {
                Element.InnerColorStart = (Color)ColorConverter.ConvertFromString(innerColorStart);
            }

            var innerColorStop = LuaWrapperHelper.GetString(settings, "innerColorStop");
            if (innerColorStop != null)
            {
                Element.InnerColorStop = (Color)ColorConverter.ConvertFromString(innerColorStop);
            }

            var pathColorStart = LuaWrapperHelper.GetString(settings, "pathColorStart");
            if (pathColorStart != null)
            {
                Element.PathColorStart = (Color)ColorConverter.ConvertFromString(pathColorStart);
            }

            var pathColorStop = LuaWrapperHelper.GetString(settings, "pathColorStop");
            if (pathColorStop != null)
            {
                Element.PathColorStop = (Color)ColorConverter.ConvertFromString(pathColorStop);
            }

            // Both history settings are read through GetInt32, unlike min and max, which are read
            // as doubles.
            var lastValuesCount = LuaWrapperHelper.GetInt32(settings, "lastValuesCount");
            if (lastValuesCount != null)
            {
                Element.LastValuesCount = lastValuesCount.Value;
            }

            var lastValuesTime = LuaWrapperHelper.GetInt32(settings, "lastValuesTime");
            if (lastValuesTime != null)
            {
                Element.LastValuesTime = lastValuesTime.Value;
            }
        }

        protected override string GetTextInternal()
        {
            // Returns the label as currently shown; for a resource label, that is the string
            // resolved most recently.
            return Element.Label;
        }

        protected override object GetValueInternal()
        {
            return Element.Value;
        }
    }
}
