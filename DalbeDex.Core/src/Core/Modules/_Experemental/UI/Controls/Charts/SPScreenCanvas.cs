/*
 * Paints the chart through SPChartScreen.Draw and, when ShowRenderStat is set, overlays the draw
 * counters and elapsed milliseconds measured with Environment.TickCount.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Charts
{
    public class SPScreenCanvas : SPScreenBase
    {
        protected override void Render(DrawingContext dc, SPChartScreen screen)
        {
            // Environment.TickCount counts milliseconds, so fast frames may show 0 ms.
            var ms = Environment.TickCount;

            var stat = screen.Draw(dc);

            if (screen.ShowRenderStat)
            {
                var txt = new FormattedText(string.Join("\n", new string[] { stat.ToString(), $"ms = {Environment.TickCount - ms}" }), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 16, Brushes.White);
                dc.DrawText(txt, new Point(10, 10));
            }
        }
    }
}
