/*
 * Wraps a panel container control as a scriptable object exposing scroll bar visibility and
 * orientation as int properties. Each handler casts the int to the WPF enum and writes it to the
 * control.
 */
using System.Windows.Controls;
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.PropertyLists;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Panels;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_PANEL : SPUIObjectContainer<SPPanelControl>
    {
        private readonly SP_ObjectProperty<int> _verticalScrollBar;
        private readonly SP_ObjectProperty<int> _horizontalScrollBar;
        private readonly SP_ObjectProperty<int> _orientation;

        /// <summary>
        /// The null-conditional passes a null default style when the factory has no UI module.
        /// </summary>
        public SP_UI_PANEL(SP_Factory factory, SPPanelControl control) : base(factory, factory.SPUIModule?.DefaultPanelStyle, control)
        {
            // Scroll bar properties start from the control's current visibility cast to int, so
            // reading them before any change reflects the control.
            _verticalScrollBar = RegisterProperty("VerticalScrollBar", (int) Control.VerticalScrollBar);
            _verticalScrollBar.ValueChanged += (sender, args) => { Control.VerticalScrollBar = (ScrollBarVisibility) args.NewValue; };

            _horizontalScrollBar = RegisterProperty("HorizontalScrollBar", (int) Control.HorizontalScrollBar);
            _horizontalScrollBar.ValueChanged += (sender, args) => { Control.HorizontalScrollBar = (ScrollBarVisibility) args.NewValue; };
            
            // Starts at -1, which is neither Horizontal (0) nor Vertical (1); a set value is cast
            // straight to Orientation, so 1 gives Vertical.
            _orientation = RegisterProperty("Orientation", -1);
            _orientation.ValueChanged += (sender, args) => { Control.Orientation = (System.Windows.Controls.Orientation)args.NewValue; };

            SetStyle(DefaultStyle);
        }

        public SP_UI_PANEL(SP_Factory factory) : this(factory, null)
        {
        }

        public SP_ObjectProperty<int> VerticalScrollBar => _verticalScrollBar;
        public SP_ObjectProperty<int> HorizontalScrollBar => _horizontalScrollBar;
        public SP_ObjectProperty<int> Orientation => _orientation;
    }
}
