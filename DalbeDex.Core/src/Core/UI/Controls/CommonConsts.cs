using System.Windows.Input;

namespace DalbeDex.Core.UI.Controls
{
    public static class CommonConsts
    {
        /// <summary>
        /// The modifier keys of the application's own shortcuts, such as Ctrl+Shift+H for the
        /// menu.
        /// </summary>
        public const ModifierKeys SystemModifierKeys = ModifierKeys.Control | ModifierKeys.Shift;
    }
}
