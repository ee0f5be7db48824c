/*
 * Drives the login splash. Each button handler reads the input boxes, validates them and calls the
 * server through ServerConnection, then either moves the LoginContext to the next state or
 * finishes the splash with EndTask, leaving the signed-in user in CurrentUser. Registration and
 * password restore are two-step flows, a request followed by confirmation with a code, and the
 * password hash computed in an earlier step is kept in a field for the confirming step. Login
 * falls back to an offline check against locally stored users when the ping fails, and Cancel
 * finishes with no user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DalbeDex.Core;
using DalbeDex.Core.DataContexts.Users;
using DalbeDex.Core.Services;
using DalbeDex.Core.UI.Splash;
using DalbeDex.Resources;
using static DalbeDex.Resources.LocalizableApp;
using DalbeDex.Services.Dtos.Users;

namespace DalbeDex.App.Splash.Login
{
    /// <summary>
    /// Interaction logic for LoginControl.xaml
    /// </summary>
    public partial class LoginControl : SplashControl
    {
        /// <summary>
        /// Result handed out through CurrentUser once EndTask is called; null means no user signed
        /// in.
        /// </summary>
        private UserDto _currentUser;
        /// <summary>
        /// Hash of the last password typed, shared between clicks: BtnRegisterConfirm_Click stores
        /// it without recomputing, so there it comes from the preceding register step.
        /// </summary>
        private string _hash;
        private readonly LoginContext _dc;

        #region Construct
        //-------------------------------
        public LoginControl()
        {
            InitializeComponent();

            DataContext = _dc = new LoginContext();

            // load last user
            if (!FennelinApplication.Current.Context.User.IsUnregistered)
            {
                // Prefills the login box and the save-password check box from the locally stored
                // record of the current user.
                var user = FennelinApplication.Current.Context.FindUser(FennelinApplication.Current.Context.User.Login);

                tbLogin.Text     = user.Login;
                cbSave.IsChecked = user.SavePassword;
            }

            cbLanguage.SelectedValue = LocalizableApp.Language.Name;
        }
        //-------------------------------
        #endregion

        //-------------------------------
        public UserDto CurrentUser => _currentUser;
        //-------------------------------

        #region Event handling
        //-------------------------------
        private void BtnGotoRegister_Click(object sender, RoutedEventArgs e)
        {
            _dc.State = LoginContext.STATE_REGISTER;
            tbLogin.Focus();
        }
        //-------------------------------
        private void BtnGotoRestore_Click(object sender, RoutedEventArgs e)
        {
            _dc.State = LoginContext.STATE_RESTORE;
            tbEmail.Focus();
        }
        //-------------------------------
        private void BtnGotoLogin_Click(object sender, RoutedEventArgs e)
        {
            _dc.State = LoginContext.STATE_LOGIN;

            if (string.IsNullOrEmpty(tbLogin.Text))
                tbLogin.Focus();
            else
                tbPassword.Focus();
        }
        //-------------------------------
        private async void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            var password = tbPassword.Password;
            // The hash is taken before any check so that both the online and the offline path use
            // it.
            _hash = UserContext.GetHash(password);

            _currentUser = null;
            _dc.ErrorMessage = null;
            // ReSharper disable once InvertIf
            if (await FennelinApplication.Current.Context.Ping())
            {
                // real mode
                try
                {
                    // Online path: a null user and a user without a cookie both count as a failed
                    // login.
                    _currentUser = await ServerConnection.Instance.Users.Login(tbLogin.Text, password);

                    if ((_currentUser == null) || (_currentUser.Cookie == null))
                    {
                        _dc.ErrorMessage = Consts.Login_window_msg_login_failed;
                        tbPassword.Focus();
                    }
                    else
                    {
                        // The local hash is stored so a later offline login can compare against
                        // it; the cookie is kept only when the user chose to save the password.
                        _currentUser.Hash = _hash;
                        _currentUser.SavePassword = (cbSave.IsChecked == true);
                        if (!_currentUser.SavePassword)
                            _currentUser.Cookie = null;

                        // дополняем локальными атрибутами
                        var user = FennelinApplication.Current.Context.FindUser(_currentUser.Login);
                        // Copies the locally kept ShowConsole and DeviceAdded values onto the
                        // server result so they are not lost.
                        if (user != null)
                        {
                            _currentUser.ShowConsole = user.ShowConsole;
                            _currentUser.DeviceAdded = user.DeviceAdded;
                        }

                        EndTask();
                    }
                }
                catch (Exception exc)
                {
                    _currentUser = null;
                    // Only one level of wrapping is removed before the message is shown.
                    exc = exc.InnerException ?? exc;
                    _dc.ErrorMessage = exc.Message;
                    tbLogin.Focus();
                }
            }
            else
            {
                // offline check
                _currentUser = FennelinApplication.Current.Context.FindUser(tbLogin.Text);

                // Offline path: succeeds only when a locally stored user with this login has the
                // same hash as the typed password; an unknown login or any other password gives
                // the failed-login message.
                if ((_currentUser == null)
                    || (_currentUser.Hash != _hash)
                   )
                {
                    _dc.ErrorMessage = Consts.Login_window_msg_login_failed;
                    tbLogin.Focus();
                }
                else
                {
                    _currentUser.SavePassword = (cbSave.IsChecked == true);
                    EndTask();
                }
            }
        }
        //-------------------------------
        private async void BtnRegister_Click(object sender, RoutedEventArgs e)
        {
            // Login and e-mail are trimmed, while the passwords are compared as typed; checks run
            // in the order login, e-mail, confirmation, and the first failure stops the click.
            var login    = (tbLogin.Text ?? string.Empty).Trim();
            var email    = (tbEmail.Text ?? string.Empty).Trim();
            var password = tbPassword.Password;
            var confirm  = tbConfirm.Password;

            _hash = UserContext.GetHash(password);

            _dc.ErrorMessage = null;
            if (string.IsNullOrEmpty(login))
            {
                _dc.ErrorMessage = Consts.Login_window_msg_user_name_empty;
                return;
            }
            if (string.IsNullOrEmpty(email))
            {
                _dc.ErrorMessage = Consts.Login_window_msg_email_empty;
                return;
            }
            if (password != confirm)
            {
                _dc.ErrorMessage = Consts.Login_window_msg_password_wrong_confirm;
                return;
            }

            try
            {
                var user = await ServerConnection.Instance.Users.Register(login, email, password);
                if (user == null)
                {
                    _dc.ErrorMessage = Consts.Login_window_msg_user_not_created;
                    tbLogin.Focus();
                    return;
                }

                // Success only moves on to the code step; no user is signed in yet.
                _dc.State = LoginContext.STATE_REGISTER_CONFIRM;
            }
            catch (Exception exc)
            {
                exc = exc.InnerException ?? exc;
                _dc.ErrorMessage = exc.Message;
                tbLogin.Focus();
            }
        }
        //-------------------------------
        private async void BtnRegisterConfirm_Click(object sender, RoutedEventArgs e)
        {
            var email = (tbEmail.Text ?? string.Empty).Trim();
            var code  = (tbCode.Text  ?? string.Empty).Trim();

            _dc.ErrorMessage = null;
            if (string.IsNullOrEmpty(email))
            {
                _dc.ErrorMessage = Consts.Login_window_msg_email_empty  ;
                return;
            }

            try
            {
                // The code is sent trimmed, even when empty; only the e-mail is checked locally.
                _currentUser = await ServerConnection.Instance.Users.RegisterConfirm(email, code);
                if ((_currentUser == null) || (_currentUser.Cookie == null))
                {
                    _dc.ErrorMessage = Consts.Login_window_msg_user_not_created;
                    tbEmail.Focus();
                    return;
                }

                // _hash here is the one set by the earlier register click, since the password box
                // is hidden in the register-confirm state.
                _currentUser.Hash = _hash;
                _currentUser.SavePassword = (cbSave.IsChecked == true);
                if (!_currentUser.SavePassword)
                    _currentUser.Cookie = null;

                EndTask();
            }
            catch (Exception exc)
            {
                exc = exc.InnerException ?? exc;
                _dc.ErrorMessage = exc.Message;
                tbEmail.Focus();
            }
        }
        //-------------------------------
        private async void BtnRestore_Click(object sender, RoutedEventArgs e)
        {
            var email = (tbEmail.Text ?? string.Empty).Trim();

            _dc.ErrorMessage = null;
            if (string.IsNullOrEmpty(email))
            {
                _dc.ErrorMessage = Consts.Login_window_msg_email_empty;
                return;
            }

            try
            {
                // A null answer is reported with the user-not-created message, and the form stays
                // in the restore state.
                var user = await ServerConnection.Instance.Users.Restore(email);
                if (user == null)
                {
                    _dc.ErrorMessage = Consts.Login_window_msg_user_not_created;
                    tbLogin.Focus();
                    return;
                }

                _dc.State = LoginContext.STATE_RESTORE_CONFIRM;
            }
            catch (Exception exc)
            {
                exc = exc.InnerException ?? exc;
                _dc.ErrorMessage = exc.Message;
                tbLogin.Focus();
            }
        }
        //-------------------------------
        private async void BtnRestoreConfirm_Click(object sender, RoutedEventArgs e)
        {
            var email    = (tbEmail.Text ?? string.Empty).Trim();
            var password = tbPassword.Password;
            var confirm  = tbConfirm.Password;
            var code     = (tbCode.Text ?? string.Empty).Trim();

            // The hash is of the new password, so later offline logins compare against it.
            _hash = UserContext.GetHash(password);

            _dc.ErrorMessage = null;
            if (string.IsNullOrEmpty(email))
            {
                _dc.ErrorMessage = Consts.Login_window_msg_email_empty;
                return;
            }
            if (password != confirm)
            {
                _dc.ErrorMessage = Consts.Login_window_msg_password_wrong_confirm;
                return;
            }

            try
            {
                _currentUser = await ServerConnection.Instance.Users.RestoreConfirm(email, password, code);
                if ((_currentUser == null) || (_currentUser.Cookie == null))
                {
                    _dc.ErrorMessage = Consts.Login_window_msg_user_not_created;
                    tbEmail.Focus();
                    return;
                }

                _currentUser.Hash = _hash;
                _currentUser.SavePassword = (cbSave.IsChecked == true);
                if (!_currentUser.SavePassword)
                    _currentUser.Cookie = null;
                
                // дополняем локальными атрибутами
                var user = FennelinApplication.Current.Context.FindUser(_currentUser.Login);
                // As in the login path, the local-only attributes are merged into the restored
                // user.
                if (user != null)
                {
                    _currentUser.ShowConsole = user.ShowConsole;
                    _currentUser.DeviceAdded = user.DeviceAdded;
                }

                EndTask();
            }
            catch (Exception exc)
            {
                exc = exc.InnerException ?? exc;
                _dc.ErrorMessage = exc.Message;
                tbEmail.Focus();
            }
        }
        //-------------------------------
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // A failed attempt may have left a user here; cancel always gives the guest.
            _currentUser = null;
            EndTask();
        }
        //-------------------------------
        private void TbPassword_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the password box runs the login handler directly, passing nulls that it
            // never reads.
            if (e.Key == Key.Return)
                BtnLogin_Click(null, null);
        }
        //-------------------------------
        private void CbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Switches the application language to the selected name as soon as the selection
            // changes.
            LocalizableApp.FromName(cbLanguage.SelectedValue as string);
        }
        //-------------------------------
        #endregion
    }
}
