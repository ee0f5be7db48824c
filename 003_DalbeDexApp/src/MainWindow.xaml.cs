using System.Windows;
using DalbeDex.Core.UI.Windows;
using DalbeDex.Core.UI.Controls;
using DalbeDex.App.Console;
using System.Windows.Input;

namespace DalbeDex.App
{
	/// <summary>
	/// Логика взаимодействия для MainWindow.xaml
	/// </summary>
	public partial class MainWindow : ToolBarWindow
	{
		private MainWindowContext _context;

		public MainWindow()
		{
			InitializeComponent();

			CloseOnEscape = false;
			MinWidth = 640;
			MinHeight = 480;

			_context = new MainWindowContext();
			DataContext = _context;
			
			ToolBar.Bind(_context.Image, _context.Commands);
		}

		public void ShowConsole()
		{
			ConsoleWindow.Show(_context.Application.User);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Every close request is cancelled, so this window never closes through Close, the
			// title bar or Alt+F4.
			e.Cancel = true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Modifiers must match exactly, so H with any extra modifier key is not handled here.
			if (e.Key == Key.H && e.KeyboardDevice.Modifiers == CommonConsts.SystemModifierKeys)
			{
				_context.ToggleMenuCommand.Execute();
				e.Handled = true;
			}
		}

		protected override void OnClosed(System.EventArgs e)
		{
			// Disposing the context clears the connected device, so its usage stop is recorded as
			// the window closes.
			_context.Dispose();
			base.OnClosed(e);
		}
	}
}
