using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using DalbeDex.Resources;

namespace DalbeDex.App
{
    /// <summary>
    /// Window helpers for the whole application. Every member may be called from any thread: the
    /// work is passed to the UI thread, or done in place where no application runs.
    /// </summary>
    public static class UITools
    {
        /// <summary>
        /// The application's main window, or null.
        /// </summary>
        public static Window Main => Invoke(() => Application.Current?.MainWindow);

        /// <summary>
        /// The dispatcher of the running application; null where no application runs, or where
        /// the runtime has no WPF (tests under Mono, whose dispatcher has only the Delegate forms
        /// of Invoke used here).
        /// </summary>
        private static Dispatcher GetDispatcher()
        {
            try
            {
                return GetApplicationDispatcher();
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dispatcher GetApplicationDispatcher() => Application.Current?.Dispatcher;

        public static void Invoke(Action action)
        {
            var dispatcher = GetDispatcher();
            if (dispatcher == null || dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke((Delegate)action);
        }

        public static T Invoke<T>(Func<T> func)
        {
            var dispatcher = GetDispatcher();
            if (dispatcher == null || dispatcher.CheckAccess())
                return func();
            return (T)dispatcher.Invoke((Delegate)func);
        }

        public static void BeginInvoke(Action action)
        {
            var dispatcher = GetDispatcher();
            if (dispatcher == null)
                action();
            else
                dispatcher.BeginInvoke((Delegate)action);
        }

        public static bool Question(string message)
        {
            return Message(message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public static void Error(string message)
        {
            Message(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public static void Error(Exception exception)
        {
            Error((exception.InnerException ?? exception).Message);
        }

        public static void Warning(string message)
        {
            Message(message, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public static void Info(string message)
        {
            Message(message, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Shows the window without waiting, owned by the main window.
        /// </summary>
        public static void Show(Window window)
        {
            Invoke(() =>
            {
                SetOwner(window);
                window.Show();
            });
        }

        public static bool? ShowDialog(Window window)
        {
            return Invoke(() =>
            {
                SetOwner(window);
                return window.ShowDialog();
            });
        }

        private static void SetOwner(Window window)
        {
            var main = Main;
            if (main != null && main != window && main.IsLoaded)
                window.Owner = main;
        }

        /// <summary>
        /// A message box owned by the main window while it is shown.
        /// </summary>
        private static MessageBoxResult Message(string message, MessageBoxButton buttons, MessageBoxImage image)
        {
            return Invoke(() =>
            {
                var main = Main;
                var caption = LocalizableApp.Consts.App_tittle;
                if (main != null && main.IsLoaded)
                    return MessageBox.Show(main, message, caption, buttons, image);
                return MessageBox.Show(message, caption, buttons, image);
            });
        }
    }
}
