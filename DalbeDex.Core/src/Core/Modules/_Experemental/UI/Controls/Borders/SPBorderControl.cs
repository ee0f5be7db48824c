/*
 * Border whose content is either its direct child or wrapped in a ScrollViewer, depending on the
 * two scroll-bar settings. While both are Hidden the content sits directly in the Border. Making
 * either one visible inserts a transparent, stretching ScrollViewer between them, and hiding both
 * again removes it. SetChild follows the same choice, so replacing Content keeps the current
 * wrapping.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Borders
{
  public abstract class SPBorderControl<T> : SPBorderBase<T> where T : FrameworkElement, new()
  {
    private ScrollViewer _scroll;
    private ScrollBarVisibility _verticalScrollBar;
    private ScrollBarVisibility _horizontalScrollBar;

    public SPBorderControl() : base()
    {
      _verticalScrollBar = ScrollBarVisibility.Hidden;
      _horizontalScrollBar = ScrollBarVisibility.Hidden;

      // With both settings Hidden and no viewer yet, this leaves the content as the direct child.
      UpdateScrollBar();
    }

    protected override void SetChild(T child)
    {
      if (_scroll != null)
        _scroll.Content = child;
      else
        Child =  child;
    }

    private void UpdateScrollBar()
    {
      if (_verticalScrollBar != ScrollBarVisibility.Hidden || _horizontalScrollBar != ScrollBarVisibility.Hidden)
      {
        if (_scroll == null)
        {
          _scroll = new ScrollViewer();

          _scroll.ScrollChanged += Scroll_ScrollChanged;

          // The content must be detached from the Border before it becomes the viewer's content,
          // because a WPF element can have only one logical parent.
          Child = null;
          _scroll.Content = Content;
          _scroll.VerticalAlignment = VerticalAlignment.Stretch;
          _scroll.HorizontalAlignment = HorizontalAlignment.Stretch;
          _scroll.CanContentScroll = true;
          _scroll.Background = Brushes.Transparent;

          Child = _scroll;
        }
      }
      else
      {
        if (_scroll != null)
        {
          _scroll.ScrollChanged -= Scroll_ScrollChanged;

          // The content is detached from the viewer first, for the same single-parent reason.
          _scroll.Content = null;
          _scroll = null;

          Child = Content;
        }
      }

      // Applied on every call, so a change such as Visible to Auto, which keeps the viewer, still
      // reaches it.
      if (_scroll != null)
      {
        _scroll.VerticalScrollBarVisibility = _verticalScrollBar;
        _scroll.HorizontalScrollBarVisibility = _horizontalScrollBar;
      }

    }

    private void Scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
    }

    public ScrollBarVisibility VerticalScrollBar
    {
      get => _verticalScrollBar;
      set
      {
        // An unchanged value returns early and avoids rebuilding the wrapping.
        if (_verticalScrollBar == value)
          return;

        _verticalScrollBar = value;

        UpdateScrollBar();
      }
    }

    public ScrollBarVisibility HorizontalScrollBar
    {
      get => _horizontalScrollBar;
      set
      {
        if (_horizontalScrollBar == value)
          return;

        _horizontalScrollBar = value;

        UpdateScrollBar();
      }
    }
  }
}
