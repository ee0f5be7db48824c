/*
 * Describes an axis-aligned scale-then-offset transform, screen = p * S - offset, with an optional
 * size. ToPoint applies it, FromPoint inverts it, and Combain composes it with another system so
 * that the result equals applying this one first and then the other. ChartScreen keeps one for pan
 * and zoom and one for pixels, and PointCollection.GetPoints folds them into one through Combain,
 * starting from identity.
 */
namespace DalbeDex.UI.Controls.Charts {
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    //坐标系
    public class CoordSystem {
        double _x, _y, _width, _heigth;
        double _sx, _sy;

        public CoordSystem() {
            _x = 0;
            _y = 0;
            _sx = 1;
            _sy = 1;
            _width = 0;
            _heigth = 0;
        }

        /// <summary>
        /// Composition: (p*Sx - X)*s2 - x2 = p*(Sx*s2) - (X*s2 + x2). Example: Sx 2, X 1 combined
        /// with Sx 800, X 0 gives Sx 1600, X 800.
        /// </summary>
        public void Combain(CoordSystem system) {
            _sx *= system._sx;
            _x = _x * system._sx + system._x;

            _sy *= system._sy;
            _y = _y * system._sy + system._y;
        }

        public Point ToPoint(Point point) {
            return new Point((point.X * _sx) - _x, (point.Y * _sy) - _y);
        }

        /// <summary>
        /// Divides by Sx and Sy, so a zero scale yields infinity or NaN.
        /// </summary>
        public Point FromPoint(Point point) {
            return new Point((point.X + _x) / _sx, (point.Y + _y) / _sy);
        }

        public Point[] ToPoints(IEnumerable<Point> points) {
            return points.Select<Point, Point>(this.ToPoint).ToArray();
        }

        public Point[] FromPoints(IEnumerable<Point> points) {
            return points.Select<Point, Point>(this.FromPoint).ToArray();
        }

        /// <summary>
        /// With zero set the rectangle starts at 0,0; otherwise the offsets give its position.
        /// </summary>
        public Rect ToRect(bool zero = false) {
            return new Rect(zero ? 0 : _x, zero ? 0 : _y, _width, _heigth);
        }

        public double X { get => this._x; set => this._x = value; }
        public double Y { get => this._y; set => this._y = value; }
        public double Width { get => this._width; set => this._width = value; }
        public double Heigth { get => this._heigth; set => this._heigth = value; }
        public double Sx { get => this._sx; set => this._sx = value; }
        public double Sy { get => this._sy; set => this._sy = value; }
    }
}
