/*
 * Counts from one WPF chart draw: stored points, points after transform and compression, and
 * segments stroked.
 */
namespace DalbeDex.UI.Controls.Charts {
    public class DrawingStat {
        public int Total { get; set; }
        public int Zoommed { get; set; }
        public int Screen { get; set; }

        public override string ToString() {
            return string.Format("draw={0}; zoom={1}; total={2};", Screen, Zoommed, Total);
        }
    }
}
