/*
 * Serves a WPF client as the bridge between the window layer and a network-management service,
 * reached through the base helper and a KAPSHelper instance. Setup runs in order:
 * InitializeMainWindow creates the light effect, then Initialize hooks system events and starts a
 * listener thread that follows two global named events and raises IsIdleChanged. Cleanup runs
 * through cleanupHelper. Most inputs, including KAPS events, error-flag changes, intelligence
 * events and link-rate checks, end up in newNotification. That method keeps the shared
 * notification list, rewriting text, pairing each clear notification with the entry it removes,
 * and showing a placeholder when the list is empty. The rest reads registry switches, runs
 * connection attempts behind a modal splash and forwards to base-class Bluetooth and startup
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.Timers;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Windows.Documents;
using System.Net.Sockets;
using Action = System.Action;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UIUtils;
using ZaldeLio;
using Zalrevia.Strings;
using System.Security.Principal;
using Windows.Devices.Bluetooth;
using System.Runtime.CompilerServices;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using System.Windows.Controls;
using Windows.Devices.WiFiDirect;
using Windows.Devices.Display.Core;
using Windows.ApplicationModel;
using System.Security.AccessControl;
using AnalyticsDataAccess;

namespace Zalrevia
{
    public partial class UIHelper : UIUtils.SharedUIHelper
    {
        /// <summary>
        /// Raised by SetActiveUITheme with the resolved skin value, so a SystemColors choice
        /// arrives as the Windows mode that is actually active, not as the stored enum value.
        /// </summary>
        public event UIModeHandler UIModeChanged;
        /// <summary>
        /// Raised from Initialize (only when high contrast is already on), from the
        /// SystemParameters property handler and from UIModeChangedInvoke; the argument is always
        /// the freshly read SystemParameters.HighContrast.
        /// </summary>
        public event HighContrastHandler HighContrastChanged;
        /// <summary>
        /// Raised from the listener thread, not from the UI thread, so handlers that touch WPF
        /// elements must marshal through a dispatcher themselves.
        /// </summary>
        public event IdleChangedHandler IsIdleChanged;
        public event ConnectProgressUpdateDel ConnectProgressUpdate;

        /// <summary>
        /// newNotification indexes PhyToString directly with the adapter's and the AP's PHY values,
        /// so a PhyType without an entry here would throw KeyNotFoundException there; N through BE
        /// map to localized strings, older PHYs to fixed names.
        /// </summary>
        static UIHelper()
        {
            PhyToString = new Dictionary<PhyType, string>()
            {
                [PhyType.UNDEFINED] = "Unknown",
                [PhyType.A] = "802.11A",
                [PhyType.B] = "802.11B",
                [PhyType.G] = "802.11G",
                [PhyType.N] = StringDB.wifi4,
                [PhyType.AC] = StringDB.wifi5,
                [PhyType.AX] = StringDB.wifi6,
                [PhyType.BE] = StringDB.wifi7
            };
        }

        /// <summary>
        /// Both constructors set up identical state and differ only in whether the base helper
        /// receives a service instance.
        /// </summary>
        public UIHelper()
        {
            kaps = new KAPSHelper();
            _prev_DIFF_SSID_Gateway = "";
            // -1 is the "not read yet" marker that isApp_EnableShowHashedBSSID checks before going
            // to the registry; 0 and 1 are taken as cached answers.
            _nEnableShowBSSID = -1;
            // The Error type of this placeholder matters: newNotification drops every non-matching
            // Error-type entry when it rebuilds the list, so the placeholder disappears as soon as
            // a real notification is kept.
            _noRecs = new NotificationInfo(NotificationType.NotificationTypeError, StringDB.RecNoRecs, null, null, 0);

            // AutoReset means one Set wakes exactly one WaitAny in the listener and then clears
            // itself; a Set made while nothing waits stays signalled until the next wait consumes
            // it.
            QuitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        }
        /// <summary>
        /// Same initialization as the parameterless constructor, with the service handed to
        /// SharedUIHelper.
        /// </summary>
        public UIHelper(IKillerNetworkService killerNetworkService) : base(killerNetworkService)
        {
            kaps = new KAPSHelper();
            _prev_DIFF_SSID_Gateway = "";
            _nEnableShowBSSID = -1;
            _noRecs = new NotificationInfo(NotificationType.NotificationTypeError, StringDB.RecNoRecs, null, null, 0);

            QuitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        }
        /// <summary>
        /// The light effect receives this helper before Initialize wires up events, so it exists
        /// before any theme or notification event can be raised.
        /// </summary>
        public void InitializeMainWindow()
        {
            _alririoLightEffect = new AlririoLightEffect();
            _alririoLightEffect.Initialize(this, App.BootState);
            Initialize();
        }
        /// <summary>
        /// Each call adds the event handlers again and starts another listener thread, so a second
        /// call doubles every handler invocation. CheckServiceStatus runs before the KAPS
        /// subscription.
        /// </summary>
        public void Initialize()
        {
            this.SBVersionMismatch += VersionMismatch;
            CheckServiceStatus(false);
            kaps.KAPSEvent += Kaps_KAPSEvent;
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;

            // The cached flag is set before the optional raise; an inactive high-contrast state
            // raises nothing at startup.
            _isHighContrast = SystemParameters.HighContrast;
            if (_isHighContrast)
            {
                HighContrastChanged?.Invoke(this, _isHighContrast);
            }

            startListenerThread();
        }

        /// <summary>
        /// The outer loop polls every 30 seconds until the service is connected and both global
        /// events can be opened. After that it stays in the inner loop, alternating between waiting
        /// for RN_Idle and waiting for RN_Active, until a stop is requested. The "Global\\" prefix
        /// names the kernel objects in the session-wide namespace, so they are shared with the
        /// service process.
        /// </summary>
        private void startListenerThread()
        {
            // Cleared here so that a start after stopListenerThread runs the loop again instead of
            // exiting at once.
            _cancelThreadRequested = false;
            // The delegate is async, so the started thread itself finishes at the first awaited
            // Task.Delay, and the loop continues on thread-pool threads from then on.
            _listenerThread = new Thread(async () =>
            {
                StaticLogger.logger.SendVerbose("Beginning of Listener Thread");
                while (!_cancelThreadRequested)
                {
                    if (isServiceConnected())
                    {
                        try
                        {
                            // TryOpenExisting returns false instead of throwing when no event with
                            // this name exists yet, which leads to the warning and a 30-second
                            // retry below.
                            if (EventWaitHandle.TryOpenExisting("Global\\RN_Idle", out EventWaitHandle idle))
                            {
                                if (EventWaitHandle.TryOpenExisting("Global\\RN_Active", out EventWaitHandle active))
                                {
                                    // Once both handles are open the thread never goes back to the
                                    // outer loop; only _cancelThreadRequested or an exception ends
                                    // this loop.
                                    while (!_cancelThreadRequested)
                                    {
                                        // WaitAny returns the index of the signalled handle: 0
                                        // means RN_Idle fired, and 1 means QuitHandle was set by
                                        // stopListenerThread, after which the while condition sees
                                        // the cancel flag and exits.
                                        if (WaitHandle.WaitAny(new WaitHandle[] { idle, QuitHandle }) == 0)
                                        {
                                            StaticLogger.logger.SendInfo("IDLE global event - stopping update thread and waiting for ACTIVE");
                                            bIsIdle = true;
                                            IsIdleChanged?.Invoke(this, bIsIdle);

                                            // If QuitHandle wins this second wait, bIsIdle stays
                                            // true and no "active" notification is raised before
                                            // the thread ends.
                                            if (WaitHandle.WaitAny(new WaitHandle[] { active, QuitHandle }) == 0)
                                            {
                                                StaticLogger.logger.SendInfo("ACTIVE global event - starting update thread and waiting for IDLE");
                                                bIsIdle = false;
                                                IsIdleChanged?.Invoke(this, bIsIdle);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    StaticLogger.logger.SendWarn("failed to open Global\\RN_Active");
                                    await Task.Delay(30000);
                                }
                            }
                            else
                            {
                                StaticLogger.logger.SendWarn("failed to open Global\\RN_Idle");
                                await Task.Delay(30000);
                            }
                        }
                        catch (ThreadInterruptedException ex)
                        {
                            // ThreadInterruptedException comes from Thread.Interrupt on a blocked
                            // wait; it ends the loop for good instead of retrying.
                            StaticLogger.logger.SendError("Listener thread interrupted, stopping thread - " + ex.Message);
                            _cancelThreadRequested = true;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure restarts the outer loop after the delay, which
                            // reopens both named events from scratch.
                            StaticLogger.logger.SendError("Error during listener thread - " + ex.Message);
                            await Task.Delay(30000); //wait a while to prevent a runaway hang, then restart thread
                        }
                    }
                    else
                    {
                        //Wait a while before checking to see if service is available again
                        await Task.Delay(30000);
                    }
                }
                StaticLogger.logger.SendVerbose("end of Listener Thread");
            });
            // As a background thread it does not keep the process alive at shutdown even if it is
            // still blocked in WaitAny.
            _listenerThread.IsBackground = true;
            _listenerThread.SetApartmentState(ApartmentState.STA);
            _listenerThread.Start();
        }

        /// <summary>
        /// The flag alone would not wake a thread blocked in WaitAny, so QuitHandle is set as well;
        /// a thread sleeping in a 30-second delay notices the flag only when that delay ends.
        /// </summary>
        private void stopListenerThread()
        {
            StaticLogger.logger.SendVerbose("Stopping listener thread");
            _cancelThreadRequested = true;
            QuitHandle.Set();
        }

        /// <summary>
        /// Public shutdown entry point; it only stops the listener and leaves the system-event
        /// subscriptions in place.
        /// </summary>
        public void cleanupHelper()
        {
            stopListenerThread();
        }

        /// <summary>
        /// StaticPropertyChanged fires for every SystemParameters property, so the name filter
        /// keeps unrelated changes from raising HighContrastChanged.
        /// </summary>
        private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HighContrast")
            {
                _isHighContrast = SystemParameters.HighContrast;
                StaticLogger.logger.SendVerbose("High Contrast Changed - " + _isHighContrast.ToString());
                HighContrastChanged?.Invoke(this, _isHighContrast);
            }
        }
        /// <summary>
        /// Dispatcher.Invoke is synchronous and ShowDialog blocks inside it, so the caller waits
        /// until the splash closes, which is at most about 7 seconds unless the user closes it
        /// sooner.
        /// </summary>
        public void ShowConnectingSplash()
        {
            // Running on the application dispatcher lets this method be called from any thread
            // while the window is still created on the UI thread.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ConnectingWindow splash = new ConnectingWindow();
                splash.Owner = Application.Current.MainWindow;
                splash.SetMessage(StringDB.Connecting);
                // show splash for max of 7 seconds
                var timer = new System.Timers.Timer(7000);
                // System.Timers.Timer raises Elapsed on a thread-pool thread, so the timer is
                // stopped and disposed first and the window is closed through its own dispatcher.
                timer.Elapsed += delegate
                {
                    timer.Stop();
                    timer.Dispose();
                    splash.Dispatcher.Invoke(new Action(() =>
                    {
                        // The visibility check skips Close when the dialog has already been
                        // dismissed before the 7000 ms elapsed.
                        if (splash.IsVisible)
                        {
                            splash.Close();
                        }
                    }));
                };
                timer.Start();
                // ShowDialog returns only after the timer callback or the user closes the window,
                // which is also when the outer Invoke returns.
                splash.ShowDialog();
            }));
        }

        /// <summary>
        /// The raw enum value is persisted through the base helper before any resolution, so a
        /// saved SystemColors choice stays SystemColors; only the event receives the resolved mode.
        /// </summary>
        public void SetActiveUITheme(UIColorTheme Theme)
        {
            StaticLogger.logger.SendVerbose(string.Format("SetActiveUITheme {0}", Theme));
            int interfaceMode = (int)Theme;
            base.SetUISkinConfigAttribute(interfaceMode);

            //system value, determine which on is active and provide that value as the RNUI skin
            if (Theme == UIColorTheme.SystemColors)
            {
                //make corrections for WIC modes that don't align WIC API to RNUI
                interfaceMode = UIUtils.SharedUIHelper.CheckWindowsUIMode(UIColorTheme.LightMode);
            }

            // For every theme except SystemColors the event value equals the persisted value; for
            // SystemColors it is whatever CheckWindowsUIMode returned.
            UIModeChanged?.Invoke(this, interfaceMode);
        }

        /// <summary>
        /// Re-reads the system setting and raises HighContrastChanged even when the value has not
        /// changed, so listeners can be brought into step on demand.
        /// </summary>
        public void UIModeChangedInvoke()
        {
            _isHighContrast = SystemParameters.HighContrast;
            HighContrastChanged?.Invoke(this, _isHighContrast);
        }

        /// <summary>
        /// Reads the live system value and neither updates _isHighContrast nor raises an event.
        /// </summary>
        public bool isHighContrast()
        {
            return SystemParameters.HighContrast;
        }

        private void Kaps_KAPSEvent(object sender, NotificationInfo ni)
        {
            newNotification(ni);
        }
        /// <summary>
        /// Returns true for any non-zero PlatformValid value. A missing key or value reads as 0. An
        /// exception, including an InvalidCastException from a value that is not a DWORD, is logged
        /// and also yields false.
        /// </summary>
        public bool isValidPlatform()
        {
            int value = 0;
            try
            {
                // The registry readers below follow the same pattern: open under HKLM, read with a
                // default, cast to int and catch everything.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\Connectivity");
                if (key != null)
                {
                    value = (int)key.GetValue("PlatformValid", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for PlatformValid " + e.Message);
            }
            if (value != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Only bit 0x02 of Intel_HWConfig is tested: a value of 3 gives true, while 1 or 4 gives
        /// false.
        /// </summary>
        public bool isDoubleConnectHW()
        {
            int value = 0;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\Connectivity");
                if (key != null)
                {
                    value = (int)key.GetValue("Intel_HWConfig", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for Intel_HWConfig " + e.Message);
            }
            if ((value & 0x02) == 0x02)
                return true;
            return false;
        }

        /// <summary>
        /// The test is value &gt; 0, so a DWORD of 0xFFFFFFFF, which the registry API returns as
        /// the int -1, counts as not disabled.
        /// </summary>
        public bool isNormalizingDisabled()
        {
            int value = 0;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\ICPS");
                if (key != null)
                {
                    value = (int)key.GetValue("App_DisableNormalization", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for PlatformValid " + e.Message);
            }
            if (value > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Same positive-value rule as isNormalizingDisabled, applied to App_VR_test under the ICPS
        /// key.
        /// </summary>
        public bool isVRTestEnabled()
        {
            int value = 0;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\ICPS");
                if (key != null)
                {
                    value = (int)key.GetValue("App_VR_test", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for App_VR_test " + e.Message);
            }
            if (value > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Reads the Windows Connection Manager group-policy value fMinimizeConnections.
        /// </summary>
        public bool isMultiInterfaceDisabled()
        {
            int value = 0;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Policies\Microsoft\Windows\WcmSvc\GroupPolicy");
                if (key != null)
                {
                    value = (int)key.GetValue("fMinimizeConnections", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for isMultiInterfaceDisabled " + e.Message);
            }
            // Only exactly 1 counts; other non-zero policy values such as 2 or 3 return false
            // here.
            if (value == 1)
                return true;
            return false;
        }

        /// <summary>
        /// Returns true only when App_EnableShowHashedBSSID is exactly 1; missing or unreadable
        /// values give false.
        /// </summary>
        public bool isApp_EnableShowHashedBSSID()
        {
            // Any value other than -1 in _nEnableShowBSSID is used as the answer without reading
            // the registry: 1 yields true, and anything else yields false.
            if (_nEnableShowBSSID != -1)
                return _nEnableShowBSSID == 1 ? true : false;

            int value = 0;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\ICPS");
                if (key != null)
                {
                    value = (int)key.GetValue("App_EnableShowHashedBSSID", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for isMultiInterfaceDisabled " + e.Message);
            }
            if (value == 1)
                return true;
            return false;
        }
        /// <summary>
        /// Each flag gets two independent checks: a set-to-clear transition posts the matching
        /// "restored" notification, and a flag that is still set posts its problem notification on
        /// every call. Repeats are absorbed by newNotification, which updates an existing matching
        /// entry instead of adding a duplicate. The restored types are not kept themselves; they
        /// only remove their counterpart. For example, going from SERVICE_DISCONNECTED to no flags
        /// posts ServiceReconnected, and that drops the ServiceDisconnected entry and leaves
        /// nothing of its own.
        /// </summary>
        public void updateErrorFlags(Errors oldflags, Errors newflags)
        {
            // The clear check runs before the set check for each flag, so when a flag stays set
            // the problem notification is the last one posted for it.
            if (oldflags.HasFlag(Errors.WWAN_ALWAYS) && !newflags.HasFlag(Errors.WWAN_ALWAYS))
                newNotification(new NotificationInfo(NotificationType.NotificationTypeGoodRecInactiveHasInternet));
            
            if (newflags.HasFlag(Errors.WWAN_ALWAYS))
                newNotification(new NotificationInfo(NotificationType.NotificationTypeBadRecInactiveHasInternet, StringDB.CellAlways));

            if (oldflags.HasFlag(Errors.SERVICE_DISCONNECTED) && !newflags.HasFlag(Errors.SERVICE_DISCONNECTED))
                newNotification(new NotificationInfo(NotificationType.NotificationTypeServiceReconnected));

            if (newflags.HasFlag(Errors.SERVICE_DISCONNECTED))
                newNotification(new NotificationInfo(NotificationType.NotificationTypeServiceDisconnected, StringDB.ErrServiceDisconnected));

            if (oldflags.HasFlag(Errors.VPN_INHIBITED) && !newflags.HasFlag(Errors.VPN_INHIBITED))
                newNotification(new NotificationInfo(NotificationType.NotificationTypeVPNRestored));

            if (newflags.HasFlag(Errors.VPN_INHIBITED))
                newNotification(new NotificationInfo(NotificationType.NotificationTypeVPNInhibited, StringDB.ErrVPNInhibited));

            if (oldflags.HasFlag(Errors.NETWORK_DISCONNECTED) && !newflags.HasFlag(Errors.NETWORK_DISCONNECTED))
                newNotification(new NotificationInfo(NotificationType.NotificationTypeNetworkReconnected));

            if (newflags.HasFlag(Errors.NETWORK_DISCONNECTED))
                newNotification(new NotificationInfo(NotificationType.NotificationTypeNetworkDisconnected));
        }
        /// <summary>
        /// Builds a diagnostic string of starred fragments; 0 returns an empty string.
        /// </summary>
        public string getErrorMsg(Errors flags)
        {
            string msg = "";
            if (flags == 0)
                return msg;
            // SERVICE_DISCONNECTED hides the network and BWC fragments, and KAPS_DISCONNECTED
            // below hides the Wi-Fi and VPN ones. For example, NETWORK_DISCONNECTED |
            // KAPS_DISCONNECTED | WIFI_DISABLED yields " *Network Disconnected*  *KAPS
            // Disconnected*", with a double space because the first fragment carries a trailing
            // space.
            if (flags.HasFlag(Errors.SERVICE_DISCONNECTED))
            {
                msg += " *Service Disconnected*";
            }
            else
            {
                if (flags.HasFlag(Errors.NETWORK_DISCONNECTED))
                    msg += " *Network Disconnected* ";
                if (flags.HasFlag(Errors.BWC_DISABLED))
                    msg += " *BWC Disabled*";
            }
            if(flags.HasFlag(Errors.KAPS_DISCONNECTED))
            {
                msg += " *KAPS Disconnected*";
            }
            else
            {
                if (flags.HasFlag(Errors.WIFI_DISABLED))
                    msg += " *WIFI Disabled*";
                if (flags.HasFlag(Errors.WIFI_MISSING))
                    msg += " *WIFI Interface Missing*";
                if (flags.HasFlag(Errors.VPN_INHIBITED))
                    msg += " *VPN Inhibited*";
            }
            if (flags.HasFlag(Errors.INVALID_PLATFORM))
                msg += " *Invalid Platform*";
            return msg;
        }

        /// <summary>
        /// A major-version difference between the SDK and the service is only logged; nothing else
        /// changes.
        /// </summary>
        private void VersionMismatch(object sender, int sbVersionMajor, int serviceVersionMajor)
        {
            StaticLogger.logger.SendWarn("Version mismatch - sdk version " + sbVersionMajor + " service version " + serviceVersionMajor);
        }

        /// <summary>
        /// The method works in three phases. A switch on the type rewrites the text and decides
        /// whether the new entry may be kept. A scan of the current list then either updates a
        /// matching entry in place and returns, or copies every surviving non-Error entry into a
        /// new list, skipping those that the new notification clears. Finally the new entry is
        /// appended if it may be kept, and the placeholder is inserted when the result is empty.
        /// </summary>
        public void newNotification(NotificationInfo newni)
        {
            // A null argument empties the list without adding the _noRecs placeholder, so the list
            // stays empty until the next notification arrives.
            if (newni == null)
            {
                //Allow the null passthru to clear the current list of notifications
                notificationList.Clear();
                return;
            }
            // Starts as true, so types whose case only sets text (Interference, VPNInhibited,
            // ServiceDisconnected, BadRecBSSLOAD, BadRecRSSI) are kept without setting it again.
            bool bCanKeep = true;
            var revisedNotificationList = new List<NotificationInfo>();

            // Any type not named here reaches default and is not kept; these are mostly the clear
            // and restored types, which exist only to remove their counterpart in the scan below.
            switch (newni.type)
            {
                case NotificationType.NotificationTypeSuggest:
                    // A suggestion is dropped while connected to a corporate AP; an existing
                    // matching suggestion can still be updated in the scan.
                    if (kaps.isCorpAP())
                        bCanKeep = false;
                    else
                    {
                        // %1 becomes the adapter's PHY name and %2 the AP's highest PHY name; an
                        // AX adapter and an AC access point, for example, give the wifi6 and wifi5
                        // strings.
                        newni.notificationStr = StringDB.Rec_Adapter_GT_AP.Replace("%1", PhyToString[kaps.adapter_phy]);
                        newni.notificationStr = newni.notificationStr.Replace("%2", PhyToString[newni.apinfo.highestPhy]);
                    }
                    break;
                case NotificationType.NotificationTypeSuggestOptimalOrLVI:
                    bCanKeep = false;
                    break;
                case NotificationType.NotificationTypeSuggestClear:
                    _prevSuggestion = null;
                    bCanKeep = false;
                    break;
                case NotificationType.NotificationTypeSuggestApAvailable:
                    // The incoming text is used only as a non-empty check and is then replaced by
                    // the localized "better AP" text holding the SSID; the suggestion is discarded
                    // when no AP is connected.
                    if (newni.notificationStr == "" || kaps.GetConnectedAP() == null)
                        bCanKeep = false;
                    else
                    {
                        newni.notificationStr = StringDB.Rec_BetterAP.Replace("%1", newni.apinfo.SSID);
                        // _prevSuggestion holds the last suggested BSSID, so the same AP posted
                        // twice raises one popup; a SuggestClear resets it and allows the popup
                        // again.
                        if(_prevSuggestion == null || _prevSuggestion != newni.apinfo.BSSID)
                        {
                            newSuggestedAP(newni.apinfo, newni.notificationStr);
                        }
                        _prevSuggestion = newni.apinfo.BSSID;
                    }
                    break;
                case NotificationType.NotificationTypeInterference:
                    newni.notificationStr = StringDB.RecWifiInterference;
                    break;
                case NotificationType.NotificationTypeVPNInhibited:
                    newni.notificationStr = StringDB.ErrVPNInhibited;
                    break;
                case NotificationType.NotificationTypeServiceDisconnected:
                    newni.notificationStr = StringDB.ErrServiceDisconnected;
                    break;
                case NotificationType.NotificationTypeBadRecBSSLOAD:
                    newni.notificationStr = StringDB.ErrLowBSSLOAD;
                    break;
                case NotificationType.NotificationTypeBadRecRSSI:
                    newni.notificationStr = StringDB.ErrLowSignalQuality;
                    break;
                case NotificationType.NotificationTypeBadRecActiveDegraded:
                case NotificationType.NotificationTypeVPNInhibitionHint:
                case NotificationType.NotificationTypeBadRecChannelCongestion:
                case NotificationType.NotificationTypeBadRecInactiveHasInternet:
                case NotificationType.NotificationTypeRec_Interference_Roam:
                case NotificationType.NotificationTypePriority1Detected:
                case NotificationType.NotificationTypeStreamDetected:
                case NotificationType.NotificationTypeDownloadDetected:
                case NotificationType.NotificationTypeAIDetected:
                case NotificationType.NotificationTypeWifiBadMoved:
                case NotificationType.NotificationTypeBluetoothNoAudio:
                case NotificationType.NotificationTypeBetterAP:
                case NotificationType.NotificationTypeBetterAPVoice:
                    bCanKeep = true;
                    break;
                // These types are never appended; a NetworkDisconnected still removes a
                // NetworkReconnected entry in the scan below.
                case NotificationType.NotificationTypeNetworkDisconnected:
                case NotificationType.NotificationTypePoorWifiGeneral:
                    bCanKeep = false;
                    break;
                default:
                    bCanKeep = false;
                    break;
             }

            // The early return inside this loop happens before notificationList is replaced, so a
            // matching update leaves the list object and the order of the other entries untouched,
            // and bCanKeep is ignored on that path.
            foreach (NotificationInfo oldni in notificationList)
            {
                //Update existing if it is already in the list
                if (NotificationInfo.isSameAs(newni, oldni))
                {
                    // The AP info counts as changed only when both sides carry it and the BSSIDs
                    // differ; the text and the occurrence count are always copied over.
                    bool bApInfoChanged = oldni.apinfo != null && newni.apinfo != null && oldni.apinfo.BSSID != newni.apinfo.BSSID;
                    oldni.notificationStr = newni.notificationStr;
                    oldni.numOccurances = newni.numOccurances;
                    if (bApInfoChanged)
                        oldni.apinfo = newni.apinfo;
                    // The switch above has already stored this notification's BSSID in
                    // _prevSuggestion, so this path does not raise a second popup for the same
                    // call.
                    if (bApInfoChanged && newni.type == NotificationType.NotificationTypeSuggestApAvailable && !string.IsNullOrEmpty(newni.notificationStr) && kaps.GetConnectedAP() != null)
                    {
                        if (_prevSuggestion == null || _prevSuggestion != newni.apinfo.BSSID)
                            newSuggestedAP(newni.apinfo, newni.notificationStr);
                        _prevSuggestion = newni.apinfo.BSSID;
                    }
                    return;
                }
                else if (oldni.type != NotificationType.NotificationTypeError)
                {
                    // Error-type entries that do not match fail the surrounding test and are not
                    // copied, which removes the _noRecs placeholder. For the other entries, each
                    // condition below names a new type and the old type it clears.
                    if (newni.type == NotificationType.NotificationTypeGoodRecActiveDegraded && oldni.type == NotificationType.NotificationTypeBadRecActiveDegraded)
                        continue;
                    if (newni.type == NotificationType.NotificationTypeNetworkReconnected && oldni.type == NotificationType.NotificationTypeNetworkDisconnected)
                        continue;
                    if (newni.type == NotificationType.NotificationTypeNetworkDisconnected && oldni.type == NotificationType.NotificationTypeNetworkReconnected)
                        continue;

                    // A GoodRecActive removes only a SuggestApAvailable for the same BSSID and
                    // skips the pair list below; it reads newni.apinfo.BSSID, so it needs AP info
                    // whenever such a suggestion with AP info is present.
                    if (newni.type == NotificationType.NotificationTypeGoodRecActive || newni.type == NotificationType.NotificationTypeGoodRecSystemWide)
                    {
                        if (newni.type == NotificationType.NotificationTypeGoodRecActive && oldni.type == NotificationType.NotificationTypeSuggestApAvailable
                            && oldni.apinfo != null && oldni.apinfo.BSSID == newni.apinfo.BSSID)
                            continue;
                    }
                    else if (newni.type == NotificationType.NotificationTypeSuggestApAvailable && (oldni.type == NotificationType.NotificationTypeSuggestClear || oldni.type == NotificationType.NotificationTypeSuggestApAvailable)
                        || newni.type == NotificationType.NotificationTypeSuggestClear && oldni.type == NotificationType.NotificationTypeSuggestApAvailable
                        || newni.type == NotificationType.NotificationTypeVPNRestored && oldni.type == NotificationType.NotificationTypeVPNInhibited
                        || newni.type == NotificationType.NotificationTypeServiceReconnected && oldni.type == NotificationType.NotificationTypeServiceDisconnected
                        || newni.type == NotificationType.NotificationTypePoorWifiGeneralClear && oldni.type == NotificationType.NotificationTypePoorWifiGeneral
                        || newni.type == NotificationType.NotificationTypeGoodRecInactiveBadInternet && (oldni.type == NotificationType.NotificationTypeSuggest || oldni.type == NotificationType.NotificationTypeSuggestOptimalOrLVI)
                        || newni.type == NotificationType.NotificationTypeGoodRecInactiveHasInternet && oldni.type == NotificationType.NotificationTypeBadRecInactiveHasInternet
                        || newni.type == NotificationType.NotificationTypeGoodRecBSSLOAD && oldni.type == NotificationType.NotificationTypeBadRecBSSLOAD
                        || newni.type == NotificationType.NotificationTypeBadRecRSSIClear && oldni.type == NotificationType.NotificationTypeBadRecRSSI
                        || newni.type == NotificationType.NotificationTypePriority1Detected_Clear && oldni.type == NotificationType.NotificationTypePriority1Detected
                        || newni.type == NotificationType.NotificationTypeStreamDetected_Clear && oldni.type == NotificationType.NotificationTypeStreamDetected
                        || newni.type == NotificationType.NotificationTypeDownloadDetected_Clear && oldni.type == NotificationType.NotificationTypeDownloadDetected
                        || newni.type == NotificationType.NotificationTypeAIDetected_Clear && oldni.type == NotificationType.NotificationTypeAIDetected
                        || newni.type == NotificationType.NotificationTypeEventRemoval && oldni.type == NotificationType.NotificationTypeWifiBadMoved
                        || newni.type == NotificationType.NotificationTypeRecInterference_Clear && oldni.type == NotificationType.NotificationTypeRec_Interference_Roam
                        || newni.type == NotificationType.NotificationTypeBluetoothNoAudio_Clear && oldni.type == NotificationType.NotificationTypeBluetoothNoAudio
                        || newni.type == NotificationType.NotificationTypeBetterAP_Clear && oldni.type == NotificationType.NotificationTypeBetterAP
                        || newni.type == NotificationType.NotificationTypeBetterAPVoice_Clear && oldni.type == NotificationType.NotificationTypeBetterAPVoice
                        )
                        continue;
                    revisedNotificationList.Add(oldni);
                }
            }
            //Add new item
            if(bCanKeep)
                revisedNotificationList.Add(newni);
            // Replacing the reference rather than editing the old list means a caller still
            // holding the previous list keeps its old contents.
            notificationList = revisedNotificationList;
            // The list is never left empty after this phase, because the Error-type placeholder
            // fills it.
            if (notificationList.Count == 0)
                notificationList.Add(_noRecs);
        }

        public ServiceHelper.MyMultiInterfaceMode getMultiInterfaceMode() { return base.getMultiInterfaceMode(); }

        /// <summary>
        /// A toast is shown only when toasts are enabled (exactly 1), auto-connect is off and the
        /// BSSID is not in the HiddenPopUps list.
        /// </summary>
        private void newSuggestedAP(APInfo info, string msg)
        {
            int toastAllowed = ServiceHelper.isToastEnabled();
            if (toastAllowed == 1 && !kaps.getAutoConnect())
            {
                // HiddenPopUps is a JSON array of BSSIDs that is re-read on every call, so changes
                // to the config take effect for the next suggestion; a null result becomes an
                // empty list.
                _hiddenAPPopupBSSIDs = JsonConvert.DeserializeObject<List<string>>(ServiceHelper.GetConfigAttributeString("HiddenPopUps", ""));
                if (_hiddenAPPopupBSSIDs == null)
                    _hiddenAPPopupBSSIDs = new List<string>();

                // The BSSID match is exact and case-sensitive, because List<string>.Contains uses
                // the default string equality.
                if (!_hiddenAPPopupBSSIDs.Contains(info.BSSID))
                {
                    StaticLogger.logger.SendInfo("***SENDING POPUP for " + info.BSSID + " " + info.SSID + " ***");
                    ToastHelper.ShowAPToast(msg, info.BSSID);
                }
                else
                {
                    StaticLogger.logger.SendInfo("***Skipping popup for " + info.BSSID + " because it is in the hidden list " + _hiddenAPPopupBSSIDs.ToString());
                }
            }
        }

        /// <summary>
        /// Posts NetworkReconnected once per disconnected-to-connected transition. The wired and
        /// wireless flags are updated only while connected, so after an early return they keep
        /// their last values.
        /// </summary>
        public void checkConnectivity()
        {
            if (!isNetworkConnected())
            {
                _previousconnected = false;
                return;
            }

            // _previousconnected turns false on any check that finds no network, so a later check
            // that finds the network again posts exactly one reconnect.
            if (!_previousconnected)
            {
                StaticLogger.logger.SendVerbose("Network Restored");
                newNotification(new NotificationInfo(NotificationType.NotificationTypeNetworkReconnected));
                _previousconnected = true;
            }
            // Both flags are computed over all connected interfaces, so a machine with Ethernet
            // and Wi-Fi both up sets both to true.
            bool bEthernetConnected = false;
            bool bWirelessConnected = false;
            foreach (INetworkInterfaceInfo ni in getInterfaceList())
            {
                if (ni.Connected)
                {
                    if (ni.IsWired()) bEthernetConnected = true;
                    if (ni.IsWireless()) bWirelessConnected = true;
                }
            }
            this.bWiredConnected = bEthernetConnected;
            this.bWirelessConnected = bWirelessConnected;
        }

        /// <summary>
        /// getCatList runs first and its result is discarded. The value returned by
        /// getSavedCategoryMode is compared with its out value, and when they differ the returned
        /// value is applied through setMode before being returned.
        /// </summary>
        public ServiceHelper.ModeID getCurrentCatMode()
        {
            getCatList();
            ServiceHelper.ModeID mode = default;
            ServiceHelper.ModeID val = getSavedCategoryMode(out mode);
            if (mode != val)
            {
                setMode(val);
            }
            return val;
        }
        /// <summary>
        /// Must be called on the UI thread, because it creates and shows a window. It blocks in
        /// ShowDialog until the worker thread closes the splash or the user does. A null apData
        /// does nothing.
        /// </summary>
        public void ConnectToApInfo(APInfo apData)
        {
            if (apData != null)
            {
                //create and initialize splash
                ConnectingWindow splash = new ConnectingWindow();
                // Setting the owner makes the dialog modal to the main window, which is activated
                // again once the dialog returns.
                splash.Owner = Application.Current.MainWindow;
                //unlike the simple splash below, this one needs to remain open until the connection status resolves or user cancels
                Thread connectThread = new Thread(() =>
                {
                    // currentlyAttemptingConnect is true from here until the worker ends, whether
                    // the connect call threw or the polling loop finished.
                    currentlyAttemptingConnect = true;
                    //call KAPS to connect to the ap
                    try
                    {
                        StaticLogger.logger.SendVerbose("ConnectToApInfo: calling kaps.ConnectToAP");
                        // The return value is only logged; the result of the attempt is taken from
                        // the getConnectStatus polling below.
                        bool rc = kaps.ConnectToAP(apData);
                        StaticLogger.logger.SendVerbose(string.Format("ConnectToApInfo: returned from kaps.ConnectToAP, rc={0}", rc));
                    }
                    catch (Exception e)
                    {
                        StaticLogger.logger.SendError("Exception calling kaps ConnectToAP - " + e.Message);
                        // If ConnectToAP throws, the thread resets currentlyAttemptingConnect,
                        // closes the splash and returns here without running the status loop.
                        currentlyAttemptingConnect = false;
                        // Closing through the application dispatcher ends the ShowDialog on the UI
                        // thread, which then returns from ConnectToApInfo.
                        try
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                splash.Close();
                            }));
                        }
                        catch (Exception ex)
                        {
                            StaticLogger.logger.SendWarn("Exception: " + ex.Message);
                        }
                        return;
                    }

                    //The prompter may already be open and if just asking for the WEP key,
                    //it won't change status at all, so ConnectStatus will still be "unknown" at this point.  We need to know if the process
                    //has been closed, and then we can check status fairly quickly.  If the prompter is still open, we will wait a long time until
                    //KAPS detects a resolved status
                    bool doneChecking = false;
                    bool appOpen = false;
                    string status = "";
                    // Timeline at one check per second. Without a credential prompter, numChecks
                    // reaches 61 after about 61 seconds; a pending or external status then shows
                    // the failure text and the loop ends at 66. While the prompter runs, numChecks
                    // is reset to 0 on each pass. When the prompter closes it is set to 57, so the
                    // same timeout arrives about 4 seconds later.
                    int cancelCheckCount = 60;
                    int numChecks = 0;
                    StaticLogger.logger.SendVerbose("Starting Connect Loop");
                    while (!doneChecking)
                    {
                        // Incremented before the prompter check, so a pass that finds the prompter
                        // open still ends with numChecks at 0.
                        numChecks++;
                        //see if the prompter process has closed
                        try
                        {
                            StaticLogger.logger.SendVerbose("Connect Loop: calling GetProcessesByName(WifiCredentialPrompter)");
                            // Only the first process with this name is examined; no running
                            // process counts the same as an exited one.
                            Process[] procs = Process.GetProcessesByName("WifiCredentialPrompter");
                            StaticLogger.logger.SendVerbose(string.Format("Connect Loop: GetProcessesByName(WifiCredentialPrompter) returned procs.Length={0}", procs.Length));

                            bool bTryResolution = false;
                            if (procs.Length > 0)
                            {
                                // Refresh discards cached process information before HasExited is
                                // read.
                                procs[0].Refresh();
                                if (!procs[0].HasExited)
                                {
                                    appOpen = true;
                                    numChecks = 0;
                                }
                                else
                                    bTryResolution = true;
                            }
                            else
                                bTryResolution = true;

                            // The jump to cancelCheckCount - 3 happens only on the first pass
                            // after the prompter was seen open and then gone; appOpen is cleared
                            // so it does not repeat.
                            if (bTryResolution)
                            {
                                if (appOpen)
                                {
                                    appOpen = false;
                                    numChecks = cancelCheckCount - 3;
                                }
                            }
                            StaticLogger.logger.SendVerbose(string.Format("Connect Loop: appOpen={0}, numChecks={1}", appOpen, numChecks));
                        }
                        catch (Exception e)
                        {
                            StaticLogger.logger.SendError("Error in connect status thread - " + e.Message);
                        }

                        //check the status
                        StaticLogger.logger.SendVerbose(string.Format("Connect Loop:[numChecks={0}][appOpen={1}] calling kaps.getConnectStatus", numChecks, appOpen));
                        // A "cancel" status leaves the loop at once without showing the failure
                        // message, so the dialog closes immediately.
                        status = kaps.getConnectStatus();
                        StaticLogger.logger.SendVerbose(string.Format("Connect Loop:[numChecks={0}][appOpen={1}] GOT ConnectStatus from KAPS: {2}", numChecks, appOpen, status));
                        if (status == "cancel")
                            break;

                        //don't allow immediate break out of loop - give kaps a chance to notice prompter is open
                        //stop checking if we get a resolution state
                        //If the App is open Pending status can exist for a long time 
                        if ((!appOpen && numChecks > cancelCheckCount) || (status != "connecting" && status != "pending" && status != "external" && status != "cancel") )
                        {
                            if(status == "pending" || status == "external" || status == "cancel")
                            {
                                //The configured number of checks while app is open have expired and connect status indicates we never connected
                                if (numChecks == (cancelCheckCount + 1))
                                {
                                    // Shown only on the single pass where numChecks equals 61; the
                                    // loop keeps polling so the message stays visible until
                                    // numChecks exceeds 65.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        splash.SetMessage(StringDB.ConnectFailed);
                                    }));
                                    StaticLogger.logger.SendVerbose("Connect Timed out");
                                }
                                // Ends the loop on the pass where numChecks reaches 66, about five
                                // seconds after the failure text appeared.
                                if (numChecks > (cancelCheckCount + 5))
                                {
                                    //Wait for our time with connect failure message to elapse
                                    doneChecking = true;
                                    StaticLogger.logger.SendVerbose(string.Format("Connect Loop:[{0} > {1}] Ending Connect Loop", numChecks, cancelCheckCount + 5));
                                }
                            }
                            else if (status == "connected")
                                doneChecking = true;
                            else if (!appOpen && (status == "error" || status == "disconnected"))
                            {
                                // Error or disconnected statuses end the loop only while no
                                // prompter is open, so a user who is still typing credentials
                                // keeps the dialog up.
                                doneChecking = true;
                                StaticLogger.logger.SendVerbose(string.Format("Connect Loop:[appOpen={0}][status={1}] Ending Connect Loop", appOpen, status));
                            }
                        }
                        else
                        {
                            StaticLogger.logger.SendVerbose(string.Format("Connect Loop:[numChecks={0}][status={1}][doneChecking={2}] skip abort check...", numChecks, status, doneChecking));
                        }

                        //sleep a while between checks
                        if(!doneChecking)
                        {
                            StaticLogger.logger.SendVerbose("Connect Loop: Sleeping 1000...");
                            // One-second pacing; this is the unit behind every numChecks threshold
                            // above.
                            Thread.Sleep(1000);
                        }
                    }
                    StaticLogger.logger.SendVerbose("Connect attempt ended with " + status);
                    // Runs on every loop exit, including the "cancel" break, before the splash is
                    // closed.
                    currentlyAttemptingConnect = false;
                    //drop the splash
                    try
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            splash.Close();
                        }));
                    }
                    catch (Exception e)
                    {
                        StaticLogger.logger.SendWarn("Exception: " + e.Message);
                    }
                });
                StaticLogger.logger.SendVerbose("Setting connectThread priority to Highest and starting thread");
                // Highest priority only affects this worker; it is not a background thread, so it
                // keeps the process alive until the loop finishes.
                connectThread.Priority = ThreadPriority.Highest;
                connectThread.Start();
                try
                {
                    // Exceptions from showing the dialog are logged; the worker keeps polling and
                    // later tries to close the splash anyway.
                    splash.ShowDialog();
                }
                catch (Exception e)
                {
                    StaticLogger.logger.SendWarn("Exception: " + e.Message);
                }
                Application.Current.MainWindow.Activate();
            }
        }

        /// <summary>
        /// Provider and event-type identifiers compared with IIntelligenceEvents.ProviderID and
        /// Type in checkForDBEvents.
        /// </summary>
        private const int ProviderCore = 201;
        private const int ProviderFrontend = 205;
        private const int EventTypeBackground = 10;
        private const int EventTypeApDetectAudioRTC = 12;
        private const int EventTypeApDetectDownload = 13;
        private const int EventTypeApDetectStream = 14;
        private const int EventTypeApDetectAI = 15;
        private const int EventTypeWifiLocationChange = 20;
        private const int EventTypeRemoved = 24;
        private const int EventTypeWifiDegradation = 38;
        private const int EventTypeEthernetBadLinkSpeed = 401;
        private const int EventTypeRoamEvent = 411;

        /// <summary>
        /// Scans every intelligence event once, posts notifications straight away for some types
        /// and counts others, then posts a detection-or-clear notification for each of six
        /// categories. Finally it posts the result of the newest degradation event. Roam events and
        /// degradation events are not filtered by earliestTime; everything else must be newer than
        /// it. Always returns true.
        /// </summary>
        public bool checkForDBEvents(DateTime earliestTime)
        {
            DateTime downloadDetectTime = DateTime.MinValue;
            bool bPriority1 = false;
            bool bStream = false;
            bool bDownload = false;
            bool bAIDetected = false;
            int numTotalPriority1 = 0;
            int numTotalStream = 0;
            int numTotalDownload = 0;
            int numAIDetected = 0, numSuccessfulAPConnectRequests = 0;
            int numRicochetDetect = 0;
            IIntelligenceEvents ie = null;
            //Special: Flags/clears the singleton recommendation for different SSID
            if (AnalyticsHelper.analytics != null)
            {
                // With analytics unavailable, none of the six detection-or-clear notifications are
                // posted and ie stays null, so nothing at all is posted.
                foreach (IIntelligenceEvents hie in AnalyticsHelper.analytics.GetIntelligenceEvents(false))
                {
                    if (hie.ProviderID == ProviderFrontend)
                    {
                        // EAVData is parsed as a flat JSON object of string pairs for every
                        // frontend event, before the type is checked.
                        Dictionary<string, string> eavs = JsonConvert.DeserializeObject<Dictionary<string, string>>(hie.EAVData);
                        // Roam events keep the gateway of the last different-SSID notice in
                        // _prev_DIFF_SSID_Gateway. For example, with the field empty, gatewayMAC
                        // "X" posts the roam notice and stores "X"; a later ClearingEvent "X"
                        // posts the clear and empties the field. Re-reading the same gateway event
                        // posts nothing, because the stored value already matches.
                        if (hie.Type == EventTypeRoamEvent)
                        {
                            foreach (KeyValuePair<string, string> kvp in eavs)
                            {
                                // The first key in the pair order that triggers an action ends the
                                // scan of this event, so at most one notice comes from each roam
                                // event.
                                if (kvp.Key.CompareTo("ClearingEvent") == 0)
                                {
                                    if (_prev_DIFF_SSID_Gateway.CompareTo(kvp.Value) == 0)
                                    {
                                        newNotification(new NotificationInfo(NotificationType.NotificationTypeRecInterference_Clear));
                                        _prev_DIFF_SSID_Gateway = "";
                                        break;
                                    }
                                }
                                else if (kvp.Key.CompareTo("gatewayMAC") == 0)
                                {
                                    if (_prev_DIFF_SSID_Gateway.CompareTo(kvp.Value) != 0)
                                    {
                                        newNotification(new NotificationInfo(NotificationType.NotificationTypeRec_Interference_Roam, StringDB.IEDiffSSID, null, null, 0));
                                        _prev_DIFF_SSID_Gateway = kvp.Value;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (hie.Type == EventTypeBackground && hie.Time > earliestTime)
                        {
                            // Only the RTAudioDetected key is used: a parsed value above 0, for
                            // example "2", counts toward BetterAPVoice, while 0 or an unparseable
                            // value (TryParse leaves 0) counts toward BetterAP.
                            foreach (KeyValuePair<string, string> kvp in eavs)
                            {
                                if (kvp.Key.CompareTo("RTAudioDetected") == 0)
                                {
                                    int.TryParse(kvp.Value, out int tmp_val);
                                    if (tmp_val > 0)
                                    {
                                        numRicochetDetect++;
                                    }
                                    else
                                    {
                                        numSuccessfulAPConnectRequests++;
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    if (hie.ProviderID == ProviderCore)
                    {
                        // For these two types only the newest event is remembered in ie; the
                        // comparison is strict, so events with equal times keep the first one
                        // seen.
                        if (hie.Type == EventTypeEthernetBadLinkSpeed || hie.Type == EventTypeWifiDegradation)
                        {
                            if (hie.Time > downloadDetectTime)
                            {
                                downloadDetectTime = hie.Time;
                                ie = hie;
                            }
                        }
                        else if (hie.Time > earliestTime)
                        {
                            // Location-change and removal events post once per event found; a
                            // WifiBadMoved is later removed by an EventRemoval through the pair
                            // rule in newNotification.
                            if (hie.Type == EventTypeWifiLocationChange)
                            {
                                newNotification(new NotificationInfo(NotificationType.NotificationTypeWifiBadMoved, StringDB.IEWifiBadMoved, null, null, 0));
                            }
                            else if (hie.Type == EventTypeRemoved)
                            {
                                newNotification(new NotificationInfo(NotificationType.NotificationTypeEventRemoval));
                            }
                            else if (hie.Type == EventTypeApDetectAudioRTC)
                            {
                                bPriority1 = true;
                                ++numTotalPriority1;
                            }
                            else if (hie.Type == EventTypeApDetectDownload)
                            {
                                bDownload = true;
                                ++numTotalDownload;
                            }
                            else if (hie.Type == EventTypeApDetectStream)
                            {
                                bStream = true;
                                ++numTotalStream;
                            }
                            else if (hie.Type == EventTypeApDetectAI)
                            {
                                bAIDetected = true;
                                ++numAIDetected;
                            }
                        }
                    }
                }
                // Each category posts either the detection with its count as numOccurances or its
                // clear type, so a category with no new events removes a stale entry on every
                // call.
                if (bPriority1)
                    newNotification(new NotificationInfo(NotificationType.NotificationTypePriority1Detected, StringDB.IEPrio1Detected, null, null, numTotalPriority1));
                else
                    newNotification(new NotificationInfo(NotificationType.NotificationTypePriority1Detected_Clear));

                if (bDownload)
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeDownloadDetected, StringDB.IEDownloadDetected, null, null, numTotalDownload));
                else
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeDownloadDetected_Clear));

                if (bStream)
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeStreamDetected, StringDB.IEStreamDetected, null, null, numTotalStream));
                else
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeStreamDetected_Clear));

                if (bAIDetected)
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeAIDetected, StringDB.IEAIDetected, null, null, numAIDetected));
                else
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeAIDetected_Clear));

                if (numSuccessfulAPConnectRequests > 0)
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeBetterAP, StringDB.IEBetterAP, null, null, numSuccessfulAPConnectRequests));
                else
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeBetterAP_Clear));

                if(numRicochetDetect > 0)
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeBetterAPVoice, StringDB.IEBetterAPVoice, null, null, numRicochetDetect));
                else
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeBetterAPVoice_Clear));
            }
            else
            {
                StaticLogger.logger.SendWarn ("AnalyticsHelper was null!");
            }

            // The newest EthernetBadLinkSpeed event posts BadRecActiveDegraded; a newer
            // WifiDegradation posts GoodRecActiveDegraded instead, which removes that Ethernet
            // warning in newNotification.
            if (ie != null)
            {
                if (ie.Type == EventTypeEthernetBadLinkSpeed)
                {
                    Dictionary<string, string> eavs = JsonConvert.DeserializeObject<Dictionary<string, string>>(ie.EAVData);
                    string notification = StringDB.RecEthLowLinkspeed;
                    // A missing Name or MACAddress pair becomes an empty string in the text rather
                    // than failing.
                    notification = notification.Replace ("%1", eavs.ContainsKey("Name") ? eavs["Name"] : "");
                    notification = notification.Replace("%2", eavs.ContainsKey("MACAddress") ? eavs["MACAddress"] : "");
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeBadRecActiveDegraded, notification));
                }
                else
                    newNotification(new NotificationInfo(NotificationType.NotificationTypeGoodRecActiveDegraded));
            }

            return true;
        }

        /// <summary>
        /// Returns the throughput estimate ("blast") for the preferred connected interface, or -1.0
        /// when no interface is connected. Ethernet wins over Wi-Fi. The diagnostic is requested
        /// from KAPS as JSON. When blast is below 0.5 or a VPN is present, the link rate replaces
        /// it. Each call also posts a poor-Wi-Fi or clear notification through
        /// checkPercentageOfMaxLinkRate.
        /// </summary>
        public double getLinkSpeed()
        {
            double blast = -1.0;
            double linkspeedup = -1.0;
            try
            {
                string ethMac = "", wifiMac = "";
                // With several connected adapters of one kind, the last one enumerated supplies
                // the MAC address.
                foreach (INetworkInterfaceInfo ni in getInterfaceList().Where(x => x.Connected))
                {
                    if(ni.Connected)
                    {
                        if (ni.IsWired()) ethMac = ni.MACAddress;
                        if (ni.IsWireless()) wifiMac = ni.MACAddress;
                    }
                }
                string linkspeed;
                // The early -1.0 return skips checkPercentageOfMaxLinkRate, so no poor-Wi-Fi
                // notification changes while disconnected.
                if (ethMac != "")
                    linkspeed = kaps.getDiag2(-1, ethMac);
                else if(wifiMac != "")
                    linkspeed = kaps.getDiag2(-1, wifiMac);
                else
                    return -1.0;

                // Each returned pair is logged; the values are used only when both "status" and
                // "blast" are present and the status is "ok" or "scan".
                Dictionary<string, string> returnMap = JsonConvert.DeserializeObject<Dictionary<string, string>>(linkspeed);
                foreach(KeyValuePair<string, string> kvp in returnMap)
                    StaticLogger.logger.SendVerbose("got " + kvp.Key + " " + kvp.Value);
                if (returnMap.ContainsKey("status") && returnMap.ContainsKey("blast"))
                { 
                    if (returnMap["status"] == "ok" || returnMap["status"] == "scan")
                    {
                        try
                        {
                            // The "en" culture pins '.' as the decimal separator, so "433.3"
                            // parses the same on systems whose locale uses ','.
                            CultureInfo culture = new CultureInfo("en");
                            blast = double.Parse(returnMap["blast"], culture);
                            // If linkrate_tx_mbps is missing, the KeyNotFoundException is caught
                            // below after blast has already been set, and linkspeedup stays -1.0.
                            linkspeedup = double.Parse(returnMap["linkrate_tx_mbps"], culture);
                        }
                        catch (Exception e)
                        {
                            StaticLogger.logger.SendError("Error parsing [" + returnMap["blast"] + "] to double - " + e.Message);
                        }
                    }
                    else
                        StaticLogger.logger.SendVerbose("Diag1 status = " + returnMap["status"]);
                }
                else
                    StaticLogger.logger.SendVerbose("Diag1 return does not include status and blast");

                // For Ethernet the link rate comes from the adapter's LinkSpeedDown, overriding
                // any parsed transmit rate.
                if (ethMac != "")
                    linkspeedup = getInterfaceInfoDetailed(ethMac).LinkSpeedDown; //get down/up from the eth info instead of parsing the multi-line string below
                //This result takes up to 60 seconds to update (if connected ap is known) and it is considering VPN adapter links too.
                if ((blast < 0.5) || kaps.VPNFound())
                {
                    // Example: on Ethernet with blast 0.0 and a LinkSpeedDown of 1000, blast
                    // becomes 1000, so the ratio below is 100% and the poor-Wi-Fi notice is
                    // cleared.
                    blast = linkspeedup;
                }
                // The percentage result is ignored here; only the notification the call posts
                // matters.
                checkPercentageOfMaxLinkRate(blast, linkspeedup);

            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception when getting Diag1 " + e.Message);
            }
            StaticLogger.logger.SendVerbose("Returning linkspeed of " + blast.ToString());
            return blast;
        }

        /// <summary>
        /// Posts PoorWifiGeneral when linkspeed is between 0% and 50% of max (both bounds
        /// exclusive), otherwise PoorWifiGeneralClear, and returns the percentage.
        /// </summary>
        public double checkPercentageOfMaxLinkRate(double linkspeed, double max)
        {
            double perc = -1.0;

            // Double arithmetic never throws here: a max of 0 gives Infinity or NaN, which fails
            // the range test and posts the clear, and -1 over -1 gives 100.
            perc = (linkspeed / max) * 100.0;
            StaticLogger.logger.SendInfo("KAPS - returning percentage of max link rate " + perc.ToString() + "% of " + max.ToString());
            // Example: 300 over 866.7 gives about 34.6, which is poor; 500 over 866.7 gives about
            // 57.7, which clears.
            if (perc > 0.0 && perc < 50.0)
            {
                StaticLogger.logger.SendVerbose ("POOR_WIFI_GENERAL - low linkrate -- " + perc.ToString());
                newNotification(new NotificationInfo(NotificationType.NotificationTypePoorWifiGeneral, StringDB.Rec_PoorWifi, null, null, 0));
            }
            else
            {
                StaticLogger.logger.SendVerbose ("CLEAR_POOR_WIFI_GENERAL - linkrate good -- " + perc.ToString());
                newNotification(new NotificationInfo(NotificationType.NotificationTypePoorWifiGeneralClear, (string)null, null, null, 0));
            }

            return perc;
        }

        /// <summary>
        /// The lookup takes the first AP from kaps.getAPs(true) whose BSSID matches exactly
        /// (case-sensitive); an unknown BSSID does nothing, otherwise the call blocks in the modal
        /// connect dialog.
        /// </summary>
        public void connectOnce(string BSSID)
        {
            APInfo apData = kaps.getAPs(true).FirstOrDefault(x => x.BSSID == BSSID);
            if (apData != null)
            {
                ConnectToApInfo(apData);
            }
        }
        /// <summary>
        /// Only switches KAPS out of passive mode; no connection attempt is started here.
        /// </summary>
        public void connectAlways()
        {
            kaps.setPassiveMode(false);
        }

        /// <summary>
        /// Direct pass-through to KAPS.
        /// </summary>
        public List<APInfo> getStaticInterfaces()
        {
           return kaps.GetStaticIFs();
        }

        /// <summary>
        /// async void, so callers cannot await completion or see failures; every exception is
        /// caught and logged inside. StartupTask needs package identity, so GetAsync throws when
        /// the app does not run from its package.
        /// </summary>
        public async void setStartUpTask(bool toEnable)
        {
            //should be able to run independent of UWP app - it does need to be in MSIX package to remove/disable it
            try
            {
                // "ICMTask" must match a startup-task id declared in the package manifest.
                StartupTask startupTask = await StartupTask.GetAsync("ICMTask");
                StaticLogger.logger.SendInfo("Startup task state is " + startupTask.State.ToString());
                if(toEnable)
                {
                    try
                    {
                        // Only the plain Disabled state triggers a request; DisabledByUser and
                        // DisabledByPolicy are different values and are left untouched, and the
                        // request result is only logged.
                        if (startupTask.State == StartupTaskState.Disabled)
                        {
                            StaticLogger.logger.SendInfo("startup task requesting enable now");
                            var result = await startupTask.RequestEnableAsync();
                            StaticLogger.logger.SendInfo("request result = " + result.ToString());
                        }
                    }
                    catch (Exception e)
                    {
                        StaticLogger.logger.SendError("exception trying to set ICMTask as startup - " + e.Message);
                    }
                }
                else
                {
                    try
                    {
                        // Any state other than Disabled, including DisabledByUser, is passed to
                        // Disable.
                        if (startupTask.State != StartupTaskState.Disabled)
                        {
                            StaticLogger.logger.SendInfo("startup task disabling now");
                            startupTask.Disable();
                        }
                    }
                    catch(Exception e)
                    {
                        StaticLogger.logger.SendError("exception trying to disable ICMTask - " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("exception trying to get ICMTask info - " + e.Message);
            }
        }

        /// <summary>
        /// Defaults to visible: a missing key or value, or a read error, leaves 1 and returns true;
        /// only a stored 0 hides.
        /// </summary>
        public bool get_BT_visibility()
        {
            int value = 1;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Intel Connectivity Network Service\Parameters");
                if (key != null)
                {
                    value = (int)key.GetValue("BTVisibility", 1);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for BTVisibility " + e.Message);
            }
            if (value != 0)
                return true;
            return false;
        }
        /// <summary>
        /// Direct pass-through to KAPS.
        /// </summary>
        public bool GetLTPSStatus()
        {
            return kaps.GetLTPSStatus();
        }

        /// <summary>
        /// Passes the instance created in InitializeMainWindow; if that was never called, the field
        /// is still null when passed.
        /// </summary>
        public Thread StopAlririoLightEffect()
        {
            return base.StopAlririoLightEffect(_alririoLightEffect);
        }

        /// <summary>
        /// Thin async wrapper over the base helper's battery query for the given device and
        /// address.
        /// </summary>
        public async Task<string> GetBluetoothBatteryLevelAsync(BluetoothLEDevice bluetoothLeDevice, ulong Address)
        {
            return await base.GetBTBatteryLevel(bluetoothLeDevice, Address);
        }

        /// <summary>
        /// Order-independent comparison: equal counts plus every dict1 key found in dict2 with an
        /// equal value means the key sets are identical, since dictionary keys are unique. For
        /// example, {a:1,b:2} and {b:2,a:1} are equal, while {a:1} and {a:2} are not.
        /// </summary>
        public bool DictionariesAreEqual<TKey, TValue>(Dictionary<TKey, TValue> dict1, Dictionary<TKey, TValue> dict2)
        {
            // Different sizes decide the result without comparing any entries.
            if (dict1.Count != dict2.Count)
                return false;
            // Values are compared with EqualityComparer<TValue>.Default, so reference types
            // without their own Equals are compared by reference.
            foreach (var kvp in dict1)
            {
                TValue value;
                if (!dict2.TryGetValue(kvp.Key, out value) || !EqualityComparer<TValue>.Default.Equals(kvp.Value, value))
                    return false;
            }
            return true; // equal
        }

        /// <summary>
        /// Thin async wrapper over the base helper's BLE appearance query.
        /// </summary>
        public async Task<string> GetBluetoothLEAppearanceAsync(BluetoothLEDevice bluetoothLeDevice)
        {
            return await base.GetBTLeAppearance(bluetoothLeDevice);
        }
    }
}
