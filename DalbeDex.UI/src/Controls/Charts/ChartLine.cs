/*
 * Holds one chart series: the applied points, a buffer for incoming points, and a per-line
 * coordinate system that Accept derives from the X range passed in and the Y range. GetPoints and
 * the conversion methods chain that system with the screen's world and screen systems to move
 * between data values and pixels. The nearest-point and formatting methods use these conversions
 * for hover readouts.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Media;

using DalbeDex.Core.Luas;

namespace DalbeDex.UI.Controls.Charts
{
    public class ChartLine
    {
        /// <summary>
        /// Default Y label format: two decimal places.
        /// </summary>
        private const string DEFAULT_FORMAT = "{0:F2}";

        private readonly int _key;
        private readonly DrawingColor _color;
        private readonly CoordSystem _coords;
        private PointCollection _points;
        private PointCollection _buffer;
        private bool _visible;

        private string _yFormat;

        private string _name;
        private LuaTableWrapper _nameSettings;

        private readonly ChartScreen _screen;

        public ChartLine(ChartScreen screen, int key, Color color, double thickness)
        {
            _screen = screen;
            _visible = true;
            _key = key;
            _color = new DrawingColor(color, thickness);
            _points = new PointCollection();
            _buffer = new PointCollection();
            _coords = new CoordSystem();
            _yFormat = DEFAULT_FORMAT;
        }

        // Public methods
        public Point[] GetPoints(params CoordSystem[] systems)
        {
            // The line's own system always comes first, followed by the caller's systems in order.
            var realSystems = new CoordSystem[systems.Length + 1];
            realSystems[0] = _coords;
            Array.Copy(systems, 0, realSystems, 1, systems.Length);
            return _points.GetPoints(_screen.CompressPoints, realSystems);
        }
        public Point?[] GetNearestPoint(double x)
        {
            // Scans for the first screen point at or past x and returns that point or its
            // predecessor, whichever is nearer. The result pairs the screen point with the stored
            // point at the same index. Example: screen Xs 10, 20, 30 and x = 24 give index 1,
            // because 4 < 6. The method returns null when every point lies left of x.
            var points = GetPoints(_screen.WordCoords, _screen.ScreenCoords);

            for (int i = 0; i < points.Length; i++)
            {
                if (points[i].X >= x)
                {
                    if (i == 0 || Math.Abs(points[i].X - x) < Math.Abs(points[i - 1].X - x))
                        return new Point?[] { points[i], _points.GetPointAt(_screen.CompressPoints, i) };
                    else
                        return new Point?[] { points[i - 1], _points.GetPointAt(_screen.CompressPoints, i - 1) };
                }
            }
            return null;
        }
        public Rect GetBounds(params CoordSystem[] systems)
        {
            var cSystem = new CoordSystem();
            // The combined system starts from the line's own normalisation, then adds each
            // supplied system in order. The bounds come from mapping the stored Min and Max
            // points.
            cSystem.Combain(_coords);
            for (int i = 0; i < systems.Length; i++)
            {
                cSystem.Combain(systems[i]);
            }
            var min = cSystem.ToPoint(_points.Min);
            var max = cSystem.ToPoint(_points.Max);
            return new Rect(min.X, min.Y, max.X - min.X, max.Y - min.Y);
        }
        public double GetX(double x)
        {
            var cSystem = new CoordSystem();
            cSystem.Combain(_coords);
            cSystem.Combain(_screen.WordCoords);
            cSystem.Combain(_screen.ScreenCoords);

            // Maps a screen X back to a data X through the inverse of the line, world and screen
            // systems. GetScreenX is the forward direction.
            return cSystem.FromPoint(new Point(x, 0)).X;
        }
        public double GetScreenX(double x)
        {
            var cSystem = new CoordSystem();
            cSystem.Combain(_coords);
            cSystem.Combain(_screen.WordCoords);
            cSystem.Combain(_screen.ScreenCoords);

            return cSystem.ToPoint(new Point(x, 0)).X;
        }
        public string GetXFormated(double x)
        {
            var floatX = GetX(x);
            // NaN or infinite results format as an empty string.
            if (!IsInvalidDouble(floatX))
                return string.Format(_screen.XFormat, floatX);
            return string.Empty;
        }
        public double GetY(double y)
        {
            var cSystem = new CoordSystem();
            cSystem.Combain(_coords);
            cSystem.Combain(_screen.WordCoords);
            cSystem.Combain(_screen.ScreenCoords);

            return cSystem.FromPoint(new Point(0, y)).Y;
        }
        public string GetYFormated(double y)
        {
            return string.Format(_yFormat, GetY(y));
        }
        public void Accept(double minX, double maxX)
        {
            // The buffer is copied into the points first, so the Y range below is computed from
            // the new data.
            _points.FromPoints(_buffer);
            {
                var dx = maxX - minX;
                if (dx == 0 || Double.IsInfinity(dx))
                {
                    _coords.X = 0;
                    _coords.Sx = 1;
                }
                else
                {
                    // Example: minX 100 and maxX 300 give dx 200, offset 0.5 and scale 0.005. A
                    // zero or infinite span falls back to offset 0 and scale 1, which avoids
                    // dividing by it.
                    _coords.X = minX / dx;
                    _coords.Sx = 1 / dx;
                }
            }
            // YMin and YMax are used only when both are set. Otherwise the data's own Y range is
            // used. Example: YMin 0 and YMax 50 give offset 0 and scale 0.02.
            var dy = !YMin.HasValue || !YMax.HasValue ? _points.Max.Y - _points.Min.Y : YMax.Value - YMin.Value;
            if (dy == 0 || Double.IsInfinity(dy))
            {
                _coords.Y = 0;
                _coords.Sy = 1;
            }
            else
            {
                _coords.Y = (!YMin.HasValue || !YMax.HasValue ? _points.Min.Y : YMin.Value) / dy;
                _coords.Sy = 1 / dy;
            }
        }
        public string FormateY(double y)
        {
            // Formats y as given, with no coordinate conversion. GetYFormated converts first.
            return string.Format(_yFormat, y);
        }

        // Helpers
        private static bool IsInvalidDouble(double d)
        {
            return Double.IsNaN(d) ||
                    Double.IsNegativeInfinity(d) ||
                    Double.IsPositiveInfinity(d) ||
                    Double.IsInfinity(d);
        }

        // Properties
        public CoordSystem Coords => _coords;
        public DrawingColor Color => _color;
        public int Key => _key;
        public PointCollection Points => _points;
        public PointCollection Buffer => _buffer;
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }
        public string YFormat
        {
            get { return _yFormat; }
            set { _yFormat = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public LuaTableWrapper NameSettings
        {
            get { return _nameSettings; }
            set { _nameSettings = value; }
        }
        public ChartScreen Screen => _screen;
        public double? YMin { get; set; }
        public double? YMax { get; set; }
        /// <summary>
        /// Stored for callers only. Nothing in this class reads PointCount or Width.
        /// </summary>
        public int? PointCount { get; set; }
        public double? Width { get; set; }
    }
}
