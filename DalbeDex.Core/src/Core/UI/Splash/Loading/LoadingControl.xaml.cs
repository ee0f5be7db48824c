/*
 * A splash step that runs a supplied async action against its LoadingContext. On success it
 * completes its task straight away. On failure it shows the error message and completes only when
 * the OK button is clicked.
 */
using NLog;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.UI.Splash.Loading
{
    /// <summary>
    /// LoadingControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LoadingControl : SplashControl
    {
        public LoadingControl(Func<LoadingContext, Task> action)
        {
            InitializeComponent();
            _action = action;
            this.DataContext = new LoadingContext();
        }

        public LoadingControl()
            : this(null)
        { }

        /// <summary>
        /// Called by SplashControl.Execute through Task.Run, so it starts off the UI thread. The
        /// DataContext is fetched inside UITools.Invoke.
        /// </summary>
        protected override async void OnExecute()
        {
            // With no action the step completes at once.
            if (_action == null)
                EndTask();
            else
            {
                LoadingContext context = null;
                DalbeDex.App.UITools.Invoke(() =>
                {
                    context = (LoadingContext)this.DataContext;
                });

                try
                {
                    await _action(context);
                    EndTask();
                }
                catch (Exception e)
                {
                    logger.Error(e);
                    // Only one level of InnerException is unwrapped before the message is shown.
                    e = e.InnerException ?? e;
                    // EndTask is not called here, so the step's task stays pending until
                    // BtnOk_Click.
                    context.ErrorMessage = e.Message;
                }
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            EndTask();
        }

        private readonly Func<LoadingContext, Task> _action;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    }
}
