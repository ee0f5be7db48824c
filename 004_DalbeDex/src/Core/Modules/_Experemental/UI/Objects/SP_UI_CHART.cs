using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Charts;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    /// <summary>
    /// Script-facing chart. Settings and Accept forward to the chart content.
    /// </summary>
    public class SP_UI_CHART : SPUIObject<SPChartControl>
    {
        #region PROPERTIES
        private readonly SP_ObjectProperty<string> _xFormat;
        private readonly SP_ObjectProperty<bool> _compressPoints;
        #endregion

        public SP_UI_CHART(SP_Factory factory, SPChartControl control)
            : base(factory, factory.SPUIModule.DefaultChartStyle, control)
        {
            _xFormat = RegisterProperty<string>(nameof(XFormat), null);
            _xFormat.ValueChanged += (sender, args) => Control.Content.SetXFormat(args.NewValue);

            _compressPoints = RegisterProperty<bool>(nameof(CompressPoints), false);
            _compressPoints.ValueChanged += (sender, args) => Control.Content.CompressPoints = args.NewValue;

            SetStyle(DefaultStyle);
        }

        public SP_UI_CHART(SP_Factory factory)
            : this(factory, null)
        {
        }

        /// <summary>
        /// Forwards to the chart content's Accept. This object adds no checks of its own.
        /// </summary>
        public void Accept()
        {
            Control.Content.Accept();
        }

        #region PROPERTIES
        public SP_ObjectProperty<string> XFormat => _xFormat;
        public SP_ObjectProperty<bool> CompressPoints => _compressPoints;
        #endregion
    }
}
