/*
 * Wraps a chart control so scripts can set its XFormat, point compression and tagging through
 * named properties. Each property's ValueChanged handler writes straight to Control.Content, the
 * chart held by the control. The three tag callbacks are Lua functions stored there unchanged. The
 * chart receives the factory's platform before the tag properties are registered, and the default
 * style is applied last.
 */
using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Charts;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_CHART : SPUIObject<SPChartControl>
    {
        #region PROPERTIES
        private readonly SP_ObjectProperty<string> _xFormat;
        private readonly SP_ObjectProperty<bool> _compressPoints;
        private readonly SP_ObjectProperty<bool> _tags;
        private readonly SP_ObjectProperty<LuaFunction> _onTagAdd;
        private readonly SP_ObjectProperty<LuaFunction> _onTagUpdate;
        private readonly SP_ObjectProperty<LuaFunction> _onTagRemove;
        #endregion

        public SP_UI_CHART(SP_Factory factory, SPChartControl control)
            : base(factory, factory.SPUIModule.DefaultChartStyle, control)
        {
            // The string is handed unchanged to SetXFormat on the chart content; it defaults to
            // null.
            _xFormat = RegisterProperty<string>(nameof(XFormat), null);
            _xFormat.ValueChanged += (sender, args) => Control.Content.SetXFormat(args.NewValue);

            _compressPoints = RegisterProperty<bool>(nameof(CompressPoints), false);
            _compressPoints.ValueChanged += (sender, args) => Control.Content.CompressPoints = args.NewValue;

            // Tags lets a double click add, edit or remove a tag; the chart queues the callbacks
            // on the platform.
            Control.Content.Platform = factory.Platform;

            _tags = RegisterProperty<bool>(nameof(Tags), false);
            _tags.ValueChanged += (sender, args) => Control.Content.Tags = args.NewValue;

            // The three callbacks start as null. A script function assigned to one of them is
            // handed to the chart, which runs it for the matching tag event.
            _onTagAdd = RegisterProperty<LuaFunction>(nameof(OnTagAdd), null);
            _onTagAdd.ValueChanged += (sender, args) => Control.Content.OnTagAdd = args.NewValue;

            _onTagUpdate = RegisterProperty<LuaFunction>(nameof(OnTagUpdate), null);
            _onTagUpdate.ValueChanged += (sender, args) => Control.Content.OnTagUpdate = args.NewValue;

            _onTagRemove = RegisterProperty<LuaFunction>(nameof(OnTagRemove), null);
            _onTagRemove.ValueChanged += (sender, args) => Control.Content.OnTagRemove = args.NewValue;

            // This is the last step, so the style's values reach the chart through the handlers
            // registered above.
            SetStyle(DefaultStyle);
        }

        public SP_UI_CHART(SP_Factory factory)
            : this(factory, null)
        {
        }

        /// <summary>
        /// Forwards to the chart content; this wrapper adds no checks or state of its own.
        /// </summary>
        public void Accept()
        {
            Control.Content.Accept();
        }

        #region PROPERTIES
        public SP_ObjectProperty<string> XFormat => _xFormat;
        public SP_ObjectProperty<bool> CompressPoints => _compressPoints;
        public SP_ObjectProperty<bool> Tags => _tags;
        public SP_ObjectProperty<LuaFunction> OnTagAdd => _onTagAdd;
        public SP_ObjectProperty<LuaFunction> OnTagUpdate => _onTagUpdate;
        public SP_ObjectProperty<LuaFunction> OnTagRemove => _onTagRemove;
        #endregion
    }
}
