/*
 * A dialog that either signs a user in or registers a new one with the remote data service, then
 * records the result on the user object from local settings before closing. Window_Loaded takes
 * that user from local settings and fills in the form. The login and create handlers call the
 * remote service asynchronously and pass every result back to the UI thread through
 * Dispatcher.Invoke. Two mode handlers swap which fields and buttons are visible, and UserLanguage
 * reports the language chosen while the window was open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DalbeDex.Resources;
using DalbeDex.Core.Services;
using DalbeDex.Core.Services.Entities;

namespace DalbeDex.App.Forms
{
    /// <summary>
    /// Логика взаимодействия для LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Assigned in Window_Loaded, and every button handler writes its result into it, so it
        /// must be set before any click is handled.
        /// </summary>
        private User _user;
        /// <summary>
        /// Reported through UserLanguage. It starts as the active language when the window loads
        /// and is replaced on cancel, or on a successful registration that has a ComboBoxItem
        /// selected.
        /// </summary>
        private string _language;

        /// <summary>
        /// Основной конструктор
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Список языков
        /// </summary>
        public List<LocalizableApp.LanguageState> Languages => LocalizableApp.Languages;

        /// <summary>
        /// Событие на окончание загрузки компонентов окна
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _user = DataManager.Local.Settings.User;

            // A stored name of "_" is treated as no name, so the login field starts empty and
            // receives focus below.
            if (_user.Name == "_")
            {
                _user.Name = string.Empty;
            }

            tbLogin.Text = _user.Name;
            cbSave.IsChecked = _user.Autologin;
            _language = LocalizableApp.Language.Name;
            // Selects the currently active language in the combo box, so the box matches the
            // language already in use.
            cbLanguage.SelectedValue = _language;

            // Focus goes to the field the user still needs to fill: the login field when no name
            // is remembered, the password field otherwise.
            if (string.IsNullOrEmpty(tbLogin.Text))
            {
                tbLogin.Focus();
            }
            else
            {
                tbPassword.Focus();
            }
        }

        /// <summary>
        /// Событие на клик по кнопке "Войти"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // The continuation may run off the UI thread, so every access to a control or the
            // window below goes through Dispatcher.Invoke.
            DataManager.Remote.Login(tbLogin.Text, tbPassword.Password).ContinueWith(res => 
            {
                if (res.Exception != null)
                {
                    // A faulted task carries an AggregateException. Its inner exception holds the
                    // service's own message, and the aggregate itself is used when there is no
                    // inner exception.
                    Exception exc = res.Exception.InnerException != null ?
                                    res.Exception.InnerException :
                                    res.Exception;

                    Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(this, exc.Message);
                        tbPassword.Focus();
                    });
                }
                else if (res.Result == null || res.Result.Cookie == null)
                {
                    // A call that completes with no result or no cookie counts as a rejected
                    // login, not as an error.
                    Dispatcher.Invoke(() =>
                    {
                        MessageBox.Show(this, LocalizableApp.Consts.Login_window_msg_login_failed);
                        tbPassword.Focus();
                    });
                }
                else Dispatcher.Invoke(() =>
                {
                    // The user is updated only on success: the name as typed, the session cookie,
                    // the logged-in flag, and autologin from the save check box, where unchecked
                    // and indeterminate both mean false.
                    _user.Name = tbLogin.Text;
                    _user.Cookie = res.Result.Cookie;
                    _user.LoggedIn = true;
                    _user.Autologin = cbSave.IsChecked == true;

                    Close();
                });
            });
        }

        /// <summary>
        /// События на клик по кнопке "Отменить"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling clears the stored name, cookie and flags, so no earlier session survives,
            // and keeps whatever language is selected in the combo box.
            _user.Name = string.Empty;
            _user.Cookie = string.Empty;
            _user.LoggedIn = false;
            _user.Autologin = false;
            _language = cbLanguage.SelectedValue as string;
            Close();
        }

        /// <summary>
        /// События для перехода в режим создание пользователя
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGotoNewUser_Click(object sender, RoutedEventArgs e)
        {
            // Registration mode shows the confirm, e-mail and language fields and the Create
            // button, and hides Login and the switch to registration. btnGotoLogin_Click reverses
            // each of these settings.
            lblConfirm.Visibility = Visibility.Visible;
            tbConfirm.Visibility = Visibility.Visible;

            lblEmail.Visibility = Visibility.Visible;
            tbEmail.Visibility = Visibility.Visible;

            lblLanguage.Visibility = Visibility.Visible;
            cbLanguage.Visibility = Visibility.Visible;

            btnCreate.Visibility = Visibility.Visible;

            btnLogin.Visibility = Visibility.Collapsed;
            btnGotoNewUser.Visibility = Visibility.Collapsed;
            btnGotoLogin.Visibility = Visibility.Visible;

            tbLogin.Focus();
        }

        /// <summary>
        /// События для перехода в режим вход
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnGotoLogin_Click(object sender, RoutedEventArgs e)
        {
            lblConfirm.Visibility = Visibility.Collapsed;
            tbConfirm.Visibility = Visibility.Collapsed;

            lblEmail.Visibility = Visibility.Collapsed;
            tbEmail.Visibility = Visibility.Collapsed;

            lblLanguage.Visibility = Visibility.Collapsed;
            cbLanguage.Visibility = Visibility.Collapsed;

            btnCreate.Visibility = Visibility.Collapsed;

            btnLogin.Visibility = Visibility.Visible;
            btnGotoNewUser.Visibility = Visibility.Visible;
            btnGotoLogin.Visibility = Visibility.Collapsed;

            tbLogin.Focus();
        }

        /// <summary>
        /// События на клик по кнопке "Создать"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            // The name and e-mail are trimmed, so input made only of spaces counts as empty below.
            // The passwords are compared exactly as typed.
            string userName = (tbLogin.Text ?? string.Empty).Trim();
            string eMail = (tbEmail.Text ?? string.Empty).Trim();
            string password = tbPassword.Password;
            string confirm = tbConfirm.Password;

            // The checks run in order and only the first failure is reported. For example, an
            // empty name with mismatched passwords shows only the empty-name message.
            if (string.IsNullOrEmpty(userName))
            {
                MessageBox.Show(this, LocalizableApp.Consts.Login_window_msg_user_name_empty);
            }
            else if (string.IsNullOrEmpty(eMail))
            {
                MessageBox.Show(this, LocalizableApp.Consts.Login_window_msg_email_empty);
            }
            else if (password != confirm)
            {
                MessageBox.Show(this, LocalizableApp.Consts.Login_window_msg_password_wrong_confirm);
            }
            else
            {
                DataManager.Remote.NewUser(userName, eMail, password).ContinueWith(res =>
                {
                    if (res.Exception != null)
                    {
                        // The same unwrapping as in login: the inner exception when present,
                        // otherwise the aggregate.
                        Exception exc = res.Exception.InnerException ?? res.Exception;
                        Dispatcher.Invoke(() =>
                        {
                            string msg;
                            // Two exact server messages are mapped to localized texts. Any other
                            // message is shown as received.
                            switch (exc.Message)
                            {
                                case "User name is busy.": msg = LocalizableApp.Consts.Login_window_msg_user_name_busy; break;
                                case "Email is busy.": msg = LocalizableApp.Consts.Login_window_msg_email_busy; break;
                                default: msg = exc.Message; break;
                            }
                            MessageBox.Show(this, msg);
                            tbPassword.Focus();
                        });
                    }
                    else if (res.Result == null || res.Result.Cookie == null)
                    {
                        // A completed call without a result or cookie means the account was not
                        // created.
                        Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(this, LocalizableApp.Consts.Login_window_msg_user_not_created);
                            tbPassword.Focus();
                        });
                    }
                    else Dispatcher.Invoke(() =>
                    {
                        _user.Name = tbLogin.Text;
                        _user.Cookie = res.Result.Cookie;
                        _user.LoggedIn = true;
                        _user.Autologin = cbSave.IsChecked == true;
                        // The language comes from the Tag of a selected ComboBoxItem. If the
                        // selection is not a ComboBoxItem, _language keeps the value it got at
                        // load.
                        if (cbLanguage.SelectedItem is ComboBoxItem languageItem)
                        {
                            _language = languageItem.Tag as string;
                        }
                        Close();
                    });
                });
            }
        }

        /// <summary>
        /// Событие для Enter и вход
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbPassword_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the password box takes the same path as the Login button. It passes a null
            // sender and null event args, which btnLogin_Click does not use.
            if (e.Key == Key.Return)
            {
                btnLogin_Click(null, null);
            }
        }

        /// <summary>
        /// Выбранный языки пользователя
        /// </summary>
        public string UserLanguage => _language;

        /// <summary>
        /// Событие на смену текущего языка
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The language switch takes effect as soon as the selection changes, before the dialog
            // closes, whether the user then logs in, registers or cancels.
            LocalizableApp.FromName(cbLanguage.SelectedValue as string);
        }
    }
}
