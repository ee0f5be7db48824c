/*
 * Backs a gauge control whose XAML supplies an element named arcFull: it keeps a value inside a
 * minimum and maximum and turns it into an angle, a formatted label and a path string of recent
 * values, which it reports through PropertyChanged. Setting Value, MinValue, MaxValue or
 * ValueFormat runs UpdateValues, which clamps or widens the range, recomputes the three outputs
 * and pushes the value into a fixed-length history. The remaining members map ISPUIControl onto
 * the control's own layout properties and Grid attached properties.
 */
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Counters
{
    /// <summary>
    /// Логика взаимодействия для SPSpeedoControl.xaml
    /// </summary>
    public partial class SPSpeedoControl : SPSpeedoControlBase, System.ComponentModel.INotifyPropertyChanged, ISPUIControl
    {
        private const double DEFAULT_MIN_VALUE = 0.0;
        private const double DEFAULT_MAX_VALUE = 100.0;
        private const double DEFAULT_VALUE = 0.0;
        private const bool DEFAULT_GROW_MIN_VALUE = false;
        private const bool DEFAULT_GROW_MAX_VALUE = false;
        /// <summary>
        /// Default label shows the value rounded to a whole number followed by a percent sign, e.g.
        /// 42.6 becomes "43 %".
        /// </summary>
        private const string DEFAULT_VALUE_FORMAT = "{0:F0} %";
        /// <summary>
        /// History length used when LastValuesCount is zero or negative; it is also the x step
        /// between chart points.
        /// </summary>
        private const int DEFAULT_LAST_VALUES_COUNT = 10;

        private double _minValue;
        private double _maxValue;
        private double _value;
        private bool _growMinValue;
        private bool _growMaxValue;
        private string _valueFormat;
        /// <summary>
        /// Derived outputs written by UpdateValues and exposed read-only.
        /// </summary>
        private string _labelValue;
        private double _arcValue;
        private string _chartData;

        private int _lastValuesCount;
        /// <summary>
        /// Oldest value first; UpdateValues keeps it at exactly the history length.
        /// </summary>
        private readonly List<double> _lastValues;


        /// <summary>
        /// Fields are set before InitializeComponent, and UpdateValues must run after it because it
        /// reads arcFull's angles from the XAML; this first run also fills the history with the
        /// minimum.
        /// </summary>
        public SPSpeedoControl()
        {
            _minValue = DEFAULT_MIN_VALUE;
            _maxValue = DEFAULT_MAX_VALUE;
            _value = DEFAULT_VALUE;
            _growMinValue = DEFAULT_GROW_MIN_VALUE;
            _growMaxValue = DEFAULT_GROW_MAX_VALUE;
            _valueFormat = DEFAULT_VALUE_FORMAT;
            _lastValues = new List<double>();
            _lastValuesCount = DEFAULT_LAST_VALUES_COUNT;
            //
            InitializeComponent();
            //
            UpdateValues();
        }

        /// <summary>
        /// UpdateValues raises it for the three derived outputs; the range and format setters do
        /// not raise their own names.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        private void UpdateValues()
        {
            // A maximum below the minimum is raised to it, so the range is never inverted; 50..10
            // becomes 50..50.
            if (_maxValue < _minValue)
            {
                _maxValue = _minValue;
            }
            // Out-of-range values either widen the range when the matching Grow flag is set or are
            // clamped: with 0..100 and GrowMaxValue false, 150 becomes 100; with it true the
            // maximum becomes 150.
            if (_value < _minValue)
            {
                if (_growMinValue)
                {
                    _minValue = _value;
                }
                else
                {
                    _value = _minValue;
                }
            }
            if (_value > _maxValue)
            {
                if (_growMaxValue)
                {
                    _maxValue = _value;
                }
                else
                {
                    _value = _maxValue;
                }
            }
            // Formatted with the current culture.
            _labelValue = string.Format(_valueFormat, _value);
            double full_range = arcFull.EndAngle - arcFull.StartAngle;
            double orig_range = _maxValue - _minValue;
            // Maps the value linearly onto the arc's angle span: with StartAngle -150 and EndAngle
            // 150, value 25 in 0..100 gives -150 + 25*300/100 = -75. When minimum equals maximum
            // the quotient is 0/0 and the result is NaN.
            _arcValue = arcFull.StartAngle + (((_value - _minValue) * full_range) / orig_range);
            // Only an exact -150.0 is shifted; other start angles pass through unchanged.
            if (_arcValue == -150.0)
            {
                _arcValue = -149.99;
            }
            // Every run appends the current value, including runs started by MinValue, MaxValue or
            // ValueFormat changes, so one value can appear several times.
            _lastValues.Add(_value);
            // LastValuesCount is read here, so a new count takes effect on the next update.
            int values_count = _lastValuesCount > 0 ? _lastValuesCount : DEFAULT_LAST_VALUES_COUNT;
            while (_lastValues.Count > values_count)
            {
                // Drops the oldest entries first.
                _lastValues.RemoveAt(0);
            }
            while (_lastValues.Count < values_count)
            {
                // Pads at the front with the current minimum so the history always holds
                // values_count entries.
                _lastValues.Insert(0, _minValue);
            }
            // Fixed horizontal step of ten units per point, independent of LastValuesCount.
            int width = DEFAULT_LAST_VALUES_COUNT;
            _chartData = null;
            for (int i = 0; i < _lastValues.Count; i++)
            {
                // Walks from newest to oldest, so the newest value sits at x 0; values go in
                // unscaled as y, and ',' becomes '.' so the path text keeps a dot decimal in comma
                // cultures. History 0, 5, 7 gives "M 0,7 L 10,5 L 20,0".
                string data = _lastValues[_lastValues.Count - i - 1].ToString().Replace(',', '.');
                if (_chartData == null)
                {
                    _chartData = string.Format("M {0},{1}", i * width, data);
                }
                else
                {
                    _chartData += string.Format(" L {0},{1}", i * width, data);
                }
            }
            // MinValue and MaxValue may also have changed above, but only these three names are
            // announced.
            OnPropertyChanged("ArcValue");
            OnPropertyChanged("LabelValue");
            OnPropertyChanged("ChartData");
        }

        #region [Public memebers]

        /// <summary>
        /// Setting runs the full update, which may move the maximum or the current value to keep
        /// the range valid.
        /// </summary>
        public double MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                if (_minValue == value)
                {
                    return;
                }
                _minValue = value;
                UpdateValues();
            }
        }

        public double MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                if (_maxValue == value)
                {
                    return;
                }
                _maxValue = value;
                UpdateValues();
            }
        }

        /// <summary>
        /// No equality check: setting the same value again still adds a history entry and raises
        /// the notifications.
        /// </summary>
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                UpdateValues();
            }
        }

        /// <summary>
        /// Read only on the next update; setting the flag does not recheck the current value.
        /// </summary>
        public bool GrowMinValue
        {
            get
            {
                return _growMinValue;
            }
            set
            {
                _growMinValue = value;
            }
        }

        public bool GrowMaxValue
        {
            get
            {
                return _growMaxValue;
            }
            set
            {
                _growMaxValue = value;
            }
        }

        public string LabelValue
        {
            get
            {
                return _labelValue;
            }
        }

        public double ArcValue
        {
            get
            {
                return _arcValue;
            }
        }

        /// <summary>
        /// Empty until the first update builds a path.
        /// </summary>
        public string ChartData
        {
            get
            {
                return _chartData != null ? _chartData : string.Empty;
            }
        }

        /// <summary>
        /// Used as a string.Format pattern with the value as argument 0; a null or malformed
        /// pattern makes the update throw.
        /// </summary>
        public string ValueFormat
        {
            get
            {
                return _valueFormat;
            }
            set
            {
                if (_valueFormat == value)
                {
                    return;
                }
                _valueFormat = value;
                UpdateValues();
            }
        }

        /// <summary>
        /// Stored only; the history is trimmed or padded to it on the next UpdateValues.
        /// </summary>
        public int LastValuesCount
        {
            get
            {
                return _lastValuesCount;
            }
            set
            {
                _lastValuesCount = value;
            }
        }

        #endregion
        //----------------------------------------------------------------
        #region [INotifyPropertyChanged interface]

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
        //----------------------------------------------------------------
        #region [SPUIControl interface]

        public ISPUIControlContainer Parent { get; set; }

        /// <summary>
        /// Shares storage with BackgroundColor, so setting either changes both.
        /// </summary>
        public System.Windows.Media.Brush BackgroundColorHover
        {
            get
            {
                return BackgroundColor;
            }
            set
            {
                BackgroundColor = value;
            }
        }

        /// <summary>
        /// Grid attached properties on this control; they take effect when a Grid lays it out.
        /// </summary>
        public int Row
        {
            get { return Grid.GetRow(this); }
            set { Grid.SetRow(this, value); }
        }

        public int RowSpan
        {
            get { return Grid.GetRowSpan(this); }
            set { Grid.SetRowSpan(this, value); }
        }

        public int Column
        {
            get { return Grid.GetColumn(this); }
            set { Grid.SetColumn(this, value); }
        }

        public int ColumnSpan
        {
            get { return Grid.GetColumnSpan(this); }
            set { Grid.SetColumnSpan(this, value); }
        }

        /// <summary>
        /// Inverse of IsEnabled.
        /// </summary>
        public bool Disabled
        {
            get
            {
                return !IsEnabled;
            }
            set
            {
                IsEnabled = !value;
            }
        }

        /// <summary>
        /// Each explicit interface member forwards to the inherited property of the same name, so
        /// the interface and the control always report the same value.
        /// </summary>
        VerticalAlignment ISPUIControl.VerticalAlignment
        {
            get
            {
                return VerticalAlignment;
            }
            set
            {
                VerticalAlignment = value;
            }
        }

        HorizontalAlignment ISPUIControl.HorizontalAlignment
        {
            get
            {
                return HorizontalAlignment;
            }
            set
            {
                HorizontalAlignment = value;
            }
        }

        VerticalAlignment ISPUIControl.VerticalContentAlignment
        {
            get
            {
                return VerticalContentAlignment;
            }
            set
            {
                VerticalContentAlignment = value;
            }
        }

        HorizontalAlignment ISPUIControl.HorizontalContentAlignment
        {
            get
            {
                return HorizontalContentAlignment;
            }
            set
            {
                HorizontalContentAlignment = value;
            }
        }

        double ISPUIControl.MaxWidth
        {
            get
            {
                return MaxWidth;
            }
            set
            {
                MaxWidth = value;
            }
        }

        double ISPUIControl.MinWidth
        {
            get
            {
                return MinWidth;
            }
            set
            {
                MinWidth = value;
            }
        }

        double ISPUIControl.MaxHeight
        {
            get
            {
                return MaxHeight;
            }
            set
            {
                MaxHeight = value;
            }
        }

        double ISPUIControl.MinHeight
        {
            get
            {
                return MinHeight;
            }
            set
            {
                MinHeight = value;
            }
        }

        Thickness ISPUIControl.Margin
        {
            get
            {
                return Margin;
            }
            set
            {
                Margin = value;
            }
        }

        Thickness ISPUIControl.Padding
        {
            get
            {
                return Padding;
            }
            set
            {
                Padding = value;
            }
        }

        Visibility ISPUIControl.Visibility
        {
            get
            {
                return Visibility;
            }
            set
            {
                Visibility = value;

            }
        }

        double ISPUIControl.Opacity
        {
            get
            {
                return Opacity;
            }
            set
            {
                Opacity = value;
            }
        }

        /// <summary>
        /// Handlers go straight onto the control's own SizeChanged event.
        /// </summary>
        event SizeChangedEventHandler ISPUIControl.SizeChanged
        {
            add
            {
                SizeChanged += value;
            }
            remove
            {
                SizeChanged -= value;
            }
        }

        #endregion
        //----------------------------------------------------------------
    }
}
