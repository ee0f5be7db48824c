/*
 * Shows one decimal digit as a seven-segment figure. Value picks which of seg1 to seg7 are painted
 * with DigitForeground. Every other segment is painted with DigitBackground, so unlit bars stay
 * drawn in the background brush rather than disappearing. UpdateValue repaints all seven whenever
 * Value, DigitBackground or DigitForeground changes, and each setter raises PropertyChanged only
 * after that repaint. Size here only sets the control's outer margin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace DalbeDex.UI.Controls.Digits
{
    /// <summary>
    /// Interaction logic for Digit.xaml
    /// </summary>
    public partial class Digit : UserControl, INotifyPropertyChanged
    {
        #region Constants
        /// <summary>
        /// Starting Size, which gives a margin of 5 on every side.
        /// </summary>
        private const double DEFAULT_SIZE = 10;
        #endregion

        #region Variables
        /// <summary>
        /// Backing field for Size. It starts at 0, so the constructor's assignment of DEFAULT_SIZE
        /// always passes the change check and sets the margin.
        /// </summary>
        private double _size;

        /// <summary>
        /// Null, or any number outside 0 to 9, leaves all seven segments in the background brush.
        /// </summary>
        private int? _value;
        private Brush _digitBackground;
        private Brush _digitForeground;
        #endregion

        #region Methods specific
        public Digit()
        {
            Size = DEFAULT_SIZE;
            // InitializeComponent assigns seg1 to seg7, which UpdateValue writes to, so Value and
            // the brushes must not be set before this call. Size can be set first because it only
            // touches Margin.
            InitializeComponent();
        }

        /// <summary>
        /// Starts every segment at the background brush and lets the switch swap in the foreground
        /// brush for the bars of the chosen digit. It then writes all seven, so a bar lit for the
        /// previous digit is always cleared. Example: Value 7 lights s1, s2 and s4 and leaves s3,
        /// s5, s6 and s7 in the background.
        /// </summary>
        private void UpdateValue()
        {
            Brush s1 = _digitBackground;
            Brush s2 = _digitBackground;
            Brush s3 = _digitBackground;
            Brush s4 = _digitBackground;
            Brush s5 = _digitBackground;
            Brush s6 = _digitBackground;
            Brush s7 = _digitBackground;

            if (_value != null)
            {
                // There is no default branch, so a value such as 12 or -1 falls through with every
                // segment still unlit.
                switch ((int)_value)
                {
                    // s3 is lit for every digit except 0, 1 and 7, and 8 is the only case that
                    // lights all seven segments.
                    case 0:
                        s1 = _digitForeground;
                        s2 = _digitForeground;
                        s4 = _digitForeground;
                        s5 = _digitForeground;
                        s6 = _digitForeground;
                        s7 = _digitForeground;
                        break;

                    case 1:
                        s2 = _digitForeground;
                        s4 = _digitForeground;
                        break;

                    case 2:
                        s1 = _digitForeground;
                        s2 = _digitForeground;
                        s3 = _digitForeground;
                        s5 = _digitForeground;
                        s6 = _digitForeground;
                        break;

                    case 3:
                        s1 = _digitForeground;
                        s2 = _digitForeground;
                        s3 = _digitForeground;
                        s4 = _digitForeground;
                        s5 = _digitForeground;
                        break;

                    case 4:
                        s2 = _digitForeground;
                        s3 = _digitForeground;
                        s4 = _digitForeground;
                        s7 = _digitForeground;
                        break;

                    case 5:
                        s1 = _digitForeground;
                        s3 = _digitForeground;
                        s4 = _digitForeground;
                        s5 = _digitForeground;
                        s7 = _digitForeground;
                        break;

                    case 6:
                        s1 = _digitForeground;
                        s3 = _digitForeground;
                        s4 = _digitForeground;
                        s5 = _digitForeground;
                        s6 = _digitForeground;
                        s7 = _digitForeground;
                        break;

                    case 7:
                        s1 = _digitForeground;
                        s2 = _digitForeground;
                        s4 = _digitForeground;
                        break;

                    case 8:
                        s1 = _digitForeground;
                        s2 = _digitForeground;
                        s3 = _digitForeground;
                        s4 = _digitForeground;
                        s5 = _digitForeground;
                        s6 = _digitForeground;
                        s7 = _digitForeground;
                        break;

                    case 9:
                        s1 = _digitForeground;
                        s2 = _digitForeground;
                        s3 = _digitForeground;
                        s4 = _digitForeground;
                        s5 = _digitForeground;
                        s7 = _digitForeground;
                        break;
                }
            }

            // These assignments also run when Value is null, so clearing the value blanks the
            // whole digit.
            seg1.Foreground = s1;
            seg2.Foreground = s2;
            seg3.Foreground = s3;
            seg4.Foreground = s4;
            seg5.Foreground = s5;
            seg6.Foreground = s6;
            seg7.Foreground = s7;
        }
        #endregion

        #region Properties
        public double Size
        {
            get { return _size; }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    // Spacing grows with Size: a Size of 10 becomes a Thickness of 5 on all four
                    // sides.
                    Margin = new Thickness(_size / 2);
                    OnPropertyChanged("Size");
                }
            }
        }

        public int? Value
        {
            get { return _value; }
            set
            {
                // Nullable comparison, so switching between null and 0 counts as a change and
                // repaints.
                if (_value != value)
                {
                    _value = value;
                    UpdateValue();
                    OnPropertyChanged("Value");
                }
            }
        }

        public Brush DigitBackground
        {
            get { return _digitBackground; }
            set
            {
                // Brush is compared by reference, so assigning the same Brush object again skips
                // the repaint and the notification.
                if (_digitBackground != value)
                {
                    _digitBackground = value;
                    UpdateValue();
                    OnPropertyChanged("DigitBackground");
                }
            }
        }

        public Brush DigitForeground
        {
            get { return _digitForeground; }
            set
            {
                if (_digitForeground != value)
                {
                    _digitForeground = value;
                    UpdateValue();
                    OnPropertyChanged("DigitForeground");
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // Null-conditional call, so raising the event with no subscribers does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
