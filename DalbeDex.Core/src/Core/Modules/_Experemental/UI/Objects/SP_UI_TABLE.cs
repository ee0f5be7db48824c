/*
 * Wraps a table control as a scriptable UI object: column layout and appearance are set through
 * named SP_ObjectProperty entries, while rows are pushed directly by method calls. Property
 * handlers forward each change to the control's Content, turning colour strings into brushes and
 * padding strings into thicknesses via SPUIHelper. Columns go through SetColumns rather than a
 * property assignment. Rows arrive from Lua as LuaTableWrapper values and bypass the registered
 * properties, so they are not among the values the default style sets.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Tables;
using DalbeDex.Core.Luas;
namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_TABLE : SPUIObject<SPTableControl>
    {
        public SP_UI_TABLE(SP_Factory factory, SPTableControl control) : base(factory, factory.SPUIModule.DefaultTableStyle, control)
        {
            // Columns are replaced as a whole array through SetColumns; null is the registered
            // default.
            _columns = this.RegisterProperty<SPTableColumn[]>("Columns", null);
            _columns.ValueChanged += (sender, args) =>
            {
                Control.Content.SetColumns(args.NewValue);
            };
            _linesWidth = this.RegisterProperty<double>("LinesWidth", 0);
            _linesWidth.ValueChanged += (sender, args) =>
            {
                Control.Content.LinesWidth = args.NewValue;
            };
            _linesColor = this.RegisterProperty<string>("LinesColor", null);
            _linesColor.ValueChanged += (sender, args) =>
            {
                Control.Content.LinesColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _headerBackgroundColor = this.RegisterProperty<string>("HeaderBackgroundColor", null);
            _headerBackgroundColor.ValueChanged += (sender, args) =>
            {
                Control.Content.HeaderBackgroundColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _headerForegroundColor = this.RegisterProperty<string>("HeaderForegroundColor", null);
            _headerForegroundColor.ValueChanged += (sender, args) =>
            {
                Control.Content.HeaderForegroundColor = SPUIHelper.GetBrush(args.NewValue);
            };
            // Padding is written as one space-separated string and converted by
            // SPUIHelper.GetThickness with ' ' as the separator; CellPadding below works the same
            // way.
            _headerPadding = this.RegisterProperty<string>("HeaderPadding", null);
            _headerPadding.ValueChanged += (sender, args) =>
            {
                Control.Content.HeaderPadding = SPUIHelper.GetThickness(args.NewValue, ' ');
            };
            _cellBackgroundColor = this.RegisterProperty<string>("CellBackgroundColor", null);
            _cellBackgroundColor.ValueChanged += (sender, args) =>
            {
                Control.Content.CellBackgroundColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _cellForegroundColor = this.RegisterProperty<string>("CellForegroundColor", null);
            _cellForegroundColor.ValueChanged += (sender, args) =>
            {
                Control.Content.CellForegroundColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _cellPadding = this.RegisterProperty<string>("CellPadding", null);
            _cellPadding.ValueChanged += (sender, args) =>
            {
                Control.Content.CellPadding = SPUIHelper.GetThickness(args.NewValue, ' ');
            };
            SetStyle(DefaultStyle);
        }

        public SP_UI_TABLE(SP_Factory factory) : this(factory, null)
        {
        }

        /// <summary>
        /// Adds one row to the content; the wrapper is handed to AddItem without any check here.
        /// </summary>
        public void AddRow(LuaTableWrapper row)
        {
            Control.Content.AddItem(row);
        }

        /// <summary>
        /// Passes the rows wrapper to SetItems in a single call, unlike AddRow which sends one row
        /// per call.
        /// </summary>
        public void SetRows(LuaTableWrapper rows)
        {
            Control.Content.SetItems(rows);
        }

        #region Properties
        /// <summary>
        /// These fields are not readonly, unlike those in the other UI objects, but in the code
        /// shown they are only assigned in the constructor.
        /// </summary>
        private SP_ObjectProperty<SPTableColumn[]> _columns;
        public SP_ObjectProperty<SPTableColumn[]> Columns
        {
            get { return _columns; }
        }

        private SP_ObjectProperty<double> _linesWidth;
        public SP_ObjectProperty<double> LinesWidth
        {
            get { return _linesWidth; }
        }

        private SP_ObjectProperty<string> _linesColor;
        public SP_ObjectProperty<string> LinesColor
        {
            get { return _linesColor; }
        }

        private SP_ObjectProperty<string> _headerPadding;
        public SP_ObjectProperty<string> HeaderPadding
        {
            get { return _headerPadding; }
        }

        private SP_ObjectProperty<string> _headerBackgroundColor;
        public SP_ObjectProperty<string> HeaderBackgroundColor
        {
            get { return _headerBackgroundColor; }
        }

        private SP_ObjectProperty<string> _headerForegroundColor;
        public SP_ObjectProperty<string> HeaderForegroundColor
        {
            get { return _headerForegroundColor; }
        }

        private SP_ObjectProperty<string> _cellPadding;
        public SP_ObjectProperty<string> CellPadding
        {
            get { return _cellPadding; }
        }

        private SP_ObjectProperty<string> _cellBackgroundColor;
        public SP_ObjectProperty<string> CellBackgroundColor
        {
            get { return _cellBackgroundColor; }
        }

        private SP_ObjectProperty<string> _cellForegroundColor;
        public SP_ObjectProperty<string> CellForegroundColor
        {
            get { return _cellForegroundColor; }
        }
        #endregion
    }
}
