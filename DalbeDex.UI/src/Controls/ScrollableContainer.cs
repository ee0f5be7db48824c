using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// Panel inside a scroll viewer inside a border; children go to the panel. Scrolling is off
    /// until the script asks for it.
    /// </summary>
    public abstract class ScrollableContainer<T> : ContentControl, IChildContainer where T : Panel, new()
    {
        protected ScrollableContainer()
        {
            Container = new T();
            ScrollViewer = new ScrollViewer
            {
                Content = Container,
                VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled
            };
            Border = new Border { Child = ScrollViewer };
            Content = Border;
        }

        public T Container { get; }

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

    /// <summary>
    /// Grid of the canvas, scrollable on request.
    /// </summary>
    public class ScrollableGrid : ScrollableContainer<Grid>
    {
    }

    /// <summary>
    /// Stack panel of the canvas, scrollable on request.
    /// </summary>
    public class ScrollableStackPanel : ScrollableContainer<StackPanel>
    {
    }
}
