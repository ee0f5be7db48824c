/*
 * Halves a boxed double, so 300.0 becomes 150.0; any other value, including null, gives 0.0.
 */
using System;
using System.Globalization;

namespace DalbeDex.Core.UI.Converters {
    // ---
    public class HalfConverter : ConverterBase {
        public override object Convert( object value, Type targetType, object parameter, CultureInfo culture ) {
            return value is double ? (double) value / 2 : 0d;
        }
    }
}
