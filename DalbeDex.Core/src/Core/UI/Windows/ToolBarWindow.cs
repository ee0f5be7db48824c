using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using FontAwesome.WPF;
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.DataContexts.Commands;

namespace DalbeDex.Core.UI.Windows
{
    /// <summary>
    /// A window with a toolbar above its content. It is built in code, so a window declared in
    /// XAML can derive from it and keep its own content.
    /// </summary>
    public class ToolBarWindow : Window
    {
        /// <summary>
        /// The toolbar: an image, the command buttons on the left and on the right, and the
        /// caption of the window's data context.
        /// </summary>
        public class WindowToolBar : DockPanel
        {
            private readonly Image _image;
            private readonly StackPanel _left;
            private readonly StackPanel _right;
            private CommandListContext _commands;

            public WindowToolBar()
            {
                Background = Brushes.LightGray;
                _image = new Image { Width = 32, Height = 32, Margin = new Thickness(4) };
                _left = new StackPanel { Orientation = Orientation.Horizontal };
                _right = new StackPanel { Orientation = Orientation.Horizontal };
                var caption = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
                // The device caption of the main window's context.
                caption.SetBinding(TextBlock.TextProperty, new Binding("Caption"));

                SetDock(_image, Dock.Left);
                SetDock(_left, Dock.Left);
                SetDock(_right, Dock.Right);
                Children.Add(_image);
                Children.Add(_left);
                Children.Add(_right);
                Children.Add(caption);
            }

            /// <summary>
            /// Shows the image and the commands, and follows their changes. It may be called
            /// again with another command list; null shows no commands.
            /// </summary>
            public void Bind(ImageContext image, CommandListContext commands)
            {
                _image.SetBinding(Image.SourceProperty, new Binding(nameof(ImageContext.Source)) { Source = image });

                if (_commands != null)
                    _commands.CollectionChanged -= Commands_CollectionChanged;
                _commands = commands;
                if (_commands != null)
                    _commands.CollectionChanged += Commands_CollectionChanged;
                Commands_CollectionChanged(null, null);
            }

            private void Commands_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                _left.Children.Clear();
                _right.Children.Clear();
                if (_commands == null)
                    return;

                foreach (var command in _commands)
                {
                    var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 0, 0) };
                    text.SetBinding(TextBlock.TextProperty, new Binding(nameof(CommandContext.DisplayName)) { Source = command });
                    var content = new StackPanel { Orientation = Orientation.Horizontal };
                    content.Children.Add(new ImageAwesome { Icon = command.Icon, Width = 16, Height = 16 });
                    content.Children.Add(text);

                    var button = new Button { Command = command, Content = content, Margin = new Thickness(2), Padding = new Thickness(4, 2, 4, 2) };
                    (command.Align == HorizontalAlignment.Right ? _right : _left).Children.Add(button);
                }
            }
        }

        private readonly WindowToolBar _toolBar;
        private readonly ContentControl _host;
        private readonly DockPanel _root;

        public ToolBarWindow()
        {
            CloseOnEscape = true;
            _toolBar = new WindowToolBar();
            _host = new ContentControl { Focusable = false };
            _root = new DockPanel();
            DockPanel.SetDock(_toolBar, Dock.Top);
            _root.Children.Add(_toolBar);
            _root.Children.Add(_host);
            Content = _root;
        }

        /// <summary>
        /// Content set by a derived window goes below the toolbar.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            if (_root != null && newContent != _root)
            {
                _host.Content = newContent;
                Content = _root;
                return;
            }
            base.OnContentChanged(oldContent, newContent);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (CloseOnEscape && e.Key == Key.Escape)
            {
                e.Handled = true;
                Close();
                return;
            }
            base.OnKeyDown(e);
        }

        public bool CloseOnEscape { get; set; }

        public WindowToolBar ToolBar => _toolBar;
    }
}
