/*
 * Wraps a typed delegate as a WPF ICommand with an enabled flag that can be set. The untyped
 * interface members forward to the typed ones, and changing CanExecute raises CanExecuteChanged so
 * bound controls query it again.
 */
using System;
using System.Windows.Input;

namespace DalbeDex.App.Commands
{
    public class Command<T> : ICommand  
    {
        private readonly Action<T> _execute;
        private bool _canExecute;

        public Command(Action<T> execute, bool canExecute = true)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public void Execute(T parameter)
        {
            _execute(parameter);
        }

        public bool CanExecute { get { return _canExecute; }
            set
            {
                // The event fires only on a real change, so assigning the current value again
                // raises nothing.
                if (_canExecute != value)
                {
                    _canExecute = value;
                    if (CanExecuteChanged != null)
                        CanExecuteChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler CanExecuteChanged;

        bool ICommand.CanExecute(object parameter)
        {
            return _canExecute;
        }

        void ICommand.Execute(object parameter)
        {
            // A null parameter, or one of another type, becomes default(T) instead of causing a
            // cast exception.
            Execute(parameter is T ? (T)parameter : default(T));
        }
    }
}
