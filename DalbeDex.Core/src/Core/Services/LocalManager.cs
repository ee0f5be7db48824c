/*
 * Keeps a local cache of user settings and downloaded device and manufacturer data as JSON files,
 * and syncs that cache and its image, Lua, document and firmware files from DataManager.Remote.
 * Load methods read JSON and then run the Validate methods, which fill in defaults. The shared
 * _updating flag batches work. Begin methods set it so that UpdateDevice and UpdateManufacturer
 * skip their own save. End methods validate and save once. Cancel methods reload the JSON file to
 * drop changes held in memory. Files already written or deleted on disk are not rolled back.
 * UpdateAll uses _settings, so LoadSettings must run before it.
 */
using Newtonsoft.Json;
using DalbeDex.Core.Services.Entities;
using DalbeDex.Core.Services.Events;
using DalbeDex.Core.Services.Files;
using DalbeDex.Core.Utils;
using DalbeDex.Resources;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace DalbeDex.Core.Services
{
    public class LocalManager
    {
        #region Fields

        /// <summary>
        /// Most entries kept in _data.Recent; AddRecent trims the oldest entry once the list grows
        /// past this.
        /// </summary>
        const int RECENT_COUNT = 5;

        const string DATA_FILE_NAME = "data.json";
        const string SETTINGS_FILE_NAME = "settings.json";

        /// <summary>
        /// One flag serves both settings and data batches. While it is true, UpdateDevice and
        /// UpdateManufacturer leave validating and saving to the End methods.
        /// </summary>
        bool _updating;

        Settings _settings;
        LocalData _data;

        #endregion

        #region Local

        /// <summary>
        /// Reads the file version of the running assembly. UpdateAll compares it with the server
        /// version string, and ValidateSettings stores it.
        /// </summary>
        static string GetVersion()
        {
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            var info = System.Diagnostics.FileVersionInfo.GetVersionInfo(asm.Location);
            return info.FileVersion;
        }

        /// <summary>
        /// Data is usable right after construction, because ValidateData creates empty lists.
        /// _settings stays null until LoadSettings runs.
        /// </summary>
        public LocalManager()
        {
            _updating = false;
            this.ValidateData();
        }

        /// <summary>
        /// When the file is missing or empty, _settings keeps whatever it held before, and
        /// ValidateSettings then fills any gaps. So CancelSettingsUpdate only restores values when
        /// a settings file exists.
        /// </summary>
        public void LoadSettings()
        {
            var fn = ObjectFiles.GetRootPath(SETTINGS_FILE_NAME);
            var txt = string.Empty;
            if (File.Exists(fn))
            {
                using (var sr = new StreamReader(fn))
                {
                    txt = sr.ReadToEnd();
                }
            }
            if (!string.IsNullOrEmpty(txt))
            {
                _settings = JsonConvert.DeserializeObject<Settings>(txt);
            }
            this.ValidateSettings();
        }

        /// <summary>
        /// Overwrites the whole file as UTF-8 JSON. Null properties are left out, so on the next
        /// load they arrive unset and are filled in again by ValidateSettings.
        /// </summary>
        public void SaveSettings()
        {
            var fn = ObjectFiles.GetRootPath(SETTINGS_FILE_NAME);
            using (var sw = new StreamWriter(fn, false, Encoding.UTF8))
            {
                var txt = JsonConvert.SerializeObject(_settings, Formatting.Indented, new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                sw.Write(txt);
            }
        }

        /// <summary>
        /// Works like LoadSettings: a missing or empty data file leaves _data unchanged, and
        /// ValidateData then restores the lists, the default language and the object links.
        /// </summary>
        public void LoadData()
        {
            var fn = ObjectFiles.GetDataPath(DATA_FILE_NAME);
            var txt = string.Empty;
            if (File.Exists(fn))
            {
                using (var sr = new StreamReader(fn))
                {
                    txt = sr.ReadToEnd();
                }
            }
            if (!string.IsNullOrEmpty(txt))
            {
                _data = JsonConvert.DeserializeObject<LocalData>(txt);
            }
            this.ValidateData();
        }

        public void SaveData()
        {
            var fn = ObjectFiles.GetDataPath(DATA_FILE_NAME);
            using (var sw = new StreamWriter(fn, false, Encoding.UTF8))
            {
                var txt = JsonConvert.SerializeObject(_data, Formatting.Indented, new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
                sw.Write(txt);
            }
        }

        /// <summary>
        /// Only raises the shared flag. Nothing is copied, so a later cancel depends on reloading
        /// the saved file.
        /// </summary>
        public void BeginSettingsUpdate()
        {
            _updating = true;
        }

        /// <summary>
        /// Validates before saving, so a settings object with missing parts is never written.
        /// </summary>
        public void EndSettingsUpdate()
        {
            _updating = false;
            this.ValidateSettings();
            this.SaveSettings();
        }

        /// <summary>
        /// Discards changes held in memory by rereading settings.json.
        /// </summary>
        public void CancelSettingsUpdate()
        {
            _updating = false;
            this.LoadSettings();
        }

        public void BeginDataUpdate()
        {
            _updating = true;
        }

        /// <summary>
        /// ValidateData runs before the save so that replaced devices are linked to their current
        /// manufacturer objects and firmware back-references are set again.
        /// </summary>
        public void EndDataUpdate()
        {
            _updating = false;
            this.ValidateData();
            this.SaveData();
        }

        public void CancelDataUpdate()
        {
            _updating = false;
            this.LoadData();
        }

        #endregion

        #region Remote

        /// <summary>
        /// Order matters here. Ping first, then read the server version, then refresh the user icon
        /// and save settings. Next, fetch an installer if the version differs. Last, refresh every
        /// cached device and manufacturer inside one data batch. Settings are saved before the
        /// batch starts, so the server version and icon survive a later failure.
        /// </summary>
        public async Task UpdateAll(UpdateProgressHandler progress, bool onStart)
        {
            try
            {
                // Ping
                var enable = await DataManager.Remote.Ping();
                if (!enable)
                {
                    progress.Error(LocalizableApp.Consts.App_server_not_available);
                    return;
                }

                // 检查版本
                var localVersion = GetVersion();
                var version = await DataManager.Remote.GetVersion();
                // Records the server version in settings before anything else can fail.
                _settings.SetServerVersion(version.Version);

                if (Settings.User.LoggedIn)
                {
                    var remote = await DataManager.Remote.CurrentUser();
                    var local = Settings.User;
                    EnsureFileName(remote.IconID);
                    var logofn = ObjectFiles.GetDataPath(remote.IconID);

                    // The icon is downloaded again when there is no local user, when the icon ID
                    // changed, or when the file is gone from disk. The old icon file is deleted
                    // first.
                    if (local == null || local.IconID != remote.IconID || !File.Exists(logofn))
                    {
                        // 清除本地的图
                        if (local != null && !string.IsNullOrEmpty(local.IconID))
                        {
                            ObjectFiles.RemoveDataFile(local.IconID);
                        }

                        if (!string.IsNullOrEmpty(remote.IconID))
                        {
                            await DataManager.Remote.GetImage(logofn, remote.IconID);
                            progress.Message("  -----  'user icon'");
                        }
                    }

                    local.IconID = remote.IconID;
                }

                // 保存本地设置
                SaveSettings();

                // This is a plain string inequality, so a server version lower than the local one
                // also triggers an installer download. The Updates folder is handed to
                // IOHelper.Delete before the new installer file is fetched into it.
                if (localVersion != version.Version)
                {
                    // 检查更新
                    string updatesFolder = ObjectFiles.CreateDataFolder("Updates");
                    IOHelper.Delete(updatesFolder);

                    var updatesFile = ObjectFiles.GetDataPath("Updates", string.Format("DalbeDex.{0}.Install.msi", version.Version));
                    await DataManager.Remote.GetInstaller(updatesFile);
                }

                // Both loops walk backwards because UpdateDevice can remove a device, and its
                // manufacturer, from the lists. Descending indexes keep the entries not yet
                // visited in place. All devices are refreshed before any manufacturer.
                this.BeginDataUpdate();

                // 已有的 devices
                for (int i = _data.Devices.Count - 1; i >= 0; i--) await UpdateDevice(_data.Devices[i].ID, progress, onStart);
                // 已有的 manufacturers
                for (int i = _data.Manufacturers.Count - 1; i >= 0; i--) await UpdateManufacturer(_data.Manufacturers[i].ID, progress, onStart);

                this.EndDataUpdate();
            }
            catch (System.Exception ex)
            {
                // Drops the partly updated data by reloading data.json. If the handler's Error
                // returns false, the exception is thrown again to the caller.
                this.CancelDataUpdate();

                if (!progress.Error(ex)) throw ex;
            }
        }

        /// <summary>
        /// Runs as one data batch: fetch the device, then fetch its manufacturer using the ID the
        /// fresh device carries, then move it to the front of the recent list, then save once. Any
        /// exception reloads data.json and is rethrown.
        /// </summary>
        public async Task AddDevice(string id)
        {
            try
            {
                this.BeginDataUpdate();

                await this.UpdateDevice(id, null, true);

                var device = this.GetDevice(id);
                await this.UpdateManufacturer(device.ManufacturerID, null, true);

                AddRecent(id);

                this.EndDataUpdate();
            }
            catch
            {
                this.CancelDataUpdate();
                throw;
            }
        }

        /// <summary>
        /// Deletes the device entry and its folder. The manufacturer, with its files, is dropped
        /// too when no remaining device refers to its ID. This relies on device.Manufacturer having
        /// been linked by ValidateData.
        /// </summary>
        public async Task RemoveDevice(string id)
        {
            try
            {
                this.BeginDataUpdate();

                var device = this.GetDevice(id);
                _data.Devices.Remove(device);
                new DeviceFiles(device.ID).Remove();

                RemoveRecent(device.ID);

                if (!this._data.Devices.Exists(d => d.ManufacturerID == device.Manufacturer.ID))
                {
                    _data.Manufacturers.Remove(device.Manufacturer);
                    new ManufacturerFiles(device.Manufacturer.ID).Remove();
                }

                this.EndDataUpdate();
            }
            catch
            {
                this.CancelDataUpdate();
                throw;
            }
        }

        /// <summary>
        /// Replaces the cached manufacturer with the server copy, or appends it if it is new. It
        /// then reconciles the files in its folder against the previous copy, which serves as the
        /// baseline. Logo and icon are compared by ID and presence on disk. Device logos and blog
        /// images are compared by image ID per entry. Outside a batch it validates and saves on its
        /// own.
        /// </summary>
        public async Task UpdateManufacturer(string id, UpdateProgressHandler progress, bool onStart)
        {
            var local = this.GetManufacturer(id);
            var name = id;
            if (local == null)
            {
                progress.Message(string.Format("Begin add manufacturer '{0}'", id));
            }
            else
            {
                name = local.Name;
                progress.Message(string.Format("Begin update manufacturer '{0}'", name));
            }

            // get
            var remote = await DataManager.Remote.GetManufacturer(id);
            if (remote == null)
            {
                progress.Error(string.Format("Manufacturer '{0}' removed.", name));
                return;
            }
            remote.Blogs = await DataManager.Remote.GetBlogs(id);

            // All names are checked before the cached list is touched. A name that would reach
            // outside the folder throws, and the stored manufacturer stays unchanged.
            EnsureFileName(remote.LogoID);
            EnsureFileName(remote.IconID);
            remote.Devices?.ForEach(d => EnsureFileName(d.LogoID));
            remote.Blogs?.ForEach(b => EnsureFileName(b.ImageID));

            // The server object takes the old object's position, so list order is kept when
            // updating.
            int index = this.GetManufacturerIndex(id);
            if (index < 0) Data.Manufacturers.Add(remote);
            else Data.Manufacturers[index] = remote;

            var io = new ManufacturerFiles(remote.ID);

            #region 基本资料

            var logofn = io.GetPath(remote.LogoID);
            // The stale logo is removed and the new one fetched. A blank remote LogoID leaves no
            // logo at all.
            if (local == null || local.LogoID != remote.LogoID || !File.Exists(logofn))
            {
                // 清除本地的图
                if (local != null && !string.IsNullOrEmpty(local.LogoID))
                {
                    io.RemoveFile(local.LogoID);
                }

                if (!string.IsNullOrEmpty(remote.LogoID))
                {
                    await DataManager.Remote.GetImage(logofn, remote.LogoID);
                    progress.Message("  -----  'logo'");
                }
            }

            var iconfn = io.GetPath(remote.IconID);
            if (local == null || local.IconID != remote.IconID || !File.Exists(iconfn))
            {
                // 清除本地的图
                if (local != null && !string.IsNullOrEmpty(local.IconID))
                {
                    io.RemoveFile(local.IconID);
                }

                if (!string.IsNullOrEmpty(remote.IconID))
                {
                    await DataManager.Remote.GetImage(iconfn, remote.IconID);
                    progress.Message("  -----  'icon'");
                }
            }

            #endregion

            #region devices

            var localDevices = local?.Devices != null ? local.Devices : new List<Device>();
            var remoteDevices = remote?.Devices != null ? remote.Devices : new List<Device>();

            // First pass, over the previous device entries. Drop the logo file of any device that
            // vanished, changed logo or lost its file. For devices still listed with a logo,
            // download the current logo.
            foreach (var l in localDevices)
            {
                var r = this.GetByID(remoteDevices, l.ID);

                var lfn = io.GetPath(l.LogoID);
                if (r == null || r.LogoID != l.LogoID || !File.Exists(lfn))
                {
                    if (File.Exists(lfn)) File.Delete(lfn);

                    if (!string.IsNullOrEmpty(r?.LogoID))
                    {
                        string fn = io.GetPath(r.LogoID);
                        await DataManager.Remote.GetImage(fn, r.LogoID);
                        progress.Message(string.Format("  -----  'device logo/{0}'", r.LogoID));
                    }
                }
            }

            // Second pass, for devices new to the list or previously without a logo. Download
            // their logos. Devices already covered by the first pass are skipped by the
            // blank-local-LogoID test.
            foreach (var r in remoteDevices)
            {
                var l = this.GetByID(localDevices, r.ID);

                if (string.IsNullOrEmpty(l?.LogoID) && !string.IsNullOrEmpty(r.LogoID))
                {
                    string fn = io.GetPath(r.LogoID);
                    await DataManager.Remote.GetImage(fn, r.LogoID);
                    progress.Message(string.Format("  -----  'device logo/{0}'", r.LogoID));
                }
            }

            #endregion

            #region blogs

            var localBlogs = local?.Blogs != null ? local.Blogs : new List<Blog>();
            var remoteBlogs = remote?.Blogs != null ? remote.Blogs : new List<Blog>();

            // Blog images use the same two passes as device logos, keyed by blog ID and ImageID.
            foreach (var l in localBlogs)
            {
                var r = this.GetByID(remoteBlogs, l.ID);

                string lfn = io.GetPath(l.ImageID);
                if (r == null || r.ImageID != l.ImageID || !File.Exists(lfn))
                {
                    if (File.Exists(lfn)) File.Delete(lfn);

                    if (!string.IsNullOrEmpty(r?.ImageID))
                    {
                        string fn = io.GetPath(r.ImageID);
                        await DataManager.Remote.GetImage(fn, r.ImageID);
                        progress.Message(string.Format("  -----  'blog image/{0}'", r.ImageID));
                    }
                }
            }

            foreach (var r in remoteBlogs)
            {
                var l = this.GetByID(localBlogs, r.ID);

                if (string.IsNullOrEmpty(l?.ImageID) && !string.IsNullOrEmpty(r.ImageID))
                {
                    string fn = io.GetPath(r.ImageID);
                    await DataManager.Remote.GetImage(fn, r.ImageID);
                    progress.Message(string.Format("  -----  'blog image/{0}'", r.ImageID));
                }
            }

            #endregion

            progress.Message(string.Format("Update manufacturer '{0}' done!", name));

            // Inside a batch the End method does this once for all updates.
            if (!_updating)
            {
                this.ValidateData();
                this.SaveData();
            }
        }

        /// <summary>
        /// Replaces the cached device with the server copy and reconciles its folder in the order:
        /// logo and icon, Lua package, old firmware list, photos, documents, then firmwares per
        /// device type. onStart marks a full refresh. Only then is a missing device purged and a
        /// changed Lua package downloaded.
        /// </summary>
        public async Task UpdateDevice(string id, UpdateProgressHandler progress, bool onStart)
        {
            var local = this.GetDevice(id);
            var name = id;
            var addDevice = local == null;
            if (addDevice)
            {
                progress.Message(string.Format("Begin add device '{0}'", id));
            }
            else
            {
                name = local.Name;
                progress.Message(string.Format("Begin update device '{0}'", name));
            }

            // get
            var remote = await DataManager.Remote.GetDevice(id);
            if (remote == null)
            {
                // Purging a device that the server no longer returns happens only when onStart is
                // set. Otherwise the cached copy stays and only the error is reported.
                if (onStart)
                {
                    _data.Devices.Remove(local);
                    new DeviceFiles(local.ID).Remove();

                    RemoveRecent(local.ID);

                    if (!this._data.Devices.Exists(d => d.ManufacturerID == local.Manufacturer.ID))
                    {
                        _data.Manufacturers.Remove(local.Manufacturer);
                        new ManufacturerFiles(local.Manufacturer.ID).Remove();
                    }
                }
                progress.Error(string.Format("Device '{0}' removed.", name));
                return;
            }

            // Photo IDs, stored file names and firmware IDs become file names below, so each one
            // is checked before anything is written.
            EnsureFileName(remote.LogoID);
            EnsureFileName(remote.IconID);
            remote.Photos?.ForEach(p => EnsureFileName(p.ID));
            remote.Files?.ForEach(f => EnsureFileName(f.GetStoreName()));
            remote.DeviceTypes?.ForEach(t => t.Firmwares?.ForEach(f => EnsureFileName(f.ID)));

            int index = this.GetDeviceIndex(id);
            if (index < 0) Data.Devices.Add(remote);
            else Data.Devices[index] = remote;

            var io = new DeviceFiles(remote.ID);

            #region 基本资料

            var logofn = io.GetPath(remote.LogoID);
            if (local == null || local.LogoID != remote.LogoID || !File.Exists(logofn))
            {
                // 清除本地的图
                if (local != null && !string.IsNullOrEmpty(local.LogoID))
                {
                    io.RemoveFile(local.LogoID);
                }

                if (!string.IsNullOrEmpty(remote.LogoID))
                {
                    await DataManager.Remote.GetImage(logofn, remote.LogoID);
                    progress.Message("  -----  'logo'");
                }
            }

            var iconfn = io.GetPath(remote.IconID);
            if (local == null || local.IconID != remote.IconID || !File.Exists(iconfn))
            {
                // 清除本地的图
                if (local != null && !string.IsNullOrEmpty(local.IconID))
                {
                    io.RemoveFile(local.IconID);
                }

                if (!string.IsNullOrEmpty(remote.IconID))
                {
                    await DataManager.Remote.GetImage(iconfn, remote.IconID);
                    progress.Message("  -----  'icon'");
                }
            }

            var localLua = local?.Lua;
            var remoteLua = remote?.Lua;
            // Download is needed when the server has a package and any of these hold: no Lua files
            // are on disk, there is no local record, or the ID or Version differs. Example: local
            // Version 3 against remote 4 qualifies.
            if (remoteLua != null && (!io.HasLua() || localLua == null || localLua.ID != remoteLua.ID || localLua.Version != remoteLua.Version))
            {
                if (addDevice || onStart)
                {
                    io.ClearLua();

                    var luaZip = io.Lua + "/lua.zip";
                    await DataManager.Remote.GetLua(luaZip, remoteLua.ID);
                    ZipFile.ExtractToDirectory(luaZip, io.Lua);
                    File.Delete(luaZip);
                    progress.Message("  -----  'lua.zip'");
                }
                else
                {
                    // Keeps the old Lua record on the new device object so that it matches the
                    // files still on disk. The version mismatch is then found again, and
                    // downloaded, on a later run with onStart set.
                    remote.Lua = local.Lua;
                }
            }

            #endregion

            #region firmwares

            var localFirmwares = local?.Firmwares != null ? local.Firmwares : new List<FirmwareInfo>();
            var remoteFirmwares = remote?.Firmwares != null ? remote.Firmwares : new List<FirmwareInfo>();

            // Every file named in the previous Firmwares list is deleted. This method downloads
            // nothing for that list; firmwares are only fetched through DeviceTypes below.
            foreach (var l in localFirmwares)
            {
                // old
                var lfn = io.GetFirmware(l.ID);
                if (File.Exists(lfn)) File.Delete(lfn);
            }

            #endregion

            #region photos

            var localPhotos = local?.Photos != null ? local.Photos : new List<Entities.FileInfo>();
            var remotePhotos = remote?.Photos != null ? remote.Photos : new List<Entities.FileInfo>();

            foreach (var l in localPhotos)
            {
                var r = this.GetByID(remotePhotos, l.ID);

                var lfn = io.GetPhoto(l.ID);
                // Photos are keyed by ID and compared by Version. A changed Version or a missing
                // file causes a fresh download. A photo gone from the server is only deleted.
                if (r == null || r.Version != l.Version || !File.Exists(lfn))
                {
                    if (File.Exists(lfn)) File.Delete(lfn);

                    if (r != null)
                    {
                        string fn = io.GetPhoto(r.ID);
                        await DataManager.Remote.GetImage(fn, r.ID);
                        progress.Message(string.Format("  -----  'photos/{0}'", r.ID));
                    }
                }
            }

            // Downloads photos that had no local entry at all. Entries present in both lists were
            // handled above.
            foreach (var r in remotePhotos)
            {
                var l = this.GetByID(localPhotos, r.ID);

                if (l == null)
                {
                    string fn = io.GetPhoto(r.ID);
                    await DataManager.Remote.GetImage(fn, r.ID);
                    progress.Message(string.Format("  -----  'photos/{0}'", r.ID));
                }
            }

            #endregion

            #region files

            var localFiles = local?.Files != null ? local.Files : new List<Entities.FileInfo>();
            var remoteFiles = remote?.Files != null ? remote.Files : new List<Entities.FileInfo>();

            foreach (var l in localFiles)
            {
                var r = this.GetByID(remoteFiles, l.ID);

                var lfn = io.GetDeviceFile(l.GetStoreName());
                // Documents work like photos, but sit under GetStoreName() and are fetched through
                // GetFileV1.
                if (r == null || r.Version != l.Version || !File.Exists(lfn))
                {
                    if (File.Exists(lfn)) File.Delete(lfn);

                    if (r != null)
                    {
                        string fn = io.GetDeviceFile(r.GetStoreName());
                        await DataManager.Remote.GetFileV1(fn, r.ID);
                        progress.Message(string.Format("  -----  'files/{0}'", r.Name));
                    }
                }
            }

            foreach (var r in remoteFiles)
            {
                var l = this.GetByID(localFiles, r.ID);

                if (l == null)
                {
                    string fn = io.GetDeviceFile(r.GetStoreName());
                    await DataManager.Remote.GetFileV1(fn, r.ID);
                    progress.Message(string.Format("  -----  'files/{0}'", r.Name));
                }
            }

            #endregion

            #region device types

            var localTypes = local?.DeviceTypes != null ? local.DeviceTypes : new List<DeviceType>();
            var remoteTypes = remote?.DeviceTypes != null ? remote.DeviceTypes : new List<DeviceType>();

            var localTypeFirmwares = localTypes.SelectMany(t => t.Firmwares ?? new List<DeviceFirmware>()).ToList();
            var remoteTypeFirmwares = remoteTypes.SelectMany(t => t.Firmwares ?? new List<DeviceFirmware>()).ToList();
            foreach (var l in localTypeFirmwares)
            {
                var r = this.GetByID(remoteTypeFirmwares, l.ID);

                // A firmware that is gone or has a new FileVersion loses both its plain file and
                // any keyed copies. It is downloaded again only when its device type's StoreType
                // is not "download".
                if (r == null || r.FileVersion != l.FileVersion)
                {
                    // old
                    var lfn = io.GetFirmware(l.ID);
                    if (File.Exists(lfn)) File.Delete(lfn);
                    // keyed
                    var lfns = io.GetKeyedFirmwares(l.ID);
                    lfns.ForEach(f => { if (File.Exists(f)) File.Delete(f); });

                    if (r != null && r.DeviceType.StoreType != "download")
                    {
                        string fn = io.GetFirmware(r.ID);
                        await DataManager.Remote.GetFirmware(fn, r.ID, "empty");
                        progress.Message(string.Format("  -----  'firmwares/{0}'", r.Name));
                    }
                }
            }

            // Fetches firmwares new to this device. Types whose StoreType is "download" are never
            // fetched here.
            foreach (var r in remoteTypeFirmwares)
            {
                var l = this.GetByID(localTypeFirmwares, r.ID);

                if (l == null && r.DeviceType.StoreType != "download")
                {
                    string fn = io.GetFirmware(r.ID);
                    await DataManager.Remote.GetFirmware(fn, r.ID, "empty");
                    progress.Message(string.Format("  -----  'firmwares/{0}'", r.Name));
                }
            }

            // Removes keyed firmware folders left empty after the deletions above.
            var firmwareFolders = io.GetKeyedFirmwareFolders();
            firmwareFolders.ForEach(f => { if (!Directory.EnumerateFileSystemEntries(f).Any()) Directory.Delete(f); });

            #endregion

            progress.Message(string.Format("Update device '{0}' done!", name));

            if (!_updating)
            {
                this.ValidateData();
                this.SaveData();
            }
        }

        #endregion

        #region Queries

        /// <summary>
        /// Keeps the order of the recent list. An ID with no matching device yields a null item in
        /// the result.
        /// </summary>
        public List<Device> GetRecent()
        {
            return _data.Recent.Select(r => _data.Devices.FirstOrDefault(d => d.ID == r)).ToList();
        }

        public Manufacturer GetManufacturer(string id)
        {
            return _data.Manufacturers.FirstOrDefault(i => i.ID == id);
        }

        public Device GetDevice(string id)
        {
            return _data.Devices.FirstOrDefault(i => i.ID == id);
        }

        /// <summary>
        /// With no device_type, types whose StoreType is "download" are filtered out and the first
        /// remaining type's firmwares are returned. With a device_type, every type is searched by
        /// Key. Null comes back for an unknown device, for no types, or for no match.
        /// </summary>
        public List<DeviceFirmware> GetFirmwares(string id, int? device_type = null)
        {
            var device = GetDevice(id);
            if (device == null) return null;

            var types = device.DeviceTypes?.Where(t => device_type != null || t.StoreType != "download").ToList();
            if (types == null) return null;

            if (device_type == null)
            {
                return types.Count > 0 ? types[0].Firmwares : null;
            }
            return types.FirstOrDefault(t => t.Key == device_type.Value)?.Firmwares;
        }

        /// <summary>
        /// Only Manufacturer and Device are looked up. Any other T returns null.
        /// </summary>
        public T GetObject<T>(string id) where T : ObjectBase
        {
            ObjectBase obj = null;
            if (typeof(T) == typeof(Manufacturer)) obj = GetManufacturer(id);
            else if (typeof(T) == typeof(Device)) obj = this.GetDevice(id);
            return obj as T;
        }

        int GetManufacturerIndex(string id)
        {
            for (int i = 0; i < _data.Manufacturers.Count; i++) if (_data.Manufacturers[i].ID == id) return i;
            return -1;
        }

        int GetDeviceIndex(string id)
        {
            for (int i = 0; i < _data.Devices.Count; i++) if (_data.Devices[i].ID == id) return i;
            return -1;
        }

        /// <summary>
        /// A null list and a missing ID both return default(T).
        /// </summary>
        T GetByID<T>(List<T> items, string id) where T : IDEntity
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++) if (items[i].ID == id) return items[i];
            }
            return default(T);
        }

        /// <summary>
        /// Removing the ID first means the list never holds duplicates. Example: [a,b,c,d,e] plus c
        /// gives [c,a,b,d,e]. Adding f gives six entries, and e is cut.
        /// </summary>
        void AddRecent(string id)
        {
            RemoveRecent(id);

            _data.Recent.Insert(0, id);

            if (_data.Recent.Count > RECENT_COUNT)
            {
                _data.Recent.RemoveAt(_data.Recent.Count - 1);
            }
        }

        /// <summary>
        /// Null or empty names pass. "." and "..", and any name with a directory part, throw. For
        /// example, "x/y.png" yields "y.png" from GetFileName, which differs from the name, so it
        /// throws.
        /// </summary>
        static void EnsureFileName(string name)
        {
            if (string.IsNullOrEmpty(name)) return;
            if (name == "." || name == ".." || Path.GetFileName(name) != name)
            {
                throw new InvalidDataException(string.Format("Invalid file name '{0}'.", name));
            }
        }

        void RemoveRecent(string id)
        {
            int index = _data.Recent.IndexOf(id);
            if (index >= 0)
            {
                _data.Recent.RemoveAt(index);
            }
        }

        #endregion

        #region Validate

        /// <summary>
        /// Fills defaults for missing parts. LocalVersion is overwritten every time, so the stored
        /// value always reflects the running assembly.
        /// </summary>
        void ValidateSettings()
        {
            if (_settings == null) _settings = new Settings();
            if (_settings.UpdateWindowAutoClose == null) _settings.UpdateWindowAutoClose = false;
            if (_settings.User == null) _settings.User = new User() { Autologin = false, LoggedIn = false };
            _settings.LocalVersion = GetVersion();
        }

        /// <summary>
        /// Besides filling empty lists and defaulting the language to "en", this links each device
        /// to its manufacturer by ManufacturerID. It also points every type firmware back to its
        /// DeviceType. RemoveDevice, the purge in UpdateDevice and the StoreType checks rely on
        /// these links.
        /// </summary>
        void ValidateData()
        {
            if (_data == null) _data = new LocalData();
            if (_data.Manufacturers == null) _data.Manufacturers = new List<Manufacturer>();
            if (_data.Devices == null) _data.Devices = new List<Device>();
            if (_data.Recent == null) _data.Recent = new List<string>();

            // 语言
            if (string.IsNullOrEmpty(_data.Language))
            {
                _data.Language = "en";
            }

            _data.Devices.ForEach(d =>
            {
                d.Manufacturer = this.GetManufacturer(d.ManufacturerID);

                if (d.DeviceTypes != null)
                {
                    d.DeviceTypes.ForEach(dt =>
                    {
                        if (dt.Firmwares != null)
                        {
                            dt.Firmwares.ForEach(df =>
                            {
                                df.DeviceType = dt;
                            });
                        }
                    });
                }
            });
        }

        #endregion

        #region Properties

        public Settings Settings
        {
            get { return _settings; }
        }

        public LocalData Data
        {
            get { return _data; }
        }

        #endregion
    }
}
