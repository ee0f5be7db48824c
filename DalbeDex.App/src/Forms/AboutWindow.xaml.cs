using System;
using System.Windows;
using DalbeDex.Core;
using DalbeDex.Resources;

namespace DalbeDex.App.Forms
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        #region | Private properties |

        /// <summary>
        /// The closing
        /// </summary>
        private bool _closing;

        #endregion

        #region | Life cycle |

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutWindow"/> class.
        /// </summary>
        public AboutWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region | Private methods |

        /// <summary>
        /// Closes the window once.
        /// </summary>
        private void CloseEx()
        {
            // Close can run more than once, from the button and from losing focus. The flag lets
            // only the first call reach Close.
            if (this._closing)
            {
                return;
            }
            this._closing = true;
            this.Close();
        }

        #endregion

        #region | Protected methods |

        /// <summary>
        /// Raises the <see cref="E:Deactivated" /> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            // The window closes as soon as it loses focus, for example when the user clicks
            // another window.
            this.CloseEx();
        }

        #endregion

        #region | Private events |

        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The label is built once on load, so a language change while the window is open does
            // not update it.
            this.lblVersion.Text = LocalizableApp.Consts.About_window_lbl_version + ": " + FennelinApplication.Current.Files.AppVersion;
        }

        /// <summary>
        /// Handles the Click event of the btnClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseEx();
        }

        #endregion
    }
}
