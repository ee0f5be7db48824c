/*
 * Hosts the SharpGL-based chart: a canvas, an overlay, an X axis and per-line Y axes share one
 * ChartScreen, which the public methods fill with lines and points. Callers then use Accept to
 * apply them and redraw on the UI thread. The mouse handlers use the same drag model as
 * ChartControl: left-drag zooms to a box, right-drag pans in steps of at least MOVE_QUALITY
 * pixels, and the wheel zooms around the pointer. There is no tag editing here, and line settings
 * are limited to name, colour, thickness and Y format.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using SharpGL;
using SharpGL.SceneGraph;
using SharpGL.WPF;

using DalbeDex.Core.Luas;
using DalbeDex.Platforms;

using NLua;

namespace DalbeDex.UI.Controls.Charts
{
    public partial class ChartGLControl : UserControl
    {
        /// <summary>
        /// Minimum pointer travel in pixels before a pan step is applied. Shorter moves accumulate.
        /// </summary>
        private const double MOVE_QUALITY = 5;

        /// <summary>
        /// Set while a button is held and null otherwise. The move handler uses this to choose
        /// between hover and drag.
        /// </summary>
        private Point? _prev;
        private Point? _selectionStart;
        private Point? _line;

        private readonly ChartScreen _screen;

        public ChartGLControl()
        {
            _screen = new ChartScreen();

            // The named children only exist after InitializeComponent, so the shared screen is
            // assigned to them afterwards.
            InitializeComponent();

            canvas.Screen = _screen;
            action.Screen = _screen;
            xAxis.Screen = _screen;
        }

        public int AddLine(string name, LuaTableWrapper nameSettings, Color color, double thickness, string yFormat = null)
        {
            var handle = _screen.AddLine(name, nameSettings, color, thickness);
            var chartLine = _screen.Lines[handle];
            // An empty or null format leaves the line's default Y format.
            if (!string.IsNullOrEmpty(yFormat))
                chartLine.YFormat = yFormat;

            var axis = new ScreenYAxis();
            axis.Line = chartLine;
            // Axes are added in line-creation order. UpdateYAxles relies on that order to pair
            // each axis with its line.
            yAxles.Children.Add(axis);
            return handle;
        }
        public void UpdateLine(int lineHandle, string name, LuaTableWrapper nameSettings, Color? color, double? thickness, string yFormat)
        {
            // Unknown handles are ignored, and null arguments keep current values.
            if (!_screen.Lines.ContainsKey(lineHandle))
                return;
            var line = _screen.Lines[lineHandle];
            if (name != null)
                line.Name = name;
            if (nameSettings != null)
                line.NameSettings = nameSettings;
            if (color.HasValue)
                line.Color.Value = color.Value;
            if (thickness.HasValue)
                line.Color.Thickness = thickness.Value;
            if (yFormat != null)
                line.YFormat = yFormat;

            // Invoke is synchronous and runs on the UI thread, so script threads can call this
            // safely but wait for the redraw.
            Dispatcher.Invoke(new Action(Render));
        }
        public void AddPoint(int key, double x, double y)
        {
            _screen.AddPoint(key, x, y);
        }
        public void ClearPoints(int key)
        {
            _screen.ClearPoints(key);
        }
        public void SetXFormat(string xFormat)
        {
            _screen.XFormat = xFormat;
        }
        public void ShowLine(int key)
        {
            _screen.ShowLine(key);
            UpdateYAxles();
        }
        public void HideLine(int key)
        {
            _screen.HideLine(key);
            UpdateYAxles();
        }
        public void ToggleLine(int key)
        {
            _screen.ToggleLine(key);
            UpdateYAxles();
        }
        public void UpdateTextSettings(Platform platform)
        {
            // Names are re-resolved only for lines that carry NameSettings. Lines with a literal
            // name keep it.
            Dispatcher.Invoke(new Action(() =>
            {
                foreach (var item in _screen.Lines)
                {
                    if (item.Value.NameSettings == null)
                        continue;
                    item.Value.Name = platform.Resources.GetString(item.Value.NameSettings);
                }
                Render();
            }));
        }
        public void Accept()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                _screen.Accept();
                Render();
            }));
        }

        public void ShowDrawStat(bool value)
        {
            // The flag is set on the UI thread, and the redraw shows or hides the statistics right
            // away.
            Dispatcher.Invoke(new Action(() =>
            {
                canvas.ShowDrawStat = value;
                Render();
            }));
        }

        /// <summary>
        /// The overlay and canvas redraw immediately. The axes are only invalidated and repaint on
        /// the next layout pass.
        /// </summary>
        private void Render()
        {
            action.Render();
            canvas.Render();
            xAxis.InvalidateVisual();
            for (int i = 0; i < yAxles.Children.Count; i++)
            {
                yAxles.Children[i].InvalidateVisual();
            }
        }

        public DrawingColor AxisColor => _screen.AxisColor;
        public DrawingColor ActionLineColor => action.LineColor;
        public DrawingColor ActionFillColor => action.FillColor;
        public double AxisStep
        {
            get { return _screen.AxisStep; }
            set { _screen.AxisStep = value; }
        }

        private void UpdateYAxles()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Walks Lines and yAxles.Children in parallel by position, which assumes both were
                // built in the same order by AddLine.
                int i = 0;
                foreach (var item in _screen.Lines)
                {
                    yAxles.Children[i].Visibility = item.Value.Visible ? Visibility.Visible : Visibility.Collapsed;
                    i++;
                }
                Render();
            }));
        }

        //Events
        private void Container_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Every press starts a drag, and capture keeps the move and up events coming while the
            // pointer is outside the container.
            container.CaptureMouse();
            _prev = e.GetPosition(container);
            _line = null;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Only the left button records a selection start. Right-button drags pan and never
                // reach the zoom branch on release.
                _selectionStart = _prev;
                Cursor = Cursors.Cross;
            }
            else if (e.RightButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.SizeAll;
            }
            action.Update(_prev, _selectionStart, _line);
        }
        private void Container_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            container.ReleaseMouseCapture();
            if (_selectionStart.HasValue && _prev.HasValue)
            {
                var start = _selectionStart.Value;
                var end = _prev.Value;
                if (start.X != end.X && start.Y != end.Y)
                {
                    // Dragging up and to the left resets the zoom instead of zooming in.
                    if (start.X > end.X && start.Y > end.Y)
                    {
                        _screen.ResetScale();
                    }
                    else
                    {
                        // Rect accepts corners in any order. Boxes smaller than MIN_SELECTION_SIZE
                        // on either side are ignored.
                        var rect = new Rect(start, end);
                        if (rect.Width >= ScreenAction.MIN_SELECTION_SIZE && rect.Height >= ScreenAction.MIN_SELECTION_SIZE)
                        {
                            // The zoom factors use the size of the whole control.
                            var zoomX = ActualWidth / rect.Width;
                            var zoomY = ActualHeight / rect.Height;

                            _screen.Scale(zoomX, zoomY, rect.Location, false);
                            // Moving the box's top-left corner to the origin after scaling makes
                            // the selected region fill the view.
                            _screen.Move(rect.Location, new Point());
                        }
                    }
                    canvas.Render();
                }
            }
            _prev = null;
            _selectionStart = null;
            Cursor = Cursors.Arrow;
            action.Update(_prev, _selectionStart, _line);
            xAxis.InvalidateVisual();
        }
        private void Container_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!_prev.HasValue)
            {
                _line = e.GetPosition(container);
            }
            else
            {
                _line = null;
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    var prev = _prev.Value;
                    _prev = e.GetPosition(container);
                    var next = _prev.Value;
                    var dx = next.X - prev.X;
                    var dy = next.Y - prev.Y;
                    var dist = Math.Sqrt(dx * dx + dy * dy);
                    // Under MOVE_QUALITY, the old point is restored so several small moves add up
                    // to one pan step.
                    if (dist >= MOVE_QUALITY)
                    {
                        _screen.Move(prev, next);
                        canvas.Render();
                        xAxis.InvalidateVisual();
                    }
                    else
                    {
                        _prev = prev;
                    }
                }
                else
                {
                    _prev = e.GetPosition(container);
                }
            }
            action.Update(_prev, _selectionStart, _line);
        }
        private void Container_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel-up scales by 1.1 and wheel-down by 1/1.1, centred on the pointer.
            var koeff = e.Delta < 0 ? 1 / 1.1 : 1.1;
            var center = e.GetPosition(container);
            _screen.Scale(koeff, koeff, center, true);
            canvas.Render();
            action.Render();
            xAxis.InvalidateVisual();
        }
        private void Container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // After resizing, only the canvas is redrawn.
            _screen.Resize(container.ActualWidth, container.ActualHeight);
            canvas.Render();
        }
        private void Container_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears only the hover crosshair. Drag state stays, because capture still routes the
            // drag's events here.
            _line = null;
            action.Update(_prev, _selectionStart, _line);
        }
    }
}
