using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using DalbeDex.Core.DataContexts.Objects.Devices;
using DalbeDex.Core.DataContexts.Users;
using DalbeDex.Core.Events;
using DalbeDex.Core.Services;
using DalbeDex.Resources;
using DalbeDex.Services.Dtos.Users;

namespace DalbeDex.Core.DataContexts
{
    /// <summary>
    /// The application's state: the users known on this machine and the current one, the server
    /// status and the updater. The users are kept in the Data folder's settings.json.
    /// </summary>
    public class ApplicationContext : DataContextBase
    {
        private const string USERS_FOLDER = "Users";
        private const string GUEST_FOLDER = "Guest";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The content of settings.json.
        /// </summary>
        private class ApplicationSettings
        {
            [JsonProperty("users")]
            public List<UserDto> Users { get; set; }

            [JsonProperty("current")]
            public string Current { get; set; }
        }

        private readonly FennelinFiles _files;
        private readonly ApplicationUpdater _updater;
        private List<UserDto> _users;
        private UserContext _user;
        private bool? _isOnline;

        /// <summary>
        /// Asked before a device connects; a handler sets Value to false to refuse.
        /// </summary>
        public event EventHandler<EventArgs<bool>> BeforeConnect;

        public ApplicationContext(FennelinApplication application)
        {
            _files = application.Files;
            _updater = new ApplicationUpdater(this, _files);
            _users = new List<UserDto>();
        }

        /// <summary>
        /// Reads the users; the last current user, else the guest, becomes the current one.
        /// </summary>
        public void Load()
        {
            ApplicationSettings settings = null;
            try
            {
                var path = _files.Data.GetExistsPath(FennelinFiles.SETTINGS_JSON);
                if (path != null)
                    settings = JsonConvert.DeserializeObject<ApplicationSettings>(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Method: Load");
            }

            _users = settings?.Users ?? new List<UserDto>();
            var user = FindUser(settings?.Current);
            if (user == null)
                user = GetGuest();
            User = CreateUser(user);
        }

        public void Save()
        {
            var settings = new ApplicationSettings { Users = _users, Current = User?.Login };
            var text = JsonConvert.SerializeObject(settings, Formatting.Indented,
                new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            File.WriteAllText(_files.Data.GetPath(FennelinFiles.SETTINGS_JSON), text, Encoding.UTF8);
        }

        /// <summary>
        /// The stored user with this login; the guest has none. Null when unknown.
        /// </summary>
        public UserDto FindUser(string login)
        {
            return _users.Find(u => u.Login == login);
        }

        /// <summary>
        /// Makes the user current, in place of the stored user with the same login. Null gives
        /// the guest, who starts without the sign-in next time.
        /// </summary>
        public void SetUser(UserDto user)
        {
            if (user == null)
            {
                user = GetGuest();
                user.SavePassword = true;
            }
            else
            {
                var index = _users.FindIndex(u => u.Login == user.Login);
                if (index >= 0)
                    _users[index] = user;
                else
                    _users.Add(user);
            }
            User = CreateUser(user);
        }

        /// <summary>
        /// Signs out: the session cookie is dropped, and the next start shows the sign-in.
        /// </summary>
        public void Login()
        {
            var user = FindUser(User.Login);
            if (user != null)
            {
                user.SavePassword = false;
                user.Cookie = null;
            }
            Save();
        }

        public async Task<bool> Ping()
        {
            IsOnline = await ServerConnection.Instance.Ping();
            return IsOnline == true;
        }

        /// <summary>
        /// True when a new build was downloaded, and the launcher must be started.
        /// </summary>
        public Task<bool> Update()
        {
            return _updater.Update();
        }

        public bool CanConnect(DeviceContext device)
        {
            var args = new EventArgs<bool>(true);
            BeforeConnect?.Invoke(this, args);
            return args.Value;
        }

        private UserDto GetGuest()
        {
            var guest = FindUser(null);
            if (guest == null)
                _users.Add(guest = new UserDto());
            return guest;
        }

        private UserContext CreateUser(UserDto user)
        {
            var folder = _files.Data.GetFolder(USERS_FOLDER, user.IsUnregistered() ? GUEST_FOLDER : user.ID);
            return new UserContext(user, folder);
        }

        public UserContext User
        {
            get => _user;
            private set => SetProperty(ref _user, value);
        }

        /// <summary>
        /// Null until the first ping.
        /// </summary>
        public bool? IsOnline
        {
            get => _isOnline;
            private set => SetProperty(ref _isOnline, value);
        }

        public ApplicationUpdater Updater => _updater;

        public string Title => LocalizableApp.Consts.App_tittle;

        public ServerConnection Remote => ServerConnection.Instance;
    }
}
