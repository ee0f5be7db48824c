/*
 * Modal dialog for entering or editing a chart tag's text. GetTag fills the text box, shows the
 * window over the main window and returns how it was closed, and GetNewTag hides the remove button
 * first. Each button sets Result, whose setter closes the window. Closing it any other way returns
 * the Cancel set in the constructor.
 */
using System.Windows;
using DalbeDex.Core.Utils;

namespace DalbeDex.UI.Controls.Charts
{
    /// <summary>
    /// Логика взаимодействия для TagWindow.xaml
    /// </summary>
    public partial class TagWindow : Window
    {
        public enum TagResult
        {
            Remove,
            Ok,
            Cancel
        }

        TagResult _result;

        public TagWindow()
        {
            _result = TagResult.Cancel;
            InitializeComponent();
        }

        public TagResult GetTag(string text)
        {
            Text = text;
            // Set before ShowDialog so the modal dialog belongs to the application's main window.
            Owner = DalbeDex.App.UITools.Main;
            ShowDialog();
            return _result;
        }

        public TagResult GetNewTag()
        {
            btnRemove.Visibility = Visibility.Collapsed;
            return GetTag(string.Empty);
        }

        private void BtnRemove_Click(object sender, RoutedEventArgs e)
        {
            Result = TagResult.Remove;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // The trimmed text is written back; an empty or blank entry keeps the dialog open and
            // focuses the box.
            if ((Text = Text.Trim()).IsNullOrEmpty())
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
            get
            {
                return _result;
            }
            set
            {
                _result = value;
                // Closing here ends ShowDialog, so GetTag then returns the value just stored.
                Close();
            }
        }

        public string Text
        {
            get
            {
                return tbTag.Text;
            }
            set
            {
                tbTag.Text = value;
            }
        }
    }
}
