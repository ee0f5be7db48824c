using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace DalbeDex.App.Converters
{
    /// <summary>
    /// Base for multi-value converters that can be used directly as a XAML markup extension.
    /// </summary>
    public abstract class MultiConvertorBase : MarkupExtension, IMultiValueConverter
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only unless a subclass overrides this.
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
