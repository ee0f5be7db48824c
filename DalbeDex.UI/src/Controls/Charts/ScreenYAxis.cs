/*
 * Draws one line's y-axis beside the chart in that line's colour: a spine 5 px from the right
 * edge, major ticks every AxisStep pixels from the bottom with four minor ticks between, a value
 * label left of each major tick from ChartLine.GetYFormated, and the line name rotated along the
 * left edge. Assigning Line takes its ChartScreen and subscribes to Redraw, so the axis repaints
 * with the chart.
 */
namespace DalbeDex.UI.Controls.Charts {
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;

    public class ScreenYAxis : FrameworkElement {
        const double DEFAULT_WIDTH = 70;
        const double FONT = 12;
        const double TEXT_MARGIN = 5;

        ChartScreen _screen;
        ChartLine _line;

        public ScreenYAxis() {
            this.Width = DEFAULT_WIDTH;
            this.ClipToBounds = true;
        }

        protected override void OnRender(DrawingContext dc) {
            base.OnRender(dc);
            if (_screen == null)
                return;

            dc.DrawLine(_line.Color.Pen, new Point(this.ActualWidth - 5, 0), new Point(this.ActualWidth - 5, this.ActualHeight));
            // Minor ticks are AxisStep / 5 apart above each major tick; major ticks are 10 px long
            // and minor ones 5 px.
            var step = _screen.AxisStep / 5;
            var x = 0.5;
            while (x < this.ActualHeight) {
                dc.DrawLine(_line.Color.Pen, new Point(this.ActualWidth - 5, this.ActualHeight - x), new Point(this.ActualWidth - 15, this.ActualHeight - x));
                for (var i = 1; i < 5; i++)
                    dc.DrawLine(_line.Color.Pen, new Point(this.ActualWidth - 5, this.ActualHeight - x - step * i), new Point(this.ActualWidth - 10, this.ActualHeight - x - step * i));

                // The label value is the tick's y coordinate minus 0.5, so the first tick, at x
                // 0.5, asks for ActualHeight - 1; the text is right-aligned 15 px from the edge
                // and sits above its tick.
                var text = new FormattedText(_line.GetYFormated(this.ActualHeight - x - 0.5), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), FONT, _line.Color.Brush);
                dc.DrawText(text, new Point(this.ActualWidth - text.Width - 15, this.ActualHeight - x - TEXT_MARGIN - FONT));
                x += _screen.AxisStep;
            }

            var lineText = new FormattedText(_line.Name, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), FONT, _line.Color.Brush);
            // Rotating -90 degrees about the text's start makes it read bottom to top, and
            // starting it half its width below the middle centres it vertically along the left
            // edge.
            var rt = new RotateTransform(-90) {
                CenterX = 0,
                CenterY = this.ActualHeight / 2 + lineText.Width / 2
            };
            dc.PushTransform(rt);
            dc.DrawText(lineText, new Point(0, this.ActualHeight / 2 + lineText.Width / 2));
            dc.Pop();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the invalidation on this element's thread, so Redraw may be
        /// raised from another thread.
        /// </summary>
        private void Screen_Redraw(object sender, EventArgs e) {
            this.Dispatcher.Invoke(this.InvalidateVisual);
        }

        /// <summary>
        /// The width follows the line's Width when it has one; otherwise DEFAULT_WIDTH stays.
        /// </summary>
        public ChartLine Line {
            get => _line;
            set {
                this._line = value;
                _screen = _line.Screen;
                _screen.Redraw += Screen_Redraw;

                if (_line.Width.HasValue)
                    this.Width = _line.Width.Value;

                this.InvalidateVisual();
            }
        }
    }
}
