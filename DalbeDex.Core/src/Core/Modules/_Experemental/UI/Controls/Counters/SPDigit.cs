/*
 * Draws one decimal digit as a seven-segment figure on a grid of five rows and three columns. The
 * constructor builds the rows, the columns and the seven segment grids in a fixed order, then ties
 * the control's width to its own height. Setting Value calls OnChanged, which picks a row of
 * on/off flags from DigitSerments and paints each segment's path in ForegroundColor when its flag
 * is set and in BackgroundColor when it is not. Both colours and OnChanged come from SPDigitBase.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using DalbeDex.Core.UI.Converters;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Counters
{
    public class SPDigit : SPDigitBase
    {
        public SPDigit()
        {
            RowDefinitions.Add(this.CreateDefinition<RowDefinition>(RowDefinition.HeightProperty));
            // Rows 1 and 3 and column 1 are created as Star; the other rows and columns use the
            // helper's default unit.
            RowDefinitions.Add(this.CreateDefinition<RowDefinition>(RowDefinition.HeightProperty, GridUnitType.Star));
            RowDefinitions.Add(this.CreateDefinition<RowDefinition>(RowDefinition.HeightProperty));
            RowDefinitions.Add(this.CreateDefinition<RowDefinition>(RowDefinition.HeightProperty, GridUnitType.Star));
            RowDefinitions.Add(this.CreateDefinition<RowDefinition>(RowDefinition.HeightProperty));
            ColumnDefinitions.Add(this.CreateDefinition<ColumnDefinition>(ColumnDefinition.WidthProperty));
            ColumnDefinitions.Add(this.CreateDefinition<ColumnDefinition>(ColumnDefinition.WidthProperty, GridUnitType.Star));
            ColumnDefinitions.Add(this.CreateDefinition<ColumnDefinition>(ColumnDefinition.WidthProperty));
            // The index of each segment in this array is the position of its flag in every
            // DigitSerments entry, so reordering these lines changes which segment each flag
            // drives.
            _segments = new Grid[7];
            Children.Add(_segments[0] = CreateVerticalSegment(3, 0));
            Children.Add(_segments[1] = CreateVerticalSegment(1, 0));
            Children.Add(_segments[2] = CreateHorizontalSegment(0, 1));
            Children.Add(_segments[3] = CreateVerticalSegment(1, 2));
            Children.Add(_segments[4] = CreateVerticalSegment(3, 2));
            Children.Add(_segments[5] = CreateHorizontalSegment(4, 1));
            Children.Add(_segments[6] = CreateHorizontalSegment(2, 1));
            var widthBinding = new Binding("ActualHeight")
            {
                Source = this,
                Converter = new HalfConverter()
            };
            // The width is recomputed from ActualHeight through HalfConverter each time the height
            // changes.
            SetBinding(WidthProperty, widthBinding);
        }

        /// <summary>
        /// Each entry holds seven flags, one per _segments index; a flag of 0 means that segment
        /// takes the background colour.
        /// </summary>
        private static readonly Dictionary<Byte, Byte[]> DigitSerments = new Dictionary<Byte, Byte[]>
        {
            {0, new Byte[] {1, 1, 1, 1, 1, 1, 0}},
            {1, new Byte[] {0, 0, 0, 1, 1, 0, 0}},
            {2, new Byte[] {1, 0, 1, 1, 0, 1, 1}},
            {3, new Byte[] {0, 0, 1, 1, 1, 1, 1}},
            {4, new Byte[] {0, 1, 0, 1, 1, 0, 1}},
            {5, new Byte[] {0, 1, 1, 0, 1, 1, 1}},
            {6, new Byte[] {1, 1, 1, 0, 1, 1, 1}},
            {7, new Byte[] {0, 0, 1, 1, 1, 0, 0}},
            {8, new Byte[] {1, 1, 1, 1, 1, 1, 1}},
            {9, new Byte[] {0, 1, 1, 1, 1, 1, 1}},
        };

        private Byte? _value;
        private readonly Grid[] _segments;

        protected override void OnChanged()
        {
            // _segments is assigned only in this class's constructor, so a call that arrives
            // before then finds it null and paints nothing.
            if(_segments == null)
            {
                return;
            }
            if(Value.HasValue)
            {
                // The remainder keeps the key between 0 and 9, so every byte value has an entry;
                // for example 23 gives 3 and 255 gives 5.
                var segments = DigitSerments[(Byte)(Value.Value % 10)];
                for(var i = 0; i < _segments.Length; ++i)
                {
                    // Stroke and Fill are both set so that an unlit segment matches the
                    // background. The cast below needs the first child of each segment grid to be
                    // a Path.
                    var foreground = segments[i] == 0 ? BackgroundColor : ForegroundColor;
                    ((Path)_segments[i].Children[0]).Stroke = foreground;
                    ((Path)_segments[i].Children[0]).Fill = foreground;
                }
            }
            else
            {
                // A null Value turns every segment off.
                for(var i = 0; i < _segments.Length; ++i)
                {
                    ((Path)_segments[i].Children[0]).Stroke = BackgroundColor;
                    ((Path)_segments[i].Children[0]).Fill = BackgroundColor;
                }
            }
        }

        public Byte? Value
        {
            get { return _value; }
            set
            {
                // OnChanged runs only when the value really changes, so setting null twice or the
                // same digit twice does not repaint.
                if(_value != value)
                {
                    _value = value;
                    OnChanged();
                }
            }
        }
    }     
}
