/*
 * Draws pointer feedback over the chart into the retained drawing of SPScreenBase. Update stores
 * the pointer state and renders at once. A cursor line, when set, takes precedence over a
 * selection rectangle. For the cursor, each visible line marks its nearest point, and a box lists
 * each line's value plus the text of any tag under the cursor.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Charts
{
    public class SPScreenAction : SPScreenBase
    {
        /// <summary>
        /// A selection narrower or shorter than this, in pixels, is drawn as an outline only.
        /// </summary>
        public const double MIN_SELECTION_SIZE = 25;

        private readonly SPDrawingColor _lineColor;
        private readonly SPDrawingColor _fillColor;
        private Point? _prev;
        private Point? _selectionStart;
        private Point? _line;

        public SPDrawingColor LineColor => _lineColor;
        public SPDrawingColor FillColor => _fillColor;

        public SPScreenAction()
        {
            _lineColor = new SPDrawingColor(Colors.Yellow, 1, DashStyles.Dash);
            // The same yellow at alpha 100 of 255, so the fill under boxes and selections stays
            // see-through.
            _fillColor = new SPDrawingColor(Color.FromArgb(100, Colors.Yellow.R, Colors.Yellow.G, Colors.Yellow.B), 1);
            _prev = null;
            _selectionStart = null;
            _line = null;
        }

        protected override void Render(DrawingContext dc, SPChartScreen screen)
        {
            if (_line.HasValue)
            {
                var lines = screen.GetVisibleLines();

                if (lines.Count == 0)
                {
                    return;
                }

                var line = _line.Value;

                dc.DrawLine(_lineColor.Pen, new Point(line.X, 0), new Point(line.X, screen.ScreenCoords.Heigth));

                var lineTexts = new System.Collections.Generic.List<FormattedText>();

                lines.ForEach(l =>
                {
                    // Element 0 of the result is drawn as the marker position; element 1 supplies
                    // the Y that FormateY turns into text.
                    var point = l.GetNearestPoint(_line.Value.X);
                    if (point != null)
                    {
                        dc.DrawEllipse(l.DrawingColor.Brush, l.DrawingColor.Pen, point[0].Value, l.DrawingColor.Thickness * 2, l.DrawingColor.Thickness * 2);

                        var txt = l.Name + " = " + l.FormateY(point[1].Value.Y);

                        lineTexts.Add(new FormattedText(txt, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, l.DrawingColor.Brush));
                    }
                });

                var tag = screen.GetTag(_line.Value);

                if (tag != null)
                {
                    // The leading newline leaves a blank line between the line values and the tag
                    // text.
                    lineTexts.Add(new FormattedText("\n" + tag.Text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, screen.TagsColor.Brush));
                }

                if (lineTexts.Count > 0)
                {
                    var maxWidth = lineTexts.Max(l => l.Width);
                    var sumHeight = lineTexts.Sum(l => l.Height);

                    // The box sits 10 px right of and above the cursor point, padded by 10 px on
                    // each side.
                    var rect = new Rect(line.X + 10, line.Y - sumHeight - 10, maxWidth + 20, sumHeight + 20);

                    // Keeps the box at least 10 px below the top edge.
                    if (rect.Y < 10)
                    {
                        rect.Y = 10;
                    }

                    // Flips the box to the left of the cursor when it would cross the right edge.
                    // With line.X 500, width 600 and text width 120, X 510 gives Right 650, so X
                    // becomes 350 and Right 490.
                    if (rect.Right > screen.ScreenCoords.Width)
                    {
                        rect.X = line.X - maxWidth - 30;
                    }

                    dc.DrawRectangle(_fillColor.Brush, _lineColor.Pen, rect);

                    var curY = 0.0;

                    lineTexts.ForEach(l =>
                    {
                        dc.DrawText(l, new Point(rect.X + 10, rect.Y + 10 + curY));
                        curY += l.Height;
                    });
                }

            }
            else if (_selectionStart.HasValue)
            {
                // `_prev` is the current pointer corner and must have a value whenever
                // `_selectionStart` has one, or `.Value` throws.
                var rect = new Rect(_selectionStart.Value, _prev.Value);

                var brush = (rect.Width >= MIN_SELECTION_SIZE && rect.Height >= MIN_SELECTION_SIZE) ? _fillColor.Brush : Brushes.Transparent;

                dc.DrawRectangle(brush, _lineColor.Pen, rect);
            }
        }


        /// <summary>
        /// Null for both prev and line with a selectionStart switches to selection mode; passing
        /// all nulls clears the overlay on the next render.
        /// </summary>
        public void Update(Point? prev, Point? selectionStart, Point? line)
        {
            _prev = prev;
            _selectionStart = selectionStart;
            _line = line;
            Render();
        }
    }
}
