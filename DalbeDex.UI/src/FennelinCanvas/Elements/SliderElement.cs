/*
 * Applies Lua settings to a WPF Slider: style first, then the "valueChanged" hookup, then value,
 * range and step. Because the handler is attached before "value" is assigned, a script-set value
 * that differs from the current one is reported back through the callback, even on the first
 * update.
 */
using NLua;
using DalbeDex.Core.Luas;
using DalbeDex.Utils;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class SliderElement : UIElement<Slider>
    {
        /// <summary>
        /// The one ValueChangedEx handler reads this when it fires. It stays null until a script
        /// supplies a function, and that null decides whether the handler still needs attaching.
        /// </summary>
        private LuaFunction _valueChanged;

        public SliderElement(UIElement parent, UIModule module, Slider element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            // style
            var backgroundColor = LuaWrapperHelper.GetString(settings, "backgroundColor");
            if (backgroundColor != null)
            {
                var backgroundColorC = (Color)ColorConverter.ConvertFromString(backgroundColor);
                Element.Background = new SolidColorBrush(backgroundColorC);
            }

            var foregroundColor = LuaWrapperHelper.GetString(settings, "foregroundColor");
            if (foregroundColor != null)
            {
                var foregroundColorC = (Color)ColorConverter.ConvertFromString(foregroundColor);
                Element.Foreground = new SolidColorBrush(foregroundColorC);
            }

            var fontSize = LuaWrapperHelper.GetDouble(settings, "fontSize");
            if (fontSize != null)
            {
                Element.FontSize = fontSize.Value;
            }
            var padding = LuaWrapperHelper.GetDouble(settings, "padding");
            if (padding != null)
            {
                Element.Padding = new Thickness(padding.Value);
            }

            // value changed handler
            var valueChanged = LuaWrapperHelper.GetFunc(settings, "valueChanged");
            if (valueChanged != null)
            {
                // The callback gets the slider's current value. One handler is kept; a later update
                // only swaps the function it queues.
                if (_valueChanged == null)
                {
                    Element.ValueChanged += (s, e) =>
                    {
                        Module.Platform.AddFunction(_valueChanged, Handle, Element.Value);
                    };
                }
                _valueChanged = valueChanged;
            }

            // Value is assigned before "min" and "max", so it is held against whatever range the
            // slider had at that moment; WPF keeps Value within Minimum and Maximum.
            var value = LuaWrapperHelper.GetDouble(settings, "value");
            if (value != null)
            {
                Element.Value = value.Value;
            }

            var min = LuaWrapperHelper.GetDouble(settings, "min");
            if (min != null)
            {
                Element.Minimum = min.Value;
            }

            var max = LuaWrapperHelper.GetDouble(settings, "max");
            if (max != null)
            {
                Element.Maximum = max.Value;
            }

            // A step turns snapping on, so the thumb stops only on ticks spaced step apart from
            // Minimum: min 0 and step 5 allow 0, 5, 10 and so on. Without "step", snapping keeps
            // its previous state.
            var step = LuaWrapperHelper.GetDouble(settings, "step");
            if (step != null)
            {
                Element.TickFrequency = step.Value;
                Element.IsSnapToTickEnabled = true;
            }
        }

        protected override object GetValueInternal()
        {
            // Returns the slider's current double, which WPF keeps inside Minimum and Maximum.
            return Element.Value;
        }
    }
}
