// Stand-in for Prism (Prism.Core): DelegateCommand<T>, written from this module's callers.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        /// <summary>
        /// Null delegates are stored here; Prism's constructor throws ArgumentNullException
        /// instead.
        /// </summary>
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(T parameter) => execute(parameter);

        public bool CanExecute(T parameter) => canExecute(parameter);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        void ICommand.Execute(object parameter) => Execute(parameter == null ? default : (T)parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter == null ? default : (T)parameter);
    }
}
