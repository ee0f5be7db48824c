/*
 * Exposes one line of a chart as a set of named, observable properties and mirrors every change
 * onto an `SPChartLine`. Each property's `ValueChanged` handler pushes its new value to the line.
 * Setting `Chart` moves the line from the old chart's content to the new one. Points are added or
 * cleared by forwarding straight to the line.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI.Args;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Charts;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{

    public class SP_UI_CHART_LINE : SPUIObjectBase
    {
        /// <summary>
        /// Default colour name, resolved through `SPUIHelper.GetColor` like any other colour
        /// string.
        /// </summary>
        private const string DEFAULT_COLOR = "Red";
        private const double DEFAULT_THICKNESS = 1.0;
        private readonly SP_ObjectProperty<SP_UI_CHART> _chart;
        private readonly SP_ObjectProperty<string> _label;
        private readonly SP_ObjectProperty<int> _visibility;
        private readonly SP_ObjectProperty<string> _color;
        private readonly SP_ObjectProperty<double> _thickness;
        private readonly SP_ObjectProperty<string> _yFormat;
        private readonly SP_ObjectProperty<double?> _yMin;
        private readonly SP_ObjectProperty<double?> _yMax;
        private readonly SP_ObjectProperty<int?> _pointCount;
        private readonly SP_ObjectProperty<double?> _width;

        /// <summary>
        /// The chart element that all property handlers write to; only `AddPoint` and `ClearPoints`
        /// reach it otherwise.
        /// </summary>
        private SPChartLine _line;

        public SP_UI_CHART_LINE(SP_Factory factory) : base(factory, factory.SPUIModule.DefaultChartLineStyle)
        {
            // Created before any property is registered, so every handler below finds a non-null
            // line.
            _line = new SPChartLine();
            _chart = RegisterProperty<SP_UI_CHART>("Chart", null);
            _chart.ValueChanged += (sender, args) => {
                // On a switch from chart A to chart B, the line is removed from A's content and
                // then added to B's. A null on either side skips that step, so setting null just
                // detaches the line.
                if (args.OldValue != null)
                    args.OldValue.Control.Content.RemoveLine(_line);
                if (args.NewValue != null)
                    args.NewValue.Control.Content.AddLine(_line);
            };
            _label = RegisterProperty<string>("Label", null);
            _label.ValueChanged += (sender, args) => {
                _line.Name = args.NewValue;
            };
            _visibility = RegisterProperty<int>("Visibility", SPUIModule.VISIBILITY_VISIBLE);
            _visibility.ValueChanged += (sender, args) => {
                // Only the exact `VISIBILITY_VISIBLE` value shows the line; every other integer
                // hides it.
                _line.Visible = (args.NewValue == SPUIModule.VISIBILITY_VISIBLE);
            };
            _color = RegisterProperty<string>("Color", DEFAULT_COLOR);
            _color.ValueChanged += (sender, args) =>
            {
                // The property keeps the colour as a string; only the converted colour reaches the
                // line.
                _line.Color = SPUIHelper.GetColor(args.NewValue);
            };
            _thickness = RegisterProperty<double>("Thickness", DEFAULT_THICKNESS);
            _thickness.ValueChanged += (sender, args) =>
            {
                _line.Thickness = args.NewValue;
            };
            _yFormat = RegisterProperty<string>("YFormat", null);
            _yFormat.ValueChanged += (sender, args) =>
            {
                _line.YFormat = args.NewValue;
            };
            _yMin = RegisterProperty<double?>("YMin", null);
            _yMin.ValueChanged += (sender, args) =>
            {
                // Null values are passed through unchanged, so the line receives null for `YMin`,
                // `YMax`, `PointCount` and `Width` when they are unset.
                _line.YMin = args.NewValue;
            };
            _yMax = RegisterProperty<double?>("YMax", null);
            _yMax.ValueChanged += (sender, args) =>
            {
                _line.YMax = args.NewValue;
            };
            _pointCount = RegisterProperty<int?>("PointCount", null);
            _pointCount.ValueChanged += (sender, args) =>
            {
                _line.PointCount = args.NewValue;
            };
            _width = RegisterProperty<double?>("Width", null);
            _width.ValueChanged += (sender, args) =>
            {
                _line.Width = args.NewValue;
            };

            // Called last, after every handler is attached, so any property values the style sets
            // are forwarded to `_line`.
            SetStyle(DefaultStyle);
        }

        public void AddPoint(SPPointArgs args)
        {
            // Forwards the X and Y coordinates to the line; no property here changes.
            _line.AddPoint(args.X, args.Y);
        }

        public void ClearPoints()
        {
            // Clears the line's points but leaves all property values as they are.
            _line.ClearPoints();
        }

        public SP_ObjectProperty<SP_UI_CHART> Chart => _chart;
        public SP_ObjectProperty<string> Label => _label;
        public SP_ObjectProperty<int> Visibility => _visibility;
        public SP_ObjectProperty<string> Color => _color;
        public SP_ObjectProperty<double> Thickness => _thickness;
        public SP_ObjectProperty<string> YFormat => _yFormat;
        public SP_ObjectProperty<double?> YMin => _yMin;
        public SP_ObjectProperty<double?> YMax => _yMax;
        public SP_ObjectProperty<int?> PointCount => _pointCount;
        public SP_ObjectProperty<double?> Width => _width;
    }
}
