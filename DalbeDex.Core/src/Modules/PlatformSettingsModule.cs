/*
 * Gives Lua scripts read access to application and user settings, write access to two display
 * flags, and change notifications for the language setting. Scripts register callbacks with
 * OnPropertyChanged. Setting Language to a new value passes one action to Platform.AddAction, and
 * that action calls every registered callback with the LANGUAGE key and the new value.
 */
using System.Collections.Generic;
using NLua;
using DalbeDex.Core;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using DalbeDex.Utils;

namespace DalbeDex.Modules
{
    [PlatformModule(12)]
    public class PlatformSettingsModule : PlatformModule
    {
        /// <summary>
        /// Callbacks are kept in registration order and may appear more than once; each entry is
        /// called separately.
        /// </summary>
        private readonly List<LuaFunction> _propertyChangedCallbacks;

        [PlatformConst(20)]
        public const string LANGUAGE = "language";

        [PlatformConst(26)]
        public const string MEASUREMENT = "measurement";

        private string _language;

        public PlatformSettingsModule(Platform platform) : base(platform)
        {
            _propertyChangedCallbacks = new List<LuaFunction>();
        }

        public PlatformSettingsModule() : this(null)
        { }

        [PlatformFunction(39)]
        public void ShowOpenFolder(bool value)
        {
            FennelinApplication.Current.Context.User.Settings.ShowOpenFolder = value;
        }

        [PlatformFunction(45)]
        public void ColorConsole(bool value)
        {
            FennelinApplication.Current.Context.User.Settings.ColorConsole = value;
        }

        [PlatformFunction(51)]
        public void OnPropertyChanged(LuaFunction callback)
        {
            _propertyChangedCallbacks.Add(callback);
        }

        [PlatformFunction(57)]
        public void OffPropertyChanged(LuaFunction callback)
        {
            // List.Remove drops only the first matching entry, so a callback added twice needs two
            // removals.
            _propertyChangedCallbacks.Remove(callback);
        }

        public string Language
        {
            get => _language;
            set
            {
                // Assigning the current value does nothing, so callbacks fire only on a real
                // change.
                if (_language == value)
                {
                    return;
                }
                _language = value;
                // Callbacks run through AddAction rather than in the setter. The lambda captures
                // value, so each action reports the value from its own assignment even if Language
                // changes again before it runs.
                Platform.AddAction(() =>
                {
                    _propertyChangedCallbacks.ForEach(cb => Platform.RunFunction(cb, LANGUAGE, value));
                });
            }
        }

        [PlatformFunction(63)]
        public string GetLanguage()
        {
            return _language;
        }

        [PlatformFunction(72)]
        public string GetMeasuring()
        {
            return FennelinApplication.Current.Context.User.Measurement.Code;
        }

        [PlatformFunction(81)]
        public string GetPlatformVersion()
        {
            return FennelinApplication.Current.Files.AppVersion;
        }

        [PlatformFunction(90)]
        public string GetLuaVersion()
        {
            return Platform.Context.Lua?.Name;
        }

        [PlatformFunction(99)]
        public string GetOSVersion()
        {
            return OSVersionInfo.GetVersion();
        }

        [PlatformFunction(108)]
        public string GetUser()
        {
            // Unregistered users get an empty string rather than their login.
            if (!FennelinApplication.Current.Context.User.IsRegistered)
            {
                return string.Empty;
            }
            return FennelinApplication.Current.Context.User.Login;
        }
    }
}
