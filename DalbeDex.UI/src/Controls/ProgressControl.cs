/*
 * A progress bar with a centred text label on top of it in the same grid cell. Each property reads
 * and writes the bar or the label directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// Bar filled by (Value - Min) / (Max - Min) over the control's background, with the label on
    /// top.
    /// </summary>
    public class ProgressControl : UserControl
    {
        private readonly ProgressBar _bar;
        private readonly TextBlock _label;

        public ProgressControl()
        {
            // The bar's own background and border are cleared so the control's background shows
            // behind the filled part.
            _bar = new ProgressBar { Background = Brushes.Transparent, BorderThickness = new Thickness(0) };
            _label = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

            var grid = new Grid();
            grid.Children.Add(_bar);
            // The label is added after the bar, so it is drawn over the bar.
            grid.Children.Add(_label);
            Content = grid;
        }

        public double Min { get => _bar.Minimum; set => _bar.Minimum = value; }

        public double Max { get => _bar.Maximum; set => _bar.Maximum = value; }

        /// <summary>
        /// ProgressBar keeps Value between Min and Max. For example, a Value of 150 with Max 100
        /// reads back as 100.
        /// </summary>
        public double Value { get => _bar.Value; set => _bar.Value = value; }

        public string Label { get => _label.Text; set => _label.Text = value; }

        /// <summary>
        /// Sets the colour of the filled part, which is the bar's foreground.
        /// </summary>
        public Brush ValueColor { get => _bar.Foreground; set => _bar.Foreground = value; }

        public Brush LabelColor { get => _label.Foreground; set => _label.Foreground = value; }

        public double LabelFontSize { get => _label.FontSize; set => _label.FontSize = value; }
    }
}
