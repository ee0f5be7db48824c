/*
 * Draws a vertical bar with pointed ends and rebuilds its outline to fit the control each time its
 * size changes. Root_SizeChanged computes six corner points from ActualWidth and ActualHeight, and
 * ToPoint writes each point as path text. The parsed Geometry is then published through Path with
 * a PropertyChanged notification.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalbeDex.UI.Controls.Digits
{
    /// <summary>
    /// Interaction logic for VerticalSegment.xaml
    /// </summary>
    public partial class VerticalSegment : UserControl, INotifyPropertyChanged
    {
        #region Constants
        #endregion

        #region Variables
        private Geometry _path;
        #endregion

        #region Methods specific
        public VerticalSegment()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        public Geometry Path
        {
            get { return _path; }
            set
            {
                if (_path != value)
                {
                    _path = value;
                    OnPropertyChanged("Path");
                }
            }
        }
        #endregion

        private void Root_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double w = ActualWidth;
            double h = ActualHeight;

            // Builds the same hexagon turned upright: the tips sit at mid-width and each pointed
            // end is w/2 tall. Example: w 10 and h 40 give M0,5 L5,0 L10,5 L10,35 L5,40 L0,35 z.
            Path = Geometry.Parse("M" + ToPoint(0, w / 2) + " L" + ToPoint(w / 2, 0) + " L" + ToPoint(w, w / 2) + " L" + ToPoint(w, h - w / 2) + " L" + ToPoint(w / 2, h) + " L" + ToPoint(0, h - w / 2) + " z");
        }

        private string ToPoint(double x, double y)
        {
            // ToString uses the current culture, so a decimal comma is turned back into '.'. This
            // leaves ',' free to separate x from y in the path text.
            string xx = x.ToString().Replace(",", ".");
            string yy = y.ToString().Replace(",", ".");
            return xx + "," + yy;
        }

        #region INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
