/*
 * Shows a model read from an OBJ file. The file is parsed into a single mesh, centred, and scaled
 * to fit a cube of size 2. Five transform objects are shared: the two rotations, the scale and the
 * move. Script calls and mouse input both change these objects, and WPF redraws on its own. The
 * corner view cube uses the same two rotation objects, so it turns together with the model but
 * never moves or scales.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// Shows a 3-D model read from a Wavefront OBJ file, fitted into view. The script rotates,
    /// moves and scales it; with UserInput a mouse drag rotates it and the wheel scales it. It can
    /// show the coordinate axes and, in the corner, a view cube that turns with the model.
    /// </summary>
    public class Model3DViewerControl : UserControl
    {
        /// <summary>
        /// Holds the model and, when the axes are on, the axes, so both get the same scale,
        /// rotation and move.
        /// </summary>
        private readonly ModelVisual3D _scene;
        private readonly ModelVisual3D _model;
        private readonly ModelVisual3D _axes;
        private readonly Viewport3D _cube;
        /// <summary>
        /// The same rotation objects are used by the scene and by the view cube. Changing an angle
        /// once turns both.
        /// </summary>
        private readonly AxisAngleRotation3D _rotationX = new AxisAngleRotation3D(new Vector3D(1, 0, 0), 0);
        private readonly AxisAngleRotation3D _rotationY = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);
        private readonly ScaleTransform3D _scale = new ScaleTransform3D(1, 1, 1);
        private readonly TranslateTransform3D _move = new TranslateTransform3D();
        /// <summary>
        /// The last mouse position of a drag in progress, or null when there is no drag.
        /// </summary>
        private Point? _drag;

        public Model3DViewerControl()
        {
            // The group applies its children in order: scale, then turn about X, then turn about
            // Y, then move. The move therefore shifts along the fixed view axes, not along the
            // model's turned axes.
            var transform = new Transform3DGroup();
            transform.Children.Add(_scale);
            transform.Children.Add(new RotateTransform3D(_rotationX));
            transform.Children.Add(new RotateTransform3D(_rotationY));
            transform.Children.Add(_move);

            _model = new ModelVisual3D();
            // Each axis is a thin box centred at 0.75 with length 1.5, so it runs from the origin
            // to 1.5. The model's fitted half-size is 1.
            _axes = new ModelVisual3D { Content = new Model3DGroup { Children = {
                CreateBox(new Point3D(0.75, 0, 0), new Size3D(1.5, 0.02, 0.02), Colors.Red),
                CreateBox(new Point3D(0, 0.75, 0), new Size3D(0.02, 1.5, 0.02), Colors.Green),
                CreateBox(new Point3D(0, 0, 0.75), new Size3D(0.02, 0.02, 1.5), Colors.Blue) } } };
            _scene = new ModelVisual3D { Transform = transform };
            _scene.Children.Add(_model);

            // Each viewport gets its own lights from a new CreateLights call, because one Visual3D
            // cannot have two parents.
            var viewport = new Viewport3D { Camera = CreateCamera(5) };
            viewport.Children.Add(CreateLights());
            viewport.Children.Add(_scene);

            var cubeRotation = new Transform3DGroup();
            cubeRotation.Children.Add(new RotateTransform3D(_rotationX));
            cubeRotation.Children.Add(new RotateTransform3D(_rotationY));
            _cube = new Viewport3D
            {
                Camera = CreateCamera(4),
                Width = 60,
                Height = 60,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                IsHitTestVisible = false,
                Visibility = Visibility.Collapsed
            };
            _cube.Children.Add(CreateLights());
            _cube.Children.Add(new ModelVisual3D { Content = CreateBox(new Point3D(), new Size3D(1, 1, 1), Colors.LightSteelBlue), Transform = cubeRotation });

            // The transparent background makes the whole area hit-testable, so the mouse works
            // over empty space as well as over the model.
            var grid = new Grid { Background = Brushes.Transparent };
            grid.Children.Add(viewport);
            grid.Children.Add(_cube);
            Content = grid;

            // A drag starts only when UserInput is on. MouseMove does not check UserInput, so a
            // drag that has begun goes on until the button is released.
            MouseLeftButtonDown += (s, e) => { if (UserInput) { _drag = e.GetPosition(this); CaptureMouse(); } };
            MouseLeftButtonUp += (s, e) => { _drag = null; ReleaseMouseCapture(); };
            MouseMove += (s, e) =>
            {
                if (_drag == null)
                    return;

                var position = e.GetPosition(this);
                // Pixel deltas are used as degrees. Dragging 10 px right and 4 px down adds 10°
                // around Y and 4° around X.
                Rotate(position.X - _drag.Value.X, position.Y - _drag.Value.Y);
                _drag = position;
            };
            // One notch up multiplies the scale by 1.1 and one notch down divides it by 1.1, so an
            // up notch followed by a down notch gives back the same scale.
            MouseWheel += (s, e) => { if (UserInput) Scale(e.Delta > 0 ? 1.1 : 1 / 1.1); };
        }

        private static Camera CreateCamera(double distance)
        {
            // The camera sits on +Z looking toward the origin, with Y up and a 45° field of view.
            return new PerspectiveCamera(new Point3D(0, 0, distance), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 45);
        }

        private static ModelVisual3D CreateLights()
        {
            return new ModelVisual3D { Content = new Model3DGroup { Children = {
                new AmbientLight(Color.FromRgb(96, 96, 96)),
                new DirectionalLight(Colors.White, new Vector3D(-1, -1, -2)) } } };
        }

        private static GeometryModel3D CreateBox(Point3D center, Size3D size, Color color)
        {
            var mesh = new MeshGeometry3D();

            // Bits 0, 1 and 2 of i pick the sign on X, Y and Z. For example, i = 5 (binary 101)
            // gives the corner (+X, −Y, +Z).
            for (var i = 0; i < 8; i++)
            {
                mesh.Positions.Add(new Point3D(
                    center.X + ((i & 1) == 0 ? -1 : 1) * size.X / 2,
                    center.Y + ((i & 2) == 0 ? -1 : 1) * size.Y / 2,
                    center.Z + ((i & 4) == 0 ? -1 : 1) * size.Z / 2));
            }

            // The 36 indices form 12 triangles, two on each of the six faces.
            foreach (var index in new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 })
                mesh.TriangleIndices.Add(index);

            return new GeometryModel3D(mesh, new DiffuseMaterial(new SolidColorBrush(color)));
        }

        /// <summary>
        /// Reads the vertices and faces of an OBJ file (polygons become triangle fans) and fits the
        /// model into a cube of size 2 around the origin.
        /// </summary>
        private static Model3D ReadObj(string path)
        {
            var vertices = new List<Point3D>();
            var mesh = new MeshGeometry3D();

            foreach (var line in File.ReadLines(path))
            {
                var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

                // Only lines with at least three numbers are read, and any fourth vertex value is
                // ignored. The invariant culture makes "1.5" parse the same on every machine. A
                // bad number throws.
                if (parts.Length > 3 && parts[0] == "v")
                {
                    vertices.Add(new Point3D(
                        double.Parse(parts[1], CultureInfo.InvariantCulture),
                        double.Parse(parts[2], CultureInfo.InvariantCulture),
                        double.Parse(parts[3], CultureInfo.InvariantCulture)));
                }
                else if (parts.Length > 3 && parts[0] == "f")
                {
                    var first = mesh.Positions.Count;

                    for (var i = 1; i < parts.Length; i++)
                    {
                        // Only the vertex index before the first "/" is kept. OBJ indices start at
                        // 1, and a negative index counts back from the last vertex read, so −1
                        // means the last one. An index that does not match a vertex read so far
                        // throws.
                        var index = int.Parse(parts[i].Split('/')[0], CultureInfo.InvariantCulture);
                        // Each face gets its own copies of its positions, and its triangles refer
                        // only to those copies.
                        mesh.Positions.Add(vertices[index > 0 ? index - 1 : vertices.Count + index]);
                    }

                    // A polygon becomes a fan around its first vertex. The quad "f a b c d" gives
                    // the triangles (first, first+1, first+2) and (first, first+2, first+3).
                    for (var i = 2; i < parts.Length - 1; i++)
                    {
                        mesh.TriangleIndices.Add(first);
                        mesh.TriangleIndices.Add(first + i - 1);
                        mesh.TriangleIndices.Add(first + i);
                    }
                }
            }

            var bounds = mesh.Bounds;
            var size = Math.Max(bounds.SizeX, Math.Max(bounds.SizeY, bounds.SizeZ));
            // Example: bounds 10 × 4 × 2 give size 10 and a factor of 0.2. The centre is moved to
            // the origin, and X then spans −1 to 1. A size of 0 keeps the factor at 1 instead of
            // dividing by zero.
            var factor = size > 0 ? 2 / size : 1;
            var fit = new Transform3DGroup();
            fit.Children.Add(new TranslateTransform3D(-bounds.X - bounds.SizeX / 2, -bounds.Y - bounds.SizeY / 2, -bounds.Z - bounds.SizeZ / 2));
            fit.Children.Add(new ScaleTransform3D(factor, factor, factor));

            var material = new DiffuseMaterial(Brushes.LightGray);
            // A back material is set so faces are drawn from both sides, whatever their winding.
            return new GeometryModel3D(mesh, material) { BackMaterial = material, Transform = fit };
        }

        public void Open(string path)
        {
            _model.Content = ReadObj(path);
            // Opening a file resets rotation, move and scale, so the new model starts in its
            // fitted pose.
            Restore();
        }

        /// <summary>
        /// Turns the model by x degrees around the vertical axis and y degrees around the
        /// horizontal one.
        /// </summary>
        public void Rotate(double x, double y)
        {
            _rotationY.Angle += x;
            _rotationX.Angle += y;
        }

        /// <summary>
        /// The move is applied after the rotations, so the offsets are along the screen's X
        /// (right), Y (up) and Z (toward the camera).
        /// </summary>
        public void Move(double x, double y, double z)
        {
            _move.OffsetX += x;
            _move.OffsetY += y;
            _move.OffsetZ += z;
        }

        /// <summary>
        /// The scale is applied first, about the fitted model's centre. Calls multiply, so calling
        /// Scale(2) twice gives ×4.
        /// </summary>
        public void Scale(double s)
        {
            _scale.ScaleX *= s;
            _scale.ScaleY *= s;
            _scale.ScaleZ *= s;
        }

        public void Restore()
        {
            // This also resets the view cube, because the cube shares these rotation objects.
            _rotationX.Angle = _rotationY.Angle = 0;
            _move.OffsetX = _move.OffsetY = _move.OffsetZ = 0;
            _scale.ScaleX = _scale.ScaleY = _scale.ScaleZ = 1;
        }

        public bool CoordinateSystem
        {
            get => _scene.Children.Contains(_axes);
            set
            {
                // The check keeps the axes from being added to the scene twice.
                if (value && !CoordinateSystem)
                    _scene.Children.Add(_axes);
                else if (!value)
                    _scene.Children.Remove(_axes);
            }
        }

        public bool ViewCube
        {
            get => _cube.Visibility == Visibility.Visible;
            // Only visibility changes here. A hidden cube keeps following the rotations.
            set => _cube.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public bool UserInput { get; set; }
    }
}
