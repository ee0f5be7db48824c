/*
 * Acts as the view model behind the main window. It exposes fixed menu commands and a caption,
 * menu visibility and a toolbar image. It also holds a command list that is rebuilt whenever the
 * connected device changes. It subscribes in its constructor to the selection's ConnectedChanged
 * event and the application's BeforeConnect event. When a device connects, it swaps the image,
 * hides the menu, builds disconnect and back-to-connected commands and starts device statistics.
 * When the device disconnects, it reverses these.
 */
using FontAwesome.WPF;
using DalbeDex.App.Forms;
using DalbeDex.Core;
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.DataContexts.Commands;
using DalbeDex.Core.DataContexts.Objects.Devices;
using DalbeDex.Core.Events;
using DalbeDex.Core.Services;
using DalbeDex.Core.UI.Splash;
using DalbeDex.Core.UI.Splash.Loading;
using DalbeDex.Resources;
using DalbeDex.Services;
using DalbeDex.Services.Dtos;
using DalbeDex.Services.Dtos.Users;
using System;
using System.Windows;

namespace DalbeDex.App
{
	public class MainWindowContext : DataContextBase
	{
		#region constants

		/// <summary>
		/// Image shown on the toolbar while no device is connected.
		/// </summary>
		const string DEFAULT_MENU_IMAGE = "not_connected.png";

		#endregion

		#region fields

		readonly ImageContext _image;

		CommandListContext _commands;
		string _caption;
		Visibility _menuVisible;

		#endregion

		#region handlers

		public MainWindowContext()
		{
			// Both handlers are attached here, so they stay in effect for the lifetime of this
			// context.
			Application.User.Data.Selection.ConnectedChanged += DataSelection_ConnectedChanged;
			Application.BeforeConnect += Application_BeforeConnect;

			_menuVisible = Visibility.Visible;

			_image = new ImageContext();
			_image.ByResource(DEFAULT_MENU_IMAGE);

			LogoutCommand = new CommandContext(() => Logout());
			LoginCommand = new CommandContext(() => Login());
			ExitCommand = new CommandContext(() => Close());
			ShowConsoleCommand = new CommandContext(() => ShowConsole());
			ToggleMenuCommand = new CommandContext(() => ToggleMenu());
			ShowAboutCommand = new CommandContext(() => ShowAbout());
			ShowProfileCommand = new CommandContext(() => ShowProfile());
			UpdateCommand = new CommandContext(() => Update());
			DisconnectCommand = new CommandContext(() => Disconnect());
		}

		/// <summary>
		/// After confirmation, clears the connected device. The ConnectedChanged handler reacts to
		/// that change by clearing the toolbar commands and stopping device statistics.
		/// </summary>
		public void Disconnect()
		{
			if (!UITools.Question(LocalizableApp.Consts.Entities_cmd_disconnect_device_confirm))
				return;

			Application.User.Data.Selection.Connected = null;
		}

		/// <summary>
		/// Clears the connection and caption before base disposal, so a logout or login does not
		/// leave a device marked as connected.
		/// </summary>
		public override void Dispose()
		{
			Application.User.Data.Selection.Connected = null;
			Caption = string.Empty;
			
			base.Dispose();
		}

		/// <summary>
		/// Asks for confirmation, disposes this context, switches the context back to login and
		/// restarts the app.
		/// </summary>
		public void Logout()
		{
			if (!UITools.Question(LocalizableApp.Consts.App_confirm_logout))
				return;

			Dispose();

			FennelinApplication.Current.Context.Login();
			FennelinApplication.Current.Restart();
		}
		
		/// <summary>
		/// Same as Logout but without the confirmation prompt.
		/// </summary>
		public void Login()
		{
			Dispose();

			FennelinApplication.Current.Context.Login();
			FennelinApplication.Current.Restart();
		}

		void Close()
		{
			// The window asks first; its OnClosed disposes this context.
			FennelinApplication.Current.Close();
		}

		void ShowConsole()
		{
			(UITools.Main as MainWindow)?.ShowConsole();
		}

		void ToggleMenu()
		{
			MenuVisible = MenuVisible == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
		}

		void ShowAbout()
		{
			UITools.Show(new AboutWindow());
		}

		void ShowProfile()
		{
			UITools.ShowDialog(new ProfileWindow());
		}

		void Update()
		{
			// Set inside the splash callback; the launcher is started only if the updater returned
			// true.
			bool startLauncher = false;

			SplashWindow.Show(async splash =>
			{
				await splash.Load(async context =>
				{
					context.Message = LocalizableApp.Consts.App_updating;
					startLauncher = await Application.Updater.Update();
				});
			});

			if (startLauncher)
			{
				FennelinApplication.Current.StartLauncher();
			}
		}

		/// <summary>
		/// Searches every developer's devices for the connected device's ID and selects the first
		/// match as Installed. With no connected device or no match, the selection is left
		/// unchanged.
		/// </summary>
		void BackToConnected()
		{
			if (Application.User.Data.Selection.Connected != null)
			{
				for (int i = 0; i < Application.User.Data.Developers.Count; i++)
				{
					for (int j = 0; j < Application.User.Data.Developers[i].Devices.Count; j++)
					{
						if (Application.User.Data.Developers[i].Devices[j].ID == Application.User.Data.Selection.Connected.ID)
						{
							Application.User.Data.Selection.Installed = Application.User.Data.Developers[i].Devices[j];
							return;
						}
					}
				}
			}
		}
		
		#endregion

		#region events handlers

		/// <summary>
		/// First stops statistics for the old device, passing a null Lua ID when it has none. It
		/// then either restores the disconnected state (default image, visible menu, no commands)
		/// or shows the new device's image, collapses the menu, builds the two device commands and
		/// starts statistics.
		/// </summary>
		void DataSelection_ConnectedChanged(object sender, ChangedEventArgs<DeviceContext> e)
		{
			if (e.OldValue != null)
			{
				Commands = null;

				DataManager.Stat.DeviceStop(e.OldValue.ID, e.OldValue.Lua?.ID);
			}

			if (e.NewValue == null)
			{
				Commands = null;
				Image.ByResource(DEFAULT_MENU_IMAGE);
				MenuVisible = Visibility.Visible;
				Caption = string.Empty;
			}
			else
			{
				Image.FromContext(e.NewValue?.Image);
				MenuVisible = Visibility.Collapsed;
				Caption = string.Empty;
				// Assigning Commands raises PropertyChanged for "Commands", which MainWindow uses
				// to rebind its toolbar.
				Commands = new CommandListContext(new CommandContext(() => Disconnect())
				{
					Resource = LocalizableApp.Consts.CONST_NAME_Entities_cmd_disconnect_device,
					Icon = FontAwesomeIcon.Square
				},
				new CommandContext(() => BackToConnected())
				{
					Resource = LocalizableApp.Consts.CONST_NAME_Entities_cmd_back_connected,
					Icon = FontAwesomeIcon.ShareSquare
				});
				DataManager.Stat.DeviceStart(e.NewValue.ID, e.NewValue?.Lua?.ID);
			}
		}

		/// <summary>
		/// Setting e.Value to false cancels the new connection. This happens only when a device is
		/// already connected and the user declines to reconnect; otherwise the value is left as it
		/// is.
		/// </summary>
		void Application_BeforeConnect(object sender, EventArgs<bool> e)
		{
			if (Application.User.Data.Selection.Connected != null && !UITools.Question(LocalizableApp.Consts.Entities_cmd_connect_device_reconnect_confirm))
				e.Value = false;
		}

		#endregion

		#region properties

		public CommandContext LogoutCommand { get; }

		public CommandContext LoginCommand { get; }

		public CommandContext ExitCommand { get; }

		public CommandContext ShowConsoleCommand { get; }

		public CommandContext ToggleMenuCommand { get; }

		public CommandContext ShowAboutCommand { get; }

		public CommandContext ShowProfileCommand { get; }

		public CommandContext UpdateCommand { get; }

		public CommandContext DisconnectCommand { get; }

		public CommandListContext Commands
		{
			get { return _commands; }
			// The property name string must stay "Commands", because MainWindow compares against
			// that exact text.
			private set { SetProperty(ref _commands, value, "Commands"); }
		}

		public string Caption
		{
			get { return _caption; }
			set { SetProperty(ref _caption, value, "Caption"); }
		}

		public Visibility MenuVisible
		{
			get { return _menuVisible; }
			set { SetProperty(ref _menuVisible, value, "MenuVisible"); }
		}

		/// <summary>
		/// Read-only, and changed in place through ByResource and FromContext, so the toolbar
		/// binding made once in MainWindow stays valid.
		/// </summary>
		public ImageContext Image
		{
			get { return _image; }
		}

		#endregion
	}
}
