using System.Windows.Input;

namespace PremiumPlugInTemplate.View
{
    /// <summary>Runs a view model's command from an event of a view that has no command property for it.</summary>
    internal static class Commands
    {
        public static void Run(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
