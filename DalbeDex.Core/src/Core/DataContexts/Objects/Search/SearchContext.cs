/*
 * Runs a debounced server search for devices and shows the results grouped by developer. Each
 * change to Query restarts a 300 ms DispatcherTimer; when it fires, the timer is stopped and
 * Search runs once with the query captured at that time. Search clears the list, checks
 * connectivity, fetches matching devices and groups them into DeveloperSearchItemContext items,
 * each holding its DeviceSearchItemContext children. Results, errors and the Loading flag are
 * applied only while the searched query still equals Query, so a newer query is not overwritten by
 * an older response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using DalbeDex.App;
using DalbeDex.Core.Services;
using DalbeDex.Core.Services.Dtos.Objects.Devices;
using DalbeDex.Core.Utils;
using DalbeDex.Resources;

namespace DalbeDex.Core.DataContexts.Objects.Search
{
    public class SearchContext : DataListContextBase<DeveloperSearchItemContext>
    {
        /// <summary>
        /// Debounce delay in milliseconds: typing "ab" then "abc" within 300 ms searches only
        /// "abc".
        /// </summary>
        private const int SEARCH_TIMER_DEBOUNCE = 300;
        private const string ERROR_ICON = "error.png";

        private string _query;
        private bool _loading;
        private string _error;

        private DispatcherTimer _searchTimer;

        public SearchContext()
        {
            _error = null;
            _loading = false;
        }

        public override void Dispose()
        {
            // The pending timer is stopped first so no search starts on a disposed list.
            Stop();
            base.Dispose();
        }

        protected override void SortDefault()
        {
            // Developer groups are ordered by their Name.
            Sort(item => item.Name);
        }

        private void Start(string query)
        {
            // Any pending timer is dropped, so only the latest query is ever searched.
            Stop();

            _searchTimer = new DispatcherTimer();
            // The timer is stopped before searching so the tick fires just once per query.
            _searchTimer.Tick += async (s, args) => {
                Stop();
                await Search(query);
            };
            _searchTimer.Interval = TimeSpan.FromMilliseconds(SEARCH_TIMER_DEBOUNCE);
            _searchTimer.Start();
        }
        private void Stop()
        {
            if (_searchTimer != null)
            {
                _searchTimer.Stop();
                _searchTimer = null;
            }
        }

        private async Task Search(string query)
        {
            // The trimmed text is sent to the server, while the untrimmed query is kept for the
            // staleness checks against Query.
            var text = query?.Trim() ?? string.Empty;
            Error = null;
            
            // Old results go before any early exit, so an empty query or an offline error leaves
            // an empty list.
            Clear();

            if (text.IsNullOrEmpty())
            {
                Loading = false;
                return;
            }

            if (!await Application.Ping())
            {
                // Assigning Query goes through its setter, which can start a new debounce cycle
                // for the empty text.
                Query = string.Empty;
                UITools.Error(LocalizableApp.Consts.Login_window_lbl_offline);
                return;
            }

            try
            {
                Loading = true;

                var devices = await ServerConnection.Instance.Devices.SearchDevices(text);
                // A response for a query that is no longer current is dropped; the finally block
                // also leaves Loading to the newer search.
                if (devices.IsNullOrEmtpy() || query != Query)
                {
                    return;
                }
                var list = new List<DeveloperSearchItemContext>();
                // Devices are grouped by developer ID in order of first appearance, e.g. devices
                // A1, B1, A2 give developer A with A1 and A2, then developer B with B1.
                foreach (var device in devices)
                {
                    var developer = list.FirstOrDefault(d => d.ID == device.Developer.ID);
                    if (developer == null)
                    {
                        list.Add(developer = new DeveloperSearchItemContext { Dto = device.Developer });
                    }
                    developer.Devices.Add(new DeviceSearchItemContext { Dto = device });
                }
                AddRange(list);
            }
            catch (Exception ex)
            {
                if (query == Query)
                {
                    // The inner exception's message is shown when there is one, since it usually
                    // holds the underlying cause.
                    Error = (ex.InnerException ?? ex).Message;
                }
            }
            finally
            {
                if (query == Query)
                {
                    Loading = false;
                }
            }
        }

        public string Query
        {
            get => _query;
            set
            {
                // A new search is scheduled only when the value actually changes, so setting the
                // same text again does nothing.
                if (SetProperty(ref _query, value))
                {
                    Start(_query);
                }
            }
        }
        public bool Loading
        {
            get => _loading;
            private set => SetProperty(ref _loading, value);
        }
        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }
    }
}
