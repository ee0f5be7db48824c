using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NLog;
using DalbeDex.App.Forms;
using DalbeDex.Core;
using DalbeDex.Core.DataContexts.Objects.Devices;
using DalbeDex.Core.Events;
using DalbeDex.Core.Platforms;
using DalbeDex.Platforms;
using DalbeDex.Providers.Fennelin.Modules;
using DalbeDex.Resources;
using DalbeDex.UI.FennelinCanvas;

namespace DalbeDex.App.Controls
{
    /// <summary>
    /// Interaction logic for AppCanvas.xaml
    /// </summary>
    public partial class AppCanvas : UserControl
    {
        #region | Constants |

        #region | Private constants |

        /// <summary>
        /// The lua index file
        /// </summary>
        private const string LUA_INDEX_FILE = "lua/index.lua";

        #endregion

        #endregion

        #region | Private readonly properties |

        /// <summary>
        /// The logger
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region | Private properties |

        /// <summary>
        /// The platform
        /// </summary>
        private Platform _platform;

        /// <summary>
        /// The canvas
        /// </summary>
        private FennelinCanvasControl _canvas;

        /// <summary>
        /// The console window
        /// </summary>
        private ConsoleWindow _consoleWindow;

        /// <summary>
        /// The context
        /// </summary>
        private DeviceContext _context;

        #endregion

        #region | Life cycle |

        /// <summary>
        /// Initializes a new instance of the <see cref="AppCanvas" /> class.
        /// </summary>
        public AppCanvas()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.AppCanvas_DataContextChanged;
            // Language changes are passed on to the running platform, as long as one exists.
            LocalizableApp.LanguageChanged += this.LocalizableApp_LanguageChanged;
        }

        #endregion

        #region | Public methods |

        /// <summary>
        /// Shows the console.
        /// </summary>
        public void ShowConsole()
        {
            // Does nothing until Start has created the console window.
            if (this._consoleWindow != null)
            {
                this._consoleWindow.Show();
                this._consoleWindow.Focus();
            }
        }

        #endregion

        #region | Private methods |

        /// <summary>
        /// Starts the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        private async Task Start(DeviceContext context)
        {
            // Order matters. The canvas exists before the platform that takes it, and modules are
            // registered and the canvas placed in the Border before the platform starts.
            this._context = context;
            this._canvas = new FennelinCanvasControl();
            this._platform = new Platform(this._context, this._canvas);
            // Set once here. After this, LocalizableApp_LanguageChanged keeps it in step with the
            // app language.
            this._platform.Settings.Language = LocalizableApp.Language.Name;
            this._consoleWindow = new ConsoleWindow();
            this._consoleWindow.SetPlatform(this._platform);
            var mod = new UIModule(this._platform, this._canvas);
            mod.OnCaption += this.UIModule_OnCaption;
            this._platform.RegisterModule(mod);
            this._platform.RegisterModule(new FennelinModule(this._platform));
            this.parent.Child = this._canvas;

            await this._platform.Start();

            // The console opens by itself only when the user's profile option is on. Otherwise
            // ShowConsole has to be called.
            if (FennelinApplication.Current.Context.User.ShowConsole)
            {
                this.ShowConsole();
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        private async Task Stop()
        {
            // Each step checks for null, so Stop can run before any Start, as on the first
            // DataContext change.
            if (this._platform != null)
            {
                await this._platform.Stop();
                this._platform = null;
            }
            if (this._canvas != null)
            {
                this.parent.Child = null;
            }
            if (this._consoleWindow != null)
            {
                this._consoleWindow.Close(false);
                this._consoleWindow = null;
            }
            this._context = null;
        }

        /// <summary>
        /// Sets the caption.
        /// </summary>
        /// <param name="caption">The caption.</param>
        private void SetCaption(string caption)
        {
            // The caption is ignored unless the main window's DataContext is a MainWindowContext.
            if (UITools.Main?.DataContext is MainWindowContext context)
            {
                context.Caption = caption;
            }
        }

        #endregion

        #region | Private events |

        /// <summary>
        /// Handles the OnCaption event of the UIModule control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="DalbeDex.Core.Events.EventArgs{String}"/> instance containing the event data.</param>
        private void UIModule_OnCaption(object sender, EventArgs<string> args)
        {
            // Captions raised while no device is running are dropped.
            if ((this._context == null) || (this._platform == null))
            {
                return;
            }
            // The module may raise this event off the UI thread, so the caption is set through the
            // dispatcher.
            if (this.Dispatcher.CheckAccess())
            {
                this.SetCaption(args.Value);
            }
            else
            {
                this.Dispatcher.Invoke(() => this.SetCaption(args.Value));
            }
        }

        /// <summary>
        /// Handles the DataContextChanged event of the AppCanvas control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private async void AppCanvas_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The previous device is always stopped first. A DataContext that is not a
                // DeviceContext leaves the canvas empty.
                await this.Stop();
                if (e.NewValue is DeviceContext context)
                {
                    await this.Start(context);
                }
            }
            catch (Exception ex)
            {
                // Errors in this async void handler are only logged, and the user sees no message.
                logger.Error(ex, "Method: AppCanvas_DataContextChanged");
            }
        }

        /// <summary>
        /// Handles the LanguageChanged event of the LocalizableApp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void LocalizableApp_LanguageChanged(object sender, System.EventArgs e)
        {
            if (this._platform != null)
            {
                this._platform.Settings.Language = LocalizableApp.Language.Name;
            }
        }

        #endregion
    }
}
