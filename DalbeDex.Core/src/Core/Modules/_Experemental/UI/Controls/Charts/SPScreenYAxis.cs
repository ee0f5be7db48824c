/*
 * Draws a vertical chart axis for one line. It draws a baseline near the right edge and a major
 * tick with a rotated value label every AxisStep pixels from the bottom. Four minor ticks sit
 * between each pair of major ticks, and the line's name is drawn rotated along the left edge.
 * Width comes from the line or defaults to 70. The axis redraws whenever the screen raises Redraw.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Charts
{
  public class SPScreenYAxis : FrameworkElement
  {
    #region Constants
    private const double DEFAULT_WIDTH = 70d;
    private const double FONT = 12;
    private const double TEXT_MARGIN = 5;
    #endregion

    #region Fields
    private readonly SPChartScreen _screen;
    private readonly SPChartLine _line;
    #endregion

    #region Constructors
    public SPScreenYAxis(SPChartScreen screen, SPChartLine line)
    {
      _screen = screen;
      _screen.Redraw += Screen_Redraw;
      _line = line;
      
      if(_line.Width.HasValue==true)
        Width = _line.Width.Value;
      else
        Width = DEFAULT_WIDTH;

      this.ClipToBounds = true;
    }
    #endregion

    #region Methods
    protected override void OnRender(DrawingContext dc)
    {
      base.OnRender(dc);

      if (_screen == null)
        return;

      dc.DrawLine(_line.DrawingColor.Pen, new Point(ActualWidth - TEXT_MARGIN, 0), new Point(ActualWidth - TEXT_MARGIN, ActualHeight));

      // Spacing of the minor ticks: with AxisStep 50, d is 10, so minor ticks sit 10, 20, 30 and
      // 40 pixels above each major tick.
      double d = _screen.AxisStep / 5;

      // The half-pixel offset places one-pixel lines on pixel centres. Example: with height 200
      // the first tick is drawn at 199.5 and its label value is computed from 199.
      double y = 0.5;

      // AxisStep must be positive; otherwise y never grows and the loop does not end.
      while (y<ActualHeight)
      {
        dc.DrawLine(_line.DrawingColor.Pen, new Point(ActualWidth - TEXT_MARGIN, ActualHeight - y), new Point(ActualWidth - 15, ActualHeight - y));

        for(int i=1; i<5; i++)
          dc.DrawLine(_line.DrawingColor.Pen, new Point(ActualWidth - TEXT_MARGIN, ActualHeight - y - d*i), new Point(ActualWidth - 10, ActualHeight - y - d*i));

        FormattedText text = new FormattedText(_line.GetYFormated(ActualHeight-y-0.5), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), FONT, _line.DrawingColor.Brush);

        // Rotates by -90 degrees about a point just left of the tick, so the label reads bottom to
        // top beside it.
        dc.PushTransform(new RotateTransform(-90, ActualWidth - 15, ActualHeight - y - FONT));
          dc.DrawText(text, new Point(ActualWidth - 15 - text.Width / 2, ActualHeight - y - FONT - text.Height));
        dc.Pop();

        y += _screen.AxisStep;
      }
      
      var txt = new FormattedText(_line.Name, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), FONT, _line.DrawingColor.Brush);

      // The name is rotated about its own start point, which is placed half the text width below
      // the middle, so the rotated name is centred vertically.
      var rot = new RotateTransform(-90, 0, ActualHeight/2+ txt.Width/2);
      dc.PushTransform(rot);
        dc.DrawText(txt, new Point(0, ActualHeight / 2 + txt.Width / 2));
      dc.Pop();

    }
    #endregion

    #region Events
    private void Screen_Redraw(object sender, EventArgs e)
    {
      // Invoke runs InvalidateVisual on this element's dispatcher thread and blocks the raiser
      // until it finishes, so Redraw can be raised from any thread.
      Dispatcher.Invoke(new Action(InvalidateVisual));
    }
    #endregion

    #region Properties
    public SPChartLine Line => _line;
    #endregion
  }
}
