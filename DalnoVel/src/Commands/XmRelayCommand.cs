using System;
using System.Windows.Input;

namespace DalnoVel.Commands
{
    /// <summary>
    /// A command that runs an action. Without canExecute it can always execute; WPF asks again
    /// whenever CommandManager.InvalidateRequerySuggested is called.
    /// </summary>
    public class XmRelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public XmRelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
