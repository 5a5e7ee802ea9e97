// Stand-in for the AbCommons library's WPF commands: RelayCommand and RelayCommandGeneric<T>, whose
// CanExecuteChanged follows WPF's CommandManager.RequerySuggested.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace AbCommons.Commands
{
    /// <summary>
    /// A command whose parameter is passed on as it is.
    /// </summary>
    public class RelayCommand : RelayCommandGeneric<object>
    {
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }

    /// <summary>
    /// A command whose parameter is a T; a string parameter, as XAML gives it, is converted to T.
    /// </summary>
    public class RelayCommandGeneric<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;

        public RelayCommandGeneric(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(Convert(parameter)) ?? true;

        public void Execute(object parameter) => _execute(Convert(parameter));

        private static T Convert(object parameter) => parameter switch
        {
            T value => value,
            string text => (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text),
            _ => default,
        };
    }
}
