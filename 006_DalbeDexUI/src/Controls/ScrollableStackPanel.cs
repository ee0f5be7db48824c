using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// Stack panel inside a scroll viewer inside a border; children go to the panel. Scrolling is
    /// off until the script asks for it.
    /// </summary>
    public class ScrollableStackPanel : ContentControl, IChildContainer
    {
        public ScrollableStackPanel()
        {
            Container = new StackPanel();
            ScrollViewer = new ScrollViewer
            {
                Content = Container,
                VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
            };
            Border = new Border { Child = ScrollViewer };
            Content = Border;
        }

        public StackPanel Container { get; }

        public Border Border { get; }

        public ScrollViewer ScrollViewer { get; }

        public void AddChild(FrameworkElement child)
        {
            Container.Children.Add(child);
        }

        public void RemoveChild(FrameworkElement child)
        {
            Container.Children.Remove(child);
        }
    }
}
