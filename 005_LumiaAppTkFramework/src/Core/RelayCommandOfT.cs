using System;
using System.Windows.Input;

namespace Lumia.AppTk.Framework.Core
{
    public partial class RelayCommand
    {
        /// <summary>
        /// The command runs execute, and can execute while canExecute returns true; the parameter
        /// is ignored.
        /// </summary>
        public RelayCommand(Action execute, Func<bool> canExecute)
            : base(parameter => execute(), parameter => canExecute())
        {
        }
    }

    /// <summary>
    /// A command that runs an action with its parameter, while a condition on the parameter holds.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Never raised: a bound control asks CanExecute again when it is used.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }
    }
}
