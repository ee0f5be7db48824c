/*
 * Abstract WPF border that owns one child of type T and maps the ISPUI interface members onto the
 * Border's own properties. Subclasses decide where the child goes by overriding SetChild. The
 * Content setter calls SetChild on every assignment, including the first one in this constructor.
 * The normal and hover brushes are stored separately, and the visible Background is recomputed
 * whenever either brush or IsMouseOver changes. Grid placement and Disabled are forwarded to Grid
 * attached properties and to IsEnabled.
 */
using DalbeDex.Core.Modules._Experemental.UI.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Borders
{
  public abstract class SPBorderBase<T> : Border, ISPUIBorderControl, ISPUIClickableControl where T : FrameworkElement, new()
  {
    private T _content;

    /// <summary>
    /// Kept apart from Background so the hover brush can be swapped in and out without losing the
    /// normal brush.
    /// </summary>
    private Brush _backgroundColor, _backgroundColorHover;

    public SPBorderBase()
    {
      BorderThickness = new Thickness(0);

      // This runs SetChild before any subclass constructor body, so subclass fields are still
      // unset here. SPBorderMaskControl handles this by checking its grid and calling SetChild
      // again.
      Content = new T();
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      // IsMouseOver is a dependency property, so its changes arrive here. Matching on the name
      // triggers the hover swap.
      if(e.Property.Name == nameof(IsMouseOver))
        UpdateBackground();
    }

    private void UpdateBackground()
    {
      // With no hover brush, the normal brush stays while hovering. If both brushes are null,
      // Background is left as it is.
      if (IsMouseOver == true && _backgroundColorHover != null)
        Background = _backgroundColorHover;
      else if (_backgroundColor != null)
        Background = _backgroundColor;
    }

    protected abstract void SetChild(T child);

    public T Content
    {
      get => _content;
      set
      {
        _content = value;

        SetChild(_content);
      }
    }

    /// <summary>
    /// Set by callers and not tied to the visual tree. It shadows the inherited
    /// FrameworkElement.Parent under the same name.
    /// </summary>
    public ISPUIControlContainer Parent { get; set; }

    public Brush BorderColor { get => BorderBrush; set => BorderBrush = value; }

    public Thickness BorderWidth { get => BorderThickness; set => BorderThickness = value; }

    public CornerRadius BorderCorners { get => CornerRadius; set => CornerRadius = value; }

    public Brush BackgroundColor
    {
      get => _backgroundColor;
      set
      {
        _backgroundColor = value;

        UpdateBackground();
      }
    }

    public Brush BackgroundColorHover
    {
      get => _backgroundColorHover;
      set
      {
        _backgroundColorHover = value;

        UpdateBackground();
      }
    }

    /// <summary>
    /// When the content is not a Control, reads return Center and writes are ignored;
    /// HorizontalContentAlignment below follows the same rule.
    /// </summary>
    public virtual VerticalAlignment VerticalContentAlignment
    {
      get
      {
        if (_content is Control)
          return (_content as Control).VerticalContentAlignment;
        else
          return VerticalAlignment.Center;
      }
      set
      {
        if (_content is Control)
          (_content as Control).VerticalContentAlignment = value;
      }
    }

    public virtual HorizontalAlignment HorizontalContentAlignment
    {
      get
      {
        if (_content is Control)
          return (_content as Control).HorizontalContentAlignment;
        else
          return HorizontalAlignment.Center;
      }
      set
      {
        if (_content is Control)
          (_content as Control).HorizontalContentAlignment = value;
      }
    }

    #region ISPUIClickableControl impl
    /// <summary>
    /// Forwards the interface event to the routed PreviewMouseUp, so handlers run in the tunnelling
    /// phase before bubbling handlers.
    /// </summary>
    event MouseButtonEventHandler ISPUIClickableControl.PreviewMouseUp
    {
      add { PreviewMouseUp += value; }
      remove { PreviewMouseUp -= value; }
    }
    #endregion

    #region ISPUIControl impl
    VerticalAlignment ISPUIControl.VerticalAlignment { get => VerticalAlignment; set => VerticalAlignment = value; }
    HorizontalAlignment ISPUIControl.HorizontalAlignment { get => HorizontalAlignment; set => HorizontalAlignment = value; }
    double ISPUIControl.MaxWidth { get => MaxWidth; set => MaxWidth = value; }
    double ISPUIControl.MinWidth { get => MinWidth; set => MinWidth = value; }
    double ISPUIControl.MaxHeight { get => MaxHeight; set => MaxHeight = value; }
    double ISPUIControl.MinHeight { get => MinHeight; set => MinHeight = value; }
    Thickness ISPUIControl.Margin { get => Margin; set => Margin = value; }
    Thickness ISPUIControl.Padding { get => Padding; set => Padding = value; }
    Visibility ISPUIControl.Visibility { get => Visibility; set => Visibility = value; }
    double ISPUIControl.Opacity { get => Opacity; set => Opacity = value; }
    /// <summary>
    /// Stored as a Grid attached property, so it takes effect only when this element sits inside a
    /// Grid.
    /// </summary>
    public int Row { get => Grid.GetRow(this); set => Grid.SetRow(this, value); }
    public int RowSpan { get => Grid.GetRowSpan(this); set => Grid.SetRowSpan(this, value); }
    public int Column { get => Grid.GetColumn(this); set => Grid.SetColumn(this, value); }
    public int ColumnSpan { get => Grid.GetColumnSpan(this); set => Grid.SetColumnSpan(this, value); }
    /// <summary>
    /// Inverted view of IsEnabled: setting Disabled to true sets IsEnabled to false.
    /// </summary>
    public bool Disabled { get => !IsEnabled; set => IsEnabled = !value; }
    event SizeChangedEventHandler ISPUIControl.SizeChanged { add { SizeChanged += value; } remove { SizeChanged -= value; } }
    #endregion
  }
}
