/*
 * View model for the main window. It copies the locally stored manufacturers, installed devices
 * and recent devices into observable collections, and it handles device connection, search,
 * install, removal, login and logout restarts, and update checks. UpdateBindings does the central
 * refresh: the constructor, install, removal and update all call it to bring the collections in
 * line with DataManager.Local without replacing them. The installed, recent and search selections
 * exclude one another, and the one set last builds the full SelectedObject. Updates run on demand
 * through a splash window or from the background loop started by StartAutoUpdate, which skips its
 * turn while _cancelUpdate is raised.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DalbeDex.App.Commands;
using DalbeDex.App.DataContext.Common;
using DalbeDex.App.Forms;
using DalbeDex.Core.Services;
using DalbeDex.Core.Services.Entities;
using DalbeDex.Core.Services.Files;
using DalbeDex.Resources;

namespace DalbeDex.App.DataContext
{
    public class AppModel : ModelBase
    {
        #region Constants

        /// <summary>
        /// Debounce interval in milliseconds. BeginSearch waits this long after the last call
        /// before it queries the server.
        /// </summary>
        const Int32 SEARCH_TIMER_DELAY = 500;
        /// <summary>
        /// Measured in milliseconds and counted in 100 ms sleeps by StartAutoUpdate, so one update
        /// attempt happens every 1800 iterations.
        /// </summary>
        const Int32 AUTOUPDATE_DELAY = 180000;// 3 mins
        const String MENU_IMAGE = "not_connected.png";

        #endregion

        #region Fields

        /// <summary>
        /// Set when the code itself starts closing or restarting the app, so MainWindow_Closing
        /// skips its close confirmation.
        /// </summary>
        Boolean _mainShotdown;

        Visibility _menuVisible;
        ImageModel _menuImage;

        /// <summary>
        /// Full model shown in detail, built by CreateFull from whichever of the three list
        /// selections below was set last.
        /// </summary>
        ObjectModel _selectedObject;
        ObjectModel _selectedInstalledObject;
        ObjectModel _selectedRecentObject;
        ObjectModel _selectedSearchObject;

        DeviceModel _connected;
        UICommandsModel _commands;

        ObservableCollection<DeviceSearchModel> _deviceSearchResult;
        ObservableCollection<ManufacturerShortModel> _manufacturers;
        ObservableCollection<DeviceShortModel> _recent;

        /// <summary>
        /// Created by StartAutoUpdate and cancelled in Dispose; it stays null until auto-update
        /// starts.
        /// </summary>
        CancellationTokenSource _updateCancel;
        /// <summary>
        /// Read by the auto-update background task and written by install, removal and update, so
        /// every access goes through _cancelUpdateSync.
        /// </summary>
        Boolean _cancelUpdate;
        Object _cancelUpdateSync = new Object();
        /// <summary>
        /// Non-null only while a search is waiting for its debounce tick.
        /// </summary>
        DispatcherTimer _searchTimer;

        ImageModel _userIcon;

        String _caption;

        #endregion

        #region Static methods

        /// <summary>
        /// Reorders collection in place to match the order of sorted, using Move so bound views get
        /// move notifications instead of a reset. Every item in sorted must have a matching ID in
        /// collection, or First throws. Example: collection [B,A,C] with sorted [A,B,C] gives
        /// Move(1,0) at i=0, and i=1 and i=2 are then already in place.
        /// </summary>
        static void Sort<T>(ObservableCollection<T> collection, List<T> sorted) where T : ObjectModel
        {
            for (Int32 i = 0; i < sorted.Count; i++)
            {
                T item = collection.First(c => c.ID == sorted[i].ID);
                Int32 index = collection.IndexOf(item);
                if (index == i)
                    continue;
                collection.Move(index, i);
            }
        }

        /// <summary>
        /// Same in-place reordering as Sort, but the target order comes from a list of entities
        /// matched by ID. UpdateBindings uses it for the recent list, adding any missing models
        /// before it sorts.
        /// </summary>
        static void SortEx<T, TT>(ObservableCollection<T> collection, List<TT> sorted) where T : ObjectModel where TT : IDEntity
        {
            for (Int32 i = 0; i < sorted.Count; i++)
            {
                T item = collection.First(c => c.ID == sorted[i].ID);
                Int32 index = collection.IndexOf(item);
                if (index == i)
                    continue;
                collection.Move(index, i);
            }
        }

        #endregion

        #region Constructor

        public AppModel()
        {
            _cancelUpdate = false;
            _mainShotdown = false;
            _menuVisible = Visibility.Visible;

            _menuImage = new ImageModel();
            _menuImage.ByResource(MENU_IMAGE);
            
            _deviceSearchResult = new ObservableCollection<DeviceSearchModel>();
            _manufacturers = new ObservableCollection<ManufacturerShortModel>();
            _recent = new ObservableCollection<DeviceShortModel>();

            // Search results start as null, which the search list reads as no active search, the
            // same state BeginSearch sets for an empty query.
            _deviceSearchResult = null;

            LogoutCommand = new Command((_) => Logout(), canExec: true);
            ExitCommand = new Command((_) => Exit(), canExec: true);
            ShowConsoleCommand = new Command((_) => ShowConsole(), canExec: true);
            ToggleMenuCommand = new Command((_) => ToggleMenu(), canExec: true);
            ShowAboutCommand = new Command((_) => ShowAbout(), canExec: true);
            ShowProfileCommand = new Command((_) => ShowProfile(), canExec: true);
            BeginSearchCommand = new Command<String>(query => BeginSearch(query), canExec: true);
            UpdateCommand = new Command((args) => Update(), canExec: true);
            BackToConnectedCommand = new Command((_) => BackToConnected(), canExec: true);

            _commands = new UICommandsModel();
            _userIcon = new ImageModel();

            // CurrentUser returns a localized text when no one is logged in, so a language change
            // must re-raise it.
            LocalizableApp.LanguageChanged += (s, e) => OnPropertyChanged("CurrentUser");

            // Fills the manufacturer, device and recent collections from local data when any is
            // loaded.
            UpdateBindings();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Asks for confirmation only when a device is already connected; declining keeps the
        /// current connection. Assigning Connected rebuilds the toolbar commands, and the menu then
        /// collapses to show the device's image.
        /// </summary>
        public void Connect(DeviceModel device)
        {
            if (Connected != null && !UITools.Question(LocalizableApp.Consts.Entities_cmd_connect_device_reconnect_confirm))
                return;

            Caption = String.Empty;
            Connected = device;
            MenuImage.FromModel(device?.Image);
            MenuVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Always asks first; on confirmation it returns the caption, menu image and menu
        /// visibility to their not-connected state.
        /// </summary>
        public void Disconnect()
        {
            if (!UITools.Question(LocalizableApp.Consts.Entities_cmd_disconnect_device_confirm))
                return;

            Connected = null;
            Caption = String.Empty;
            MenuImage.ByResource(MENU_IMAGE);
            MenuVisible = Visibility.Visible;
        }

        /// <summary>
        /// Raises _cancelUpdate so the auto-update loop skips its turn while this runs; the finally
        /// block lowers it again on every exit, including both early returns. A device already
        /// present in local data only produces a warning.
        /// </summary>
        public void AddDevice(ObjectModel model)
        {
            try
            {
                lock (_cancelUpdateSync)
                {
                    _cancelUpdate = true;
                }

                Device device = DataManager.Local.Data.Devices.FirstOrDefault(d => d.ID == model.ID);
                if (device != null)
                {
                    UITools.Warning(String.Format(LocalizableApp.Consts.Entities_cmd_install_device_installed, model.Name));
                    return;
                }

                if (!UITools.Question(String.Format(LocalizableApp.Consts.Entities_cmd_install_device_confirm, model.Name)))
                {
                    return;
                }

                // Installation runs inside the splash callback, and the collections are refreshed
                // through UITools.Invoke once the install has finished.
                SplashWindow.Show(LocalizableApp.Consts.Entities_cmd_installing_device, async () =>
                {
                    await DataManager.Local.AddDevice(model.ID);
                    UITools.Invoke(UpdateBindings);
                });
            }
            finally
            {
                lock (_cancelUpdateSync)
                {
                    _cancelUpdate = false;
                }
            }
        }

        /// <summary>
        /// Uses the same _cancelUpdate guard as AddDevice, and nothing is removed unless the user
        /// confirms.
        /// </summary>
        public void RemoveDevice(DeviceBaseModel model)
        {
            try
            {
                lock (_cancelUpdateSync)
                {
                    _cancelUpdate = true;
                }

                if (!UITools.Question(String.Format(LocalizableApp.Consts.Entities_cmd_uninstall_device_confirm, model.Name)))
                {
                    return;
                }

                SplashWindow.Show(LocalizableApp.Consts.Entities_cmd_uninstalling_device, async () =>
                {
                    await DataManager.Local.RemoveDevice(model.ID);
                    // Every selection that still points at the removed ID is cleared before
                    // UpdateBindings runs. Because the search selection is cleared too,
                    // UpdateBindings cannot rebuild SelectedObject for the removed device.
                    UITools.Invoke(() =>
                    {
                        if (SelectedInstalledObject != null && SelectedInstalledObject.ID == model.ID)
                            SelectedInstalledObject = null;
                        if (SelectedRecentObject != null && SelectedRecentObject.ID == model.ID)
                            SelectedRecentObject = null;
                        if (SelectedSearchObject != null && SelectedSearchObject.ID == model.ID)
                            SelectedSearchObject = null;
                        if (SelectedObject != null && SelectedObject.ID == model.ID)
                            SelectedObject = null;
                        UpdateBindings();
                    });
                });
            }
            finally
            {
                lock (_cancelUpdateSync)
                {
                    _cancelUpdate = false;
                }
            }
        }

        /// <summary>
        /// Called at the end of MainWindow_Closing. It resets the connection state, drops any
        /// pending search, requests cancellation of the auto-update loop and shuts the application
        /// down.
        /// </summary>
        void Dispose()
        {
            Connected = null;
            Caption = String.Empty;
            MenuImage.ByResource(MENU_IMAGE);

            ClearSearchTimer();

            if (_updateCancel != null)
                _updateCancel.Cancel();

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Stopping the timer and then dropping it means a pending debounce tick never fires. The
        /// method does nothing when no search is pending.
        /// </summary>
        void ClearSearchTimer()
        {
            if (_searchTimer != null)
            {
                _searchTimer.Stop();
                _searchTimer = null;
            }
        }

        /// <summary>
        /// _mainShotdown is set before Close so the closing handler does not ask the user to
        /// confirm a shutdown that the update path started.
        /// </summary>
        void Shotdown()
        {
            _mainShotdown = true;

            if (UITools.Main != null)
            {
                UITools.Main.Close();
            }

            Application.Current.Shutdown();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Once the user confirms, ContinueWith runs whether the remote logout succeeds or fails.
        /// The continuation clears the stored cookie and starts a new instance of this executable
        /// before shutting down, so the app comes back up logged out.
        /// </summary>
        public void Logout()
        {
            if (!UITools.Question(LocalizableApp.Consts.App_confirm_logout))
                return;

            DataManager.Remote.Logout().ContinueWith(res =>
            {
                DataManager.Local.Settings.User.Cookie = null;
                DataManager.Local.SaveSettings();

                _mainShotdown = true;
                UITools.Invoke(() =>
                {
                    System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
                    System.Windows.Application.Current.Shutdown();
                });
            });
        }
        
        /// <summary>
        /// Makes sure a non-empty stored user name exists, clears the cookie and restarts the
        /// executable, so the new instance starts without a session. _mainShotdown stops the close
        /// prompt during the restart.
        /// </summary>
        public void Login()
        {
            if (String.IsNullOrEmpty(DataManager.Local.Settings.User.Name))
            {
                DataManager.Local.Settings.User.Name = "_";
            }
            DataManager.Local.Settings.User.Cookie = null;
            DataManager.Local.SaveSettings();

            _mainShotdown = true;
            UITools.Invoke(() =>
            {
                System.Diagnostics.Process.Start(Application.ResourceAssembly.Location);
                System.Windows.Application.Current.Shutdown();
            });
        }

        void Exit()
        {
            UITools.Main.Close();
        }

        void ShowConsole()
        {
            UITools.Main.ShowConsole();
        }

        /// <summary>
        /// Flips between Visible and Collapsed; any other value counts as not visible and becomes
        /// Visible.
        /// </summary>
        void ToggleMenu()
        {
            if (MenuVisible == Visibility.Visible)
            {
                MenuVisible = Visibility.Collapsed;
            }
            else
            {
                MenuVisible = Visibility.Visible;
            }
        }

        void ShowAbout()
        {
            UITools.Show(new AboutWindow());
        }

        void ShowProfile()
        {
            UITools.ShowDialog(new ProfileWindow());
        }

        /// <summary>
        /// Any exception thrown by UpdateInternal, such as collected update errors, surfaces inside
        /// the splash callback.
        /// </summary>
        void Update()
        {
            try
            {
                lock (_cancelUpdateSync)
                {
                    _cancelUpdate = false;
                }

                SplashWindow.Show(LocalizableApp.Consts.App_updating, async () =>
                {
                    await UpdateInternal(false);
                });
            }
            finally
            {
                lock (_cancelUpdateSync)
                {
                    _cancelUpdate = false;
                }
            }
        }

        /// <summary>
        /// Returns true only when the user accepts an available update and the installer has been
        /// started, which tells StartAutoUpdate to stop. Errors reported by UpdateModel refresh the
        /// bindings first and are then thrown as one exception carrying the error text. onStart is
        /// passed to UpdateModel.Begin, and both callers in this class pass false.
        /// </summary>
        public async Task<Boolean> UpdateInternal(Boolean onStart)
        {
            UpdateModel update = new UpdateModel();
            await update.Begin(onStart);

            String errors = update.GetErrors();
            if (!String.IsNullOrEmpty(errors))
            {
                UITools.Invoke(UpdateBindings);
                throw new Exception(errors);
            }

            if (DataManager.Local.Settings.NeedUpdate())
            {
                if (UITools.Question(LocalizableApp.Consts.App_update_confirm))
                {
                    // The UI is shut down through Shotdown before the installer starts. The
                    // installer is taken from the Updates data folder and named by the server
                    // version.
                    UITools.Invoke(Shotdown);

                    String updatesFile = ObjectFiles.GetDataPath("Updates", $"DalbeDex.{DataManager.Local.Settings.ServerVersion}.Install.msi");
                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = updatesFile
                    };
                    System.Diagnostics.Process.Start(startInfo);

                    return true;
                }
                else
                {
                    // Declining records CancelUpdate in the settings, and the bindings are still
                    // refreshed below.
                    DataManager.Local.Settings.CancelUpdate = true;
                }
            }

            UITools.Invoke(UpdateBindings);
            return false;
        }

        /// <summary>
        /// Goes through the SelectedInstalledObject setter, which clears the other selections and
        /// rebuilds SelectedObject even when the same entry was already selected. If no installed
        /// entry matches, the installed selection becomes null and SelectedObject keeps its value.
        /// </summary>
        void BackToConnected()
        {
            if (Connected != null)
            {
                SelectedInstalledObject = FindInstalledByID(Connected.ID);
            }
        }

        /// <summary>
        /// Debounced search. Each call cancels the pending timer, so only the last query entered
        /// within SEARCH_TIMER_DELAY is sent. Example: typing "ab" and then "abc" 200 ms later
        /// stops the first timer, and only "abc" is searched, 500 ms after the second call. A blank
        /// or whitespace-only query clears the results at once.
        /// </summary>
        void BeginSearch(String query)
        {
            ClearSearchTimer();

            query = (query ?? String.Empty).Trim();
            if (String.IsNullOrEmpty(query))
            {
                DeviceSearchResult = null;
                return;
            }

            _searchTimer = new DispatcherTimer();
            _searchTimer.Tick += async (s, args) =>
            {
                // Clearing the timer first makes the tick fire only once per query.
                ClearSearchTimer();

                // The list is replaced at each stage: a searching message, then the results, a
                // no-results message, or the exception text with an error icon.
                DeviceSearchResult = new ObservableCollection<DeviceSearchModel>(new DeviceSearchModel[] {
                    DeviceSearchModel.Message(LocalizableApp.Consts.App_menu_msg_searching, null)
                });

                try
                {
                    List<DeviceSearch> result = await DataManager.Remote.SearchDevices(query);
                    if (result != null && result.Count > 0)
                    {
                        DeviceSearchResult = new ObservableCollection<DeviceSearchModel>(result.Select(ds => new DeviceSearchModel(this, ds, false)));
                    }
                    else
                    {
                        DeviceSearchResult = new ObservableCollection<DeviceSearchModel>(new DeviceSearchModel[] {
                                DeviceSearchModel.Message(LocalizableApp.Consts.App_menu_msg_search_none, null)
                        });
                    }
                }
                catch (Exception e)
                {
                    DeviceSearchResult = new ObservableCollection<DeviceSearchModel>(new DeviceSearchModel[] {
                            DeviceSearchModel.Message(e.Message, "error.png")
                    });
                }
            };
            _searchTimer.Interval = TimeSpan.FromMilliseconds(SEARCH_TIMER_DELAY);
            _searchTimer.Start();
        }

        /// <summary>
        /// Brings the bound collections in line with local data without replacing them, so the
        /// views keep their item instances. It returns early while no local data is loaded.
        /// Manufacturers must be handled first, because the device step looks up each device's
        /// manufacturer model.
        /// </summary>
        public void UpdateBindings()
        {
            if (DataManager.Local.Data == null)
                return;

            // Reverse iteration keeps the remaining indexes valid while manufacturers that no
            // longer exist locally are removed.
            for (Int32 i = _manufacturers.Count - 1; i >= 0; i--)
            {
                Manufacturer mdto = DataManager.Local.GetManufacturer(_manufacturers[i].ID);
                if (mdto == null)
                    _manufacturers.RemoveAt(i);
            }
            // Existing models refresh from their data and new manufacturers are appended, then the
            // whole list is reordered by Name.
            DataManager.Local.Data.Manufacturers.ForEach(mdto =>
            {
                ManufacturerShortModel model = _manufacturers.FirstOrDefault(m => mdto.ID == m.ID);
                if (model != null)
                    model.UpdateFromDto();
                else
                    _manufacturers.Add(new ManufacturerShortModel(mdto.ID));
            });
            Sort(_manufacturers, _manufacturers.OrderBy(m => m.Name).ToList());

            for (Int32 i = _manufacturers.Count - 1; i >= 0; i--)
            {
                for (Int32 j = _manufacturers[i].Devices.Count - 1; j >= 0; j--)
                {
                    Device ddto = DataManager.Local.GetDevice(_manufacturers[i].Devices[j].ID);
                    if (ddto == null)
                        _manufacturers[i].Devices.RemoveAt(j);
                }
            }
            // Requires each device's ManufacturerID to match a manufacturer in local data.
            // Otherwise model is null and the Devices lookup throws.
            DataManager.Local.Data.Devices.ForEach(ddto =>
            {
                ManufacturerShortModel model = _manufacturers.FirstOrDefault(m => ddto.ManufacturerID == m.ID);
                DeviceShortModel dmodel = model.Devices.FirstOrDefault(d => d.ID == ddto.ID);
                if (dmodel != null)
                    dmodel.UpdateFromDto();
                else
                    model.Devices.Add(new DeviceShortModel(ddto.ID));
            });
            foreach (ManufacturerShortModel model in _manufacturers)
                Sort(model.Devices, model.Devices.OrderBy(m => m.Name).ToList());

            // Recent devices keep the order GetRecent returns instead of being sorted by name.
            List<Device> recent = DataManager.Local.GetRecent();
            for (Int32 i = _recent.Count - 1; i >= 0; i--)
            {
                Device dto = recent.FirstOrDefault(r => r.ID == _recent[i].ID);
                if (dto == null)
                    _recent.RemoveAt(i);
            }
            recent.ForEach(dto =>
            {
                DeviceShortModel model = _recent.FirstOrDefault(m => dto.ID == m.ID);
                if (model != null)
                    model.UpdateFromDto();
                else
                    _recent.Add(new DeviceShortModel(dto.ID));
            });
            SortEx(_recent, recent);

            // Search results are not reloaded here; each entry only revalidates against the
            // current local data.
            if (_deviceSearchResult != null)
            {
                for (Int32 i = _deviceSearchResult.Count - 1; i >= 0; i--)
                {
                    _deviceSearchResult[i].Validate();
                }
            }

            // Rebuilds the detail model when a search entry is still selected but SelectedObject
            // was cleared.
            if (_selectedSearchObject != null && _selectedObject == null)
            {
                SelectedObject = _selectedSearchObject.CreateFull(this);
            }

            if (_selectedObject != null)
            {
                SelectedObject.UpdateFromDto();
            }

            if (Connected != null)
            {
                MenuImage.FromModel(Connected?.Image);
            }

            // The user icon falls back to the default when not logged in, or when the icon file is
            // missing on disk.
            if (DataManager.Local.Settings.User.LoggedIn)
            {
                String userIconPath = ObjectFiles.GetDataPath(DataManager.Local.Settings.User.IconID);
                if (String.IsNullOrEmpty(userIconPath) || !System.IO.File.Exists(userIconPath))
                    _userIcon.ByUri(null);// выводит иконку по умолчанию
                else
                    _userIcon.ByUri(userIconPath);
            }
            else
            {
                _userIcon.ByUri(null);
            }
        }

        /// <summary>
        /// Scans each manufacturer before its devices and returns the first ID match, so a
        /// manufacturer wins over a device with the same ID. A null ID or no match returns null.
        /// </summary>
        ObjectModel FindInstalledByID(String id)
        {
            if (_manufacturers != null && id != null)
            {
                for (Int32 i = 0; i < _manufacturers.Count; i++)
                {
                    if (_manufacturers[i].ID == id)
                    {
                        return _manufacturers[i];
                    }

                    if (_manufacturers[i].Devices == null)
                        continue;
                    for (Int32 j = 0; j < _manufacturers[i].Devices.Count; j++)
                    {
                        if (_manufacturers[i].Devices[j].ID == id)
                        {
                            return _manufacturers[i].Devices[j];
                        }
                    }
                }
            }

            return null;
        }

        ObjectModel FindRecentByID(String id)
        {
            if (_recent != null && id != null)
            {
                for (Int32 i = 0; i < _recent.Count; i++)
                {
                    if (_recent[i].ID == id)
                    {
                        return _recent[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Asks for confirmation unless the code itself started the shutdown; declining cancels the
        /// close. Without autologin the cookie is dropped, so the next start needs a login. Local
        /// data is saved on every close that goes ahead.
        /// </summary>
        public void MainWindow_Closing(Object sender, CancelEventArgs args)
        {
            if (!_mainShotdown && !UITools.Question(LocalizableApp.Consts.App_confirm_close))
            {
                args.Cancel = true;
                return;
            }

            User user = DataManager.Local.Settings.User;
            if (!user.Autologin)
            {
                user.Cookie = null;
                DataManager.Local.SaveSettings();
            }
            
            DataManager.Local.SaveData();

            Dispose();
        }

        /// <summary>
        /// Runs a background loop that sleeps in 100 ms steps and attempts an update once the count
        /// reaches AUTOUPDATE_DELAY. While _cancelUpdate is set, the count stays at or above the
        /// limit, so an attempt is retried every 100 ms until the flag is lowered.
        /// </summary>
        public void StartAutoUpdate()
        {
            _updateCancel = new CancellationTokenSource();
            Task task = Task.Run(async delegate
            {
                Int32 current = 0;
                while (true)
                {
                    try
                    {
                        Thread.Sleep(100);

                        current += 100;
                        if (current < AUTOUPDATE_DELAY)
                        {
                            continue;
                        }

                        Boolean updating;
                        lock (_cancelUpdateSync)
                        {
                            updating = _cancelUpdate;
                        }
                        if (updating)
                        {
                            continue;
                        }

                        // The counter resets before the attempt, so an exception thrown by
                        // UpdateInternal waits a full interval before the next try.
                        current = 0;
                        Boolean cancel = await UpdateInternal(false);
                        // Cancellation is only checked after an update attempt. The loop ends when
                        // the installer was started or Dispose requested cancellation.
                        if (cancel || _updateCancel.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors, including the collected update errors thrown by UpdateInternal,
                        // are written to the console and the loop keeps running.
                        Console.WriteLine(e.Message);
                    }
                }
            }, _updateCancel.Token);
        }

        #endregion

        #region Commands

        public Command LogoutCommand { get; private set;}
        public Command ExitCommand { get; private set; }
        public Command ShowConsoleCommand { get; private set; }
        public Command ToggleMenuCommand { get; private set; }
        public Command ShowAboutCommand { get; private set; }
        public Command ShowProfileCommand { get; private set; }
        public Command<String> BeginSearchCommand { get; private set; }
        public Command UpdateCommand { get; private set; }
        public Command BackToConnectedCommand { get; private set; }

        #endregion

        #region Properties

        public UICommandsModel Commands
        {
            get { return _commands; }
        }

        public String Caption
        {
            get { return _caption; }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    OnPropertyChanged("Caption");
                }
            }
        }

        public Boolean LoggedIn
        {
            get { return DataManager.Local.Settings.User.LoggedIn; }
        }

        public String CurrentUser
        {
            get { return DataManager.Local.Settings.User.LoggedIn ? DataManager.Local.Settings.User.Name : LocalizableApp.Consts.App_not_loggedin; }
        }

        public ImageModel UserIcon
        {
            get { return _userIcon; }
        }

        /// <summary>
        /// Changing the device rebuilds the command list. The old commands are cleared when a
        /// device was connected, and Disconnect and Back-to-connected are added when the new value
        /// is non-null. Example: switching from device A to device B clears A's two commands and
        /// adds the same two again. Commands is raised along with Connected.
        /// </summary>
        public DeviceModel Connected
        {
            get { return _connected; }
            set
            {
                if (_connected == value)
                    return;

                if (_connected != null)
                {
                    _commands.Clear();
                }

                _connected = value;
                if (_connected != null)
                {
                    _commands.Add
                    (
                        (arg) => Disconnect(),
                        FontAwesome.WPF.FontAwesomeIcon.Stop,
                        "Disconnect from device.",
                        HorizontalAlignment.Left
                    ).DisplayNameConst = LocalizableApp.Consts.CONST_NAME_Entities_cmd_disconnect_device;

                    _commands.Add
                    (
                        (arg) => BackToConnected(),
                        FontAwesome.WPF.FontAwesomeIcon.HandPointerOutline,
                        "Back to connected device.",
                        HorizontalAlignment.Left
                    ).DisplayNameConst = LocalizableApp.Consts.CONST_NAME_Entities_cmd_back_connected;
                }

                OnPropertyChanged("Connected");
                OnPropertyChanged("Commands");
            }
        }

        public ObjectModel SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                if (_selectedObject == value)
                    return;

                _selectedObject = value;
                OnPropertyChanged("SelectedObject");
            }
        }

        /// <summary>
        /// Setting a non-null entry clears the recent and search selections and builds a new full
        /// SelectedObject, even when the same entry is set again. Setting null leaves
        /// SelectedObject unchanged, which is why the clearing calls in the sibling setters do not
        /// recurse.
        /// </summary>
        public ObjectModel SelectedInstalledObject
        {
            get { return _selectedInstalledObject; }
            set
            {
                if (_selectedInstalledObject != value)
                {
                    _selectedInstalledObject = value;
                    OnPropertyChanged("SelectedInstalledObject");
                }

                if (value != null)
                {
                    SelectedRecentObject = null;
                    SelectedSearchObject = null;

                    SelectedObject = value.CreateFull(this);
                }
            }
        }

        /// <summary>
        /// Same exclusion as SelectedInstalledObject: a non-null value clears the installed and
        /// search selections and rebuilds SelectedObject.
        /// </summary>
        public ObjectModel SelectedRecentObject
        {
            get { return _selectedRecentObject; }
            set
            {
                if (_selectedRecentObject != value)
                {
                    _selectedRecentObject = value;
                    OnPropertyChanged("SelectedRecentObject");
                }

                if (value != null)
                {
                    SelectedInstalledObject = null;
                    SelectedSearchObject = null;

                    SelectedObject = value.CreateFull(this);
                }
            }
        }

        /// <summary>
        /// Same exclusion rule: a non-null value clears the installed and recent selections, and
        /// the resulting SelectedObject is also what UpdateBindings rebuilds when SelectedObject is
        /// cleared.
        /// </summary>
        public ObjectModel SelectedSearchObject
        {
            get { return _selectedSearchObject; }
            set
            {
                if (_selectedSearchObject != value)
                {
                    _selectedSearchObject = value;
                    OnPropertyChanged("SelectedSearchObject");
                }

                if (value != null)
                {
                    SelectedInstalledObject = null;
                    SelectedRecentObject = null;

                    SelectedObject = value.CreateFull(this);
                }
            }
        }

        public Visibility MenuVisible
        {
            get { return _menuVisible; }
            set
            {
                if (_menuVisible != value)
                {
                    _menuVisible = value;
                    OnPropertyChanged("MenuVisible");
                }
            }
        }

        public ImageModel MenuImage
        {
            get { return _menuImage; }
        }

        public ObservableCollection<DeviceSearchModel> DeviceSearchResult
        {
            get { return _deviceSearchResult; }
            set
            {
                if (_deviceSearchResult != value)
                {
                    _deviceSearchResult = value;
                    OnPropertyChanged("DeviceSearchResult");
                }
            }
        }

        public ObservableCollection<ManufacturerShortModel> Manufacturers
        {
            get { return _manufacturers; }
            set
            {
                if (_manufacturers != value)
                {
                    _manufacturers = value;
                    OnPropertyChanged("Manufacturers");
                }
            }
        }

        public ObservableCollection<DeviceShortModel> Recent
        {
            get { return _recent; }
            set
            {
                if (_recent != value)
                {
                    _recent = value;
                    OnPropertyChanged("Recent");
                }
            }
        }

        #endregion
    }
}
