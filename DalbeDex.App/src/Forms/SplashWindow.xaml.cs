using System;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel;

namespace DalbeDex.App.Forms
{
    /// <summary>
    /// Логика взаимодействия для SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        private readonly Func<Task> _action;
        /// <summary>
        /// Window_Closing cancels every close unless this is set, so only CloseEx can end the
        /// dialog.
        /// </summary>
        private bool _canClose;

        /// <summary>
        /// Статический метод для создания и показа окна
        /// </summary>
        /// <param name="message">Текст сообщения</param>
        /// <param name="action">Действие для выполнения</param>
        public static void Show(string message, Func<Task> action)
        {
            var window = new SplashWindow(action)
            {
                Message = message
            };
            // With a main window the splash is modal over it and Show blocks until it closes;
            // otherwise it is modeless and Show returns at once.
            if (UITools.Main != null)
            {
                window.Owner = (Window)UITools.Main;
                window.ShowDialog();
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                window.Show();
            }
        }

        /// <summary>
        /// Основной конструктор
        /// </summary>
        /// <param name="action">Обработчик при открытии</param>
        public SplashWindow(Func<Task> action)
        {
            InitializeComponent();
            _action = action;
            _canClose = false;
        }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public SplashWindow() : this(null) {}

        /// <summary>
        /// Пользовательской закрытие окна
        /// </summary>
        private void CloseEx()
        {
            _canClose = true;
            Close();
        }

        /// <summary>
        /// Событие по завершению загрузки
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a job there is nothing to wait for, so close immediately.
            if (_action == null) { CloseEx(); return; }
            // The job runs on the thread pool so the dialog keeps rendering; UI updates come back
            // through Dispatcher.Invoke.
            Task.Run(async () => {
                try
                {
                    await _action();
                    // On success the window closes itself; on failure it stays open with the error
                    // and a Close button, the only way out.
                    Dispatcher.Invoke(CloseEx);
                }
                catch(Exception exc)
                {
                    Dispatcher.Invoke(() =>
                    {
                        tbErrors.Text = exc.Message;
                        tbErrors.Visibility = Visibility.Visible;
                        btnClose.Visibility = Visibility.Visible;
                    });
                }
            });
        }

        /// <summary>
        /// Событие перед закрытием
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!_canClose) e.Cancel = true;
        }

        /// <summary>
        /// Текст сообщения
        /// </summary>
        public string Message
        {
            get => tbMessage.Text;
            set => tbMessage.Text = value;
        }

        /// <summary>
        /// Событие для закрытия
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseEx();
        }
    }
}
