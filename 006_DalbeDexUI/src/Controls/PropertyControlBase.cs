using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DalbeDex.Core.Luas;
using DalbeDex.Platforms;
using DalbeDex.Utils;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// Property editor of the canvas: a short label tag with a tooltip, a label, and the editor of
    /// the value below them. The tag shows the changed colours while the value differs from the
    /// last accepted one. Keys as for the check box property: label, shortLabel, tooltip (a string
    /// or a resource table) and the shortLabel colours.
    /// </summary>
    public abstract class PropertyControlBase : UserControl
    {
        private readonly Border _shortLabelBorder;
        private readonly TextBlock _shortLabel;
        private readonly TextBlock _label;
        private readonly ToolTip _toolTip;
        private readonly TextBlock _toolTipLabel;

        private object _acceptedValue;
        private Brush _changedColor = new SolidColorBrush(Colors.Red);
        private Brush _unchangedColor = new SolidColorBrush(Colors.Blue);
        private Brush _changedForegroundColor;
        private Brush _unchangedForegroundColor;

        protected PropertyControlBase(FrameworkElement editor)
        {
            _shortLabel = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            _toolTipLabel = new TextBlock();
            _toolTip = new ToolTip { Content = _toolTipLabel, Visibility = Visibility.Hidden };
            _shortLabelBorder = new Border { Padding = new Thickness(4, 2, 4, 2), Margin = new Thickness(0, 0, 4, 0), Child = _shortLabel, ToolTip = _toolTip };
            _label = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };

            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetColumn(_label, 1);
            Grid.SetRow(editor, 1);
            Grid.SetColumnSpan(editor, 2);
            editor.Margin = new Thickness(0, 2, 0, 0);
            grid.Children.Add(_shortLabelBorder);
            grid.Children.Add(_label);
            grid.Children.Add(editor);
            Content = grid;
            _shortLabelBorder.Background = _unchangedColor;
        }

        public abstract object Value { get; set; }

        public virtual void Init(LuaTableWrapper settings, Platform platform)
        {
            _changedColor = GetBrush(settings, "shortLabelChangedColor") ?? _changedColor;
            _unchangedColor = GetBrush(settings, "shortLabelUnchangedColor") ?? _unchangedColor;
            _changedForegroundColor = GetBrush(settings, "shortLabelChangedForegroundColor") ?? _changedForegroundColor;
            _unchangedForegroundColor = GetBrush(settings, "shortLabelUnchangedForegroundColor") ?? _unchangedForegroundColor;

            SetLabel(_label, settings, "label", platform);
            SetLabel(_shortLabel, settings, "shortLabel", platform);
            SetLabel(_toolTipLabel, settings, "tooltip", platform);
            _toolTip.Visibility = string.IsNullOrEmpty(_toolTipLabel.Text) ? Visibility.Hidden : Visibility.Visible;

            UpdateState();
        }

        private static Brush GetBrush(LuaTableWrapper settings, string name)
        {
            var color = settings.GetString(name);
            return color == null ? null : new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
        }

        /// <summary>
        /// A resource table is kept in Tag, so UpdateTextSettings can look it up again after a
        /// language change; a plain string clears it. An absent key leaves the label as it is.
        /// </summary>
        private static void SetLabel(TextBlock label, LuaTableWrapper settings, string name, Platform platform)
        {
            var table = settings.GetTable(name);
            var text = settings.GetString(name);

            if (table != null)
            {
                label.Text = platform.Resources.GetString(table);
                label.Tag = table;
            }
            else if (text != null)
            {
                label.Text = text;
                label.Tag = null;
            }
        }

        private static void UpdateLabel(TextBlock label, Platform platform)
        {
            if (label.Tag is LuaTableWrapper table)
                label.Text = platform.Resources.GetString(table);
        }

        public void UpdateTextSettings(Platform platform)
        {
            UpdateLabel(_label, platform);
            UpdateLabel(_shortLabel, platform);
            UpdateLabel(_toolTipLabel, platform);
        }

        private void UpdateState()
        {
            var changed = !Equals(_acceptedValue, Value);
            var foreground = changed ? _changedForegroundColor : _unchangedForegroundColor;

            _shortLabelBorder.Background = changed ? _changedColor : _unchangedColor;

            if (foreground != null)
                _shortLabel.Foreground = foreground;
            else
                _shortLabel.ClearValue(TextBlock.ForegroundProperty);
        }

        /// <summary>
        /// Called by the editor when its value changes: updates the tag, then raises ValueChangedEx.
        /// </summary>
        protected void OnValueChangedEx()
        {
            UpdateState();
            ValueChangedEx?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Makes the current value the accepted one; raises nothing.
        /// </summary>
        public void AcceptChanged()
        {
            _acceptedValue = Value;
            UpdateState();
        }

        public int TooltipInitialDelay
        {
            get => ToolTipService.GetInitialShowDelay(_shortLabelBorder);
            set => ToolTipService.SetInitialShowDelay(_shortLabelBorder, value);
        }

        public int TooltipShowDuration
        {
            get => ToolTipService.GetShowDuration(_shortLabelBorder);
            set => ToolTipService.SetShowDuration(_shortLabelBorder, value);
        }

        public event EventHandler ValueChangedEx;
    }
}
