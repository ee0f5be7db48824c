/*
 * Tracks which device is connected and which object is open in the workspace. It also tracks the
 * matching entries picked in three lists: installed developers, recent items and search results.
 * Setting any of the three list selections looks the item up by ID in its own list, mirrors it
 * into the other two, and rebuilds Current as a full developer or device context. The mutual
 * setters stop recursing once each receives an item it already holds, because the follow-up work
 * runs only when SetProperty reports a change. Connecting a device adds it to the recent list and
 * raises ConnectedChanged.
 */
using DalbeDex.Core.DataContexts.Objects;
using DalbeDex.Core.DataContexts.Objects.Developers;
using DalbeDex.Core.DataContexts.Objects.Devices;
using DalbeDex.Core.Events;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DalbeDex.Core.DataContexts.Users
{
    public class UserDataSelectionContext : DataContextBase
    {
        readonly UserDataContext _data;
        DeviceContext _connected;
        IDDataContext _current;
        IDDataContext _installed;
        IDDataContext _recent;
        IDDataContext _search;

        public event ChangedEventHandler<DeviceContext> ConnectedChanged;

        public UserDataSelectionContext(UserDataContext data)
        {
            this._data = data;
        }

        /// <summary>
        /// Only the workspace item follows the locale here. The list selections belong to lists
        /// held elsewhere.
        /// </summary>
        protected override void OnLocaleChanged(LocaleContext locale)
        {
            base.OnLocaleChanged(locale);
            if (this._current != null)
                this._current.ChangeLocale(locale);
        }

        protected virtual void OnConnectedChanged(ChangedEventArgs<DeviceContext> args)
        {
            this.ConnectedChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Создает контекст донного из дочернего объекта 
        /// для элемента, находящегося в рабочей области.
        /// </summary>
        /// <param name="child">Дочерний контекст для создаваемого элемента.</param>
        /// <returns>Контекст элемента рабочей области.</returns>
        private IDDataContext CreateCurrent(IDDataContext child)
        {
            if (child is DeveloperShortContext)
            {
                var p = Application.User.Data.FindDeveloper(child.ID);
                if (p != null)
                    return new DeveloperContext { Dto = p };
            }
            else if (child is DeviceShortContext)
            {
                var p = Application.User.Data.FindDevice(child.ID);
                if (p != null)
                    return new DeviceContext { Dto = p };
            }
            return null;
        }

        /// <summary>
        /// When the selected search result's install state changes, the workspace item is rebuilt
        /// from it. If no match is found, Current becomes null.
        /// </summary>
        private void Search_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DeviceShortContext search;
            if ((search = _search as DeviceShortContext) != null && e.PropertyName == this.GetPropertyName(() => search.IsInstalled))
                this.Current = CreateCurrent(this._search);
        }

        /// <summary>
        /// Поиск объекта по идентификатору.
        /// </summary>
        /// <param name="developers">Список разработчиков.</param>
        /// <param name="id">Искомый идентификатор.</param>
        /// <returns>Контекст разработчика или устройства.</returns>
        private IDDataContext FindById(IEnumerable<DeveloperShortContext> developers, string id)
        {
            foreach (var d in developers)
            {
                if (d.ID == id)
                    return d;

                var device = d.Devices.FirstOrDefault(x => x.ID == id);
                if (device != null)
                    return device;
            }
            return null;
        }

        /// <summary>
        /// Получить или установить устройство, к которому установлено подключение.
        /// </summary>
        public DeviceContext Connected
        {
            get { return _connected; }
            set
            {
                // The old value is captured before SetProperty overwrites the field, so the event
                // can report both.
                var oldValue = this._connected;
                if (this.SetProperty(ref _connected, value))
                {
                    // Disconnecting (null) raises the event but adds nothing to the recent list.
                    if (_connected != null)
                        _data.AddRecent(_connected.ID);
                    this.OnConnectedChanged(new ChangedEventArgs<DeviceContext>(oldValue, _connected));
                }
            }
        }

        /// <summary>
        /// Получить или установить контекст элемента, находящегося в рабочей области.
        /// </summary>
        public IDDataContext Current
        {
            get { return _current; }
            set
            {
                // CurrentDeveloper and CurrentDevice are casts of this field, so their bindings
                // are told to refresh too.
                if (this.SetProperty(ref _current, value))
                {
                    this.OnPropertyChanged(() => this.CurrentDeveloper);
                    this.OnPropertyChanged(() => this.CurrentDevice);
                }
            }
        }

        public DeveloperContext CurrentDeveloper
        {
            get { return this._current as DeveloperContext; }
        }

        public DeviceContext CurrentDevice
        {
            get { return this._current as DeviceContext; }
        }

        /// <summary>
        /// Получить или установить дочерний контекст для установленного элемента.
        /// </summary>
        public IDDataContext Installed
        {
            get { return _installed; }
            set
            {
                // The incoming item may come from another list, so it is swapped for this list's
                // entry with the same ID. If that ID is absent, the selection becomes null and
                // nothing is mirrored.
                if (value != null)
                    value = this.FindById(_data.Developers, value.ID);

                if (this.SetProperty(ref _installed, value) && value != null)
                {
                    this.Recent = value;
                    this.Search = value;

                    // The workspace item is rebuilt only when its ID differs, so reselecting the
                    // open object keeps its current context.
                    if (_current == null || _current.ID != value.ID)
                        this.Current = CreateCurrent(value);
                }
            }
        }

        /// <summary>
        /// Получить или установить дочерний контекст для элемента из недавнего списка.
        /// </summary>
        public IDDataContext Recent
        {
            get { return _recent; }
            set
            {
                // Same pattern as Installed, but matched against the recent list.
                if (value != null)
                    value = this.FindById(_data.Recent, value.ID);

                if (this.SetProperty(ref _recent, value) && value != null)
                {
                    this.Installed = value;
                    this.Search = value;

                    if (_current == null || _current.ID != value.ID)
                        this.Current = CreateCurrent(value);
                }
            }
        }

        /// <summary>
        /// Получить или установить дочерний контекст для элемента из поискового списка.
        /// </summary>
        public IDDataContext Search
        {
            get { return _search; }
            set
            {
                // Nested setters may re-enter this one with the same value and subscribe before
                // the outer call ends. The removal just before the add keeps exactly one handler
                // attached.
                if (_search != null)
                    _search.PropertyChanged -= Search_PropertyChanged;
                if (value != null)
                    value = this.FindById(_data.Search, value.ID);

                if (this.SetProperty(ref _search, value) && value != null)
                {
                    this.Installed = value;
                    this.Recent = value;

                    if (_current == null || _current.ID != value.ID)
                        this.Current = CreateCurrent(value);
                }
                if (_search != null)
                {
                    _search.PropertyChanged -= Search_PropertyChanged;
                    _search.PropertyChanged += Search_PropertyChanged;
                }
            }
        }
    }
}
