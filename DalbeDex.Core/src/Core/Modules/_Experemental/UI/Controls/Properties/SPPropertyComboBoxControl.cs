/*
 * Wraps a PropertyComboBoxControl in an SPBorderControl so that it can be used as an
 * ISPUITextControl. TextSize and ForegroundColor read and write the FontSize and Foreground of the
 * inner Content. The ISPUIControl members are implemented explicitly and forward to the wrapper's
 * own layout properties and events, not to the inner combo box.
 */
using System;
using System.Windows;
using System.Windows.Media;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Borders;
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Properties
{
    public class SPPropertyComboBoxControl : SPBorderControl<PropertyComboBoxControl>, ISPUITextControl
    {
        /// <summary>
        /// This changes the font of the inner combo box only. The border wrapper keeps its own
        /// settings.
        /// </summary>
        public double TextSize
        {
            get { return Content.FontSize; }
            set { Content.FontSize = value; }
        }

        public Brush ForegroundColor
        {
            get { return Content.Foreground; }
            set { Content.Foreground = value; }
        }

        public Brush SelectionColor
        {
            get { return Content.Foreground; }
            set { }
        }


        #region ISPUIControl

        /// <summary>
        /// These forward to the border wrapper, so margin, padding, alignment, size limits,
        /// visibility and opacity set through the interface apply around the combo box, not inside
        /// it.
        /// </summary>
        VerticalAlignment ISPUIControl.VerticalAlignment { get { return VerticalAlignment; } set { VerticalAlignment = value; } }
        HorizontalAlignment ISPUIControl.HorizontalAlignment { get { return HorizontalAlignment; } set { HorizontalAlignment = value; } }
        Double ISPUIControl.MaxWidth { get { return MaxWidth; } set { MaxWidth = value; } }
        Double ISPUIControl.MinWidth { get { return MinWidth; } set { MinWidth = value; } }
        Double ISPUIControl.MaxHeight { get { return MaxHeight; } set { MaxHeight = value; } }
        Double ISPUIControl.MinHeight { get { return MinHeight; } set { MinHeight = value; } }
        Thickness ISPUIControl.Margin { get { return Margin; } set { Margin = value; } }
        Thickness ISPUIControl.Padding { get { return Padding; } set { Padding = value; } }
        Visibility ISPUIControl.Visibility { get { return Visibility; } set { Visibility = value; } }
        Double ISPUIControl.Opacity { get { return Opacity; } set { Opacity = value; } }
        /// <summary>
        /// Handlers added through the interface are attached to the wrapper's SizeChanged, so they
        /// fire when the border resizes.
        /// </summary>
        event SizeChangedEventHandler ISPUIControl.SizeChanged { add { SizeChanged += value; } remove { SizeChanged -= value; } }

        #endregion
    }
}
