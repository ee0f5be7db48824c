/*
 * Wraps a text box control as a UI object whose validator, selection color and value are
 * registered properties that push changes to the control. Edits in the control flow back into the
 * Value property, whose handler writes the control and raises OnValueChanged, so both directions
 * share one path.
 */
using System.Windows.Controls;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.UI.Controls.TextBoxes;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_TEXTBOX : SPUIObject<SPTextBoxControl>
    {
        private readonly SP_ObjectProperty<SP_ValueValidator> _validator;
        private readonly SP_ObjectProperty<string> _selectionColor;
        private readonly SP_ObjectProperty<object> _value;
        private readonly SP_ObjectEventProperty      _onValueChnaged;
        public SP_UI_TEXTBOX(SP_Factory factory, SPTextBoxControl control) : base(factory, factory.SPUIModule.DefaultTextboxStyle, control)
        {
           
            _validator =
                RegisterProperty("Validator", Control.Validator);
            // Starts from the control's current validator and pushes later assignments back to it.
            _validator.ValueChanged += (sender, args) => { Control.Validator = args.NewValue; };

            _selectionColor =
                RegisterProperty<string>("SelectionColor", null);

            _selectionColor.ValueChanged += (sender, args) =>
            {
                // The color string is turned into a brush before it reaches the control.
                Control.SelectionColor = SPUIHelper.GetBrush(args.NewValue);
            };

            _value =
                RegisterProperty<object>("Value", null);

            _value.ValueChanged += (sender, args) =>
            {
                Control.Value = args.NewValue;
                // The event property is assigned below, before control edits are wired, so it
                // exists when this runs.
                _onValueChnaged.Raise(null,Control.Value);
            };

            _onValueChnaged = RegisterEventProperty("OnValueChanged", SPUIModule.ON_VALUE_CHANGED);

            Control.ValueChanged +=
                (sender, args) => { _value.Value = Control.Value; };


            // Runs only after every property handler is attached.
            SetStyle(DefaultStyle);

        }

        

        public SP_UI_TEXTBOX(SP_Factory factory) : this(factory, null)
        {
           


        }
        public SP_ObjectProperty<SP_ValueValidator> Validator => _validator;

        public SP_ObjectProperty<string> SelectionColor => _selectionColor;

        public SP_ObjectProperty<object> Value => _value;

        public SP_ObjectEventProperty OnValueChnaged => _onValueChnaged;
    }
}
