/*
 * Wraps a WPF StackPanel that holds SP controls one after another in the order they are added. Add
 * and Remove update each child's Parent link together with the panel's Children collection.
 * Orientation chooses whether children stack vertically or horizontally. The explicit ISPUIControl
 * members forward to the outer control's own layout properties.
 */
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Borders;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Panels
{
    public class SPPanelControl : SPBorderControl<StackPanel>, ISPUIControlContainer, ISPUIControl
    {
        /// <summary>
        /// Sets the child's Parent before appending its element. Later additions appear after the
        /// earlier ones in the stack.
        /// </summary>
        public void Add(ISPUIControl control)
        {
            control.Parent = this;
            Content.Children.Add(control as UIElement);
        }

        /// <summary>
        /// Clears the child's Parent and detaches its element. The remaining children close up the
        /// gap.
        /// </summary>
        public void Remove(ISPUIControl control)
        {
            control.Parent = null;
            Content.Children.Remove(control as UIElement);
        }

        /// <summary>
        /// Forwards to the inner StackPanel. WPF's default is Vertical.
        /// </summary>
        public Orientation Orientation
        {
            get => Content.Orientation;
            set => Content.Orientation = value;
        }

        #region ISPUIControl

        /// <summary>
        /// These act on the outer control, not on the stacked children.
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
