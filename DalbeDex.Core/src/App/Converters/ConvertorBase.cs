/*
 * Base for WPF value converters that also act as XAML markup extensions: ProvideValue returns the
 * converter itself, so a subclass can be written inline in a binding without declaring it as a
 * resource.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace DalbeDex.App.Converters
{
    public abstract class ConvertorBase : MarkupExtension, IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
