/*
 * Applies a Lua settings table to a ButtonEx. Each key that is present overrides the matching
 * button property, and absent keys leave the current value alone, so UpdateInternal can be run
 * again with partial tables. Text and tooltip can be literal strings or tables looked up through
 * the platform's resources. Those tables are kept so that the Resources.Changed handler can look
 * them up again and set the new strings on the button's thread. A click queues the Lua click
 * function with this element's Handle on the platform instead of calling it directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NLua;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class ButtonElement : UIElement<ButtonEx>
    {
        /// <summary>
        /// Read when a click happens, not when the handler was attached, so a function supplied by
        /// a later update takes effect.
        /// </summary>
        private LuaFunction _click;

        /// <summary>
        /// Non-null only while the text came from a resource table. A literal string clears it so
        /// that resource changes no longer overwrite the text.
        /// </summary>
        private LuaTableWrapper _textPath;
        private LuaTableWrapper _tooltipPath;

        public ButtonElement(UIElement parent, UIModule module, ButtonEx element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {
            Module.Platform.Resources.Changed += Resources_Changed;
        }

        private void Resources_Changed(object sender, EventArgs e)
        {
            if (_textPath != null)
            {
                // Dispatcher.Invoke runs the assignment on the button's thread and waits for it,
                // so the event can be raised from another thread.
                Element.Dispatcher.Invoke(() =>
                {
                    Element.Text = Module.Platform.Resources.GetString(_textPath);
                });
            }

            if (_tooltipPath != null)
            {
                Element.Dispatcher.Invoke(() =>
                    {
                        Element.Tooltip = Module.Platform.Resources.GetString(_tooltipPath);
                    });
            }
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            // The key is first read as a string and is tried as a table only when it is not one.
            // If it is neither, the text and its path keep their previous values.
            string text = settings.GetString("text");
            if (text != null)
            {
                _textPath = null;
                Element.Text = text;
            }
            else
            {
                LuaTableWrapper textTable = settings.GetTable("text");
                if (textTable != null)
                {
                    _textPath = textTable;
                    Element.Text = Module.Platform.Resources.GetString(textTable);
                }
            }

            string tooltip = settings.GetString("tooltip");
            if (tooltip != null)
            {
                _tooltipPath = null;
                Element.Tooltip = tooltip;
            }
            else
            {
                LuaTableWrapper tooltipTable = settings.GetTable("tooltip");
                if (tooltipTable != null)
                {
                    _tooltipPath = tooltipTable;
                    Element.Tooltip = Module.Platform.Resources.GetString(tooltipTable);
                }
            }

            int? tooltipIntialDelay = settings.GetInt32("tooltipInitialDelay");
            if (tooltipIntialDelay != null)
            {
                Element.TooltipInitialDelay = tooltipIntialDelay.Value;
            }

            int? tooltipShowDuration = settings.GetInt32("tooltipShowDuration");
            if (tooltipShowDuration != null)
            {
                Element.TooltipShowDuration = tooltipShowDuration.Value;
            }

            string uri = settings.GetString("uri");
            if (uri != null)
            {
                // The relative uri is resolved through the module's folder before ButtonEx opens
                // it as a file; an equal resolved path does not reload the image.
                Element.Uri = Module.Platform.Context.Folder.GetPath(uri);
            }

            double? cornerRadius = settings.GetDouble("cornerRadius");
            if (cornerRadius != null)
            {
                Element.CornerRadius = new CornerRadius(cornerRadius.Value);
            }

            // Background must be set before the hover color. Setting Background regenerates the
            // hover brush at 70% alpha, which would replace a hover brush set first.
            string backgroundColor = settings.GetString("backgroundColor");
            if (backgroundColor != null)
            {
                // Accepts any string WPF's ColorConverter parses, such as "#FF3366CC" or "Red". An
                // unparseable string throws out of UpdateInternal, and later keys are not applied.
                var color = (Color)ColorConverter.ConvertFromString(backgroundColor);
                Element.Background = new SolidColorBrush(color);
            }

            string backgroundColorHover = settings.GetString("backgroundColorHover");
            if (backgroundColorHover != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(backgroundColorHover);
                Element.BackgroundHover = new SolidColorBrush(color);
            }

            string foregroundColor = settings.GetString("foregroundColor");
            if (foregroundColor != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(foregroundColor);
                Element.Foreground = new SolidColorBrush(color);
            }

            string borderColor = settings.GetString("borderColor");
            if (borderColor != null)
            {
                var color = (Color)ColorConverter.ConvertFromString(borderColor);
                Element.BorderBrush = new SolidColorBrush(color);
            }

            // The integer width is applied to all four sides, as padding and cornerRadius are.
            int? borderThickness = settings.GetInt32("borderThickness");
            if (borderThickness != null)
            {
                Element.BorderThickness = new Thickness(borderThickness.Value);
            }

            double? fontSize = settings.GetDouble("fontSize");
            if (fontSize != null)
            {
                Element.FontSize = fontSize.Value;
            }

            double? padding = settings.GetDouble("padding");
            if (padding != null)
            {
                Element.Padding = new Thickness(padding.Value);
            }

            // A missing click key keeps the earlier function and its handler active.
            LuaFunction click = settings.GetFunc("click");
            if (click != null)
            {
                // One handler is kept; a later update only swaps the function it queues.
                if (_click == null)
                {
                    Element.Click += (s, e) =>
                    {
                        Module.Platform.AddFunction(_click, Handle);
                    };
                }
                _click = click;
            }
        }

        /// <summary>
        /// Returns the displayed text, so for a resource table this is the looked-up string, not
        /// the table.
        /// </summary>
        protected override string GetTextInternal()
        {
            return Element.Text;
        }
    }
}
