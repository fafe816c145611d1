/*
 * Main window that hosts the prioritization, usage, recommendations and settings tabs and keeps
 * them current from a shared UIHelper. The constructor applies culture fonts, registers the
 * tray-app IPC messages, builds the helper, UsageHelper and RecTable, and wires each tab control
 * to them. initFromSettings then seeds the controls and sets _initdone, which gates the checkbox
 * handlers. A polling loop started by StartThread calls generalUpdates and the tabs' dataUpdate
 * every 7 s, or every 30 s while minimized; the idle, state-change and activation handlers start
 * and stop it through the shared _cancelRequested flag. Window_Closing hides or exits depending on
 * a registry flag, while ForceWindowClose always exits and also closes the tray app.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using UIUtils;
using Zalrevia.Strings;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Threading;
using System.Reflection;
using System.Globalization;
using Newtonsoft.Json;
using AnalyticsDataAccess;
using QRCoder;
using ICPSUX;


namespace Zalrevia
{
    /// <summary>
    /// Interaction logic for icmwindow.xaml
    /// </summary>
    public partial class ICMWindow : Window
    {
        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static internal extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern bool ShowWindowAsync(IntPtr hWnd, uint nCmdShow);

        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        static internal extern bool SetForegroundWindow(IntPtr hWnd);

        // IPC message constants
        private const string TRAYAPP_CLOSE = "ICPS_CLOSE";
        /// <summary>
        /// Both names are registered with the IPC helper in the constructor and compared by exact
        /// string equality in OnIpcMessageReceived, so the sending process must use identical text.
        /// </summary>
        private const string TRAYAPP_RESTORE = "ICPS_RESTORE";

        /// <summary>
        /// Starts true, so the loop counts as stopped until StartThread clears it;
        /// ICMWindow_StateChanged reads true as "not polling" and restarts the loop when the window
        /// is restored.
        /// </summary>
        private bool _cancelRequested = true;
        /// <summary>
        /// Built in the constructor after initFromSettings; it feeds the recommendations control
        /// and the intel events list, and its state is saved only on a real close.
        /// </summary>
        private RecTable _recTable;
        /// <summary>
        /// Set true as the last step of initFromSettings. Until then the usage and prio checkbox
        /// handlers return without acting, so the initial programmatic checkbox values do not write
        /// config. SetUpPrios also uses it so that it only logs mode changes made outside the app.
        /// </summary>
        private bool _initdone = false;
        private UsageHelper _usage;
        /// <summary>
        /// False means Window_Closing consults the registry to choose between hiding and exiting;
        /// ForceWindowClose sets it true beforehand to force the exit path.
        /// </summary>
        private bool _isReallyClosing;

        public static ResourceDictionary lightTheme = new ResourceDictionary();
        public static ResourceDictionary darkTheme = new ResourceDictionary();
        /// <summary>
        /// ChangeTheme uses its int argument as an index into this list, so index 0 selects the
        /// dark dictionary and 1 the light one. Their Source URIs are set by setupThemes in the
        /// constructor.
        /// </summary>
        public static List<ResourceDictionary> ThemeList = new List<ResourceDictionary> { darkTheme, lightTheme };

        /// <summary>
        /// Loop delays in milliseconds: 7000 while the window is not minimized and 30000 while it
        /// is, chosen after each pass from _isactive.
        /// </summary>
        private int UPDATETIME_ACTIVE = 7000;
        private int UPDATETIME_INACTIVE = 30000;
        /// <summary>
        /// Written by the polling loop on the UI dispatcher at the start of each pass. It picks the
        /// loop delay and decides whether generalUpdates queries database events.
        /// </summary>
        private bool _isactive = false;
        /// <summary>
        /// Last seen EnableUserChanges value. It starts true, so the first service report of false
        /// is treated as a change and locks the controls in handleUserChangesSetting.
        /// </summary>
        private bool _isUserChangesEnabled = true;

        /// <summary>
        /// Set and cleared inside the thread body. Because StartThread clears _cancelRequested
        /// before checking this flag, a StopThread quickly followed by StartThread keeps the
        /// existing loop alive rather than starting a second one.
        /// </summary>
        private bool _threadRunning = false;
        private bool _openedSinceIdle = false;  // If started from boot/idle then the UI will be hidden on boot - only allow speed polling once the uI has been opened by the user

        /// <summary>
        /// Cleared after the first pass on a valid platform. From then on the dispatcher block in
        /// the loop refreshes only the control of the selected tab.
        /// </summary>
        private bool _initdata = true;          // On launch only update when on each screen.  During normal running keep dataupdate running on both screens

        /// <summary>
        /// Constructed with this window; it raises IpcMessageReceived for the registered names,
        /// which OnIpcMessageReceived handles.
        /// </summary>
        private UIUtils.IpcMessageHelper _ipcHelper;
        /// <summary>
        /// Set when the tray app itself asked for the close, so that ForceWindowClose does not send
        /// a close request back to it or terminate it.
        /// </summary>
        private bool _isIpcClose = false;

        /// <summary>
        /// Constructor - use to configure main window and any local variables
        /// </summary>
        public ICMWindow(bool startMinimized = false)
        {
            // Must come first, because the named elements (icmWindow, the tab controls) and
            // this.Resources used below come from the XAML.
            InitializeComponent();
            // App's single-instance check finds the running window by this title.
            Title = StringDB.ICMTitle_NoTranslation;
            
            // IPC setup for inter-process communication with TrayApp and second instance detection
            _ipcHelper = new UIUtils.IpcMessageHelper(this);
            _ipcHelper.RegisterMessage(TRAYAPP_CLOSE);
            _ipcHelper.RegisterMessage(TRAYAPP_RESTORE);
            _ipcHelper.IpcMessageReceived += OnIpcMessageReceived;
            
            UIUtils.StaticLogger.logger.SendInfo("ICM Startup - Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

            _initdata = true;

            // Mirrors the whole window layout for right-to-left UI cultures; every other culture
            // gets left-to-right.
            this.icmWindow.FlowDirection = System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(7, 1);

            // The true argument makes the compare case-insensitive, so "ZH-cn" also matches. Both
            // font keys then point at the same resource, e.g. for zh-CN MediumFontFamily and
            // RegularFontFamily both become ZHCNFontFamily.
            if (string.Compare(System.Globalization.CultureInfo.CurrentUICulture.Name, "zh-CN", true) == 0)
            {
                this.Resources["MediumFontFamily"] = this.Resources["ZHCNFontFamily"];
                this.Resources["RegularFontFamily"] = this.Resources["ZHCNFontFamily"];
            }

            // Same swap for zh-TW. The two culture names are distinct, so at most one of these
            // blocks applies.
            if (string.Compare(System.Globalization.CultureInfo.CurrentUICulture.Name, "zh-TW", true) == 0)
            {
                this.Resources["MediumFontFamily"] = this.Resources["ZHTWFontFamily"];
                this.Resources["RegularFontFamily"] = this.Resources["ZHTWFontFamily"];
            }

            // Both run before the helper exists: the hotkey only needs the window, and setupThemes
            // only assigns dictionary sources that ChangeTheme relies on later.
            setupHotkey();
            setupThemes();

            // Create shared UIHelper to stay in sync with pop-ups and settings
            _helper = new UIHelper();

            // Check validity of shared PC prefs against PC
            _helper.InitializeMainWindow();

            // The remaining setup depends on _helper, which is why UsageHelper and the tab
            // controls are created only after it.
            AnalyticsHelper.Init();

            _usage = new UsageHelper(_helper);

            // PrioControl and UsageDetailControl receive the same helper and UsageHelper
            // instances, so both screens read one shared usage model.
            PrioControl.setupControl(_helper, _usage);

            // Adjust top margin of PrioControl, which disappears above the window chrome without it
            PrioControl.PrioGrid.Margin = new Thickness(0, 0, 0, 0);
            // Mode clicks on the prio screen go through activatePrioMode, which writes the mode
            // via the helper and redraws the tiles.
            PrioControl.PrioModeChanged += new PrioritizationControl.PrioModeChangedHandler(PrioControl_PrioModeChanged);
            PrioControl.PrioUsageWeekChanged += PrioControl_PrioUsageWeekChanged;

            // The two usage-week events are subscribed crosswise so the Day/Week toggle stays
            // identical on both screens.
            UsageDetailControl.setupControl(_helper, _usage);
            UsageDetailControl.UsageWeekChanged += UsageDetailControl_UsageWeekChanged;
            settingsControl.setupControl(_helper, true);

            // Register control changed event handlers for X support
            settingsControl.PrioEnabledChanged += new SettingsControl.X_EnabledChangedHandler(Control_PrioEnabledChanged);
            settingsControl.UsageDetailsEnabledChanged += new SettingsControl.X_EnabledChangedHandler(Control_UsageDetailsEnabledChanged);

            this.helpTextControl.setupControl(_helper);
            this.helpTextControl.setIsICM(true);

            // Runs after the controls are set up and the checkbox handlers are subscribed. Because
            // _initdone is still false while it sets the checkbox values, those handlers do
            // nothing; only afterwards do user clicks reach them.
            initFromSettings();

            // init the recommendations class
            _recTable = new RecTable(_helper);
            // The recommendations control and the intel events list (bound further down) share
            // this one RecTable.
            RecomControl.initControl(_helper, _recTable);

            this._helper.HighContrastChanged += _helper_HighContrastChanged;
            // Applies the current high-contrast state immediately; setHighContrast calls into
            // _usage, which is already created at this point.
            setHighContrast(this._helper.isHighContrast());

            // Handle asynchronous UI theme changes
            this._helper.UIThemeAutoChanged += _helper_UIThemeAutoChanged;
            this._helper.UIModeChanged += _helper_UIModeChanged;

            // These lists display collections owned by UsageHelper and RecTable, so they refresh
            // when those collections change, without being reassigned.
            this.UsageDetailControl.listTopAll.ItemsSource = _usage.topAllColl;
            this.PrioControl.listTopBoosted.ItemsSource = _usage.topBoostColl;
            this.UsageDetailControl.listIntelEvents.ItemsSource = _recTable.ieColl;

            // If boot-started, start thread only if toast are enabled, and not called back for settings update
            if (!_helper.bIsIdle) {
                // Polling starts only when the helper is not idle and one of three holds: toasts
                // are enabled, the window was not started minimized, or it has already been
                // opened. For example, a boot launch with startMinimized true and toasts off
                // starts no loop; restoring the window later starts it through
                // ICMWindow_StateChanged.
                if (ServiceHelper.isToastEnabled() == 1
                || !startMinimized                //  Launched by user - not boot or toast notification
                || _openedSinceIdle               //  _helper_IsIdleChanged now starts the thread before the UI, so run even if false
                ) {
                    StartThread();
                }
            }

            // Setup prios with initial state.
            SetUpPrios();

            // Subscribe to even tfor when launch state changes
            _helper.IsIdleChanged += _helper_IsIdleChanged;

            int hide = 0;
            // The Gaming mode button is collapsed whenever HideGames returns true; generalUpdates
            // checks this again on every pass, so a later change is picked up.
            this.PrioControl.btnGaming.Visibility = _helper.HideGames(out hide) ? Visibility.Collapsed : Visibility.Visible;

            lblVersion.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Read tuneup UI preferences
            int lastUISetting = _helper.GetUISkinConfigAttribute(2);
            // The stored value is cast directly to UIColorTheme, so it must match that enum's
            // values.
            _helper.SetActiveUITheme((UIUtils.SharedUIHelper.UIColorTheme)lastUISetting);
            
        }

        /// <summary>
        /// Runs on the usage control's dispatcher and does nothing before _initdone. Enabling
        /// persists the flag, shows the "no data" text with the top-all grid collapsed until
        /// dataUpdate fills it, and records the enable time. Disabling persists false, shows the
        /// disabled overlays on both screens, collapses every usage panel and empties the lists.
        /// </summary>
        private void Control_UsageDetailsEnabledChanged(object sender, bool enabled, bool isUserClick)
        {
            this.UsageDetailControl.Dispatcher.Invoke(() =>
            {
                if (_initdone)
                {
                    if (enabled)
                    {
                        ServiceHelper.SetConfigAttribute("DataUsageEnabled", true);
                        UIUtils.StaticLogger.logger.SendInfo("UsageData Enabled");
                        this.UsageDetailControl.txtblkNoData.Visibility = Visibility.Visible;
                        this.UsageDetailControl.gridTopAll.Visibility = Visibility.Collapsed;
                        this.UsageDetailControl.gridUsageDisabled.Visibility = Visibility.Hidden;
                        this.PrioControl.gridUsageDisabled.Visibility = Visibility.Hidden;
                        // Re-activates the mode that is already selected so the prio screen
                        // redraws its tiles now that usage data is allowed.
                        this.PrioControl.activateMode(this.PrioControl._currentMode);

                        // Stored as JSON holding a single "Ticks" key whose value is the UTC tick
                        // count (100 ns units) at the moment of enabling.
                        Dictionary<string, long> dict = new Dictionary<string, long>{
                                { "Ticks", DateTime.UtcNow.Ticks }
                        };

                        ServiceHelper.SetConfigAttribute("DataUsageEnableTime", JsonConvert.SerializeObject(dict));
                        this.UsageDetailControl.dataUpdate();

                    }
                    else
                    {
                        ServiceHelper.SetConfigAttribute("DataUsageEnabled", false);
                        UIUtils.StaticLogger.logger.SendInfo("UsageData Disabled");
                        this.UsageDetailControl.gridUsageDisabled.Visibility = Visibility.Visible;
                        this.PrioControl.gridUsageDisabled.Visibility = Visibility.Visible;
                        this.UsageDetailControl.gridTopAll.Visibility = Visibility.Collapsed;
                        this.UsageDetailControl.gridUsageGraph.Visibility = Visibility.Collapsed;
                        this.UsageDetailControl.gridIntelEvents.Visibility = Visibility.Collapsed;
                        this.UsageDetailControl.stckUsage.Visibility = Visibility.Collapsed;

                        // Empties the collections bound in the constructor, so the hidden lists
                        // hold no stale entries when usage is turned back on.
                        this._usage.ClearLists();
                    }
                }
            });
        }

        // Syncing enabled of control with the labels that are inherited the control's state.
        private void Control_PrioEnabledChanged(object sender, bool enabled, bool isUserClick)
        {
            // Handled on the settings control's dispatcher and skipped before _initdone. The boot
            // state is set to AUTO_MANUAL only when prioritization was turned off, the toggle
            // succeeded, and a user click caused it. The icons follow the requested state whether
            // or not the toggle succeeded.
            this.settingsControl.Dispatcher.Invoke(() =>
            {

                if (_initdone)
                {
                    
                    bool bSuccess = this._helper.TogglePrioritization(enabled, out bool errorCode);
                    
                    if (!enabled && bSuccess && isUserClick)
                    {
                        AlririoLightEffect.UpdateBootState(UI_BOOT_STATE.AUTO_MANUAL);
                    }
                    
                    PrioControl.icons_change(enabled);
                }
            });
        }

        /// <summary>
        /// Respond to change in idle state by starting / stopping the update thread depending on new state
        /// </summary>
        /// <param name="sender">calling object</param>
        /// <param name="bIsIdle">new state</param>
        private void _helper_IsIdleChanged(object sender, bool bIsIdle)
        {
            // Going idle stops the loop and clears _openedSinceIdle, so the next active event
            // starts polling only if the window is visible at that point.
            if (bIsIdle)
            {
                StopThread();
                _openedSinceIdle = false;
            }
            else
            {
                // The window state is read through Dispatcher.Invoke because this event can arrive
                // off the UI thread. Invoke is synchronous, so the flag checked just below already
                // holds the result.
                this.icmWindow.Dispatcher.Invoke(() =>
                {
                    if (!_openedSinceIdle && icmWindow.WindowState != WindowState.Minimized )
                    {
                        _openedSinceIdle = true;
                    }
                });

                if (_openedSinceIdle)
                {
                    StartThread();          // ***  Thread start was moved here to ensure helper had db init etc before prio runs on db events during startup
                }
                else
                {
                    UIUtils.StaticLogger.logger.SendVerbose("Got Active event - did not start polling due to not being open since boot/idle");
                }   

            }
        }

        /// <summary>
        /// Handles Prioritization mode click
        /// </summary>
        /// <param name="sender">calling object</param>
        /// <param name="mode">new Prioritization mode</param>
        void PrioControl_PrioModeChanged(object sender, ServiceHelper.ModeID mode)
        {
            // Writes the new mode through the helper and redraws the prio tiles.
            activatePrioMode(mode);
        }

        /// <summary>
        /// The Day/Week choice is one setting, so each screen's toggle follows the other's.
        /// </summary>
        private void PrioControl_PrioUsageWeekChanged(object sender, bool isDay)
        {
            this.UsageDetailControl.btnUsageDay.IsChecked = isDay;
            this.UsageDetailControl.btnUsageWeek.IsChecked = !isDay;
        }

        private void UsageDetailControl_UsageWeekChanged(object sender, bool isDay)
        {
            // Mirror of PrioControl_PrioUsageWeekChanged: a change on the usage screen updates the
            // prio screen's Day/Week buttons.
            this.PrioControl.btnUsageDay.IsChecked = isDay;
            this.PrioControl.btnUsageWeek.IsChecked = !isDay;
        }

        private void setupHotkey()
        {
            // general help key handling
            ICMHelpPageCommand hpc = new ICMHelpPageCommand(this);
            // The command raises ExecuteDelegate when Alt+F12 is pressed, and that opens the help
            // page.
            hpc.ExecuteDelegate += Hpc_ExecuteDelegate;
            InputBindings.Add(new KeyBinding(hpc, Key.F12, ModifierKeys.Alt));              // used ALT + F12 to avoid clash with Microsoft F1 help
        }

        /// <summary>
        /// Opens HelpPage as a modal dialog owned by this window. Any exception is logged as a
        /// warning and not rethrown, so a help failure never ends the UI.
        /// </summary>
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
        /// Runs on the settings control's dispatcher and seeds every control from stored config
        /// before any handler is armed. A disconnected service is only logged; the config reads
        /// still run.
        /// </summary>
        private void initFromSettings()
        {
            this.settingsControl.Dispatcher.Invoke(() =>
            {
                bool svcConn = false;
                if (this._helper != null && this._helper.isServiceConnected())
                {
                    svcConn = true;
                }
                
                if (!svcConn)
                {
                    UIUtils.StaticLogger.logger.SendWarn("InitFromSettings - Service not connected");
                }

                bool enableBWC = _helper.isBWCEnabled();
                bool enableUsageData = UIUtils.ServiceHelper.GetConfigAttributeBool("DataUsageEnabled", true);
                bool useWeek = UIUtils.ServiceHelper.GetConfigAttributeBool("DataUsageWeek", true);
                settingsControl.UpdatePrioritization(enableBWC);
                settingsControl.ckbxEnableUsage.IsChecked = enableUsageData;

                /// Prio Control updates the prio status label with the last label,
                /// so the following line is for syncing the prio control's status label with the last status label.
                this.PrioControl.gridUsageDisabled.Visibility = enableUsageData ? Visibility.Hidden : Visibility.Visible;
                // The prio and usage screens both read the same DataUsageWeek value: true checks
                // Week and unchecks Day on each of them.
                this.PrioControl.btnUsageWeek.IsChecked = useWeek;
                this.PrioControl.btnUsageDay.IsChecked = !useWeek;
                this.UsageDetailControl.gridUsageDisabled.Visibility = enableUsageData ? Visibility.Hidden : Visibility.Visible;
                // Applies the same panel layout as the disabled branch of
                // Control_UsageDetailsEnabledChanged, so startup and runtime toggling look
                // identical.
                if (!enableUsageData)
                {
                    this.PrioControl.gridUsageDisabled.Visibility = Visibility.Visible;
                    this.UsageDetailControl.gridTopAll.Visibility = Visibility.Collapsed;
                    this.UsageDetailControl.gridUsageGraph.Visibility = Visibility.Collapsed;
                    this.UsageDetailControl.gridIntelEvents.Visibility = Visibility.Collapsed;
                    this.UsageDetailControl.stckUsage.Visibility = Visibility.Collapsed;
                }

                this.UsageDetailControl.btnUsageWeek.IsChecked = useWeek;
                this.UsageDetailControl.btnUsageDay.IsChecked = !useWeek;

                // A mode button is enabled only when user changes are allowed and BWC is enabled.
                // For example, with BWC off all five mode buttons start disabled even when
                // EnableUserChanges is true.
                PrioControl.btnGaming.IsEnabled = _isUserChangesEnabled && enableBWC;
                PrioControl.btnStreaming.IsEnabled = _isUserChangesEnabled && enableBWC;
                PrioControl.btnVoiceVideo.IsEnabled = _isUserChangesEnabled && enableBWC;
                PrioControl.btnProductivity.IsEnabled = _isUserChangesEnabled && enableBWC;
                PrioControl.btnAI.IsEnabled = _isUserChangesEnabled && enableBWC;
                // Each control is marked initialized before _initdone, the last flag set, so
                // nothing reacts to events from this seeding.
                PrioControl.setInitDone();
                UsageDetailControl.setInitDone();
                Console.WriteLine("setinits done");
                settingsControl.SetInitDone();
                _initdone = true;
            });
        }

        /// <summary>
        /// Sets last known prio mode
        /// </summary>
        private void SetUpPrios()
        {
            // The mode is read on the calling thread (the constructor or the polling loop), and
            // only the button changes are marshalled to PrioControl's dispatcher. Each case checks
            // its button and, after init, logs when that button was not already checked, because
            // then the change came from outside the app.
            ServiceHelper.ModeID mode = _helper.getCurrentCatMode();
            this.PrioControl.Dispatcher.Invoke(() =>
            {
                switch (mode)
                {
                    case ServiceHelper.ModeID.GAME:
                        if(_initdone && PrioControl.btnGaming.IsChecked == false)
                            UIUtils.StaticLogger.logger.SendVerbose("Mode changed outside of App");
                        PrioControl.btnGaming.IsChecked = true;
                        break;

                    case ServiceHelper.ModeID.STREAM:
                        if(_initdone && PrioControl.btnStreaming.IsChecked == false)
                            UIUtils.StaticLogger.logger.SendVerbose("Mode changed outside of App");
                        
                        PrioControl.btnStreaming.IsChecked = true;
                        break;

                    case ServiceHelper.ModeID.VOICE:
                        if(_initdone && PrioControl.btnVoiceVideo.IsChecked == false)
                            UIUtils.StaticLogger.logger.SendVerbose("Mode changed outside of App");
                        PrioControl.btnVoiceVideo.IsChecked = true;
                        break;

                    case ServiceHelper.ModeID.PROD:
                        if(_initdone && PrioControl.btnProductivity.IsChecked == false)
                            UIUtils.StaticLogger.logger.SendVerbose("Mode changed outside of App");
                        PrioControl.btnProductivity.IsChecked = true;
                        break;
                    
                    case ServiceHelper.ModeID.AI:
                        if(_initdone && PrioControl.btnAI.IsChecked == false)
                            UIUtils.StaticLogger.logger.SendVerbose("Mode changed outside of App");
                        PrioControl.btnAI.IsChecked = true;
                        break;
                    
                    // Any mode without a button, including unknown values, sends DEFAULT to
                    // the service on every poll while it persists.
                    default:    // MODE_UNKNOWN and invalid modes
                        // The log line appears only when some mode button was still checked.
                        // activatePrioMode(DEFAULT) runs in every case, on each call.
                        if(_initdone && (PrioControl.btnGaming.IsChecked == true
                           || PrioControl.btnStreaming.IsChecked == true 
                           || PrioControl.btnVoiceVideo.IsChecked == true
                           || PrioControl.btnProductivity.IsChecked == true
                           || PrioControl.btnAI.IsChecked == true ))
                            UIUtils.StaticLogger.logger.SendVerbose("Mode changed to default outside of App");
                        activatePrioMode(ServiceHelper.ModeID.DEFAULT);
                        break;
                }
            });
        }

        /// <summary>
        /// Starts update thread running on a timer
        /// </summary>
        private void StartThread()
        {
            // The cancel flag is cleared before the running check. That way a loop still alive
            // after StopThread keeps running instead of ending at its next pass.
            _cancelRequested = false;
            if (_threadRunning)
                return;
            // The lambda is async, so the dedicated thread runs only until the first await. Later
            // passes resume on thread-pool threads, which is why every UI access in the loop goes
            // through Dispatcher.Invoke.
            Thread thread = new Thread(async () =>
            {
                _threadRunning = true;
                while (!_cancelRequested)
                {
                    // UI thread update to support dynamic status panel // warning shown when not in active mode
                    this.icmWindow.Dispatcher.Invoke(() =>
                    {
                        // Minimized counts as inactive. Hidden but not minimized still counts as
                        // active.
                        _isactive = this.icmWindow.WindowState == WindowState.Minimized ? false : true;
                    });

                    try
                    {
                        // On an invalid platform the pass skips all updates but still waits, so
                        // the loop keeps polling without doing anything.
                        if (this._helper != null && _helper.isValidPlatform())
                        {
                            ////////////////////////////////////////////////////////////////////////////////
                            // Update all status info at this point
                            // During normal running we should retain the more frequent access as these
                            // update the PrioTiles whether visible or not thus impacting non-visible aspects
                            // of the other screens
                            ////////////////////////////////////////////////////////////////////////////////
                            generalUpdates();

                            // One synchronous Invoke refreshes all the tabs. Each tab checks
                            // _cancelRequested first, so a StopThread arriving mid-pass skips the
                            // tabs that remain.
                            this.tabPrioritization.Dispatcher.Invoke(() =>
                            {
                                // update the Prioritization screen
                                if (!_cancelRequested)
                                {
                                    // On the first pass every tab refreshes. After that only the
                                    // selected tab does; e.g. with Settings selected, only
                                    // settingsControl.dataUpdate runs in this block.
                                    if (_initdata || this.tabPrioritization.IsSelected)
                                        this.PrioControl.dataUpdate();
                                }

                                if (!_cancelRequested)
                                {
                                    // update the usage screen
                                    if (_initdata || this.tabUsage.IsSelected)
                                        this.UsageDetailControl.dataUpdate();
                                }

                                if (!_cancelRequested)
                                {
                                    // update the recommendations screen
                                    if (_initdata || this.tabNotifications.IsSelected)
                                        this.RecomControl.dataUpdate();
                                }

                                if (!_cancelRequested)
                                {
                                    // update the settings screen
                                    if (_initdata || this.tabSettings.IsSelected)
                                        this.settingsControl.dataUpdate();
                                }
                            });
                            
                            // Cleared only after a completed pass on a valid platform. An
                            // exception in generalUpdates or in the tab block skips this line, so
                            // the next pass again refreshes all tabs.
                            _initdata = false;

                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and the loop goes on to its normal delay, so a single
                        // failing pass does not end polling.
                        UIUtils.StaticLogger.logger.SendError("Error during update thread - " + ex.Message);
                    }

                    // For example, when the window was minimized at the start of the pass, the
                    // next pass begins about 30 s later; otherwise about 7 s later.
                    if (_isactive)
                    {
                        await Task.Delay(UPDATETIME_ACTIVE);
                    }
                    else
                    {
                        await Task.Delay(UPDATETIME_INACTIVE);
                    }
                }
                // Reached only after a pass sees _cancelRequested true. Clearing it lets a later
                // StartThread create a fresh loop.
                _threadRunning = false;
            });
            // A background thread does not keep the process alive at shutdown.
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Disables all UI updates from changing app state if service reports EnableUserChanges flag to be false
        /// </summary>
        private void handleUserChangesSetting()
        {
            // Called from generalUpdates on the loop thread. The UI is touched only when the
            // service value differs from the cached one, so an unchanged flag costs a single
            // config read.
            bool tmpChangesEnabled = ServiceHelper.GetConfigAttributeBool("EnableUserChanges", true);
            if (tmpChangesEnabled != _isUserChangesEnabled)
            {
                UIUtils.StaticLogger.logger.SendInfo("EnableUserChanges has changed to "+tmpChangesEnabled.ToString()+", changing UI accordingly");
                this.gridStatusWarning.Dispatcher.Invoke(() =>
                {
                    if (tmpChangesEnabled)
                    {
                        this.gridStatusWarning.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.gridStatusWarning.Visibility = Visibility.Visible;
                    }

                    // Both settings checkboxes and all five mode buttons follow the flag directly,
                    // and the warning strip is shown whenever changes are disabled.
                    settingsControl.ckbxEnablePrio.IsEnabled = tmpChangesEnabled ? true : false;
                    settingsControl.ckbxEnableUsage.IsEnabled = tmpChangesEnabled ? true : false;
                    PrioControl.btnGaming.IsEnabled = tmpChangesEnabled ? true : false;
                    PrioControl.btnStreaming.IsEnabled = tmpChangesEnabled ? true : false;
                    PrioControl.btnVoiceVideo.IsEnabled = tmpChangesEnabled ? true : false;
                    PrioControl.btnProductivity.IsEnabled = tmpChangesEnabled ? true : false;
                    PrioControl.btnAI.IsEnabled = tmpChangesEnabled ? true : false;
                });
                // The cache is updated after the UI, so the next pass sees no change unless the
                // service value moves again.
                _isUserChangesEnabled = tmpChangesEnabled;
            }
        }

        
        /// <summary>
        /// Updates elements of UI other than actual screen content for detecting service state change, external mode changes, notifications
        /// </summary>
        private void generalUpdates()
        {
            // With no helper the pass does nothing. Otherwise it refreshes service status and
            // connectivity, syncs the prio mode, applies the user-changes lock, updates the Gaming
            // button and database events, then refreshes the prio and recommendations controls,
            // whichever tab is selected.
            if (this._helper == null)
                return;
                
            
            // The BWC state is read separately just below through isBWCEnabled.
            this._helper.CheckServiceStatus(false);      // used by toast updates
            _helper.checkConnectivity();

            // These checks only log; the UI reacts to the status through the tab controls' own
            // updates.
            if(!_helper.isServiceConnected())
                UIUtils.StaticLogger.logger.SendWarn("Service Disconnected ...");
            else
            {
                if (!_helper.isNetworkConnected())
                    UIUtils.StaticLogger.logger.SendWarn("Network Disconnected ...");

                if (!_helper.isBWCEnabled())
                    UIUtils.StaticLogger.logger.SendWarn("BWC disabled ...");
            }

            this.SetUpPrios();

            handleUserChangesSetting();      // Pick up changes to settings to disable the UI

            int hide;
            this.PrioControl.Dispatcher.Invoke(() =>
            {
                bool hideGames = _helper.HideGames(out hide);
                // Visibility is written only when it has to change, so an unchanged state causes
                // no layout work on each pass.
                if(hideGames && this.PrioControl.btnGaming.Visibility == Visibility.Visible)
                    this.PrioControl.btnGaming.Visibility = Visibility.Collapsed;
                else if (!hideGames && this.PrioControl.btnGaming.Visibility != Visibility.Visible)
                    this.PrioControl.btnGaming.Visibility = Visibility.Visible;

                // BZ-132707 - don't update events if app not visible as it returns 0 events
                // It may not be needed as it's in the backend in thread anyway but will avoid a risk of 0 events?
                if (_isactive)
                {
                    DateTime timeFilter;
                
                // Check - sometimes this seems to be null when we get here
                    if(this.PrioControl.btnUsageDay.IsChecked == true)
                        timeFilter = DateTime.UtcNow - new TimeSpan(1, 0, 0, 0);
                    else
                        timeFilter = DateTime.UtcNow - new TimeSpan(7, 0, 0, 0);
                    _helper.checkForDBEvents(timeFilter);       // Not dependent on screen visibility, required for live updating of toasts
                }
            });

            // Called directly on the loop thread, after the dispatcher block has finished.
            PrioControl.dataUpdate();
            RecomControl.dataUpdate();
        }

        /// <summary>
        /// Stops update thread
        /// </summary>
        private void StopThread()
        {
            // Only sets the flag, so the loop exits after its current delay ends, up to about 30 s
            // later while minimized.
            _cancelRequested = true;
        }

        // ***********************
        // ****** Model Access
        // ***********************

        // updates tiles to show latest status
        private void activatePrioMode(ServiceHelper.ModeID mode)
        {
            // usageNeedsUpdate is set before dataUpdate so that the redraw also reloads usage data
            // for the new mode.
            _helper.setMode(mode);

            this.PrioControl.usageNeedsUpdate = true;
            this.PrioControl.dataUpdate();
        }

        /// <summary>
        /// Only a stored value of exactly 1 counts as customized; any other value, or an exception
        /// while reading, returns false, and the exception is logged.
        /// </summary>
        private bool IsSettingsCustomized()
        {
            try
            {
                return (RegistryHelper.GetRegKeyValue<int>(@"SYSTEM\CurrentControlSet\Services\Intel Connectivity Network Service\Parameters", "SettingsCustomized", 0)) == 1 ? true : false;
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendError("IsSettingsCustomized - Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        ///  Force close of the window
        /// </summary>
        public void ForceWindowClose()
        {
            // The flag is set before Close so that Window_Closing takes the exit path and skips
            // the registry check. Unless the tray app asked for the close, it is asked to close
            // too; a fire-and-forget task checks 3 s later and terminates it if it is still
            // running, and this method returns without waiting.
            try
            {
                _isReallyClosing = true;
                // initiate the logic to close the application
                this.icmWindow.Dispatcher.Invoke(() =>
                {
                    this.icmWindow.Close();
                });
                
                if (!_isIpcClose)
                {
                    UIUtils.TrayAppManager.RequestTrayAppClose();
                    Task.Run(async () =>
                    {
                        await Task.Delay(TimeSpan.FromSeconds(3));
                        if (UIUtils.TrayAppManager.IsTrayAppRunning())
                        {
                            UIUtils.StaticLogger.logger.SendWarn("TrayApp still running after 3 seconds, forcing termination");
                            UIUtils.TrayAppManager.ForceTerminateTrayApp();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendWarn("Exception: "+ex.Message);
            }
        }

        /// <summary>
        /// Uses SettingsCustomized flag to drive whether window should be closed or hidden
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // With no forced close, the registry decides: customized means hide (cancel, minimize,
            // hide), otherwise exit. In the exit path the light-effect stopper thread is started
            // first and joined last, so the state save, loop stop, analytics cleanup and service
            // shutdown overlap with it.
            bool wasSettingsCustomized = false;

            if (!_isReallyClosing)
            {
                // Set whenever the registry was consulted, so it marks every close that did not
                // come from ForceWindowClose, whether that close ends in hiding or exiting.
                wasSettingsCustomized = true;   // Track if we're going to hide due to SettingsCustomized flag
                _isReallyClosing = !IsSettingsCustomized();
            }

            if (!_isReallyClosing)
            {
                // Minimizing before hiding lets ICMWindow_StateChanged stop the loop when toasts
                // are off, and lets the loop use the 30 s delay when they are on.
                e.Cancel = true;

                this.icmWindow.Dispatcher.Invoke(new Action(() =>
                {
                    this.icmWindow.WindowState = WindowState.Minimized;
                    this.icmWindow.Hide();
                }));

                UIUtils.StaticLogger.logger.SendVerbose("Window Hiding");
                ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(7, 9, 97);
            }
            else
            {
                Thread alririoEffectStopper = _helper.StopAlririoLightEffect();
                _recTable.SaveState();
                StopThread();

                AnalyticsHelper.Cleanup();
                _helper.ServiceShutdown();

                UIUtils.StaticLogger.logger.SendVerbose("Window Closing");
                e.Cancel = false;
                ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(7, 2, 97);

                _helper.cleanupHelper();

                // The null-conditional operator covers a null return from StopAlririoLightEffect.
                // The join blocks the closing handler until the effect thread ends.
                alririoEffectStopper?.Join();
            }

            // Re-open TrayApp after SettingsCustomized hide (serviceless mode)
            // Only for the hide path - actual app exit is handled by the IPC close message or normal close
            if (wasSettingsCustomized)
            {
                // Runs for every close not started by ForceWindowClose, so the tray app is brought
                // back after a user-initiated hide or exit.
                UIUtils.TrayAppManager.EnsureTrayAppRunning();
            }
        }

        /// <summary>
        /// On when activated, delays when done by tray app
        /// </summary>
        private void ICMWindow_Activated(object sender, EventArgs e)
        {
            // On an invalid platform the popup is modal and blocks inside the Invoke; after it is
            // dismissed the loop is stopped and the window is force-closed. Otherwise the window
            // is shown.
            if (this._helper != null && !this._helper.isValidPlatform())
            {
                UIUtils.StaticLogger.logger.SendWarn("Showing Invalid platform popup");
                try
                {
                    this.icmWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        PopUpWindow popup = new PopUpWindow(StringDB.ErrInvalidPlatform, this, null);
                        popup.ShowDialog();

                        // Stop all updates & operations
                        this.StopThread();

                        // close window again!
                        this.ForceWindowClose();
                    }));
                }
                catch (Exception ex)
                {
                    UIUtils.StaticLogger.logger.SendWarn("Exception: " + ex.Message);
                }
            }
            else
            {
                try
                {
                    this.icmWindow.Dispatcher.Invoke(new Action(() =>
                    {
                        this.icmWindow.Show();
                    }));
                }
                catch (Exception inv)
                {
                    UIUtils.StaticLogger.logger.SendWarn("Got exception Show()ing on Activated event " + inv.Message);
                }

                try
                {
                    this.icmWindow.Dispatcher.Invoke(() =>
                    {
                        this.icmWindow.Show();
                    });
                }
                catch (Exception inv)
                {
                    UIUtils.StaticLogger.logger.SendWarn("Got exception Show()ing on Activated event " + inv.Message);
                }
            }
        }

        
        private void fakeData()
        {
            this.icmWindow.Dispatcher.Invoke(() =>
            {
                _recTable.UpdateTable(new List<NotificationInfo>{
                    new NotificationInfo(NotificationType.notifyLegacyDriverDetected, StringDB.Rec_Adapter_GT_AP),
                    new NotificationInfo(NotificationType.notifyBetterAP, StringDB.Rec_BetterAP),
                    new NotificationInfo(NotificationType.notifyNotInternet, StringDB.Rec_NoInternet),
                    new NotificationInfo(NotificationType.notifyNotService, StringDB.ErrServiceDisconnected),
                    new NotificationInfo(NotificationType.notifyVPNInhibited, StringDB.ErrVPNInhibited),
                    new NotificationInfo(NotificationType.notifyNoRecommendation, StringDB.RecNoRecs),
                    new NotificationInfo(NotificationType.notifyCorpPolicy, StringDB.notificationCorp),
                    new NotificationInfo(NotificationType.notifyITDisabled, StringDB.notificationITDisabled),
                    new NotificationInfo(NotificationType.notifyNoMessage, StringDB.notificationNoMsgs)

                });

                PrioControl.fakeDataUpdate();
            });
        }

        /// <summary>
        /// Handles change in window state
        /// </summary>
        private void ICMWindow_StateChanged(object sender, EventArgs e)
        {
            // When the loop is stopped and the window becomes normal or maximized, it is marked as
            // opened and polling starts. When the loop is running and the window is minimized,
            // polling stops, but only if isToastEnabled does not return 1.
            this.icmWindow.Dispatcher.Invoke(() =>
            {
                //  stop thread when minimized (unless active for notifications
                if (_cancelRequested) // if thread stopped ...
                {
                    //start if window set to normal
                    if (icmWindow.WindowState == WindowState.Maximized || icmWindow.WindowState == WindowState.Normal)
                    {
                        _openedSinceIdle = true;
                        StartThread();
                    }
                }
                else
                    // stop started thread if window minimised, and not a toast "thread"
                    if ( icmWindow.WindowState == WindowState.Minimized 
                    && UIUtils.ServiceHelper.isToastEnabled() != 1 )
                     StopThread();
            });
        }

        /// <summary>
        /// Window brushes are recoloured in place, while the application-level colour keys are
        /// replaced with system colours or restored from backup keys. An exception is logged and
        /// the method still notifies UsageHelper and refreshes the tab icons.
        /// </summary>
        public void setHighContrast(bool isHighContrast)
        {
            try
            {
                if (isHighContrast)
                {
                    // Higher contrast version for prio title - black instead of blue
                    ((SolidColorBrush)this.Resources["MWWhiteIconBrush"]).Color = System.Windows.SystemColors.ControlTextColor;

                    // High contrast version for RECS only
                    ((SolidColorBrush)this.Resources["MWWarningBackgroundBrush"]).Color = System.Windows.SystemColors.HighlightColor;
                    ((SolidColorBrush)this.Resources["MWWarningForegroundBrush"]).Color = System.Windows.SystemColors.HighlightTextColor;

                    Application.Current.Resources["MWTabBkgrd"] = SystemColors.ControlColor;
                    Application.Current.Resources["MWTabFrgrd"] = SystemColors.ControlTextColor;
                    Application.Current.Resources["MWGradient_1"] = SystemColors.HighlightColor;
                    Application.Current.Resources["MWGradient_2"] = SystemColors.HighlightColor;

                    Application.Current.Resources["MWBackground_Selected"] = SystemColors.HighlightColor;
                    Application.Current.Resources["MWForeground_Selected"] = SystemColors.HighlightTextColor;
                    Application.Current.Resources["MWTabSelected"] = SystemColors.ControlTextColor;
                    Application.Current.Resources["MWTabUnselected"] = SystemColors.ControlTextColor;
                }
                else
                {

                    ((SolidColorBrush)this.Resources["MWWhiteIconBrush"]).Color = (Color)Application.Current.Resources["MWWhite"];

                    ((SolidColorBrush)this.Resources["MWWarningBackgroundBrush"]).Color = (Color)((Color)Application.Current.Resources["MWWarningBackground"]);
                    ((SolidColorBrush)this.Resources["MWWarningForegroundBrush"]).Color = SystemColors.WindowTextColor;

                    // Each restore key must exist in the application resources; the gradient
                    // backups use the suffix _bckp, and the others use _bkup.
                    Application.Current.Resources["MWTabBkgrd"] = (Color)Application.Current.Resources["MWTabBkgrd_bkup"];
                    Application.Current.Resources["MWTabFrgrd"] = (Color)Application.Current.Resources["MWTabFrgrd_bkup"];
                    Application.Current.Resources["MWGradient_1"] = (Color)Application.Current.Resources["MWGradient_1_bckp"];
                    Application.Current.Resources["MWGradient_2"] = (Color)Application.Current.Resources["MWGradient_2_bckp"];

                    Application.Current.Resources["MWBackground_Selected"] = (Color)Application.Current.Resources["MWBackground_Selected_bkup"];
                    Application.Current.Resources["MWForeground_Selected"] = (Color)Application.Current.Resources["MWForeground_Selected_bkup"];
                    Application.Current.Resources["MWTabSelected"] = (Color)Application.Current.Resources["MWTabSelected_bkup"];
                    Application.Current.Resources["MWTabUnselected"] = (Color)Application.Current.Resources["MWTabUnselected_bkup"];
                }
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendError("MainWindow - exception changing colors for high contrast " + ex.Message);
            }

            _usage.highContrastChanged(isHighContrast);

            // Refresh tab icon selection state
            TabControl_SelectionChanged(this, null);
        }

        private void _helper_HighContrastChanged(object sender, bool isHighContrast)
        {
            setHighContrast(isHighContrast);
        }
        private void _helper_UIThemeAutoChanged()
        {
            // Passes ColorThemeUnset to SetActiveUITheme whenever the helper reports an automatic
            // theme change.
            this._helper.SetActiveUITheme(UIUtils.SharedUIHelper.UIColorTheme.ColorThemeUnset);
        }

        private void _helper_UIModeChanged(object Sender, int ThemeInt)
        {
            ChangeTheme(ThemeInt);
        }

        private void ICMWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The telemetry call differs only in its last argument, which tells a visible window
            // apart from a hidden one.
            this.icmWindow.Dispatcher.Invoke(new Action(() =>
            {
                if (icmWindow.IsVisible == true)
                {
                    ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(6, 8, 51);
                }
                else
                {
                    ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(6, 8, 52);
                }
            }));
        }

        /// <summary>
        /// Relative URIs that are resolved against the application when the dictionary source is
        /// set.
        /// </summary>
        public void setupThemes()
        {
            lightTheme.Source = new Uri("Themes/LightTheme.xaml", UriKind.Relative);
            darkTheme.Source = new Uri("Themes/DarkTheme.xaml", UriKind.Relative);
        }

        public void ChangeTheme(int Themeindex)
        {
            // The index comes straight from the UIModeChanged event: 0 selects dark and 1 light.
            // Any other value makes the list indexer throw after Clear has already run, which
            // leaves no merged theme dictionary.
            Application.Current.Resources.MergedDictionaries.Clear();
            Application.Current.Resources.MergedDictionaries.Add(ThemeList[Themeindex]);
            _helper.UIModeChangedInvoke();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // The help button click only records telemetry here.
            ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(7, 3, 28);
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each icon brush whose position equals SelectedIndex gets MWTabSelected, and every
            // other one gets MWTabUnselected. For example, index 1 colours MWUsageIconBrush as
            // selected and the other four as unselected; an index of -1 leaves all five
            // unselected.
            for (int i=0; i < _listTabIndexToIconResource.Count; i++)
            {
                if(i == mainTabControl.SelectedIndex)
                {
                    ((SolidColorBrush)this.Resources[_listTabIndexToIconResource[i]]).Color = (Color)Application.Current.Resources["MWTabSelected"];
                }
                else
                {
                    ((SolidColorBrush)this.Resources[_listTabIndexToIconResource[i]]).Color = (Color)Application.Current.Resources["MWTabUnselected"];
                }
            }
        }

        /// <summary>
        /// Position in this list must match the tab order in the XAML, since
        /// TabControl_SelectionChanged pairs them by index.
        /// </summary>
        public List<string> _listTabIndexToIconResource = new List<string> { "MWPrioIconBrush",
                                                                              "MWUsageIconBrush",
                                                                              "MWNotificationsIconBrush",
                                                                              "MWSettingsIconBrush",
                                                                              "MWHelpIconBrush", };
        #region IPC Event Handlers
        
        /// <summary>
        /// On close, _isIpcClose is set first so that ForceWindowClose does not ask the sending
        /// tray app to close, and then the application shuts down. On restore, the window is
        /// restored and activated. Other names are ignored, and exceptions are logged with the
        /// message name.
        /// </summary>
        private void OnIpcMessageReceived(string messageName, IntPtr wParam, IntPtr lParam)
        {
            try
            {
                if (messageName == TRAYAPP_CLOSE)
                {
                    UIUtils.StaticLogger.logger.SendInfo("ICMWindow - Received IPC message to close application.");
                    _isIpcClose = true;

                    ForceWindowClose();
                    UIUtils.StaticLogger.logger.SendInfo("ICMWindow - Gracefully exited application, closing window.");
                    Application.Current.Shutdown();
                }
                else if (messageName == TRAYAPP_RESTORE)
                {
                    UIUtils.StaticLogger.logger.SendVerbose("ICMWindow - Received IPC message to restore application.");
                    UIUtils.SharedUIHelper.RestoreAndActivateWindow(this, "ICMWindow");
                }
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendError($"ICMWindow - Exception in OnIpcMessageReceived for message '{messageName}': {ex.Message}");
            }
        }
        
        #endregion
    }
}
