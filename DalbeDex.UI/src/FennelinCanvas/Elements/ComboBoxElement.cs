/*
 * Binds a WPF ComboBox to a Lua settings table. UpdateInternal builds one Item per entry of
 * "items", selects the entry whose value matches "value", applies colors, font size and padding,
 * and wires a "valueChanged" function. Items show their Text and report their Value through the
 * display and value paths, so SelectedValue and the callback both hand back the Lua-side value.
 * When the platform's resources change, each Item re-reads its text and raises PropertyChanged,
 * and the combo box lays itself out again.
 */
using NLua;
using DalbeDex.App;
using DalbeDex.Core.Luas;
using DalbeDex.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class ComboBoxElement : UIElement<ComboBox>
    {
        /// <summary>
        /// Lua function that the single SelectionChanged handler reads when it fires. It stays null
        /// until an update supplies one, and that null is what tells UpdateInternal the handler
        /// still has to be attached.
        /// </summary>
        private LuaFunction _valueChanged;

        public ComboBoxElement(UIElement parent, UIModule module, ComboBox element, LuaTableWrapper settings)
            : base(parent, module, element, settings)
        {
            // Centres the selected entry's text vertically inside the box.
            Element.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            Module.Platform.Resources.Changed += Resources_Changed;
        }

        private void Resources_Changed(object sender, EventArgs e)
        {
            // Dispatcher.Invoke runs the refresh on the combo box's own thread, whichever thread
            // raises Changed, and blocks the caller until the refresh finishes.
            Element.Dispatcher.Invoke(() =>
            {
                // Only a list built by UpdateInternal is refreshed. If no "items" table was ever
                // given, ItemsSource is not a List<Item> and only the layout pass runs.
                if (Element.ItemsSource is List<Item> list)
                {
                    list.ForEach(i => i.Update());
                }
                Element.UpdateLayout();
            });
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            // A missing "items" key keeps the current list. A present one replaces it wholesale
            // with new Item objects, which drops the current selection until "value" below selects
            // one again.
            var items = LuaWrapperHelper.GetTable(settings, "items");
            if (items != null)
            {
                var list = new List<Item>();
                foreach(var key in items.Keys)
                {
                    var luaItem = items[key] as LuaTableWrapper;
                    var item = new Item(Module, luaItem);
                    list.Add(item);
                }

                // These paths tie the control to Item: entries show Item.Text, and SelectedValue
                // reads and matches Item.Value. Setting SelectedValue to 2 therefore picks the
                // item whose Lua value equals 2.
                Element.SelectedValuePath = "Value";
                Element.DisplayMemberPath = "Text";
                Element.ItemsSource = list;
            }

            // On the first update this runs before the valueChanged handler is attached, so the
            // initial selection is not reported; on later updates the same assignment fires the
            // callback. A value that matches no item leaves nothing selected.
            var selectedValue = settings["value"];
            if (selectedValue != null)
            {
                Element.SelectedValue = selectedValue;
            }

            var backgroundColor = LuaWrapperHelper.GetString(settings, "backgroundColor");
            if (backgroundColor != null)
            {
                // ColorConverter accepts names such as "Red" or hex such as "#FF0000", and an
                // unparsable string throws out of the update.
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

            var valueChanged = LuaWrapperHelper.GetFunc(settings, "valueChanged");
            if (valueChanged != null)
            {
                // Fires on every selection change, including ones caused by script, and passes
                // null when nothing is selected.
                // One handler is kept; a later update only swaps the function it queues.
                if (_valueChanged == null)
                {
                    Element.SelectionChanged += (s, e) =>
                    {
                        // _valueChanged is read when the event fires, so the most recently
                        // supplied function is the one queued. Its argument is the Value of the
                        // selected Item.
                        Module.Platform.AddFunction(_valueChanged, Handle, (Element.SelectedItem as Item)?.Value);
                    };
                }
                _valueChanged = valueChanged;
            }
        }

        protected override object GetValueInternal()
        {
            // Returns the selected Item's Value through SelectedValuePath, or null when nothing is
            // selected.
            return Element.SelectedValue;
        }

        protected override string GetTextInternal()
        {
            // Returns the selected entry's text as shown through DisplayMemberPath.
            return Element.Text;
        }

        /// <summary>
        /// Adapts one Lua item table for binding. It keeps the table so that Update can resolve the
        /// text again after a resource change.
        /// </summary>
        private class Item : INotifyPropertyChanged
        {
            private readonly LuaTableWrapper _settings;
            private readonly UIModule _module;

            public Item(UIModule module, LuaTableWrapper settings)
            {
                _module = module;
                _settings = settings;

                // Value is read only here; later updates refresh only Text, so changing an item's
                // value needs a new "items" table.
                Value = settings["value"];
                Update();
            }

            public void Update()
            {
                // A plain string "text" wins; otherwise a "text" table is passed to
                // Resources.GetString. With neither, Text keeps its previous value, which is null
                // for a new item. PropertyChanged lets the bound entry show the new text.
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
