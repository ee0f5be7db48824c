/*
 * Keeps a user's installed developers, devices and recent-device list in a data.json file in the
 * user's folder, and keeps the bound list, search and selection contexts in step with that data.
 * Load reads the file and ValidateDate then fills in missing lists and rebuilds the contexts.
 * Install, uninstall and Update fetch developer and device records from the server through
 * ServerConnection, download or delete their files in per-developer and per-device folders, swap
 * the stored records for the fetched ones, and then Save. Every public method except Load expects
 * _data to be set, so Load must run first.
 */
using NLog;
using Newtonsoft.Json;
using DalbeDex.App;
using DalbeDex.Core.DataContexts.Objects.Devices;
using DalbeDex.Core.DataContexts.Objects.Developers;
using DalbeDex.Core.DataContexts.Objects.Search;
using DalbeDex.Core.Services;
using DalbeDex.Core.Services.Dtos.Objects.Devices;
using DalbeDex.Core.Services.Dtos.Objects.Developers;
using DalbeDex.Core.Services.Dtos.Users;
using DalbeDex.Core.UI.Splash;
using DalbeDex.Core.UI.Splash.Loading;
using DalbeDex.Core.Utils;
using DalbeDex.Resources;
using DalbeDex.Services;
using DalbeDex.Services.Dtos;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DalbeDex.Core.DataContexts.Users
{
    /// <summary>
    /// Owns the persisted user data and the four child contexts that present it, keeping them
    /// consistent after every change.
    /// </summary>
    public class UserDataContext : DataContextBase
    {
        /// <summary>
        /// Upper bound on the recent list; once an insert at the front makes it longer, the last
        /// entry is dropped.
        /// </summary>
        private const Int32 RECENT_COUNT = 5;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly UserContext _user;
        /// <summary>
        /// Null until Load; Load may replace it outright, and ValidateDate makes sure it and its
        /// three lists are never null afterwards.
        /// </summary>
        private UserDataDto _data;

        private readonly DeveloperShortListContext _developers;
        /// <summary>
        /// Backs the Recent property.
        /// </summary>
        private readonly DeveloperShortListContext _resent;
        private readonly SearchContext _search;
        private readonly UserDataSelectionContext _selection;

        #region  Class members

        /// <summary>
        /// Flattens every info file and every localized info file of a device into one list; a null
        /// device or empty collections give an empty list, so UpdateDevice can pass a device that
        /// is not yet stored locally.
        /// </summary>
        private static List<FileDto> GetInfoFiles(DeviceDto device)
        {
            var result = new List<FileDto>();
            if (device != null && !device.InfoTypes.IsNullOrEmtpy())
            {
                device.InfoTypes.ForEach(infoType =>
                {
                    if (!infoType.Infos.IsNullOrEmtpy())
                    {
                        infoType.Infos.ForEach(info =>
                        {
                            if (info.File != null) result.Add(info.File);
                            if (!info.Locales.IsNullOrEmtpy())
                            {
                                info.Locales.ForEach(locale =>
                                {
                                    if (locale.File != null) result.Add(locale.File);
                                });
                            }
                        });
                    }
                });
            }
            return result;
        }

        /// <summary>
        /// Flattens every firmware file across all firmware types of a device; gives an empty list
        /// for a null device or no firmware types.
        /// </summary>
        private static List<FileDto> GetFirmwareFiles(DeviceDto device)
        {
            var result = new List<FileDto>();
            if (device != null && !device.FirmwareTypes.IsNullOrEmtpy())
            {
                device.FirmwareTypes.ForEach(firmwareType =>
                {
                    if (!firmwareType.Firmwares.IsNullOrEmtpy())
                    {
                        firmwareType.Firmwares.ForEach(firmware =>
                        {
                            if (firmware.File != null) result.Add(firmware.File);
                        });
                    }
                });
            }
            return result;
        }

        #endregion
        #region Constructors

        public UserDataContext(UserContext user)
        {
            _user = user;

            _developers = new DeveloperShortListContext();
            _resent = new DeveloperShortListContext();
            _search = new SearchContext();
            // The selection context gets a reference back to this context.
            _selection = new UserDataSelectionContext(this);
        }

        #endregion
        #region DataContextBase

        /// <summary>
        /// Passes the new locale on to all four child contexts after the base handling.
        /// </summary>
        protected override void OnLocaleChanged(LocaleContext locale)
        {
            base.OnLocaleChanged(locale);

            _developers.ChangeLocale(locale);
            _resent.ChangeLocale(locale);
            _search.ChangeLocale(locale);
            _selection.ChangeLocale(locale);
        }

        #endregion

        /// <summary>
        /// Interactive install: checks the connection, warns if already installed, asks for
        /// confirmation, then does the fetch and download under a splash screen.
        /// </summary>
        public async Task InstallDevice(DeviceShortContext deviceContext)
        {
            if (!await Application.Ping())
            {
                UITools.Error(LocalizableApp.Consts.Login_window_lbl_offline);
                return;
            }

            var updater = Application.Updater;
            // The updater stays paused until the finally block, and that runs even on the early
            // returns below.
            updater.IsPaused = true;
            try
            {
                if (IsDeviceInstalled(deviceContext.ID))
                {
                    UITools.Warning(String.Format(LocalizableApp.Consts.Entities_cmd_install_device_installed,
                        deviceContext.Name));
                    return;
                }

                if (!UITools.Question(
                    String.Format(LocalizableApp.Consts.Entities_cmd_install_device_confirm, deviceContext.Name))) return;

                SplashWindow.Show(async splash =>
                {
                    await splash.Load(async context =>
                    {
                        context.Message = LocalizableApp.Consts.Entities_cmd_installing_device;

                        var device = await ServerConnection.Instance.Devices.GetDevice(deviceContext.ID);
                        // The developer record must be stored before UpdateDeveloper runs, because
                        // UpdateDeveloper looks up the local entry and replaces it at its index.
                        if (_data.Developers.Find(d => d.ID == device.DeveloperID) == null)
                        {
                            var developer = await ServerConnection.Instance.Devices.GetDeveloper(device.DeveloperID);
                            _data.Developers.Add(developer);
                        }
                        // The device is stored first so UpdateDevice finds it as the local entry;
                        // passing true stops UpdateDevice from also logging a DeviceUpdate stat
                        // for this install.
                        _data.Devices.Add(device);

                        await UpdateDeveloper(device.DeveloperID);
                        await UpdateDevice(device.ID, true);

                        UITools.Invoke(() =>
                        {
                            AddRecent(deviceContext.ID);
                            deviceContext.IsInstalled = true;

                            // The matching device inside the search results is a separate object,
                            // so its installed flag is set as well.
                            var searchDevice = _search.SelectMany(developer => developer.Devices).
                                FirstOrDefault(s => s.ID == deviceContext.ID);
                            if (searchDevice != null) searchDevice.IsInstalled = true;
                            _selection.Installed = deviceContext;
                        });

                        // Looks the device up again because UpdateDevice has replaced the stored
                        // record, so the Lua ID comes from the fetched data.
                        DataManager.Stat.DeviceAdd(deviceContext.ID, FindDevice(deviceContext.ID)?.Lua?.ID);
                        Save();
                    });
                });
            }
            finally
            {
                updater.IsPaused = false;
            }
        }

        /// <summary>
        /// Installs a device with no ping, prompt or splash screen, and does not Save; the caller
        /// has to persist the data.
        /// </summary>
        public async Task InstallDevice(string id)
        {
            var device = await ServerConnection.Instance.Devices.GetDevice(id);
            if (_data.Developers.Find(d => d.ID == device.DeveloperID) == null)
            {
                var developer = await ServerConnection.Instance.Devices.GetDeveloper(device.DeveloperID);
                _data.Developers.Add(developer);
            }
            _data.Devices.Add(device);

            await UpdateDeveloper(device.DeveloperID);
            await UpdateDevice(device.ID, true);

            // RemoveRecent already rebuilds the contexts, before the id goes back in at the front;
            // no second rebuild follows the insert and trim here.
            RemoveRecent(id);
            _data.Recent.Insert(0, id);
            if (_data.Recent.Count > RECENT_COUNT) _data.Recent.RemoveAt(_data.Recent.Count - 1);
            DataManager.Stat.DeviceAdd(id, FindDevice(id)?.Lua?.ID);
        }

        /// <summary>
        /// Removes a device and its local gallery, info and Lua folders after confirmation, and
        /// removes its developer too once no installed device of that developer is left.
        /// </summary>
        public void UninstallDevice(DeviceContext deviceContext)
        {
            var updater = Application.Updater;
            updater.IsPaused = true;
            try
            {
                if (!UITools.Question(
                    String.Format(LocalizableApp.Consts.Entities_cmd_uninstall_device_confirm, deviceContext.Name))) return;

                SplashWindow.Show(async splash =>
                {
                    await splash.Load(async context =>
                    {
                        context.Message = LocalizableApp.Consts.Entities_cmd_uninstalling_device;

                        var device = FindDevice(deviceContext.ID);

                        _data.Devices.Remove(device);

                        deviceContext.Folder.Gallery.Delete();
                        deviceContext.Folder.Infos.Delete();
                        deviceContext.Folder.Lua.Delete();

                        // When the last device of a developer is gone, the folders of all that
                        // developer's listed devices and the developer folder are deleted along
                        // with the record.
                        if (FindDevices(device.DeveloperID).IsNullOrEmtpy())
                        {
                            var developer = FindDeveloper(device.DeveloperID);
                            _data.Developers.Remove(developer);

                            developer.Devices.ForEach(shortDevice =>
                                new DeviceShortContext<DeviceShortDto>.DeviceFolder(shortDevice.ID).Delete());
                            new DeveloperShortContext<DeveloperShortDto>.DeveloperFolder(developer.ID).Delete();
                        }

                        UITools.Invoke(() =>
                        {
                            RemoveRecent(deviceContext.ID);

                            var searchDevice = _search.SelectMany(developer => developer.Devices).
                                FirstOrDefault(s => s.ID == deviceContext.ID);
                            if (searchDevice != null) searchDevice.IsInstalled = false;

                            // Clears the selection when nothing is installed any more or when the
                            // removed device was the current one.
                            if (_data.Developers.Count == 0 || Selection.Current?.ID == deviceContext.ID) Selection.Current = null;
                        });

                        DataManager.Stat.DeviceRemove(deviceContext.ID, device?.Lua?.ID);
                        Save();
                    });
                });
            }
            finally
            {
                updater.IsPaused = false;
            }
        }

        /// <summary>
        /// Moves or inserts the id to the front of the recent list, trims it to RECENT_COUNT, then
        /// rebuilds the contexts. Example with [a,b,c,d,e]: AddRecent("c") gives [c,a,b,d,e];
        /// AddRecent("f") gives [f,a,b,c,d,e], and the trim makes it [f,a,b,c,d].
        /// </summary>
        public void AddRecent(String id)
        {
            var index = _data.Recent.IndexOf(id);
            if (index >= 0) _data.Recent.RemoveAt(index);
            _data.Recent.Insert(0, id);
            if (_data.Recent.Count > RECENT_COUNT) _data.Recent.RemoveAt(_data.Recent.Count - 1);
            UpdateDeveloperContexts();
        }

        /// <summary>
        /// An id that is not in the list leaves it unchanged, but the contexts are still rebuilt.
        /// </summary>
        public void RemoveRecent(String id)
        {
            var index = _data.Recent.IndexOf(id);
            if (index >= 0) _data.Recent.RemoveAt(index);
            UpdateDeveloperContexts();
        }

        /// <summary>
        /// A missing or empty file leaves _data as it was, and read or parse errors are only
        /// logged; either way ValidateDate in the finally block leaves usable data.
        /// </summary>
        public void Load()
        {
            try
            {
                var path = _user.Folder.GetPath("data.json");
                var data = String.Empty;
                if (File.Exists(path))
                {
                    using (var file = new StreamReader(path))
                    {
                        data = file.ReadToEnd();
                    }
                }

                if (!String.IsNullOrEmpty(data)) _data = JsonConvert.DeserializeObject<UserDataDto>(data);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Method: Load");
            }
            finally
            {
                ValidateDate();
            }
        }

        /// <summary>
        /// Overwrites data.json with indented UTF-8 JSON that leaves out null properties; write
        /// errors are not caught here.
        /// </summary>
        public void Save()
        {
            using (var file = new StreamWriter(_user.Folder.GetPath("data.json"), false, System.Text.Encoding.UTF8))
            {
                var data = JsonConvert.SerializeObject(_data, Newtonsoft.Json.Formatting.Indented,
                    new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                file.Write(data);
            }
        }

        /// <summary>
        /// A device counts as installed only when its record is in the stored device list.
        /// </summary>
        public Boolean IsDeviceInstalled(String id)
        {
            return FindDevice(id) != null;
        }

        public DeviceDto FindDevice(String id)
        {
            return _data.Devices.Find(d => d.ID == id);
        }

        public DeveloperDto FindDeveloper(String id)
        {
            return _data.Developers.Find(d => d.ID == id);
        }

        /// <summary>
        /// Passing a list limits the search to that list; UpdateDeveloperContexts uses this to give
        /// each recent developer only its recent devices.
        /// </summary>
        public List<DeviceDto> FindDevices(String id, List<DeviceDto> devices = null)
        {
            return (devices ?? _data.Devices).FindAll(d => d.DeveloperID == id);
        }

        /// <summary>
        /// Refreshes every stored developer and then every device from the server; each entry has
        /// its own try, so one failure is logged and the rest still update. Save and the context
        /// rebuild run once at the end.
        /// </summary>
        public async Task Update()
        {
            for (Int32 i = _data.Developers.Count - 1; i >= 0; i--)
            {
                try
                {
                    await UpdateDeveloper(_data.Developers[i].ID);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Method: Update");
                }
            }

            for (Int32 i = _data.Devices.Count - 1; i >= 0; i--)
            {
                try
                {
                    await UpdateDevice(_data.Devices[i].ID, false);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Method: Update");
                }
            }

            try
            {
                Save();
                UpdateDeveloperContexts();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Method: Update");
            }
        }

        public void UpdateDeveloperContexts()
        {
            // Nothing is built before Load has set _data.
            if (_data == null) return;

            _developers.Update(_data.Developers);

            foreach (var developerContext in _developers)
                developerContext.Devices.Update(FindDevices(developerContext.ID));

            // Maps recent ids to stored devices in recent order and drops ids whose device is no
            // longer installed.
            var recentDevices = _data.Recent.Select(r => _data.Devices.Find(d => d.ID == r)).Where(r => r != null)
                .ToList();

            // Gives one developer per recent device, in the same order, so a developer shows once
            // for each of its recent devices.
            var recentDevelopers = recentDevices.Select(r => FindDeveloper(r.DeveloperID)).ToList();
            _resent.Update(recentDevelopers);

            foreach (var developerContext in _resent)
                developerContext.Devices.Update(FindDevices(developerContext.ID, recentDevices));

            // UpdateDeveloper and UpdateDevice replace stored records with new objects, so the
            // selected contexts are pointed at the current records by the selected ID.
            if (_selection.CurrentDeveloper != null) _selection.CurrentDeveloper.Dto = FindDeveloper(_selection.Current.ID);
            if (_selection.CurrentDevice != null)
            {
                _selection.CurrentDevice.Dto = FindDevice(_selection.Current.ID);
            }
        }

        /// <summary>
        /// Downloads the developer's icon and image and each listed device's icon and image, then
        /// replaces the stored developer with the fetched record. If the server returns null, the
        /// local record is kept unchanged.
        /// </summary>
        private async Task UpdateDeveloper(String id)
        {
            var local = FindDeveloper(id);
            var remote = await ServerConnection.Instance.Devices.GetDeveloper(id);
            if (remote == null) return;

            #region Update data in global collection

            var folder = new DeveloperShortContext<DeveloperShortDto>.DeveloperFolder(id);

            // Update developer icon
            await UpdateFile(local.Icon, remote.Icon, folder.Images);

            // Update developer image
            await UpdateFile(local.Image, remote.Image, folder.Images);

            // Update developer devices
            foreach (var remoteDevice in remote.Devices)
            {
                // A device the local record does not list yet gives null here, so its files are
                // treated as new.
                var localDevice = local.Devices.Find(d => d.ID == remoteDevice.ID);
                var deviceFolder = new DeviceShortContext<DeviceShortDto>.DeviceFolder(remoteDevice.ID);

                await UpdateFile(localDevice?.Icon, remoteDevice.Icon, deviceFolder.Images);

                await UpdateFile(localDevice?.Image, remoteDevice.Image, deviceFolder.Images);
            }

            // Replacing at the same index keeps the order of the developer list.
            var index = _data.Developers.IndexOf(local);
            _data.Developers[index] = remote;

            #endregion
        }

        /// <summary>
        /// Brings a device's files in line with the server record, then replaces the stored record.
        /// The adding flag only decides whether a Lua download is reported as a DeviceUpdate stat.
        /// </summary>
        private async Task UpdateDevice(String id, Boolean adding)
        {
            var local = FindDevice(id);
            var remote = await ServerConnection.Instance.Devices.GetDevice(id);
            if (remote == null) return;

            #region Update or create device folder

            var folder = new DeviceShortContext<DeviceShortDto>.DeviceFolder(id);

            // Update device icon
            await UpdateFile(local?.Icon, remote.Icon, folder.Images);

            // Update device image
            await UpdateFile(local?.Image, remote.Image, folder.Images);

            // Update device Lua script
            var localLua = local?.Lua?.File;
            var remoteLua = remote.Lua?.File;
            // The script is downloaded again when the server has one and the local one is missing,
            // has a different ID or timestamp, or index.lua is not on disk.
            if (remoteLua != null && (localLua == null || localLua?.ID != remoteLua.ID || localLua?.Ts != remoteLua.Ts
                || folder.Lua.GetExistsPath("index.lua") == null))
            {
                // The connected device's script folder is left alone. Its old Lua reference is
                // carried into the new record, so the difference shows up again on a later update.
                if (_selection.Connected?.ID != remote.ID)
                {
                    // The folder is emptied first and the archive is extracted over it, then the
                    // downloaded zip is deleted.
                    folder.Lua.Clear();
                    var luaZip = folder.Lua.GetPath("lua.zip");
                    await ServerConnection.Instance.GetFile(luaZip, "luas", remoteLua.ID);
                    ZipFile.ExtractToDirectory(luaZip, folder.Lua.GetPath());
                    File.Delete(luaZip);
                    if (!adding) DataManager.Stat.DeviceUpdate(remote.ID, remote.Lua?.ID);
                }
                else remote.Lua = local.Lua;
            }

            // Update device firmwares
            await UpdateList(GetFirmwareFiles(local), GetFirmwareFiles(remote), new UpdateContext<FileDto>
            {
                OnUpdate = async (oldItem, newItem) =>
                {
                    // Firmware is only cleared when an entry changes ID or timestamp or is
                    // removed; new firmware is not downloaded here.
                    if (!String.IsNullOrEmpty(oldItem?.ID) && (oldItem.ID != newItem?.ID || oldItem.Ts != newItem?.Ts))
                        folder.ClearFirmware(oldItem.ID);
                },
                OnRemove = async item =>
                {
                    // Entries with no ID have nothing cached to clear.
                    if (!String.IsNullOrEmpty(item?.ID)) folder.ClearFirmware(item.ID);
                },
            });

            // Update device gallery
            await UpdateList(local?.Gallery, remote.Gallery, new UpdateContext<FileDto>
            {
                OnAdd = async item => { await UpdateFile(null, item, folder.Gallery); },
                OnUpdate = async (oldItem, newItem) => { await UpdateFile(oldItem, newItem, folder.Gallery); },
                OnRemove = async item => { await UpdateFile(item, null, folder.Gallery); },
            });

            // Update device infos
            await UpdateList(GetInfoFiles(local), GetInfoFiles(remote), new UpdateContext<FileDto>
            {
                OnAdd = async item => { await UpdateFile(null, item, folder.Infos, false); },
                OnUpdate = async (oldItem, newItem) => { await UpdateFile(oldItem, newItem, folder.Infos, false); },
                OnRemove = async item => { await UpdateFile(item, null, folder.Infos, false); },
            });

            #endregion

            // Replacing at the stored index keeps the device list's order.
            var index = _data.Devices.IndexOf(local);
            _data.Devices[index] = remote;
        }

        /// <summary>
        /// Runs after Load whatever its outcome, so _data and its three lists are always non-null
        /// from then on. It then rebuilds the contexts through UITools.Invoke.
        /// </summary>
        private void ValidateDate()
        {
            // initial date
            if (_data == null) _data = new UserDataDto();
            if (_data.Developers == null) _data.Developers = new List<DeveloperDto>();
            if (_data.Devices == null) _data.Devices = new List<DeviceDto>();
            if (_data.Recent == null) _data.Recent = new List<String>();

            UITools.Invoke(UpdateDeveloperContexts);
        }

        #region Properties

        public DeveloperShortListContext Developers { get { return _developers; } }
        /// <summary>
        /// Exposes the recent-developer list, which is kept in _resent.
        /// </summary>
        public DeveloperShortListContext Recent { get { return _resent; } }
        public SearchContext Search { get { return _search; } }
        public UserDataSelectionContext Selection { get { return _selection; } }

        #endregion
    }
}
