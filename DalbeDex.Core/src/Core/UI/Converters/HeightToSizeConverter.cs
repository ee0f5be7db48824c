/*
 * Multiplies a height by Scale, which defaults to 0.55.
 */
using System;
using System.Globalization;

namespace DalbeDex.Core.UI.Converters {
    // ---
    public class HeightToSizeConverter : ConverterBase {
        public double Scale { get; set; } = 0.55;
        public override object Convert( object value, Type targetType, object parameter, CultureInfo culture ) {
            // The value must be a boxed double, or the cast throws.
            double height = (double) value;
            
            // Heights of zero or less count as 1, so 0 gives 0.55 and 40 gives 22.
            if( height <= 0 ) {
                height = 1;
            }

            return Scale * height;
        }
    }
}
