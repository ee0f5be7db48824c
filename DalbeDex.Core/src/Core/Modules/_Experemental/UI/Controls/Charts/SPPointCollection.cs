/*
 * Keeps one series' points sorted by X along with running minimum and maximum values, and produces
 * transformed copies for drawing. GetPoints combines the given coordinate systems with Combain and
 * returns either every point or a thinned set. The thinned set is cached in `_compressed` and
 * rebuilt when the scale changes or after Add or Clear empties it. GetPointAt reads back the
 * untransformed point at an index of the last returned array.
 */
using DalbeDex.Core.Luas;
using DalbeDex.Utils;
using System.Collections.Generic;
using System.Windows;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Charts
{
    public class SPPointCollection
    {
        /// <summary>
        /// Minimum distance, in transformed units (pixels once the screen system is included),
        /// between consecutive kept points.
        /// </summary>
        private const double DEFAULT_QUALITY = 10.0;

        /// <summary>
        /// Keeps the first point, then each point farther than DEFAULT_QUALITY from the last kept
        /// one. For transformed X 0, 4, 9, 12, 30 on one level, it keeps 0, 12 and 30; the final
        /// point is kept only if it too is far enough away.
        /// </summary>
        private static List<Point> GetSimpleZoomed(SPCoordSystem system, List<Point> rawPoints, List<Point> rawZoomed)
        {
            // rawZoomed is filled with the untransformed source points at the same indices as the
            // returned pixel points. This lets GetPointAt map a drawn point back to raw data.
            rawZoomed.Clear();
            var zoomed = new List<Point>();
            var points = system.ToPoints(rawPoints);

            for (var i = 0; i < points.Length; i++)
            {
                var point = points[i];

                if (zoomed.Count == 0)
                {
                    zoomed.Add(point);
                    rawZoomed.Add(rawPoints[i]);
                }
                else
                {
                    var last = zoomed[zoomed.Count - 1];
                    var dx = point.X - last.X;
                    var dy = point.Y - last.Y;

                    var line = System.Math.Sqrt((dx * dx) + (dy * dy));

                    if (line > DEFAULT_QUALITY)
                    {
                        zoomed.Add(point);
                        rawZoomed.Add(rawPoints[i]);
                    }
                }
            }

            return zoomed;
        }

        /// <summary>
        /// Transforms every point and mirrors every raw point into rawZoomed, with no thinning.
        /// </summary>
        private static List<Point> GetRawZoomed(SPCoordSystem system, List<Point> rawPoints, List<Point> rawZoomed)
        {
            rawZoomed.Clear();
            var zoomed = new List<Point>();
            var points = system.ToPoints(rawPoints);

            for (var i = 0; i < points.Length; i++)
            {
                var point = points[i];

                zoomed.Add(point);
                rawZoomed.Add(rawPoints[i]);
            }

            return zoomed;
        }


        /// <summary>
        /// Douglas-Peucker style thinning. The stack holds index pairs pushed as a then b and
        /// popped as b then a. Each span finds its kept interior point with the largest
        /// PerpendicularDistance; at DPFT or more, the span splits at that point, otherwise its
        /// interior is marked dropped.
        /// </summary>
        private static List<Point> GetDouglasPeuckerZoomed(SPCoordSystem system, List<Point> rawPoints, List<Point> rawZoomed)
        {
            rawZoomed.Clear();
            var zoomed = new List<Point>();
            var points = system.ToPoints(rawPoints);

            var stack = new Stack<int>();
            stack.Push(0);
            stack.Push(points.Length - 1);

            var keep = new bool[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                keep[i] = true;
            }

            double DPFT = 1;

            while (stack.Count > 0)
            {
                var b = stack.Pop();
                var a = stack.Pop();

                var dmax = 0.0;
                var index = a;

                for (var i = ((a) + 1); i < b; i++)
                {
                    if (keep[i])
                    {
                        var d = PerpendicularDistance(points[i], points[a], points[b]);
                        if (d > dmax)
                        {
                            index = i;
                            dmax = d;
                        }
                    }
                }

                if (dmax >= DPFT)
                {
                    stack.Push(a);
                    stack.Push(index);

                    stack.Push(index);
                    stack.Push(b);
                }
                else
                {
                    for (var i = a + 1; i < b; i++)
                    {
                        keep[i] = false;
                    }
                }
            }


            for (var i = 0; i < points.Length - 1; i++)
            {
                if (keep[i])
                {
                    zoomed.Add(points[i]);
                    rawZoomed.Add(rawPoints[i]);
                }
            }

            return zoomed;
        }

        /// <summary>
        /// Returns the height over the side Point1-Point2 as twice the triangle's area divided by
        /// that side's length. When Point1 equals Point2 this is 0/0, i.e. NaN, which never passes
        /// a `d &gt; dmax` test.
        /// </summary>
        private static double PerpendicularDistance(Point Point1, Point Point2, Point Point)
        {
            //Area of triangle
            //Area = |(1/2)(x1y2 + x2y3 + x3y1 - x2y1 - x3y2 - x1y3)|   *Area of triangle
            //Base = v((x1-x2)²+(x1-x2)²)                               *Base of Triangle*
            //Area = .5*Base*H                                          *Solve for height
            //Height = Area/.5/Base
            var area = System.Math.Abs(.5 * (Point1.X * Point2.Y + Point2.X * Point.Y + Point.X * Point1.Y - Point2.X * Point1.Y - Point.X * Point2.Y - Point1.X * Point.Y));
            var bottom = System.Math.Sqrt(System.Math.Pow(Point1.X - Point2.X, 2) + System.Math.Pow(Point1.Y - Point2.Y, 2));

            var height = area / bottom * 2;

            return height;

        }

        /// <summary>
        /// `_points` stays sorted by ascending X; `_compressed` caches the raw points chosen by the
        /// last thinning.
        /// </summary>
        private readonly List<Point> _points;
        private readonly List<Point> _compressed;

        private Point _min;
        private Point _max;
        /// <summary>
        /// Sx and Sy of the combined system used for the cached thinning.
        /// </summary>
        private Point _scale;

        public SPPointCollection()
        {
            _points = new List<Point>();
            _compressed = new List<Point>();
            Clear();
        }

        /// <summary>
        /// Replays each source point through Add without a limit, so order and range are rebuilt
        /// rather than copied.
        /// </summary>
        public void FromPoints(SPPointCollection points)
        {
            Clear();

            for (var i = 0; i < points._points.Count; i++)
            {
                Add(points._points[i].X, points._points[i].Y, null);
            }
        }

        public void Add(double x, double y, int? pointCount)
        {
            // Ищем вставку
            var ic = 0;

            // Scans from the end for the last point with X below x and inserts after it. For [1,
            // 3, 5], adding 4 lands at index 2; adding 0 finds no match and goes first. Increasing
            // X appends after one check, and an equal X is placed before existing equal values.
            for (var i = _points.Count; i > 0; i--)
            {
                if (_points[i - 1].X < x)
                {
                    ic = i;
                    break;
                }
            }

            _points.Insert(ic, new Point(x, y));
            // Any change invalidates the thinned cache.
            _compressed.Clear();

            if (pointCount.HasValue)
            {
                // With a limit, the lowest-X points are dropped until the count fits, and the X
                // range is read from the sorted ends. The Y range is only widened by the new y;
                // removed points do not narrow it.
                while (_points.Count > pointCount.Value)
                {
                    _points.RemoveAt(0);
                }

                _min.X = _points[0].X;
                _max.X = _points[_points.Count - 1].X;

                if (_points.Count == 1 || _min.Y > y)
                {
                    _min.Y = y;
                }

                if (_points.Count == 1 || _max.Y < y)
                {
                    _max.Y = y;
                }
            }
            else
            {
                // The first point sets the whole range; later points only widen it.
                if (_points.Count == 1)
                {
                    _min.X = x;
                    _min.Y = y;
                    _max.X = x;
                    _max.Y = y;
                }
                else
                {
                    if (_min.X > x)
                    {
                        _min.X = x;
                    }

                    if (_min.Y > y)
                    {
                        _min.Y = y;
                    }

                    if (_max.X < x)
                    {
                        _max.X = x;
                    }

                    if (_max.Y < y)
                    {
                        _max.Y = y;
                    }
                }
            }
        }

        public void Add(LuaTableWrapper points, int? pointCount)
        {
            // Each table entry is expected to be a table with x and y values, added in the table's
            // key order under the same limit.
            foreach (var index in points.Keys)
            {
                var point = points[index] as LuaTableWrapper;
                Add(point.GetDouble("x").Value, point.GetDouble("y").Value, pointCount);
            }
        }

        public void Clear()
        {
            _points.Clear();
            _compressed.Clear();
            // An empty collection reports (0, 0) for both Min and Max.
            _min = new Point(0, 0);
            _max = new Point(0, 0);
        }

        public Point[] GetPoints(bool compressPoints, params SPCoordSystem[] systems)
        {
            // With no systems the raw points are returned as an array.
            if (systems.Length == 0)
            {
                return _points.ToArray();
            }

            // Starts from the identity (scale 1, offset 0) and appends each system in argument
            // order.
            var system = new SPCoordSystem();

            for (var i = 0; i < systems.Length; i++)
            {
                system.Combain(systems[i]);
            }

            if (!compressPoints)
            {
                return system.ToPoints(_points);
            }


            // Thinning depends only on scale, since a pure shift keeps distances between points.
            // While Sx and Sy stay the same, the cached raw points are just transformed with the
            // current offsets.
            if (_scale.X != system.Sx || _scale.Y != system.Sy || _compressed.Count == 0)
            {
                _compressed.Clear();
                _scale.X = system.Sx;
                _scale.Y = system.Sy;
                return GetSimpleZoomed(system, _points, _compressed).ToArray();
            }
            else
            {
                return system.ToPoints(_compressed);
            }
        }


        /// <summary>
        /// The index refers to the array last returned by GetPoints with the same compressPoints.
        /// In compressed mode the result depends on the cache from that call; out-of-range indices
        /// give null.
        /// </summary>
        public Point? GetPointAt(bool compressPoints, int index)
        {
            if (compressPoints)
            {

                if (index >= 0 && index < _compressed.Count)
                {
                    return _compressed[index];
                }
            }
            else
            {

                if (index >= 0 && index < _points.Count)
                {
                    return _points[index];
                }
            }

            return null;
        }

        public int Count => _points.Count;
        public Point Min => _min;
        public Point Max => _max;
    }
}
