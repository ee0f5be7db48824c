using System;
using System.Globalization;
using System.Windows;
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.DataContexts.Objects.Devices;
// ReSharper disable ExpressionIsAlwaysNull

namespace DalbeDex.App.Converters
{
    /// <summary>
    /// Shows an item of the given type unless it is the current device
    /// </summary>
    public class ObjectTypeToVisibleConverter : MultiConvertorBase
    {
        #region | Public parameters |

        /// <summary>
        /// Gets or sets the type of the object.
        /// </summary>
        /// <value>
        /// The type of the object.
        /// </value>
        public Type ObjectType { get; set; }

        #endregion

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
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var visible = false;
            // Expects exactly two values, the current device first and the item second. Any other
            // count gives Collapsed.
            if (values != null && values.Length == 2)
            {
                var context = values[0] as DeviceContext;
                var item = values[1] as IDDataContext;
                // The type must match exactly, so subclasses of ObjectType are hidden. With no
                // current device, every item of the type shows. An item with the current device's
                // ID is hidden.
                visible = (item != null) && ((context == null) || (context.ID != item.ID)) && (item.GetType() == this.ObjectType);
            }
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion
    }
}
