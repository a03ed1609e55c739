/*
 * Wraps a parameterless action as an ICommand, optionally gated by a predicate. The command
 * parameter is ignored in CanExecute and Execute.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace EvdaVex.TorleLixBase
{
  internal class DelegateCommand : ICommand
  {
    private readonly Action execute;
    private readonly Func<bool> canExecute;

    public DelegateCommand(Action execute)
      : this(execute, null)
    {
    }

    public DelegateCommand(Action execute, Func<bool> canExecute)
    {
      this.execute = execute ?? throw new ArgumentNullException(nameof (execute));
      this.canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged;

    public void RaiseCanExecuteChanged()
    {
      // Copying the handler to a local before the null check means a listener removed between the
      // check and the call cannot leave a null delegate to invoke.
      EventHandler canExecuteChanged = this.CanExecuteChanged;
      if (canExecuteChanged == null)
        return;
      canExecuteChanged(this, EventArgs.Empty);
    }

    [DebuggerStepThrough]
    public bool CanExecute(object parameter) => this.canExecute == null || this.canExecute();

    public void Execute(object parameter)
    {
      // Execute repeats the check itself, so a caller that skips CanExecute still cannot run the
      // action while the predicate returns false.
      if (!this.CanExecute(parameter))
        return;
      this.execute();
    }
  }
}
