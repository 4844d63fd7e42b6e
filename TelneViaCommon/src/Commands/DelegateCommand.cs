using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;

namespace TelneVia.Common.Commands
{
	/// <summary>
	/// A command that runs a delegate; with no predicate it is always enabled. The dispatched raise
	/// tells the bound controls on the thread that created the command, the UI thread.
	/// </summary>
	public class DelegateCommand : ICommand
	{
		private readonly Action execute;
		private readonly Func<bool> canExecute;
		private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

		public event EventHandler CanExecuteChanged;

		public DelegateCommand(Action execute, Func<bool> canExecute = null)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

		public bool CanExecute() => canExecute == null || canExecute();

		public bool CanExecute(object parameter) => CanExecute();

		public void Execute() => execute();

		public void Execute(object parameter) => Execute();

		public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

		public void RaiseCanExecuteChangedDispatched()
		{
			if (dispatcher.CheckAccess()) RaiseCanExecuteChanged();
			else dispatcher.BeginInvoke(new Action(RaiseCanExecuteChanged));
		}
	}

	/// <summary>
	/// A command that passes its parameter to the delegate: null becomes default(T), and a value of
	/// another type, such as a string from XAML, is converted to T.
	/// </summary>
	public class DelegateCommand<T> : ICommand
	{
		private readonly Action<T> execute;
		private readonly Func<T, bool> canExecute;
		private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

		public event EventHandler CanExecuteChanged;

		public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

		public bool CanExecute(object parameter) => canExecute == null || canExecute(Cast(parameter));

		public void Execute(object parameter) => execute(Cast(parameter));

		public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

		public void RaiseCanExecuteChangedDispatched()
		{
			if (dispatcher.CheckAccess()) RaiseCanExecuteChanged();
			else dispatcher.BeginInvoke(new Action(RaiseCanExecuteChanged));
		}

		private static T Cast(object parameter)
		{
			if (parameter == null) return default(T);
			if (parameter is T value) return value;
			return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(parameter);
		}
	}
}
