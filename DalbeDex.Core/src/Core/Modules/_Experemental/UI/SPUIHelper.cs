using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DalbeDex.App;

namespace DalbeDex.Core.Modules._Experemental.UI
{
    /// <summary>
    /// UI thread access and the parsing of the strings that scripts and styles give for colours,
    /// thicknesses, corners and grid lengths.
    /// </summary>
    public static class SPUIHelper
    {
        /// <summary>
        /// Runs the action on the UI thread and waits for it, inline when already there.
        /// </summary>
        public static void Invoke(Action action)
        {
            UITools.Invoke(action);
        }

        /// <summary>
        /// Colour names and "#RGB", "#ARGB", "#RRGGBB", "#AARRGGBB"; null gives null.
        /// </summary>
        public static Brush GetBrush(string value)
        {
            if (value == null)
            {
                return null;
            }
            return new SolidColorBrush(GetColor(value));
        }

        public static Color GetColor(string value)
        {
            if (value == null)
            {
                return default(Color);
            }
            return (Color)ColorConverter.ConvertFromString(value);
        }

        /// <summary>
        /// One, two or four numbers separated by commas or spaces, read as WPF reads a Thickness;
        /// null gives zero.
        /// </summary>
        public static Thickness GetThickness(string value)
        {
            if (value == null)
            {
                return new Thickness();
            }
            return (Thickness)new ThicknessConverter().ConvertFromInvariantString(value);
        }

        public static Thickness GetThickness(string value, char separator)
        {
            return GetThickness(value?.Replace(separator, ' '));
        }

        /// <summary>
        /// One or four numbers; null gives zero.
        /// </summary>
        public static CornerRadius GetCornerRadius(string value)
        {
            if (value == null)
            {
                return new CornerRadius();
            }
            return (CornerRadius)new CornerRadiusConverter().ConvertFromInvariantString(value);
        }

        /// <summary>
        /// A comma list such as "Auto,*,2*,100".
        /// </summary>
        public static GridLength[] GetGridLengths(string value)
        {
            var converter = new GridLengthConverter();
            return value.Split(',').Select(length => (GridLength)converter.ConvertFromInvariantString(length.Trim())).ToArray();
        }

        /// <summary>
        /// Turns both '.' and ',' into the current culture's decimal separator.
        /// </summary>
        public static string PrepareDoubleString(string value)
        {
            var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            return value.Replace(",", separator).Replace(".", separator);
        }
    }
}
