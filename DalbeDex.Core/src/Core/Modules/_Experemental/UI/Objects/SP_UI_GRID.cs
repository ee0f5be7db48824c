/*
 * Wraps a grid container control as a scriptable object with properties for scroll bar visibility
 * and for column and row definitions. Each property's change handler writes the new value to the
 * control, and the default style is applied once all properties are registered.
 */
using System.Windows.Controls;
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.PropertyLists;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Grids;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_GRID : SPUIObjectContainer<SPGridControl>
    {
        private readonly SP_ObjectProperty<int> _verticalScrollBar;
        private readonly SP_ObjectProperty<int> _horizontalScrollBar;
        private readonly SP_ObjectProperty<string> _columns;
        private readonly SP_ObjectProperty<string> _rows;

        /// <summary>
        /// The null-conditional passes a null default style when the factory has no UI module.
        /// </summary>
        public SP_UI_GRID(SP_Factory factory, SPGridControl control) : base(factory, factory.SPUIModule?.DefaultGridStyle, control)
        {
            // Stored as an int and cast to ScrollBarVisibility on change, starting from the
            // control's current setting; with WPF's values, 3 gives Visible and 1 gives Auto.
            _verticalScrollBar = RegisterProperty("VerticalScrollBar", (int)Control.VerticalScrollBar);
            _verticalScrollBar.ValueChanged += (sender, args) => { Control.VerticalScrollBar = (ScrollBarVisibility)args.NewValue; };

            _horizontalScrollBar = RegisterProperty("HorizontalScrollBar", (int)Control.HorizontalScrollBar);
            _horizontalScrollBar.ValueChanged += (sender, args) => { Control.HorizontalScrollBar = (ScrollBarVisibility)args.NewValue; };

            _columns = RegisterProperty("Columns", (string)null);
            // The raw definition string is handed to SetColumns as is, and the same pattern
            // applies to Rows and SetRows below.
            _columns.ValueChanged += (sender, args) => { Control.SetColumns(Columns.Value); };

            _rows = RegisterProperty("Rows", (string)null);
            _rows.ValueChanged += (sender, args) => { Control.SetRows(Rows.Value); };

            SetStyle(DefaultStyle);
        }

        public SP_UI_GRID(SP_Factory factory) : this(factory, null)
        {
        }

        public SP_ObjectProperty<int> VerticalScrollBar => _verticalScrollBar;

        public SP_ObjectProperty<int> HorizontalScrollBar => _horizontalScrollBar;

        public SP_ObjectProperty<string> Columns => _columns;

        public SP_ObjectProperty<string> Rows => _rows;
    }
}
