/*
 * Draws a decimal point as an ellipse in the lower of two rows of a one-column grid. The Value
 * setter repaints only when the value changes, by calling OnChanged, which takes the fill from the
 * base's ForegroundColor or BackgroundColor.
 */
using System.Windows.Controls;
using System.Windows.Shapes;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Counters
{
    /// <summary>
    /// Decimal point: a Size-wide round dot on the bottom row, lit (ForegroundColor) while Value
    /// is true, else BackgroundColor.
    /// </summary>
    public class SPDot : SPDigitBase
    {
        private readonly Ellipse _dot;
        private bool _value;

        public SPDot()
        {
            // The first row is star-sized, so it takes the leftover height and pushes the dot down
            // to the bottom row.
            RowDefinitions.Add(this.CreateDefinition<RowDefinition>(RowDefinition.HeightProperty, System.Windows.GridUnitType.Star));
            RowDefinitions.Add(this.CreateDefinition<RowDefinition>(RowDefinition.HeightProperty));
            ColumnDefinitions.Add(this.CreateDefinition<ColumnDefinition>(ColumnDefinition.WidthProperty));
            _dot = new Ellipse();
            SetRow(_dot, 1);
            Children.Add(_dot);
        }

        protected override void OnChanged()
        {
            _dot.Fill = _value ? ForegroundColor : BackgroundColor;
        }

        public bool Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnChanged();
                }
            }
        }
    }
}
