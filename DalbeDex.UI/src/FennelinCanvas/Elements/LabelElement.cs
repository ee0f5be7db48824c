/*
 * Applies Lua settings to a TextBlock label: literal text, or text looked up through the platform
 * resources from a table, plus colors, font size and padding. A resource table is remembered so
 * that when resources change, the text is looked up again and set on the label's thread. Absent
 * keys keep the label's current values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NLog;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class LabelElement : UIElement<TextBlock>
    {
        /// <summary>
        /// Set only while the text came from a resource table; literal text clears it.
        /// </summary>
        private LuaTableWrapper _textPath;

        public LabelElement(UIElement parent, UIModule module, TextBlock element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {
            Module.Platform.Resources.Changed += Resources_Changed;
        }

        private void Resources_Changed(object sender, EventArgs e)
        {
            if (_textPath == null) return;

            // Invoke runs the assignment on the label's dispatcher and waits until the text is
            // set.
            Element.Dispatcher.Invoke(() =>
            {
                Element.Text = Module.Platform.Resources.GetString(_textPath);
            });
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);
            string text = settings.GetString("text");
            if (text != null)
            {
                _textPath = null;
                Element.Text = text;
            }
            else
            {
                // Tried only when the key is not a string. If it is neither, the text and the path
                // stay as they were.
                LuaTableWrapper textPath = settings.GetTable("text");
                if (textPath != null)
                {
                    _textPath = textPath;
                    Element.Text = Module.Platform.Resources.GetString(textPath);
                }
            }

            string backgroundColor = settings.GetString("backgroundColor");
            if (backgroundColor != null)
            {
                // Parsed by WPF's ColorConverter; an unparseable string throws, and the remaining
                // keys are not applied.
                var color = (Color)ColorConverter.ConvertFromString(backgroundColor);
                Element.Background = new SolidColorBrush(color);
            }

            string foregroundColor = settings.GetString("foregroundColor");
            if (foregroundColor != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(foregroundColor);
                Element.Foreground = new SolidColorBrush(color);
            }

            double? fontSize = settings.GetDouble("fontSize");
            if (fontSize != null)
            {
                Element.FontSize = fontSize.Value;
            }

            double? padding = settings.GetDouble("padding");
            if (padding != null)
            {
                // One value applied to all four sides.
                Element.Padding = new Thickness(padding.Value);
            }
        }
        
        protected override string GetTextInternal()
        {
            return Element.Text;
        }
    }
}
