/*
 * Handles application startup and shutdown. For a single instance, it loads the stored context,
 * applies the user's locale, then runs a splash sequence that pings the server, shows the login
 * form when needed, loads user data, runs the updater and installs the server's device list for a
 * registered online user. If the update asks for a restart, the launcher is started; otherwise the
 * main window runs modally. Normal exit, a caught exception and a dispatcher exception all end in
 * OnShutdown, which stops the updater and statistics, shuts down logging and, on error, offers a
 * restart.
 */
using NLog;
using DalbeDex.App.Splash.Login;
using DalbeDex.Core;
using DalbeDex.Core.Services;
using DalbeDex.Core.UI.Splash;
using DalbeDex.Core.Utils;
using DalbeDex.Resources;
using DalbeDex.Services;
using DalbeDex.Services.Dtos.Users;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace DalbeDex.App
{
	/// <summary>
	/// Логика взаимодействия для App.xaml
	/// </summary>
	public partial class App : FennelinApplication
	{
		static readonly Logger logger = LogManager.GetCurrentClassLogger();

		#region methods

		protected override async void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			try
			{
				// A second instance skips all setup and goes straight to OnShutdown without an
				// exception, so it simply shuts down.
				if (IsSingleInstance)
				{
					logger.Info("App start load settings");
					Context.Load();
					logger.Info("App end load settings");
					logger.Info("App start set locale");
					// The locale is set before the splash runs, because every splash message is
					// read from LocalizableApp.Consts.
					LocalizableApp.FromName(Context.User.Locale.Code);
					logger.Info("App end set locale");

					if (PrepareApp())
					{
						logger.Info("App restart");
						StartLauncher();
					}
					else
					{
						logger.Info("App started");
						MainWindow = new MainWindow();
						MainWindow.ShowDialog();
						logger.Info("App stoped");
					}
				}
				else
				{
					logger.Info("App already started");
				}

				// ShowDialog blocks until the main window closes, so shutdown follows the end of
				// the session.
				await OnShutdown();
			}
			catch (Exception ex)
			{
				await OnShutdown(ex);
			}
		}

		bool PrepareApp()
		{
			// Set inside the splash callback and read after SplashWindow.Show returns.
			bool restart = false;

			SplashWindow.Show(async splash =>
			{
				logger.Info("App start server ping");
				await splash.Load(async context =>
				{
					context.Message = LocalizableApp.Consts.App_loading;
					await Context.Ping();
				});
				logger.Info("App end server ping: " + Context.IsOnline);

				logger.Info("App start login");
				if (await IsShowLogin())
				{
					LoginControl control = await splash.Execute<LoginControl>();
					Context.SetUser(control.CurrentUser);
				}
				logger.Info("App end login: " + (Context.User?.Login ?? "null"));

				await splash.Load(async context =>
				{
					// Context.User is dereferenced here, so either the stored user or the one
					// chosen at login must be set by this point.
					Context.User.Data.Load();
					Context.User.Settings.Load();

					context.Message = LocalizableApp.Consts.App_updating;
					restart = await Context.Update();
				});

				if (Context.IsOnline == true)
				{
					var user = Context.FindUser(Context.User.Login);

					// Device sync runs only while DeviceAdded is false. The flag is set after the
					// loop even when the server list is null or an install failed, so the sync is
					// not retried on the next start.
					if (user != null && !user.IsUnregistered() && !user.DeviceAdded)
					{
						await splash.Load(async context =>
						{
							context.Message = LocalizableApp.Consts.Entities_cmd_installing_device;

							DevicesDto devices = await ServerConnection.Instance.Users.GetDevies();

							if (devices != null && devices.Devices != null)
							{
								foreach (var item in devices.Devices)
								{
									// Devices already present locally are skipped, so a repeated
									// sync installs only new IDs.
									if (Context.User.Data.FindDevice(item.ID) == null)
									{
										try
										{
											await Context.User.Data.InstallDevice(item.ID);
										}
										catch (Exception ex)
										{
											// One failed install is logged and the loop moves on
											// to the remaining devices.
											logger.Error(ex, "Method: PrepareApp, default device install");
										}
									}
								}

								Context.User.Data.Save();
								Context.User.Data.UpdateDeveloperContexts();
							}

							user.DeviceAdded = true;
						});
					}
				}

				// Saves the context after the login and device steps, then marks the app
				// initialized.
				Context.Save();
				Initialized = true;
			});

			return restart;
		}

		private async Task OnShutdown(Exception exception = null)
		{
			if (exception != null)
			{
				logger.Error(exception, "Unhandled exception");
			}

			await StopUpdate();
			await StopStat();

			// Logging is shut down before the restart question, so nothing after this point is
			// logged.
			LogManager.Shutdown();

			if (exception != null)
			{
				if (UITools.Question($"An error has occurred, application will be stopped.\nContact the developer.\n\nRestart Dalbedex?"))
				{
					Restart();
				}
				else
				{
					HardClose();
				}
			}

			// Reached on every path, including after Restart or HardClose.
			Shutdown();
		}

		/// <summary>
		/// The exception is logged and swallowed, so a failure here does not stop the remaining
		/// shutdown steps.
		/// </summary>
		private async Task StopUpdate()
		{
			try
			{
				logger.Info("StopUpdate: started");
				Context.Updater.Stop();
				logger.Info("StopUpdate: ok");
			}
			catch (Exception ex)
			{
				logger.Error(ex, "StopUpdate: exception");
			}
		}

		private async Task StopStat()
		{
			try
			{
				logger.Info("StopStat: started");
				await DataManager.Stat.Stop();
				logger.Info("StopStat: ok");
			}
			catch (Exception ex)
			{
				logger.Error(ex, "StopStat: exception");
			}
		}

		/// <summary>
		/// Returns false (no login form) for an unregistered user with a saved password, or for a
		/// registered user with a saved password while offline. The same holds when online, a
		/// cookie exists and the server returns a user with an ID. Every other case shows the login
		/// form. The stored user must exist, since it is dereferenced.
		/// </summary>
		private async Task<bool> IsShowLogin()
		{
			var user = Context.FindUser(Context.User.Login);

			if (user.IsUnregistered())
			{
				if (user.SavePassword)
					return false;
			}
			else
			{
				ServerConnection.Instance.SetCookie(user.Cookie);

				if (user.SavePassword)
				{
					if (Context.IsOnline == true)
					{
						if (!user.Cookie.IsNullOrEmpty())
						{
							var userAuth = await ServerConnection.Instance.Users.Current();

							if (userAuth != null && userAuth.ID != null)
							{
								// The server record replaces the local user, so these locally kept
								// values are copied onto it first.
								userAuth.SavePassword = user.SavePassword;
								userAuth.Hash = user.Hash;
								userAuth.ShowConsole = user.ShowConsole;
								userAuth.DeviceAdded = user.DeviceAdded;

								Context.SetUser(userAuth);
								return false;
							}
						}
					}
					else
					{
						return false;
					}
				}
			}

			return true;
		}

		private async void FennelinApplication_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
		{
			// Marking the exception handled stops WPF from terminating the process before
			// OnShutdown can ask about a restart.
			e.Handled = true;
			await OnShutdown(e.Exception);
		}

		#endregion
	}
}
