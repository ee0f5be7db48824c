using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DalbeDex.App.DataContext;
using DalbeDex.Core.Services;

namespace DalbeDex.App.Forms
{
    /// <summary>
    /// Логика взаимодействия для UpdateWindow.xaml
    /// </summary>
    public partial class UpdateWindow
    {
        /// <summary>
        /// Приложение.
        /// </summary>
        public AppModel Model { get; private set; }

        // модель обновления, для вывода информации об обновлениях
        private UpdateModel _updateModel;
        // переменная в которую сохраняется состояние автозакрытия окна при старте загрузки обновлений
        private bool? _autoClose;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public UpdateWindow()
        {
            InitializeComponent();

            // инициализируем модель данных обновления
            _updateModel = new UpdateModel();

            // считываем состояние автозакрытия окна, оно сохраняется при закрытии окна
            _autoClose = DataManager.Local.Data.Settings.UpdateWindowAutoClose;
            chAutoClose.IsChecked = _autoClose;
        }
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="model">Приложение.</param>
        public UpdateWindow(AppModel model)
            : this()
        {
            // Only this constructor sets Model and DataContext. After the parameterless one,
            // Window_Loaded starts no update.
            Model = model;
            // связываем модель обновлений с представлением
            DataContext = _updateModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // без модели приложения обновление не запускаем
            if (Model == null)
            {
                return;
            }

            // запускаем команду обновлений в отдельном потоке
            Task.Run(async () =>
            {
                // дождемся ответа о результате обновлений
                await _updateModel.Begin();

                // The continuation runs on a thread-pool thread, so the checkbox is read and Close
                // is called through UITools.Invoke. Only an explicit true closes the window; a
                // null checkbox state does not.
                UITools.Invoke((Action)(() =>
                {
                    // если была установлена галочка автозакрытия, и не было ошибок, закрываем окно
                    if (!_updateModel.HasError && chAutoClose.IsChecked == true)
                    {
                        Close();
                    }
                }));
            }
            );
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // если выполняется обновление, отменяем закрытие
            if (_updateModel.Updating)
            {
                UITools.Info("Wait for update complite.");
                // Nothing returns here, so the saving and binding refresh below still run while
                // the window stays open.
                e.Cancel = true;
            }

            // The setting is saved only when the choice differs from the value read at
            // construction; null counts as its own value.
            if (chAutoClose.IsChecked != _autoClose)
            {
                // сохраннем состояние автозакрытия окна
                DataManager.Local.Data.Settings.UpdateWindowAutoClose = chAutoClose.IsChecked;
                DataManager.Local.Save();
            }

            // обновляем привязки модели приложения
            if (Model != null)
            {
                Model.UpdateBindings();
            }

        }

        /// <summary>
        /// Keeps the end of the log in view each time the viewer is resized.
        /// </summary>
        private void ScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ((ScrollViewer)sender).ScrollToBottom();
        }
    }
}
