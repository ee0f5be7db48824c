/*
 * Wraps a TextBox in a border and commits its text as a typed value through a replaceable
 * validator. Typing alone changes nothing. Only losing focus or releasing Enter parses and
 * validates the text, and if the result differs from the stored value, stores it, rewrites the
 * text in the validator's format and raises ValueChanged. Setting Value from code follows the same
 * validate, store, reformat and notify path, and swapping Validator resets Value to the new
 * validator's default. Input rejected with SPValueValidatorException is ignored, leaving the typed
 * text and the old value in place, while other errors are logged.
 */
using NLog;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Borders;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Properties;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using DalbeDex.Utils;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.TextBoxes
{
    public class SPTextBoxControl : SPBorderControl<TextBox>, ISPUITextControl
    {
        /// <summary>
        /// Defaults to a yellow brush when not set.
        /// </summary>
        public static readonly DependencyProperty SelectionColorProperty = DependencyProperty.Register(nameof(SelectionColor), typeof(Brush), typeof(SPTextBoxControl), new PropertyMetadata(Brushes.Yellow));

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The last committed value. It stays null until a commit or a Value assignment succeeds.
        /// </summary>
        private object _value = null;
        private SP_ValueValidator _validator = null;

        public event EventHandler ValueChanged;

        public SPTextBoxControl() : base()
        {
            // The constructor sets the field directly rather than through the Validator setter, so
            // no default value is applied and _value stays null.
            _validator = new SPValueValidator<string>();

            // Commits happen only on these two events, so writing Content.Text from inside a
            // commit never re-enters OnTextChanged.
            Content.LostFocus += TextBox_OnLostFocus;
            Content.KeyUp += TextBox_OnKeyUp;
        }

        protected virtual void OnTextChanged()
        {
            try
            {
                var value = _validator.StringToValue(Content.Text);
                // A parsing or validation failure throws SPValueValidatorException before any
                // state changes.
                _validator.Validate(value);

                //check for required changing
                if (!object.Equals(_value, value))
                {
                    // The text is rewritten from the parsed value, so the box shows the
                    // validator's formatting of what was stored. The caret is then placed at the
                    // end, since replacing Text moves it.
                    _value = value;
                    Content.Text = _validator.ValueToString(value);
                    Content.SelectionStart = Content.Text.Length;
                    OnValueChanged();
                }
            }
            catch (SPValueValidatorException)
            {
                //некорректные данные
                //do notinhin
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Method: OnTextChangedEx");
            }
        }

        protected virtual void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void TextBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Passes the inner TextBox's focus event on to this control's own OnLostFocus before
            // committing.
            base.OnLostFocus(e);
            OnTextChanged();
        }

        private void TextBox_OnKeyUp(object sender, KeyEventArgs e)
        {
            // Only Enter commits. Other keys leave the text uncommitted until focus is lost.
            if (e.Key == Key.Return)
            {
                OnTextChanged();
            }
            // The key event reaches this control's OnKeyUp after any commit, whatever the key.
            base.OnKeyUp(e);
        }

        public SP_ValueValidator Validator
        {
            get
            {
                return _validator;
            }
            set
            {
                _validator = value;
                // Goes through the Value setter, so the default is validated, shown as text and
                // announced through ValueChanged if it differs from the current value.
                Value = _validator?.DefaultValue;
            }
        }

        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                try
                {
                    // Unlike a typed commit, there is no parsing step here: the object is handed
                    // to Validate as it is.
                    _validator.Validate(value);

                    //check for required changing
                    if (_value != value)
                    {
                        _value = value;
                        Content.Text = _validator.ValueToString(value);
                        Content.SelectionStart = Content.Text.Length;
                        OnValueChanged();
                    }
                }
                catch (SPValueValidatorException)
                {
                    //некорректные данные
                    //do notinhin
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Property: Value");
                }
            }
        }

        /// <summary>
        /// This and the explicit ISPUIControl members that follow forward to the control's own
        /// inherited properties. Setting them through the interface affects the outer border
        /// control, not the inner TextBox.
        /// </summary>
        VerticalAlignment ISPUIControl.VerticalAlignment
        {
            get
            {
                return this.VerticalAlignment;
            }
            set
            {
                this.VerticalAlignment = value;
            }
        }

        HorizontalAlignment ISPUIControl.HorizontalAlignment
        {
            get
            {
                return this.HorizontalAlignment;
            }
            set
            {
                this.HorizontalAlignment = value;
            }
        }

        double ISPUIControl.MaxWidth
        {
            get
            {
                return this.MaxWidth;
            }
            set
            {
                this.MaxWidth = value;
            }
        }

        double ISPUIControl.MinWidth
        {
            get
            {
                return this.MinWidth;
            }
            set
            {
                this.MinWidth = value;
            }
        }

        double ISPUIControl.MaxHeight
        {
            get
            {
                return this.MaxHeight;
            }
            set
            {
                this.MaxHeight = value;
            }
        }

        double ISPUIControl.MinHeight
        {
            get
            {
                return this.MinHeight;
            }
            set
            {
                this.MinHeight = value;
            }
        }

        Thickness ISPUIControl.Margin
        {
            get
            {
                return this.Margin;
            }
            set
            {
                this.Margin = value;
            }
        }

        Thickness ISPUIControl.Padding
        {
            get
            {
                return this.Padding;
            }
            set
            {
                this.Padding = value;
            }
        }

        Visibility ISPUIControl.Visibility
        {
            get
            {
                return this.Visibility;
            }
            set
            {
                this.Visibility = value;
            }
        }

        double ISPUIControl.Opacity
        {
            get
            {
                return this.Opacity;
            }
            set
            {
                this.Opacity = value;
            }
        }

        /// <summary>
        /// Font size and foreground, by contrast, are read from and written to the inner TextBox.
        /// </summary>
        public double TextSize
        {
            get
            {
                return Content.FontSize;
            }
            set
            {
                Content.FontSize = value;
            }
        }

        public Brush ForegroundColor
        {
            get
            {
                return Content.Foreground;
            }
            set
            {
                Content.Foreground = value;
            }
        }

        public Brush SelectionColor
        {
            get
            {
                return (Brush)GetValue(SelectionColorProperty);
            }
            set
            {
                SetValue(SelectionColorProperty, value);
            }
        }

        /// <summary>
        /// Handlers added through the interface are attached to this control's own SizeChanged
        /// event.
        /// </summary>
        event SizeChangedEventHandler ISPUIControl.SizeChanged
        {
            add
            {
                this.SizeChanged += value;
            }
            remove
            {
                this.SizeChanged -= value;
            }
        }
    }
}
