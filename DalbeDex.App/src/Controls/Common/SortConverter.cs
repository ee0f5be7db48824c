using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace DalbeDex.App.Controls.Common
{
    /// <summary>
    /// The sort converter
    /// </summary>
    public class SortConverter : MarkupExtension, IValueConverter
    {
        #region | IValueConverter implementation |

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A new view is made on each update, so this sort does not change other views of the
            // same list. A value that is not an IList becomes null here.
            var list = value as IList;
            if (list == null)
                return null;
            var collectionView = new ListCollectionView(list);
            // The parameter names the property to sort by, and sorting is always ascending. For
            // example, a parameter of Name orders items by Name, A to Z. A null parameter throws.
            var sortDescription = new SortDescription(parameter.ToString(), ListSortDirection.Ascending);
            collectionView.SortDescriptions.Add(sortDescription);
            return collectionView;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only. A value coming back from the target is turned into null.
            return null;
        }

        #endregion

        #region | MarkupExtension implementation |

        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
        /// <returns>
        /// The object value to set on the property where the extension is applied.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning itself lets XAML use the converter inline as a markup extension with no
            // resource entry. Each use gets its own instance.
            return this;
        }

        #endregion
    }
}
