/*
 * Bindable state for the loading screen: a status message, an error message and an optional
 * progress value. The setters also raise notifications for the flags NoError and ShowProgress,
 * which depend on them.
 */
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.Utils;
using System;
using DalbeDex.Resources;

namespace DalbeDex.Core.UI.Splash.Loading
{
    public class LoadingContext : DataContextBase
    {
        private string _message;
        private string _errorMessage;
        /// <summary>
        /// A null value means progress is not shown. The getter then reports 0, and the int setter
        /// can never set it back to null.
        /// </summary>
        private int? _progress;

        public LoadingContext()
        {
            _message = LocalizableApp.Consts.App_loading;
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                // NoError is computed from this field, so its notification is raised only when the
                // setter reports a change.
                if (SetProperty(ref _errorMessage, value))
                    base.OnPropertyChanged(() => NoError);
            }

        }

        public bool NoError => _errorMessage.IsNullOrEmpty();

        public int Progress
        {
            get => _progress ?? 0;
            set
            {
                if (SetProperty(ref _progress, value))
                    OnPropertyChanged(() => this.ShowProgress);
            }
        }

        public bool ShowProgress => _progress != null;
    }
}
