/*
 * Lets scripts build and drive the user interface through handle-based objects. The constructor
 * builds one object-type registry per control kind from the shared factory, then creates default
 * resources, a default style for each control kind, four message styles, and finally wraps the
 * platform's two existing grid controls. Integer properties expose each of those objects' handle
 * values so scripts can refer to them. The remaining public methods take an already resolved
 * object or argument set, reject a null object with SPErrModule.WrongHndl, and hand the work to
 * the object itself or to the platform's message control.
 */
using System;
using NLua;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.SP.Objects;
using DalbeDex.Core.Modules._Experemental.UI.Args;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Grids;
using DalbeDex.Core.Modules._Experemental.UI.Dialogs;
using DalbeDex.Core.Modules._Experemental.UI.Objects;
using DalbeDex.Core.Modules._Experemental.UI.Styles;
using DalbeDex.Core.Modules._Experemental.UI.Types;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using DalbeDex.Core.Platforms.Attributes;
using DalbeDex.Core.Modules._Experemental.Events;
using DalbeDex.Core.Modules._Experemental.FS.Objects;
using DalbeDex.App;
using DalbeDex.Core.Modules._Experemental.FS.Args;

namespace DalbeDex.Core.Modules._Experemental.UI
{
    /// <summary>
    /// Builds on SPModuleBase, which supplies the Platform and Factory members the constructor and
    /// methods rely on.
    /// </summary>
    [PlatformModule(24)]
    public class SPUIModule : SPModuleBase
    {
        /// <summary>
        /// Styles and chart lines are registered through the plain SPObjType, while every visible
        /// control kind uses SPUIObjType.
        /// </summary>
        private readonly SPObjType<SP_UI_STYLE> _spStyleType;

        /// <summary>
        /// One registry per control kind, each bound to the module's factory in the constructor;
        /// _spGridType is also used there to wrap the platform's grids.
        /// </summary>
        private readonly SPUIObjType<SP_UI_GRID> _spGridType;
        private readonly SPUIObjType<SP_UI_PANEL> _spPanelType;
        private readonly SPUIObjType<SP_UI_LABEL> _spLabelType;
        private readonly SPUIObjType<SP_UI_TEXTBOX> _spTextBoxType;
        private readonly SPUIObjType<SP_UI_COMBOBOX> _spComboBoxType;
        private readonly SPUIObjType<SP_UI_BUTTON> _spButtonType;
        private readonly SPUIObjType<SP_UI_IMAGE> _spImageType;
        private readonly SPUIObjType<SP_UI_SPEEDO> _spSpeedoType;
        private readonly SPUIObjType<SP_UI_DIGIT_PANEL> _spDigitPanelType;
        private readonly SPUIObjType<SP_UI_PROPERTY_TEXTBOX> _spPropertyTextBoxType;
        private readonly SPUIObjType<SP_UI_PROPERTY_COMBOBOX> _spPropertyComboBoxType;
        private readonly SPUIObjType<SP_UI_CHART> _spChartType;
        /// <summary>
        /// Chart lines are not controls in their own right, so unlike charts they get the plain
        /// object-type registry.
        /// </summary>
        private readonly SPObjType<SP_UI_CHART_LINE> _spChartLineType;
        private readonly SPUIObjType<SP_UI_TABLE> _spTableType;

        /// <summary>
        /// The visibility values run 0 to 2 with visible as 0, so a zeroed integer means visible.
        /// </summary>
        [PlatformConst(27)]
        public const int VISIBILITY_COLLAPSED = 2;

        [PlatformConst(29)]
        public const int VISIBILITY_HIDDEN = 1;

        [PlatformConst(31)]
        public const int VISIBILITY_VISIBLE = 0;

        /// <summary>
        /// The vertical and horizontal alignment sets share the same numbering, 0 to 3, with
        /// stretch last in both.
        /// </summary>
        [PlatformConst(34)]
        public const int VERTICAL_ALIGN_TOP = 0;

        [PlatformConst(36)]
        public const int VERTICAL_ALIGN_CENTER = 1;

        [PlatformConst(38)]
        public const int VERTICAL_ALIGN_BOTTOM = 2;

        [PlatformConst(40)]
        public const int VERTICAL_ALIGN_STRETCH = 3;

        [PlatformConst(43)]
        public const int HORIZONTAL_ALIGN_LEFT = 0;

        [PlatformConst(45)]
        public const int HORIZONTAL_ALIGN_CENTER = 1;

        [PlatformConst(47)]
        public const int HORIZONTAL_ALIGN_RIGHT = 2;

        [PlatformConst(49)]
        public const int HORIZONTAL_ALIGN_STRETCH = 3;

        [PlatformConst(52)]
        public const int ORIENTATION_HORIZONTAL = 0;

        [PlatformConst(54)]
        public const int ORIENTATION_VERTICAL = 1;

        /// <summary>
        /// The scrollbar values are 1 to 3 and do not follow declaration order; 0 is not assigned
        /// here.
        /// </summary>
        [PlatformConst(57)]
        public const int SCROLLBAR_HIDDEN = 2;

        [PlatformConst(59)]
        public const int SCROLLBAR_AUTO = 1;

        [PlatformConst(61)]
        public const int SCROLLBAR_VISIBLE = 3;

        /// <summary>
        /// The event handles are static, so NewHndl runs once per type initialization, not once per
        /// module instance, and every module shares the same three values.
        /// </summary>
        [PlatformConst(64)]
        public static readonly int ON_CLICK = SPEventModule.NewHndl("SP_UI_ON_CLICK");

        [PlatformConst(67)]
        public static readonly int ON_RESIZE = SPEventModule.NewHndl("SP_UI_ON_RESIZE");

        [PlatformConst(70)]
        public static readonly int ON_VALUE_CHANGED = SPEventModule.NewHndl("SP_UI_ON_VALUE_CHANGED");

        /// <summary>
        /// Built from the factory alone, before any style, and never replaced after construction.
        /// </summary>
        private readonly SP_RESOURCES _defaultResources;

        /// <summary>
        /// One default style per control kind plus the chart line; each is created once in the
        /// constructor and handed out unchanged.
        /// </summary>
        private readonly SP_UI_STYLE _defaultGridStyle;
        private readonly SP_UI_STYLE _defaultPanelStyle;
        private readonly SP_UI_STYLE _defaultLabelStyle;
        private readonly SP_UI_STYLE _defaultButtonStyle;
        private readonly SP_UI_STYLE _defaultTextboxStyle;
        private readonly SP_UI_STYLE _defaultComboboxStyle;
        private readonly SP_UI_STYLE _defaultImageStyle;
        private readonly SP_UI_STYLE _defaultSpeedoStyle;
        private readonly SP_UI_STYLE _defaultDigitPanelStyle;
        private readonly SP_UI_STYLE _defaultPropertyTextboxStyle;
        private readonly SP_UI_STYLE _defaultPropertyComboboxStyle;
        private readonly SP_UI_STYLE _defaultChartStyle;
        private readonly SP_UI_STYLE _defaultChartLineStyle;
        private readonly SP_UI_STYLE _defaultTableStyle;

        /// <summary>
        /// Message styles are not chosen by callers: each Show method below always passes its own
        /// matching style.
        /// </summary>
        private readonly SP_UI_STYLE _messageSuccessStyle;
        private readonly SP_UI_STYLE _messageInfoStyle;
        private readonly SP_UI_STYLE _messageWarningStyle;
        private readonly SP_UI_STYLE _messageErrorStyle;

        /// <summary>
        /// Wrappers around controls the platform already owns, rather than new grids made by this
        /// module.
        /// </summary>
        private readonly SP_UI_GRID _rootGrid;
        private readonly SP_UI_GRID _secondGrid;

        /// <summary>
        /// Read-only views of the registries so other code can create or look up objects of each
        /// kind.
        /// </summary>
        public SPObjType<SP_UI_STYLE> SPStyleType => _spStyleType;

        public SPUIObjType<SP_UI_GRID> SPGridType => _spGridType;
        public SPUIObjType<SP_UI_PANEL> SPPanelType => _spPanelType;
        public SPUIObjType<SP_UI_LABEL> SPLabelType => _spLabelType;
        public SPUIObjType<SP_UI_TEXTBOX> SPTextBoxType => _spTextBoxType;
        public SPUIObjType<SP_UI_COMBOBOX> SPComboBoxType => _spComboBoxType;
        public SPUIObjType<SP_UI_BUTTON> SPButtonType => _spButtonType;
        public SPUIObjType<SP_UI_IMAGE> SPImageType => _spImageType;
        public SPUIObjType<SP_UI_SPEEDO> SPSpeedoType => _spSpeedoType;
        public SPUIObjType<SP_UI_DIGIT_PANEL> SPDigitPanelType => _spDigitPanelType;
        public SPUIObjType<SP_UI_PROPERTY_TEXTBOX> SPPropertyTextBoxType => _spPropertyTextBoxType;
        public SPUIObjType<SP_UI_PROPERTY_COMBOBOX> SPPropertyComboBoxType => _spPropertyComboBoxType;
        public SPUIObjType<SP_UI_CHART> SPChartType => _spChartType;
        public SPObjType<SP_UI_CHART_LINE> SPChartLineType => _spChartLineType;
        public SPUIObjType<SP_UI_TABLE> SPTableType => _spTableType;

        public SP_RESOURCES DefaultResources => _defaultResources;

        public SP_UI_STYLE DefaultGridStyle => _defaultGridStyle;
        public SP_UI_STYLE DefaultPanelStyle => _defaultPanelStyle;
        public SP_UI_STYLE DefaultLabelStyle => _defaultLabelStyle;
        public SP_UI_STYLE DefaultButtonStyle => _defaultButtonStyle;
        public SP_UI_STYLE DefaultTextboxStyle => _defaultTextboxStyle;
        public SP_UI_STYLE DefaultComboboxStyle => _defaultComboboxStyle;
        public SP_UI_STYLE DefaultImageStyle => _defaultImageStyle;
        public SP_UI_STYLE DefaultSpeedoStyle => _defaultSpeedoStyle;
        public SP_UI_STYLE DefaultDigitPanelStyle => _defaultDigitPanelStyle;
        public SP_UI_STYLE DefaultPropertyTextboxStyle => _defaultPropertyTextboxStyle;
        public SP_UI_STYLE DefaultPropertyComboboxStyle => _defaultPropertyComboboxStyle;
        public SP_UI_STYLE DefaultChartStyle => _defaultChartStyle;
        public SP_UI_STYLE DefaultChartLineStyle => _defaultChartLineStyle;
        public SP_UI_STYLE DefaultTableStyle => _defaultTableStyle;

        /// <summary>
        /// Each handle property reads the handle at call time from the object built in the
        /// constructor, so it reports whatever value that object's handle holds.
        /// </summary>
        [PlatformConst(388)]
        public int DEFAULT_RESOURCES => _defaultResources.Hndl.Value;

        [PlatformConst(393)]
        public int DEFAULT_GRID_STYLE => _defaultGridStyle.Hndl.Value;

        [PlatformConst(398)]
        public int DEFAULT_PANEL_STYLE => _defaultPanelStyle.Hndl.Value;

        [PlatformConst(403)]
        public int DEFAULT_LABEL_STYLE => _defaultLabelStyle.Hndl.Value;

        [PlatformConst(408)]
        public int DEFAULT_BUTTON_STYLE => _defaultButtonStyle.Hndl.Value;

        [PlatformConst(413)]
        public int DEFAULT_TEXTBOX_STYLE => _defaultTextboxStyle.Hndl.Value;

        [PlatformConst(418)]
        public int DEFAULT_COMBOBOX_STYLE => _defaultComboboxStyle.Hndl.Value;

        [PlatformConst(423)]
        public int DEFAULT_IMAGE_STYLE => _defaultImageStyle.Hndl.Value;

        [PlatformConst(428)]
        public int DEFAULT_SPEEDO_STYLE => _defaultSpeedoStyle.Hndl.Value;

        [PlatformConst(433)]
        public int DEFAULT_DIGIT_PANEL_STYLE => _defaultDigitPanelStyle.Hndl.Value;

        [PlatformConst(438)]
        public int DEFAULT_PROPERTY_TEXTBOX_STYLE => _defaultPropertyTextboxStyle.Hndl.Value;

        [PlatformConst(443)]
        public int DEFAULT_PROPERTY_COMBOBOX_STYLE => _defaultPropertyComboboxStyle.Hndl.Value;

        [PlatformConst(448)]
        public int DEFAULT_CHART_STYLE => _defaultChartStyle.Hndl.Value;

        [PlatformConst(453)]
        public int DEFAULT_CHART_LINE_STYLE => _defaultChartLineStyle.Hndl.Value;

        [PlatformConst(458)]
        public int DEFAULT_TABLE_STYLE => _defaultTableStyle.Hndl.Value;

        [PlatformConst(463)]
        public int MESSAGE_SUCCESS_STYLE => _messageSuccessStyle.Hndl.Value;

        [PlatformConst(468)]
        public int MESSAGE_INFO_STYLE => _messageInfoStyle.Hndl.Value;

        [PlatformConst(473)]
        public int MESSAGE_WARNING_STYLE => _messageWarningStyle.Hndl.Value;

        [PlatformConst(478)]
        public int MESSAGE_ERROR_STYLE => _messageErrorStyle.Hndl.Value;

        /// <summary>
        /// Handles for the two wrapped platform grids, letting scripts place children in them like
        /// any grid they create.
        /// </summary>
        [PlatformConst(484)]
        public int ROOT_GRID_HNDL => _rootGrid.Hndl.Value;

        [PlatformConst(489)]
        public int SECOND_GRID_HNDL => _secondGrid.Hndl.Value;

        /// <summary>
        /// Order matters: the registries are assigned first, then resources, then styles, then the
        /// grid wrappers. The style factories receive this while later fields such as the grid
        /// wrappers are still unset.
        /// </summary>
        public SPUIModule(Platform platform, SP_Factory factory) : base(platform, factory)
        {
            // Every registry is bound to the base-class Factory, the same factory passed in as the
            // factory parameter.
            _spStyleType = new SPObjType<SP_UI_STYLE>(Factory);

            _spGridType = new SPUIObjType<SP_UI_GRID>(Factory);
            _spPanelType = new SPUIObjType<SP_UI_PANEL>(Factory);
            _spLabelType = new SPUIObjType<SP_UI_LABEL>(Factory);
            _spTextBoxType = new SPUIObjType<SP_UI_TEXTBOX>(Factory);
            _spComboBoxType = new SPUIObjType<SP_UI_COMBOBOX>(Factory);
            _spButtonType = new SPUIObjType<SP_UI_BUTTON>(Factory);
            _spImageType = new SPUIObjType<SP_UI_IMAGE>(Factory);
            _spSpeedoType = new SPUIObjType<SP_UI_SPEEDO>(Factory);
            _spDigitPanelType = new SPUIObjType<SP_UI_DIGIT_PANEL>(Factory);
            _spPropertyTextBoxType = new SPUIObjType<SP_UI_PROPERTY_TEXTBOX>(Factory);
            _spPropertyComboBoxType = new SPUIObjType<SP_UI_PROPERTY_COMBOBOX>(Factory);
            _spChartType = new SPUIObjType<SP_UI_CHART>(Factory);
            _spChartLineType = new SPObjType<SP_UI_CHART_LINE>(Factory);
            _spTableType = new SPUIObjType<SP_UI_TABLE>(Factory);

            // Unlike the style defaults, resources are created from the factory parameter and do
            // not receive the module.
            _defaultResources = SP_UI_RESOURCES.CreateDefault(factory);

            // Each style class builds its default from the module itself; the order among these
            // fourteen calls is not relied on by anything shown.
            _defaultGridStyle = SP_UI_GRID_STYLE.CreateDefault(this);
            _defaultPanelStyle = SP_UI_PANEL_STYLE.CreateDefault(this);
            _defaultLabelStyle = SP_UI_LABEL_STYLE.CreateDefault(this);
            _defaultButtonStyle = SP_UI_BUTTON_STYLE.CreateDefault(this);
            _defaultTextboxStyle = SP_UI_TEXTBOX_STYLE.CreateDefault(this);
            _defaultComboboxStyle = SP_UI_COMBOBOX_STYLE.CreateDefault(this);
            _defaultImageStyle = SP_UI_IMAGE_STYLE.CreateDefault(this);
            _defaultSpeedoStyle = SP_UI_SPEEDO_STYLE.CreateDefault(this);
            _defaultDigitPanelStyle = SP_UI_DIGIT_PANEL_STYLE.CreateDefault(this);
            _defaultPropertyTextboxStyle = SP_UI_PROPERTY_TEXTBOX_STYLE.CreateDefault(this);
            _defaultPropertyComboboxStyle = SP_UI_PROPERTY_COMBOBOX_STYLE.CreateDefault(this);
            _defaultChartStyle = SP_UI_CHART_STYLE.CreateDefault(this);
            _defaultChartLineStyle = SP_UI_CHART_LINE_STYLE.CreateDefault(this);
            _defaultTableStyle = SP_UI_TABLE_STYLE.CreateDefault(this);

            // The four message styles follow the same pattern as the control defaults but are only
            // exposed as handle values, not as object properties.
            _messageSuccessStyle = SP_UI_MESSAGE_SUCCESS_STYLE.CreateDefault(this);
            _messageInfoStyle = SP_UI_MESSAGE_INFO_STYLE.CreateDefault(this);
            _messageWarningStyle = SP_UI_MESSAGE_WARNING_STYLE.CreateDefault(this);
            _messageErrorStyle = SP_UI_MESSAGE_ERROR_STYLE.CreateDefault(this);

            // Attach wraps an existing control rather than creating one, and must come after
            // _spGridType is assigned above.
            _rootGrid = _spGridType.Attach<SPGridControl>(platform.Control.RootGrid);
            _secondGrid = _spGridType.Attach<SPGridControl>(platform.Control.SecondGrid);
        }

        /// <summary>
        /// Works on any container kind, since the parameter is the shared container type rather
        /// than one control class.
        /// </summary>
        [PlatformFunction(154, Type = PlatformFunctionType.ObjProp)]
        public void ClearChildren(SPUIObjectContainer obj)
        {
            // A missing object is reported as a wrong handle rather than as a null argument, the
            // same convention every object method here follows.
            if (obj == null)
            {
                throw SPErrModule.WrongHndl();
            }

            obj.ClearChildren();
        }

        /// <summary>
        /// Takes a raw Lua table, which is wrapped and parsed into SelectWindowArgs before any UI
        /// work starts.
        /// </summary>
        [PlatformFunction(163)]
        public void SelectItem(LuaTable args)
        {
            // Parsing happens on the calling thread, so malformed arguments fail here before
            // anything is dispatched to the UI.
            var swArgs = SelectWindowArgs.Create(new LuaTableWrapper(args));

            // The window is created and shown inside UITools.Invoke because it is a UI object
            // owned by the main window.
            UITools.Invoke(() =>
            {
                var dialog = new SelectWindow(Platform, swArgs)
                {
                    Owner = UITools.Main
                };

                // ShowDialog is modal, so the select window blocks input to its owner until it is
                // closed.
                dialog.ShowDialog();
            });
        }

        /// <summary>
        /// The Lua row table is wrapped and passed straight to the table object, which decides how
        /// its fields map to columns.
        /// </summary>
        [PlatformFunction(178, Type = PlatformFunctionType.ObjProp)]
        public void TableAddRow(SP_UI_TABLE obj, LuaTable row)
        {
            if (obj == null)
            {
                throw SPErrModule.WrongHndl();
            }

            obj.AddRow(new LuaTableWrapper(row));
        }

        /// <summary>
        /// Receives all rows in a single Lua table; how existing rows are treated is decided by
        /// SP_UI_TABLE.SetRows.
        /// </summary>
        [PlatformFunction(187, Type = PlatformFunctionType.ObjProp)]
        public void TableSetRows(SP_UI_TABLE obj, LuaTable rows)
        {
            if (obj == null)
            {
                throw SPErrModule.WrongHndl();
            }

            obj.SetRows(new LuaTableWrapper(rows));
        }

        /// <summary>
        /// Saves the table's content to a file taken from the file arguments.
        /// </summary>
        [PlatformFunction(196, Type = PlatformFunctionType.ObjProp)]
        public void TableSave(SP_UI_TABLE obj, SPFSFileArgs args)
        {
            if (obj == null)
            {
                throw SPErrModule.WrongHndl();
            }

            // Only text files are accepted; a different file type, or no file at all, fails the
            // type test and falls through to WrongProps.
            if (args.File is SP_FS_TEXT_FILE textFile)
            {
                obj.Control.Content.Save(textFile);
            }
            else
            {
                throw SPErrModule.WrongProps("File");
            }
        }

        /// <summary>
        /// Mirrors TableSave: the same text-file check and the same error for any other file value.
        /// </summary>
        [PlatformFunction(207, Type = PlatformFunctionType.ObjProp)]
        public void TableLoad(SP_UI_TABLE obj, SPFSFileArgs args)
        {
            if (obj == null)
            {
                throw SPErrModule.WrongHndl();
            }

            if (args.File is SP_FS_TEXT_FILE textFile)
            {
                obj.Control.Content.Load(textFile);
            }
            else
            {
                throw SPErrModule.WrongProps("File");
            }
        }

        /// <summary>
        /// Adds one point to a chart line; SPPointArgs is passed through unchanged.
        /// </summary>
        [PlatformFunction(218, Type = PlatformFunctionType.ObjProp)]
        public void ChartLineAddPoint(SP_UI_CHART_LINE obj, SPPointArgs args)
        {
            if (obj == null)
            {
                throw SPErrModule.WrongHndl();
            }

            obj.AddPoint(args);
        }

        /// <summary>
        /// Removes a line's points; a chart shows changes only when its own methods, such as
        /// ChartAccept, are called.
        /// </summary>
        [PlatformFunction(226, Type = PlatformFunctionType.ObjProp)]
        public void ChartLineClearPoints(SP_UI_CHART_LINE obj)
        {
            if (obj == null)
            {
                throw SPErrModule.WrongHndl();
            }

            obj.ClearPoints();
        }

        /// <summary>
        /// Tells the chart object to accept its pending state; the effect is defined by
        /// SP_UI_CHART.Accept.
        /// </summary>
        [PlatformFunction(234, Type = PlatformFunctionType.ObjProp)]
        public void ChartAccept(SP_UI_CHART obj)
        {
            if (obj == null)
            {
                throw SPErrModule.WrongHndl();
            }

            obj.Accept();
        }

        /// <summary>
        /// The Show methods do not null-check their arguments; each forwards the message arguments
        /// with its fixed style to the platform's message control.
        /// </summary>
        [PlatformFunction(242, Type = PlatformFunctionType.Props)]
        public void ShowSuccess(SPMessageArgs obj)
        {
            Platform.Control.Messages.ShowSuccess(_messageSuccessStyle, obj);
        }

        [PlatformFunction(248, Type = PlatformFunctionType.Props)]
        public void ShowInfo(SPMessageArgs obj)
        {
            Platform.Control.Messages.ShowInfo(_messageInfoStyle, obj);
        }

        [PlatformFunction(254, Type = PlatformFunctionType.Props)]
        public void ShowWarning(SPMessageArgs obj)
        {
            Platform.Control.Messages.ShowWarning(_messageWarningStyle, obj);
        }

        /// <summary>
        /// Uses the error style built in the constructor, so scripts cannot pick a different style
        /// for error messages.
        /// </summary>
        [PlatformFunction(260, Type = PlatformFunctionType.Props)]
        public void ShowError(SPMessageArgs obj)
        {
            Platform.Control.Messages.ShowError(_messageErrorStyle, obj);
        }
    }
}
