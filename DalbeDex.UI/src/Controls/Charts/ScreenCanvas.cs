/*
 * Chart layer that draws the chart by delegating to ChartScreen.Draw and can overlay the returned
 * statistics and the elapsed milliseconds in the top-left corner.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.UI.Controls.Charts
{
    public class ScreenCanvas : ScreenBase
    {
        protected override void Render(DrawingContext dc, ChartScreen screen)
        {
            // TickCount has coarse millisecond resolution, so short draws may report 0.
            int t = Environment.TickCount;
            var stat = screen.Draw(dc);

            if (screen.ShowRenderStat)
            {
                string stringVals = string.Join("\n", new string[]{
                    stat.ToString(),
                    "ms = " + (Environment.TickCount - t)
                });

                FormattedText ft = new FormattedText(stringVals, CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"), 16, Brushes.White);
                dc.DrawText(ft, new Point(10, 10));
            }
        }
    }
}
