using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using NLog;
using DalbeDex.App;
using DalbeDex.Core.Services;
using DalbeDex.Core.Services.Dtos;
using DalbeDex.Core.Utils;
using DalbeDex.Resources;
using DalbeDex.Services.Dtos.Locales;
using DalbeDex.Services.Dtos.Measurements;
using DalbeDex.Services.Dtos.Users;

namespace DalbeDex.Core.DataContexts.Users
{
    /// <summary>
    /// The current user: the stored user record, its folder, data and settings, and the profile
    /// edited in the profile window. Profile edits stay here until SaveProfile.
    /// </summary>
    public class UserContext : DataContextBase
    {
        private const string DEFAULT_MEASUREMENT = "metric";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly UserDto _dto;
        private readonly FennelinFolder _folder;
        private readonly UserDataContext _data;
        private readonly UserSettingsContext _settings;
        private ImageContext _icon;
        private LocaleContext _locale;
        private List<LocaleContext> _locales;
        private List<MeasurementDto> _measurements;
        private string _localeID;
        private string _measurementID;
        private bool _showConsole;
        private bool _isEditing;

        /// <summary>
        /// SHA-256 of the password, as lower-case hex; kept to check an offline sign-in.
        /// </summary>
        public static string GetHash(string password)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        public UserContext(UserDto dto, FennelinFolder folder)
        {
            _dto = dto;
            _folder = folder;
            _locale = dto.Locale != null ? new LocaleContext(dto.Locale) : LocaleContext.FromLanguage();
            _data = new UserDataContext(this);
            _settings = new UserSettingsContext(this);
            LoadProfile();
        }

        /// <summary>
        /// Drops the profile edits: the window's fields show the stored profile again.
        /// </summary>
        public void LoadProfile()
        {
            _locales = new List<LocaleContext> { Locale };
            _measurements = new List<MeasurementDto> { Measurement };
            _localeID = Locale.ID;
            _measurementID = Measurement.ID;
            _showConsole = _dto.ShowConsole;
            OnAllPropertyChanged();
        }

        /// <summary>
        /// Saves a signed-in user's profile on the server when online, then here. An empty
        /// password keeps the old one.
        /// </summary>
        public async Task SaveProfile(string password)
        {
            if (password.IsNullOrEmpty())
                password = null;

            if (Application.IsOnline == true && IsRegistered)
                await ServerConnection.Instance.Users.SetSettings(_localeID, _measurementID, password);

            if (password != null)
                _dto.Hash = GetHash(password);
            _dto.ShowConsole = _showConsole;
            _dto.Measurement = _measurements.FirstOrDefault(m => m.ID == _measurementID) ?? _dto.Measurement;
            var locale = _locales.FirstOrDefault(l => l.ID == _localeID);
            if (locale != null && locale != Locale)
            {
                _dto.Locale = locale.Dto;
                _locale = locale;
                // Names of devices and developers follow the new language.
                UITools.Invoke(() =>
                {
                    LocalizableApp.FromName(locale.Code);
                    Data.ChangeLocale(locale);
                });
            }

            Application.Save();
            UITools.Invoke(LoadProfile);
        }

        /// <summary>
        /// Sends the image as the user's icon and shows it.
        /// </summary>
        public async Task SetProfileIcon(string file)
        {
            var icon = await ServerConnection.Instance.Users.SetIcon(file);
            await UpdateFile(_dto.Icon, icon, _folder);
            _dto.Icon = icon;
            Application.Save();
            UITools.Invoke(ShowIcon);
        }

        private void ShowIcon()
        {
            var path = _dto.Icon.IsEmpty() ? null : _folder.GetExistsPath(_dto.Icon.ID);
            if (path != null)
                Icon.ByUri(path);
            else
                Icon.ByResource(null);
        }

        /// <summary>
        /// Reads the locale and measurement lists and the icon from the server for the profile
        /// window.
        /// </summary>
        private async void LoadLists()
        {
            try
            {
                if (await Application.Ping())
                {
                    var locales = await ServerConnection.Instance.Locales.GetList();
                    var measurements = await ServerConnection.Instance.Measurements.GetList();
                    await UpdateFile(null, _dto.Icon, _folder);
                    UITools.Invoke(() =>
                    {
                        Locales = locales?.Select(l => new LocaleContext(l)).ToList() ?? Locales;
                        Measurements = measurements ?? Measurements;
                        ShowIcon();
                    });
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Method: LoadLists");
            }
        }

        public UserDto Dto => _dto;
        public string Login => _dto.Login;
        public bool IsUnregistered => _dto.IsUnregistered();
        public bool IsRegistered => !_dto.IsUnregistered();
        public LocaleContext Locale => _locale;
        public MeasurementDto Measurement => _dto.Measurement ?? new MeasurementDto { Code = DEFAULT_MEASUREMENT };
        public FennelinFolder Folder => _folder;
        public UserDataContext Data => _data;
        public UserSettingsContext Settings => _settings;

        /// <summary>
        /// The user's icon; made on first use, by the profile window.
        /// </summary>
        public ImageContext Icon
        {
            get
            {
                if (_icon == null)
                {
                    _icon = new ImageContext();
                    ShowIcon();
                }
                return _icon;
            }
        }

        public bool ShowConsole
        {
            get => _showConsole;
            set => SetProperty(ref _showConsole, value);
        }

        /// <summary>
        /// Set while the profile window is open; opening it reads the lists.
        /// </summary>
        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                if (SetProperty(ref _isEditing, value) && value)
                    LoadLists();
            }
        }

        public List<LocaleContext> Locales
        {
            get => _locales;
            private set => SetProperty(ref _locales, value);
        }

        public List<MeasurementDto> Measurements
        {
            get => _measurements;
            private set => SetProperty(ref _measurements, value);
        }

        /// <summary>
        /// The locale chosen in the profile.
        /// </summary>
        public string LocaleID
        {
            get => _localeID;
            set => SetProperty(ref _localeID, value);
        }

        /// <summary>
        /// The measurement chosen in the profile.
        /// </summary>
        public string MeasurementID
        {
            get => _measurementID;
            set => SetProperty(ref _measurementID, value);
        }
    }
}
