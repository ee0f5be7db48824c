/*
 * A WPF application subclass that owns one FennelinFiles instance and one ApplicationContext, and
 * controls how the program shuts down and what runs after it. Restart and StartLauncher store an
 * executable path and then close the main window; OnExit starts that path once base exit handling
 * has run. HardClose only raises a flag that callers read through IsSystemClose. RaiseException
 * hands an exception to the dispatcher so it is thrown on the UI thread. IsSingleInstance polls
 * the process list to find out whether another copy is running.
 */
using NLog;
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

#pragma warning disable

namespace DalbeDex.Core
{
    public class FennelinApplication : Application
    {
        #region Private fields

        /// <summary>
        /// Total polling time in milliseconds for IsSingleInstance; with 100 ms steps this gives at
        /// most 30 checks.
        /// </summary>
        private const int SINGLETONE_WAIT = 3000;

        private readonly FennelinFiles _files;
        private readonly ApplicationContext _context;
        private bool _initialized;
        /// <summary>
        /// Path to start after exit. It stays null unless Restart or StartLauncher sets it, and
        /// IsRestarting and OnExit both read it.
        /// </summary>
        private string _startApplication;
        /// <summary>
        /// Set only by HardClose and exposed through IsSystemClose.
        /// </summary>
        private bool _systemClose;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Public properties

        /// <summary>
        /// The cast throws InvalidCastException when the running Application is not a
        /// FennelinApplication.
        /// </summary>
        public static FennelinApplication Current => (FennelinApplication)Application.Current;

        #endregion

        #region Constructors

        public FennelinApplication()
        {
            _initialized = false;
            _systemClose = false;
            _startApplication = null;
            _files = new FennelinFiles();
            _context = new ApplicationContext(this);
        }

        #endregion

        #region Private methods

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            // The path was stored by Restart or StartLauncher before the window was closed. It is
            // started only after base.OnExit has finished.
            if (!_startApplication.IsNullOrEmpty())
                Process.Start(_startApplication);
        }

        #endregion

        #region Public methods

        public void Restart()
        {
            // ResourceAssembly.Location is the path of the main assembly, so OnExit launches this
            // same program again.
            _startApplication = Application.ResourceAssembly.Location;
            this.Close();
        }

        public void StartLauncher()
        {
            var files = new FennelinFiles();
            // When Launcher is null or the file is not found, the window still closes and nothing
            // is started afterwards. The path is set before closing, as in Restart, so the window
            // closes without asking.
            string launcherFile = _files.Launcher?.GetExistsPath("DalbeDex.Launcher.exe");
            if (launcherFile != null)
            {
                _startApplication = launcherFile;
            }
            else
                logger.Error("File 'DalbeDex.Launcher.exe' not found.");

            Close();
        }

        public void Close()
        {
            DalbeDex.App.UITools.Invoke(() =>
            {
                // With no main window, nothing is closed.
                this.MainWindow?.Close();
            });
        }

        public void HardClose()
        {
            _systemClose = true;
            this.Close();
        }

        public void RaiseException(Exception exception)
        {
            if (exception == null)
                return;

            // BeginInvoke queues the work and returns at once. The exception is thrown later on
            // the dispatcher thread, not to the caller, after the window is dimmed and the
            // connected selection is cleared.
            this.Dispatcher.BeginInvoke((Action)(() => 
            {
                if (this.MainWindow != null)
                    this.MainWindow.Opacity = 0.5;
                _context.User.Data.Selection.Connected  = null;
                throw exception;
            }));
        }

        public bool IsSingleInstance
        {
            get
            {
                // Sleeps 100 ms before each check and returns true at the first check where no
                // other process has the same name. The calling thread is blocked for at least 100
                // ms, and for 3000 ms before it returns false.
                for (int i = 0; i < SINGLETONE_WAIT; i += 100)
                {
                    Thread.Sleep(100);
                    var current = Process.GetCurrentProcess();
                    if (Process.GetProcesses().FirstOrDefault(p => p.ProcessName == current.ProcessName && p.Id != current.Id) == null)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public FennelinFiles Files => _files;

        public ApplicationContext Context => _context;

        public bool Initialized
        {
            get => _initialized;
            // The protected setter lets subclasses mark when initialization is finished.
            protected set => _initialized = value;
        }

        public bool IsRestarting => !this._startApplication.IsNullOrEmpty();

        public bool IsSystemClose => _systemClose;
        #endregion
    }
}
