using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using DalbeDex.Core;
using DalbeDex.Core.DataContexts.Users;
using DalbeDex.Core.Utils;
using DalbeDex.Resources;

namespace DalbeDex.App.Forms
{
    /// <summary>
    /// Interaction logic for ProfileWindow.xaml
    /// </summary>
    public partial class ProfileWindow : Window
    {
        #region | Public virtual properties |

        /// <summary>
        /// Gets the user.
        /// </summary>
        public UserContext User => FennelinApplication.Current.Context.User;

        /// <summary>
        /// Gets a value indicating whether [result].
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ProfileWindow"/> can close.
        /// </summary>
        protected bool CanClose { get; set; }

        #endregion

        #region | Life cycle |

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfileWindow" /> class.
        /// </summary>
        public ProfileWindow()
        {
            InitializeComponent();
            this.CanClose = false;

            // The window binds straight to the shared user context, so edits change it live.
            // IsEditing stays true until a close actually succeeds.
            this.User.IsEditing = true;
            this.DataContext = this.User;
        }

        #endregion

        #region | Protect |

        /// <summary>
        /// Called when [closing].
        /// </summary>
        /// <param name="e">The <see cref="CancelEventArgs"/> instance containing the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The first close request is always cancelled. The save or reload runs in the
            // background, then sets CanClose and calls Close again, and that second pass returns
            // early below.
            if (!this.CanClose)
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
            if (this.CanClose)
            {
                return;
            }
            // Runs off the UI thread so the ping and the save do not block the window while the
            // close is held.
            Task.Run(async () =>
            {
                try
                {
                    if (this.Result)
                    {
                        await this.User.Application.Ping();
                        var password = this.Dispatcher.Invoke(() => this.tbPassword.Password);
                        var confirm = this.Dispatcher.Invoke(() => this.tbPasswordConfirm.Password);
                        // A null IsOnline counts as offline. Offline with a new password, both
                        // boxes are cleared and the window stays open. Offline with no password,
                        // the save still goes ahead.
                        if (!this.User.Application.IsOnline.GetValueOrDefault() && !password.IsNullOrEmpty())
                        {
                            UITools.Invoke(this.EraseTexts);
                            this.Result = false;
                            UITools.Error(LocalizableApp.Consts.Login_window_lbl_offline);
                            return;
                        }
                        // Two empty boxes count as a match, so the profile is saved with an empty
                        // password string.
                        if (password == confirm)
                        {
                            await this.User.SaveProfile(password);
                        }
                        else
                        {
                            this.Result = false;
                            UITools.Error(LocalizableApp.Consts.Login_window_msg_password_wrong_confirm);
                            return;
                        }
                    }
                    else
                    {
                        // Cancel throws away edits made through the binding by reloading the
                        // profile on the UI thread.
                        UITools.Invoke(this.User.LoadProfile);
                    }
                    this.User.IsEditing = false;
                    this.CanClose = true;
                    this.Dispatcher.Invoke(this.Close);
                }
                catch(Exception ex)
                {
                    // On any failure the window stays open. Result goes back to false, so the user
                    // has to press OK again to retry the save.
                    this.Result = false;
                    this.CanClose = false;
                    UITools.Error(ex);
                }
            });
        }

        #endregion

        #region | Private events |

        /// <summary>
        /// Handles the MouseDown event of the Icon control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private async void Icon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The text before the bar is the label shown in the dialog. The part after it is the
            // list of patterns.
            var dlg = new OpenFileDialog
            {
                Filter = "*.jpg; *.jpeg; *.png | *.jpg; *.jpeg; *.png",
            };
            // ShowDialog returns a nullable bool, and both null and false mean no file was chosen.
            if (dlg.ShowDialog() != true)
            {
                return;
            }
            try
            {
                // Uploading an icon needs a connection. When offline, the icon is left unchanged.
                if (!await this.User.Application.Ping())
                {
                    UITools.Error(LocalizableApp.Consts.Login_window_lbl_offline);
                    return;
                }
                await this.User.SetProfileIcon(dlg.FileName);
            }
            catch (Exception ex)
            {
                UITools.Error(ex);
            }
        }

        /// <summary>
        /// Handles the Click event of the OkButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = true;
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the CancelButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = false;
            this.Close();
        }

        #endregion

        #region | Private methods |

        /// <summary>
        /// Clears the password boxes.
        /// </summary>
        private void EraseTexts()
        {
            this.tbPassword.Password = string.Empty;
            this.tbPasswordConfirm.Password = string.Empty;
        }

        #endregion
    }
}
