/*
 * Wraps a property text box control as a scriptable object whose property handlers all write into
 * Control.Content rather than the control itself. Labels, tooltip, presets and styles pass through
 * as given, colour strings are converted to brushes, and Validator starts from the content's
 * existing validator. Value and Changed sync both ways: an edit inside the content updates both
 * properties, and setting Value from script writes it back and raises OnValueChanged.
 */
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.PropertyLists;
using DalbeDex.Core.Modules._Experemental.UI.Controls.Properties;

namespace DalbeDex.Core.Modules._Experemental.UI.Objects
{
    public class SP_UI_PROPERTY_TEXTBOX : SPUIObject<SPPropertyTextBoxControl>
    {
        private readonly SP_ObjectProperty<string> _label;
        private readonly SP_ObjectProperty<string> _shortLabel;
        private readonly SP_ObjectProperty<string> _shortLabelColor;
        private readonly SP_ObjectProperty<string> _shortLabelForegroundColor;
        private readonly SP_ObjectProperty<string> _shortLabelChangedColor;
        private readonly SP_ObjectProperty<string> _shortLabelChangedForegroundColor;
        private readonly SP_ObjectProperty<string> _shortLabelTooltip;
        private readonly SP_ObjectProperty<string> _unitLabel;
        private readonly SP_ObjectProperty<SP_ValueValidator> _validator;
        private readonly SP_ObjectProperty<SPValuePreset[]> _presets;
        private readonly SP_ObjectProperty<SPPropertyList> _presetsStyle;
        private readonly SP_ObjectProperty<SPPropertyList> _textBoxStyle;
        private readonly SP_ObjectProperty<object> _value;
        /// <summary>
        /// Raised by the Value handler with a null first argument and the content's current value.
        /// </summary>
        private readonly SP_ObjectEventProperty _onValueChanged;
        private readonly SP_ObjectProperty<bool> _autoAccept;
        private readonly SP_ObjectProperty<bool> _changed;
        

        public SP_UI_PROPERTY_TEXTBOX(SP_Factory factory, SPPropertyTextBoxControl control) : base(factory, factory.SPUIModule.DefaultPropertyTextboxStyle, control)
        {
            _label = RegisterProperty( "Label", (string) null);
            // Label, ShortLabel, ShortLabelTooltip and UnitLabel pass their strings to the content
            // unchanged, null included.
            _label.ValueChanged += (sender, args) => { Control.Content.Label = args.NewValue; };

            _shortLabel = RegisterProperty("ShortLabel", (string)null);
            _shortLabel.ValueChanged += (sender, args) => { Control.Content.ShortLabel = args.NewValue; };

            _shortLabelColor = RegisterProperty("ShortLabelColor", (string)null);
            // Colour strings go through SPUIHelper.GetBrush; the four colour properties differ
            // only in which content brush they set.
            _shortLabelColor.ValueChanged += (sender, args) => { Control.Content.ShortLabelColor = SPUIHelper.GetBrush(args.NewValue); };

            _shortLabelForegroundColor = RegisterProperty("ShortLabelForegroundColor", (string)null);
            _shortLabelForegroundColor.ValueChanged += (sender, args) => { Control.Content.ShortLabelForegroundColor = SPUIHelper.GetBrush(args.NewValue); };

            _shortLabelChangedColor = RegisterProperty("ShortLabelChangedColor", (string)null);
            _shortLabelChangedColor.ValueChanged += (sender, args) => { Control.Content.ShortLabelChangedColor = SPUIHelper.GetBrush(args.NewValue); };

            _shortLabelChangedForegroundColor = RegisterProperty("ShortLabelChangedForegroundColor", (string)null);
            _shortLabelChangedForegroundColor.ValueChanged += (sender, args) => { Control.Content.ShortLabelChangedForegroundColor = SPUIHelper.GetBrush(args.NewValue); };

            _shortLabelTooltip = RegisterProperty("ShortLabelTooltip", (string)null);
            _shortLabelTooltip.ValueChanged += (sender, args) => { Control.Content.ShortLabelTooltip = args.NewValue; };

            _unitLabel = RegisterProperty("UnitLabel", (string) null);
            _unitLabel.ValueChanged += (sender, args) => { Control.Content.UnitLabel = args.NewValue; };

            // Seeded with the content's current validator, so an unset property still matches what
            // the content uses.
            _validator = RegisterProperty("Validator", Control.Content.Validator);
            _validator.ValueChanged += (sender, args) => { Control.Content.Validator = args.NewValue; };

            _presets = RegisterProperty("Presets", (SPValuePreset[]) null);
            _presets.ValueChanged += (sender, args) => { Control.Content.Presets = args.NewValue; };

            _presetsStyle = RegisterProperty("PresetsStyle", (SPPropertyList) null);
            // PresetsStyle and TextBoxStyle hand their property lists to the content as is.
            _presetsStyle.ValueChanged += (sender, args) => { Control.Content.PresetsStyle = args.NewValue; };

            _textBoxStyle = RegisterProperty("TextBoxStyle", (SPPropertyList) null);
            _textBoxStyle.ValueChanged += (sender, args) => { Control.Content.TextBoxStyle = args.NewValue; };

            _value = RegisterProperty("Value", (object) null);
            _value.ValueChanged += (sender, args) =>
            {
                Control.Content.Value = args.NewValue; 
                // The event carries Control.Content.Value read after the assignment, so it
                // reflects what the content holds rather than args.NewValue.
                _onValueChanged.Raise(null, Control.Content.Value);
            };
            // Registered after the Value handler; that handler reads this field only when it runs,
            // and Value cannot change before this line.
            _onValueChanged = RegisterEventProperty("OnValueChanged", SPUIModule.ON_VALUE_CHANGED);

            // Edits in the content feed both Value and Changed; Value is written first, so
            // OnValueChanged is raised before Changed is updated.
            Control.Content.ValueChanged += (sender, args) =>
            {
                _value.Value = Control.Content.Value;
                _changed.Value = Control.Content.Changed;
            };

            _autoAccept = RegisterProperty("AutoAccept", false);
            _autoAccept.ValueChanged += (sender, args) => { Control.Content.AutoAccept = args.NewValue; };

            _changed = RegisterProperty("Changed", false);
            // Changed is two-way as well: setting it from script writes the flag into the content,
            // while content edits overwrite it from Content.Changed.
            _changed.ValueChanged += (sender, args) => { Control.Content.Changed = args.NewValue; };

            // The style is applied after every property and handler is in place.
            SetStyle(DefaultStyle);
        }

        public SP_UI_PROPERTY_TEXTBOX(SP_Factory factory) : this(factory, null)
        {
        }

        public SP_ObjectProperty<string> Label => _label;
        public SP_ObjectProperty<string> ShortLabel => _shortLabel;
        public SP_ObjectProperty<string> ShortLabelColor => _shortLabelColor;
        public SP_ObjectProperty<string> ShortLabelForegroundColor => _shortLabelForegroundColor;
        public SP_ObjectProperty<string> ShortLabelChangedColor => _shortLabelChangedColor;
        public SP_ObjectProperty<string> ShortLabelChangedForegroundColor => _shortLabelChangedForegroundColor;
        public SP_ObjectProperty<string> ShortLabelTooltip => _shortLabelTooltip;
        public SP_ObjectProperty<string> UnitLabel => _unitLabel;
        public SP_ObjectProperty<SP_ValueValidator> Validator => _validator;
        public SP_ObjectProperty<SPValuePreset[]> Presets => _presets;
        public SP_ObjectProperty<SPPropertyList> PresetsStyle => _presetsStyle;
        public SP_ObjectProperty<SPPropertyList> TextBoxStyle => _textBoxStyle;
        public SP_ObjectProperty<object> Value => _value;
        public SP_ObjectEventProperty OnValueChanged => _onValueChanged;
        public SP_ObjectProperty<bool> AutoAccept => _autoAccept;
        public SP_ObjectProperty<bool> Changed => _changed;
    }
}
