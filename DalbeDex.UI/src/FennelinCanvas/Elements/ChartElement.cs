/*
 * Binds a Lua settings table to a chart control and gives scripts operations for adding and
 * changing lines and adding tags. UpdateInternal runs the base update first. It then reads each
 * optional key and changes a chart property only when that key is present, so a partial table
 * leaves everything else as it was. AddLine and UpdateLine both accept a line name either as a
 * plain string or as a resource table resolved through the platform's resources, and the table
 * itself is also handed to the chart. The constructor gives the chart the module's platform and
 * subscribes to resource changes, so the chart's text settings are re-applied whenever resources
 * change.
 */
using System;
using System.Windows.Media;
using NLua;
using DalbeDex.Core.Luas;
using DalbeDex.UI.Controls.Charts;
using DalbeDex.Utils;

namespace DalbeDex.UI.FennelinCanvas.Elements
{
    public class ChartElement : UIElement<ChartControl>
    {
        public ChartElement(UIElement parent, UIModule module, ChartControl element, LuaTableWrapper settings) :
            base(parent, module, element, settings)
        {
            Element.Platform = Module.Platform;
            // Each resource change runs Resources_Changed, which pushes the platform's current
            // text settings back into the chart.
            Module.Platform.Resources.Changed += Resources_Changed;
        }

        protected override void UpdateInternal(UIElement parent, LuaTableWrapper settings)
        {
            base.UpdateInternal(parent, settings);

            var backgroundColor = LuaWrapperHelper.GetString(settings, FennelinLua.BackgroundColor);
            if (backgroundColor != null)
            {
                // ColorConverter accepts color names such as "Red" and hex forms such as
                // "#FF0000", and throws on a string it cannot parse. Freezing makes the brush
                // read-only, which lets WPF skip change tracking and use it from other threads.
                var brush = new SolidColorBrush((Color) ColorConverter.ConvertFromString(backgroundColor));
                brush.Freeze();
                Element.Background = brush;
            }

            // The key "tags" is a literal string here, unlike most keys, which come from
            // FennelinLua.
            var tags = LuaWrapperHelper.GetBool(settings, "tags");
            if (tags != null)
            {
                Element.Tags = tags.Value;
            }

            var onTagAdd = LuaWrapperHelper.GetFunc(settings, FennelinLua.OnTagAdd);
            if (onTagAdd != null)
            {
                Element.OnTagAdd = onTagAdd;
            }

            var onTagRemove = LuaWrapperHelper.GetFunc(settings, FennelinLua.OnTagRemove);
            if (onTagRemove != null)
            {
                Element.OnTagRemove = onTagRemove;
            }

            var onTagUpdate = LuaWrapperHelper.GetFunc(settings, FennelinLua.OnTagUpdate);
            if (onTagUpdate != null)
            {
                Element.OnTagUpdate = onTagUpdate;
            }

            var tagsColor = LuaWrapperHelper.GetString(settings, "tagsColor");
            if (tagsColor != null)
            {
                var tagsColorValue = (Color) ColorConverter.ConvertFromString(tagsColor);
                // tagsColor and tagsThickness write to the same TagsColor object, one to its color
                // and one to its thickness, so either can be changed without the other.
                Element.TagsColor.Value = tagsColorValue;
            }

            var tagsThickness = LuaWrapperHelper.GetDouble(settings, "tagsThickness");
            if (tagsThickness != null)
            {
                Element.TagsColor.Thickness = tagsThickness.Value;
            }

            var axlesColor = LuaWrapperHelper.GetString(settings, FennelinLua.AxlesColor);
            if (axlesColor != null)
            {
                var tagsColorValue = (Color) ColorConverter.ConvertFromString(axlesColor);
                Element.AxisColor.Value = tagsColorValue;
            }

            var actionColor = LuaWrapperHelper.GetString(settings, FennelinLua.ActionColor);
            if (actionColor != null)
            {
                var actionColorValue = (Color) ColorConverter.ConvertFromString(actionColor);
                Element.ActionLineColor.Value = actionColorValue;
                // The fill reuses the action color's RGB with alpha fixed at 100 of 255. For
                // example, "Red" gives a line of 255,0,0 and a fill of ARGB 100,255,0,0, which is
                // about 39% opaque.
                Element.ActionFillColor.Value = Color.FromArgb(100, actionColorValue.R, actionColorValue.G, actionColorValue.B);
            }

            var axlesStep = LuaWrapperHelper.GetDouble(settings, FennelinLua.AxlesStep);
            if (axlesStep != null)
            {
                Element.AxisStep = axlesStep.Value;
            }

            var xFormat = LuaWrapperHelper.GetString(settings, FennelinLua.XFormat);
            if (xFormat != null)
            {
                Element.SetXFormat(xFormat);
            }

            var compressPoints = LuaWrapperHelper.GetBool(settings, FennelinLua.CompressPoints);
            if (compressPoints != null)
            {
                Element.CompressPoints = compressPoints.Value;
            }

            var showRenderStat = LuaWrapperHelper.GetBool(settings, FennelinLua.ShowRenderStat);
            if (showRenderStat != null)
            {
                Element.ShowRenderStat = showRenderStat.Value;
            }
        }

        /// <summary>
        /// Reads one line definition and adds it to the chart, returning the handle that
        /// Element.AddLine produces. Name is required. Color defaults to "Blue" and thickness to 2.
        /// yFormat, yMin, yMax, pointCount and width are passed as null when absent, which leaves
        /// their defaults to the chart.
        /// </summary>
        public int AddLine(LuaTableWrapper settings)
        {
            var name = LuaWrapperHelper.GetString(settings, FennelinLua.Name);

            var arrayTable = LuaWrapperHelper.GetTable(settings, FennelinLua.Name);
            if (arrayTable != null)
            {
                // When Name holds a table, the resolved resource string replaces the plain-string
                // read above, and the table itself is also passed to the chart.
                name = Module.Platform.Resources.GetString(arrayTable);
            }

            if (name == null)
            {
                // Without a usable name, 0 is returned and Element.AddLine is never called.
                return 0;
            }

            var color = LuaWrapperHelper.GetString(settings, FennelinLua.Color);
            if (color == null)
            {
                color = "Blue";
            }

            var thickness = LuaWrapperHelper.GetDouble(settings, FennelinLua.Thickness) ?? 2;
            var yFormat = LuaWrapperHelper.GetString(settings, FennelinLua.YFormat);
            var yMin = LuaWrapperHelper.GetDouble(settings, FennelinLua.YMin);
            var yMax = LuaWrapperHelper.GetDouble(settings, FennelinLua.YMax);
            var pointCount = LuaWrapperHelper.GetInt32(settings, FennelinLua.PointCount);
            var width = LuaWrapperHelper.GetDouble(settings, FennelinLua.Width);

            return Element.AddLine(name, arrayTable, (Color)ColorConverter.ConvertFromString(color), thickness, yFormat, yMin, yMax, pointCount, width);
        }

        /// <summary>
        /// The tag needs both x and text. If either is missing, the call does nothing and reports
        /// nothing.
        /// </summary>
        public void AddTag(LuaTableWrapper settings)
        {
            var x = LuaWrapperHelper.GetDouble(settings, FennelinLua.X);
            var text = LuaWrapperHelper.GetString(settings, FennelinLua.Text);
            if (x != null && text != null)
            {
                Element.AddTag(x.Value, text);
            }
        }

        /// <summary>
        /// Changes the line identified by a handle from AddLine. Unlike AddLine, it requires
        /// nothing and defaults nothing. Every absent key, including name and color, reaches
        /// Element.UpdateLine as null, and a color string is converted only when present.
        /// </summary>
        public void UpdateLine(int lineHandle, LuaTableWrapper settings)
        {
            var name = LuaWrapperHelper.GetString(settings, FennelinLua.Name);

            var arrayTable = LuaWrapperHelper.GetTable(settings, FennelinLua.Name);
            if (arrayTable != null)
            {
                name = Module.Platform.Resources.GetString(arrayTable);
            }

            var color = LuaWrapperHelper.GetString(settings, FennelinLua.Color);
            var thickness = LuaWrapperHelper.GetDouble(settings, FennelinLua.Thickness);
            var yFormat = LuaWrapperHelper.GetString(settings, FennelinLua.YFormat);
            var yMin = LuaWrapperHelper.GetDouble(settings, FennelinLua.YMin);
            var yMax = LuaWrapperHelper.GetDouble(settings, FennelinLua.YMax);
            var pointCount = LuaWrapperHelper.GetInt32(settings, FennelinLua.PointCount);
            var width = LuaWrapperHelper.GetDouble(settings, FennelinLua.Width);

            Element.UpdateLine(lineHandle, name, arrayTable, color != null ? (Color?)ColorConverter.ConvertFromString(color) : null, thickness, yFormat, yMin, yMax, pointCount, width);
        }

        /// <summary>
        /// Re-applies the chart's text settings from the platform after a resource change.
        /// </summary>
        private void Resources_Changed(object sender, EventArgs e)
        {
            Element.UpdateTextSettings(Module.Platform);
        }
    }
}
