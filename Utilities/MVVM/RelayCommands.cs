/*
 * Wraps a delegate and an optional guard as a WPF command, casting the parameter to T before
 * either runs; ObjectRelayCommand fixes T to object.
 */
using System;
using System.Windows.Input;

namespace Utilities.MVVM
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Availability is re-queried whenever WPF's CommandManager raises RequerySuggested,
            // not when the guard's own inputs change.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // With no guard the command is always enabled; a parameter of another type makes the
            // cast throw.
            return canExecute == null || canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }
    }

    public class ObjectRelayCommand : RelayCommand<object>
    {
        public ObjectRelayCommand(Action<object> execute, Predicate<object> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }
}
