/*
 * Wraps a label control as a scriptable object with Text, Value and ValueFormat properties, each
 * forwarding its new value straight to the matching control member.
 */
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.PropertyLists;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Labels;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_LABEL : SPUIObject<SPLabelControl>
    {
        private readonly SP_ObjectProperty<string> _text;

        /// <summary>
        /// Held as object, so values of any type pass through to Control.Value without conversion.
        /// </summary>
        private readonly SP_ObjectProperty<object> _value;

        private readonly SP_ObjectProperty<string> _valueFormat;

        public SP_UI_LABEL(SP_Factory factory, SPLabelControl control) : base(factory, factory.SPUIModule.DefaultLabelStyle, control)
        {
            _text = RegisterProperty("Text", (string) null);
            _text.ValueChanged += (sender, args) => { Control.Text = args.NewValue; };

            _value = RegisterProperty("Value", (object) null);
            _value.ValueChanged += (sender, args) => { Control.Value = args.NewValue; };

            _valueFormat = RegisterProperty("ValueFormat", (string)null);
            _valueFormat.ValueChanged += (sender, args) => { Control.ValueFormat = args.NewValue; };

            // Applied only after every property and its handler exists.
            SetStyle(DefaultStyle);
        }

        public SP_UI_LABEL(SP_Factory factory) : this(factory, null)
        {
        }

        public SP_ObjectProperty<string> Text => _text;

        public SP_ObjectProperty<object> Value => _value;

        public SP_ObjectProperty<string> ValueFormat => _valueFormat;
    }
}
