/*
 * Binding converter that halves a double, so 120.0 becomes 60.0. Any other input, including a
 * boxed int, yields 0.0.
 */
using System;
using System.Globalization;
using DalbeDex.Core.UI.Converters;

namespace DalbeDex.UI.Converters
{
    public class HalfConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                return (double)value / 2;
            }

            return 0.0;
        }
    }
}
