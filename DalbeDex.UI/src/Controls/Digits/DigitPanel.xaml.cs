/*
 * Lays out a fixed-width decimal number as a row of Digit controls. When any fractional digits are
 * wanted, a Dot sits between the integer and fractional digits. UpdateDigits rebuilds the grid
 * whenever a digit count changes. UpdateValue then splits the number into characters and hands one
 * to each Digit, blanking positions that have no digit. Size and the two brushes are kept in
 * fields and pushed down to every child, including children built by a later rebuild. Init changes
 * the counts and the value together without raising PropertyChanged, rebuilding and refilling only
 * as needed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;

namespace DalbeDex.UI.Controls.Digits
{
    /// <summary>
    /// Interaction logic for DigitPanel.xaml
    /// </summary>
    public partial class DigitPanel : UserControl, INotifyPropertyChanged
    {
        #region Constants
        private const double DEFAULT_SIZE = 10;
        #endregion

        #region Variables
        private double _size;

        /// <summary>
        /// Number of digits left of the dot. A number with more integer digits keeps only its
        /// rightmost ones.
        /// </summary>
        private int _integerCount;
        /// <summary>
        /// Number of digits right of the dot. A value of 0 means no Dot is created.
        /// </summary>
        private int _fractionalCount;
        private List<Digit> _integerDigits;
        private List<Digit> _fractionalDigits;
        /// <summary>
        /// Null whenever FractionalCount is 0, hence the null checks before each use.
        /// </summary>
        private Dot _dot;

        private Brush _digitBackground;
        private Brush _digitForeground;
        /// <summary>
        /// Null, NaN or infinity shows every digit blank and the dot in the background brush.
        /// </summary>
        private double? _value;
        #endregion

        #region Methods specific
        /// <summary>
        /// Reverses the characters of s, so "123" becomes "321".
        /// </summary>
        public static string Reverse(string s)
        {
            char[] charArray = s.ToCharArray();
            System.Array.Reverse(charArray);
            return new string(charArray);
        }

        public DigitPanel()
        {
            _integerCount = 0;
            _fractionalCount = 0;
            _size = DEFAULT_SIZE;
            _integerDigits = new List<Digit>();
            _fractionalDigits = new List<Digit>();

            InitializeComponent();
        }

        /// <summary>
        /// A null argument leaves that setting as it is, so a null value cannot blank the panel
        /// through Init. The grid is rebuilt only if a count changed. Values are refilled if either
        /// a count or the value changed, because a rebuild alone leaves the new Digits blank.
        /// Example: Init(3, 2, null) on a panel already at 3 and 2 does nothing.
        /// </summary>
        public void Init(int? integerCount, int? fractionalCount, double? value)
        {
            bool needUpdateValue = false;

            if (integerCount != null && integerCount != _integerCount)
            {
                _integerCount = (int)integerCount;
                needUpdateValue = true;
            }

            if (fractionalCount != null && fractionalCount != _fractionalCount)
            {
                _fractionalCount = (int)fractionalCount;
                needUpdateValue = true;
            }

            // Rebuild first, so that UpdateValue writes into the new Digits rather than the
            // discarded ones.
            if (needUpdateValue) UpdateDigits();

            if (value != null && value != _value)
            {
                _value = value;
                needUpdateValue = true;
            }

            if (needUpdateValue) UpdateValue();
        }

        private void UpdateValue()
        {
            if (_value == null || double.IsNaN(_value.Value) || double.IsInfinity(_value.Value))
            {
                if (_dot != null) _dot.Foreground = _digitBackground;
                _integerDigits.ForEach(d => d.Value = null);
                _fractionalDigits.ForEach(d => d.Value = null);
            }
            else
            {
                if (_dot != null) _dot.Foreground = _digitForeground;
                // The custom format never uses exponent notation and allows up to 324 fractional
                // places, so every digit comes out as a plain character. Both '.' and ',' are then
                // mapped to the current culture's decimal separator, and the string is split on
                // that separator's first character. Example: 12.5 under a culture using ','
                // becomes "12,5" and splits into "12" and "5".
                string[] parts = _value.Value.ToString("0." + new string('#', 324)).Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Split(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]);
                string integerPart = parts[0];
                // Left-pad with '-' up to the digit count; each '-' shows as a blank digit.
                // Example: 3 integer digits and 7.25 give "--7". The leading minus sign of a
                // negative number is likewise shown as a blank.
                if (integerPart.Length < _integerDigits.Count)
                {
                    while (integerPart.Length != _integerDigits.Count) integerPart = integerPart.Insert(0, "-");
                }
                else
                {
                    // With too many integer digits only the rightmost ones are kept, so 1234 in 3
                    // digits shows 234.
                    if (integerPart.Length > _integerDigits.Count) integerPart = integerPart.Substring(integerPart.Length - _integerDigits.Count);
                }
                // A whole number has no separator in its text, so there is no second part and the
                // fraction is treated as empty.
                string fractionalPart = parts.Length < 2 ? string.Empty : parts[1];
                // Right-pad with zeros. Fractional digits beyond the count are never read, so the
                // value is cut off rather than rounded. Example: with 2 fractional digits, 7.5
                // shows 50 and 7.256 shows 25.
                if (fractionalPart.Length < _fractionalDigits.Count)
                {
                    while (fractionalPart.Length != _fractionalDigits.Count) fractionalPart += "0";
                }

                // Fills left to right, turning '-' into null so that Digit is blanked.
                for (int i = 0; i < _integerDigits.Count; ++i) _integerDigits[i].Value = integerPart[i] == '-' ? null : (int?)int.Parse(integerPart[i].ToString());
                for (int i = 0; i < _fractionalDigits.Count; ++i) _fractionalDigits[i].Value = int.Parse(fractionalPart[i].ToString());
            }
        }

        private void UpdateDigits()
        {
            // Removes every child, including the old Dot, and all columns before rebuilding from
            // the current counts. The new Digits start with no value.
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            _integerDigits.Clear();
            _fractionalDigits.Clear();
            _dot = null;

            for (int i = 0; i < _integerCount; ++i)
            {
                Digit d = new Digit() { DigitBackground = DigitBackground, DigitForeground = DigitForeground, Size = Size };
                // One Auto-width column per child, so each child takes its own width. Example: 3
                // integer and 2 fractional digits use columns 0 to 2 for the integer digits,
                // column 3 for the Dot and columns 4 and 5 for the fractional digits.
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
                Grid.SetColumn(d, grid.ColumnDefinitions.Count - 1);
                grid.Children.Add(d);
                _integerDigits.Add(d);
            }

            if (_fractionalCount > 0)
            {
                _dot = new Dot();
                // Uses the same colour that UpdateValue gives the dot for a null value. When a
                // count setter or Init rebuilds, UpdateValue runs afterwards and settles the dot's
                // colour.
                _dot.Foreground = _value == null ? _digitBackground : _digitForeground;
                _dot.Size = Size;
                grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
                Grid.SetColumn(_dot, grid.ColumnDefinitions.Count - 1);
                grid.Children.Add(_dot);

                for (int i = 0; i < _fractionalCount; ++i)
                {
                    Digit d = new Digit();
                    d.DigitBackground = DigitBackground;
                    d.DigitForeground = DigitForeground;
                    d.Size = Size;
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
                    Grid.SetColumn(d, grid.ColumnDefinitions.Count - 1);
                    grid.Children.Add(d);
                    _fractionalDigits.Add(d);
                }
            }
        }
        #endregion

        #region Properties
        public int IntegerCount
        {
            get { return _integerCount; }
            set
            {
                if (_integerCount != value)
                {
                    _integerCount = value;
                    // Rebuild, then refill, since the rebuilt Digits start blank.
                    UpdateDigits();
                    UpdateValue();
                    OnPropertyChanged("IntegerCount");
                }
            }
        }

        public int FractionalCount
        {
            get { return _fractionalCount; }
            set
            {
                if (_fractionalCount != value)
                {
                    _fractionalCount = value;
                    UpdateDigits();
                    UpdateValue();
                    OnPropertyChanged("FractionalCount");
                }
            }
        }
        
        public double Size
        {
            get { return _size; }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    // Each Digit turns this into its own margin of half of Size.
                    _integerDigits.ForEach(d => d.Size = _size);
                    _fractionalDigits.ForEach(d => d.Size = _size);
                    if (_dot != null) _dot.Size = _size;
                    OnPropertyChanged("Size");
                }
            }
        }

        public Brush DigitBackground
        {
            get { return _digitBackground; }
            set
            {
                if (_digitBackground != value)
                {
                    _digitBackground = value;
                    _integerDigits.ForEach(d => d.DigitBackground = _digitBackground);
                    _fractionalDigits.ForEach(d => d.DigitBackground = _digitBackground);
                    // The dot follows whether a value is present: background brush while Value is
                    // null, foreground brush otherwise.
                    if (_dot != null) _dot.Foreground = _value == null ? _digitBackground : _digitForeground;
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
                    _integerDigits.ForEach(d => d.DigitForeground = _digitForeground);
                    _fractionalDigits.ForEach(d => d.DigitForeground = _digitForeground);
                    if (_dot != null) _dot.Foreground = _value == null ? _digitBackground : _digitForeground;
                    OnPropertyChanged("DigitForeground");
                }
            }
        }

        public double? Value
        {
            get { return _value; }
            set
            {
                // Setting the same value again is ignored; the setter redraws and notifies only on
                // a change.
                if (_value != value)
                {
                    _value = value;
                    UpdateValue();
                    OnPropertyChanged("Value");
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
