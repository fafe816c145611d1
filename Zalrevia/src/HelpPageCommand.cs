/*
 * An ICommand that keeps the MainWindow it was built with and, when run, raises ExecuteDelegate
 * with that window as sender and null arguments; CanExecute always returns true, and
 * CanExecuteChanged is never raised.
 */
using System.Windows.Input;
using UIUtils;
using AnalyticsDataAccess;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zalrevia
{
    public class HelpPageCommand : ICommand
    {
        private MainWindow _win = null;

        public HelpPageCommand(MainWindow window)
        {
            _win = window;
        }

        public event EventHandler ExecuteDelegate;
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object p)
        {
            return true;
        }

        public void Execute(object p)
        {
            // Let the state machine handle this
            if (ExecuteDelegate != null)
            {
                ExecuteDelegate(_win, null);
            }
        }
    }
}
