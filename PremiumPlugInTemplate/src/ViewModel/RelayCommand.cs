/*
 * Wraps a delegate as an ICommand: Execute hands its parameter straight to the action.
 * CanExecuteChanged subscriptions are passed on to CommandManager.RequerySuggested, so WPF asks
 * CanExecute again on its own requery events; nothing here raises the event directly.
 */
using System;
using System.Windows.Input;

namespace PremiumPlugInTemplate.ViewModel
{
    /// <summary>A command that runs the given action; without a can-execute test it can always run.</summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            // A null action fails here rather than on the first Execute.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);
    }
}
