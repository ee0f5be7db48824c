/*
 * Hosts an interactive chart made of a plot canvas, a selection/crosshair overlay (action), an X
 * axis and one Y axis panel per line, all drawing from one shared ChartScreen. Callers add lines
 * and points through the public methods, then call Accept to apply the points and redraw on the UI
 * thread. Left-drag selects a zoom box, right-drag pans, and the wheel zooms around the pointer.
 * When Tags is on, a double-click adds, edits or removes a tag and queues the matching Lua
 * callback through Platform. The three nullable point fields carry the drag state between the
 * mouse handlers.
 */
using System;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


using DalbeDex.Core.Luas;
using DalbeDex.Platforms;
using NLua;

namespace DalbeDex.UI.Controls.Charts
{
    public partial class ChartControl : UserControl
    {
        /// <summary>
        /// Smallest pointer travel, in pixels, that triggers a pan step. Smaller movements build up
        /// until they reach this distance.
        /// </summary>
        private const double MOVE_QUALITY = 5;

        /// <summary>
        /// Last pointer position while a button is held. It is null when no button is down, and the
        /// move handler uses that to choose hover mode.
        /// </summary>
        private Point? _prev;
        /// <summary>
        /// Corner where a left-button selection began. It stays null during a right-button pan, so
        /// mouse-up does not zoom.
        /// </summary>
        private Point? _selectionStart;
        /// <summary>
        /// Hover position for the overlay's crosshair. It is cleared whenever a button is down or
        /// the pointer leaves.
        /// </summary>
        private Point? _line;

        private readonly ChartScreen _screen;

        public ChartControl()
        {
            _screen = new ChartScreen();

            // The child controls exist only after InitializeComponent, so they must get the shared
            // screen after this call.
            InitializeComponent();

            canvas.Screen = _screen;
            action.Screen = _screen;
            xAxis.Screen = _screen;
        }

        public void AddTag(double x, string tag)
        {
            _screen.AddTag(x, tag);
        }
        public int AddLine(string name, LuaTableWrapper nameSettings, Color color, double thickness, string yFormat = null, double? yMin = null, double? yMax = null, int? pointCount = null, double? width = null)
        {
            // Only the line and its colour are set here. Each optional argument overrides the
            // line's default only when given, and an empty yFormat is ignored like null.
            var handle = _screen.AddLine(name, nameSettings, color, thickness);
            var chartLine = _screen.Lines[handle];

            if (yMin != null)
                chartLine.YMin = yMin;
            if (yMax != null)
                chartLine.YMax = yMax;
            if (!string.IsNullOrEmpty(yFormat))
                chartLine.YFormat = yFormat;
            if (pointCount != null)
                chartLine.PointCount = pointCount;
            if (width != null)
                chartLine.Width = width;

            // One Y axis is appended per line, in creation order. UpdateYAxles matches these
            // children to lines by position.
            var axis = new ScreenYAxis();
            axis.Line = chartLine;
            yAxles.Children.Add(axis);
            return handle;
        }
        public void UpdateLine(int lineHandle, string name, LuaTableWrapper nameSettings, Color? color, double? thickness, string yFormat, double? yMin = null, double? yMax = null, int? pointCount = null, double? width = null)
        {
            // Unknown handles are ignored. Null arguments leave the current values unchanged.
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
            if (yMin != null)
                line.YMin = yMin;
            if (yMax != null)
                line.YMax = yMax;
            if (pointCount != null)
                line.PointCount = pointCount;
            if (width != null)
                line.Width = width;

            // Dispatcher.Invoke runs the redraw on the UI thread and blocks the caller until it
            // finishes, so this method can be called from a script thread.
            Dispatcher.Invoke((Action)Render);
        }
        /// <summary>
        /// Point, tag and format changes do not redraw by themselves. They become visible on the
        /// next Accept or other render.
        /// </summary>
        public void AddPoint(int key, double x, double y)
        {
            _screen.AddPoint(key, x, y);
        }
        public void AddPoints(int key, LuaTableWrapper points)
        {
            _screen.AddPoints(key, points);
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
            // Lines whose NameSettings is null keep their literal name. All others get their name
            // re-resolved from the platform's resources, for example after a language change.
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

        /// <summary>
        /// Redraws the overlay and canvas directly, and invalidates the X axis and every Y axis so
        /// they repaint on the next layout pass.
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
        public DrawingColor TagsColor => _screen.TagsColor;
        public DrawingColor ActionLineColor => action.LineColor;
        public DrawingColor ActionFillColor => action.FillColor;
        public double AxisStep
        {
            get { return _screen.AxisStep; }
            set { _screen.AxisStep = value; }
        }
        public bool CompressPoints
        {
            get { return _screen.CompressPoints; }
            set { _screen.CompressPoints = value; }
        }
        public bool ShowRenderStat
        {
            get { return _screen.ShowRenderStat; }
            set { _screen.ShowRenderStat = value; }
        }
        /// <summary>
        /// Enables double-click tag editing. The OnTag callbacks are queued through Platform, so
        /// Platform must be set when any of them is.
        /// </summary>
        public bool Tags { get; set; }
        public LuaFunction OnTagAdd { get; set; }
        public LuaFunction OnTagRemove { get; set; }
        public LuaFunction OnTagUpdate { get; set; }

        public Platform Platform { get; set; }

        private void UpdateYAxles()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // Assumes yAxles.Children is in the same order as the enumeration of Lines, which
                // holds while axes are added only by AddLine.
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
            _prev = e.GetPosition(container);
            // A double-click with tags enabled opens the tag dialog instead of starting a drag.
            if (Tags && e.ClickCount == 2 && _prev.HasValue)
            {
                var wnd = new TagWindow();
                var tag = _screen.GetTag(_prev.Value);
                if (tag == null)
                {
                    // The X is converted to a data coordinate before the dialog opens, because the
                    // dialog does not change the click position.
                    var x = _screen.GetX(_prev.Value.X);
                    if (wnd.GetNewTag() == TagWindow.TagResult.Ok)
                    {
                        tag = _screen.AddTag(x, wnd.Text);
                        if (OnTagAdd != null)
                        {
                            Platform.AddAction(() =>
                            {
                                // The event table is built on the platform's side when the action
                                // runs. If NewTable returns null, the callback is skipped.
                                var eventArgs = Platform.NewTable();
                                if (eventArgs != null)
                                {
                                    eventArgs["index"] = _screen.TagIndex(tag);
                                    eventArgs["x"] = tag.X;
                                    eventArgs["text"] = tag.Text;
                                    Platform.AddFunction(OnTagAdd, eventArgs);
                                }
                            });
                        }
                    }
                }
                else
                {
                    // The index is read before the dialog, so a remove callback still reports the
                    // position the tag had before RemoveTag.
                    var index = _screen.TagIndex(tag);
                    switch (wnd.GetTag(tag.Text))
                    {
                        case TagWindow.TagResult.Ok:
                            tag.Text = wnd.Text;
                            if (OnTagUpdate != null)
                            {
                                Platform.AddAction(() =>
                                {
                                    var eventArgs = Platform.NewTable();
                                    if (eventArgs != null)
                                    {
                                        eventArgs["index"] = index;
                                        eventArgs["x"] = tag.X;
                                        eventArgs["text"] = tag.Text;
                                        Platform.AddFunction(OnTagUpdate, eventArgs);
                                    }
                                });
                            }
                            break;
                        case TagWindow.TagResult.Remove:
                            _screen.RemoveTag(tag);
                            if (OnTagRemove != null)
                            {
                                Platform.AddAction(() =>
                                {
                                    var eventArgs = Platform.NewTable();
                                    if (eventArgs != null)
                                    {
                                        eventArgs["index"] = index;
                                        eventArgs["x"] = tag.X;
                                        eventArgs["text"] = tag.Text;
                                        Platform.AddFunction(OnTagRemove, eventArgs);
                                    }
                                });
                            }
                            break;
                    }
                }
                // Clearing _prev keeps the double-click from being treated as the start of a
                // selection or pan by later move or up events.
                _prev = null;
                Focus();
                Render();
            }
            else
            {
                // Capturing the mouse keeps move and up events coming while the pointer is outside
                // the container, so a drag always ends here.
                container.CaptureMouse();
                _line = null;

                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    _selectionStart = _prev;
                    Cursor = Cursors.Cross;
                }
                else if (e.RightButton == MouseButtonState.Pressed)
                {
                    Cursor = Cursors.SizeAll;
                }
                action.Update(_prev, _selectionStart, _line);
            }
        }
        private void Container_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            container.ReleaseMouseCapture();
            // Only a left-button selection reaches this branch. A right-button pan leaves
            // _selectionStart null.
            if (_selectionStart.HasValue && _prev.HasValue)
            {
                var start = _selectionStart.Value;
                var end = _prev.Value;
                if (start.X != end.X && start.Y != end.Y)
                {
                    // A box dragged up and to the left undoes zooming instead of zooming in.
                    if (start.X > end.X && start.Y > end.Y)
                    {
                        _screen.ResetScale();
                    }
                    else
                    {
                        // Rect normalises the two corners, so a drag toward down-left or up-right
                        // zooms to the same box as a drag toward down-right.
                        var rect = new Rect(start, end);
                        // Boxes smaller than 25 px on either side are ignored, so a slight slip
                        // while clicking does not zoom. For example, a 100x50 box on a 500x300
                        // plot area gives zoomX 5 and zoomY 6.
                        if (rect.Width >= ScreenAction.MIN_SELECTION_SIZE && rect.Height >= ScreenAction.MIN_SELECTION_SIZE)
                        {
                            var zoomX = container.ActualWidth / rect.Width;
                            var zoomY = container.ActualHeight / rect.Height;

                            _screen.Scale(zoomX, zoomY, rect.Location, false);
                            // After scaling around the box's top-left corner, moving that corner
                            // to the origin makes the box fill the plot.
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
            // With no button held, the pointer only drives the hover crosshair.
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
                    // Example: three 2 px moves along X. The first two are rolled back because 2
                    // and 4 are under 5, and the third pans by the full 6 px from the held start
                    // point.
                    if (dist >= MOVE_QUALITY)
                    {
                        _screen.Move(prev, next);
                        canvas.Render();
                        xAxis.InvalidateVisual();
                    }
                    else
                    {
                        // Restoring the old point lets small movements add up instead of being
                        // lost one by one.
                        _prev = prev;
                    }
                }
                else
                {
                    // Left drag: _prev becomes the moving corner of the selection box.
                    _prev = e.GetPosition(container);
                }
            }
            action.Update(_prev, _selectionStart, _line);
        }
        private void Container_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel-down zooms out by 1/1.1 and wheel-up zooms in by 1.1, both centred on the
            // pointer, so the point under the cursor stays in place.
            var koeff = e.Delta < 0 ? 1 / 1.1 : 1.1;
            var center = e.GetPosition(container);
            _screen.Scale(koeff, koeff, center, true);
            canvas.Render();
            action.Render();
            xAxis.InvalidateVisual();
        }
        private void Container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The screen is resized to the container, not the whole control, because the container
            // holds only the plot area.
            _screen.Resize(container.ActualWidth, container.ActualHeight);
            Render();
        }
        private void Container_MouseLeave(object sender, MouseEventArgs e)
        {
            // Only the crosshair is cleared. An ongoing drag keeps its state, since mouse capture
            // still delivers its events.
            _line = null;
            action.Update(_prev, _selectionStart, _line);
        }
    }
}
