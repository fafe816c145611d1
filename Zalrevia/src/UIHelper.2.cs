/*
 * Holds the UI-side half of a partial helper class built on ServiceHelper. It follows Windows
 * high-contrast and theme settings, reads registry and config switches, and runs a background
 * thread that waits on the named global idle and active events. Most status sources (error-flag
 * changes, kaps events, analytics rows, link-speed checks, consent state and connectivity) go
 * through newNotification, which merges, updates or removes entries in notificationList by type
 * pairs. InitializeMainWindow or Initialize must run first to hook the system events and start the
 * listener, and cleanupHelper stops that thread through the shared QuitHandle. Connection attempts
 * run on a worker thread while a modal splash window blocks the caller, and progress is reported
 * through ConnectProgressUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Threading;
using Microsoft.Win32;
using UIUtils;
using Windows.UI.Notifications;
using Windows.Data.Xml.Dom;
using Newtonsoft.Json;
using ZaldeLio;
using Microsoft.Toolkit.Uwp.Notifications; // Notifications library
using Zalrevia.Strings;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
namespace Zalrevia
{
    public partial class UIHelper : ServiceHelper
    {
        /// <summary>
        /// Raised with the current high-contrast flag from Initialize (only when it is on), from
        /// the SystemParameters change handler and from UIModeChangedInvoke.
        /// </summary>
        public event HighContrastHandler HighContrastChanged;
        /// <summary>
        /// Raised from the listener thread, not the UI thread, so handlers that touch WPF controls
        /// must go through a dispatcher.
        /// </summary>
        public event IdleChangedHandler IsIdleChanged;
        /// <summary>
        /// Raised with "pending" from the calling thread when a connect starts, with the final
        /// status from the worker thread, and once more with a null AP and the current status after
        /// the splash closes.
        /// </summary>
        public event ConnectProgressUpdateDel ConnectProgressUpdate;
        /// <summary>
        /// Carries an int cast from UIType; raised by WindowsUIModeChanged and by changedTheme.
        /// </summary>
        public event UIModeHandler UIModeChanged;
        /// <summary>
        /// Single instance whose KAPSEvent feeds newNotification and which answers the AP, connect,
        /// status and diagnostic queries made below.
        /// </summary>
        KAPSHelper kaps = new KAPSHelper();
        /// <summary>
        /// Display names for each PHY type, used by newNotification to fill the suggestPhy text; a
        /// PHY value missing from this table would make the indexer throw KeyNotFoundException.
        /// </summary>
        private static Dictionary<PhyType, String> PhyToString = new Dictionary<PhyType, string>() { { PhyType.UNKNOWN, "Unknown" }, { PhyType.TYPE_802_11A, "802.11A" }, { PhyType.TYPE_802_11B, "802.11B" }, { PhyType.TYPE_802_11G, "802.11G" }, { PhyType.TYPE_802_11N, StringDB.wifi4 }, { PhyType.TYPE_802_11AC, StringDB.wifi5 }, { PhyType.TYPE_802_11AX, StringDB.wifi6 }, { PhyType.TYPE_802_11BE, StringDB.wifi7 } };
        /// <summary>
        /// BSSID of the last AP handled as a suggestConnect; a toast is raised only when a
        /// suggestion names a different BSSID, and connectFailed resets this to null so the next
        /// suggestion toasts again.
        /// </summary>
        String _prevSuggestion = null;
        /// <summary>
        /// Gateway MAC behind the current ieBadGatewayDiffSSID notification; the empty string means
        /// none is active.
        /// </summary>
        String _prev_DIFF_SSID_Gateway = "";
        bool _isHighContrast = false;
        /// <summary>
        /// _checkedVpro turns true only after the registry key was opened and its value cast, so
        /// isVPro keeps re-reading the registry until that succeeds.
        /// </summary>
        bool _checkedVpro = false;
        bool _isVpro = false;
        /// <summary>
        /// Cache for isApp_EnableShowHashedBSSID; -1 means no cached value, so the registry is
        /// read.
        /// </summary>
        int _nEnableShowBSSID = -1;
        AlririoLightEffect _alririoLightEffect;
        /// <summary>
        /// Refilled from the HiddenPopUps config string on every suggestion that reaches the check
        /// in newSuggestedAP.
        /// </summary>
        List<string> _hiddenAPPopupBSSIDs;
        /// <summary>
        /// Shared placeholder put in the list whenever newNotification leaves it empty; each
        /// rebuild drops it, so it disappears as soon as a real entry survives.
        /// </summary>
        NotificationInfo _noRecs = new NotificationInfo(NotificationType.noRecommendations, StringDB.RecNoRecs, null, null, 0);
        /// <summary>
        /// Auto-reset, so each Set releases exactly one WaitAny in the listener and then clears
        /// itself; a Set made while no wait is pending stays signaled until the next wait consumes
        /// it.
        /// </summary>
        EventWaitHandle QuitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        Windows.UI.ViewManagement.UISettings uiSettings = new Windows.UI.ViewManagement.UISettings();

        public UIHelper()
        {
        }

        /// <summary>
        /// Passes the service to the base ServiceHelper; no listener or event hook exists until
        /// Initialize runs.
        /// </summary>
        public UIHelper(IKillerNetworkService killerNetworkService) : base(killerNetworkService)
        {
        }

        /// <summary>
        /// Creates the light effect, hands it this helper and App.BootState, then runs Initialize;
        /// StopAlririoLightEffect returns null until this has run.
        /// </summary>
        public void InitializeMainWindow()
        {
            _alririoLightEffect = new AlririoLightEffect();
            _alririoLightEffect.Initialize(this, App.BootState);
            Initialize();
        }

        /// <summary>
        /// Hooks the version-mismatch, kaps, high-contrast and Windows preference events and starts
        /// the listener thread; each call adds the handlers again and starts another thread, so a
        /// second call doubles both.
        /// </summary>
        public void Initialize()
        {
            // Attached before base.CheckServiceStatus so the handler is already in place during
            // that call.
            this.SBVersionMismatch += this.VersionMismatch;
            base.CheckServiceStatus();

            kaps.KAPSEvent += Kaps_KAPSEvent;
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
            SystemEvents.UserPreferenceChanged += WindowsUIModeChanged;
            // The initial state is pushed only when high contrast is on; otherwise subscribers
            // keep their own default until the setting changes.
            _isHighContrast = SystemParameters.HighContrast;
            if (_isHighContrast)
            {
                HighContrastChanged?.Invoke(this, _isHighContrast);
            }
            
            startListenerThread();
        }

        /// <summary>
        /// Starts a background STA thread that, while the service is connected, opens the global
        /// RN_Idle and RN_Active events and flips bIsIdle as they fire. When the service is down or
        /// either event cannot be opened, it waits 30 seconds and tries again.
        /// </summary>
        private void startListenerThread()
        {
            _cancelThreadRequested = false;
            // The lambda is async, so after the first awaited delay the rest of the loop resumes
            // on a thread-pool thread rather than on this STA thread.
            _listenerThread = new Thread(async () =>
            {
                StaticLogger.logger.SendVerbose("Beginning of Listener Thread");

                // Outer loop: rechecks the service connection and reopens the global handles after
                // any failure; only _cancelThreadRequested ends it.
                while (!_cancelThreadRequested)
                {
                    if (isServiceConnected())
                    {
                        try
                        {
                            System.Threading.EventWaitHandle idle_handle, active_handle;
                            // Until these named events exist, TryOpenExisting fails and the loop
                            // waits 30 seconds before the next attempt instead of spinning.
                            if (!EventWaitHandle.TryOpenExisting("Global\\RN_Idle", out idle_handle))
                            {
                                StaticLogger.logger.SendWarn("failed to open Global\\RN_Idle");
                                await Task.Delay(30 * 1000);
                                continue;
                            }
                            if (!EventWaitHandle.TryOpenExisting("Global\\RN_Active", out active_handle))
                            {
                                StaticLogger.logger.SendWarn("failed to open Global\\RN_Active");
                                await Task.Delay(30 * 1000);
                                continue;
                            }

                            // Once both handles are open they are reused until cancellation; this
                            // inner loop does not go back to the service check.
                            while (!_cancelThreadRequested)
                            {
                                // Index 0 is the idle event and index 1 is QuitHandle; on a quit
                                // signal nothing happens here and the loop ends because
                                // stopListenerThread set the flag before signaling.
                                int sig_index = EventWaitHandle.WaitAny(new EventWaitHandle[] { idle_handle, QuitHandle });
                                if (sig_index == 0)
                                {
                                    StaticLogger.logger.SendInfo("IDLE global event - stopping update thread and waiting for ACTIVE");
                                    bIsIdle = true;
                                    if (IsIdleChanged != null)
                                    {
                                        IsIdleChanged(this, bIsIdle);
                                    }
                                    // Blocks until the active event or a quit; only the active
                                    // event clears bIsIdle, while a quit leaves it true and lets
                                    // the loop end.
                                    int w_idx = EventWaitHandle.WaitAny(new EventWaitHandle[] { active_handle, QuitHandle });
                                    if (w_idx == 0)
                                    {
                                        StaticLogger.logger.SendInfo("ACTIVE global event - starting update thread and waiting for IDLE");
                                        bIsIdle = false;
                                        if (IsIdleChanged != null)
                                        {
                                            IsIdleChanged(this, bIsIdle);
                                        }
                                    }
                                }
                            }
                        }
                        catch (ThreadInterruptedException ex)
                        {
                            // An interrupt is treated as a stop request, so the outer loop ends
                            // instead of retrying.
                            StaticLogger.logger.SendError("Listener thread interrupted, stopping thread - " + ex.Message);
                            _cancelThreadRequested = true;
                        }
                        catch (Exception ex)
                        {
                            // Any other failure is logged and the outer loop retries after 30
                            // seconds, reopening both handles.
                            StaticLogger.logger.SendError("Error during listener thread - " + ex.Message);
                            await Task.Delay(30 * 1000);
                        }
                    }
                    else
                    {
                        await Task.Delay(30 * 1000);
                    }
                }

                StaticLogger.logger.SendVerbose("end of Listener Thread");
            });
            // Background, so this thread does not keep the process alive on exit.
            _listenerThread.IsBackground = true;
            _listenerThread.SetApartmentState(ApartmentState.STA);
            _listenerThread.Start();
        }

        /// <summary>
        /// The flag is set before QuitHandle is signaled, so whichever wait wakes sees the cancel
        /// request when its loop condition is checked.
        /// </summary>
        private void stopListenerThread()
        {
            StaticLogger.logger.SendVerbose("Stopping listener thread");
            _cancelThreadRequested = true;
            QuitHandle.Set();
        }

        /// <summary>
        /// Only stops the listener; the system event subscriptions made in Initialize stay
        /// attached.
        /// </summary>
        public void cleanupHelper()
        {
            stopListenerThread();
        }

        /// <summary>
        /// StaticPropertyChanged reports every static property; only HighContrast changes refresh
        /// the cached flag and raise HighContrastChanged.
        /// </summary>
        private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HighContrast")
            {
                _isHighContrast = SystemParameters.HighContrast;
                UIUtils.StaticLogger.logger.SendVerbose("High Contrast Changed - " + _isHighContrast.ToString());
                if (HighContrastChanged != null)
                {
                    HighContrastChanged(this, _isHighContrast);
                }
            }
        }

        /// <summary>
        /// Follows the Windows light or dark setting only when the UISkinMode lookup returns 0 and
        /// the change is in the General category, the one Windows uses for theme switches.
        /// </summary>
        private void WindowsUIModeChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            int uiSkinMode = 0;
            int i = ServiceHelper.GetConfigAttributeInt("UISkinMode", 1, ref uiSkinMode);
            if (i == 0)
            {
                if (e.Category == UserPreferenceCategory.General)
                {
                    if (UIModeChanged != null)
                    {
                        UIModeChanged(this, CheckWindowsUIMode());
                    }
                }
            }
        }

        /// <summary>
        /// Maps ShouldSystemUseDarkMode to UIType.Dark or UIType.Light as an int, the form
        /// UIModeChanged carries.
        /// </summary>
        public int CheckWindowsUIMode()
        {
            if(ShouldSystemUseDarkMode())
            {
                return (int)UIType.Dark;
            }
            
            return (int)UIType.Light;
        }

        /// <summary>
        /// Re-reads the live high-contrast setting and raises HighContrastChanged, not
        /// UIModeChanged.
        /// </summary>
        public void UIModeChangedInvoke()
        {
            _isHighContrast = SystemParameters.HighContrast;
            HighContrastChanged?.Invoke(this, _isHighContrast);
        }

        /// <summary>
        /// Pushes a caller-chosen mode to UIModeChanged subscribers without reading any Windows
        /// setting.
        /// </summary>
        public void changedTheme(int mode)
        {
            UIModeChanged?.Invoke(this, mode);
        }

        /// <summary>
        /// Reads SystemParameters directly, so it can briefly differ from _isHighContrast until the
        /// change handler runs.
        /// </summary>
        public bool isHighContrast()
        {
            return SystemParameters.HighContrast;
        }

        /// <summary>
        /// Returns the cached answer after one successful read. A missing key leaves reg at 0 and
        /// returns false without caching; a value that is not a DWORD throws on the int cast, is
        /// logged, and also yields false.
        /// </summary>
        public bool isVPro()
        {
            int reg=0;
            if (_checkedVpro == true)
                return _isVpro;

            try
            {
                Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Intel Connectivity " + "Network Service\\AppCFG");
                if (RK != null)
                {
                    reg = (int)RK.GetValue("vPro", 0);
                    _checkedVpro = true;
                }
            }
            catch
            {
                UIUtils.StaticLogger.logger.SendError("Exception looking for vPro registry entry");
            }
            
            _isVpro = reg == 1;
            return _isVpro;
        }

        private void Kaps_KAPSEvent(object sender, NotificationInfo ni)
        {
            newNotification(ni);
        }

        /// <summary>
        /// True when the PlatformValid DWORD is any nonzero value; a missing key, a missing value
        /// or a non-DWORD value gives false.
        /// </summary>
        public bool isValidPlatform()
        {
            int validPlatform = 0;
            try
            {
                
                Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\Connectivity");
                if (RK != null)
                {
                    validPlatform = (int)RK.GetValue("PlatformValid", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for PlatformValid " + e.Message);
                
            }
            if (validPlatform != 0)
                return true;
            return false;
        }

        /// <summary>
        /// Tests only bit 0x2 of the hardware config DWORD: a value of 3 gives true, 1 gives false,
        /// and a missing value reads as 0 and gives false.
        /// </summary>
        public bool isDoubleConnectHW()
        {
            int config = 0;
            try
            {
                Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\Connectivity");
                if (RK != null)
                {
                    config = (int)RK.GetValue("Intel_HWConfig", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for Intel_HWConfig " + e.Message);

            }
            if ((config & 0x00000002) == 0x00000002)
                return true;

            return false;
        }

        /// <summary>
        /// Any positive App_DisableNormalization DWORD means disabled; zero, a negative value or a
        /// missing key gives false.
        /// </summary>
        public bool isNormalizingDisabled()
        {
            int validPlatform = 0;
            try
            {
                Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\ICPS");
                if (RK != null)
                {
                    validPlatform = (int)RK.GetValue("App_DisableNormalization", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for PlatformValid " + e.Message);

            }
            if (validPlatform > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Any positive App_VR_test DWORD enables the test; zero, a negative value or a missing key
        /// gives false.
        /// </summary>
        public bool isVRTestEnabled()
        {
            int testEnabled = 0;
            try
            {
                Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\ICPS");
                if (RK != null)
                {
                    testEnabled = (int)RK.GetValue("App_VR_test", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for App_VR_test " + e.Message);

            }
            if (testEnabled > 0)
                return true;
            return false;
        }
        /// <summary>
        /// Reads the Windows connection-manager group policy value fMinimizeConnections; only
        /// exactly 1 counts as disabled, so 0, 2 or 3 all return false.
        /// </summary>
        public bool isMultiInterfaceDisabled()
        {
            int disabled = 0;
            try
            {
                Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Policies\Microsoft\Windows\WcmSvc\GroupPolicy");
                if (RK != null)
                {
                    disabled = (int)RK.GetValue("fMinimizeConnections", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for isMultiInterfaceDisabled " + e.Message);

            }
            if (disabled == 1)
                return true;
            return false;
        }

        /// <summary>
        /// Returns the cached _nEnableShowBSSID when it is not -1; otherwise reads
        /// App_EnableShowHashedBSSID, where only a value of 1 enables display.
        /// </summary>
        public bool isApp_EnableShowHashedBSSID()
        {
            if (_nEnableShowBSSID != -1)
            {
                return _nEnableShowBSSID == 1;
            }

            int showHashedBSSIDEnabled = 0;
            try
            {
                Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\ICPS");
                if (RK != null)
                {
                    showHashedBSSIDEnabled = (int)RK.GetValue("App_EnableShowHashedBSSID", 0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for isMultiInterfaceDisabled " + e.Message);
            }

            if (showHashedBSSIDEnabled == 1)
                return true;
            return false;
        }

        /// <summary>
        /// For each of four flags, a set-to-clear change posts the matching clearing notification,
        /// and a flag set in newflags posts its error notification on every call. Example: old
        /// SERVICE_DISCONNECTED and new NONE posts only serviceConnected, which strips the
        /// serviceDisconnected entry in newNotification.
        /// </summary>
        public void updateErrorFlags(Errors oldflags, Errors newflags)
        {
            if (oldflags.HasFlag(Errors.WWAN_ALWAYS))
            {
                if (!newflags.HasFlag(Errors.WWAN_ALWAYS))
                    newNotification(new NotificationInfo(NotificationType.notifyNow));            
            }
            // Reposted while the flag stays set; when NotificationInfo.isSameAs matches an
            // existing entry, newNotification updates that entry in place rather than adding a
            // second one.
            if (newflags.HasFlag(Errors.WWAN_ALWAYS))
            {
                newNotification(new NotificationInfo(NotificationType.connectCell, StringDB.CellAlways));
            }

            if (oldflags.HasFlag(Errors.SERVICE_DISCONNECTED))
            {
                if (!newflags.HasFlag(Errors.SERVICE_DISCONNECTED))
                    newNotification(new NotificationInfo(NotificationType.serviceConnected));                
            }
            if (newflags.HasFlag(Errors.SERVICE_DISCONNECTED))
            {                
                newNotification(new NotificationInfo(NotificationType.serviceDisconnected, StringDB.ErrServiceDisconnected));
            }
            
            if (oldflags.HasFlag(Errors.VPN_INHIBITED))
            {
                if (!newflags.HasFlag(Errors.VPN_INHIBITED))
                    newNotification(new NotificationInfo(NotificationType.vpnEnabled));
            }
            if (newflags.HasFlag(Errors.VPN_INHIBITED))
            {
                newNotification(new NotificationInfo(NotificationType.vpnInhibited, StringDB.ErrVPNInhibited));
            }

            // networkConnected removes networkDisconnected entries and the reverse, and
            // newNotification adds neither type to the list itself.
            if (oldflags.HasFlag(Errors.NETWORK_DISCONNECTED))
            {
                if (!newflags.HasFlag(Errors.NETWORK_DISCONNECTED))
                newNotification(new NotificationInfo(NotificationType.networkConnected));


            }
            if (newflags.HasFlag(Errors.NETWORK_DISCONNECTED))
            {
                                newNotification(new NotificationInfo(NotificationType.networkDisconnected));
            }
        }
        /// <summary>
        /// SERVICE_DISCONNECTED hides the network and BWC items and KAPS_DISCONNECTED hides the
        /// WIFI and VPN items, while INVALID_PLATFORM is always shown. Example:
        /// SERVICE_DISCONNECTED | NETWORK_DISCONNECTED | INVALID_PLATFORM gives " *Service
        /// Disconnected* *Invalid Platform*", and Errors.NONE gives the empty string.
        /// </summary>
        public string getErrorMsg(Errors flags)
        {
            string errorMsg = "";
            if (flags == Errors.NONE)
                return errorMsg;

            if (flags.HasFlag(Errors.SERVICE_DISCONNECTED))
            {
                errorMsg += " *Service Disconnected*";
            }
            else
            {
                if (flags.HasFlag(Errors.NETWORK_DISCONNECTED))
                {
                    errorMsg += " *Network Disconnected* ";
                }
                if (flags.HasFlag(Errors.BWC_DISABLED))
                {
                    errorMsg += " *BWC Disabled*";
                }
            }
            

            if (flags.HasFlag(Errors.KAPS_DISCONNECTED))
            {
                errorMsg += " *KAPS Disconnected*";
            }
            else
            {
                if (flags.HasFlag(Errors.WIFI_DISABLED))
                {
                    errorMsg += " *WIFI Disabled*";
                }
                if (flags.HasFlag(Errors.WIFI_MISSING))
                {
                    errorMsg += " *WIFI Interface Missing*";
                }
                
                if (flags.HasFlag(Errors.VPN_INHIBITED))
                {
                    errorMsg += " *VPN Inhibited*";
                }
            }
            if (flags.HasFlag(Errors.INVALID_PLATFORM))
            {
                errorMsg += " *Invalid Platform*";
            }            

            return errorMsg;

        }

        /// <summary>
        /// Only logs the two major versions; no notification is posted.
        /// </summary>
        private void VersionMismatch(object sender, int sbVersionMajor, int serviceVersionMajor)
        {
            UIUtils.StaticLogger.logger.SendWarn("Version mismatch - sdk version " + sbVersionMajor.ToString() + " service version " + serviceVersionMajor.ToString());
        }
        

        /// <summary>
        /// Merges one notification into notificationList. The switch fills in text and decides
        /// whether the new item itself is kept, then the list is rebuilt without the
        /// noRecommendations placeholder and without any entry the new type clears. A null argument
        /// empties the list and returns without adding the placeholder.
        /// </summary>
        public void newNotification(NotificationInfo newni)
        {
            // Stays true unless a branch clears it; types that reach the default branch, such as
            // the clear and connected types, only remove entries and are never added themselves.
            bool addOnly = true;
            List<NotificationInfo> newNotificationList = new List<NotificationInfo>();
            if (newni == null)
            {
                notificationList.Clear();
                return;
            }

            switch (newni.type)
            {
                case NotificationType.suggestPhy:
                    // On an AP that kaps.isCorpAP reports as corporate the suggestion is dropped;
                    // otherwise %1 becomes the adapter's PHY name and %2 the AP's highest PHY
                    // name. For example, an adapter at TYPE_802_11AX and an AP at TYPE_802_11AC
                    // fill in StringDB.wifi6 and StringDB.wifi5.
                    if (kaps.isCorpAP() == true)
                        addOnly = false;
                    else
                    {
                        newni.notificationStr = StringDB.Rec_Adapter_GT_AP.Replace("%1", PhyToString[kaps.adapter_phy]);
                        newni.notificationStr = newni.notificationStr.Replace("%2", PhyToString[newni.apinfo.highestPhy]);
                    }
                    break;

                case NotificationType.introAccepted:
                    addOnly = false;
                    break;

                case NotificationType.connectFailed:
                    // Forgetting the last suggestion makes the next suggestConnect raise a toast
                    // even for the same BSSID.
                    _prevSuggestion = null;
                    addOnly = false;
                    break;

                case NotificationType.suggestConnect:
                    // With empty text or no connected AP the suggestion is not kept, but the
                    // rebuild below still drops existing suggestConnect and connectFailed entries.
                    if ((newni.notificationStr == "") || (kaps.GetConnectedAP() == null))
                    {
                        addOnly = false;
                    }
                    else
                    {
                        // A toast fires only when this BSSID differs from the previous suggestion,
                        // so a repeated suggestion for the same AP updates the list without
                        // another popup.
                        newni.notificationStr = StringDB.Rec_BetterAP.Replace("%1", newni.apinfo.SSID);
                        if ((_prevSuggestion == null) || (_prevSuggestion != newni.apinfo.BSSID))
                        {
                            newSuggestedAP(newni.apinfo, newni.notificationStr);

                        }
                        _prevSuggestion = newni.apinfo.BSSID;
                    }
                    break;

                // These types replace any incoming text with a fixed StringDB message and are
                // kept.
                case NotificationType.peerInterference:
                    newni.notificationStr = StringDB.RecWifiInterference;
                    break;

                case NotificationType.vpnInhibited:
                    newni.notificationStr = StringDB.ErrVPNInhibited;
                    break;

                case NotificationType.serviceDisconnected:
                    newni.notificationStr = StringDB.ErrServiceDisconnected;
                    break;

                case NotificationType.lowbssLoad:
                    newni.notificationStr = StringDB.ErrLowBSSLOAD;
                    break;

                case NotificationType.lowSignalQuality:
                    newni.notificationStr = StringDB.ErrLowSignalQuality;
                    break;
                // no extra processing needed for these
                case NotificationType.ieLowLinkSpeed:
                case NotificationType.ieBadGatewayDetected:
                case NotificationType.interferenceCausingScoreDegradation:
                case NotificationType.connectCell:
                case NotificationType.ieBadGatewayDiffSSID:
                case NotificationType.ieP1Detected:
                case NotificationType.ieStreamDetected:
                case NotificationType.ieDownloadDetected:
                case NotificationType.ieRoamingEvent:
                case NotificationType.dcaOptIn:
                case NotificationType.ie20mbGameDetected:
                case NotificationType.ieIntelligentBetterAPFound:
                case NotificationType.ieBetterAPFound:
                    addOnly = true;
                    break;

                // do nothing with these
                case NotificationType.networkDisconnected:
                case NotificationType.poorLinkSpeedFound:
                    addOnly = false;
                    break;

                default:
                    addOnly = false;
                    break;
            } 
            
            // Rebuild pass: an entry that isSameAs the new one takes the new text and count and
            // the method returns at once, leaving the list and placeholder as they were. Otherwise
            // each old entry is copied unless it is the placeholder or is paired with the new type
            // below.
            foreach (NotificationInfo ni in notificationList)
            {
                if (NotificationInfo.isSameAs(newni, ni))
                {
                    ni.notificationStr = newni.notificationStr;
                    ni.numOccurances = newni.numOccurances;
                    // The AP info is replaced only when the old entry has one and its BSSID
                    // differs from the new one's.
                    if ((ni.apinfo != null) && (ni.apinfo.BSSID != newni.apinfo.BSSID))
                    {
                        ni.apinfo = newni.apinfo;
                    }
                    return;
                }
                else if (ni.type == NotificationType.noRecommendations)
                {
                    continue;
                }

                // cutoffs to get the PAIRS of detected/clear flags correct for "addOnly" purposes
                if ((newni.type == NotificationType.ieLowLinkSpeedClear) && (ni.type == NotificationType.ieLowLinkSpeed)) continue;
                if ((newni.type == NotificationType.networkConnected) && (ni.type == NotificationType.networkDisconnected)) continue;
                if ((newni.type == NotificationType.networkDisconnected) && (ni.type == NotificationType.networkConnected)) continue;

                // The clear types for suggestPhy and suggestConnect remove only their own detected
                // type.
                if ((newni.type == NotificationType.suggestPhyClear) || (newni.type == NotificationType.suggestConnectClear))
                {
                    if (((newni.type == NotificationType.suggestPhyClear) && (ni.type == NotificationType.suggestPhy)) || ((newni.type == NotificationType.suggestConnectClear) && (ni.type == NotificationType.suggestConnect)))
                        continue;
                }

                // Each pair drops the older entry that the new type clears; for example ieP1Clear
                // removes ieP1Detected, and a new suggestConnect drops older suggestConnect and
                // connectFailed entries so only the latest suggestion remains.
                if (((newni.type == NotificationType.suggestConnect) && ((ni.type == NotificationType.connectFailed) || (ni.type == NotificationType.suggestConnect))) ||
                    ((newni.type == NotificationType.connectFailed) && (ni.type == NotificationType.suggestConnect)) ||
                    ((newni.type == NotificationType.vpnEnabled) && (ni.type == NotificationType.vpnInhibited)) ||
                    ((newni.type == NotificationType.serviceConnected) && (ni.type == NotificationType.serviceDisconnected)) ||
                    ((newni.type == NotificationType.poorLinkSpeedClear) && (ni.type == NotificationType.poorLinkSpeedFound)) ||
                    ((newni.type == NotificationType.introAcceptedClear) && ((ni.type == NotificationType.suggestPhy) || (ni.type == NotificationType.introAccepted))) ||
                    ((newni.type == NotificationType.notifyNow) && (ni.type == NotificationType.connectCell)) ||
                    ((newni.type == NotificationType.ieClearLowBSSLOAD) && (ni.type == NotificationType.lowbssLoad)) ||
                    ((newni.type == NotificationType.ieClearLowSignalQuality) && (ni.type == NotificationType.lowSignalQuality)) ||
                    ((newni.type == NotificationType.ieP1Clear) && (ni.type == NotificationType.ieP1Detected)) ||
                    ((newni.type == NotificationType.ieStreamClear) && (ni.type == NotificationType.ieStreamDetected)) ||
                    ((newni.type == NotificationType.ieDownloadClear) && (ni.type == NotificationType.ieDownloadDetected)) ||
                    ((newni.type == NotificationType.ieRoamingClear) && (ni.type == NotificationType.ieRoamingEvent)) ||
                    ((newni.type == NotificationType.ieBadGatewayDiffSSIDClear) && (ni.type == NotificationType.ieBadGatewayDiffSSID)) ||
                    ((newni.type == NotificationType.ie20mbGameClear) && (ni.type == NotificationType.ie20mbGameDetected)) ||
                    ((newni.type == NotificationType.dcaOptOut) && (ni.type == NotificationType.dcaOptIn)) ||
                    ((newni.type == NotificationType.ieClearIntelligentBetterAPFound) && (ni.type == NotificationType.ieIntelligentBetterAPFound)) ||
                    ((newni.type == NotificationType.ieClearBetterAPFound) && (ni.type == NotificationType.ieBetterAPFound))
                    )
                    continue;

                newNotificationList.Add(ni);
            }
            // The new item is appended after the surviving entries, so kept notifications stay in
            // arrival order.
            if (addOnly == true)
                newNotificationList.Add(newni);

            notificationList = newNotificationList;

            // After any non-null call the list is never empty: it either still holds the entry
            // that matched or gets the shared placeholder here.
            if (notificationList.Count == 0)
            {
                notificationList.Add(_noRecs);
            }

        }

        public MyMultiInterfaceMode getMultiInterfaceMode()
        {
            return base.getMultiInterfaceMode();           

        }

        /// <summary>
        /// Shows a toast for a suggested AP only when toasts are ToastON and kaps auto-connect is
        /// off, and skips BSSIDs listed in the HiddenPopUps JSON array from config.
        /// </summary>
        private void newSuggestedAP(APInfo info, string msg)
        {
            if (isToastEnabled() == (int)ToastMode.ToastON)
            {
                if (kaps.getAutoConnect() == false)
                {
                    // Re-read on each suggestion, so a BSSID added to HiddenPopUps since the last
                    // suggestion is skipped right away.
                    _hiddenAPPopupBSSIDs = JsonConvert.DeserializeObject<List<string>>(ServiceHelper.GetConfigAttributeString("HiddenPopUps", ""));
                    if (_hiddenAPPopupBSSIDs == null) // shouldn't happen, but if so initialize
                    {
                        _hiddenAPPopupBSSIDs = new List<string>();
                    }
                    if (_hiddenAPPopupBSSIDs.Contains(info.BSSID) == false)
                    {
                        UIUtils.StaticLogger.logger.SendInfo("***SENDING POPUP for " + info.BSSID + " " + info.SSID + " ***");
                        ToastHelper.ShowAPToast(msg, info.BSSID);
                    }
                    else
                        UIUtils.StaticLogger.logger.SendInfo("***Skipping popup for " + info.BSSID + " because it is in the hidden list " + _hiddenAPPopupBSSIDs?.ToString());
                }
            }
        }

        /// <summary>
        /// Keeps the previous connected state so networkConnected is posted once per restore. While
        /// the network is down it returns early and leaves bWiredConnected and bWirelessConnected
        /// at their last values.
        /// </summary>
        public void checkConnectivity()
        {
  
            if (isNetworkConnected() == false)
            {
                _previousconnected = false;
                return;
            }
            if (_previousconnected == false)
            {
                StaticLogger.logger.SendVerbose("Network Restored");
                newNotification(new NotificationInfo(NotificationType.networkConnected));
                _previousconnected = true;
            }
            bool wConn = false, wlessConn = false;
            // Any connected wired interface sets the wired flag and any connected wireless
            // interface sets the wireless flag; both can be true at once.
            foreach(ZaldeLio.INetworkInterfaceInfo info in getInterfaceList())
            {
                if (info.Connected == true)
                {
                    if (info.IsWired() == true)
                        wConn = true;
                    if (info.IsWireless() == true)
                        wlessConn = true;
                }
            }
            bWiredConnected = wConn;
            bWirelessConnected = wlessConn;
        }

        /// <summary>
        /// Reads the saved mode together with the paused mode; when the two differ, setMode pushes
        /// the saved mode to the service before it is returned.
        /// </summary>
        public ModeID getCurrentCatMode()
        {
            List<Category> catInfo = getCatList();
            ModeID pausedMode = default(ModeID);
            ModeID mode = getSavedCategoryMode(ref pausedMode);
            if(pausedMode!=mode)
            {
                setMode(mode); // syncronize the service data on pause state
            }
            return mode;
        }

        /// <summary>
        /// Runs the connect on a worker thread while the modal splash blocks the calling thread;
        /// ShowDialog returns only after the worker closes the splash through the dispatcher. A
        /// null apData does nothing.
        /// </summary>
        public void ConnectToApInfo(APInfo apData)
        {
            if (apData != null)
            {
                // The splash belongs to the calling thread, so the worker reaches it only through
                // Application.Current.Dispatcher.
                ConnectingWindow splash = new ConnectingWindow();
                splash.Owner = Application.Current.MainWindow;
                new Thread(delegate ()
                {
                    // Set on the worker thread and cleared on both of its exit paths.
                    currentlyAttemptingConnect = true;

                    try
                    {
                        kaps.ConnectToAP(apData);
                    }
                    catch (Exception e)
                    {
                        UIUtils.StaticLogger.logger.SendError("Exception calling kaps ConnectToAP - " + e.Message);
                        // If the connect call throws, the thread closes the splash window and
                        // clears currentlyAttemptingConnect before returning.
                        currentlyAttemptingConnect = false;
                        try
                        {
                            Application.Current.Dispatcher.Invoke(() => { splash.Close(); });
                        }
                        catch (Exception ex)
                        {
                            UIUtils.StaticLogger.logger.SendWarn("Exception: " + ex.Message);
                        }
                        return;
                    }

                    // Loop state: each pass sleeps one second, numSecChecked counts passes since
                    // the last reset, and numSecToWait is the timeout in passes.
                    bool endLoop = false;
                    bool bCredOpen = false;
                    string status = "";
                    int numSecToWait = 60;
                    int numSecChecked = 0;

                    UIUtils.StaticLogger.logger.SendVerbose("Starting Connect Loop");

                    while (endLoop == false)
                    {
                        numSecChecked++;
                        try
                        {
                            // While the credential prompt process runs, the counter stays at 0 so
                            // the user has unlimited time. Once the prompt closes, the counter
                            // jumps to 57, so the timeout check trips on the fourth pass after
                            // that.
                            if(Process.GetProcessesByName("WifiCredentialPrompter").Length > 0)
                            {
                                bCredOpen = true;
                                numSecChecked = 0;
                            }
                            else if(bCredOpen==true)
                            {
                                bCredOpen = false;
                                numSecChecked = numSecToWait - 3;
                            }
                        }
                        catch(Exception e)
                        {
                            UIUtils.StaticLogger.logger.SendError("Error in connect status thread - " + e.Message);
                        }

                        status = kaps.getConnectStatus();
                        // Leaves the waiting path on timeout (more than 60 passes with no
                        // credential prompt open) or as soon as the status is anything other than
                        // connecting, pending, external or cancel.
                        if ((!bCredOpen && numSecChecked > numSecToWait) || ((status != "connecting") && (status != "pending") && (status != "external") && (status != "cancel")))
                        {
                            // Example: a status stuck at "pending" shows ConnectFailed on pass 61
                            // and ends on pass 66, giving five seconds to read it; a status stuck
                            // at "connecting" takes the else branch and ends on pass 61 with no
                            // message.
                            if ((status == "pending") || (status == "external") || (status == "cancel")) // credential dialog problem
                            {
                                if (numSecChecked == numSecToWait + 1)
                                {
                                    Application.Current.Dispatcher.Invoke(() => { splash.SetMessage(StringDB.ConnectFailed); });
                                    UIUtils.StaticLogger.logger.SendVerbose("Connect Timed out");
                                }
                                if (numSecChecked > numSecToWait + 5) // wait 5 more seconds before closing the WWAN/manual dialog - giving user chance to read message
                                {
                                    endLoop = true;
                                    UIUtils.StaticLogger.logger.SendVerbose("Ending Connect Loop");
                                }
                            }
                            else
                            {
                                endLoop = true;
                            }
                        }

                        System.Threading.Thread.Sleep(1000);
                    }

                    // Raised on the worker thread with the final status, before the splash is
                    // closed.
                    if (ConnectProgressUpdate != null)
                    {
                        ConnectProgressUpdate(this, apData, status);
                    }
                    UIUtils.StaticLogger.logger.SendVerbose("Connect attempt ended with " + status);
                    currentlyAttemptingConnect = false;
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() => { splash.Close(); });
                    }
                    catch (Exception e)
                    {
                        UIUtils.StaticLogger.logger.SendWarn("Exception: " + e.Message);
                    }

                }).Start();
                // Raised on the calling thread after the worker starts, so the worker may already
                // be running or finished when subscribers see "pending".
                ConnectProgressUpdate?.Invoke(this, apData, "pending");

                //For alert dialogs use showdialog
                try
                {
                    splash.ShowDialog();
                }
                catch(Exception e)
                {
                    UIUtils.StaticLogger.logger.SendWarn("Exception: " + e.Message);
                }
                // After the splash closes, focus goes back to the main window and subscribers get
                // a last update with a null AP and the status kaps reports now.
                Application.Current.MainWindow.Activate();

                ConnectProgressUpdate?.Invoke(this, null, kaps.getConnectStatus());
                
            }
        }
        

        

        /// <summary>
        /// Turns analytics intelligence events into notifications. Gateway anomalies and the newest
        /// Helix roam or move event are read regardless of time, while the counted events only
        /// count when newer than earliestTime. Each counted category then posts either a detected
        /// notification with its count or its clear type. Always returns true.
        /// </summary>
        public bool checkForDBEvents(DateTime earliestTime)
        {
            int countP1 = 0, countDownload = 0, countStream = 0, countBetterAP = 0, countBetterAPVoice = 0;

            DateTime sdRecentTime = DateTime.MinValue;
            bool bP1 = false, bStream = false, bDownload = false; ;
            // STORE_AND_DOWNLOAD, STREAMING, and PRIORITY_01
            IIntelligenceEvents recentSD = null;
            if (AnalyticsHelper.analytics != null)
            {
                // and check for db events that want teeth
                foreach (IIntelligenceEvents row in AnalyticsHelper.analytics.GetIntelligenceEvents(false))
                {
                    if (row.ProviderID == (uint)AppProviders.Connect)
                    {
                        var eavData = JsonConvert.DeserializeObject<Dictionary<String, String>>(row.EAVData);


                        if (row.Type == (uint)ConnectEventTypes.GatewayAnomaly)
                        {
                            // A ClearingEvent whose value equals the remembered gateway MAC posts
                            // the clear, and a gatewayMAC that differs from it posts a diff-SSID
                            // notification and becomes the remembered MAC; either action ends the
                            // scan of that row. Example: with "" remembered, gatewayMAC M posts
                            // and stores M, and a later ClearingEvent M posts the clear and resets
                            // to "".
                            foreach (KeyValuePair<String, String> pair in eavData)
                            {
                                if (pair.Key.CompareTo("ClearingEvent") == 0)
                                {
                                    if (_prev_DIFF_SSID_Gateway.CompareTo(pair.Value) == 0)
                                    {
                                        newNotification(new NotificationInfo(NotificationType.ieBadGatewayDiffSSIDClear));
                                        _prev_DIFF_SSID_Gateway = "";
                                        break;
                                    }
                                }
                                else if (pair.Key.CompareTo("gatewayMAC") == 0)
                                {
                                    if (_prev_DIFF_SSID_Gateway.CompareTo(pair.Value) != 0)
                                    {
                                        newNotification(new NotificationInfo(NotificationType.ieBadGatewayDiffSSID, StringDB.IEDiffSSID, null, null, 0));
                                        _prev_DIFF_SSID_Gateway = pair.Value;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (row.Type == (uint)ConnectEventTypes.BssIntelligentRoamingValidation)
                        {
                            if (row.Time > earliestTime)
                            {
                                // An RTAudioDetected value of "true" in any case counts as a voice
                                // better-AP event; any other value, including one Boolean.TryParse
                                // rejects, counts as a plain better-AP event. Only the first
                                // RTAudioDetected pair in a row is used.
                                foreach (KeyValuePair<String, String> pair in eavData)
                                {
                                    if (pair.Key.CompareTo("RTAudioDetected") == 0)
                                    {
                                        bool isRTAudio;
                                        Boolean.TryParse(pair.Value, out isRTAudio);
                                        if (isRTAudio == true)
                                        {
                                            countBetterAPVoice++;
                                        }
                                        else
                                        {
                                            countBetterAP++;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (row.ProviderID == (uint)AppProviders.Helix)
                    {
                        // Roam and in-move events are not filtered by time; only the newest of
                        // them is kept for the link-speed check after the loop.
                        if ((row.Type == (uint)HelixEventTypes.HelixRoamEvent) || (row.Type == (uint)HelixEventTypes.HelixInMoveDetect))
                        {
                            if (row.Time > sdRecentTime)
                            {
                                sdRecentTime = row.Time;
                                recentSD = row;
                            }
                        }
                        else if (row.Time > earliestTime)
                        {
                            // Bad-handover and repeated-tone rows post and clear the roaming
                            // notification in row order, so the last such row in the enumeration
                            // decides the final state.
                            if (row.Type == (uint)HelixEventTypes.HelixRoamTriggerBadHandover)
                            {
                                newNotification(new NotificationInfo(NotificationType.ieRoamingEvent, StringDB.IEWifiBadMoved, null, null, 0));
                            }
                            else if (row.Type == (uint)HelixEventTypes.HelixRepeatedToneResult)
                            {
                                newNotification(new NotificationInfo(NotificationType.ieRoamingClear));
                            }
                            else if (row.Type == (uint)HelixEventTypes.HelixHgmP1Result)
                            {
                                bP1 = true;
                                countP1++;
                            }
                            else if (row.Type == (uint)HelixEventTypes.HelixHgmNpResult)
                            {
                                bDownload = true;
                                countDownload++;
                            }
                            else if (row.Type == (uint)HelixEventTypes.Helix3pResult)
                            {
                                // this is CPUP which is the same as stream for the new UI
                                bStream = true;
                                countStream++;
                            }
                        }
                    }
                }

                // Every call posts either the detected type or its clear for each category, so a
                // category with no recent rows is removed from the list. Example: two HgmP1Result
                // rows after earliestTime post ieP1Detected with a count of 2.
                if (bP1 == true)
                {
                    newNotification(new NotificationInfo(NotificationType.ieP1Detected, StringDB.IEPrio1Detected, null, null, countP1));
                }
                else
                {
                    newNotification(new NotificationInfo(NotificationType.ieP1Clear));
                }
                if (bDownload == true)
                {
                    newNotification(new NotificationInfo(NotificationType.ieDownloadDetected, StringDB.IEDownloadDetected, null, null, countDownload));
                }
                else
                {
                    newNotification(new NotificationInfo(NotificationType.ieDownloadClear));
                }

                if (bStream == true)
                {
                    newNotification(new NotificationInfo(NotificationType.ieStreamDetected, StringDB.IEStreamDetected, null, null, countStream));
                }
                else
                {
                    newNotification(new NotificationInfo(NotificationType.ieStreamClear));
                }

                // Both better-AP counts come from the Connect roaming-validation rows above.
                if (countBetterAP > 0)
                {
                    newNotification(new NotificationInfo(NotificationType.ieIntelligentBetterAPFound, StringDB.IEBetterAP, null, null, countBetterAP));
                }
                else
                {
                    newNotification(new NotificationInfo(NotificationType.ieClearIntelligentBetterAPFound));
                }

                if (countBetterAPVoice > 0)
                {
                    newNotification(new NotificationInfo(NotificationType.ieBetterAPFound, StringDB.IEBetterAPVoice, null, null, countBetterAPVoice));
                }
                else
                {
                    newNotification(new NotificationInfo(NotificationType.ieClearBetterAPFound));
                }

            }
            else
            {
                // Without analytics no notifications are posted and recentSD stays null, so the
                // link-speed block below is skipped as well.
                UIUtils.StaticLogger.logger.SendWarn("AnalyticsHelper was null!");
            }


            // check for low linkspeed
            if (recentSD != null)
            {
                // recentSD is the most recent Helix roam or move event: a roam event posts low
                // link speed, an in-move event clears it.
                if (recentSD.Type == (uint)HelixEventTypes.HelixRoamEvent)
                {
                    // Name and MACAddress fill %1 and %2 of the low-link-speed text; a missing key
                    // puts an empty string in its place.
                    var eavData = JsonConvert.DeserializeObject<Dictionary<String, String>>(recentSD.EAVData);
                    string eventstr = StringDB.RecEthLowLinkspeed;
                    eventstr = eventstr.Replace("%1", (eavData.ContainsKey("Name")?eavData["Name"]:""));
                    eventstr = eventstr.Replace("%2", (eavData.ContainsKey("MACAddress") ? eavData["MACAddress"] : ""));
                    newNotification(new NotificationInfo(NotificationType.ieLowLinkSpeed, eventstr));
                }
                else
                {
                    newNotification(new NotificationInfo(NotificationType.ieLowLinkSpeedClear));
                }
            }
            return true;
        }



        /// <summary>
        /// Picks a connected wired MAC, or else a wireless one, asks kaps.getDiag2 for a JSON
        /// dictionary, and returns its "blast" value in Mbps. It falls back to the max link rate
        /// when blast is under 0.5 or a VPN is found, and returns -1 when no interface is connected
        /// or when an error occurs before result is set.
        /// </summary>
        public double getLinkSpeed()
        {
            double result = -1;
            double maxSpeed = -1;

            try
            {
                string ethMac = "", wlessMac = "";
                // When several interfaces of one kind are connected, the last one enumerated
                // supplies the MAC.
                foreach (ZaldeLio.INetworkInterfaceInfo info in getInterfaceList().Where(x => x.Connected))
                {
                    if (info.Connected == true)
                    {
                        if (info.IsWired() == true)
                        {
                            ethMac =info.MACAddress;
                        }
                        if (info.IsWireless() == true)
                        {
                            wlessMac = info.MACAddress;
                        }
                    }
                }
                string response;
                // Wired takes priority: a wireless MAC is used only when no wired interface is
                // connected.
                if (ethMac != "")
                {
                    response = kaps.getDiag2(-1,ethMac);
                }
                else if (wlessMac != "")
                {
                    response = kaps.getDiag2(-1, wlessMac);
                }
                else
                    return -1;
                // The response is parsed as a flat string-to-string JSON object, and every pair is
                // logged verbatim.
                Dictionary<string, string> parsedResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(response);

                foreach (var keyValPair in parsedResponse)
                {
                    StaticLogger.logger.SendVerbose("got " + keyValPair.Key + " " + keyValPair.Value);
                }

                if (parsedResponse.ContainsKey("status") && parsedResponse.ContainsKey("blast"))
                {
                    string status = parsedResponse["status"];
                    // Only the "ok" and "scan" statuses are parsed; any other status keeps result
                    // at -1.
                    if (status == "ok" || status == "scan")
                    {
                        try
                        {
                            // A fixed "en" culture parses "." as the decimal separator whatever
                            // the user's locale, so "120.5" becomes 120.5.
                            CultureInfo ci = new CultureInfo("en");
                            result = Double.Parse(parsedResponse["blast"], ci);
                            // If linkrate_tx_mbps is missing or malformed, the exception is caught
                            // below after result is already set, and maxSpeed stays -1.
                            maxSpeed = Double.Parse(parsedResponse["linkrate_tx_mbps"], ci);
                        }
                        catch (Exception e)
                        {
                            StaticLogger.logger.SendError("Error parsing [" + parsedResponse["blast"] + "] to double - " + e.Message);
                        }

                    }
                    else
                    {
                        StaticLogger.logger.SendVerbose("Diag1 status = " + status);
                    }
                }
                else
                {
                    StaticLogger.logger.SendVerbose("Diag1 return does not include status and blast");
                }
                // For ethernet the max comes from the interface's LinkSpeedDown instead of the
                // diagnostic's tx link rate.
                if (ethMac != "") // override max speed for ethernet
                {
                    maxSpeed = base.getInterfaceInfoDetailed(ethMac).LinkSpeedDown;
                }
                // Example: blast 0.2 with a max of 300 returns 300; blast 120 with a max of 300
                // and no VPN returns 120.
                if ((result < 0.5) || (kaps.VPNFound() == true))
                {
                    result = maxSpeed;
                }
                // Called with the final result, so the fallback above gives 100 percent whenever
                // the max is nonzero, which posts the clear.
                checkPercentageOfMaxLinkRate(result, maxSpeed);


            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception when getting Diag1 " + e.Message);                
            }
            StaticLogger.logger.SendVerbose("Returning linkspeed of " + result.ToString());
            return result;
        }

        /// <summary>
        /// **Check if the gap betwen current LinkSpeed and Max Link Rate is too high, and we should show pop up message to warn users**
        /// </summary>
        /// <param name="linkspeed">LinkSpeed Rx/Tx in Mbps</param>
        /// <param name="max">Max Link Rate in Mbps</param>
        /// <returns>return the percentage of linkspeed/max </returns>
        public double checkPercentageOfMaxLinkRate(double linkspeed, double max)
        {
            double result = -1;

            // Example: 120 of 300 gives 40 and posts poorLinkSpeedFound; 150 of 300 gives exactly
            // 50 and posts the clear. A max of 0 gives infinity or NaN and a negative max gives a
            // negative value, all of which take the clear branch.
            result = (linkspeed / max)*100;

            

            //check percentage of max link rate and warn
            StaticLogger.logger.SendInfo("KAPS - returning percentage of max link rate " + result.ToString() + "% of " + max.ToString());
            if((result > 0.0) && (result < 50.0))
            {   
                StaticLogger.logger.SendVerbose("POOR_WIFI_GENERAL - low linkrate -- " + result.ToString());
                // newNotification does not add poorLinkSpeedFound to the list; the matching clear
                // below removes any poorLinkSpeedFound entry.
                newNotification(new NotificationInfo(NotificationType.poorLinkSpeedFound, StringDB.Rec_PoorWifi, null, null, 0));
            }
            else
            {
                StaticLogger.logger.SendVerbose("CLEAR_POOR_WIFI_GENERAL - linkrate good -- " + result.ToString());
                newNotification(new NotificationInfo(NotificationType.poorLinkSpeedClear, null, null, null, 0));
            }
            
            return result;
        }

        /// <summary>
        /// Looks the BSSID up in a fresh AP list from kaps.getAPs(true) and connects to the first
        /// match; an unknown BSSID does nothing.
        /// </summary>
        public void connectOnce(string BSSID)
        {
            // make sure you find the right one in the current list
            foreach (APInfo info in kaps.getAPs(true))
            {
                if (info.BSSID == BSSID)
                {
                    ConnectToApInfo(info);
                    break;
                }
            }
        }

        public void connectAlways()
        {
            kaps.setPassiveMode(false);
        }

        public List<APInfo> getStaticInterfaces()
        {
            return kaps.GetStaticIFs();
        }

        /// <summary>
        /// async void, so callers cannot await it and its exceptions are handled here;
        /// StartupTask.GetAsync finds "ICMTask" only if the app package declares a startup task
        /// with that id.
        /// </summary>
        public async void setStartUpTask(bool toEnable)
        {
            try
            {
                Windows.ApplicationModel.StartupTask startupTask = await Windows.ApplicationModel.StartupTask.GetAsync("ICMTask");
                StaticLogger.logger.SendInfo("Startup task state is " + startupTask.State.ToString());
                if (toEnable) 
                {
                    try
                    {

                    // Enable is requested only from Disabled; other states are logged above and
                    // left as they are.
                    if (startupTask.State == Windows.ApplicationModel.StartupTaskState.Disabled)
                    {

                        StaticLogger.logger.SendInfo("startup task requesting enable now");
                        Windows.ApplicationModel.StartupTaskState newState = await startupTask.RequestEnableAsync();
                        StaticLogger.logger.SendInfo("request result = " + newState.ToString());
                    }
                }
                catch(Exception e)
                    {
                    StaticLogger.logger.SendError("exception trying to set ICMTask as startup - " + e.Message);
                    }
                }
                else
                {
                    try
                    {
                        // Disables from any state other than Disabled.
                        if (startupTask.State != Windows.ApplicationModel.StartupTaskState.Disabled)
                        {
                            StaticLogger.logger.SendInfo("startup task disabling now");
                            startupTask.Disable();
                        }
                    }
                    catch (Exception e)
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
        /// Posts dcaOptIn, which newNotification keeps, only when consent is OPT_IN and
        /// AskLater_Prompt is true; otherwise dcaOptOut removes any dcaOptIn entry.
        /// </summary>
        public void checkDCAStatus()
        {
            if (RegistryHelper.GetConsentRegistry() == RegistryHelper.DCAConsentRegistry.OPT_IN && ServiceHelper.GetConfigAttributeBool("AskLater_Prompt", false))
            {
                newNotification(new NotificationInfo(NotificationType.dcaOptIn, StringDB.DCAAgree));
            }
            else 
            newNotification(new NotificationInfo(NotificationType.dcaOptOut));
        }

        /// <summary>
        /// A missing key or value counts as visible, and only a stored 0 returns false; a value
        /// that is not a DWORD throws on the cast, is logged, and keeps the default of true.
        /// </summary>
        public bool get_BT_visibility()
        {
            int BT_visible = 1; // default value in service
            try
            {
                Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Intel Connectivity " + "Network Service\\AppCFG");
                if (RK != null)
                {
                    BT_visible = (int)RK.GetValue("BTVisibility", 1);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for BTVisibility " + e.Message);

            }
            if (BT_visible != 0)
                return true;
            return false;
        }
        public bool GetLTPSStatus()
        {
            return kaps.GetLTPSStatus();
        }
        /// <summary>
        /// Closes the light effect on a new thread and returns that thread so the caller can Join
        /// it; returns null when InitializeMainWindow never created the effect. If Start fails, the
        /// exception is swallowed and the unstarted thread is still returned.
        /// </summary>
        public Thread StopAlririoLightEffect()
        {
            Thread stopALEThread = null;
            if (_alririoLightEffect != null)
            {
                stopALEThread = new Thread(delegate ()
                {
                    _alririoLightEffect.Close();
                });
                try
                {
                    stopALEThread.Start();
                }
                catch
                {
                    // Do nothing.
                }
            }
            return stopALEThread;
        }
    }
}
