/*
 * Extension methods that copy settings from a Lua value onto WPF elements such as text blocks,
 * icons, borders and grids. Each method first checks for a null element or null settings and then
 * leaves the element unchanged. Only keys present in the table overwrite properties; every missing
 * key keeps the element's current value. Margin and padding both go through GetThickness. Grid
 * rows and columns go through GetLengths and GetGridLength, which turn numbers and strings like
 * "auto" or "2*" into GridLength values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FontAwesome.WPF;
using DalbeDex.Core.Luas;
using DalbeDex.Platforms;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas
{
    public static class SettingsExtractor
    {
        #region Methods

        public static void FromLua(this TextBlock textBlock, Platform platform, object settings)
        {
            if (textBlock == null || settings == null)
                return;

            // A plain string is taken as the whole text, with no styling.
            if (settings is string)
            {
                textBlock.Text = (string)settings;
                return;
            }

            LuaTableWrapper t = settings as LuaTableWrapper;

            if (t != null)
            {
                string text = t.GetString("text");

                if (text != null)
                    textBlock.Text = text;

                // "path" is read after "text" and is looked up through the platform's resources,
                // so when both keys are given the localized string wins.
                string localization = t.GetString("path");

                if (localization != null)
                    textBlock.Text = platform.Resources.GetString(localization);

                SolidColorBrush brush = t.GetBrush("foreground");

                if (brush != null)
                    textBlock.Foreground = brush;

                brush = t.GetBrush("background");

                if (brush != null)
                    textBlock.Background = brush;

                double? size = t.GetDouble("size");

                if (size.HasValue)
                    textBlock.FontSize = size.Value;

                bool? isBold = t.GetBool("bold");

                if (isBold.HasValue)
                    textBlock.FontWeight = isBold.Value ? FontWeights.Bold : FontWeights.Normal;

                bool? isItalic = t.GetBool("italic");

                if (isItalic.HasValue)
                    textBlock.FontStyle = isItalic.Value ? FontStyles.Italic : FontStyles.Normal;

                // Margin and padding may be given as a nested table or as flat keys; see
                // GetThickness.
                textBlock.MarginFromLua(t);
                textBlock.PaddingFromLua(t);
            }
        }

        public static void FromLua(this ImageAwesome image, object settings)
        {
            if (image == null || settings == null)
                return;

            // A bare string names the icon; an unknown name leaves the current icon in place.
            string str_icon = settings as string;

            if (str_icon != null)
            {
                FontAwesomeIcon? icon = GetIcon(str_icon);

                if (icon.HasValue)
                    image.Icon = icon.Value;
            }
            else
            {
                LuaTableWrapper t = settings as LuaTableWrapper;

                if (t != null)
                {
                    SolidColorBrush brush = t.GetBrush("foreground");

                    if (brush != null)
                        image.Foreground = brush;

                    FontAwesomeIcon? icon = GetIcon(t.GetString("type"));

                    if (icon.HasValue)
                        image.Icon = icon.Value;

                    bool? rotation = t.GetBool("rotation");

                    // The "rotation" flag maps to Spin, so true makes the icon spin continuously.
                    if (rotation.HasValue)
                        image.Spin = rotation.Value;

                    double? width = t.GetDouble("width");

                    if (width.HasValue)
                        image.Width = width.Value;

                    double? height = t.GetDouble("height");

                    if (height.HasValue)
                        image.Height = height.Value;

                    image.MarginFromLua(t);
                }
            }
        }

        public static void FromLua(this Border border, LuaTableWrapper settings)
        {
            if (border == null || settings == null)
                return;

            SolidColorBrush brush = settings.GetBrush("background");

            if (brush != null)
                border.BorderBrush = brush;

            double? t = settings.GetDouble("width");

            // A single "width" number gives the same thickness on all four sides, e.g. 2 gives
            // (2,2,2,2).
            if (t.HasValue)
                border.BorderThickness = new Thickness(t.Value);
        }

        /// <summary>
        /// When margin is supplied it is used as the base instead of the element's current margin,
        /// so sides the table does not set take their values from it.
        /// </summary>
        public static void MarginFromLua(this FrameworkElement element, LuaTableWrapper settings, Thickness? margin = null)
        {
            if (element == null || settings == null)
                return;

            if (margin.HasValue)
                element.Margin = GetThickness(margin.Value, "margin", settings);
            else
                element.Margin = GetThickness(element.Margin, "margin", settings);
        }

        public static void PaddingFromLua(this Border element, LuaTableWrapper settings)
        {
            if (element == null || settings == null)
                return;

            element.Padding = GetThickness(element.Padding, "padding", settings);
        }

        public static void PaddingFromLua(this TextBlock element, LuaTableWrapper settings)
        {
            if (element == null || settings == null)
                return;

            element.Padding = GetThickness(element.Padding, "padding", settings);
        }

        public static void FromLua(this Grid grid, LuaTableWrapper settings)
        {
            if (grid == null || settings == null)
                return;

            // The row and column lists replace the existing definitions only when they are
            // non-empty, so a table without "rows" or "columns" keeps the definitions declared in
            // XAML.
            var rows = GetLengths(settings, "rows", "height");

            if (rows.Count > 0)
            {
                grid.RowDefinitions.Clear();

                foreach (GridLength length in rows)
                    grid.RowDefinitions.Add(new RowDefinition { Height = length });
            }

            if (GetLengths(settings, "columns", "width").Count > 0)
            {
                grid.ColumnDefinitions.Clear();

                foreach (GridLength length in GetLengths(settings, "columns", "width"))
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = length });
            }
        }

        #endregion

        /// <summary>
        /// Reads the sub-table named by name in one of two forms. With a "count" key, the single
        /// length under lengthName is repeated count times; for example {count = 3, height = "*"}
        /// gives three 1-star rows. Otherwise each entry's own length is added in the order the
        /// table's keys enumerate. A missing sub-table gives an empty list.
        /// </summary>
        private static List<GridLength> GetLengths(LuaTableWrapper settings, string name, string lengthName)
        {
            List<GridLength> result = new List<GridLength>();
            LuaTableWrapper t = settings.GetTable(name);

            if (t != null)
            {
                if (t["count"] != null)
                {
                    int? count = t.GetInt32("count");
                    GridLength l = GetGridLength(t, lengthName);

                    // If "count" cannot be read as an integer, count is null and the comparison is
                    // false, so no entries are added.
                    for (int i = 0; i < count; i++)
                        result.Add(l);
                }
                else
                {
                    foreach (object key in t.Keys)
                    {
                        GridLength l = GetGridLength(t[key] as LuaTableWrapper, lengthName);
                        result.Add(l);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts one length value. A number becomes a pixel size (40 gives 40px). A missing,
        /// empty or "auto" string gives Auto. A trailing '*' gives a star size whose factor is the
        /// rest of the string, so "2*" is 2 star and "*" alone is 1 star. Any other string is
        /// parsed as pixels with the invariant culture, so "12.5" is 12.5px; text that is not a
        /// number throws a FormatException from double.Parse.
        /// </summary>
        private static GridLength GetGridLength(LuaTableWrapper settings, string name)
        {
            double? l = settings.GetDouble(name);

            if (l.HasValue)
                return new GridLength(l.Value, GridUnitType.Pixel);

            string str_l = (settings.GetString(name) ?? string.Empty).Trim();

            if (string.IsNullOrEmpty(str_l) || str_l == "auto")
                return new GridLength(1, GridUnitType.Auto);

            GridUnitType unit = GridUnitType.Pixel;

            if (str_l[str_l.Length - 1] == '*')
            {
                unit = GridUnitType.Star;
                str_l = str_l.Substring(0, str_l.Length - 1);
            }

            return new GridLength(str_l.Length > 0 ? double.Parse(str_l, System.Globalization.CultureInfo.InvariantCulture) : 1, unit);
        }

        private static FontAwesomeIcon? GetIcon(string icon)
        {
            FontAwesomeIcon result;
            // Enum.TryParse accepts an enum member name or a numeric string and returns false for
            // null, so a missing "type" key yields null and leaves the icon unchanged.
            return Enum.TryParse(icon, out result) ? result : (FontAwesomeIcon?)null;
        }

        /// <summary>
        /// The nested form is {margin = {value = 4, left = 0}}; the flat form is margin = 4,
        /// marginLeft = 0. Both give Left 0, Top 4, Right 4, Bottom 4.
        /// </summary>
        private static Thickness GetThickness(Thickness thickness, string prefix, LuaTableWrapper settings)
        {
            double? general = null, left = null, right = null, top = null, bottom = null;
            LuaTableWrapper t = settings[prefix] as LuaTableWrapper;

            if (t != null)
            {
                general = t.GetDouble("value");
                left = t.GetDouble("left");
                right = t.GetDouble("right");
                top = t.GetDouble("top");
                bottom = t.GetDouble("bottom");
            }
            else
            {
                general = settings.GetDouble(prefix);
                left = settings.GetDouble(prefix + "Left");
                right = settings.GetDouble(prefix + "Right");
                top = settings.GetDouble(prefix + "Top");
                bottom = settings.GetDouble(prefix + "Bottom");
            }

            // The general value is applied first so that the per-side values below can override
            // single sides.
            if (general.HasValue)
            {
                thickness.Left = general.Value;
                thickness.Top = general.Value;
                thickness.Right = general.Value;
                thickness.Bottom = general.Value;
            }

            if (left.HasValue)
                thickness.Left = left.Value;

            if (right.HasValue)
                thickness.Right = right.Value;

            if (top.HasValue)
                thickness.Top = top.Value;

            if (bottom.HasValue)
                thickness.Bottom = bottom.Value;

            return thickness;
        }
    }
}
