/*
 * Builds a button whose content is an optional image read from a file path and an optional text
 * label, side by side in a two-column grid. Setting Text or Uri rebuilds that content through
 * UpdateContent. UpdateContent adds, updates or removes the image and the label, then sets the
 * column widths and the label's left margin. A change to Background derives a hover brush, which
 * BackgroundHover returns unless another brush was assigned afterwards. Tooltip text and timing
 * are stored through WPF's ToolTip and ToolTipService on this button, and once text is set the
 * tooltip also shows while the button is disabled.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NLog;

namespace DalbeDex.UI.Controls
{
    public class ButtonEx : Button
    {   
        /// <summary>
        /// As a dependency property it can be styled and bound; a new button starts at radius 0 on
        /// every corner.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius", typeof(CornerRadius), typeof(ButtonEx), new PropertyMetadata(new CornerRadius(0)));

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null means BackgroundHover falls back to Background. It is rewritten whenever Background
        /// changes, so a hover brush assigned before that change is lost.
        /// </summary>
        private Brush _backgroundHover;
        private string _text;
        private string _uri;
        /// <summary>
        /// Root content: column 0 holds the image and column 1 the label. Each is present only
        /// while its source string is non-empty.
        /// </summary>
        private Grid _content;
        private Image _image;
        private TextBlock _label;

        public ButtonEx()
        {
            // Setting Background here already runs OnPropertyChanged, so the default gray (alpha
            // 255) gets a hover brush with alpha 178.
            Background = new SolidColorBrush(Colors.Gray);

            _content = new Grid();
            _content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Auto) });
            _content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Auto) });
            _content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d, GridUnitType.Star) });
            Content = _content;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property.Name == "Background")
            {
                SolidColorBrush brush = Background as SolidColorBrush;
                if (brush != null)
                {
                    // Hover is the same color at 70% alpha, truncated by the byte cast: alpha 255
                    // gives 178 (178.5 cut down), and alpha 100 gives 70.
                    _backgroundHover = new SolidColorBrush(Color.FromArgb((byte)(brush.Color.A * 0.7), brush.Color.R, brush.Color.G, brush.Color.B));
                }
                else
                {
                    // The alpha of a non-solid brush such as a gradient or image brush cannot be
                    // scaled this way, so hover gets an unchanged copy. A null Background leaves
                    // hover null, and the getter then returns Background.
                    _backgroundHover = Background != null ? Background.Clone() : null;
                }
            }
        }

        /// <summary>
        /// Called by the Text and Uri setters. It reconciles both parts on every call, so a text
        /// change also reads the image file again.
        /// </summary>
        private void UpdateContent()
        {
            if (string.IsNullOrEmpty(_uri))
            {
                if (_image != null)
                {
                    _content.Children.Remove(_image);
                    _image = null;
                }
            }
            else
            {
                // The Image control is created once and reused; later Uri changes only replace its
                // Source.
                if (_image == null)
                {
                    _image = new Image();
                    _image.SetValue(Grid.ColumnProperty, 0);
                    _image.HorizontalAlignment = HorizontalAlignment.Left;
                    _content.Children.Add(_image);
                }
                
                try
                {
                    var bitmap = new BitmapImage();
                    using (var fs = new FileStream(_uri, FileMode.Open, FileAccess.Read))
                    {
                        bitmap.BeginInit();
                        // OnLoad decodes the whole file during EndInit, so the bitmap stays valid
                        // after the using block closes the stream.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.StreamSource = fs;
                        bitmap.EndInit();
                    }

                    // Source is assigned later through the button's dispatcher queue, not during
                    // this call.
                    Dispatcher.BeginInvoke(new Action(() => _image.Source = bitmap));
                }
                catch (Exception e)
                {
                    // A missing or unreadable file is only logged. The Image stays in column 0
                    // with whatever Source it already had, or with none.
                    logger.Error(e, "Method: UpdateContext");
                }
            }

            if (string.IsNullOrEmpty(_text))
            {
                if (_label != null)
                {
                    _content.Children.Remove(_label);
                    _label = null;
                }
            }
            else
            {
                if (_label == null)
                {
                    // Created once and reused, centered in its column.
                    _label = new TextBlock{VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, FontWeight = FontWeights.Medium};
                    _label.SetValue(Grid.ColumnProperty, 1);
                    _content.Children.Add(_label);
                }

                _label.Text = _text;
            }

            // Both branches give the image column its natural width and the label column the rest.
            // Only the label's 5-unit left gap depends on whether an image exists.
            if (_image != null)
            {
                _content.ColumnDefinitions[0].Width = new GridLength(1d, GridUnitType.Auto);
                _content.ColumnDefinitions[1].Width = new GridLength(1d, GridUnitType.Star);

                if (_label != null)
                {
                    _label.Margin = new Thickness(5d, 0d, 0d, 0d);
                }
            }
            else
            {
                _content.ColumnDefinitions[0].Width = new GridLength(1d, GridUnitType.Auto);
                _content.ColumnDefinitions[1].Width = new GridLength(1d, GridUnitType.Star);

                if (_label != null)
                {
                    _label.Margin = new Thickness(0d);
                }
            }
        }

        public Brush BackgroundHover
        {
            get
            {
                // An assigned or derived hover brush takes precedence; otherwise hover looks the
                // same as Background.
                if (_backgroundHover != null) return _backgroundHover;
                return Background;
            }
            set
            {
                _backgroundHover = value;
            }
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                // An equal value skips UpdateContent, so assigning the same string again does not
                // reload the image.
                if (_text != value)
                {
                    _text = value;
                    UpdateContent();
                }
            }
        }

        public string Uri
        {
            get { return _uri; }
            set
            {
                if (_uri != value)
                {
                    _uri = value;
                    UpdateContent();
                }
            }
        }

        public string Tooltip
        {
            get
            {
                // Only a ToolTip object is read. A tooltip held as a plain string or another
                // element reads as empty here, and non-string content reads as null.
                var toolTip = ToolTip as ToolTip;
                if (toolTip == null) return String.Empty;
                return toolTip.Content as string;
            }
            set
            {
                var toolTip = ToolTip as ToolTip;
                if (toolTip != null)
                {
                    toolTip.Content = value;
                }
                else
                {
                    // Set together with the first ToolTip so the tooltip still shows when the
                    // button is disabled.
                    ToolTipService.SetShowOnDisabled(this, true);
                    ToolTip = new ToolTip { Content = value };
                }
            }
        }

        public int TooltipInitialDelay
        {
            // Attached ToolTipService values stored on this button, in milliseconds.
            get { return (int)GetValue(ToolTipService.InitialShowDelayProperty); }
            set { SetValue(ToolTipService.InitialShowDelayProperty, value); }
        }

        public int TooltipShowDuration
        {
            get { return (int)GetValue(ToolTipService.ShowDurationProperty); }
            set { SetValue(ToolTipService.ShowDurationProperty, value); }
        }
    }
}
