/*
 * Connects a PropertyControl to Lua settings the same way the property combo box does, but without
 * items. Init takes the whole table; then tooltip timings, colors, the "valueChanged" hookup, the
 * optionally muted assignment of "value" and the acceptChanges step follow in that order.
 * _cancelEvent is raised only around the script's own value assignment so the callback can be
 * skipped for it. Resource changes make the control refresh its text settings.
 */
using NLua;
using DalbeDex.App;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;
using System;
using System.Windows.Media;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class PropertyElement : UIElement<PropertyControl>
    {
        /// <summary>
        /// Function queued by the single ValueChangedEx handler. It is read when the event fires,
        /// and null means the handler is not attached yet.
        /// </summary>
        private LuaFunction _valueChanged;

        public PropertyElement(UIElement parent, UIModule module, PropertyControl element, LuaTableWrapper settings)
             : base(parent, module, element, settings)
        {
            Module.Platform.Resources.Changed += Resources_Changed;
        }

        private void Resources_Changed(object sender, EventArgs e)
        {
            // Only the control's text settings depend on resources here, since this element has no
            // item list to refresh.
            UITools.Invoke(() =>
            {
                Element.UpdateTextSettings(Module.Platform);
            });
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            Element.Init(settings, Module.Platform);

            var toolTipInitialDelay = LuaWrapperHelper.GetInt32(settings, "tooltipInitialDelay");
            if (toolTipInitialDelay != null)
            {
                Element.TooltipInitialDelay = toolTipInitialDelay.Value;
            }

            var toolTipShowDuration = LuaWrapperHelper.GetInt32(settings, "tooltipShowDuration");
            if (toolTipShowDuration != null)
            {
                Element.TooltipShowDuration = toolTipShowDuration.Value;
            }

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

            // value changed handler
            var valueChanged = LuaWrapperHelper.GetFunc(settings, "valueChanged");
            if (valueChanged != null)
            {
                // One handler is kept; a later update only swaps the function it queues.
                if (_valueChanged == null)
                {
                    // The handler checks _cancelEvent only when it fires, so a change raised
                    // outside the muted assignment below always queues the current function with
                    // the control's value.
                    Element.ValueChangedEx += (s, e) =>
                    {
                        if (!_cancelEvent)
                        {
                            Module.Platform.AddFunction(_valueChanged, Handle, Element.Value);
                        }
                    };
                }
                _valueChanged = valueChanged;
            }

            // Read up front but used only while "value" is assigned; an absent key means the
            // assignment is reported normally.
            var cancelEvent = LuaWrapperHelper.GetBool(settings, "cancelEvent");

            // get selected value
            var selectedValue = settings["value"];
            if (selectedValue != null)
            {
                // The flag is raised just for the setter call. The finally block lowers it even
                // when the setter throws, so later changes are never left muted.
                try
                {
                    _cancelEvent = (cancelEvent != null) ? cancelEvent.Value : false;
                    Element.Value = selectedValue;
                }
                finally
                {
                    _cancelEvent = false;
                }
            }

            // An absent "acceptChanges" counts as true; only an explicit false skips
            // AcceptChanged.
            var acceptChanges = LuaWrapperHelper.GetBool(settings, "acceptChanges");
            if (acceptChanges == null || acceptChanges.Value)
            {
                Element.AcceptChanged();
            }
        }

        /// <summary>
        /// Set true only inside the try block above and read by the ValueChangedEx handler.
        /// </summary>
        private bool _cancelEvent = false;

        protected override object GetValueInternal()
        {
            return Element.Value;
        }
    }
}
