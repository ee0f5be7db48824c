using System;
using System.Globalization;
using System.Windows;

namespace DalbeDex.App.Converters
{
    /// <summary>
    /// Hides an item when the value is true and shows it otherwise
    /// </summary>
    public class InverseBooleanToVisibilityConverter : ConvertorBase
    {
        #region | Public methods |

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// Collapsed for true, Visible for anything else.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as bool? == true) ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }
}
