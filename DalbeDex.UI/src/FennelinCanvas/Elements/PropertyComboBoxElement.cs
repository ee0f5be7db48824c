/*
 * Drives a PropertyComboBoxControl from Lua settings. The control first initialises itself from
 * the whole table; then this class fills the inner ComboBox with Item entries, sets tooltip
 * timings and colors, wires "valueChanged", applies "value" and finally accepts the changes. The
 * _cancelEvent flag is raised only while the script's own "value" is being assigned, which lets a
 * script set a value without queuing its callback. On a resource change, item texts are resolved
 * again and the control refreshes its own text settings.
 */
using NLua;
using DalbeDex.App;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls;
using DalbeDex.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class PropertyComboBoxElement : UIElement<PropertyComboBoxControl>
    {
        /// <summary>
        /// Function queued by the one ValueChangedEx handler and read when the event fires. While
        /// it is null, the handler has not been attached yet.
        /// </summary>
        private LuaFunction _valueChanged;

        public PropertyComboBoxElement(UIElement parent, UIModule module, PropertyComboBoxControl element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {
            Module.Platform.Resources.Changed += Resources_Changed;
        }

        private void Resources_Changed(object sender, EventArgs e)
        {
            // Runs on the control's dispatcher thread and blocks the caller until item texts,
            // layout and the control's text settings are all refreshed.
            Element.Dispatcher.Invoke(() =>
            {
                if (Element.ComboBox.ItemsSource is List<Item> list)
                {
                    list.ForEach(i => i.Update());
                }
                Element.UpdateLayout();
                Element.UpdateTextSettings(Module.Platform);
            });
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            Element.Init(settings, Module.Platform);

            // Same scheme as the plain combo box: a present "items" table replaces the inner list,
            // which is bound by Text for display and by Value for selection.
            var items = LuaWrapperHelper.GetTable(settings, "items");
            if (items != null)
            {
                var list = new List<Item>();
                foreach (var key in items.Keys)
                {
                    var luaItem = items[key] as LuaTableWrapper;
                    var item = new Item(Module, luaItem);
                    list.Add(item);
                }

                Element.ComboBox.SelectedValuePath = "Value";
                Element.ComboBox.DisplayMemberPath = "Text";
                Element.ComboBox.ItemsSource = list;
            }

            // Tooltip timings are read as Int32 and passed to the control unchanged; an absent key
            // keeps the current timing.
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
                    // _cancelEvent is checked when the event fires, so only events raised while
                    // the flag is up are muted.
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

            // "cancelEvent" matters only together with "value": it is consulted just while that
            // value is assigned.
            var cancelEvent = LuaWrapperHelper.GetBool(settings, "cancelEvent");

            // get selected value
            var selectedValue = settings["value"];
            if (selectedValue != null)
            {
                // With {value=3, cancelEvent=true} the flag is up while Element.Value is set, so a
                // change event raised during the setter queues nothing. The finally block lowers
                // the flag even if the setter throws, so later user changes still reach the
                // script.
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

            // AcceptChanged runs when "acceptChanges" is absent or true, and is skipped only when
            // the script passes an explicit false.
            var acceptChanges = LuaWrapperHelper.GetBool(settings, "acceptChanges");
            if (acceptChanges == null || acceptChanges.Value)
            {
                Element.AcceptChanged();
            }
        }

        /// <summary>
        /// True only inside the try block above; the ValueChangedEx handler reads it to tell a
        /// muted script assignment from any other change.
        /// </summary>
        private bool _cancelEvent = false;

        protected override object GetValueInternal()
        {
            return Element.Value;
        }

        /// <summary>
        /// Public counterpart of the plain combo box's item: it wraps one Lua item table, fixes
        /// Value at construction and resolves Text again on Update.
        /// </summary>
        public class Item : INotifyPropertyChanged
        {
            private readonly LuaTableWrapper _settings;
            private readonly UIModule _module;

            public Item(UIModule module, LuaTableWrapper settings)
            {
                _module = module;
                _settings = settings;

                Value = settings["value"];
                Update();
            }

            public void Update()
            {
                // A string "text" wins over a resource table, and with neither, Text is left
                // unchanged. PropertyChanged lets the bound entry show the new text.
                var text = LuaWrapperHelper.GetString(_settings, "text");
                if (text != null)
                {
                    Text = text;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
                }
                else
                {
                    var luaText = LuaWrapperHelper.GetTable(_settings, "text");
                    if (luaText != null)
                    {
                        Text = _module.Platform.Resources.GetString(luaText);
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
                    }
                }
            }

            public object Value { get; set; }

            public string Text { get; set; }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
