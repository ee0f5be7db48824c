/*
 * Wraps an action or a task as a WPF command that can always run, and keeps its caption in step
 * with the interface language. Setting Resource subscribes to the static LanguageChanged event and
 * fills DisplayName at once. A later language or locale change reads the text again, and Dispose
 * detaches the handler so the static event no longer holds the command.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FontAwesome.WPF;
using DalbeDex.Resources;

namespace DalbeDex.Core.DataContexts.Commands
{
    /// <summary>
    /// A command with an icon, an alignment and a caption read by its text key, following the
    /// interface language.
    /// </summary>
    public class CommandContext : DataContextBase, ICommand
    {
        private readonly Func<Task> _execute;
        private string _resource;
        private string _displayName;
        private FontAwesomeIcon _icon;
        private HorizontalAlignment _align;

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// A synchronous action is adapted to the task form, so both constructors share one
        /// execution path.
        /// </summary>
        public CommandContext(Action execute)
            : this(() =>
            {
                execute();
                return Task.CompletedTask;
            })
        {
        }

        public CommandContext(Func<Task> execute)
        {
            _execute = execute;
        }

        private void LocalizableApp_LanguageChanged(object sender, EventArgs e)
        {
            DisplayName = _resource == null ? null : LocalizableApp.Consts.GetString(_resource);
        }

        protected override void OnLocaleChanged(LocaleContext locale)
        {
            base.OnLocaleChanged(locale);
            LocalizableApp_LanguageChanged(null, null);
        }

        public override void Dispose()
        {
            LocalizableApp.LanguageChanged -= LocalizableApp_LanguageChanged;
            base.Dispose();
        }

        /// <summary>
        /// Being async void, an exception from the task does not return to the caller but is raised
        /// on the context the method resumes on.
        /// </summary>
        public async void Execute()
        {
            await _execute();
        }

        bool ICommand.CanExecute(object parameter) => true;

        void ICommand.Execute(object parameter) => Execute();

        /// <summary>
        /// The text key of the caption, such as CONST_NAME_Entities_cmd_connect_device's value.
        /// </summary>
        public string Resource
        {
            get => _resource;
            set
            {
                _resource = value;
                // Unsubscribing first keeps the handler attached at most once when Resource is set
                // repeatedly; a null key leaves it detached and clears DisplayName.
                LocalizableApp.LanguageChanged -= LocalizableApp_LanguageChanged;
                if (_resource != null)
                    LocalizableApp.LanguageChanged += LocalizableApp_LanguageChanged;
                LocalizableApp_LanguageChanged(null, null);
                OnPropertyChanged(nameof(Resource));
            }
        }

        public string DisplayName
        {
            get => _displayName;
            private set => SetProperty(ref _displayName, value);
        }

        public FontAwesomeIcon Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        public HorizontalAlignment Align
        {
            get => _align;
            set => SetProperty(ref _align, value);
        }
    }
}
