namespace DalbeDex.Resources
{
    using System.Windows;

    /// <summary>
    /// Use resources of the current application.
    /// </summary>
    public class Consts
    {
        #region Functions

        /// <summary>
        /// Gets the string by name
        /// </summary>
        /// <returns>
        /// The string or name.
        /// </returns>
        /// <param name="name">
        /// Name.
        /// </param>
        public string GetString(string name)
        {
            // Application.Current is only set inside a running WPF application, so this class must
            // be used there. FindResource searches the application's resources, including merged
            // dictionaries. Nothing is cached: every property read calls this again, so swapping a
            // dictionary at runtime changes what later reads return.
            var res = Application.Current.FindResource(name) as string;
            // The "as string" cast gives null when the resource under this key is of another type,
            // such as a brush or style. That case falls through to returning the key.
            if (res == null)
            {
                // Returning the key keeps callers from ever receiving null from this path. A text
                // showing the raw key, for example "app_loading", means the resource holds
                // something other than a string.
                res = name;
            }

            return res;
        }

        #endregion
        
        #region General

        /// <summary>
        /// Name of application.
        /// </summary>
        public string App_tittle
        {
            get
            {
                // Every getter passes its literal key unchanged to GetString, and the key must
                // match the dictionary entry character for character. Renaming a key here or in
                // the resource files needs the same change on the other side.
                return this.GetString("app_tittle");
            }
        }

        /// <summary>
        /// Application updating.
        /// </summary>
        public string App_updating
        {
            get
            {
                return this.GetString("app_updating");
            }
        }

        /// <summary>
        /// Application loading.
        /// </summary>
        public string App_loading
        {
            get
            {
                return this.GetString("app_loading");
            }
        }

        /// <summary>
        /// Update confirmation
        /// </summary>
        public string App_update_confirm
        {
            get
            {
                return this.GetString("app_update_confirm");
            }
        }

        /// <summary>
        /// Not loggedin.
        /// </summary>
        public string App_not_loggedin
        {
            get
            {
                return this.GetString("app_not_loggedin");
            }
        }

        /// <summary>
        /// Close confirmation.
        /// </summary>
        public string App_confirm_close
        {
            get
            {
                return this.GetString("app_confirm_close");
            }
        }

        /// <summary>
        /// Logout confirmation.
        /// </summary>
        public string App_confirm_logout
        {
            get
            {
                return this.GetString("app_confirm_logout");
            }
        }

        /// <summary>
        /// Server not available.
        /// </summary>
        public string App_server_not_available
        {
            get
            {
                return this.GetString("app_server_not_available");
            }
        }

        /// <summary>
        /// Confirm creating a new default device.
        /// </summary>
        public string App_confirm_default_device
        {
            get
            {
                return this.GetString("app_confirm_default_device");
            }
        }

        /// <summary>
        /// Sensors searching...
        /// </summary>
        public string App_menu_msg_searching
        {
            get
            {
                return this.GetString("app_menu_msg_searching");
            }
        }

        /// <summary>
        /// No sensors found.
        /// </summary>
        public string App_menu_msg_search_none
        {
            get
            {
                return this.GetString("app_menu_msg_search_none");
            }
        }

        #endregion

        #region About

        /// <summary>
        /// Version n.
        /// </summary>
        public string About_window_lbl_version
        {
            get
            {
                // The returned text is the raw resource value. Any version number is added by the
                // caller, not here.
                return this.GetString("about_window_lbl_version");
            }
        }

        #endregion

        #region Login window

        /// <summary>
        /// Login failed.
        /// </summary>
        public string Login_window_msg_login_failed
        {
            get
            {
                return this.GetString("login_window_msg_login_failed");
            }
        }

        /// <summary>
        /// User blocked.
        /// </summary>
        public string Login_window_msg_user_blocked
        {
            get
            {
                return this.GetString("login_window_msg_user_blocked");
            }
        }

        /// <summary>
        /// User name empty.
        /// </summary>
        public string Login_window_msg_user_name_empty
        {
            get
            {
                return this.GetString("login_window_msg_user_name_empty");
            }
        }

        /// <summary>
        /// Email empty.
        /// </summary>
        public string Login_window_msg_email_empty
        {
            get
            {
                return this.GetString("login_window_msg_email_empty");
            }
        }

        /// <summary>
        /// Password wrong confirm.
        /// </summary>
        public string Login_window_msg_password_wrong_confirm
        {
            get
            {
                return this.GetString("login_window_msg_password_wrong_confirm");
            }
        }

        /// <summary>
        /// User not created.
        /// </summary>
        public string Login_window_msg_user_not_created
        {
            get
            {
                return this.GetString("login_window_msg_user_not_created");
            }
        }

        /// <summary>
        /// User name busy.
        /// </summary>
        public string Login_window_msg_user_name_busy
        {
            get
            {
                return this.GetString("login_window_msg_user_name_busy");
            }
        }

        /// <summary>
        /// Email busy.
        /// </summary>
        public string Login_window_msg_email_busy
        {
            get
            {
                return this.GetString("login_window_msg_email_busy");
            }
        }

        /// <summary>
        /// Connection online.
        /// </summary>
        public string Login_window_lbl_online
        {
            get
            {
                return this.GetString("login_window_lbl_online");
            }
        }

        /// <summary>
        /// Connection offline.
        /// </summary>
        public string Login_window_lbl_offline
        {
            get
            {
                return this.GetString("login_window_lbl_offline");
            }
        }

        #endregion

        #region Entities

        /// <summary>
        /// Confirmation of open file.
        /// </summary>
        public string Entities_confirm_open_file
        {
            get
            {
                return this.GetString("entities_confirm_open_file");
            }
        }

        /// <summary>
        /// Device already installed message.
        /// </summary>
        public string Entities_cmd_install_device_installed
        {
            get
            {
                return this.GetString("entities_cmd_install_device_installed");
            }
        }

        /// <summary>
        /// Confirmation of installing device.
        /// </summary>
        public string Entities_cmd_install_device_confirm
        {
            get
            {
                return this.GetString("entities_cmd_install_device_confirm");
            }
        }

        /// <summary>
        /// Installing device.
        /// </summary>
        public string Entities_cmd_installing_device
        {
            get
            {
                return this.GetString("entities_cmd_installing_device");
            }
        }

        /// <summary>
        /// Confirmation of uninstalling device.
        /// </summary>
        public string Entities_cmd_uninstall_device_confirm
        {
            get
            {
                return this.GetString("entities_cmd_uninstall_device_confirm");
            }
        }

        /// <summary>
        /// Uninstalling device.
        /// </summary>
        public string Entities_cmd_uninstalling_device
        {
            get
            {
                return this.GetString("entities_cmd_uninstalling_device");
            }
        }

        /// <summary>
        /// Confirmation of disconnecting device.
        /// </summary>
        public string Entities_cmd_disconnect_device_confirm
        {
            get
            {
                return this.GetString("entities_cmd_disconnect_device_confirm");
            }
        }

        /// <summary>
        /// Confirmation of reconnecting device.
        /// </summary>
        public string Entities_cmd_connect_device_reconnect_confirm
        {
            get
            {
                return this.GetString("entities_cmd_connect_device_reconnect_confirm");
            }
        }

        #endregion

        #region Profile window

        /// <summary>
        /// Metric.
        /// </summary>
        public string Profile_window_lbl_measuring_metric
        {
            get
            {
                return this.GetString("profile_window_lbl_measuring_metric");
            }
        }

        /// <summary>
        /// Imperial.
        /// </summary>
        public string Profile_window_lbl_measuring_imperial
        {
            get
            {
                return this.GetString("profile_window_lbl_measuring_imperial");
            }
        }

        #endregion

        #region Error codes

        /// <summary>
        /// Some Server error. Try again later.
        /// </summary>
        public string ERRORS_DEFAULT_SERVER_ERROR
        {
            get
            {
                // The property name is upper case, but the lookup uses this lower-case string.
                // Only the string is matched against the resources.
                return this.GetString("errors_default_server_error");
            }
        }

        #endregion

        /// <summary>
        /// These fields hold resource keys, not display texts; pass one to GetString to get its
        /// text. Unlike the properties above, they do no lookup, so a caller can compare or store a
        /// command's key without touching the resources. The class raises no change notification
        /// for them or for the properties, so bound text refreshes only when the binding itself is
        /// re-read.
        /// </summary>
        public string CONST_NAME_Entities_cmd_open_in_browser = "entities_cmd_open_in_browser";
        public string CONST_NAME_Entities_cmd_install_device = "entities_cmd_install_device";
        public string CONST_NAME_Entities_cmd_uninstall_device = "entities_cmd_uninstall_device";
        public string CONST_NAME_Entities_cmd_open_folder = "entities_cmd_open_folder";
        public string CONST_NAME_Entities_cmd_connect_device = "entities_cmd_connect_device";
        public string CONST_NAME_Entities_cmd_disconnect_device = "entities_cmd_disconnect_device";
        /// <summary>
        /// This key shares the "entities_cmd_" prefix with the others, but no confirmation text
        /// property in this class uses it.
        /// </summary>
        public string CONST_NAME_Entities_cmd_back_connected = "entities_cmd_back_connected";
    }
}
