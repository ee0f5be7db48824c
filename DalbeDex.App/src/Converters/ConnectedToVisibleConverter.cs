using System.Globalization;
using System.Windows;
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.DataContexts.Objects.Devices;

namespace DalbeDex.App.Converters
{
    /// <summary>
    /// Shows an item when it is the current device
    /// </summary>
    public class ConnectedToVisibleConverter : MultiConvertorBase
    {
        #region | Public methods |

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="values">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public override object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            var visible = false;
            // Same two-value order as ObjectTypeToVisibleConverter: the current device first, then
            // the item.
            if (values != null && values.Length == 2)
            {
                var context = values[0] as DeviceContext;
                var item = values[1] as IDDataContext;
                // With no current device, nothing shows. Unlike ObjectTypeToVisibleConverter, the
                // item's type is ignored here.
                visible = (context != null) && (item != null) && (context.ID == item.ID);
            }
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
    }
}
