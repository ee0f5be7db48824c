/*
 * Dims the drop-down's toggle button to half opacity while the combo box is disabled. The button
 * is found after each template application and updated on every IsEnabled change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DalbeDex.Core.UI;

namespace DalbeDex.UI.Controls
{
    public class ComboBoxEx : ComboBox
    {
        private ToggleButton _toggleButton;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _toggleButton = this.FindChild<ToggleButton>(null);
            UpdateIsEnabled();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property.Name == "IsEnabled")
            {
                UpdateIsEnabled();
            }
        }

        private void UpdateIsEnabled()
        {
            // Before a template is applied there is no button, so IsEnabled changes are ignored
            // until OnApplyTemplate syncs it.
            if (_toggleButton != null)
            {
                _toggleButton.Opacity = IsEnabled ? 1.0 : 0.5;
            }
        }
    }
}
