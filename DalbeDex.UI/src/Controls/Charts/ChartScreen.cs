/*
 * Keeps a set of chart lines keyed by integers plus tag markers, and the two coordinate systems
 * that turn line data into pixels: _word for pan and zoom, and _screen for the normalised-to-pixel
 * mapping that Resize sets. Move and Scale change _word, clamp it against the visible lines'
 * bounds and raise Redraw for the hosting controls. Both Draw overloads ask each visible line for
 * its points through line.GetPoints(_word, _screen) and stroke them; the WPF overload also draws
 * the grid and the tags. Axis labels and tag positions use the x conversions of the first line.
 */
namespace DalbeDex.UI.Controls.Charts {
    using SharpGL;
    using SharpGL.Enumerations;
    using DalbeDex.Core.Luas;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using Colors = System.Windows.Media.Colors;
    using DashStyles = System.Windows.Media.DashStyles;

    //类图表：显示屏(DrawingContext)
    public class ChartScreen {
        const string DEFAULT_FORMAT = "{0:F2}";

        /// <summary>
        /// Last key handed out by AddLine; keys start at 1 and are never reused within one screen.
        /// </summary>
        int _currentKey;
        /// <summary>
        /// Maps normalised 0..1 chart coordinates to pixels; Resize sets it, and until then its
        /// zero size makes both Draw overloads return early.
        /// </summary>
        readonly CoordSystem _screen;
        /// <summary>
        /// Pan and zoom transform applied to line data before _screen; Scale keeps Sx and Sy at 1
        /// or more, and Move and Scale keep X and Y at 0 or more.
        /// </summary>
        readonly CoordSystem _word;
        readonly Dictionary<int, ChartLine> _lines;
        string _xFormat;
        readonly DrawingColor _axisColor;
        double _axisStep;
        readonly List<ChartTag> _tags;
        readonly DrawingColor _tagsColor;

        public ChartScreen() {
            _lines = new Dictionary<int, ChartLine>();
            _screen = new CoordSystem();
            _word = new CoordSystem();
            _xFormat = DEFAULT_FORMAT;
            _axisColor = new DrawingColor(Colors.White, 0.5, DashStyles.DashDot);
            _axisStep = 100;
            _tags = new List<ChartTag>();
            // Tag pen; its thickness, raised to at least 10, is the hit tolerance in GetTag.
            _tagsColor = new DrawingColor(Colors.Green, 4, DashStyles.Dash);
            this.CompressPoints = true;
            this.ShowRenderStat = false;
        }

        #region callbacks

        /// <summary>
        /// A Y offset of -height with a scale of -height flips the vertical axis: for an 800x600
        /// control, ToPoint maps (0.5, 0.25) to (400, 450), so normalised 0 is the bottom edge.
        /// </summary>
        public void Resize(double width, double height) {
            _screen.X = 0;
            _screen.Y = -height;
            _screen.Width = width;
            _screen.Heigth = height;
            _screen.Sx = width;
            _screen.Sy = -height;

            this.OnRedraw();
        }

        /// <summary>
        /// 从 from 移动到 to
        /// </summary>
        public void Move(Point from, Point to) {
            //将传入的参数转换为世界坐标系中的点坐标
            from = _screen.FromPoint(from);
            // Offsets are in normalised units: dragging 80 px to the right on an 800 px wide
            // control gives from.X - to.X = -0.1, which lowers _word.X by 0.1.
            to = _screen.FromPoint(to);

            //将点的坐标移动
            _word.X += from.X - to.X;
            _word.Y += from.Y - to.Y;
            // Keeps _word.X in 0..bounds.Width - 1 and _word.Y in 0..bounds.Height - 1; with no
            // visible lines the bounds are empty and only the lower limit of 0 applies.
            var bounds = this.GetBounds();
            if (_word.X < 0)
                _word.X = 0;
            if (!bounds.IsEmpty && bounds.Width - _word.X < 1)
                _word.X = bounds.Width - 1;

            if (_word.Y < 0)
                _word.Y = 0;
            if (!bounds.IsEmpty && bounds.Height - _word.Y < 1)
                _word.Y = bounds.Height - 1;

            this.OnRedraw();
        }

        /// <summary>
        /// Returns the world transform to identity without raising Redraw.
        /// </summary>
        public void ResetScale() {
            _word.Sx = 1;
            _word.Sy = 1;
            _word.X = 0;
            _word.Y = 0;
        }

        /// <summary>
        /// True for NaN or either infinity; Scale uses it to drop a zoom step whose result cannot
        /// be represented.
        /// </summary>
        bool IsInvalidDouble(double d) {
            return double.IsNaN(d) || double.IsNegativeInfinity(d) || double.IsPositiveInfinity(d) || double.IsInfinity(d);
        }

        /// <summary>
        /// Multiplies the world scale by scaleX and scaleY while keeping the data under center
        /// fixed on screen: a data point d shows at d*Sx - X, so moving X by (c + X)(k - 1) cancels
        /// the change. Example: Sx 1, X 0, centre 0.5 and k 2 give Sx 2 and X 0.5, and 0.5*2 - 0.5
        /// = 0.5. With xOnly the Y results are computed but discarded.
        /// </summary>
        public void Scale(double scaleX, double scaleY, Point center, bool xOnly) {
            //将点的坐标转换为世界坐标系中的点坐标
            center = _screen.FromPoint(center);

            var dx = (center.X + _word.X) * (scaleX - 1);
            var sx = _word.Sx * scaleX;
            var x = _word.X + dx;
            var dy = (center.Y + _word.Y) * (scaleY - 1);
            var sy = _word.Sy * scaleY;
            var y = _word.Y + dy;

            // Any NaN or infinite result, for example from a huge scale factor overflowing,
            // cancels the whole step without a redraw.
            if (IsInvalidDouble(sx) || IsInvalidDouble(x) || IsInvalidDouble(sy) || IsInvalidDouble(y))
                return;
            _word.Sx = sx;
            _word.X = x;
            if (!xOnly) {
                _word.Sy = sy;
                _word.Y = y;
            }

            // Scales are floored at 1, so zooming out never shows more than the unscaled view.
            if (_word.Sx < 1)
                _word.Sx = 1;
            if (_word.Sy < 1)
                _word.Sy = 1;

            // Same range clamp as Move; GetBounds is called after the new scale is stored, so it
            // is computed with that scale.
            if (_word.X < 0)
                _word.X = 0;
            var bounds = this.GetBounds();
            if (!bounds.IsEmpty && bounds.Width - _word.X < 1)
                _word.X = bounds.Width - 1;

            if (_word.Y < 0)
                _word.Y = 0;
            if (!bounds.IsEmpty && bounds.Height - _word.Y < 1)
                _word.Y = bounds.Height - 1;

            this.OnRedraw();
        }

        #endregion

        #region drawing

        /// <summary>
        /// Renders each visible line as a GL line strip and always returns null, so no statistics
        /// come from this path; axes and tags are not drawn here.
        /// </summary>
        public DrawingStat Draw(OpenGL gl) {
            if (_screen.Width <= 0 || _screen.Heigth <= 0)
                return null;

            var lines = this.GetVisibleLines();
            foreach (var line in lines) {
                var ps = line.GetPoints(_word, _screen);

                // Scaling y by -1 after a -1 translation sends a vertex v to (v.x - 1, 1 - v.y);
                // with vertices sent as p/size*2 in 0..2, pixel (0,0) lands top-left in normalised
                // device space and (Width, Heigth) bottom-right.
                gl.LoadIdentity();
                gl.Scale(1.0f, -1.0f, 1.0f);
                gl.Translate(-1.0f, -1.0f, 0.0f);
                gl.Begin(BeginMode.LineStrip);
                gl.Color(line.Color.Value.R, line.Color.Value.G, line.Color.Value.B, line.Color.Value.A);
                foreach (var p in ps) {
                    gl.Vertex((p.X / _screen.Width) * 2, (p.Y / _screen.Heigth) * 2);
                }
                gl.End();
            }

            return null;
        }

        /// <summary>
        /// Strokes the visible lines with WPF, then the grid and tag lines, filling a DrawingStat:
        /// Total counts stored points, Zoommed the points returned by GetPoints, and Screen the
        /// segments drawn.
        /// </summary>
        public DrawingStat Draw(DrawingContext dc) {
            var stat = new DrawingStat();

            if (_screen.Width == 0 || _screen.Heigth == 0)
                return stat;

            var lines = this.GetVisibleLines();
            foreach (var line in lines) {
                var ps = line.GetPoints(_word, _screen);
                stat.Total += line.Points.Count;
                stat.Zoommed += ps.Length;
                // startIndex is one before the first point at or right of x = 0, so the segment
                // entering from the left edge is still drawn; a line with no such point is
                // skipped.
                int? startIndex = null;
                for (int i = 0; i < ps.Length; i++) {
                    if (ps[i].X >= 0) {
                        startIndex = i - 1;
                        break;
                    }
                }

                if (!startIndex.HasValue)
                    continue;

                if (startIndex < 0)
                    startIndex = 0;

                // endIndex walks right while points lie within the width and ends one past the
                // last such point, so the segment leaving the right edge is drawn too. Example
                // with width 100 and X values -5, 3, 10, 120: startIndex 0, endIndex 3, three
                // segments. If the start point is already past the width, nothing is drawn.
                int? endIndex = null;
                for (int i = startIndex.Value; i < ps.Length; i++) {
                    if (!(ps[i].X <= _screen.Width))
                        break;
                    endIndex = i + 1;
                }

                if (endIndex.HasValue) {
                    // The one-past step runs off the array when every remaining point is on
                    // screen, so it is clamped to the last index.
                    if (endIndex >= ps.Length)
                        endIndex = ps.Length - 1;

                    // One open, unfilled figure per line; Close must be called before the geometry
                    // is drawn.
                    var sg = new StreamGeometry();
                    var sgc = sg.Open();

                    sgc.BeginFigure(ps[startIndex.Value], false, false);
                    for (int i = startIndex.Value + 1; i <= endIndex.Value; i++) {
                        sgc.LineTo(ps[i], true, false);
                        stat.Screen += 1;
                    }
                    sgc.Close();

                    dc.DrawGeometry(null, line.Color.Pen, sg);
                }
            }

            #region 坐标轴

            // Grid lines start at 0.5 px and repeat every AxisStep px, with horizontal ones
            // measured from the bottom; AxisStep must be positive for these loops to end.
            var x = 0.5;
            while (x < _screen.Width) {
                dc.DrawLine(_axisColor.Pen, new Point(x, 0), new Point(x, _screen.Heigth));
                x += this._axisStep;
            }
            var y = 0.5;
            while (y < _screen.Heigth) {
                dc.DrawLine(_axisColor.Pen, new Point(0, _screen.Heigth - y), new Point(_screen.Width, _screen.Heigth - y));
                y += this._axisStep;
            }

            #endregion

            #region 标线

            // Each tag becomes a full-height vertical line at its x converted through GetScreenX,
            // which uses the first line's conversion.
            foreach (var t in _tags) {
                var screenX = this.GetScreenX(t.X);
                dc.DrawLine(_tagsColor.Pen, new Point(screenX, 0), new Point(screenX, _screen.Heigth));
            }
            #endregion

            return stat;
        }

        #endregion

        #region tag

        /// <summary>
        /// Hit-tests tags by horizontal distance only; the tolerance is the tag pen thickness but
        /// at least 10 px, so with the default of 4 a click within 10 px selects the tag. The first
        /// match in insertion order wins, and null means none.
        /// </summary>
        public ChartTag GetTag(Point point) {
            var px = point.X;

            var th = _tagsColor.Thickness < 10 ? 10 : _tagsColor.Thickness;
            foreach (var t in _tags) {
                if (Math.Abs(this.GetScreenX(t.X) - px) <= th)
                    return t;
            }
            return null;
        }

        public ChartTag AddTag(double x, string text) {
            var t = new ChartTag(x, text);
            _tags.Add(t);
            return t;
        }

        public int TagIndex(ChartTag tag) {
            return _tags.IndexOf(tag);
        }

        public void RemoveTag(ChartTag tag) {
            _tags.Remove(tag);
        }

        #endregion

        #region line

        /// <summary>
        /// Creates a line with the next key and returns that key, which every other line method
        /// uses to address it.
        /// </summary>
        public int AddLine(string name, LuaTableWrapper nameSettings, Color color, double thickness) {
            var line = new ChartLine(this, ++_currentKey, color, thickness) { Name = name, NameSettings = nameSettings };
            _lines.Add(line.Key, line);
            return line.Key;
        }

        /// <summary>
        /// Unknown keys are ignored, and no redraw is raised. The line's PointCount is passed as
        /// the cap that PointCollection.Add enforces by trimming its lowest-X points.
        /// </summary>
        public void AddPoint(int key, double x, double y) {
            if (this._lines.ContainsKey(key))
                _lines[key].Buffer.Add(x, y, _lines[key].PointCount);
        }

        public void AddPoints(int key, LuaTableWrapper points) {
            if (this._lines.ContainsKey(key))
                _lines[key].Buffer.Add(points, _lines[key].PointCount);
        }

        /// <summary>
        /// A null key clears every line, otherwise only the matching one; unknown keys are ignored
        /// and no redraw is raised.
        /// </summary>
        public void ClearPoints(int? key = null) {
            if (!key.HasValue) {
                foreach (var line in _lines) {
                    line.Value.Buffer.Clear();
                }
            }
            else {
                if (_lines.ContainsKey(key.Value))
                    _lines[key.Value].Buffer.Clear();
            }
        }

        /// <summary>
        /// A null key means all lines; ShowLine, HideLine and ToggleLine all raise Redraw, even
        /// when the key matches nothing.
        /// </summary>
        public void ShowLine(int? key = null) {
            if (!key.HasValue) {
                foreach (var line in _lines) {
                    line.Value.Visible = true;
                }
            }
            else {
                if (_lines.ContainsKey(key.Value))
                    _lines[key.Value].Visible = true;
            }
            this.OnRedraw();
        }

        public void HideLine(int? key = null) {
            if (!key.HasValue) {
                foreach (var line in _lines) {
                    line.Value.Visible = false;
                }
            }
            else {
                if (_lines.ContainsKey(key.Value))
                    _lines[key.Value].Visible = false;
            }
            this.OnRedraw();
        }

        public void ToggleLine(int? key = null) {
            if (!key.HasValue) {
                foreach (var line in _lines) {
                    line.Value.Visible = !line.Value.Visible;
                }
            }
            else {
                if (_lines.ContainsKey(key.Value))
                    _lines[key.Value].Visible = !_lines[key.Value].Visible;
            }
            this.OnRedraw();
        }

        /// <summary>
        /// GetX, GetScreenX and GetXFormated delegate to whichever line the dictionary enumerates
        /// first, so all x conversions follow that line; with no lines they return 0 or an empty
        /// string.
        /// </summary>
        public double GetX(double x) {
            if (this._lines.Count == 0)
                return 0;
            return this._lines[this._lines.Keys.First()].GetX(x);
        }

        public double GetScreenX(double x) {
            if (this._lines.Count == 0)
                return 0;
            return this._lines[this._lines.Keys.First()].GetScreenX(x);
        }

        public string GetXFormated(double x) {
            if (this._lines.Count == 0)
                return string.Empty;

            return this._lines[this._lines.Keys.First()].GetXFormated(x);
        }

        //获取可显示的发部边框
        public Rect GetBounds() {
            // Union of the visible lines' bounds measured with the world system; Rect.Empty when
            // no line is visible, which Move and Scale treat as no upper limit.
            var visibleLines = this.GetVisibleLines();
            if (visibleLines.Count > 0) {
                var result = visibleLines[0].GetBounds(this._word);
                for (int i = 1; i < visibleLines.Count; i++) {
                    result.Union(visibleLines[i].GetBounds(this._word));
                }

                return result;
            }
            return Rect.Empty;
        }

        public List<ChartLine> GetVisibleLines() {
            var lines = new List<ChartLine>();
            foreach (var line in _lines) {
                if (!line.Value.Visible)
                    continue;

                lines.Add(line.Value);
            }
            return lines;
        }

        /// <summary>
        /// Finds the smallest and largest X across all lines that hold points and passes that
        /// shared range to every line's Accept, empty lines included. If no line has points,
        /// double.MaxValue and double.MinValue are passed unchanged.
        /// </summary>
        public void Accept() {
            //先获取所有的Bounds，获取最小X
            var minX = double.MaxValue;
            var maxX = double.MinValue;
            foreach (var kv in _lines) {
                if (kv.Value.Buffer.Count == 0)
                    continue;

                if (minX > kv.Value.Buffer.Min.X)
                    minX = kv.Value.Buffer.Min.X;

                if (maxX < kv.Value.Buffer.Max.X)
                    maxX = kv.Value.Buffer.Max.X;
            }

            foreach (var kv in _lines) {
                kv.Value.Accept(minX, maxX);
            }
        }

        /// <summary>
        /// Raises Redraw; with no subscribers nothing happens.
        /// </summary>
        protected virtual void OnRedraw() {
            this.Redraw?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        public string XFormat { get => this._xFormat; set => this._xFormat = value; }
        /// <summary>
        /// Coordinate systems and colours are returned by reference, so callers that change them
        /// affect the next draw without a Redraw event.
        /// </summary>
        public Dictionary<int, ChartLine> Lines => _lines;
        public CoordSystem ScreenCoords => _screen;
        public CoordSystem WordCoords => _word;
        public DrawingColor AxisColor => _axisColor;
        public DrawingColor TagsColor => _tagsColor;

        public double AxisStep { get => this._axisStep; set => this._axisStep = value; }
        public bool CompressPoints { get; set; }
        public bool ShowRenderStat { get; set; }

        public event EventHandler Redraw;
    }

    /// <summary>
    /// Marker at a fixed data x with editable text; ChartScreen draws it as a vertical line and
    /// hit-tests it in GetTag.
    /// </summary>
    public class ChartTag {
        readonly double _x;
        string _text;

        public ChartTag(double x, string text = "") {
            _x = x;
            _text = text;
        }

        public double X => _x;
        public string Text { get => _text; set => _text = value; }
    }
}
