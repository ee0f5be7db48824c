/*
 * Contract for a container that lets callers add and remove WPF child elements.
 */
using System.Windows.Controls;

namespace DalbeDex.UI.Controls
{
    public interface IChildContainer
    {
        void AddChild(System.Windows.FrameworkElement child);
        void RemoveChild(System.Windows.FrameworkElement child);
    }
}
