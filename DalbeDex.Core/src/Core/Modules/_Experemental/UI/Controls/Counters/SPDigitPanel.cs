/*
 * Lays out a number as a row of SPDigit children, an optional SPDot, then fractional SPDigit
 * children, each in its own auto-width grid column. UpdateDigits rebuilds the whole row whenever
 * IntegerCount or FractionalCount changes, then calls UpdateValue, which turns Value into text and
 * hands one character to each digit. The two digit lists and _dot refer to the same children held
 * in Children, so OnChanged, UpdateDigitMargin and UpdateValue can reach them without walking the
 * visual tree. A null, NaN or infinite value blanks every digit and turns the dot off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Counters
{
    //============================================================================

    public class SPDigitPanel : SPDigitBase, INotifyPropertyChanged
    {
        //------------------------------------------------------------
        #region [Private members]

        private Thickness _digitMargin = new Thickness(2.0);
        /// <summary>
        /// Number of digit cells left of the separator; a zero or negative count creates no integer
        /// cells.
        /// </summary>
        private int _integerCount = 2;
        /// <summary>
        /// Number of cells right of the separator; when it is not positive no dot is created and
        /// the fractional part of the value is ignored.
        /// </summary>
        private int _fractionalCount = 2;
        /// <summary>
        /// Kept in left-to-right display order, which UpdateValue relies on when it maps character
        /// i of the text to cell i.
        /// </summary>
        private List<SPDigit> _integerDigits = new List<SPDigit>();
        private List<SPDigit> _fractionalDigits = new List<SPDigit>();
        /// <summary>
        /// Null when FractionalCount is not positive, so every use checks it first.
        /// </summary>
        private SPDot _dot = null;
        /// <summary>
        /// Null means there is nothing to show; the constructor leaves it null, so the first build
        /// shows blank cells.
        /// </summary>
        private double? _value = null;

        #endregion
        //------------------------------------------------------------
        #region [Ctor's]

        public SPDigitPanel() : base()
        {
            // Builds the default layout of two cells, dot and two cells at once, so the panel has
            // children before any count is set.
            UpdateDigits();
        }

        #endregion
        //------------------------------------------------------------
        #region [SPDigitBase members]

        protected override void OnChanged()
        {
            // The dot check is needed because a panel without fractional cells has no dot.
            if (_dot != null)
            {
                _dot.BackgroundColor = BackgroundColor;
                _dot.ForegroundColor = ForegroundColor;
            }
            _integerDigits.ForEach(d =>
            {
                d.BackgroundColor = BackgroundColor;
                d.ForegroundColor = ForegroundColor;
            });
            _fractionalDigits.ForEach(d =>
            {
                d.BackgroundColor = BackgroundColor;
                d.ForegroundColor = ForegroundColor;
            });
        }

        #endregion
        //------------------------------------------------------------
        #region [Other members]

        private void UpdateDigits()
        {
            // Every child and column is removed and recreated, so a margin or colour set directly
            // on an old child is lost; the new children take the panel's current values below.
            Children.Clear();
            ColumnDefinitions.Clear();
            _integerDigits.Clear();
            _fractionalDigits.Clear();
            _dot = null;
            for (int i = 0; i < _integerCount; i++)
            {
                SPDigit d = new SPDigit();
                d.BackgroundColor = BackgroundColor;
                d.ForegroundColor = ForegroundColor;
                d.Margin = _digitMargin;
                BindToSize(d, SizeProperty);
                //
                ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Auto) });
                // Each column is appended and the child placed in the last index, so columns
                // follow creation order; with counts 2 and 2, columns 0-1 hold digits, 2 the dot
                // and 3-4 digits.
                Grid.SetColumn(d, ColumnDefinitions.Count - 1);
                //
                Children.Add(d);
                _integerDigits.Add(d);
            }
            if (_fractionalCount > 0)
            {
                _dot = new SPDot();
                _dot.ForegroundColor = ForegroundColor;
                _dot.BackgroundColor = BackgroundColor;
                _dot.Margin = _digitMargin;
                BindToSize(_dot, SizeProperty);
                //
                ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Auto) });
                Grid.SetColumn(_dot, ColumnDefinitions.Count - 1);
                //
                Children.Add(_dot);
                //
                //
                for (int i = 0; i < _fractionalCount; i++)
                {
                    SPDigit d = new SPDigit();
                    d.BackgroundColor = BackgroundColor;
                    d.ForegroundColor = ForegroundColor;
                    d.Margin = _digitMargin;
                    BindToSize(d, SizeProperty);
                    //
                    ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Auto) });
                    Grid.SetColumn(d, ColumnDefinitions.Count - 1);
                    //
                    Children.Add(d);
                    _fractionalDigits.Add(d);
                }
            }
            // Gives the rebuilt cells the stored Value, since the new children know nothing of it.
            UpdateValue();
        }

        private void UpdateValue()
        {
            // NaN and infinity have no digits to show, so they are treated like null.
            if (_value == null || double.IsNaN(_value.Value) || double.IsInfinity(_value.Value))
            {
                if (_dot != null)
                {
                    _dot.Value = false;
                }
                _integerDigits.ForEach(d => d.Value = null);
                _fractionalDigits.ForEach(d => d.Value = null);
            }
            else
            {
                if (_dot != null)
                {
                    _dot.Value = true;
                }
                // Only the first character of the culture's separator is used for the split.
                char decSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
                // Default ToString follows the current culture, e.g. 3.14159 gives "3.14159" where
                // the separator is '.'; very large or small values come out in exponent form.
                string text = _value.Value.ToString();
                if (text.IndexOfAny(new[] { 'E', 'e' }) >= 0)
                {
                    // Rewrites exponent text as plain digits with at most FractionalCount+1
                    // decimals; 1E-05 with two fractional cells uses "0.###" and gives "0".
                    text = _value.Value.ToString("0.#" + new string('#', _fractionalDigits.Count));
                }
                // Both '.' and ',' become the culture separator before splitting, so the split
                // works whichever one the text holds; "3.14159" splits into "3" and "14159".
                string[] parts = text.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Replace(",", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator).Split(decSeparator);
                string intValue = parts[0];
                // Short integer text is padded on the left with '-', which later shows as a blank
                // cell: "3" in two cells becomes "-3".
                if (intValue.Length < _integerDigits.Count)
                {
                    while (intValue.Length != _integerDigits.Count)
                    {
                        intValue = "-" + intValue;
                    }
                }
                else if (intValue.Length > _integerDigits.Count)
                {
                    // Long integer text keeps only its rightmost characters, so 123 in two cells
                    // shows 23.
                    intValue = intValue.Substring(intValue.Length - _integerDigits.Count);
                }
                // A whole number has no fractional part and is treated as empty.
                string fracValue = parts.Length < 2 ? string.Empty : parts[1];
                // Short fractions are padded with zeros on the right; long ones are left whole and
                // only their first cells' worth is read below, so 14159 in two cells shows 14 with
                // no rounding.
                if (fracValue.Length < _fractionalDigits.Count)
                {
                    while (fracValue.Length != _fractionalDigits.Count)
                    {
                        fracValue += "0";
                    }
                }
                for (int i = 0; i < _integerDigits.Count; i++)
                {
                    // Any '-' character, whether padding or a minus sign from the text, becomes a
                    // null digit value.
                    _integerDigits[i].Value = intValue[i] == '-' ? (byte?)null : byte.Parse(intValue[i].ToString());
                }
                for (int i = 0; i < _fractionalDigits.Count; i++)
                {
                    _fractionalDigits[i].Value = byte.Parse(fracValue[i].ToString());
                }
            }
        }

        /// <summary>
        /// Changes margins of the existing children only; the row is not rebuilt.
        /// </summary>
        private void UpdateDigitMargin()
        {
            for (int i = 0; i < _integerDigits.Count; i++)
            {
                _integerDigits[i].Margin = _digitMargin;
            }
            for (int i = 0; i < _fractionalDigits.Count; i++)
            {
                _fractionalDigits[i].Margin = _digitMargin;
            }
            if (_dot != null)
            {
                _dot.Margin = _digitMargin;
            }
        }

        /// <summary>
        /// Changing the count rebuilds all children before PropertyChanged is raised; setting the
        /// same value does nothing.
        /// </summary>
        public int IntegerCount
        {
            get
            {
                return _integerCount;
            }
            set
            {
                if (_integerCount != value)
                {
                    _integerCount = value;
                    UpdateDigits();
                    OnPropertyChanged("IntegerCount");
                }
            }
        }

        /// <summary>
        /// Same rebuild-then-notify order as IntegerCount; a zero count also removes the dot.
        /// </summary>
        public int FractionalCount
        {
            get
            {
                return _fractionalCount;
            }
            set
            {
                if (_fractionalCount != value)
                {
                    _fractionalCount = value;
                    UpdateDigits();
                    OnPropertyChanged("FractionalCount");
                }
            }
        }

        /// <summary>
        /// Applies to existing children at once and to children made by later rebuilds; no
        /// PropertyChanged is raised.
        /// </summary>
        public Thickness DigitMargin
        {
            get
            {
                return _digitMargin;
            }
            set
            {
                if (_digitMargin != value)
                {
                    _digitMargin = value;
                    UpdateDigitMargin();
                }
            }
        }

        /// <summary>
        /// Setting a value equal to the current one skips the refresh.
        /// </summary>
        public double? Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    UpdateValue();
                }
            }
        }

        #endregion
        //------------------------------------------------------------
        #region [INotifyPropertyChanged interface]

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        //------------------------------------------------------------
    }

    //============================================================================

}
