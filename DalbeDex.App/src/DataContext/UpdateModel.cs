/*
 * Holds the bindable state of one data update run. Begin shows a progress icon, sets Updating and
 * awaits DataManager.Local.UpdateAll, whose callback records error messages. When the update ends
 * or throws, the finally block picks a red or green result icon from HasError and clears Updating.
 * GetErrors then joins the recorded messages for display.
 */
using FontAwesome.WPF;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Media;
using DalbeDex.App.DataContext.Common;
using DalbeDex.Core.Services;
using DalbeDex.Core.Services.Events;

namespace DalbeDex.App.DataContext
{
    public class UpdateModel: ModelBase
    {
        private ObservableCollection<UpdateProgressEventArgs> _messages;
        private FontAwesomeIcon _icon;
        private bool _hasError;
        private bool _updating;
        private SolidColorBrush _brush;
        private List<string> _errors;

        public UpdateModel()
        {
            _icon = FontAwesomeIcon.None;
            _brush = Brushes.Black;
            _messages = new ObservableCollection<UpdateProgressEventArgs>();
            _hasError = false;
            _updating = false;
        }

        public FontAwesomeIcon Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        /// <summary>
        /// onStart is passed straight to UpdateAll. Neither HasError nor the error list is reset
        /// here, so a run after a failed one still ends with the red icon and keeps the older
        /// messages.
        /// </summary>
        public async Task Begin(bool onStart)
        {
            try
            {
                Icon = FontAwesomeIcon.CircleOutlineNotch;
                Updating = true;
                await DataManager.Local.UpdateAll(message =>
                {
                    // This callback keeps only messages flagged as errors. The list is created on
                    // the first one.
                    if (message.Error)
                    {
                        HasError = true;
                        (_errors ?? (_errors = new List<string>())).Add(message.Message);
                    }
                }, onStart);
            }
            finally
            {
                // Runs even when UpdateAll throws, so Updating is always cleared. The exception
                // still reaches the caller.
                if (HasError)
                {
                    Icon = FontAwesomeIcon.ExclamationCircle;
                    Brush = Brushes.Red;
                }
                else
                {
                    Icon = FontAwesomeIcon.CheckCircle;
                    Brush = Brushes.Green;
                }

                Updating = false;
            }
        }

        public string GetErrors()
        {
            // Returns null rather than an empty string when nothing was recorded. For example,
            // errors "a" and "b" give "a\nb".
            if (_errors == null || _errors.Count == 0)
                return null;
            else
                return string.Join("\n", _errors);
        }

        public SolidColorBrush Brush
        {
            get => _brush;
            set
            {
                _brush = value;
                OnPropertyChanged(nameof(Brush));
            }
        }

        public bool HasError
        {
            get => _hasError;
            set
            {
                _hasError = value;
                OnPropertyChanged(nameof(HasError));
            }
        }

        public bool Updating
        {
            get => _updating;
            set
            {
                _updating = value;
                OnPropertyChanged(nameof(Updating));
            }
        }

        public ObservableCollection<UpdateProgressEventArgs> Messages => _messages;
    }
}
