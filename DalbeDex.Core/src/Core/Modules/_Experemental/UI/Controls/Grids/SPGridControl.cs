/*
 * Wraps a WPF Grid so that SP controls can be arranged in rows and columns. SetColumns and SetRows
 * rebuild the definitions from a text description that SPUIHelper.GetGridLengths parses. Add and
 * Remove keep each child's Parent link in step with the Grid's Children collection. The Row,
 * Column and span properties set WPF attached properties on this control itself. They therefore
 * place it inside an enclosing Grid, not its children. The explicit ISPUIControl members pass
 * straight through to the outer control's layout properties.
 */
using DalbeDex.Core.Modules._Experemental.UI.Controls.Borders;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using DalbeDex.Core.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Grids
{
    public class SPGridControl : SPBorderControl<Grid>, ISPUIControlContainer, ISPUIControl
    {
        public SPGridControl()
        {
            // A transparent brush, unlike a null background, makes the empty parts of the grid
            // respond to mouse hit-testing.
            Content.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Existing definitions are always cleared first, so each call replaces the layout rather
        /// than adding to it. A null or empty string leaves no column definitions. WPF then treats
        /// the grid as a single column.
        /// </summary>
        public void SetColumns(string values)
        {
            Content.ColumnDefinitions.Clear();
            if (!values.IsNullOrEmpty())
            {
                var columns = SPUIHelper.GetGridLengths(values);
                foreach (var gridLength in columns)
                {
                    Content.ColumnDefinitions.Add(new ColumnDefinition { Width = gridLength });
                }
            }
        }

        /// <summary>
        /// Works the same way as SetColumns, building one RowDefinition per parsed length.
        /// </summary>
        public void SetRows(string values)
        {
            Content.RowDefinitions.Clear();
            if (!values.IsNullOrEmpty())
            {
                var rows = SPUIHelper.GetGridLengths(values);
                foreach (var gridLength in rows)
                {
                    Content.RowDefinitions.Add(new RowDefinition { Height = gridLength });
                }
            }
        }

        /// <summary>
        /// Parent is assigned before the element joins Children, so the child's container link is
        /// already set once it is in the grid.
        /// </summary>
        public void Add(ISPUIControl control)
        {
            control.Parent = this;
            Content.Children.Add(control as UIElement);
        }

        /// <summary>
        /// Clears the child's Parent link and then detaches its element from the grid.
        /// </summary>
        public void Remove(ISPUIControl control)
        {
            control.Parent = null;
            Content.Children.Remove(control as UIElement);
        }

        /// <summary>
        /// This is the SP container link maintained by the Add and Remove methods of a container.
        /// It is separate from WPF's own logical or visual parent.
        /// </summary>
        public ISPUIControlContainer Parent { get; set; }

        /// <summary>
        /// These read and write attached Grid properties on this control. They only affect layout
        /// when this control's enclosing panel is a Grid.
        /// </summary>
        public int Row
        {
            get => Grid.GetRow(this);
            set => Grid.SetRow(this, value);
        }

        public int RowSpan
        {
            get => Grid.GetRowSpan(this);
            set => Grid.SetRowSpan(this, value);
        }

        public int Column
        {
            get => Grid.GetColumn(this);
            set => Grid.SetColumn(this, value);
        }

        public int ColumnSpan
        {
            get => Grid.GetColumnSpan(this);
            set => Grid.SetColumnSpan(this, value);
        }

        #region ISPUIControl

        /// <summary>
        /// These members forward unchanged to the outer control's FrameworkElement properties.
        /// </summary>
        VerticalAlignment ISPUIControl.VerticalAlignment
        {
            get => VerticalAlignment;
            set => VerticalAlignment = value;
        }

        HorizontalAlignment ISPUIControl.HorizontalAlignment
        {
            get => HorizontalAlignment;
            set => HorizontalAlignment = value;
        }

        double ISPUIControl.MaxWidth
        {
            get => MaxWidth;
            set => MaxWidth = value;
        }

        double ISPUIControl.MinWidth
        {
            get => MinWidth;
            set => MinWidth = value;
        }

        double ISPUIControl.MaxHeight
        {
            get => MaxHeight;
            set => MaxHeight = value;
        }

        double ISPUIControl.MinHeight
        {
            get => MinHeight;
            set => MinHeight = value;
        }

        Thickness ISPUIControl.Margin
        {
            get => Margin;
            set => Margin = value;
        }

        Thickness ISPUIControl.Padding
        {
            get => Padding;
            set => Padding = value;
        }

        Visibility ISPUIControl.Visibility
        {
            get => Visibility;
            set => Visibility = value;
        }

        double ISPUIControl.Opacity
        {
            get => Opacity;
            set => Opacity = value;
        }


        event SizeChangedEventHandler ISPUIControl.SizeChanged
        {
            add => SizeChanged += value;
            remove => SizeChanged -= value;
        }

        #endregion
    }
}
