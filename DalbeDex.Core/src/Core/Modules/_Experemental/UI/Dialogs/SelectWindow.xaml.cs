/*
 * Lets a Lua script show a list of choices in a window and get the picked item back through a
 * callback. SelectWindowArgs.Create turns a Lua settings table into a caption, a callback and
 * named items. The window binds those items as its DataContext, and each item button carries its
 * Item in Tag. A click stores that item and closes the window. Closing in any way queues the
 * callback on the platform, passing the item's Lua table when one was picked and no argument
 * otherwise.
 */
using NLua;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Utils;
using DalbeDex.Platforms;
using DalbeDex.Utils;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.Core.Modules._Experemental.UI.Dialogs
{
    public class SelectWindowArgs
    {
        public class Item
        {
            public string Name { get; set; }
            public LuaTableWrapper Value { get; set; }
        }

        public string Caption { get; set; }
        public Item[] Items { get; set; }
        public LuaFunction Callback { get; set; }

        public static SelectWindowArgs Create(LuaTableWrapper settings)
        {
            if (settings == null)
            {
                return null;
            }

            // Display names come from the key given by nameField, which defaults to "name". For
            // example, nameField "title" and an item whose title is "Red" gives the Name "Red".
            var nameField = settings.GetString("nameField") ?? "name";
            var args = new SelectWindowArgs();
            args.Caption = settings.GetString("Caption".ToLowerCamelCase());
            args.Callback = settings.GetFunc("Callback".ToLowerCamelCase());
            var items = settings.GetTable("Items".ToLowerCamelCase())?.ToArray<LuaTableWrapper>();
            if (items != null)
            {
                args.Items = new Item[items.Length];

                for (int i = 0; i < items.Length; i++)
                {
                    // A null entry still gets an Item, with a null Name and a null Value.
                    args.Items[i] = new Item()
                    {
                        Name = items[i]?.GetString(nameField),
                        Value = items[i],
                    };
                }
            }

            return args;
        }
    }

    public partial class SelectWindow : Window
    {
        private readonly Platform _platform;
        private readonly SelectWindowArgs _args;
        private SelectWindowArgs.Item _selected;

        public SelectWindow() : this(null, null) { }

        public SelectWindow(Platform platform, SelectWindowArgs args)
        {
            _platform = platform;
            _args = args;
            _selected = null;

            InitializeComponent();
            Init();
        }

        private void Init()
        {
            // Nothing is bound unless the platform, the args and the items are all present, which
            // is not the case with the parameterless constructor.
            if (_platform == null || _args == null || _args.Items == null)
            {
                return;
            }

            if (_args.Caption.IsNullOrEmpty())
            {
                tbCaption.Visibility = Visibility.Collapsed;
            }
            else
            {
                tbCaption.Text = _args.Caption;
            }
            DataContext = _args.Items;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Runs on every close attempt, the title bar included. With no selection, the callback
            // is queued without an argument.
            if (_platform != null && _args != null && _args.Callback != null)
            {
                if (_selected != null && _selected.Value != null)
                {
                    _platform.AddFunction(_args.Callback, _selected.Value.ToLua(_platform.Factory));
                }
                else
                {
                    _platform.AddFunction(_args.Callback);
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast yields null for any other Tag, and that counts as no selection.
            _selected = ((Button)sender).Tag as SelectWindowArgs.Item;
            Close();
        }
    }
}
