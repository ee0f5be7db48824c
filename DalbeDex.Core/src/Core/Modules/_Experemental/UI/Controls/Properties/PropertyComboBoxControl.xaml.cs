/*
 * A WPF user control that shows a label, a short badge label and a combo box, and tracks whether
 * the selected value differs from a remembered baseline. A selection change goes through the combo
 * box handler, which may update the baseline, recolors the badge with either its normal or its
 * changed brushes, and raises ValueChanged. Setting Changed to false, or turning on AutoAccept,
 * makes the current value the new baseline. Combo box styling comes from a property list and is
 * applied each time ComboBoxStyle is assigned.
 */
namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Properties
{
    using DalbeDex.Core;
    using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
    using DalbeDex.Core.Modules._Experemental.Common.Utils;
    using DalbeDex.Core.Modules._Experemental.UI.Controls.ComboBoxes;
    using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
    using DalbeDex.Core.Utils;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using NLog;

    /// <summary>
    /// Interaction logic for PropertyComboBoxControl.xaml
    /// </summary>
    public partial class PropertyComboBoxControl : UserControl
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Baseline that Changed compares Value against. It starts null, so any non-null selection
        /// counts as changed until it is accepted.
        /// </summary>
        private object _defaultValue;
        private Brush _shortLabelColor;
        private Brush _shortLabelForegroundColor;
        private Brush _shortLabelChangedColor;
        private Brush _shortLabelChangedForegroundColor;
        private SP_PropertyList _comboBoxStyle;

        public PropertyComboBoxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies each style key found in settings onto the control. A key that is absent, meaning
        /// a null string or a double with no value, leaves that property as it is, so a partial
        /// list overrides only the keys it names. Null settings does nothing.
        /// </summary>
        private void InitSPControl(ISPUIBorderControl control, SP_PropertyList settings)
        {
            if (settings == null)
            {
                return;
            }

            // Border settings
            string borderCorners = SPPropertyListHelper.GetString(settings, "BorderCorners");
            if(borderCorners != null)
            {     
                control.BorderCorners = SPUIHelper.GetCornerRadius(borderCorners);
            }

            string backgroundColor = SPPropertyListHelper.GetString(settings, "BackgroundColor");
            if(backgroundColor != null)
            {
                control.BackgroundColor = SPUIHelper.GetBrush(backgroundColor);
            }

            string backgroundColorHover = SPPropertyListHelper.GetString(settings, "BackgroundColorHover");
            if(backgroundColorHover != null)
            {
                control.BackgroundColorHover = SPUIHelper.GetBrush(backgroundColorHover);
            }

            string borderColor = SPPropertyListHelper.GetString(settings, "BorderColor");
            if(borderColor != null)
            {
                control.BorderColor = SPUIHelper.GetBrush(borderColor);
            }

            string borderWidth = SPPropertyListHelper.GetString(settings, "BorderWidth");
            if(borderWidth != null)
            {
                // The thickness string is parsed with a space as the separator between its values;
                // Padding below is parsed the same way.
                control.BorderWidth = SPUIHelper.GetThickness(borderWidth, ' ');
            }

            string padding = SPPropertyListHelper.GetString(settings, "Padding");
            if (padding != null)
            {
                control.Padding = SPUIHelper.GetThickness(padding, ' ');
            }

            double? height = SPPropertyListHelper.GetDouble(settings, "Height");
            if (height.HasValue)
            {
                control.Height = height.Value;
            }

            double? width = SPPropertyListHelper.GetDouble(settings, "Width");
            if (width.HasValue)
            {
                control.Width = width.Value;
            }

            // Text settings
            if (control is ISPUITextControl)
            {
                ISPUITextControl textControl = (ISPUITextControl)control;
                string foregroundColor = SPPropertyListHelper.GetString(settings, "ForegroundColor");
                if (foregroundColor != null)
                {
                    textControl.ForegroundColor = SPUIHelper.GetBrush(foregroundColor);
                }

                double? textSize = SPPropertyListHelper.GetDouble(settings, "TextSize");
                if (textSize.HasValue)
                {
                    textControl.TextSize = textSize.Value;
                }

                string selectionColor = SPPropertyListHelper.GetString(settings, "SelectionColor");
                if (selectionColor != null)
                {
                    textControl.SelectionColor = SPUIHelper.GetBrush(selectionColor);
                }
            }
        }

        /// <summary>
        /// Chooses the changed or the normal brush pair from Changed. The background brush is
        /// assigned even when it is null. A null foreground clears the local value, so the label
        /// falls back to its styled or inherited foreground. Every brush setter calls this method,
        /// so the brushes can be set in any order.
        /// </summary>
        private void UpdateShortLabelColors()
        {
            if (Changed)
            {
                shortLabelBorder.Background = _shortLabelChangedColor;
                if (_shortLabelChangedForegroundColor != null)
                {
                    shortLabel.Foreground = _shortLabelChangedForegroundColor;
                }
                else
                {
                    shortLabel.ClearValue(TextBlock.ForegroundProperty);
                }
            }
            else
            {
                shortLabelBorder.Background = _shortLabelColor;
                if (_shortLabelForegroundColor != null)
                {
                    shortLabel.Foreground = _shortLabelForegroundColor;
                }
                else
                {
                    shortLabel.ClearValue(TextBlock.ForegroundProperty);
                }
            }
        }

        private void UpdateComboxBox()
        {
            // Reapplies the whole style to the combo box. Keys that the new list lacks are
            // skipped, so values set by an earlier style stay in place.
            InitSPControl(combobox, _comboBoxStyle);
        }

        public SP_PropertyList ComboBoxStyle
        {
            get
            {
                return _comboBoxStyle;
            }
            set
            {
                _comboBoxStyle = value;
                // Assigning a style applies it to the combo box at once. It is not deferred until
                // load.
                UpdateComboxBox();
            }
        }

        public String Label
        {
            get
            {
                return label.Text;
            }
            set
            {
                label.Text = value;
            }
        }

        public String ShortLabel
        {
            get
            {
                return shortLabel.Text;
            }
            set
            {
                shortLabel.Text = value;
            }
        }


        public Brush ShortLabelColor
        {
            get
            {
                return _shortLabelColor;
            }
            set
            {
                _shortLabelColor = value;
                UpdateShortLabelColors();
            }
        }

        public Brush ShortLabelForegroundColor
        {
            get
            {
                return _shortLabelForegroundColor;
            }
            set
            {
                _shortLabelForegroundColor = value;
                UpdateShortLabelColors();
            }
        }

        public Brush ShortLabelChangedColor
        {
            get
            {
                return _shortLabelChangedColor;
            }
            set
            {
                _shortLabelChangedColor = value;
                UpdateShortLabelColors();
            }
        }

        public Brush ShortLabelChangedForegroundColor
        {
            get
            {
                return _shortLabelChangedForegroundColor;
            }
            set
            {
                _shortLabelChangedForegroundColor = value;
                UpdateShortLabelColors();
            }
        }

        public String ShortLabelTooltip
        {
            get
            {
                return ttlblShortLabel.Text ;
            }
            set
            {
                ttlblShortLabel.Text = value;
                // The tooltip is hidden when the text is empty, so the badge does not show an
                // empty popup.
                ttShortLabel.Visibility = value.IsNullOrEmpty() ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Passed straight through to the inner combo box. Replacing the items does not reset the
        /// baseline.
        /// </summary>
        public SPComboBoxItem[] Items
        {
            get { return combobox.Items; }
            set { combobox.Items = value; }
        }

        public object Value
        {
            get { return combobox.Value; }
            set { combobox.Value = value; }
        }


        /// <summary>
        /// Compares Value with the baseline using Equals. For example, a value of 5 against a
        /// baseline of 5 gives false, and null against 5 gives true. Both null counts as unchanged.
        /// </summary>
        public bool Changed
        {
            get
            {
                object value = Value;
                if (value == null && _defaultValue == null)
                {
                    return false;
                }
                else if (value == null || _defaultValue == null)
                {
                    return true;
                }
                else
                {
                    return !value.Equals(_defaultValue);
                }
            }
            // Only false is acted on: it accepts the current value as the baseline and refreshes
            // the colors. Setting true does nothing.
            set
            {
                if (value == false)
                {
                    _defaultValue = Value;
                    UpdateShortLabelColors();
                }
            }
        }

        /// <summary>
        /// When true, every selection becomes the baseline at once. Changed then stays false after
        /// user edits and the badge keeps its normal colors.
        /// </summary>
        public bool AutoAccept { get; set; }

        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if(AutoAccept)
            {
                // The baseline is updated before the recolor below, so the colors reflect the
                // accepted state.
                _defaultValue = Value;
            }
            UpdateShortLabelColors();
            // Raised last, so handlers already see the updated Changed and Value.
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised once per combo box selection change, with EventArgs.Empty. Changing Value in code
        /// also raises it if that change triggers a combo box selection change.
        /// </summary>
        public event EventHandler ValueChanged;
    }
}
