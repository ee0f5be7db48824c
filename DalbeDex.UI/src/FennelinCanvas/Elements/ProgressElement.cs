/*
 * Maps a Lua settings table onto a ProgressControl. Range, value, label, three colors and label
 * font size are each set only when their key is present, so an update that omits a key leaves that
 * property as it was. Scripts can read the value back both as the raw value and as its string
 * form.
 */
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;
using System.Windows.Media;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class ProgressElement : UIElement<ProgressControl>
    {
        public ProgressElement(UIElement parent, UIModule module, ProgressControl element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            // The range keys are applied before "value", so a value sent in the same table is set
            // after the new bounds are already in place.
            var min = LuaWrapperHelper.GetDouble(settings, "min");
            if (min != null)
            {
                Element.Min = min.Value;
            }

            var max = LuaWrapperHelper.GetDouble(settings, "max");
            if (max != null)
            {
                Element.Max = max.Value;
            }

            var value = LuaWrapperHelper.GetDouble(settings, "value");
            if (value != null)
            {
                Element.Value = value.Value;
            }

            var label = LuaWrapperHelper.GetString(settings, "label");
            if (label != null)
            {
                Element.Label = label;
            }
            var backgroundColor = LuaWrapperHelper.GetString(settings, "backgroundColor");
            if (backgroundColor != null)
            {
                // Colors accept names or hex strings; an unparsable one throws out of the update,
                // and properties later in the method are then not applied.
                var backgroundColorC = (Color)ColorConverter.ConvertFromString(backgroundColor);
                Element.Background = new SolidColorBrush(backgroundColorC);
            }

            var valueColor = LuaWrapperHelper.GetString(settings, "valueColor");
            if (valueColor != null)
            {
                var valueColorC = (Color)ColorConverter.ConvertFromString(valueColor);
                Element.ValueColor = new SolidColorBrush(valueColorC);
            }

            var labelColor = LuaWrapperHelper.GetString(settings, "labelColor");
            if (labelColor != null)
            {
                var labelColorC = (Color)ColorConverter.ConvertFromString(labelColor);
                Element.LabelColor = new SolidColorBrush(labelColorC);
            }

            var labelFontSize = LuaWrapperHelper.GetDouble(settings, "labelFontSize");
            if (labelFontSize != null)
            {
                Element.LabelFontSize = labelFontSize.Value;
            }
        }

          protected override string GetTextInternal()
        {
            // The text form is just the current Value turned into a string; the label plays no
            // part.
            return Element.Value.ToString();
        }

        protected override object GetValueInternal()
        {
            return Element.Value;
        }
    }
}
