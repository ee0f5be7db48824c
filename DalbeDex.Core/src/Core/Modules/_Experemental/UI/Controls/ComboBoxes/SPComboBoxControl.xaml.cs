/*
 * Wraps a WPF ComboBox in SPBorderControl and exposes it through ISPUITextControl. The items are
 * SPComboBoxItem objects, and the constructor points the display and value paths at their Text and
 * Value properties, so the list shows Text and selection matches on Value. Font size, foreground,
 * items and the selection event are passed to the inner ComboBox. The explicit ISPUIControl
 * members use base, so layout, visibility, opacity and size events refer to the outer wrapper.
 */
using DalbeDex.Core.Modules._Experemental.UI.Controls.Borders;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using System.Windows;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.ComboBoxes
{
    public class SPComboBoxControl : SPBorderControl<System.Windows.Controls.ComboBox>, ISPUITextControl
    {
        public SPComboBoxControl()
        {
            // These paths are strings resolved by binding, so renaming SPComboBoxItem's properties
            // breaks display and selection without a compile error.
            Content.DisplayMemberPath = "Text";
            Content.SelectedValuePath = "Value";
        }

        public double TextSize {
            get
            {
                return this.Content.FontSize;
            }
            set
            {
                this.Content.FontSize = value;
            }
        }

        public SPComboBoxItem[] Items
        {
            get
            {
                // The as cast returns null if ItemsSource holds anything other than an
                // SPComboBoxItem array, such as a list.
                return this.Content.ItemsSource as SPComboBoxItem[];
            }
            set
            {
                this.Content.ItemsSource = value;
            }
        }

        public object Value
        {
            get
            {
                // Null when nothing is selected or the selection is not an SPComboBoxItem.
                SPComboBoxItem item = this.Content.SelectedItem as SPComboBoxItem;
                return item == null ? null : item.Value;
            }
            set
            {
                // Selects the item whose Value equals the given object, through SelectedValuePath.
                this.Content.SelectedValue = value;
            }
        }

        public System.Windows.Media.Brush ForegroundColor
        {
            get
            {
                return this.Content.Foreground;
            }
            set
            {
                this.Content.Foreground = value;
            }
        }

        /// <summary>
        /// A dependency property, so styles and bindings can set it. It defaults to Brushes.Yellow.
        /// </summary>
        public static readonly DependencyProperty SelectionColorProperty = DependencyProperty.Register("SelectionColor", typeof(System.Windows.Media.Brush), typeof(SPComboBoxControl), new PropertyMetadata(Brushes.Yellow));

        public System.Windows.Media.Brush SelectionColor
        {
            get
            {
                return (System.Windows.Media.Brush)GetValue(SelectionColorProperty);
            }
            set
            {
                SetValue(SelectionColorProperty, value);
            }
        }        

        /// <summary>
        /// Handlers attach straight to the inner ComboBox, so the sender they receive is that
        /// ComboBox, not this control.
        /// </summary>
        public event System.Windows.Controls.SelectionChangedEventHandler SelectionChanged
        {
            add
            {
                this.Content.SelectionChanged += value;
            }
            remove
            {
                this.Content.SelectionChanged -= value;
            }
        }


        

        /// <summary>
        /// base reaches the wrapper's own properties, so alignment set through the interface
        /// applies to the border control and not to the ComboBox.
        /// </summary>
        VerticalAlignment ISPUIControl.VerticalAlignment
        {
            get
            {
                return base.VerticalAlignment;
            }
            set
            {
                base.VerticalAlignment = value;
            }
        }
        HorizontalAlignment ISPUIControl.HorizontalAlignment
        {
            get
            {
                return base.HorizontalAlignment;
            }
            set
            {
                base.HorizontalAlignment = value;
            }
        }

        double ISPUIControl.MaxWidth
        {
            get
            {
                return base.MaxWidth;
            }
            set
            {
                base.MaxWidth = value;
            }
        }

        double ISPUIControl.MinWidth
        {
            get
            {
                return base.MinWidth;
            }
            set
            {
                base.MinWidth = value;
            }
        }
        double ISPUIControl.MaxHeight
        {
            get
            {
                return base.MaxHeight;
            }
            set
            {
                base.MaxHeight = value;
            }
        }

        double ISPUIControl.MinHeight
        {
            get
            {
                return base.MinHeight;
            }
            set
            {
                base.MinHeight = value;
            }
        }

        Thickness ISPUIControl.Margin
        {
            get
            {
                return base.Margin;
            }
            set
            {
                base.Margin = value;
            }
        }

        Thickness ISPUIControl.Padding { get => base.Padding; set => base.Padding = value; }

        Visibility ISPUIControl.Visibility
        {
            get
            {
                return base.Visibility;
            }
            set
            {
                base.Visibility = value;
            }
        }

        double ISPUIControl.Opacity
        {
            get
            {
                return base.Opacity;
            }
            set
            {
                base.Opacity = value;
            }
        }


        /// <summary>
        /// Reports size changes of the wrapper, not of the inner ComboBox.
        /// </summary>
        event SizeChangedEventHandler ISPUIControl.SizeChanged
        {
            add
            {
                base.SizeChanged += value;
            }
            remove
            {
                base.SizeChanged -= value;
            }
        }
    }

    /// <summary>
    /// One entry in the list: Text is shown, and Value is what the Value property returns when the
    /// entry is selected.
    /// </summary>
    public class SPComboBoxItem
    {
        public string Text { get; set; }
        public object Value { get; set; }
    }
}
