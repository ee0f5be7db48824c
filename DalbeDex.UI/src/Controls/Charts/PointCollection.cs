/*
 * Stores one line's points sorted by X, tracks their X and Y range, and turns them into screen
 * points through one or more coordinate systems. Add keeps the order by where it inserts and can
 * cap the count by dropping the lowest-X points; every Add or Clear empties the compressed cache.
 * GetPoints composes the systems and, with compression on, keeps only points more than 10
 * transformed units apart, caching the kept raw points per scale so that a pan alone reuses them.
 * GetPointAt reads from that cache or from the raw list.
 */
namespace DalbeDex.UI.Controls.Charts {
    using DalbeDex.Core.Luas;
        using DalbeDex.Utils;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    public class PointCollection {
        const double DEFAULT_QUALITY = 10;
        readonly List<Point> _points;
        readonly List<Point> _compressed;

        Point _min;
        Point _max;
        Point _scale;

        public PointCollection() {
            _points = new List<Point>();
            _compressed = new List<Point>();
            this.Clear();
        }

        /// <summary>
        /// Copies another collection's raw points without a cap; they are re-inserted one by one,
        /// so this collection's range is rebuilt from them.
        /// </summary>
        public void FromPoints(PointCollection points) {
            this.Clear();
            for (int i = 0; i < points._points.Count; i++) {
                this.Add(points._points[i].X, points._points[i].Y, null);
            }
        }

        /// <summary>
        /// Scans from the end for the last point with X below x and inserts after it, so appending
        /// in increasing X stops at once, and a point whose X is already present goes before the
        /// equal ones. Example: X 1, 3, 5 plus x 3 inserts at index 1.
        /// </summary>
        public void Add(double x, double y, int? pointCount) {
            // 按X坐标排序
            int index = 0;
            for (int i = _points.Count; i > 0; i--) {
                if (_points[i - 1].X < x) {
                    index = i;
                    break;
                }
            }

            // Captured before insertion so that the first point seeds the Y range in the capped
            // branch.
            bool isFirst = _points.Count == 0;
            _points.Insert(index, new Point(x, y));
            _compressed.Clear();

            // With a cap, the lowest-X points are dropped until the count fits and the X range is
            // re-read from both ends; the Y range only widens, so dropped points' Y values still
            // count.
            if (pointCount.HasValue) {
                while (_points.Count > pointCount.Value)
                    _points.RemoveAt(0);
                _min.X = _points[0].X;
                _max.X = _points[_points.Count - 1].X;
                if (isFirst || _min.Y > y)
                    _min.Y = y;
                if (isFirst || _max.Y < y)
                    _max.Y = y;
            }
            else {
                // Without a cap the range grows point by point, and a single point sets both
                // corners.
                if (_points.Count == 1) {
                    _min.X = x;
                    _min.Y = y;
                    _max.X = x;
                    _max.Y = y;
                }
                else {
                    if (_min.X > x)
                        _min.X = x;
                    if (_min.Y > y)
                        _min.Y = y;
                    if (_max.X < x)
                        _max.X = x;
                    if (_max.Y < y)
                        _max.Y = y;
                }
            }
        }

        /// <summary>
        /// Reads each entry as a table with x and y fields and adds it with the same cap.
        /// </summary>
        public void Add(LuaTableWrapper points, int? pointCount) {
            foreach (var key in points.Keys) {
                var p = points[key] as LuaTableWrapper;
                this.Add(p.GetDouble("x").Value, p.GetDouble("y").Value, pointCount);
            }
        }

        /// <summary>
        /// Resets the range to (0,0) rather than to an empty state.
        /// </summary>
        public void Clear() {
            _points.Clear();
            _compressed.Clear();
            _min = new Point(0, 0);
            _max = new Point(0, 0);
        }

        #region

        /// <summary>
        /// 获取压缩的点，若不需要压缩，则返回原始点
        /// </summary>
        public Point[] GetPoints(bool compressPoints, params CoordSystem[] systems) {
            // With no systems the result is a raw copy; otherwise the systems are composed in
            // order, the first applied first, from an identity start.
            if (systems.Length == 0)
                return _points.ToArray();

            var system = new CoordSystem();
            for (int i = 0; i < systems.Length; i++) {
                system.Combain(systems[i]);
            }

            if (!compressPoints)
                return system.ToPoints(_points);

            // The cache key is only the composed scale: translation does not change the distances
            // between points, so a pan reuses the kept points, while a new scale or an empty cache
            // rebuilds them. The cache holds raw points, which are transformed again on each call.
            if (_scale.X != system.Sx || _scale.Y != system.Sy || _compressed.Count == 0) {
                _compressed.Clear();
                _scale.X = system.Sx; _scale.Y = system.Sy;
                return GetSimpleZoomed(system, _points, _compressed).ToArray();
            }
            return system.ToPoints(_compressed);
        }

        /// <summary>
        /// With compressPoints the index refers to the cached compressed points, in raw
        /// coordinates; out-of-range indices give null.
        /// </summary>
        public Point? GetPointAt(bool compressPoints, int index) {
            if (compressPoints) {
                if (index >= 0 && index < _compressed.Count)
                    return _compressed[index];
            }
            else {
                if (index >= 0 && index < _points.Count)
                    return _points[index];
            }
            return null;
        }

        /// <summary>
        /// Greedy thinning: keeps the first point, then each point more than DEFAULT_QUALITY (10)
        /// transformed units from the last kept one. Example: transformed X 0, 4, 8, 12, 30 on one
        /// row keeps 0, 12 and 30. Kept raw points go into rowZoomed in step with the returned
        /// transformed ones.
        /// </summary>
        static List<Point> GetSimpleZoomed(CoordSystem system, List<Point> rowPoints, List<Point> rowZoomed) {
            rowZoomed.Clear();

            var compressedPoints = new List<Point>();
            //先要把原始的点都转换为压缩的点
            var visiblePoints = system.ToPoints(rowPoints);

            for (int i = 0; i < visiblePoints.Length; i++) {
                var vp = visiblePoints[i];
                if (compressedPoints.Count == 0) {
                    compressedPoints.Add(vp);
                    rowZoomed.Add(rowPoints[i]);
                    continue;
                }

                var lasted = compressedPoints[compressedPoints.Count - 1];
                var px = vp.X - lasted.X;
                var py = vp.Y - lasted.Y;
                var d = Math.Sqrt(px * px + py * py);
                if (d > DEFAULT_QUALITY) {
                    compressedPoints.Add(vp);
                    rowZoomed.Add(rowPoints[i]);
                }
            }

            return compressedPoints;
        }

        /// <summary>
        /// Same outputs as GetSimpleZoomed without any reduction: every point is transformed and
        /// every raw point copied.
        /// </summary>
        static List<Point> GetRowZoomed(CoordSystem system, List<Point> rowPoints, List<Point> rowZoomed) {
            rowZoomed.Clear();

            var compressedPoints = new List<Point>();
            //先要把原始的点都转换为压缩的点
            var visiblePoints = system.ToPoints(rowPoints);

            for (int i = 0; i < visiblePoints.Length; i++) {
                var vp = visiblePoints[i];
                compressedPoints.Add(vp);
                rowZoomed.Add(rowPoints[i]);
            }

            return compressedPoints;
        }

        /// <summary>
        /// Iterative Douglas-Peucker over the transformed points with epsilon 1. The stack holds
        /// index pairs pushed first then last, so they pop as last then first. A span whose
        /// farthest still-kept interior point is at least epsilon away is split there; otherwise
        /// its interior is marked dropped. removeFlags true means the point is kept.
        /// </summary>
        static List<Point> GetDouglasPeuckerZoomed(CoordSystem system, List<Point> rowPoints, List<Point> rowZoomed) {
            rowZoomed.Clear();

            var compressedPoints = new List<Point>();
            //先要把原始的点都转换为压缩的点
            var visiblePoints = system.ToPoints(rowPoints);
            var stack = new Stack<int>();
            stack.Push(0);
            stack.Push(visiblePoints.Length - 1);
            var removeFlags = new bool[visiblePoints.Length];
            for (int i = 0; i < visiblePoints.Length; i++) {
                removeFlags[i] = true;
            }
            var epsilon = 1.0;
            while (stack.Count > 0) {
                var last = stack.Pop();
                var first = stack.Pop();

                // Find the point with the maximum distance from line between start and end
                var maxDistance = 0.0;
                var index = first;
                for (var i = first + 1; i < last; i++) {
                    // Points already dropped by an earlier span are not measured.
                    if (!removeFlags[i])
                        continue;

                    var dist = PerpendicularDistance(visiblePoints[i], visiblePoints[first], visiblePoints[last]);
                    if (dist > maxDistance) {
                        index = i;
                        maxDistance = dist;
                    }
                }

                if (maxDistance >= epsilon) {
                    //push to the stack for further reduction
                    stack.Push(first);
                    stack.Push(index);

                    stack.Push(index);
                    stack.Push(last);
                }
                else {
                    for (var i = first + 1; i < last; i++)
                        removeFlags[i] = false;
                }
            }

            for (int i = 0; i < visiblePoints.Length - 1; i++) {
                if (!removeFlags[i])
                    continue;

                compressedPoints.Add(visiblePoints[i]);
                rowZoomed.Add(rowPoints[i]);
            }

            return compressedPoints;
        }

        /// <summary>
        /// Returns the height of the triangle over the base between the first two points, which is
        /// the third point's distance to the line through the first two; a zero-length base divides
        /// zero by zero and gives NaN.
        /// </summary>
        private static double PerpendicularDistance(Point Point1, Point Point2, Point Point) {
            //Area = |(1/2)(x1y2 + x2y3 + x3y1 - x2y1 - x3y2 - x1y3)|   *Area of triangle
            //Base = v((x1-x2)²+(x1-x2)²)                               *Base of Triangle*
            //Area = .5*Base*H                                          *Solve for height
            //Height = Area/.5/Base

            double area = Math.Abs(.5 * (Point1.X * Point2.Y + Point2.X * Point.Y + Point.X * Point1.Y - Point2.X * Point1.Y - Point.X * Point2.Y - Point1.X * Point.Y));
            double bottom = Math.Sqrt(Math.Pow(Point1.X - Point2.X, 2) + Math.Pow(Point1.Y - Point2.Y, 2));
            return area / bottom * 2;
        }

        #endregion

        public int Count => _points.Count;
        /// <summary>
        /// Min and Max are the tracked corners of the range, (0,0) when empty.
        /// </summary>
        public Point Min => _min;
        public Point Max => _max;
    }
}
