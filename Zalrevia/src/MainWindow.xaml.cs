using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using UIUtils;
using Zalrevia.Strings;

namespace Zalrevia
{
    /// <summary>
    /// The window of main (non-ICM) mode. Like ICMWindow it owns the shared UIHelper; the toasts
    /// act through it, and Alt+F12 opens the help page. It hosts the screens that no other window
    /// hosts, and its poll feeds them the way ICMWindow's poll feeds its tabs.
    /// </summary>
    public partial class MainWindow : Window
    {
        private UIHelper _helper;
        private UsageHelper _usage;
        private APTable _apTable;
        private StaticTable _staticTable;

        private int UPDATETIME_ACTIVE = 7000;
        private int UPDATETIME_INACTIVE = 30000;
        private bool _cancelRequested = true;
        private bool _threadRunning = false;
        private bool _isactive = false;
        private bool _initdata = true;          // the first pass refreshes every tab, later passes only the selected one

        public MainWindow(bool startMinimized = false)
        {
            InitializeComponent();
            // App's single-instance check finds the running window by this title.
            Title = StringDB.Title_NoTranslation;
            FlowDirection = System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            UIUtils.StaticLogger.logger.SendInfo("Main window startup - minimized " + startMinimized);

            setupHotkey();

            _helper = new UIHelper();
            _helper.InitializeMainWindow();
            ToastHelper.helper = _helper;

            AnalyticsHelper.Init();
            _usage = new UsageHelper(_helper);

            // The hosted screens, set up as ICMWindow sets up its tabs.
            _apTable = new APTable(_helper);
            _staticTable = new StaticTable(_helper);
            listNetworks.ItemsSource = _apTable.filteredColl;
            listInterfaces.ItemsSource = _staticTable.fullColl;
            connectionManager.setupControl(_helper);
            bluetoothControl.setupControl(_helper, _usage);

            // As in ICMWindow, a boot start polls only when toasts are enabled: the poll's AP scan
            // raises the better-AP toast.
            _helper.IsIdleChanged += _helper_IsIdleChanged;
            if (!_helper.bIsIdle && (ServiceHelper.isToastEnabled() == 1 || !startMinimized))
            {
                StartThread();
            }
        }

        private void setupHotkey()
        {
            HelpPageCommand hpc = new HelpPageCommand(this);
            hpc.ExecuteDelegate += Hpc_ExecuteDelegate;
            InputBindings.Add(new KeyBinding(hpc, Key.F12, ModifierKeys.Alt));
        }

        private void Hpc_ExecuteDelegate(object sender, EventArgs e)
        {
            try
            {
                HelpPage help = new HelpPage(_helper);
                help.Owner = this;
                help.ShowDialog();
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Polls every 7 s while the window is not minimized and every 30 s while it is.
        /// </summary>
        private void StartThread()
        {
            _cancelRequested = false;
            if (_threadRunning)
                return;
            Thread thread = new Thread(async () =>
            {
                _threadRunning = true;
                while (!_cancelRequested)
                {
                    Dispatcher.Invoke(() => { _isactive = WindowState != WindowState.Minimized; });
                    try
                    {
                        if (_helper.isValidPlatform())
                        {
                            _helper.CheckServiceStatus(false);
                            // The scan raises the KAPS events that UIHelper turns into notifications
                            // and the better-AP toast.
                            List<APInfo> aps = _helper.kaps.getAPs();
                            List<APInfo> interfaces = _helper.getStaticInterfaces();
                            Dispatcher.Invoke(() =>
                            {
                                _apTable.UpdateTable(aps, aps.FirstOrDefault(x => x.isCurrent)?.SSID ?? "");
                                _staticTable.UpdateTable(interfaces);
                                if (_initdata || tabBT.IsSelected)
                                    bluetoothControl.dataupdate();
                            });
                            _initdata = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        UIUtils.StaticLogger.logger.SendError("Error during update thread - " + ex.Message);
                    }

                    await Task.Delay(_isactive ? UPDATETIME_ACTIVE : UPDATETIME_INACTIVE);
                }
                _threadRunning = false;
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private void StopThread()
        {
            _cancelRequested = true;
        }

        private void _helper_IsIdleChanged(object sender, bool bIsIdle)
        {
            if (bIsIdle)
            {
                StopThread();
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    if (WindowState != WindowState.Minimized || ServiceHelper.isToastEnabled() == 1)
                        StartThread();
                });
            }
        }

        /// <summary>
        /// Restoring the window starts the poll; minimizing stops it unless toasts are enabled.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            if (_cancelRequested)
            {
                if (WindowState != WindowState.Minimized)
                    StartThread();
            }
            else if (WindowState == WindowState.Minimized && ServiceHelper.isToastEnabled() != 1)
            {
                StopThread();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The same exit path as ICMWindow's real close.
            System.Threading.Thread alririoEffectStopper = _helper.StopAlririoLightEffect();
            StopThread();
            AnalyticsHelper.Cleanup();
            _helper.ServiceShutdown();
            _helper.cleanupHelper();
            alririoEffectStopper?.Join();
        }
    }
}
