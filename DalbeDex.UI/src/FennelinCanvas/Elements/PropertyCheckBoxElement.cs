/*
 * Wires a property check box control to Lua settings. Each update first hands the whole table to
 * the control's Init. It then applies tooltip timing, colors and the value-changed callback, then
 * the value, and finally accepts the changes unless told not to. The _cancelEvent flag lets a
 * script set the value without its own callback being queued for that assignment. Resource changes
 * are marshalled to the control's dispatcher, which refreshes layout and text settings.
 */
using System;
using System.Windows.Media;
using NLua;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class PropertyCheckBoxElement : UIElement<PropertyCheckBoxControl>
    {
        private LuaFunction _valueChanged;

        /// <summary>
        /// True only while UpdateInternal assigns Value with cancelEvent set; the ValueChangedEx
        /// handler checks it.
        /// </summary>
        private bool _cancelEvent;

        public PropertyCheckBoxElement(UIElement parent, UIModule module, PropertyCheckBoxControl element, LuaTableWrapper settings) :
            base(parent, module, element, settings)
        {
            Module.Platform.Resources.Changed += Resources_Changed;
        }

        private void Resources_Changed(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the refresh on the control's UI thread and blocks the thread
            // that raised the event until the refresh finishes.
            Element.Dispatcher.Invoke(() =>
            {
                Element.UpdateLayout();
                Element.UpdateTextSettings(Module.Platform);
            });
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            Element.Init(settings, Module.Platform);

            var tooltipInitialDelay = LuaWrapperHelper.GetInt32(settings, FennelinLua.TooltipInitialDelay);
            if (tooltipInitialDelay != null)
            {
                Element.TooltipInitialDelay = tooltipInitialDelay.Value;
            }

            var tooltipShowDuration = LuaWrapperHelper.GetInt32(settings, FennelinLua.TooltipShowDuration);
            if (tooltipShowDuration != null)
            {
                Element.TooltipShowDuration = tooltipShowDuration.Value;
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

            var valueChanged = LuaWrapperHelper.GetFunc(settings, FennelinLua.ValueChanged);
            if (valueChanged != null)
            {
                // One handler is kept; a later update only swaps the function it queues.
                if (_valueChanged == null)
                {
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

            var cancelEvent = LuaWrapperHelper.GetBool(settings, FennelinLua.CancelEvent);
            // The value is read through the indexer rather than a typed helper, so the raw Lua
            // value, of any type, goes to the control.
            var value = settings[FennelinLua.Value];
            if (value != null)
            {
                try
                {
                    // Suppression covers only events raised while the setter runs. The finally
                    // block clears the flag even if the setter throws, so later user changes still
                    // queue the callback.
                    _cancelEvent = cancelEvent != null && cancelEvent.Value;
                    Element.Value = value;
                }
                finally
                {
                    _cancelEvent = false;
                }
            }

            var acceptChanges = LuaWrapperHelper.GetBool(settings, FennelinLua.AcceptChanges);
            // Changes are accepted by default: an absent acceptChanges or true calls
            // AcceptChanged, and only an explicit false skips it.
            if (acceptChanges == null || acceptChanges.Value)
            {
                Element.AcceptChanged();
            }
        }

        protected override object GetValueInternal()
        {
            return Element.Value;
        }
    }
}
