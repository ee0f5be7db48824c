/*
 * Wraps a speedometer-style counter control as a scriptable UI object configured through named
 * SP_ObjectProperty entries. Each property's ValueChanged handler writes the new value straight
 * onto the control itself, not onto a Content child as the combo box and table objects do. Colour
 * strings go through SPUIHelper.GetBrush, while numbers and the format string are passed
 * unchanged. Data only flows from the properties to the control; nothing here reads values back
 * from it. The default speedo style is applied once all handlers are attached.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Counters;
namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_SPEEDO : SPUIObject<SPSpeedoControl>
    {
        /// <summary>
        /// Every numeric property registers with 0 as its default, so MinValue and MaxValue both
        /// start at 0 until a style or a script sets them.
        /// </summary>
        public SP_UI_SPEEDO(SP_Factory factory, SPSpeedoControl control) : base(factory, factory.SPUIModule.DefaultSpeedoStyle, control)
        {
            _label = this.RegisterProperty<string>("Label", null);
            _label.ValueChanged += (sender, args) =>
            {
                Control.Label = args.NewValue;
            };
            _labelColor = this.RegisterProperty<string>("LabelColor", null);
            _labelColor.ValueChanged += (sender, args) =>
            {
                Control.LabelColor = SPUIHelper.GetBrush(args.NewValue);
            };
            // Value is forwarded as it is; this object does not clamp it between MinValue and
            // MaxValue.
            _value = this.RegisterProperty<double>("Value", 0);
            _value.ValueChanged += (sender, args) =>
            {
                Control.Value = args.NewValue;
            };
            _valueColor = this.RegisterProperty<string>("ValueColor", null);
            _valueColor.ValueChanged += (sender, args) =>
            {
                Control.ValueColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _valueWidth = this.RegisterProperty<double>("ValueWidth", 0);
            _valueWidth.ValueChanged += (sender, args) =>
            {
                Control.ValueWidth = args.NewValue;
            };
            // The format string is forwarded untouched, so how it is applied to Value is decided
            // by SPSpeedoControl.
            _valueFormat = this.RegisterProperty<string>("ValueFormat", null);
            _valueFormat.ValueChanged += (sender, args) =>
            {
                Control.ValueFormat = args.NewValue;
            };
            _minValue = this.RegisterProperty<double>("MinValue", 0);
            _minValue.ValueChanged += (sender, args) =>
            {
                Control.MinValue = args.NewValue;
            };
            _maxValue = this.RegisterProperty<double>("MaxValue", 0);
            _maxValue.ValueChanged += (sender, args) =>
            {
                Control.MaxValue = args.NewValue;
            };
            // PathColor and PathWidth, like BorderColor and BorderWidth, come as a pair: the
            // colour string becomes a brush and the width double is passed as is, so a width of 0
            // still reaches the control.
            _pathColor = this.RegisterProperty<string>("PathColor", null);
            _pathColor.ValueChanged += (sender, args) =>
            {
                Control.PathColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _pathWidth = this.RegisterProperty<double>("PathWidth", 0);
            _pathWidth.ValueChanged += (sender, args) =>
            {
                Control.PathWidth = args.NewValue;
            };
            _borderColor = this.RegisterProperty<string>("BorderColor", null);
            _borderColor.ValueChanged += (sender, args) =>
            {
                Control.BorderColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _borderWidth = this.RegisterProperty<double>("BorderWidth", 0);
            _borderWidth.ValueChanged += (sender, args) =>
            {
                Control.BorderWidth = args.NewValue;
            };
            _backgroundColor = this.RegisterProperty<string>("BackgroundColor", null);
            _backgroundColor.ValueChanged += (sender, args) =>
            {
                Control.BackgroundColor = SPUIHelper.GetBrush(args.NewValue);
            };
            // Runs after every handler is attached so that values set by DefaultSpeedoStyle can
            // reach the control through the handlers above.
            SetStyle(DefaultStyle);
        }
        /// <summary>
        /// Passes a null control to the main constructor, which hands it to SPUIObject's
        /// constructor together with the default speedo style.
        /// </summary>
        public SP_UI_SPEEDO(SP_Factory factory) : this(factory, null)
        {

        }
        #region Properties

        private readonly SP_ObjectProperty<string> _label;
        public SP_ObjectProperty<string> Label
        {
            get { return _label; }
        }

        private readonly SP_ObjectProperty<string> _labelColor;
        public SP_ObjectProperty<string> LabelColor
        {
            get { return _labelColor; }
        }

        /// <summary>
        /// A plain double with no conversion; unlike the combo box, this object has no
        /// OnValueChanged event property, so changes to Value are only pushed to the control.
        /// </summary>
        private readonly SP_ObjectProperty<double> _value;
        public SP_ObjectProperty<double> Value
        {
            get { return _value; }
        }

        private readonly SP_ObjectProperty<string> _valueColor;
        public SP_ObjectProperty<string> ValueColor
        {
            get { return _valueColor; }
        }

        private readonly SP_ObjectProperty<double> _valueWidth;
        public SP_ObjectProperty<double> ValueWidth
        {
            get { return _valueWidth; }
        }

        private readonly SP_ObjectProperty<string> _valueFormat;
        public SP_ObjectProperty<string> ValueFormat
        {
            get { return _valueFormat; }
        }

        private readonly SP_ObjectProperty<double> _minValue;
        public SP_ObjectProperty<double> MinValue
        {
            get { return _minValue; }
        }

        private readonly SP_ObjectProperty<double> _maxValue;
        public SP_ObjectProperty<double> MaxValue
        {
            get { return _maxValue; }
        }

        private readonly SP_ObjectProperty<string> _borderColor;
        public SP_ObjectProperty<string> BorderColor
        {
            get { return _borderColor; }
        }

        private readonly SP_ObjectProperty<double> _borderWidth;
        public SP_ObjectProperty<double> BorderWidth
        {
            get { return _borderWidth; }
        }

        private readonly SP_ObjectProperty<string> _pathColor;
        public SP_ObjectProperty<string> PathColor
        {
            get { return _pathColor; }
        }

        private readonly SP_ObjectProperty<double> _pathWidth;
        public SP_ObjectProperty<double> PathWidth
        {
            get { return _pathWidth; }
        }

        private readonly SP_ObjectProperty<string> _backgroundColor;
        public SP_ObjectProperty<string> BackgroundColor
        {
            get { return _backgroundColor; }
        }

        #endregion
    }
}
