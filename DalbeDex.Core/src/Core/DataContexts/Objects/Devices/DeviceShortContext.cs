/*
 * Forms the shared base for device contexts: it holds the install flag, the lazily built on-disk
 * folder for the device, and the double-click action. Translate applies the DTO and then queries
 * the user data for the install state. A change to that state calls the virtual
 * InitializeCommands, which subclasses override to rebuild commands. DeviceFolder maps a device ID
 * to a fixed layout of subfolders under the user's Devices folder, including firmware files that
 * can be grouped by a key.
 */
using DalbeDex.Core.DataContexts.Commands;
using DalbeDex.Core.DataContexts.Users;
using DalbeDex.Core.Services.Dtos.Objects;
using DalbeDex.Core.Services.Dtos.Objects.Devices;
using System.IO;
using FontAwesome.WPF;
using FennelinCommands = DalbeDex.Resources.LocalizableApp.Consts;
using DalbeDex.Core.Services;

namespace DalbeDex.Core.DataContexts.Objects.Devices
{
    public class DeviceShortContext<T> : ObjectContext<T>
        where T : DeviceShortDto
    {
        private const string DEFAULT_DEVICE_IMAGE_RESOURCE = "device.png";
        private DeviceFolder _folder;

        /// <summary>
        /// The folder lives at the user folder path, then "Devices", then the device ID. The
        /// subfolder handles are created once in the constructor.
        /// </summary>
        public class DeviceFolder : FennelinFolder
        {
            private const string DEVICES_FOLDER = "Devices";
            private const string IMAGES_FOLDER = "Images";
            private const string GALLERY_FOLDER = "Gallery";
            private const string INFOS_FOLDER = "Infos";
            public const string LUA_FOLDER = "Lua";
            public const string USER_DATA_FOLDER = "UserData";
            public const string FIRMAWARE_FOLDER = "Firmwares";

            private readonly string _deviceID;
            private readonly FennelinFolder _images;
            private readonly FennelinFolder _gallery;
            private readonly FennelinFolder _infos;
            private readonly FennelinFolder _lua;
            private readonly FennelinFolder _firmwares;
            private readonly FennelinFolder _userData;

            public DeviceFolder(string deviceID) : base(FennelinApplication.Current.Context.User.Folder.GetPath(), DEVICES_FOLDER, deviceID)
            {
                this._deviceID = deviceID;
                this._images = this.GetFolder(IMAGES_FOLDER);
                this._gallery = this.GetFolder(GALLERY_FOLDER);
                this._infos = this.GetFolder(INFOS_FOLDER);
                this._lua = this.GetFolder(LUA_FOLDER);
                this._userData = this.GetFolder(USER_DATA_FOLDER);
                this._firmwares = this.GetFolder(FIRMAWARE_FOLDER);
            }

            /// <summary>
            /// Получисть путь к файла внутри папки firmware.
            /// </summary>
            /// <param name="id">Идентификатор файла прошивки.</param>
            /// <param name="key">Параметр, уникальный для данного устройства
            /// и влияющий на скачивание прошивки, например, его версия.</param>
            /// <returns>Имя файла сформированное данным методом.</returns>
            public string GetFirmwarePath(string id, string key = null)
            {
                if(string.IsNullOrEmpty(key))
                {
                    return this._firmwares.GetPath(id);
                }
                return this._firmwares.GetPath(key, id);
            }
            /// <summary>
            /// Очистить вложенные папки с таким именем, если они содержат
            /// файлы.
            /// </summary>
            /// <param name="id">Имя файла, по которому можно его точно
            /// опознать.</param>
            public void ClearFirmware(string id)
            {
                foreach (var dir in Directory.GetDirectories(this._firmwares.GetPath()))
                {
                    var file = Path.Combine(dir, id);
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }

            /// <summary>
            /// Получить идентификатор устройства.
            /// </summary>
            public string DeviceID => this._deviceID;
            public FennelinFolder Images => this._images;
            public FennelinFolder Gallery => this._gallery;
            public FennelinFolder Infos => this._infos;
            public FennelinFolder Lua => this._lua;
            public FennelinFolder Firmwares => this._firmwares;
            public FennelinFolder UserData => this._userData;
        }

        /// <summary>
        /// Double-clicking an entry does not connect this entry. It asks the currently selected
        /// full device to connect.
        /// </summary>
        public DeviceShortContext()
        {
            this.DoubleClickCommand = new CommandContext(() => this.Connect());
        }

        protected virtual void InitializeCommands()
        {
        }

        /// <summary>
        /// IsInstalled may already have rebuilt the commands on change. The explicit call below
        /// rebuilds them even when the flag stayed the same. A null DTO passes a null ID to the
        /// installed check.
        /// </summary>
        protected override void Translate(T dto, ObjectLocaleDto dtoLocale, LocaleContext locale)
        {
            base.Translate(dto, dtoLocale, locale);
            this.IsInstalled = Application.User.Data.IsDeviceInstalled(dto?.ID);
            this.InitializeCommands();
        }

        protected override string GetDefaultImage()
        {
            return DEFAULT_DEVICE_IMAGE_RESOURCE;
        }

        /// <summary>
        /// Returns null when no DTO is set, because Folder is null then.
        /// </summary>
        protected override FennelinFolder GetImagesFolder()
        {
            return this.Folder?.Images;
        }

        /// <summary>
        /// Does nothing when no full device is selected. It also does nothing when the connected
        /// device already has this entry's ID, so double-clicking the connected device does not
        /// reconnect it.
        /// </summary>
        private void Connect()
        {
            var selection = Application.User.Data.Selection;
            if (selection.CurrentDevice != null)
            {
                if (selection.Connected == null || selection.Connected.ID != this.ID)
                {
                    selection.CurrentDevice.Connect();
                }
            }
        }

        public DeviceFolder Folder
        {
            // The cache is keyed on the DTO ID. It is built on first use, cleared when the DTO
            // goes away, and rebuilt when the ID changes, for example from "a" to "b". Without a
            // DTO the result is null.
            get
            {
                if (this._folder == null)
                {
                    if (this.Dto != null)
                        this._folder = new DeviceFolder(Dto.ID);
                }
                else if (this.Dto == null)
                    this._folder = null;
                else if (this._folder.DeviceID != this.Dto.ID)
                    this._folder = new DeviceFolder(Dto.ID);
                return this._folder;
            }
        }

        private bool _isInstalled;
        public bool IsInstalled
        {
            get { return this._isInstalled; }
            // Commands are rebuilt only when the value actually changes.
            set
            {
                if (this.SetProperty(ref _isInstalled, value))
                    this.InitializeCommands();
            }
        }
    }
}
