/*
 * Draws the chart's interaction overlay: a dashed vertical cursor line with a marker and value box
 * for each visible line, or else a rubber-band selection rectangle. Update stores the three points
 * and calls the inherited Render, which reopens the backing drawing and calls the override here.
 * The cursor line takes precedence, so the selection is ignored while a line point is set.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.UI.Controls.Charts
{
    public class ScreenAction : ScreenBase
    {
        /// <summary>
        /// A selection narrower or shorter than this is drawn with a transparent fill; for example,
        /// 30 by 20 stays unfilled.
        /// </summary>
        public const double MIN_SELECTION_SIZE = 25;

        readonly DrawingColor _lineColor;
        readonly DrawingColor _fillColor;

        /// <summary>
        /// Render reads _prev.Value whenever _selectionStart is set, so callers pass both together.
        /// </summary>
        Point? _prev;
        Point? _selectionStart;
        Point? _line;

        public ScreenAction()
        {
            _lineColor = new DrawingColor(Colors.Yellow, 1, DashStyles.Dash);
            // Same yellow at alpha 100 of 255, so the chart stays visible under the box and the
            // selection.
            _fillColor = new DrawingColor(Color.FromArgb(100, Colors.Yellow.R, Colors.Yellow.G, Colors.Yellow.B), 1, null);

            _prev = null;
            _selectionStart = null;
            _line = null;
        }

        protected override void Render(DrawingContext dc, ChartScreen screen)
        {
            if (_line != null)
            {
                var linesVisible = screen.GetVisibleLines();

                // With no visible lines nothing is drawn, not even the cursor line or a tag.
                if (linesVisible.Count == 0)
                {
                    return;
                }

                var line = _line.Value;

                dc.DrawLine(_lineColor.Pen, new Point(line.X, 0), new Point(line.X, screen.ScreenCoords.Heigth));

                var lineTexts = new List<FormattedText>();

                linesVisible.ForEach(l =>
                {
                    var pt = l.GetNearestPoint(_line.Value.X);

                    if (pt != null)
                    {
                        // The first returned point places the marker; the second supplies the Y
                        // value formatted into the label.
                        dc.DrawEllipse(l.Color.Brush, l.Color.Pen, pt[0].Value, l.Color.Thickness * 2, l.Color.Thickness * 2);

                        var txt = l.Name + " = " + l.FormateY(pt[1].Value.Y);
                        lineTexts.Add(new FormattedText(txt, CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"), 12, l.Color.Brush));
                    }
                });

                var tag = screen.GetTag(_line.Value);

                if (tag != null)
                {
                    // The leading newline leaves a blank line between the values and the tag text.
                    lineTexts.Add(new FormattedText("\n" + tag.Text, CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"), 12, screen.TagsColor.Brush));
                }

                if (lineTexts.Count > 0)
                {
                    var maxWidth = lineTexts.Max(l => l.Width);
                    var sumHeight = lineTexts.Sum(l => l.Height);

                    // The box sits 10 px right of and above the cursor, with 10 px padding; for
                    // example, cursor (200, 150) and texts 80 wide and 30 high give the rect (210,
                    // 110, 100, 50).
                    var boxRect = new Rect(line.X + 10, line.Y - sumHeight - 10, maxWidth + 20, sumHeight + 20);

                    // Keeps the box from rising above the top edge.
                    if (boxRect.Y < 10)
                    {
                        boxRect.Y = 10;
                    }

                    // Flips the box to the left of the cursor, so its right edge lands 10 px
                    // before line.X.
                    if (boxRect.Right > screen.ScreenCoords.Width)
                    {
                        boxRect.X = line.X - maxWidth - 30;
                    }

                    dc.DrawRectangle(_fillColor.Brush, _lineColor.Pen, boxRect);

                    double curY = 0;

                    lineTexts.ForEach(l =>
                    {
                        dc.DrawText(l, new Point(boxRect.X + 10, boxRect.Y + 10 + curY));
                        curY += l.Height;
                    });
                }
            }
            else if (_selectionStart != null)
            {
                // Building the Rect from two corners normalizes it, so dragging in any direction
                // gives a positive size.
                Rect rSel = new Rect(_selectionStart.Value, _prev.Value);

                var fill = rSel.Width >= MIN_SELECTION_SIZE && rSel.Height >= MIN_SELECTION_SIZE ? _fillColor.Brush : Brushes.Transparent;

                dc.DrawRectangle(fill, _lineColor.Pen, rSel);
            }
        }

        /// <summary>
        /// All three points are replaced at once, so passing null for line switches back to the
        /// selection or to nothing.
        /// </summary>
        public void Update(Point? prev, Point? selectionStart, Point? line)
        {
            _prev = prev;
            _selectionStart = selectionStart;
            _line = line;

            Render();
        }


        public DrawingColor LineColor
        {
            get
            {
                return _lineColor;
            }
        }

        public DrawingColor FillColor
        {
            get
            {
                return _fillColor;
            }
        }
    }
}
