/*
 * Wraps an async delegate as an ICommand that refuses to start a second run while one is still in
 * flight. Execute sets _isBusy, awaits the delegate and clears the flag in finally, and CanExecute
 * returns false while busy or when the optional predicate says no. Execute never raises
 * CanExecuteChanged itself, so bound controls re-query CanExecute only when ChangeCanExecute is
 * called.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;


namespace Dortevel.Helpers
{
    public class CommandExtended : ICommand
    {
        private Func<Task> _executeTaskCommand;
        private EventHandler _commandManager;
        private bool _isBusy;
        private Func<object, Task> _execute;
        private readonly Func<bool> _canExecute;


        public CommandExtended(Func<Task> executeTaskCommand)
        {
            _executeTaskCommand = executeTaskCommand;
        }

        public CommandExtended(Func<Task> executeTaskCommand, Func<bool> canExecute)
        {
            _canExecute = canExecute;
            _executeTaskCommand = executeTaskCommand;
        }

        /// <summary>
        /// Handlers are collected in _commandManager, and within this class only ChangeCanExecute
        /// invokes them.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add
            {
                _commandManager += value;
            }
            remove
            {
                if (_commandManager != null)
                    _commandManager -= value;
            }
        }

        public void ChangeCanExecute()
            => _commandManager?.Invoke(this, EventArgs.Empty);

        public bool CanExecute(object parameter)
        {
            var x = (_canExecute?.Invoke() ?? true) && !_isBusy;
            return x;
        }
        private Func<object, T> ConvertAction<T>(Func<T> action)
        {
            if (action == null)
            {
                return null;
            }
            return (o) => action();
        }

        /// <summary>
        /// async void: _isBusy is reset even when the run throws. The command parameter is
        /// ignored.
        /// </summary>
        public async void Execute(object parameter)
        {
            if (_isBusy == true) return;
            _isBusy = true;

            try
            {
                // ConvertAction wraps the Func<Task> in a lambda that discards its argument. A
                // null delegate produces null here, invoking it then throws, and finally still
                // clears _isBusy.
                _execute = ConvertAction(_executeTaskCommand);
                await _execute(parameter);
            }
            finally
            {
                _isBusy = false;
            }
        }


    }
}
