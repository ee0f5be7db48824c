/*
 * Tab control that implements IChildContainer by adding and removing children directly as tab
 * items.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.UI.Controls {
    public class TabContainerControl2 : TabControl, IChildContainer {
        public void AddChild(FrameworkElement child) {
            // Each child becomes one tab.
            Items.Add(child);
        }

        public void RemoveChild(FrameworkElement child) {
            Items.Remove(child);
        }
    }

}
