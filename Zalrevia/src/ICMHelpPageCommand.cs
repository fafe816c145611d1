/*
 * A command that is always enabled and, when executed, raises ExecuteDelegate with the ICMWindow
 * given at construction as the sender.
 */
using System;
using System.Windows.Input;

namespace Zalrevia
{
    public class ICMHelpPageCommand : ICommand
    {
        public event EventHandler ExecuteDelegate;
        public event SettingsControl.X_EnabledChangedHandler ACMEnabledChanged;
        private ICMWindow _win;

        public ICMHelpPageCommand(ICMWindow window)
        {
            _win = window;
        }
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object p)
        {
            return true;
        }
        public void Execute(object p)
        {
            // Nothing happens when no handler is attached; handlers receive null event arguments.
            if (ExecuteDelegate != null)
            {
                ExecuteDelegate(_win, null);
            }
        }
    }
}
