using System.Windows.Input;

namespace Torrovel.Privolia.Shared.CSharpUtils
{
    /// <summary>
    /// Command with a parameter and an enabling predicate. The view model never raises
    /// CanExecuteChanged itself, so WPF re-queries the predicate whenever its input state changes.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);
    }
}
