/*
 * Applies Lua settings to a ValueTextBox, which wraps an inner TextBox. Each update first passes
 * the "validator" table to Init, then sets the raw value and the text, styles the inner TextBox
 * and the outer border, and wires change callbacks. Value and text changes queue the Lua callbacks
 * on the platform with this element's Handle and the current value or text. Unlike the other keys,
 * multiline is applied on every update, so a table without it returns the box to single-line.
 */
using System.Windows.Media;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class TextBoxElement : UIElement<ValueTextBox>
    {
        /// <summary>
        /// Both are read when their event fires, so an update that supplies a new function replaces
        /// the old one without adding handlers.
        /// </summary>
        private NLua.LuaFunction _valueChanged;
        private NLua.LuaFunction _textChanged;

        public TextBoxElement(UIElement parent, UIModule module, ValueTextBox element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {

        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);
            // Init receives the "validator" subtable on every update, before value and text are
            // assigned.
            Element.Init(settings.GetTable("validator"));

            // Read through the indexer, so the Lua value reaches Value without string or number
            // conversion. Text is applied after it, so when both keys exist the text assignment
            // comes last.
            object value = settings["value"];
            if (value != null)
            {
                Element.Value = value;
            }

            string text = settings.GetString("text");
            if (text != null)
            {
                Element.TextValue = text;
            }

            string backgroundColor = settings.GetString("backgroundColor");
            if (backgroundColor != null)
            {
                var color = (Color) ColorConverter.ConvertFromString(backgroundColor);
                // Colors, font size and padding target the inner TextBox, while border color and
                // thickness go to the outer control.
                Element.TextBox.Background = new SolidColorBrush(color);
            }

            string borderColor = settings.GetString("borderColor");
            if (borderColor != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(borderColor);
                Element.BorderBrush = new SolidColorBrush(color);
            }

            int? borderThickness = settings.GetInt32("borderThickness");
            if (borderThickness != null)
            {
                Element.BorderThickness = new System.Windows.Thickness(borderThickness.Value);
            }

            string foregroundColor = settings.GetString("foregroundColor");
            if (foregroundColor != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(foregroundColor);
                Element.TextBox.Foreground = new SolidColorBrush(color);
            }

            double? fontSize = settings.GetDouble("fontSize");
            if (fontSize != null)
            {
                Element.TextBox.FontSize = fontSize.Value;
            }

            double? padding = settings.GetDouble("padding");
            if (padding != null)
            {
                Element.TextBox.Padding = new System.Windows.Thickness(padding.Value);
            }

            NLua.LuaFunction valueChanged = settings.GetFunc("valueChanged");
            if (valueChanged != null)
            {
                // One handler is kept; a later update only swaps the function it queues.
                if (_valueChanged == null)
                {
                    Element.ValueChangedEx += (s, e) =>
                    {
                        // Handle and the current Value are read at event time and passed as the
                        // function's arguments.
                        Module.Platform.AddFunction(_valueChanged, new object[] { Handle, Element.Value });
                    };
                }
                _valueChanged = valueChanged;
            }

            NLua.LuaFunction textChanged = settings.GetFunc("textChanged");
            if (textChanged != null)
            {
                if (_textChanged == null)
                {
                    Element.TextChangedEx += (s, e) =>
                    {
                        Module.Platform.AddFunction(_textChanged, new object[] { Handle, Element.TextValue });
                    };
                }
                _textChanged = textChanged;
            }
            
            bool? multiline = settings.GetBool("multiline");
            // Only an explicit true enables multiline: Enter inserts newlines, the text wraps, and
            // it aligns to the top. A missing or false key resets all three settings.
            if (multiline != null && multiline.Value)
            {
                Element.TextBox.AcceptsReturn = true;
                Element.TextBox.TextWrapping = System.Windows.TextWrapping.Wrap;
                Element.TextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
            }
            else
            {
                Element.TextBox.AcceptsReturn = false;
                Element.TextBox.TextWrapping = System.Windows.TextWrapping.NoWrap;
                Element.TextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            }
        }
        
        /// <summary>
        /// Both getters read the control at call time, so they include the user's edits.
        /// </summary>
        protected override object GetValueInternal() 
        {
            return Element.Value;
        }

        protected override string GetTextInternal()
        {
            return Element.TextValue;
        }
    }
}
