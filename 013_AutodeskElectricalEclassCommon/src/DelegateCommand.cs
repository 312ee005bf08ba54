/*
 * Adapts a typed action and an optional predicate to the WPF ICommand interface. CanExecute and
 * Execute receive untyped parameters, which are filtered by type while CheckType is on.
 * CanExecuteChanged subscriptions are forwarded to CommandManager.RequerySuggested, and Refresh
 * triggers that event.
 */
using System;
using System.Windows.Input;

namespace Autodesk.Electrical.Eclass.Common
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool>? _canExecute;

        /// <summary>
        /// Protected so subclasses can turn off the type filter; when it is off, a null or
        /// mismatched parameter arrives as default(T).
        /// </summary>
        protected bool CheckType { get; set; } = true;

        public DelegateCommand(Action<T> execute, Func<T, bool>? canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            // A null predicate becomes an always-true lambda, so _canExecute is never null and the
            // event accessors always forward subscriptions.
            _canExecute = canExecute ?? (x => true);
        }

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        { }

        #region ICommand Members

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (_canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object? parameter)
        {
            // A null parameter fails the is T test even for reference types, so a null argument
            // disables the command while CheckType is true.
            if (CheckType && !(parameter is T))
                return false;
            return _canExecute!(parameter is T t ? t : default!);
        }

        public void Execute(object? parameter)
        {
            if (CheckType && !(parameter is T))
                return;
            _execute(parameter is T t ? t : default!);
        }

        public void Refresh()
        {
            // WPF then raises RequerySuggested, and bound controls call CanExecute again.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion
    }
}
