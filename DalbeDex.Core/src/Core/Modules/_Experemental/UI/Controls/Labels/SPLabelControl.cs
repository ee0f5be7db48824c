/*
 * Shows text in the wrapped TextBlock, either set directly through Text or rendered from Value
 * using ValueFormat. UpdateText is the one path that turns Value and ValueFormat into text.
 * Setting Text clears Value, so a later ValueFormat change cannot overwrite text that was set
 * directly. Hex placeholders get the value converted to long first. If that conversion fails, the
 * error is logged and the plain ToString result is shown.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NLog;
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Borders;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Labels
{
    public class SPLabelControl : SPBorderControl<TextBlock>, ISPUITextControl, ISPUIControl
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private object _value;
        private string _valueFormat;

        /// <summary>
        /// Matches a placeholder with an X format and a digit count, such as "{0:X4}" or, ignoring
        /// case, "{0:x8}". A bare "{0:X}" has no digits, so it does not match and is formatted with
        /// the raw value.
        /// </summary>
        private static Regex IsHex = new Regex(@"\{\d+:X\d+\}", RegexOptions.IgnoreCase);

        private void UpdateText()
        {
            // A null Value always renders as empty text, whatever the format.
            if (_value == null)
            {
                Content.Text = string.Empty;
                return;
            }

            if (_valueFormat.IsNullOrEmpty())
            {
                Content.Text = _value.ToString();
                return;
            }


            // Without a hex placeholder the value is passed to string.Format as it is. For
            // example, "{0} ms" with 12 gives "12 ms".
            if (!IsHex.IsMatch(_valueFormat))
            {
                Content.Text = string.Format(_valueFormat, _value);
                return;
            }

            // Hex format specifiers need an integral argument, so the value is converted to long
            // first. For example, the string "255" with "{0:X4}" gives "00FF". A double is
            // rounded, so 3.7 becomes 4.
            try
            {
                Content.Text = string.Format(_valueFormat, Convert.ChangeType(_value, typeof(long)));
                return;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            // This is reached only after the conversion or formatting throws. The text then falls
            // back to the unformatted value.
            Content.Text = _value.ToString();
        }


        /// <summary>
        /// Writes the TextBlock directly and sets Value to null, so Value reads null afterwards.
        /// </summary>
        public string Text
        {
            get => Content.Text;
            set
            {
                Content.Text = value;
                _value = null;
            }
        }

        /// <summary>
        /// Each assignment re-renders at once through UpdateText, using the current ValueFormat.
        /// </summary>
        public object Value
        {
            get => _value;
            set
            {
                _value = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Changing the format re-renders the current Value; with a null Value the text is kept.
        /// </summary>
        public string ValueFormat
        {
            get => _valueFormat;
            set
            {
                _valueFormat = value;
                if (_value != null)
                    UpdateText();
            }
        }

        public double TextSize
        {
            get => Content.FontSize;
            set => Content.FontSize = value;
        }

        public Brush ForegroundColor
        {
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
        /// These align the TextBlock within the border, not the border within its own parent.
        /// </summary>
        public override VerticalAlignment VerticalContentAlignment
        {
            get => Content.VerticalAlignment;
            set => Content.VerticalAlignment = value;
        }

        public override HorizontalAlignment HorizontalContentAlignment
        {
            get => Content.HorizontalAlignment;
            set => Content.HorizontalAlignment = value;
        }

        #region ISPUIControl

        /// <summary>
        /// These forward unchanged to the outer control's layout properties.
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
