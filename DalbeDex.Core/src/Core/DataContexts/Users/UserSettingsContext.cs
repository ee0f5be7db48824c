/*
 * Loads and saves per-user window layouts and display flags in a JSON file in the user's folder.
 * Load fills the fields directly, without change notifications. Every setter writes the whole file
 * straight away: window settings on each assignment, and the two flags only when their value
 * changes.
 */
using Newtonsoft.Json;
using NLog;
using DalbeDex.Core.DataContexts.Users.Settings;
using System;
using System.IO;
using System.Text;

namespace DalbeDex.Core.DataContexts.Users
{
    public class UserSettingsContext : DataContextBase
    {
        readonly UserContext _user;
        MainSettings _main;
        ConsoleSettings _console;
        MonitorSettings _monitor;
        bool _showOpenFolder;
        /// <summary>
        /// Stays false until a settings file is loaded. Only a loaded file without the entry turns
        /// it on.
        /// </summary>
        bool _colorConsole;

        static readonly Logger logger = LogManager.GetCurrentClassLogger();
        const string FILE_NAME_SETTINGS = "user_settings.json";

        public UserSettingsContext(UserContext user)
        {
            _user = user;
        }

        /// <summary>
        /// Прочитать файл с настойками пользователя.
        /// </summary>
        public void Load()
        {
            var path = _user.Folder.GetPath(FILE_NAME_SETTINGS);
            try
            {
                var text = string.Empty;
                if (File.Exists(path))
                {
                    using (StreamReader sr = new StreamReader(path))
                    {
                        text = sr.ReadToEnd();
                    }
                }
                if (!string.IsNullOrEmpty(text))
                {
                    var settings = JsonConvert.DeserializeObject<UserSettings>(text);
                    this._main = settings.Main;
                    this._console = settings.Console;
                    this._monitor = settings.Monitor;
                    this._showOpenFolder = settings.ShowOpenFolder;
                    this._colorConsole = !settings.ColorConsole.HasValue || settings.ColorConsole.Value;
                }
            }
            catch (Exception error)
            {
                logger.Error(error);
            }
        }

        /// <summary>
        /// Записать настройки учетной записи в файл.
        /// </summary>
        public void Save()
        {
            var path = _user.Folder.GetPath(FILE_NAME_SETTINGS);
            using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
            {
                var settings = new UserSettings()
                {
                    Main = this._main,
                    Console = this._console,
                    Monitor = this._monitor,
                    ShowOpenFolder = this._showOpenFolder,
                    ColorConsole = this._colorConsole
                };
                var text = JsonConvert.SerializeObject(settings, Formatting.Indented, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                sw.Write(text);
            }
        }

        public MainSettings Main
        {
            get { return _main; }
            // Saves on every assignment, even the same object, and raises no property change.
            set
            {
                this._main = value;
                this.Save();
            }
        }

        public ConsoleSettings Console
        {
            get { return _console; }
            set
            {
                this._console = value;
                this.Save();
            }
        }

        public MonitorSettings Monitor
        {
            get { return _monitor; }
            set
            {
                this._monitor = value;
                this.Save();
            }
        }

        public bool ShowOpenFolder
        {
            get { return _showOpenFolder; }
            set
            {
                // The two flags save only when SetProperty reports a real change.
                if (this.SetProperty(ref _showOpenFolder, value))
                    this.Save();
            }
        }

        public bool ColorConsole
        {
            get { return _colorConsole; }
            set
            {
                if (this.SetProperty(ref _colorConsole, value))
                    this.Save();
            }
        }
    }
}
