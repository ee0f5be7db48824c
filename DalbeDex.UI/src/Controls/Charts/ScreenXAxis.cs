/*
 * Draws the x-axis strip under a chart: a tick every AxisStep pixels starting at 0.5 and, beside
 * each, the value that ChartScreen.GetXFormated gives for that pixel position. It repaints when
 * Screen is assigned.
 */
namespace DalbeDex.UI.Controls.Charts {
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;

    public class ScreenXAxis : FrameworkElement {
        const double HEIGHT = 22;
        const double FONT = 12;
        const double TEXT_MARGIN = 5;

        ChartScreen _screen;

        public ScreenXAxis() {
            this.Height = HEIGHT;
            this.ClipToBounds = true;
        }

        protected override void OnRender(DrawingContext dc) {
            base.OnRender(dc);
            if (_screen == null)
                return;

            var x = 0.5;
            while (x < this.ActualWidth) {
                dc.DrawLine(_screen.AxisColor.Pen, new Point(x, 0), new Point(x, this.ActualHeight));

                // The 0.5 offset is removed so that labels are requested for whole pixel positions
                // 0, AxisStep, 2 * AxisStep and so on, matching the grid ChartScreen draws.
                var text = new FormattedText(_screen.GetXFormated(x - 0.5), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), FONT, _screen.AxisColor.Brush);
                dc.DrawText(text, new Point(x + TEXT_MARGIN, TEXT_MARGIN));
                x += _screen.AxisStep;
            }
        }

        public ChartScreen Screen { get => _screen; set { _screen = value; this.InvalidateVisual(); } }
    }
}
