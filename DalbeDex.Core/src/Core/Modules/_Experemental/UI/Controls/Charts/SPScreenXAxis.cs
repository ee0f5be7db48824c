/*
 * Draws a 22-pixel axis strip with a tick every AxisStep pixels, starting at the same half-pixel
 * offset as the chart grid so the ticks line up with it. Each tick is labelled with `GetXFormated`
 * for its pixel position. Unlike SPScreenBase, this element paints in OnRender and repaints via
 * InvalidateVisual when its screen is assigned.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Charts
{
    public class SPScreenXAxis : FrameworkElement
    {
        private const double HEIGHT = 22;

        const double FONT = 12;
        const double TEXT_MARGIN = 5;

        private SPChartScreen _screen;

        public SPChartScreen Screen
        {
            get => _screen;
            set
            {
                _screen = value;
                InvalidateVisual();
            }
        }

        public SPScreenXAxis()
        {
            Height = HEIGHT;
            ClipToBounds = true;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            if (_screen == null)
            {
                return;
            }

            // The strip height is fixed by the constructor, so ActualHeight is the tick length.
            for (var x = 0.5; x < ActualWidth; x += _screen.AxisStep)
            {
                dc.DrawLine(_screen.AxisColor.Pen, new Point(x, 0), new Point(x, ActualHeight));

                // The half-pixel offset is removed so the label converts the whole pixel position
                // of the tick.
                var txt = new FormattedText(_screen.GetXFormated(x - 0.5), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface("Arial"), FONT, _screen.AxisColor.Brush);

                dc.DrawText(txt, new Point(x + TEXT_MARGIN, TEXT_MARGIN));
            }
        }
    }
}
