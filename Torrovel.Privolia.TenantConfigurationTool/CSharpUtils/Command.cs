/*
 * Wraps an Action as an ICommand that is always enabled and ignores its parameter.
 */
using System.Windows.Input;

namespace Torrovel.Privolia.Shared.CSharpUtils
{
    /// <summary>
    /// Command without a parameter that can always run.
    /// </summary>
    public class Command : ICommand
    {
        /// <summary>
        /// Not null-checked; a null action fails only when Execute is called.
        /// </summary>
        private readonly Action action;

        public Command(Action action)
        {
            this.action = action;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are discarded and the event is never raised, which does no harm because
            // CanExecute never changes.
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        public void Execute(object parameter) => action();
    }
}
