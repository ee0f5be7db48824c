/*
 * Turns a full device record into a bindable device view with its gallery, info-type list, the Lua
 * record it was built from, and a display name. The constructor adds fixed commands, and Translate
 * refreshes the child contexts and the display name whenever the base class applies a new DTO and
 * locale. The commands connect the device, open its folder or its web page, and uninstall it.
 * Connecting, selection and uninstalling go through Application.User.Data, so this class only
 * forwards requests and never changes device state itself.
 */
using FontAwesome.WPF;
using DalbeDex.Core.DataContexts.Commands;
using DalbeDex.Core.Services;
using DalbeDex.Core.Services.Dtos.Objects;
using DalbeDex.Core.Services.Dtos.Objects.Devices;
using DalbeDex.Core.Utils;
using System.Diagnostics;
using System.Windows;
using FennelinCommands = DalbeDex.Resources.LocalizableApp.Consts;

namespace DalbeDex.Core.DataContexts.Objects.Devices
{
    public class DeviceContext : DeviceShortContext<DeviceDto>
    {
        private readonly GalleryContext _gallery;
        private readonly InfoTypeListContext _infoTypes;
        private string _displayName;
        private LuaDto _lua;

        /// <summary>
        /// Commands are added once, here; the generic base's InitializeCommands is empty, so later
        /// translations keep them. The open-folder command depends on the ShowOpenFolder setting as
        /// it is when the object is built. Changing the setting later does not add or remove it on
        /// existing instances.
        /// </summary>
        public DeviceContext()
        {
            this._gallery = new GalleryContext(this);
            this._infoTypes = new InfoTypeListContext(this);
            if (Application.User.Settings.ShowOpenFolder)
                this.Commands.Add(() => this.ShowOpenFolder(), FennelinCommands.CONST_NAME_Entities_cmd_open_folder, FontAwesomeIcon.FolderOpen, HorizontalAlignment.Left);
            this.Commands.Add(() => this.Connect(), FennelinCommands.CONST_NAME_Entities_cmd_connect_device, FontAwesomeIcon.Play, HorizontalAlignment.Left);
            this.Commands.Add(() => this.OpenInBrowser(), FennelinCommands.CONST_NAME_Entities_cmd_open_in_browser, FontAwesomeIcon.Link, HorizontalAlignment.Left);
            this.Commands.Add(() => this.Remove(), FennelinCommands.CONST_NAME_Entities_cmd_uninstall_device, FontAwesomeIcon.Trash, HorizontalAlignment.Right);
        }

        /// <summary>
        /// Child contexts are disposed before the base, while the object is still whole.
        /// </summary>
        public override void Dispose()
        {
            this._gallery.Dispose();
            this._infoTypes.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// The base runs first because it sets Name and IsInstalled, and Name is used below.
        /// Example: Name "Board" with Lua.Name "v2" gives DisplayName "Board (v2)". A null Lua or
        /// an empty Lua name gives just "Board".
        /// </summary>
        protected override void Translate(DeviceDto dto, ObjectLocaleDto dtoLocale, LocaleContext locale)
        {
            base.Translate(dto, dtoLocale, locale);

            this._gallery.Update(dto.Gallery);
            this._infoTypes.Update(dto.InfoTypes);

            this.Lua = dto.Lua;
            var name = this.Name;
            if (this.Lua != null && !this.Lua.Name.IsNullOrEmpty())
                name = name + " (" + this.Lua.Name + ")";
            this.DisplayName = name;
        }

        /// <summary>
        /// Hands the device folder path to the shell, which opens it in the system file browser.
        /// </summary>
        private void ShowOpenFolder()
        {
            Process.Start(this.Folder.GetPath());
        }

        /// <summary>
        /// Подключить это устройство.
        /// </summary>
        public void Connect()
        {
            if (Application.CanConnect(this))
                Application.User.Data.Selection.Connected = this;
        }

        private void OpenInBrowser()
        {
            // The page address is built from the server URL plus the "#", "devices" and device ID
            // segments.
            Process.Start(ServerConnection.Instance.Url("#", "devices", this.ID));
        }

        private void Remove()
        {
            // Removal is delegated to the user data, which owns the installed-device list.
            Application.User.Data.UninstallDevice(this);
        }

        /// <summary>
        /// Получить контекст галереи изображений.
        /// </summary>
        public GalleryContext Gallery
        {
            get { return _gallery; }
        }

        /// <summary>
        /// Получить контекст списка типов информации.
        /// </summary>
        public InfoTypeListContext InfoTypes
        {
            get { return _infoTypes; }
        }

        /// <summary>
        /// Получить или установить файл LUA, по которому построено устройство.
        /// </summary>
        public LuaDto Lua
        {
            get { return _lua; }
            private set { this.SetProperty(ref _lua, value); }
        }

        /// <summary>
        /// Получить или установить отображаемое имя устройства.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName; }
            private set { this.SetProperty(ref _displayName, value); }
        }
    }
}
