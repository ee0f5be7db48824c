/*
 * Plots lines through one shared SPChartScreen and turns mouse input into zoom, pan and tag edits.
 * The constructor hands the same screen to the canvas, the action overlay and the x axis, so all
 * of them read one scale and offset. AddLine adds a y axis and a legend check box for each line,
 * and RemoveLine takes them away again. Drag state lives in _prev, _selectionStart and _line: a
 * press sets it, a move updates it, a release applies a zoom and clears it, and each change goes
 * to action.Update. A double click edits tags and passes Lua callbacks to Platform.AddAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using NLua;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Borders;
using DalbeDex.Platforms;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Charts
{
    /// <summary>
    /// Interaction logic for SPChart.xaml
    /// </summary>
    public partial class SPChart : UserControl
    {
        /// <summary>
        /// Smallest pointer travel that makes a right-button drag pan. Shorter moves are dropped
        /// and _prev keeps the old point, so small steps add up until they reach this distance. For
        /// example, two moves of 3 along X: the first is skipped because 3 &lt; 5, and the second
        /// measures 6 from the kept point, so the chart pans by 6.
        /// </summary>
        private const double MOVE_QUALITY = 5;

        
        public SPChart()
        {
            _screen = new SPChartScreen(this);
            this.InitializeComponent();
            // The named parts exist only after InitializeComponent, so the screen is assigned to
            // them here.
            this.canvas.Screen = _screen;
            this.action.Screen = _screen;
            this.xAxis.Screen = _screen;
        }

        public void AddTag(double x, string tag)
        {
            _screen.AddTag(x, tag);
        }

        public void AddLine(SPChartLine line)
        {
            _screen.AddLine(line);
            // UpdateYAxles pairs yAxles.Children with _screen.Lines by position. The two lists
            // stay in step only while both are appended in the same order.
            yAxles.Children.Add(new SPScreenYAxis(_screen, line));

            Label l = new Label() { Content = line.Name };
            // Tag holds the line so RemoveLine can find this check box by reference. The handlers
            // below only set line.Visible and do not redraw.
            var cb = new CheckBox() { Content = l, Tag = line, IsThreeState = false, IsChecked = line.Visible };

            cb.Checked += (object sender, RoutedEventArgs args) =>
            {
                line.Visible = true;
            };
            cb.Unchecked += (object sender, RoutedEventArgs args) =>
            {
                line.Visible = false;
            };
            line.NameChanged += (object sender, EventArgs args) =>
            {
                l.Content = line.Name;
            };

            legends.Children.Add(cb);
        }

        public void RemoveLine(SPChartLine line)
        {
            _screen.RemoveLine(line);
            // Removes only the first matching axis. The cast assumes every child is an
            // SPScreenYAxis.
            for (int i = 0; i < yAxles.Children.Count; i++)
                if (((SPScreenYAxis)yAxles.Children[i]).Line == line)
                {
                    yAxles.Children.RemoveAt(i);
                    break;
                }

            for (int i = 0; i < legends.Children.Count; i++)
                if (((CheckBox)(legends.Children[i])).Tag == line)
                {
                    legends.Children.RemoveAt(i);
                    break;
                }
        }

        public void SetXFormat(string xFormat)
        {
            _screen.XFormat = xFormat;
        }

        public void Accept()
        {
            // Dispatcher.Invoke runs the work on the control's UI thread and blocks the caller
            // until it finishes, so Accept can be called from another thread.
            Dispatcher.Invoke(() =>
            {
                _screen.Accept();
                Render();
            });
        }

        private void Render()
        {
            // The canvas and the overlay draw now. The axes are only invalidated, so they redraw
            // on the next render pass.
            action.Render();
            canvas.Render();
            xAxis.InvalidateVisual();
            for (int i = 0; i < yAxles.Children.Count; i++)
                yAxles.Children[i].InvalidateVisual();
        }

        public SPDrawingColor AxisColor
        {
            get
            {
                return _screen.AxisColor;
            }
        }

        public SPDrawingColor TagsColor
        {
            get
            {
                return _screen.TagsColor;
            }
        }

        public SPDrawingColor ActionLineColor
        {
            get
            {
                return action.LineColor;
            }
        }

        public SPDrawingColor ActionFillColor
        {
            get
            {
                return action.FillColor;
            }
        }

        public double AxisStep
        {
            get
            {
                return _screen.AxisStep;
            }
            set
            {
                _screen.AxisStep = value;
            }
        }

        public bool CompressPoints
        {
            get
            {
                return _screen.CompressPoints;
            }
            set
            {
                _screen.CompressPoints = value;
            }
        }

        public bool ShowRenderStat
        {
            get
            {
                return _screen.ShowRenderStat;
            }
            set
            {
                _screen.ShowRenderStat = value;
            }
        }

        /// <summary>
        /// When false, a double click is handled as an ordinary press, with no tag dialog.
        /// </summary>
        public bool Tags
        {
            get;
            set;
        }

        public LuaFunction OnTagAdd { get; set; }
        public LuaFunction OnTagRemove { get; set; }
        public LuaFunction OnTagUpdate { get; set; }
        public Platform Platform { get; set; }

        /// <summary>
        /// Last pointer position in container coordinates since a press. Null means no button is
        /// being tracked.
        /// </summary>
        private Point? _prev;

        public void UpdateYAxles()
        {
            Dispatcher.Invoke(() =>
            {
                int i = 0;
                // Sets each axis's visibility by its position in _screen.Lines, which depends on
                // the pairing kept by AddLine.
                foreach (SPChartLine line in _screen.Lines)
                {
                    yAxles.Children[i].Visibility = line.Visible ? Visibility.Visible : Visibility.Collapsed;
                    i++;
                }

                Render();
            });
        }

        /// <summary>
        /// _selectionStart is set only by a left press and marks the fixed corner of the zoom
        /// rectangle. _line is the hover position, used only while no press is tracked.
        /// </summary>
        private Point? _selectionStart;
        private Point? _line;
        private readonly SPChartScreen _screen;

        private void Container_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(container);
            _prev = position;
            if (Tags && e.ClickCount == 2)
            {
                if (_prev.HasValue)
                {
                    SPTagWindow window = new SPTagWindow();
                    // A null result means nothing is under the point, so a new tag is created at
                    // the chart X that GetX derives from the click's screen X.
                    SPChartTag tag = _screen.GetTag(_prev.Value);
                    if (tag == null)
                    {
                        double x = _screen.GetX(_prev.Value.X);
                        if (window.GetNewTag() == SPTagWindow.TagResult.Ok)
                        {
                            tag = _screen.AddTag(x, window.Text);
                            // The callback table has the keys index, x and text, and it is filled
                            // when the queued action runs.
                            if (OnTagAdd != null)
                                Platform.AddAction(() =>
                                {
                                    LuaTable table = Platform.NewTable();
                                    if (table != null)
                                    {
                                        table["index"] = _screen.TagIndex(tag);
                                        table["x"] = tag.X;
                                        table["text"] = tag.Text;
                                        Platform.AddFunction(OnTagAdd, table);
                                    }
                                });
                        }
                    }
                    else
                    {
                        // The index is captured before the dialog and before any RemoveTag, so the
                        // update and remove callbacks get the position the tag had before the
                        // edit.
                        int index = _screen.TagIndex(tag);

                        var res = window.GetTag(tag.Text);
                        if (res == SPTagWindow.TagResult.Ok)
                        {
                            tag.Text = window.Text;
                            if (OnTagUpdate != null)
                                Platform.AddAction(() =>
                                {
                                    LuaTable table = Platform.NewTable();
                                    if (table != null)
                                    {
                                        table["index"] = index;
                                        table["x"] = tag.X;
                                        table["text"] = tag.Text;
                                        Platform.AddFunction(OnTagUpdate, table);
                                    }
                                });
                        }
                        else if (res == SPTagWindow.TagResult.Remove)
                        {
                            _screen.RemoveTag(tag);
                            if (OnTagRemove != null)
                                Platform.AddAction(() =>
                                {
                                    LuaTable table = Platform.NewTable();
                                    if (table != null)
                                    {
                                        table["index"] = index;
                                        table["x"] = tag.X;
                                        table["text"] = tag.Text;
                                        Platform.AddFunction(OnTagRemove, table);
                                    }
                                });
                        }
                    }


                    // Clearing _prev stops later moves from acting as a drag after the dialog
                    // closes.
                    _prev = null;
                    Focus();
                    Render();
                }
            }
            else
            {
                // Capture keeps move and release events coming even if the pointer leaves the
                // container.
                this.container.CaptureMouse();
                _line = null;
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // A left press starts the selection rectangle. A right press only changes the
                    // cursor, because panning is done in the move handler.
                    _selectionStart = _prev;
                    this.Cursor = Cursors.Cross;
                }
                else if (e.RightButton == MouseButtonState.Pressed)
                {
                    this.Cursor = Cursors.SizeAll;
                }

                action.Update(_prev, _selectionStart, _line);
            }
        }
        private void Container_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.container.ReleaseMouseCapture();

            if (_selectionStart.HasValue && _prev.HasValue)
            {
                Point pos1 = _selectionStart.Value;
                Point pos2 = _prev.Value;
                // A drag with zero width or height does nothing.
                if (pos1.X != pos2.X && pos1.Y != pos2.Y)
                {
                    // A drag that ends both left of and above its start resets the scale instead
                    // of zooming, for example from (200,150) to (50,40).
                    if (pos1.X > pos2.X && pos1.Y > pos2.Y)
                    {
                        _screen.ResetScale();
                    }
                    else
                    {
                        Rect rect = new Rect(pos1, pos2);
                        // Rectangles under 25 pixels on either side are ignored as accidental
                        // drags. For example, a 100 by 50 box on a 600 by 400 plot area scales by 6
                        // and 8.
                        if (rect.Width >= SPScreenAction.MIN_SELECTION_SIZE && rect.Height >= SPScreenAction.MIN_SELECTION_SIZE)
                        {
                            // Rect normalizes its two corners, so Location is the top-left. The
                            // scale makes the rectangle fill the container, and Move then shifts
                            // that corner to (0,0).
                            double xScale = container.ActualWidth / rect.Width;
                            double yScale = container.ActualHeight / rect.Height;
                            _screen.Scale(xScale, yScale, rect.Location, false);
                            _screen.Move(rect.Location, new Point(0, 0));
                        }
                    }
                    canvas.Render();
                }
            }

            // Drag state is cleared but _line is kept, so the hover state is left as it was.
            _prev = null;
            _selectionStart = null;
            this.Cursor = Cursors.Arrow;
            action.Update(_prev, _selectionStart, _line);
            xAxis.InvalidateVisual();
        }

        private void Container_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_prev.HasValue)
            {
                // Any move while a press is tracked clears the hover position.
                this._line = null;
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    Point oldPosition = _prev.Value;
                    _prev = e.GetPosition(container);

                    Point pos1 = oldPosition;
                    Point pos2 = _prev.Value;

                    double xDif = pos2.X - pos1.X;
                    double yDif = pos2.Y - pos1.Y;

                    if (Math.Sqrt(xDif * xDif + yDif * yDif) >= MOVE_QUALITY)
                    {
                        _screen.Move(pos1, pos2);
                        canvas.Render();
                        xAxis.InvalidateVisual();
                    }
                    else
                    {
                        _prev = oldPosition;
                    }
                }
                else
                {
                    _prev = e.GetPosition(container);
                }
            }
            else
            {
                // With no press tracked, moves only update the hover position for the overlay.
                this._line = e.GetPosition(container);
            }

            action.Update(_prev, _selectionStart, _line);
        }

        private void Container_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel down scales by 10/11 (about 0.909) and wheel up by 1.1, around the pointer.
            // One notch out followed by one notch in gives exactly 1.
            double scale = e.Delta < 0 ? 10.0 / 11.0 : 11.0 / 10.0;
            var pos = e.GetPosition(container);
            _screen.Scale(scale, scale, pos, true);

            canvas.Render();
            action.Render();
            xAxis.InvalidateVisual();
        }

        private void Container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the screen's size in step with the container before redrawing.
            _screen.Resize(container.ActualWidth, container.ActualHeight);
            Render();
        }

        private void Container_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears the hover position when the pointer leaves.
            this._line = null;
            action.Update(_prev, _selectionStart, _line);
        }
    }
    /// <summary>
    /// Puts SPChart inside SPBorderMaskControl and adds no logic of its own.
    /// </summary>
    public class SPChartControl : SPBorderMaskControl<SPChart>
    {

        public SPChartControl()
        {

        }
    }
}
