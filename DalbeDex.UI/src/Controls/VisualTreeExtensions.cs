using System.Windows;
using System.Windows.Media;

namespace DalbeDex.Core.UI
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// First descendant of type T whose name is the given one; a null name takes any name.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string name) where T : FrameworkElement
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T found && (name == null || found.Name == name))
                    return found;

                var result = child.FindChild<T>(name);

                if (result != null)
                    return result;
            }

            return null;
        }
    }
}
