/*
 * Modal dialog for entering or editing a tag text that reports whether the user chose Ok, Remove
 * or Cancel. GetTag shows the dialog owned by the main window and blocks until it closes. Each
 * button sets Result, which records the choice and closes the dialog. Closing it any other way
 * leaves the default of Cancel.
 */
using DalbeDex.Core.Utils;
using System.Windows;

namespace DalbeDex.Core.Modules._Experemental.UI.Controls.Charts
{
  public partial class SPTagWindow : Window
  {
    public enum TagResult { Remove, Ok, Cancel }

    TagResult _result;

    public SPTagWindow()
    {
      _result = TagResult.Cancel;

      InitializeComponent();
    }

    public TagResult GetTag(string text)
    {
      Text = text;

      Owner = App.UITools.Main;

      ShowDialog();

      return _result;
    }

    public TagResult GetNewTag()
    {
      // Remove is hidden and the box starts empty.
      btnRemove.Visibility = Visibility.Collapsed;

      return GetTag(string.Empty);
    }

    private void BtnRemove_Click(object sender, RoutedEventArgs e)
    {
      Result = TagResult.Remove;
    }

    private void BtnOk_Click(object sender, RoutedEventArgs e)
    {      
      // The trimmed text is written back into the box. If it is empty, the dialog stays open and
      // the box is refocused.
      if ((Text = Text.Trim()).IsNullOrEmpty() == true)
      {
        tbTag.Focus();
        return;
      }

      Result = TagResult.Ok;
    }

    private void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
      Result = TagResult.Cancel;
    }

    protected TagResult Result
    {
      get => _result;
      set
      {
        _result = value;

        Close();
      }
    }

    public string Text
    {
      get => tbTag.Text;
      set => tbTag.Text = value;
    }
  }
}
