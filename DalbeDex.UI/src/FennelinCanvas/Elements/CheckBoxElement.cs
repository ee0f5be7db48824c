/*
 * Connects a WPF CheckBox to Lua settings. Each update applies the optional checked state, colors,
 * font size and padding, and registers a value-changed callback. Checked and Unchecked both queue
 * the current callback on the platform, passing the element's handle and the new state. The
 * reported value comes from IsChecked, with an unset state read as false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DalbeDex.Core.Luas;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class CheckBoxElement : UIElement<CheckBox>
    {
        private NLua.LuaFunction _valueChanged;

        public CheckBoxElement(UIElement parent, UIModule module, CheckBox element, LuaTableWrapper settings) :
            base(parent, module, element, settings)
        {
            // Two-state only, so clicking toggles between true and false and never produces the
            // indeterminate null state.
            Element.IsThreeState = false;
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            var value = LuaWrapperHelper.GetBool(settings, FennelinLua.Value);
            if (value != null)
            {
                // WPF raises Checked or Unchecked only when IsChecked actually changes, so
                // assigning the same value again queues no callback.
                Element.IsChecked = value.Value;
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
                // A single number pads all four sides equally: padding 4 gives Thickness(4,4,4,4).
                Element.Padding = new Thickness(padding.Value);
            }

            var valueChanged = LuaWrapperHelper.GetFunc(settings, FennelinLua.ValueChanged);
            if (valueChanged != null)
            {
                // Checked and Unchecked both report the new value; setting "value" above also
                // raises them when the handlers are already attached. One handler is kept; a later
                // update only swaps the function it queues.
                if (_valueChanged == null)
                {
                    Element.Unchecked += (s, e) =>
                    {
                        Module.Platform.AddFunction(_valueChanged, Handle, GetValue());
                    };
                    Element.Checked += (s, e) =>
                    {
                        Module.Platform.AddFunction(_valueChanged, Handle, GetValue());
                    };
                }
                _valueChanged = valueChanged;
            }
        }

        protected override string GetTextInternal()
        {
            return GetValue().ToString();
        }

        protected override object GetValueInternal()
        {
            // A null IsChecked is reported as false, so the value is always a bool.
            return Element.IsChecked ?? false;
        }
    }
}
