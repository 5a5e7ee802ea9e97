/*
 * Base for WPF commands whose CanExecuteChanged subscribers are handed straight to
 * CommandManager.RequerySuggested, so requerying is global.
 */
using System;
using System.Windows.Input;

namespace FileFusion.ViewModel.Commands;

public abstract class BaseCommand
{
	public event EventHandler CanExecuteChanged
	{
		add
		{
			CommandManager.RequerySuggested += value;
		}
		remove
		{
			CommandManager.RequerySuggested -= value;
		}
	}

	protected virtual bool CanExecuteMayChange
	{
		get
		{
			return false;
		}
	}

	public virtual bool CanExecute(object parameter)
	{
		return true;
	}

	public void RaiseCanExecuteChanged()
	{
		// Raises RequerySuggested for every subscriber, not just this command's.
		CommandManager.InvalidateRequerySuggested();
	}
}
