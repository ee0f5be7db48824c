/*
 * Border that clips its content to its rounded corners. A mask Border and the content are stacked
 * in a Grid, and a visual brush of the mask becomes the content's opacity mask. The mask copies
 * Background and CornerRadius whenever they change.
 */
using System.Windows.Controls;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Borders
{
  public abstract class SPBorderMaskControl<T> : SPBorderBase<T> where T : System.Windows.FrameworkElement, new()
  {
    private Grid _grid;
    private Border _mask;

    public SPBorderMaskControl() : base()
    {
      _mask = new Border();
      _mask.Background = BackgroundColor;
      _mask.CornerRadius = BorderCorners;

      _grid = new Grid();
      _grid.Children.Add(_mask);

      Child = _grid;

      // The base constructor's SetChild ran while _grid was still null and did nothing, so the
      // content is placed here.
      SetChild(Content);
    }

    protected override void OnPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      if (e.Property.Name == nameof(Background))
        _mask.Background = Background;

      if (e.Property.Name == nameof(CornerRadius))
        _mask.CornerRadius = CornerRadius;

    }

    protected override void SetChild(T child)
    {
      if (_grid != null)
      {
        // Index 0 always holds the mask and the content takes index 1, so a new content replaces
        // the old one there.
        if (_grid.Children.Count > 1)
          _grid.Children[1] = child;
        else
          _grid.Children.Add(child);

        child.OpacityMask = new System.Windows.Media.VisualBrush(_mask);
      }
    }
  }
}
