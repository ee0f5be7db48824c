using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using DalbeDex.App;
using DalbeDex.Core.Services;
using DalbeDex.Core.Utils;
using DalbeDex.Resources;

namespace DalbeDex.Core.DataContexts
{
    /// <summary>
    /// Checks the server every three minutes: a new build is downloaded into the Updates folder
    /// as Build.zip, which the launcher installs; otherwise the user's devices are updated.
    /// </summary>
    public class ApplicationUpdater
    {
        private const int UPDATE_PERIOD = 180000; // 3 mins
        private const string BUILD_PATH = "build";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly ApplicationContext _context;
        private readonly FennelinFiles _files;
        private Timer _timer;
        private int _updating;
        private string _declined;

        public ApplicationUpdater(ApplicationContext context, FennelinFiles files)
        {
            _context = context;
            _files = files;
        }

        public void Start()
        {
            Stop();
            _timer = new Timer(Timer_Tick, null, UPDATE_PERIOD, UPDATE_PERIOD);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        /// <summary>
        /// The periodic update runs on the UI thread, because it rebuilds bound lists.
        /// </summary>
        private void Timer_Tick(object state)
        {
            if (IsPaused)
                return;

            UITools.BeginInvoke(async () =>
            {
                try
                {
                    if (await Update())
                        FennelinApplication.Current.StartLauncher();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Method: Timer_Tick");
                }
            });
        }

        /// <summary>
        /// True when a new build was downloaded and the launcher must be started. Offline, or
        /// while another update runs, nothing is done.
        /// </summary>
        public async Task<bool> Update()
        {
            if (Interlocked.Exchange(ref _updating, 1) == 1)
                return false;
            try
            {
                if (!await _context.Ping())
                    return false;

                if (await UpdateBuild())
                    return true;

                await UITools.Invoke(() => _context.User.Data.Update());
                return false;
            }
            finally
            {
                _updating = 0;
            }
        }

        /// <summary>
        /// A build of another version than this one is offered once per version. It is
        /// downloaded into Tmp first, so the launcher never takes a part of it.
        /// </summary>
        private async Task<bool> UpdateBuild()
        {
            var version = (await ServerConnection.Instance.GetVersion())?.Version;
            if (version.IsNullOrEmpty() || _files.AppVersion == null || _files.Launcher == null
                || version == _files.AppVersion || version == _declined)
                return false;

            if (!UITools.Question(LocalizableApp.Consts.App_update_confirm))
            {
                _declined = version;
                return false;
            }

            var path = _files.Tmp.GetPath(FennelinFiles.BUILD_ZIP);
            await ServerConnection.Instance.GetFile(path, BUILD_PATH);
            _files.Updates.MoveFile(path);
            return true;
        }

        /// <summary>
        /// Set while a device is installed or removed; the periodic update waits.
        /// </summary>
        public bool IsPaused { get; set; }
    }
}
