/*
 * Builds a clickable button whose face is a two-column Grid inside the wrapped Button (Content).
 * An auto-width column holds an optional image, and a star column holds centred text. The image
 * stays collapsed until SetUri receives a non-empty path, so a text-only button lets the text use
 * the full width. The text, size, image and colour properties forward to the inner TextBlock, the
 * Image or the wrapped Button. The explicit ISPUIControl members forward to the outer control's
 * own layout properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Borders;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Buttons
{
    public class SPButtonControl : SPBorderControl<Button>, ISPUITextControl, ISPUIControl, ISPUIClickableControl
    {
        /// <summary>
        /// Built once in the constructor and never replaced. Its first column is auto-sized to the
        /// image, so while the image is collapsed that column has zero width.
        /// </summary>
        private Grid _grid;
        private TextBlock _text;
        private Image _image;

        public SPButtonControl()
        {
            Cursor = Cursors.Hand;
            _grid = new Grid();
            // The Auto column must come first because the image is left in the default column 0,
            // and the text is moved into the star column 1 below.
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _text = new TextBlock();
            _text.HorizontalAlignment = HorizontalAlignment.Center;
            _text.Margin = new Thickness(2, 0, 2, 0);
            _text.TextAlignment = TextAlignment.Center;
            Grid.SetColumn(_text, 1);
            _image = new Image();
            _image.Margin = new Thickness(2, 0, 2, 0);
            // The image starts hidden so a button with only text shows no empty gap. SetUri
            // switches it on.
            _image.Visibility = Visibility.Collapsed;
            _grid.Children.Add(_image);
            _grid.Children.Add(_text);
            Content.Content = _grid;
        }

        /// <summary>
        /// The content alignments target only the TextBlock, so the image keeps its own placement.
        /// Because the constructor sets HorizontalAlignment to Center, HorizontalContentAlignment
        /// reads Center until it is changed.
        /// </summary>
        public override VerticalAlignment VerticalContentAlignment
        {
            get => _text.VerticalAlignment;
            set => _text.VerticalAlignment = value;
        }

        public override HorizontalAlignment HorizontalContentAlignment
        {
            get => _text.HorizontalAlignment;
            set => _text.HorizontalAlignment = value;
        }

        public string Text
        {
            get => _text.Text;
            set => _text.Text = value;
        }

        public double TextSize
        {
            get => _text.FontSize;
            set => _text.FontSize = value;
        }

        /// <summary>
        /// A null or empty path collapses the image and drops its source, so an earlier picture
        /// cannot remain on screen. Any other path is turned into a source by
        /// ImageContext.CreateImageSource and made visible.
        /// </summary>
        public void SetUri(string path)
        {
            if (path.IsNullOrEmpty())
            {
                _image.Visibility = Visibility.Collapsed;
                _image.Source = null;
                return;
            }

            _image.Source = ImageContext.CreateImageSource(path);
            _image.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// These map to the Image's own Width and Height. WPF defaults them to NaN, and the image
        /// then sizes itself from its source.
        /// </summary>
        public double ImageWidth
        {
            get => _image.Width;
            set => _image.Width = value;
        }

        public double ImageHeight
        {
            get => _image.Height;
            set => _image.Height = value;
        }

        public Brush ForegroundColor
        {
            // The brush is set on the Button, not on the TextBlock. The text picks it up through
            // WPF property inheritance because it has no foreground of its own.
            get => Content.Foreground;
            set => Content.Foreground = value;
        }

        /// <summary>
        /// There is no selection to colour, so setting this leaves the foreground as it is.
        /// </summary>
        public Brush SelectionColor
        {
            get => Content.Foreground;
            set { }
        }

        /// <summary>
        /// Handlers subscribed through ISPUIClickableControl are attached to the tunnelling
        /// PreviewMouseUp event of the outer control. They therefore run before the inner Button
        /// handles the mouse-up.
        /// </summary>
        event MouseButtonEventHandler ISPUIClickableControl.PreviewMouseUp
        {
            add => PreviewMouseUp += value;
            remove => PreviewMouseUp -= value;
        }

        #region ISPUIControl

        /// <summary>
        /// These act on the outer control's own alignment and size, unlike the content-alignment
        /// overrides above, which act on the text.
        /// </summary>
        VerticalAlignment ISPUIControl.VerticalAlignment
        {
            get => VerticalAlignment;
            set => VerticalAlignment = value;
        }

        HorizontalAlignment ISPUIControl.HorizontalAlignment
        {
            get => HorizontalAlignment;
            set => HorizontalAlignment = value;
        }

        double ISPUIControl.MaxWidth
        {
            get => MaxWidth;
            set => MaxWidth = value;
        }

        double ISPUIControl.MinWidth
        {
            get => MinWidth;
            set => MinWidth = value;
        }

        double ISPUIControl.MaxHeight
        {
            get => MaxHeight;
            set => MaxHeight = value;
        }

        double ISPUIControl.MinHeight
        {
            get => MinHeight;
            set => MinHeight = value;
        }

        Thickness ISPUIControl.Margin
        {
            get => Margin;
            set => Margin = value;
        }

        Thickness ISPUIControl.Padding
        {
            get => Padding;
            set => Padding = value;
        }

        Visibility ISPUIControl.Visibility
        {
            get => Visibility;
            set => Visibility = value;
        }

        double ISPUIControl.Opacity
        {
            get => Opacity;
            set => Opacity = value;
        }

        event SizeChangedEventHandler ISPUIControl.SizeChanged
        {
            add => SizeChanged += value;
            remove => SizeChanged -= value;
        }

        #endregion
    }
}
