// Stand-in for Xamarin.CommunityToolkit.ObjectModel's AsyncCommand (not served here): an ICommand running a
// Task-returning delegate. An exception goes to onException when one is given; otherwise it is left unhandled,
// as an exception from a command is.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public abstract class BaseAsyncCommand<T> : ICommand
    {
        readonly Func<T, Task> execute;
        readonly Func<object, bool> canExecute;
        readonly Action<Exception> onException;

        protected BaseAsyncCommand(Func<T, Task> execute, Func<object, bool> canExecute, Action<Exception> onException)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
            this.onException = onException;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => canExecute?.Invoke(parameter) ?? true;

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        protected Task ExecuteCore(T parameter) => execute(parameter);

        public async void Execute(object parameter)
        {
            // The toolkit throws its InvalidCommandParameterException here, and also rejects null
            // when T is a value type. This code throws InvalidCastException and runs a null
            // parameter as default(T).
            if (parameter != null && !(parameter is T))
                throw new InvalidCastException($"{GetType().Name}: parameter of type {parameter.GetType().Name} is not {typeof(T).Name}");
            try
            {
                await execute(parameter == null ? default : (T)parameter);
            }
            catch (Exception ex) when (onException != null)
            {
                onException(ex);
            }
        }
    }

    public class AsyncCommand<T> : BaseAsyncCommand<T>
    {
        public AsyncCommand(Func<T, Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null)
            : base(execute, canExecute, onException)
        {
        }

        public Task ExecuteAsync(T parameter) => ExecuteCore(parameter);
    }

    public class AsyncCommand : BaseAsyncCommand<object>
    {
        public AsyncCommand(Func<Task> execute, Func<object, bool> canExecute = null, Action<Exception> onException = null)
            : base(execute == null ? null : new Func<object, Task>(_ => execute()), canExecute, onException)
        {
        }

        public Task ExecuteAsync() => ExecuteCore(null);
    }
}
