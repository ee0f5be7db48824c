using System;
using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.UI.Controls
{
    /// <summary>
    /// One tab: a header button that selects the page, and a page body that takes the children.
    /// NeedUpdate asks for the header to be restyled after the selection or enablement changes.
    /// </summary>
    public class TabContainerPageControl : TabItem, IChildContainer
    {
        private readonly Grid _body;

        public TabContainerPageControl()
        {
            _body = new Grid();
            HeaderButton = new ButtonEx();
            HeaderButton.Click += (s, e) => IsSelected = true;
            Header = HeaderButton;
            Content = _body;
            IsEnabledChanged += (s, e) => OnNeedUpdate();
        }

        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            OnNeedUpdate();
        }

        protected override void OnUnselected(RoutedEventArgs e)
        {
            base.OnUnselected(e);
            OnNeedUpdate();
        }

        private void OnNeedUpdate()
        {
            NeedUpdate?.Invoke(this, EventArgs.Empty);
        }

        public void AddChild(FrameworkElement child)
        {
            _body.Children.Add(child);
        }

        public void RemoveChild(FrameworkElement child)
        {
            _body.Children.Remove(child);
        }

        public ButtonEx HeaderButton { get; }

        public TabContainerPageSettings DefaultPage { get; set; }

        public TabContainerPageSettings ActivePage { get; set; }

        public TabContainerPageSettings DisabledPage { get; set; }

        public event EventHandler NeedUpdate;
    }
}
