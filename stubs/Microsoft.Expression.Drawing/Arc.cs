// Stand-in for Microsoft.Expression.Drawing, which no registry here serves.
// It holds only what DalbeDex uses: the Arc shape with its angles and thickness.
// It draws the band from StartAngle to EndAngle (degrees, clockwise, 0 at the top), ArcThickness
// wide, inside its box.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Shapes
{
    public sealed class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ArcThicknessProperty =
            DependencyProperty.Register("ArcThickness", typeof(double), typeof(Arc), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        public double ArcThickness
        {
            get { return (double)GetValue(ArcThicknessProperty); }
            set { SetValue(ArcThicknessProperty, value); }
        }

        /// <summary>
        /// The band is centred in the box the layout gives: the outer edge (and the stroke) touches
        /// its shorter side.
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                var outer = Math.Min(RenderSize.Width, RenderSize.Height) / 2 - (Stroke == null ? 0 : StrokeThickness / 2);
                if (outer <= 0)
                    return Geometry.Empty;
                var inner = Math.Max(outer - ArcThickness, 0);
                Point At(double angle, double radius) => new Point(
                    RenderSize.Width / 2 + radius * Math.Sin(angle * Math.PI / 180),
                    RenderSize.Height / 2 - radius * Math.Cos(angle * Math.PI / 180));

                var large = Math.Abs(EndAngle - StartAngle) > 180;
                var clockwise = EndAngle >= StartAngle;
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    context.BeginFigure(At(StartAngle, outer), true, true);
                    context.ArcTo(At(EndAngle, outer), new Size(outer, outer), 0, large, clockwise ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true, false);
                    context.LineTo(At(EndAngle, inner), true, false);
                    context.ArcTo(At(StartAngle, inner), new Size(inner, inner), 0, large, clockwise ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true, false);
                }
                geometry.Freeze();
                return geometry;
            }
        }

        // The band follows the box it is given rather than sizing it, and is drawn at render time,
        // when that box is known.
        protected override Size MeasureOverride(Size constraint)
        {
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawGeometry(Fill, Stroke == null ? null : new Pen(Stroke, StrokeThickness), DefiningGeometry);
        }
    }
}
