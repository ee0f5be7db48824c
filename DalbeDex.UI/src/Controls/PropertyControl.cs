/*
 * A property editor built on a ValueTextBox. The box is passed to the base class as the editor,
 * and its ValueChangedEx event is forwarded as the editor's value change.
 */
using DalbeDex.Core.Luas;
using DalbeDex.Platforms;
using DalbeDex.Utils;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// Property editor whose value is typed in a text box checked by the "validator" settings.
    /// </summary>
    public class PropertyControl : PropertyControlBase
    {
        private readonly ValueTextBox _textBox;

        public PropertyControl() : this(new ValueTextBox())
        {
        }

        private PropertyControl(ValueTextBox textBox) : base(textBox)
        {
            _textBox = textBox;
            _textBox.ValueChangedEx += (s, e) => OnValueChangedEx();
        }

        public override void Init(LuaTableWrapper settings, Platform platform)
        {
            // The "validator" table from the settings goes to the text box first. Base Init then
            // receives the full settings.
            _textBox.Init(settings.GetTable("validator"));
            base.Init(settings, platform);
        }

        public override object Value
        {
            get => _textBox.Value;
            set => _textBox.Value = value;
        }
    }
}
