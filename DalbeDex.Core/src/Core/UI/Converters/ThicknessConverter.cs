/*
 * Multiplies a Thickness, parsed from the space-separated Scale string, by the bound number.
 */
using System;
using System.Globalization;
using DalbeDex.Core.Modules._Experemental.UI;

namespace DalbeDex.Core.UI.Converters {

    // ---
    public class ThicknessConverter : ConverterBase {
        const string DEFAULT_SCALE = "1";

        string _scale;
        System.Windows.Thickness _thickness;

        // ---
        public ThicknessConverter() {
            // Setting the default through the property parses it during construction, so
            // _thickness is ready before the first Convert.
            Scale = DEFAULT_SCALE;
        }

        // ---
        public override object Convert( object value, Type targetType, object parameter, CultureInfo culture ) {
            double number = System.Convert.ToDouble( value );

            return new System.Windows.Thickness(
                _thickness.Left * number,
                _thickness.Top * number,
                _thickness.Right * number,
                _thickness.Bottom * number
            );
        }

        // ---
        void UpdateScale() {
            _thickness = SPUIHelper.GetThickness( _scale, ' ' );
        }

        // ---
        public string Scale 
        { 
            get => _scale;
            set 
            {
                // The string is parsed again only when the text changes.
                if( _scale != value )
                {
                    _scale = value;
                    UpdateScale();
                }
            }
        }
    }
}
