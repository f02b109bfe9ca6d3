/*
 * ICommand built from two delegates: one runs the action, the other decides whether it may run.
 */
using System;
using System.Windows.Input;

namespace AlneZo.SetupUI.Utils
{
    public class DelegateCommand : ICommand
    {
        Func<object, bool> canExecute;
        Action<object> executeAction;
        bool canExecuteCache;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecute)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Re-evaluates the predicate on each call and raises CanExecuteChanged only when the
        /// answer differs from the cached one. The cache starts false, so a predicate that always
        /// returns true fires the event on the first call and never again.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            var temp = canExecute(parameter);

            if (canExecuteCache != temp)
            {
                canExecuteCache = temp;
                if (CanExecuteChanged != null)
                {
                    CanExecuteChanged(this, EventArgs.Empty);
                }
            }

            return canExecuteCache;
        }

        /// <summary>
        /// Runs the action without checking CanExecute.
        /// </summary>
        public void Execute(object parameter)
        {
            executeAction(parameter);
        }
    }
}
