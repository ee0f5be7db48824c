/*
 * Holds the view state of the login screen as one of five string states and derives each control's
 * visibility from it, so the view only binds to flags. Changing State clears the error and raises
 * change notifications for all properties, which re-evaluates every flag at once. A change of the
 * application's IsOnline does the same, because the online label and the register and restore
 * links depend on it. The handler is attached in the constructor and detached in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DalbeDex.Core;
using DalbeDex.Resources;
using static DalbeDex.Resources.LocalizableApp;
// ReSharper disable InvertIf

namespace DalbeDex.App.Splash.Login
{
    public class LoginContext : DataContextBase
    {
        #region Consts
        //-------------------------------------
        public const string STATE_LOGIN            = "login";
        public const string STATE_REGISTER         = "register";
        public const string STATE_REGISTER_CONFIRM = "register-confirm";
        public const string STATE_RESTORE          = "restore";
        public const string STATE_RESTORE_CONFIRM  = "restore-confirm";
        //-------------------------------------
        #endregion

        #region Construct
        //-------------------------------------
        public LoginContext()
        {
            // The field is set directly, so no notification is raised from the constructor.
            _state = STATE_LOGIN;
            Application.PropertyChanged += Context_PropertyChanged;
        }
        //-------------------------------------
        public override void Dispose()
        {
            Application.PropertyChanged -= Context_PropertyChanged;
            base.Dispose();
        }
        //-------------------------------------
        #endregion

        private bool IsInState(params string[] states)
        {
            // True when the current state is any of the listed ones; e.g. in "restore"
            // EmailVisible is true and PasswordVisible is false.
            return (Array.IndexOf(states, _state) >= 0);
        }

        #region Event handling
        //-------------------------------------
        private void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == this.GetPropertyName(() => Application.IsOnline))
                OnAllPropertyChanged();
        }
        //-------------------------------------
        #endregion

        #region State
        //-------------------------------------
        private string _state;
        public string State
        {
            get => _state;
            set
            {
                // Setting the same state again does nothing, so an existing error message
                // survives.
                if (_state == value)
                    return;

                _state = value;
                // The field is cleared without its own notification because the all-properties
                // change raised next covers ErrorMessage too.
                _errorMessage = null;

                OnAllPropertyChanged();
            }
        }
        //-------------------------------------
        #endregion

        #region Online
        //-------------------------------------
        public bool IsOnline => (FennelinApplication.Current.Context.IsOnline == true);
        //-------------------------------------
        public string IsOnlineMessage => IsOnline ? Consts.Login_window_lbl_online : Consts.Login_window_lbl_offline;
        //-------------------------------------
        #endregion

        #region Visibility
        //-------------------------------------
        public bool LoginVisible         => IsInState(STATE_LOGIN, STATE_REGISTER);
        /// <summary>
        /// Worked case: in "register" the login, e-mail, language, password and confirm fields are
        /// shown together with the back-to-login and register buttons, while the save box, the code
        /// field and the go-register and go-restore links stay hidden.
        /// </summary>
        public bool EmailVisible         => IsInState(STATE_REGISTER, STATE_REGISTER_CONFIRM, STATE_RESTORE, STATE_RESTORE_CONFIRM);
        public bool LanguageVisible      => IsInState(STATE_REGISTER);
        public bool PasswordVisible      => IsInState(STATE_LOGIN, STATE_REGISTER, STATE_RESTORE_CONFIRM);
        public bool ConfirmVisible       => IsInState(STATE_REGISTER, STATE_RESTORE_CONFIRM);
        public bool CodeVisible          => IsInState(STATE_REGISTER_CONFIRM, STATE_RESTORE_CONFIRM);
        public bool SaveVisible          => IsInState(STATE_LOGIN, STATE_REGISTER_CONFIRM, STATE_RESTORE_CONFIRM);
        /// <summary>
        /// The register and restore links also require being online, so while offline the login
        /// state offers only signing in.
        /// </summary>
        public bool GoRegisterVisible    => IsOnline && IsInState(STATE_LOGIN);
        public bool GoRestoreVisible     => IsOnline && IsInState(STATE_LOGIN);
        public bool GoLoginVisible       => !IsInState(STATE_LOGIN);
        public bool DoLoginVisible       => IsInState(STATE_LOGIN);
        public bool DoRegisterVisible    => IsInState(STATE_REGISTER);
        public bool DoRegisterConfirmVisible => IsInState(STATE_REGISTER_CONFIRM);
        public bool DoRestoreVisible     => IsInState(STATE_RESTORE);
        public bool DoRestoreConfirmVisible => IsInState(STATE_RESTORE_CONFIRM);
        //-------------------------------------
        #endregion

        #region Error Message
        //-------------------------------------
        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            // Unlike State, this raises a change for this property alone.
            set => SetProperty(ref _errorMessage, value);
        }
        //-------------------------------------
        #endregion

        #region Language
        //-------------------------------------
        public List<LanguageState> Languages => LocalizableApp.Languages;
        //-------------------------------------
        #endregion
    }
}
