using System.Windows.Controls;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// Property editor whose value is the selected value of a drop-down list.
    /// </summary>
    public class PropertyComboBoxControl : PropertyControlBase
    {
        public PropertyComboBoxControl() : this(new ComboBox())
        {
        }

        private PropertyComboBoxControl(ComboBox comboBox) : base(comboBox)
        {
            ComboBox = comboBox;
            ComboBox.SelectionChanged += (s, e) => OnValueChangedEx();
        }

        public ComboBox ComboBox { get; }

        public override object Value
        {
            get => ComboBox.SelectedValue;
            set => ComboBox.SelectedValue = value;
        }
    }
}
