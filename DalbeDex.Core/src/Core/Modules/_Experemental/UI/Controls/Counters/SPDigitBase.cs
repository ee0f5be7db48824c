using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using DalbeDex.Core.UI.Converters;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Counters
{
    /// <summary>
    /// Base of the digit controls: a grid whose fixed rows and columns are Size thick (the width of
    /// a segment), coloured with BackgroundColor (off) and ForegroundColor (on).
    /// </summary>
    public abstract class SPDigitBase : Grid
    {
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(nameof(Size), typeof(double), typeof(SPDigitBase), new PropertyMetadata(10.0));

        private Brush _backgroundColor;
        private Brush _foregroundColor;

        public double Size
        {
            get { return (double)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public Brush BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                OnChanged();
            }
        }

        public Brush ForegroundColor
        {
            get { return _foregroundColor; }
            set
            {
                _foregroundColor = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Called after a colour changes, to repaint.
        /// </summary>
        protected virtual void OnChanged()
        {
        }

        /// <summary>
        /// A row or column whose length is Size in the given unit; Star ones share what is left.
        /// </summary>
        protected T CreateDefinition<T>(DependencyProperty lengthProperty, GridUnitType unit = GridUnitType.Pixel) where T : DefinitionBase, new()
        {
            var definition = new T();
            BindingOperations.SetBinding(definition, lengthProperty, new Binding(nameof(Size))
            {
                Source = this,
                Converter = new SizeToLengthConverter(unit)
            });
            return definition;
        }

        protected Grid CreateVerticalSegment(int row, int column)
        {
            // A bar pointed at top and bottom: (0,w/2) (w/2,0) (w,w/2) (w,h-w/2) (w/2,h) (0,h-w/2).
            return CreateSegment(row, column, (w, h) => new[]
            {
                new Point(0, w / 2), new Point(w / 2, 0), new Point(w, w / 2),
                new Point(w, h - w / 2), new Point(w / 2, h), new Point(0, h - w / 2)
            });
        }

        protected Grid CreateHorizontalSegment(int row, int column)
        {
            // A bar pointed at both ends: (0,h/2) (h/2,0) (w-h/2,0) (w,h/2) (w-h/2,h) (h/2,h).
            return CreateSegment(row, column, (w, h) => new[]
            {
                new Point(0, h / 2), new Point(h / 2, 0), new Point(w - h / 2, 0),
                new Point(w, h / 2), new Point(w - h / 2, h), new Point(h / 2, h)
            });
        }

        /// <summary>
        /// Binds the child's property to this Size, so the child follows it.
        /// </summary>
        protected void BindToSize(FrameworkElement element, DependencyProperty property)
        {
            element.SetBinding(property, new Binding(nameof(Size)) { Source = this });
        }

        /// <summary>
        /// A grid in the given cell holding one Path, whose outline is rebuilt on each resize.
        /// </summary>
        private static Grid CreateSegment(int row, int column, Func<double, double, Point[]> outline)
        {
            var path = new Path();
            var segment = new Grid();
            segment.Children.Add(path);
            SetRow(segment, row);
            SetColumn(segment, column);
            segment.SizeChanged += (sender, args) =>
            {
                var points = outline(args.NewSize.Width, args.NewSize.Height);
                var figure = new PathFigure(points[0], new[] { new PolyLineSegment(points.Skip(1), true) }, true);
                path.Data = new PathGeometry(new[] { figure });
            };
            return segment;
        }

        private class SizeToLengthConverter : ConverterBase
        {
            private readonly GridUnitType _unit;

            public SizeToLengthConverter(GridUnitType unit)
            {
                _unit = unit;
            }

            public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return new GridLength((double)value, _unit);
            }
        }
    }
}
