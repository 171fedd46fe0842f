/*
 * Wraps delegates as ICommand objects so bound controls can run view-model actions. The untyped
 * command accepts any parameter and passes it on unchanged. The generic command reports whether
 * the parameter fits T, then casts it and passes it on.
 */
using System;
using System.Windows.Input;

namespace Lumia.CreativeStudio.ViewModel
{
    public class DelegateCommand : ICommand
    {
        private Action<object> _commandAction;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action<object> commandAction)
        {
            _commandAction = commandAction;
        }

        public bool CanExecute(object parameter)
        {
            // Every parameter, including null, is accepted.
            return true;
        }

        public void Execute(object parameter)
        {
            _commandAction(parameter);
        }
    }

    public class DelegateCommand<T> : ICommand
    {
        private Action<T> _commandAction;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action<T> commandAction)
        {
            _commandAction = commandAction;
        }

        public bool CanExecute(object parameter)
        {
            // The is check yields false for null, so a null parameter is accepted separately
            // when T is a reference or nullable type.
            return (parameter is T) || (parameter == null && default(T) == null);
        }

        public void Execute(object parameter)
        {
            // Execute does not call CanExecute, so a mismatched parameter, or null when T is a
            // non-nullable value type, makes this cast throw.
            _commandAction((T)parameter);
        }
    }
}
