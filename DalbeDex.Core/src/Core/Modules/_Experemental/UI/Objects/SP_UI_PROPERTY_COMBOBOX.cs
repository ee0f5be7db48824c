/*
 * Wraps a property combo box control as a scriptable UI object whose state lives in named
 * SP_ObjectProperty entries. The constructor registers each property and hooks its ValueChanged so
 * that every new value is pushed into the control's Content, with colour strings turned into
 * brushes by SPUIHelper.GetBrush. Value flows both ways: a change made in the control is written
 * back into the Value property, whose handler applies it to the control again and raises
 * OnValueChanged. The default style is applied only after all properties and handlers are in
 * place.
 */
using System.Windows;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.PropertyLists;
using DalbeDex.Core.Modules._Experemental.UI.Controls.ComboBoxes;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Properties;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_PROPERTY_COMBOBOX : SPUIObject<SPPropertyComboBoxControl>
    {
        /// <summary>
        /// Main constructor; the base receives the factory's
        /// SPUIModule.DefaultPropertyComboboxStyle, and every property below is registered with
        /// null or false as its default until a style or script sets it.
        /// </summary>
        public SP_UI_PROPERTY_COMBOBOX(SP_Factory factory, SPPropertyComboBoxControl control) : base(factory, factory.SPUIModule.DefaultPropertyComboboxStyle, control)
        {
            _label = this.RegisterProperty<string>("Label", null);
            _label.ValueChanged += (sender, args) =>
            {
                Control.Content.Label = args.NewValue;
            };
            _shortLabel = this.RegisterProperty<string>("ShortLabel", null);
            _shortLabel.ValueChanged += (sender, args) =>
            {
                Control.Content.ShortLabel = args.NewValue;
            };
            // The colour properties hold strings; each handler converts the string to a brush when
            // it changes, so the property keeps the text form while the control receives the
            // brush.
            _shortLabelColor = this.RegisterProperty<string>("ShortLabelColor", null);
            _shortLabelColor.ValueChanged += (sender, args) =>
            {
                Control.Content.ShortLabelColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _shortLabelForegroundColor = this.RegisterProperty<string>("ShortLabelForegroundColor", null);
            _shortLabelForegroundColor.ValueChanged += (sender, args) =>
            {
                Control.Content.ShortLabelForegroundColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _shortLabelChangedColor = this.RegisterProperty<string>("ShortLabelChangedColor", null);
            _shortLabelChangedColor.ValueChanged += (sender, args) =>
            {
                Control.Content.ShortLabelChangedColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _shortLabelChangedForegroundColor = this.RegisterProperty<string>("ShortLabelChangedForegroundColor", null);
            _shortLabelChangedForegroundColor.ValueChanged += (sender, args) =>
            {
                Control.Content.ShortLabelChangedForegroundColor = SPUIHelper.GetBrush(args.NewValue);
            };
            _shortLabelTooltip = this.RegisterProperty<string>("ShortLabelTooltip", null);
            _shortLabelTooltip.ValueChanged += (sender, args) =>
            {
                Control.Content.ShortLabelTooltip = args.NewValue;
            };
            // ComboBoxStyle is a whole SPPropertyList handed to the control as it is, with no
            // conversion here.
            _comboBoxStyle = this.RegisterProperty<SPPropertyList>("ComboBoxStyle", null);
            _comboBoxStyle.ValueChanged += (sender, args) =>
            {
                Control.Content.ComboBoxStyle = args.NewValue;
            };
            _items = this.RegisterProperty<SPComboBoxItem[]>("Items", null);
            _items.ValueChanged += (sender, args) =>
            {
                Control.Content.Items = args.NewValue;
            };
            // Value is typed object so any item type can be selected; its handler first sets the
            // control and then raises OnValueChanged with Control.Content.Value rather than
            // args.NewValue, so listeners get whatever the control holds after the assignment.
            _value = this.RegisterProperty<object>("Value", null);
            _value.ValueChanged += (sender, args) =>
            {
                Control.Content.Value = args.NewValue;
                _onValueChanged.Raise(null, new object[] { Control.Content.Value });
            };
            // OnValueChanged is bound to SPUIModule.ON_VALUE_CHANGED; the Value handler above
            // refers to this field through the instance, so the field is read when that handler
            // runs, not when it is attached.
            _onValueChanged = RegisterEventProperty("OnValueChanged", SPUIModule.ON_VALUE_CHANGED);
            // Changes made in the control flow back through the Value property, which runs its own
            // handler and raises OnValueChanged. Changed is copied from the control only while
            // AutoAccept is false; with AutoAccept true the Changed property keeps its last value.
            Control.Content.ValueChanged += (sender, args) =>
            {
                _value.Value = Control.Content.Value;
                if (!_autoAccept.Value)
                {
                    _changed.Value = Control.Content.Changed;
                }
            };
            _autoAccept = this.RegisterProperty<bool>("AutoAccept", false);
            _autoAccept.ValueChanged += (sender, args) =>
            {
                Control.Content.AutoAccept = args.NewValue;
            };
            // Changed goes both ways: the control feeds it through the handler above when
            // AutoAccept is false, and a script that sets it pushes the flag back into the
            // control.
            _changed = this.RegisterProperty<bool>("Changed", false);
            _changed.ValueChanged += (sender, args) =>
            {
                Control.Content.Changed = args.NewValue;
            };
            // Called last so that the default style can reach every property registered above.
            SetStyle(DefaultStyle);
        }

        /// <summary>
        /// Convenience constructor that passes a null control on to the main constructor and from
        /// there to SPUIObject's constructor.
        /// </summary>
        public SP_UI_PROPERTY_COMBOBOX(SP_Factory factory) : this(factory, null)
        {

        }

        #region Properties

        private readonly SP_ObjectProperty<string> _label;
        public SP_ObjectProperty<string> Label
        {
            get { return _label; }
        }

        private readonly SP_ObjectProperty<string> _shortLabel;
        public SP_ObjectProperty<string> ShortLabel
        {
            get { return _shortLabel; }
        }

        private readonly SP_ObjectProperty<string> _shortLabelColor;
        public SP_ObjectProperty<string> ShortLabelColor
        {
            get { return _shortLabelColor; }
        }

        private readonly SP_ObjectProperty<string> _shortLabelForegroundColor;
        public SP_ObjectProperty<string> ShortLabelForegroundColor
        {
            get { return _shortLabelForegroundColor; }
        }

        private readonly SP_ObjectProperty<string> _shortLabelChangedColor;
        public SP_ObjectProperty<string> ShortLabelChangedColor
        {
            get { return _shortLabelChangedColor; }
        }

        private readonly SP_ObjectProperty<string> _shortLabelChangedForegroundColor;
        public SP_ObjectProperty<string> ShortLabelChangedForegroundColor
        {
            get { return _shortLabelChangedForegroundColor; }
        }

        private readonly SP_ObjectProperty<string> _shortLabelTooltip;
        public SP_ObjectProperty<string> ShortLabelTooltip
        {
            get { return _shortLabelTooltip; }
        }

        private readonly SP_ObjectProperty<SPPropertyList> _comboBoxStyle;
        public SP_ObjectProperty<SPPropertyList> ComboBoxStyle
        {
            get { return _comboBoxStyle; }
        }

        private readonly SP_ObjectProperty<SPComboBoxItem[]> _items;
        public SP_ObjectProperty<SPComboBoxItem[]> Items
        {
            get { return _items; }
        }

        private readonly SP_ObjectProperty<object> _value;
        public SP_ObjectProperty<object> Value
        {
            get { return _value; }
        }

        /// <summary>
        /// An event property rather than a value property; it is raised from the Value handler with
        /// the current control value as its only argument.
        /// </summary>
        private readonly SP_ObjectEventProperty _onValueChanged;

        public SP_ObjectEventProperty OnValueChanged
        {
            get { return _onValueChanged; }
        }

        private readonly SP_ObjectProperty<bool> _autoAccept;
        public SP_ObjectProperty<bool> AutoAccept
        {
            get { return _autoAccept; }
        }

        private readonly SP_ObjectProperty<bool> _changed;
        public SP_ObjectProperty<bool> Changed
        {
            get { return _changed; }
        }
        #endregion
    }
}
