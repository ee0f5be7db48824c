/*
 * Sets up the main window. It sets minimum size, disables closing on Escape, and binds a new
 * MainWindowContext as data context. It binds the toolbar to the context's image and commands.
 * System modifier plus H toggles the menu.
 */
using System.Windows;
using DalbeDex.Core.UI.Windows;
using DalbeDex.Core.UI.Controls;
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
			// The context replaces its command list when a device connects or disconnects.
			_context.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == "Commands")
					ToolBar.Bind(_context.Image, _context.Commands);
			};
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// The modifiers must equal CommonConsts.SystemModifierKeys exactly; extra held keys do
			// not match.
			if (e.Key == Key.H && e.KeyboardDevice.Modifiers == CommonConsts.SystemModifierKeys)
			{
				_context.ToggleMenuCommand.Execute();
				e.Handled = true;
			}
		}
	}
}
