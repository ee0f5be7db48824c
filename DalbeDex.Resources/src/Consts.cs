namespace DalbeDex.Resources
{
    using System.Windows;

    public partial class LocalizableApp
    {
        /// <summary>
        /// Use resources of the current application.
        /// </summary>
        public static class Consts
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
            public static string GetString(string name)
            {
                // Application.Current is only set inside a running WPF application, so this class must
                // be used there. TryFindResource searches the application's resources, including merged
                // dictionaries, and gives null for a missing key. Nothing is cached: every property read
                // calls this again, so swapping a dictionary at runtime changes what later reads return.
                var res = Application.Current.TryFindResource(name) as string;
                // The "as string" cast gives null when the resource under this key is of another type,
                // such as a brush or style. That case falls through to returning the key.
                if (res == null)
                {
                    // Returning the key keeps callers from ever receiving null from this path. A text
                    // showing the raw key, for example "app_loading", means the key is missing from the
                    // loaded dictionary or the resource holds something other than a string.
                    res = name;
                }

                return res;
            }

            #endregion
        
            #region General

            /// <summary>
            /// Name of application.
            /// </summary>
            public static string App_tittle
            {
                get
                {
                    // Every getter passes its literal key unchanged to GetString, and the key must
                    // match the dictionary entry character for character. Renaming a key here or in
                    // the resource files needs the same change on the other side.
                    return GetString("app_tittle");
                }
            }

            /// <summary>
            /// Application updating.
            /// </summary>
            public static string App_updating
            {
                get
                {
                    return GetString("app_updating");
                }
            }

            /// <summary>
            /// Application loading.
            /// </summary>
            public static string App_loading
            {
                get
                {
                    return GetString("app_loading");
                }
            }

            /// <summary>
            /// Update confirmation
            /// </summary>
            public static string App_update_confirm
            {
                get
                {
                    return GetString("app_update_confirm");
                }
            }

            /// <summary>
            /// Not loggedin.
            /// </summary>
            public static string App_not_loggedin
            {
                get
                {
                    return GetString("app_not_loggedin");
                }
            }

            /// <summary>
            /// Close confirmation.
            /// </summary>
            public static string App_confirm_close
            {
                get
                {
                    return GetString("app_confirm_close");
                }
            }

            /// <summary>
            /// Logout confirmation.
            /// </summary>
            public static string App_confirm_logout
            {
                get
                {
                    return GetString("app_confirm_logout");
                }
            }

            /// <summary>
            /// Server not available.
            /// </summary>
            public static string App_server_not_available
            {
                get
                {
                    return GetString("app_server_not_available");
                }
            }

            /// <summary>
            /// Confirm creating a new default device.
            /// </summary>
            public static string App_confirm_default_device
            {
                get
                {
                    return GetString("app_confirm_default_device");
                }
            }

            /// <summary>
            /// Sensors searching...
            /// </summary>
            public static string App_menu_msg_searching
            {
                get
                {
                    return GetString("app_menu_msg_searching");
                }
            }

            /// <summary>
            /// No sensors found.
            /// </summary>
            public static string App_menu_msg_search_none
            {
                get
                {
                    return GetString("app_menu_msg_search_none");
                }
            }

            #endregion

            #region About

            /// <summary>
            /// Version n.
            /// </summary>
            public static string About_window_lbl_version
            {
                get
                {
                    // The returned text is the raw resource value. Any version number is added by the
                    // caller, not here.
                    return GetString("about_window_lbl_version");
                }
            }

            #endregion

            #region Login window

            /// <summary>
            /// Login failed.
            /// </summary>
            public static string Login_window_msg_login_failed
            {
                get
                {
                    return GetString("login_window_msg_login_failed");
                }
            }

            /// <summary>
            /// User blocked.
            /// </summary>
            public static string Login_window_msg_user_blocked
            {
                get
                {
                    return GetString("login_window_msg_user_blocked");
                }
            }

            /// <summary>
            /// User name empty.
            /// </summary>
            public static string Login_window_msg_user_name_empty
            {
                get
                {
                    return GetString("login_window_msg_user_name_empty");
                }
            }

            /// <summary>
            /// Email empty.
            /// </summary>
            public static string Login_window_msg_email_empty
            {
                get
                {
                    return GetString("login_window_msg_email_empty");
                }
            }

            /// <summary>
            /// Password wrong confirm.
            /// </summary>
            public static string Login_window_msg_password_wrong_confirm
            {
                get
                {
                    return GetString("login_window_msg_password_wrong_confirm");
                }
            }

            /// <summary>
            /// User not created.
            /// </summary>
            public static string Login_window_msg_user_not_created
            {
                get
                {
                    return GetString("login_window_msg_user_not_created");
                }
            }

            /// <summary>
            /// User name busy.
            /// </summary>
            public static string Login_window_msg_user_name_busy
            {
                get
                {
                    return GetString("login_window_msg_user_name_busy");
                }
            }

            /// <summary>
            /// Email busy.
            /// </summary>
            public static string Login_window_msg_email_busy
            {
                get
                {
                    return GetString("login_window_msg_email_busy");
                }
            }

            /// <summary>
            /// Connection online.
            /// </summary>
            public static string Login_window_lbl_online
            {
                get
                {
                    return GetString("login_window_lbl_online");
                }
            }

            /// <summary>
            /// Connection offline.
            /// </summary>
            public static string Login_window_lbl_offline
            {
                get
                {
                    return GetString("login_window_lbl_offline");
                }
            }

            #endregion

            #region Entities

            /// <summary>
            /// Confirmation of open file.
            /// </summary>
            public static string Entities_confirm_open_file
            {
                get
                {
                    return GetString("entities_confirm_open_file");
                }
            }

            /// <summary>
            /// Device already installed message.
            /// </summary>
            public static string Entities_cmd_install_device_installed
            {
                get
                {
                    return GetString("entities_cmd_install_device_installed");
                }
            }

            /// <summary>
            /// Confirmation of installing device.
            /// </summary>
            public static string Entities_cmd_install_device_confirm
            {
                get
                {
                    return GetString("entities_cmd_install_device_confirm");
                }
            }

            /// <summary>
            /// Installing device.
            /// </summary>
            public static string Entities_cmd_installing_device
            {
                get
                {
                    return GetString("entities_cmd_installing_device");
                }
            }

            /// <summary>
            /// Confirmation of uninstalling device.
            /// </summary>
            public static string Entities_cmd_uninstall_device_confirm
            {
                get
                {
                    return GetString("entities_cmd_uninstall_device_confirm");
                }
            }

            /// <summary>
            /// Uninstalling device.
            /// </summary>
            public static string Entities_cmd_uninstalling_device
            {
                get
                {
                    return GetString("entities_cmd_uninstalling_device");
                }
            }

            /// <summary>
            /// Confirmation of disconnecting device.
            /// </summary>
            public static string Entities_cmd_disconnect_device_confirm
            {
                get
                {
                    return GetString("entities_cmd_disconnect_device_confirm");
                }
            }

            /// <summary>
            /// Confirmation of reconnecting device.
            /// </summary>
            public static string Entities_cmd_connect_device_reconnect_confirm
            {
                get
                {
                    return GetString("entities_cmd_connect_device_reconnect_confirm");
                }
            }

            #endregion

            #region Profile window

            /// <summary>
            /// Metric.
            /// </summary>
            public static string Profile_window_lbl_measuring_metric
            {
                get
                {
                    return GetString("profile_window_lbl_measuring_metric");
                }
            }

            /// <summary>
            /// Imperial.
            /// </summary>
            public static string Profile_window_lbl_measuring_imperial
            {
                get
                {
                    return GetString("profile_window_lbl_measuring_imperial");
                }
            }

            #endregion

            #region Error codes

            /// <summary>
            /// Some Server error. Try again later.
            /// </summary>
            public static string ERRORS_DEFAULT_SERVER_ERROR
            {
                get
                {
                    // The property name is upper case, but the lookup uses this lower-case string.
                    // Only the string is matched against the resources.
                    return GetString("errors_default_server_error");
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
            public const string CONST_NAME_Entities_cmd_open_in_browser = "entities_cmd_open_in_browser";
            public const string CONST_NAME_Entities_cmd_install_device = "entities_cmd_install_device";
            public const string CONST_NAME_Entities_cmd_uninstall_device = "entities_cmd_uninstall_device";
            public const string CONST_NAME_Entities_cmd_open_folder = "entities_cmd_open_folder";
            public const string CONST_NAME_Entities_cmd_connect_device = "entities_cmd_connect_device";
            public const string CONST_NAME_Entities_cmd_disconnect_device = "entities_cmd_disconnect_device";
            /// <summary>
            /// This key shares the "entities_cmd_" prefix with the others, but no confirmation text
            /// property in this class uses it.
            /// </summary>
            public const string CONST_NAME_Entities_cmd_back_connected = "entities_cmd_back_connected";
        }
    }
}
