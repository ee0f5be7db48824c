/*
 * Builds a two-row grid with a coloured tag on top (the short label, carrying the tooltip) and the
 * wrapping label beside it, and puts the derived class's editor below, spanning both columns. Init
 * reads the tag colours and the three texts from a Lua settings table, and UpdateTextSettings
 * applies the platform's text settings to those texts again. The tag colour comes from comparing
 * Value with the value stored by the last AcceptChanged. Derived classes call OnValueChangedEx on
 * each edit, which repaints the tag before raising the event; AcceptChanged repaints without
 * raising anything.
 */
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

        /// <summary>
        /// Starts as null, so until AcceptChanged is first called any non-null Value counts as
        /// changed.
        /// </summary>
        private object _acceptedValue;
        private Brush _changedColor = new SolidColorBrush(Colors.Red);
        private Brush _unchangedColor = new SolidColorBrush(Colors.Blue);
        /// <summary>
        /// Both foregrounds are null unless Init finds a brush; UpdateState then clears the short
        /// label's local Foreground so that it inherits again.
        /// </summary>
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
            // Sets the colour directly instead of calling UpdateState, because reading the
            // abstract Value here would run the derived override before the derived constructor
            // has run.
            _shortLabelBorder.Background = _unchangedColor;
        }

        public abstract object Value { get; set; }

        public virtual void Init(LuaTableWrapper settings, Platform platform)
        {
            // Each brush falls back to its current value when GetBrush gives null, so a later Init
            // without a key keeps the earlier colour.
            _changedColor = settings.GetBrush("shortLabelChangedColor") ?? _changedColor;
            _unchangedColor = settings.GetBrush("shortLabelUnchangedColor") ?? _unchangedColor;
            _changedForegroundColor = settings.GetBrush("shortLabelChangedForegroundColor") ?? _changedForegroundColor;
            _unchangedForegroundColor = settings.GetBrush("shortLabelUnchangedForegroundColor") ?? _unchangedForegroundColor;

            PropertyCheckBoxControl.SetLabel(_label, settings, "label", platform);
            PropertyCheckBoxControl.SetLabel(_shortLabel, settings, "shortLabel", platform);
            PropertyCheckBoxControl.SetLabel(_toolTipLabel, settings, "tooltip", platform);
            // An empty tooltip text hides the tooltip, so an unset tooltip never pops up as an
            // empty box.
            _toolTip.Visibility = string.IsNullOrEmpty(_toolTipLabel.Text) ? Visibility.Hidden : Visibility.Visible;

            // Repaints at once so the colours just read take effect without waiting for an edit.
            UpdateState();
        }

        public void UpdateTextSettings(Platform platform)
        {
            PropertyCheckBoxControl.UpdateLabel(_label, platform);
            PropertyCheckBoxControl.UpdateLabel(_shortLabel, platform);
            PropertyCheckBoxControl.UpdateLabel(_toolTipLabel, platform);
        }

        private void UpdateState()
        {
            // Uses object.Equals: two nulls are equal, and boxed values compare through their own
            // Equals, so a boxed 5 against another boxed 5 counts as unchanged.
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
            // Later edits are compared with whatever Value returns here.
            _acceptedValue = Value;
            UpdateState();
        }

        public int TooltipInitialDelay
        {
            // The tooltip delays are set on the border that owns the tooltip, so they affect only
            // that tooltip; ToolTipService takes milliseconds.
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
