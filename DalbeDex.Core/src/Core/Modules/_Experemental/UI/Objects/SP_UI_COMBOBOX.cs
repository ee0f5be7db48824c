/*
 * Wraps a combo box control as a scriptable object whose named properties push selection colour,
 * items and value into the control. Value syncs both ways: a selection in the control writes the
 * Value property, and any change of Value is written back to the control and raises
 * OnValueChanged.
 */
using System.Windows.Controls;
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.PropertyLists;
using DalbeDex.Core.Modules._Experemental.UI.Controls.ComboBoxes;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_COMBOBOX : SPUIObject<SPComboBoxControl>
    {
        private readonly SP_ObjectProperty<string> _selectionColor;
        private readonly SP_ObjectProperty<SPComboBoxItem[]> _items;
        private readonly SP_ObjectProperty<object> _value;
        private readonly SP_ObjectEventProperty _onValueChnaged;

        public SP_UI_COMBOBOX(SP_Factory factory, SPComboBoxControl control) : base(factory, factory.SPUIModule.DefaultComboboxStyle, control)
        {
            _selectionColor = RegisterProperty("SelectionColor", (string)null);
            // The colour string is turned into a brush by SPUIHelper.GetBrush before it reaches
            // the control.
            _selectionColor.ValueChanged += (sender, args) => { Control.SelectionColor = SPUIHelper.GetBrush(args.NewValue); };

            _items = RegisterProperty("Items", (SPComboBoxItem[])null);
            _items.ValueChanged += (sender, args) => { Control.Items = args.NewValue; };

            _value = RegisterProperty("Value", (object)null);
            _value.ValueChanged += (sender, args) =>
            {
                Control.Value = args.NewValue;
                // Raises with the control's value as it stands after the assignment above, not
                // with args.NewValue.
                _onValueChnaged.Raise(null, Control.Value);
            };
            _onValueChnaged = RegisterEventProperty("OnValueChanged", SPUIModule.ON_VALUE_CHANGED);

            // A user selection enters here and flows through the Value property, so the Value
            // handler above also raises OnValueChanged for it.
            Control.SelectionChanged += (sender, args) =>
            {
                _value.Value = Control.Value;
            }; 

            SetStyle(DefaultStyle);
        }

        public SP_UI_COMBOBOX(SP_Factory factory) : this(factory, null)
        {
        }

        public SP_ObjectProperty<string> SelectionColor => _selectionColor;
        public SP_ObjectProperty<SPComboBoxItem[]> Items => _items;
        public SP_ObjectProperty<object> Value => _value;
        public SP_ObjectEventProperty OnValueChnaged => _onValueChnaged;
    }
}
