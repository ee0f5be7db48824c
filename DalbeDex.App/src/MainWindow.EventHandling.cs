/*
 * Restores the main window from saved settings and starts the updater when it loads. On closing,
 * it asks the user to confirm unless the application is restarting or the system is closing it.
 * After the window has closed, it saves the window's settings and disposes its context.
 */
using System.ComponentModel;
using System.Windows;
using DalbeDex.Core;
using DalbeDex.Core.DataContexts.Users.Settings;

namespace DalbeDex.App
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        #region Event handling
        //-------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (FennelinApplication.Current.Context.User.Settings.Main != null)
                FennelinApplication.Current.Context.User.Settings.Main.ToWindow(this);

            FennelinApplication.Current.Context.Updater.Start();
        }
        //-------------------------------------
        protected override void OnClosing(CancelEventArgs e)
        {
            // A restart or a system close skips the question; otherwise answering no cancels the
            // close.
            if (!(FennelinApplication.Current.IsRestarting || FennelinApplication.Current.IsSystemClose) &&
                !UITools.Question(DalbeDex.Resources.LocalizableApp.Consts.App_confirm_close))
            {
                e.Cancel = true;
            }

            base.OnClosing(e);
        }
        //-------------------------------------
        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            // The canvas is detached from its data context before the settings are taken and
            // before the context is disposed.
            canvas.DataContext = null;
            FennelinApplication.Current.Context.User.Settings.Main = new MainSettings(this);
            _context.Dispose();
        }
        //-------------------------------------
        #endregion

        //-------------------------------------
        public void ShowConsole()
        {
            canvas?.ShowConsole();
        }
        //-------------------------------------
    }
}
