/*
 * A checkbox user control whose short label sits on a bordered badge that is colored by whether
 * the checked state differs from a stored baseline. Init reads colors and label texts from a Lua
 * settings table through LuaTableWrapper and Platform, and it can run again, keeping earlier
 * values for keys that are absent. A change reported to CheckBox_Checked goes through
 * OnValueChangedEx, which compares the state with _defaultValue, recolors the badge and raises
 * ValueChangedEx. AcceptChanged makes the current state the new baseline. Labels built from a
 * resource table keep that table in Tag, so UpdateTextSettings can resolve their text again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using DalbeDex.Utils;
using DalbeDex.Platforms;
using DalbeDex.Core.Luas;

namespace DalbeDex.UI.Controls
{
    public partial class PropertyCheckBoxControl : UserControl
    {
        /// <summary>
        /// Default brushes for the two check states are assigned before InitializeComponent, so any
        /// value the markup gives these properties replaces them; Init can replace them again from
        /// settings.
        /// </summary>
        public PropertyCheckBoxControl()
        {
            FalseBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#989EA8"));
            FalseForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#61656B"));
            TrueBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#0085CA"));
            TrueForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#004B87"));
            InitializeComponent();
        }

        /// <summary>
        /// Baseline checked state that OnValueChangedEx compares against; it starts false and moves
        /// only in AcceptChanged.
        /// </summary>
        private bool _defaultValue;
        /// <summary>
        /// Badge brushes for the changed and unchanged states. The background pair falls back to
        /// red and blue in Init, but the foreground pair may stay null, in which case the label's
        /// local Foreground is cleared instead.
        /// </summary>
        private SolidColorBrush _shortLabelChangedColor;
        private SolidColorBrush _shortLabelUnchangedColor;
        private SolidColorBrush _shortLabelChangedForegroundColor;
        private SolidColorBrush _shortLabelUnchangedForegroundColor;

        /// <summary>
        /// Init may run more than once, and a missing key keeps the brush from the earlier call. A
        /// color string that ColorConverter cannot parse throws out of Init, leaving the brushes
        /// set so far in place.
        /// </summary>
        public void Init(LuaTableWrapper settings, Platform platform)
        {
            // Captured before the changed brush is replaced, so the reference check below can tell
            // whether the badge was showing the changed state. On the first call it is null, so a
            // badge whose Background is still null counts as changed.
            var oldValue = _shortLabelChangedColor;

            string color = settings.GetString("falseBackgroundColor");
            if (color != null)
            {
                Color newColor = (Color)ColorConverter.ConvertFromString(color);
                FalseBackground = new SolidColorBrush(newColor);
            }
            color = settings.GetString("falseForegroundColor");
            if (color != null)
            {
                Color newColor = (Color)ColorConverter.ConvertFromString(color);
                FalseForeground = new SolidColorBrush(newColor);
            }

            color = settings.GetString("trueBackgroundColor");
            if (color != null)
            {
                Color newColor = (Color)ColorConverter.ConvertFromString(color);
                TrueBackground = new SolidColorBrush(newColor);
            }
            color = settings.GetString("trueForegroundColor");
            if (color != null)
            {
                Color newColor = (Color)ColorConverter.ConvertFromString(color);
                TrueForeground = new SolidColorBrush(newColor);
            }

            color = settings.GetString("shortLabelChangedColor");
            if (color != null)
            {
                _shortLabelChangedColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            }
            else if (_shortLabelChangedColor == null)
            {
                // This fallback applies only when no earlier call set a brush, so a later Init
                // without the key keeps the prior one.
                _shortLabelChangedColor = new SolidColorBrush(Colors.Red);
            }
            color = settings.GetString("shortLabelUnchangedColor");
            if (color != null)
            {
                _shortLabelUnchangedColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            }
            else if (_shortLabelUnchangedColor == null)
            {
                _shortLabelUnchangedColor = new SolidColorBrush(Colors.Blue);
            }

            // The foreground brushes have no fallback: they stay null until a settings table
            // supplies one, and a later call without the key keeps the earlier brush.
            color = settings.GetString("shortLabelChangedForegroundColor");
            if (color != null)
            {
                _shortLabelChangedForegroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            }
            color = settings.GetString("shortLabelUnchangedForegroundColor");
            if (color != null)
            {
                _shortLabelUnchangedForegroundColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
            }

            // Reference comparison that repaints the badge in the state it already had, now with
            // the new brushes. Any Background other than the old changed brush, including the
            // unchanged brush, gives the unchanged look.
            if (shortLabelBorder.Background == oldValue)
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
                shortLabelBorder.Background = _shortLabelUnchangedColor;
                if (_shortLabelUnchangedForegroundColor != null)
                {
                    shortLabel.Foreground = _shortLabelUnchangedForegroundColor;
                }
                else
                {
                    shortLabel.ClearValue(TextBlock.ForegroundProperty);
                }
            }

            // Each key may hold a plain string or a resource table. An absent key leaves that text
            // block as it was, so the tooltip check below sees the earlier text.
            SetLabel(label, settings, "label", platform);
            SetLabel(shortLabel, settings, "shortLabel", platform);
            SetLabel(ttlblShortLabel, settings, "tooltip", platform);
            // A null or empty tooltip text hides ttShortLabel.
            if (string.IsNullOrEmpty(ttlblShortLabel.Text))
                ttShortLabel.Visibility = Visibility.Hidden;
            else
                ttShortLabel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A table under the key wins over a string: its text comes from platform.Resources, and
        /// the table is kept in Tag so UpdateLabel can resolve it again. A plain string clears Tag,
        /// so later updates leave it alone. Returns false and changes nothing when the key holds
        /// neither.
        /// </summary>
        internal static bool SetLabel(TextBlock label, LuaTableWrapper settings, string name, Platform platform)
        {
            string text = settings.GetString(name);
            LuaTableWrapper table = settings.GetTable(name);
            if (table != null)
            {
                text = platform.Resources.GetString(table);
                label.Text = text;
                label.Tag = table;
                return true;
            }
            else if (text != null)
            {
                label.Text = text;
                label.Tag = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only labels whose Tag holds a table are refreshed; labels set from a plain string keep
        /// their text.
        /// </summary>
        internal static void UpdateLabel(TextBlock label, Platform platform)
        {
            if (label.Tag is LuaTableWrapper table)
            {
                label.Text = platform.Resources.GetString(table);
            }
        }

        /// <summary>
        /// Re-resolves the three text blocks against the platform resources, using the tables that
        /// SetLabel stored in Tag.
        /// </summary>
        public void UpdateTextSettings(Platform platform)
        {
            UpdateLabel(label, platform);
            UpdateLabel(shortLabel, platform);
            UpdateLabel(ttlblShortLabel, platform);
        }

        /// <summary>
        /// _defaultValue.Equals(Value) is bool.Equals(object), which is true only when Value is a
        /// boxed bool equal to the baseline. For example, with a baseline of false, checking the
        /// box makes Value true, which differs, so the badge gets the changed brushes. The event is
        /// raised after the recoloring.
        /// </summary>
        protected virtual void OnValueChangedEx()
        {
            if (_defaultValue.Equals(Value))
            {
                shortLabelBorder.Background = _shortLabelUnchangedColor;
                if (_shortLabelUnchangedForegroundColor != null)
                {
                    shortLabel.Foreground = _shortLabelUnchangedForegroundColor;
                }
                else
                {
                    shortLabel.ClearValue(TextBlock.ForegroundProperty);
                }
            }
            else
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
            ValueChangedEx?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Makes the current state the baseline and shows the unchanged look without raising
        /// ValueChangedEx. IsChecked.Value throws if IsChecked is null, so the checkbox must hold
        /// true or false here.
        /// </summary>
        public void AcceptChanged()
        {
            _defaultValue = checkBox.IsChecked.Value;
            shortLabelBorder.Background = _shortLabelUnchangedColor;
            if (_shortLabelUnchangedForegroundColor != null)
            {
                shortLabel.Foreground = _shortLabelUnchangedForegroundColor;
            }
            else
            {
                shortLabel.ClearValue(TextBlock.ForegroundProperty);
            }
        }

        /// <summary>
        /// Exposed as a boxed bool. The setter casts, so any other type throws
        /// InvalidCastException, and the getter requires IsChecked to be non-null.
        /// </summary>
        public object Value
        {
            get => checkBox.IsChecked.Value;
            set => checkBox.IsChecked = (bool)value;
        }
        /// <summary>
        /// Write-only: assigns the text to ttlblShortLabel and, like Init, hides ttShortLabel when
        /// the text is null or empty.
        /// </summary>
        public string Tooltip
        {
            set
            {
                if (string.IsNullOrEmpty(ttlblShortLabel.Text = value))
                    ttShortLabel.Visibility = Visibility.Hidden;
                else
                    ttShortLabel.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Stored as the ToolTipService attached value on the badge border, in milliseconds; the
        /// getter casts it back to int.
        /// </summary>
        public int TooltipInitialDelay
        {
            get => (int)shortLabelBorder.GetValue(ToolTipService.InitialShowDelayProperty);
            set => shortLabelBorder.SetValue(ToolTipService.InitialShowDelayProperty, value);
        }
        public int TooltipShowDuration
        {
            get => (int)shortLabelBorder.GetValue(ToolTipService.ShowDurationProperty);
            set => shortLabelBorder.SetValue(ToolTipService.ShowDurationProperty, value);
        }

        /// <summary>
        /// Registered with RegisterAttached but read through the instance wrappers below. The
        /// metadata default is null, so the constructor supplies the starting brushes.
        /// </summary>
        public static readonly DependencyProperty FalseBackgroundProperty =
                     DependencyProperty.RegisterAttached("FalseBackground", typeof(Brush),
             typeof(PropertyCheckBoxControl), new PropertyMetadata(null));

        public static readonly DependencyProperty TrueBackgroundProperty =
                     DependencyProperty.RegisterAttached("TrueBackground", typeof(Brush),
             typeof(PropertyCheckBoxControl), new PropertyMetadata(null));

        public static readonly DependencyProperty FalseForegroundProperty =
                     DependencyProperty.RegisterAttached("FalseForeground", typeof(Brush),
             typeof(PropertyCheckBoxControl), new PropertyMetadata(null));

        public static readonly DependencyProperty TrueForegroundProperty =
                     DependencyProperty.RegisterAttached("TrueForeground", typeof(Brush),
             typeof(PropertyCheckBoxControl), new PropertyMetadata(null));
        public Brush FalseBackground
        {
            get => (Brush)GetValue(FalseBackgroundProperty);
            set => SetValue(FalseBackgroundProperty, value);
        }

        public Brush TrueBackground
        {
            get => (Brush)GetValue(TrueBackgroundProperty);
            set => SetValue(TrueBackgroundProperty, value);
        }

        public Brush FalseForeground
        {
            get => (Brush)GetValue(FalseForegroundProperty);
            set => SetValue(FalseForegroundProperty, value);
        }

        public Brush TrueForeground
        {
            get => (Brush)GetValue(TrueForegroundProperty);
            set => SetValue(TrueForegroundProperty, value);
        }

        public event EventHandler ValueChangedEx;

        /// <summary>
        /// Forwards the checkbox event into OnValueChangedEx, which does the recoloring and raises
        /// the event.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            OnValueChangedEx();
        }
    }
}
