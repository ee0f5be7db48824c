/*
 * Draws a horizontal bar with pointed ends and rebuilds its outline to fit the control each time
 * its size changes. Root_SizeChanged computes six corner points from ActualWidth and ActualHeight,
 * and ToPoint writes each point as path text. The parsed Geometry is then published through Path
 * with a PropertyChanged notification.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalbeDex.UI.Controls.Digits
{
    /// <summary>
    /// Interaction logic for HorizontalSegment.xaml
    /// </summary>
    public partial class HorizontalSegment : UserControl, INotifyPropertyChanged
    {
        #region Constants
        #endregion

        #region Variables
        private Geometry _path;
        #endregion

        #region Methods specific
        public HorizontalSegment()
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

            // Builds a hexagon whose tips sit at mid-height, with slanted edges spanning h/2 at
            // each end. Example: w 40 and h 10 give M0,5 L5,0 L35,0 L40,5 L35,10 L5,10 z.
            Path = Geometry.Parse("M" + ToPoint(0, h / 2) + " L" + ToPoint(h / 2, 0) + " L" + ToPoint(w - h / 2, 0) + " L" + ToPoint(w, h / 2) + " L" + ToPoint(w - h / 2, h) + " L" + ToPoint(h / 2, h) + " z");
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
