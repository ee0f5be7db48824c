/*
 * Holds the view state of a pannable, zoomable line chart and paints it. Resize sets the pixel
 * system `_screen`. Move and Scale turn pointer pixels into unit coordinates with
 * `_screen.FromPoint`, then shift or stretch the `_word` system and clamp its offsets against
 * `GetBounds`. Each of these raises Redraw so host controls repaint. Draw asks every visible line
 * for its points through both systems, keeps the run that crosses the visible width, and strokes
 * it. It then overlays the grid and the vertical tag lines. X conversion and formatting are
 * delegated to the first line in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Charts
{
    public class SPChartScreen
    {
        private const string DEFAULT_FORMAT = "{0:F2}";

        /// <summary>
        /// Raised only through OnRedraw, which Resize, Move, Scale, AddLine and RemoveLine call;
        /// tag changes, ResetScale and Accept do not raise it.
        /// </summary>
        public event EventHandler Redraw;

        private readonly SPChart _chart;
        /// <summary>
        /// Pixel mapping filled in by Resize; until then its Width and Heigth are 0 and Draw paints
        /// nothing.
        /// </summary>
        private readonly SPCoordSystem _screen;
        /// <summary>
        /// Pan offset (X, Y) and zoom (Sx, Sy) applied to data before `_screen`; Move and Scale
        /// keep Sx and Sy at 1 or more and X and Y at 0 or more.
        /// </summary>
        private readonly SPCoordSystem _word;
        private readonly List<SPChartLine> _lines;
        private string _xFormat;
        private readonly SPDrawingColor _axisColor;
        /// <summary>
        /// Pixel spacing of the grid lines; SPScreenXAxis reads the same value through AxisStep, so
        /// its ticks line up with the grid.
        /// </summary>
        private double _axisStep;
        private readonly List<SPChartTag> _tags;
        private readonly SPDrawingColor _tagsColor;

        public bool CompressPoints { get; set; }
        public bool ShowRenderStat { get; set; }

        public SPChartScreen(SPChart chart)
        {
            _chart = chart;
            _lines = new List<SPChartLine>();
            _screen = new SPCoordSystem();
            _word = new SPCoordSystem();
            _xFormat = DEFAULT_FORMAT;
            _axisColor = new SPDrawingColor(Colors.White, 0.5, DashStyles.DashDot);
            _axisStep = 100;
            _tags = new List<SPChartTag>();
            _tagsColor = new SPDrawingColor(Colors.Green, 4, DashStyles.Dash);
            CompressPoints = true;
            ShowRenderStat = false;
        }

        /// <summary>
        /// With width 600 and height 400, `ToPoint` maps unit point (0, 0) to pixel (0, 400) and
        /// (1, 1) to (600, 0), so Y grows upward and the unit square fills the control.
        /// </summary>
        public void Resize(double width, double height)
        {
            _screen.X = 0;
            _screen.Y = -height;
            _screen.Width = width;
            _screen.Heigth = height;
            _screen.Sx = width;
            _screen.Sy = -height;

            OnRedraw();
        }

        public void Move(Point from, Point to)
        {
            // Both pixel points become unit coordinates; on a 600-wide screen a 60 px drag to the
            // right gives `from.X - to.X = -0.1`, so X drops by 0.1 and the content follows the
            // pointer.
            from = _screen.FromPoint(from);
            to = _screen.FromPoint(to);

            _word.X += from.X - to.X;
            _word.Y += from.Y - to.Y;

            var b = GetBounds();
            // The offset is kept at 0 or more, and below the bounds' width by at least 1 while the
            // bounds are not empty, so the view cannot scroll past the data.
            if (_word.X < 0) _word.X = 0;
            if (!b.IsEmpty && b.Width - _word.X < 1) _word.X = b.Width - 1;
            if (_word.Y < 0) _word.Y = 0;
            if (!b.IsEmpty && b.Height - _word.Y < 1) _word.Y = b.Height - 1;

            OnRedraw();
        }

        /// <summary>
        /// Restores the unzoomed, unpanned view; no Redraw is raised here, so the host must repaint
        /// itself.
        /// </summary>
        public void ResetScale()
        {
            _word.Sx = 1;
            _word.Sy = 1;
            _word.X = 0;
            _word.Y = 0;
        }

        private bool IsInvalidDouble(double d)
        {
            return double.IsNaN(d) || double.IsNegativeInfinity(d) || double.IsPositiveInfinity(d) || double.IsInfinity(d);
        }

        public void Scale(double scaleX, double scaleY, Point center, bool xOnly)
        {
            // Zooms about the pointer: a data point u shows at `u*Sx - X`, and choosing `X' = X +
            // (c + X)*(s - 1)` keeps the point under c fixed. With c = 0.5, X = 0, Sx = 1 and s =
            // 2, X' becomes 0.5 and u = 0.5 still lands on 0.5.
            center = _screen.FromPoint(center);

            var dx = (center.X + _word.X) * (scaleX - 1);
            var nsx = _word.Sx * scaleX;
            var nx = _word.X + dx;

            var dy = (center.Y + _word.Y) * (scaleY - 1);
            var nsy = _word.Sy * scaleY;
            var ny = _word.Y + dy;

            // A zoom step that overflows or yields NaN is dropped entirely, leaving the view
            // unchanged.
            if (IsInvalidDouble(nsx) ||
                IsInvalidDouble(nx) ||
                IsInvalidDouble(nsy) ||
                IsInvalidDouble(ny))
            {
                return;
            }

            _word.Sx = nsx;
            _word.X = nx;

            // With xOnly set, the Y values computed above are discarded and only the horizontal
            // zoom applies.
            if (!xOnly)
            {
                _word.Sy = nsy;
                _word.Y = ny;
            }

            // Sx and Sy of at least 1 stop zooming out beyond the initial view; the offsets are
            // then clamped as in Move.
            if (_word.Sx < 1) _word.Sx = 1;
            if (_word.Sy < 1) _word.Sy = 1;
            if (_word.X < 0) _word.X = 0;
            var b = GetBounds();
            if (!b.IsEmpty && b.Width - _word.X < 1) _word.X = b.Width - 1;
            if (_word.Y < 0) _word.Y = 0;
            if (!b.IsEmpty && b.Height - _word.Y < 1) _word.Y = b.Height - 1;


            OnRedraw();
        }

        public SPDrawingStat Draw(DrawingContext dc)
        {
            var stat = new SPDrawingStat();

            // Before the first Resize the screen has no size, so an empty stat is returned.
            if (_screen.Width == 0 || _screen.Heigth == 0)
            {
                return stat;
            }


            var lines = GetVisibleLines();
            foreach (var line in lines)
            {

                var points = line.GetPoints(_word, _screen);

                // Total counts raw points; Zoommed counts the points returned after transformation
                // and optional thinning.
                stat.Total += line.Points.Count;
                stat.Zoommed += points.Length;

                // Starts the run one point before the first point with X >= 0, so the segment
                // entering from the left edge is drawn. For X values [-5, -1, 3, 8] the first X >=
                // 0 is at index 2, so iBegin is 1; -1 (first point already visible) becomes 0.
                int? iBegin = null;
                for (var i = -1; i < points.Length - 1; i++)
                {
                    if (points[i + 1].X >= 0)
                    {
                        iBegin = i;
                        break;
                    }
                }

                // No point reaches X >= 0, so the whole line lies left of the view and is skipped.
                if (!iBegin.HasValue)
                {
                    continue;
                }

                if (iBegin.Value < 0)
                {
                    iBegin = 0;
                }

                // iEnd stops one past the last point within the width, so the segment leaving on
                // the right is drawn. With width 100 and X [-5, -1, 3, 8, 120, 200], iBegin is 1
                // and iEnd ends at 4, the point at 120.
                int? iEnd = null;
                for (var i = iBegin.Value; i < points.Length; i++)
                {
                    if (!(points[i].X <= _screen.Width))
                    {
                        break;
                    }

                    iEnd = i + 1;
                }

                if (!iEnd.HasValue)
                {
                    continue;
                }

                // Keeps iEnd a valid index when every remaining point fits inside the width.
                if (iEnd.Value >= points.Length)
                {
                    iEnd = points.Length - 1;
                }

                var pathGeometry = new StreamGeometry();

                // The figure is neither filled nor closed, so only the polyline from iBegin to
                // iEnd is stroked; Close must run before drawing to commit the geometry.
                var g = pathGeometry.Open();

                g.BeginFigure(points[iBegin.Value], false, false);

                for (var i = iBegin.Value + 1; i <= iEnd.Value; i++)
                {
                    g.LineTo(points[i], true, false);
                    // Screen counts drawn segments, one per LineTo.
                    stat.Screen++;
                }

                g.Close();




                // A null brush means the geometry is only stroked with the line's pen.
                dc.DrawGeometry(null, line.DrawingColor.Pen, pathGeometry);
            }

            // Рисуем координатную сетку
            {
                // The half-pixel start places thin lines on pixel centres. The grid is painted
                // after the data, so it lies over the lines.
                for (var x = 0.5; x < _screen.Width; x += _axisStep)
                {
                    dc.DrawLine(_axisColor.Pen, new Point(x, 0), new Point(x, _screen.Heigth));
                }

                for (var y = 0.5; y < _screen.Heigth; y += _axisStep)
                {
                    // Rows are measured from the bottom edge, matching the upward Y of the screen
                    // mapping.
                    dc.DrawLine(_axisColor.Pen, new Point(0, _screen.Heigth - y), new Point(_screen.Width, _screen.Heigth - y));

                }
            }

            // Рисуем вертикальные линии

            foreach (var tag in _tags)
            {
                // A tag's X is in data units and goes through the first line's conversion, so with
                // no lines every tag is drawn at 0.
                var x = GetScreenX(tag.X);
                dc.DrawLine(_tagsColor.Pen, new Point(x, 0), new Point(x, _screen.Heigth));
            }

            return stat;


        }

        /// <summary>
        /// Hit-tests only along X. The tolerance is the tag pen thickness, but at least 10 px: with
        /// thickness 4, a tag at pixel 200 matches point.X from 190 to 210. The first match in
        /// insertion order wins.
        /// </summary>
        public SPChartTag GetTag(Point point)
        {
            var x = point.X;
            var t = _tagsColor.Thickness;
            if (t < 10)
            {
                t = 10;
            }
            foreach (var item in _tags)
            {
                if (Math.Abs(GetScreenX(item.X) - x) <= t)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Tags are kept in insertion order; adding or removing one does not raise Redraw.
        /// </summary>
        public SPChartTag AddTag(double x, string text)
        {
            var tag = new SPChartTag(x, text);
            _tags.Add(tag);
            return tag;
        }

        public int TagIndex(SPChartTag tag)
        {
            return _tags.IndexOf(tag);
        }

        public void RemoveTag(SPChartTag tag)
        {
            _tags.Remove(tag);
        }

        /// <summary>
        /// The line gets its back-reference to this screen before it joins the list.
        /// </summary>
        public void AddLine(SPChartLine line)
        {
            line.Screen = this;
            _lines.Add(line);
            OnRedraw();
        }

        public void RemoveLine(SPChartLine line)
        {
            _lines.Remove(line);
            OnRedraw();
        }

        /// <summary>
        /// The first line in the list decides the conversion even when it is hidden; with no lines
        /// these helpers return 0 or an empty string.
        /// </summary>
        public double GetX(double x)
        {
            if (_lines.Count == 0) return 0;
            return _lines[0].GetX(x);
        }

        public double GetScreenX(double x)
        {
            if (_lines.Count == 0) return 0;
            return _lines[0].GetScreenX(x);
        }

        public string GetXFormated(double x)
        {
            if (_lines.Count == 0) return string.Empty;
            return _lines[0].GetXFormated(x);
        }

        /// <summary>
        /// This is the union of the bounds of the visible lines in world coordinates. With none
        /// visible it is Rect.Empty, whose Width and Height are negative infinity, so the pan
        /// and zoom clamps skip their upper limits.
        /// </summary>
        public Rect GetBounds()
        {
            var lines = GetVisibleLines();
            if (lines.Count > 0)
            {
                var bounds = lines[0].GetBounds(_word);

                for (var i = 1; i < lines.Count; i++)
                {
                    bounds.Union(lines[i].GetBounds(_word));
                }

                return bounds;
            }

            return Rect.Empty;
        }

        public List<SPChartLine> GetVisibleLines()
        {
            return _lines.Where(l => l.Visible).ToList();
        }

        public void Accept()
        {

            // Finds the common X range over every line's Buffer, hidden ones included, and hands
            // it to each line's Accept. If no buffer holds points, double.MaxValue and
            // double.MinValue are passed unchanged.
            double minX = double.MaxValue;
            double maxX = double.MinValue;

            foreach (var line in _lines)
            {
                if (line.Buffer.Count > 0)
                {
                    if (minX > line.Buffer.Min.X)
                    {
                        minX = line.Buffer.Min.X;
                    }

                    if (maxX < line.Buffer.Max.X)
                    {
                        maxX = line.Buffer.Max.X;
                    }
                }
            }

            foreach (var line in _lines)
            {
                line.Accept(minX, maxX);
            }

        }

        public virtual void OnRedraw()
        {
            Redraw?.Invoke(this, EventArgs.Empty);
        }


        public SPChart Chart => _chart;
        public string XFormat { get => _xFormat; set => _xFormat = value; }
        /// <summary>
        /// Returns the live list; adding to it directly skips AddLine's Screen assignment and
        /// redraw.
        /// </summary>
        public List<SPChartLine> Lines => _lines;
        public SPCoordSystem ScreenCoords => _screen;
        public SPCoordSystem WordCoords => _word;
        public SPDrawingColor AxisColor => _axisColor;
        public SPDrawingColor TagsColor => _tagsColor;

        public double AxisStep { get => _axisStep; set => _axisStep = value; }
    }

    /// <summary>
    /// A vertical marker at a data X that cannot change after construction; only its Text can be
    /// edited.
    /// </summary>
    public class SPChartTag
    {
        private readonly double _x;
        private string _text;

        public SPChartTag(double x, string text = "")
        {
            _x = x;
            _text = text;
        }

        public double X => _x;
        public string Text { get => _text; set => _text = value; }
    }

    /// <summary>
    /// A scale-then-offset transform, `ToPoint(p) = p*S - offset`, with FromPoint as its inverse;
    /// Width and Heigth are only carried along for size checks and ToRect.
    /// </summary>
    public class SPCoordSystem
    {
        private double _x;
        private double _y;
        private double _width;
        private double _heigth;
        private double _sx;
        private double _sy;



        public SPCoordSystem()
        {
            _x = 0;
            _y = 0;
            _sx = 1;
            _sy = 1;
            _width = 0;
            _heigth = 0;
        }

        /// <summary>
        /// Appends `system` after this transform: `(p*s1 - x1)*s2 - x2 = p*(s1*s2) - (x1*s2 + x2)`,
        /// so combining A then B means A is applied first.
        /// </summary>
        public void Combain(SPCoordSystem system)
        {
            _sx *= system._sx;
            _x = _x * system._sx + system._x;
            _sy *= system._sy;
            _y = _y * system._sy + system._y;
        }

        public double X { get => _x; set => _x = value; }
        public double Y { get => _y; set => _y = value; }
        public double Width { get => _width; set => _width = value; }
        public double Heigth { get => _heigth; set => _heigth = value; }
        public double Sx { get => _sx; set => _sx = value; }
        public double Sy { get => _sy; set => _sy = value; }

        public Point ToPoint(Point point)
        {
            return new Point(point.X * _sx - _x, point.Y * _sy - _y);
        }

        public Point FromPoint(Point point)
        {
            return new Point((point.X + _x) / _sx, (point.Y + _y) / _sy);
        }

        public Point[] ToPoints(IEnumerable<Point> points)
        {
            return points.Select(ToPoint).ToArray();
        }

        public Point[] FromPoints(IEnumerable<Point> points)
        {
            return points.Select(FromPoint).ToArray();
        }

        /// <summary>
        /// With zero set, the rectangle starts at the origin instead of at the offsets.
        /// </summary>
        public Rect ToRect(bool zero = false) => new Rect(zero ? 0 : _x, zero ? 0 : _y, _width, _heigth);

    }

    /// <summary>
    /// Wraps a color, thickness and optional dash style in a frozen brush and pen ready for
    /// drawing.
    /// </summary>
    public class SPDrawingColor
    {
        private Color _value;
        private Brush _brush;
        private Pen _pen;
        private double _thickness;
        private DashStyle _dashStyle;

        public SPDrawingColor(Color value, double thickness, DashStyle dashStyle = null)
        {
            _value = value;
            _thickness = thickness;
            _dashStyle = dashStyle;
            Update();
        }

        /// <summary>
        /// The brush and pen are rebuilt rather than edited because frozen objects cannot change;
        /// freezing also lets them be used from threads other than the one that created them.
        /// </summary>
        private void Update()
        {
            _brush = new SolidColorBrush(_value);
            _brush.Freeze();
            _pen = new Pen(Brush, Thickness);

            if ((object)_dashStyle != null)
            {
                _pen.DashStyle = _dashStyle;
            }

            _pen.Freeze();
        }

        /// <summary>
        /// Setting an equal value keeps the existing objects; the dash style can only be set in the
        /// constructor.
        /// </summary>
        public Color Value { get => _value; set { if (_value != value) { _value = value; Update(); } } }
        public double Thickness { get => _thickness; set { if (_thickness != value) { _thickness = value; Update(); } } }
        public Brush Brush => _brush;
        public Pen Pen => _pen;
    }

    /// <summary>
    /// Per-frame counters from SPChartScreen.Draw: Total raw points, Zoommed transformed points,
    /// Screen stroked segments.
    /// </summary>
    public class SPDrawingStat
    {
        public int Total { get; set; }
        public int Zoommed { get; set; }
        public int Screen { get; set; }

        public override string ToString()
        {
            return string.Format("draw={0}; zoom={1}; total={2};", Screen, Zoommed, Total);
        }
    }
}
