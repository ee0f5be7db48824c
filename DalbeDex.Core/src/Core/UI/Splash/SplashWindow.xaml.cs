/*
 * A modal splash window that runs an async action once it has loaded. It hosts one SplashControl
 * step at a time in gridContent through Execute. It refuses to close until EndAction sets
 * _actionEnd, which happens after the action succeeds or fails. Show gives it UITools.Main as
 * owner when one exists.
 */
using NLog;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.Core.UI.Splash
{
    /// <summary>
    /// SplashWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SplashWindow : Window
    {
        /// <summary>
        /// ShowDialog blocks the caller until the window closes, which means until the action has
        /// ended.
        /// </summary>
        public static void Show(Func<SplashWindow, Task> action)
        {
            var splash = new SplashWindow(action);

            // An owned splash is centred on its owner and stays out of the taskbar. A splash
            // without an owner gets its own taskbar entry.
            if (DalbeDex.App.UITools.Main != null && DalbeDex.App.UITools.Main != splash)
            {
                splash.Owner = DalbeDex.App.UITools.Main;
                splash.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                splash.ShowInTaskbar = false;
            }
            else
                splash.ShowInTaskbar = true;

            splash.ShowDialog();
        }

        public SplashWindow(Func<SplashWindow, Task> action)
        {
            InitializeComponent();
            _action = action;
            this._actionEnd = false;
            this.DataContext = new SplashContext();
        }

        public SplashWindow()
            : this(null)
        { }

        /// <summary>
        /// Window_Loaded starts the action passed to the constructor, with this window as its
        /// argument.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {

            if (_action == null)
                EndAction();

            else
            {
                try
                {
                    await _action(this);
                    this.Dispatcher.Invoke(() =>
                    {
                        EndAction();
                    });
                }
                catch (Exception ex)
                {
                    // On failure the error is reported and EndAction still runs, so the
                    // window can close.
                    logger.Error(ex);
                    DalbeDex.App.UITools.Error(ex);
                    EndAction();
                }
            }
        }

        /// <summary>
        /// Every attempt to close, including the user's, is cancelled until EndAction has set
        /// _actionEnd.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_actionEnd == false)
                e.Cancel = true;
        }

        public void EndAction()
        {
            _actionEnd = true;
            this.Close();
        }

        public async Task Load(Func<Loading.LoadingContext, Task> load)
        {
            await Execute<Loading.LoadingControl>(load);
        }

        /// <summary>
        /// Creates the control on the UI thread with Activator, passing args to a matching
        /// constructor. It replaces any previous content and then awaits the control's completion
        /// task. For example, Load passes one delegate, so args is [load], and this matches
        /// LoadingControl(Func&lt;LoadingContext, Task&gt;).
        /// </summary>
        public async Task<TControl> Execute<TControl>(params object[] args) where TControl : SplashControl, new()
        {
            TControl control = default(TControl);
            DalbeDex.App.UITools.Invoke(() =>
            {
                control = (TControl)Activator.CreateInstance(typeof(TControl), args);
                gridContent.Children.Clear();
                gridContent.Children.Add(control);
            });
            await control.Execute();
            return control;
        }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly Func<SplashWindow, Task> _action;
        private bool _actionEnd;
    }
}
