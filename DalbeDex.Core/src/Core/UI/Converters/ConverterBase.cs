/*
 * Base for WPF value converters that can be written inline in XAML: ProvideValue returns the
 * converter itself, so no resource declaration is needed. ConvertBack returns null unless a
 * subclass overrides it.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace DalbeDex.Core.UI.Converters {

    // ---
    public abstract class ConverterBase : MarkupExtension,IValueConverter {

        // ---
        public abstract object Convert( object value, Type targetType, object parameter, CultureInfo culture );

        // ---
        public virtual object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
            return null;
        }

        // ---
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }
    }
}
