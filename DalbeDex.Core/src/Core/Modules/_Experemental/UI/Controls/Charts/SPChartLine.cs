/*
 * Holds one chart series. AddPoint stages points in a buffer, and Accept copies them into the
 * drawn collection. Accept also fits the line's own coordinate system to the X range passed in and
 * to the Y range taken from YMin/YMax or from the data. GetPoints, GetNearestPoint, GetX and the
 * other queries chain that system with the screen's WordCoords and ScreenCoords systems to move
 * between data and pixel values. Appearance setters ignore unchanged values and otherwise ask the
 * attached screen to redraw. Screen must be set before calling any method that reads it.
 */
using DalbeDex.Core.Utils;
using System;
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Charts
{
    public class SPChartLine
    {
        public SPChartLine()
        {
            _visible = true;
            _color = new SPDrawingColor(Colors.Red, 1, null);
            _points = new SPPointCollection();
            _buffer = new SPPointCollection();
            _coords = new SPCoordSystem();
        }

        public void AddPoint(double x, double y)
        {
            // Points go only to the staging buffer, so GetPoints and GetBounds do not see them
            // until Accept copies them; PointCount is passed along with each point.
            _buffer.Add(x, y, PointCount);
        }

        public void ClearPoints()
        {
            // Clears only the buffer; the accepted points stay in use until the next Accept.
            _buffer.Clear();
        }

        public Point[] GetPoints(params SPCoordSystem[] systems)
        {
            // Puts this line's own system first and then the caller's systems in order; with no
            // arguments the chain holds only the line's own system.
            SPCoordSystem[] systemsT = new SPCoordSystem[systems.Length + 1];
            systemsT[0] = _coords;
            Array.Copy(systems, 0, systemsT, 1, systems.Length);
            return _points.GetPoints(_screen.CompressPoints, systemsT);
        }

        public Point?[] GetNearestPoint(double x)
        {
            Point[] points = GetPoints(
                _screen.WordCoords,
                _screen.ScreenCoords);

            // Returns at the first transformed point whose X is at or past x, choosing it or its
            // predecessor, whichever is closer, so points must be ordered by ascending X. Example:
            // X values 10, 20, 30 and x=17 stop at 20, since 3 < 7. With x=14 the distances are 6
            // and 4, so 10 wins. For x past the last point the result is null.
            for (int i = 0; i < points.Length; i++)
            {
                if (points[i].X >= x)
                {
                    if (i == 0 || Math.Abs(points[i].X - x) < Math.Abs(points[i - 1].X - x))
                    {
                        // The pair holds the screen point and the stored point at the same index.
                        return new Point?[] { points[i], _points.GetPointAt(_screen.CompressPoints, i) };
                    }
                    else
                    {
                        return new Point?[] { points[i - 1], _points.GetPointAt(_screen.CompressPoints, i - 1) };
                    }
                }
            }
            return null;
        }

        public Rect GetBounds(params SPCoordSystem[] systems)
        {
            // Starts from a fresh system, combines this line's system and then each argument in
            // order, and maps the data's Min and Max corners through the result.
            SPCoordSystem systemT = new SPCoordSystem();
            systemT.Combain(_coords);
            foreach (SPCoordSystem v in systems)
            {
                systemT.Combain(v);
            }

            Point pMin = systemT.ToPoint(_points.Min);
            Point pMax = systemT.ToPoint(_points.Max);

            return new Rect(pMin.X, pMin.Y, pMax.X - pMin.X, pMax.Y - pMin.Y);
        }

        public double GetX(double x)
        {
            SPCoordSystem systemT = new SPCoordSystem();
            systemT.Combain(_coords);
            systemT.Combain(_screen.WordCoords);
            systemT.Combain(_screen.ScreenCoords);

            // FromPoint runs the chain in the reverse direction, turning a screen X into a data X;
            // GetScreenX uses ToPoint for the opposite direction.
            return systemT.FromPoint(new Point(x, 0)).X;
        }

        public double GetScreenX(double x)
        {
            SPCoordSystem systemT = new SPCoordSystem();
            systemT.Combain(_coords);
            systemT.Combain(_screen.WordCoords);
            systemT.Combain(_screen.ScreenCoords);

            return systemT.ToPoint(new Point(x, 0)).X;
        }

        public string GetXFormated(double x)
        {
            double p = GetX(x);
            // A NaN or infinite result gives an empty label instead of a formatted number.
            if (!IsInvalidDouble(p))
            {
                return string.Format(_screen.XFormat, p);
            }
            return string.Empty;
        }

        private static bool IsInvalidDouble(double d)
        {
            return double.IsNaN(d) || double.IsNegativeInfinity(d) || double.IsPositiveInfinity(d) || double.IsInfinity(d);
        }

        public double GetY(double y)
        {
            SPCoordSystem systemT = new SPCoordSystem();
            systemT.Combain(_coords);
            systemT.Combain(_screen.WordCoords);
            systemT.Combain(_screen.ScreenCoords);

            return systemT.FromPoint(new Point(0, y)).Y;
        }

        public string GetYFormated(double y)
        {
            double p = GetY(y);
            // Without a YFormat the value falls back to its default ToString.
            if (!string.IsNullOrEmpty(_yFormat))
            {
                return string.Format(_yFormat, p);
            }
            return p.ToString();
        }

        public void Accept(double minX, double maxX)
        {
            _points.FromPoints(_buffer);

            double dX = maxX - minX;
            // A zero span (all X equal) or an infinite one falls back to offset 0 and scale 1
            // instead of dividing. Example: minX=10 and maxX=30 give dX=20, X=0.5 and Sx=0.05.
            if (dX == 0 || double.IsInfinity(dX))
            {
                _coords.X = 0;
                _coords.Sx = 1;
            }
            else
            {
                _coords.X = minX / dX;
                _coords.Sx = 1 / dX;
            }

            // The fixed YMin/YMax range is used only when both are set; otherwise the span of the
            // accepted data is used. Example: data Y from -5 to 15 gives dY=20, Y=-0.25 and
            // Sy=0.05.
            double dY = YMin != null && YMax != null ? YMax.Value - YMin.Value : _points.Max.Y - _points.Min.Y;
            if (dY == 0 || double.IsInfinity(dY))
            {
                _coords.Y = 0;
                _coords.Sy = 1;
            }
            else
            {
                _coords.Y = (YMin != null && YMax != null ? YMin.Value : _points.Min.Y) / dY;
                _coords.Sy = 1 / dY;
            }
        }

        public string FormateY(double y)
        {
            // Unlike GetYFormated there is no fallback here, so YFormat has to be set before this
            // is called.
            return string.Format(_yFormat, y);
        }

        private void Render()
        {
            // With no screen attached, changes are only stored; otherwise the screen redraws and
            // its chart then updates its Y axes.
            if (_screen != null)
            {
                _screen.OnRedraw();
                _screen.Chart.UpdateYAxles();
            }
        }

        public SPCoordSystem Coords { get { return _coords; } }

        public SPDrawingColor DrawingColor { get { return _color; } }

        public Color Color
        {
            get
            { return _color.Value; }
            set
            {
                // Returning early on an equal value keeps repeated assignments from redrawing.
                if (_color.Value == value)
                    return;

                _color.Value = value;
                Render();
            }
        }

        public double Thickness
        {
            get
            { return _color.Thickness; }
            set
            {
                if (_color.Thickness == value)
                    return;

                _color.Thickness = value;
                Render();
            }
        }

        public SPPointCollection Points
        {
            get { return _points; }
        }

        public SPPointCollection Buffer
        {
            get { return _buffer; }
        }

        public SPChartScreen Screen
        {
            get { return _screen; }
            // Assigning a screen does not trigger a redraw by itself.
            set { _screen = value; }
        }

        public bool Visible
        {
            get
            { return _visible; }
            set
            {
                if (_visible == value)
                    return;

                _visible = value;
                Render();
            }
        }

        public string YFormat
        {
            get
            { return _yFormat; }
            set
            {
                if (_yFormat == value)
                    return;

                _yFormat = value;
                Render();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;

                _name = value;
                // Listeners are told of the new name before the redraw.
                if (NameChanged != null)
                {
                    NameChanged(this, EventArgs.Empty);
                }
                Render();
            }
        }

        /// <summary>
        /// Read only by Accept, and only when YMax is also set.
        /// </summary>
        public double? YMin
        {
            get;
            set;
        }

        public double? YMax
        {
            get;
            set;
        }

        public int? PointCount
        {
            get;
            set;
        }

        public double? Width
        {
            get;
            set;
        }

        public event EventHandler NameChanged;

        private readonly SPDrawingColor _color;
        private SPPointCollection _points;
        private SPPointCollection _buffer;
        private readonly SPCoordSystem _coords;
        private SPChartScreen _screen;
        private bool _visible;
        private string _yFormat;
        private string _name;
    }
}
