/*
 * Connects the network service to the WPF interface. UIHelper extends ServiceHelper with registry
 * feature checks, category-priority modes, error flags and a notification list. KAPS events,
 * error-flag changes, link-speed checks and analytics events all pass through newNotification,
 * which merges each item into notificationList, drops the items it clears, and falls back to a
 * single "no recommendations" entry when nothing is left. Initialize has to run first: it hooks
 * the service, KAPS and high-contrast events and starts a background thread that turns the
 * system-wide idle and active events into IsIdleChanged; cleanupHelper stops that thread.
 * ConnectToApInfo shows a modal window while a worker thread polls KAPS for the connection result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using UIUtils;


namespace Zalrevia
{
    /// <summary>
    /// Shared helper behind the UI. It keeps the current notification list, connection flags and
    /// idle state that views read, and it turns service, registry and KAPS data into those values.
    /// </summary>
    public class UIHelper : ServiceHelper
    {
        /// <summary>
        /// The single KAPSHelper used for AP lists, connection attempts, diagnostics and VPN
        /// checks; its KAPSEvent is routed into newNotification by Initialize.
        /// </summary>
        public KAPSHelper kaps = new KAPSHelper();
        /// <summary>
        /// One shared placeholder instance, re-added by newNotification whenever the rebuilt list
        /// would be empty; newNotification also drops it as soon as anything else arrives.
        /// </summary>
        private NotificationInfo _noRecs = new NotificationInfo(NotificationType.NO_RECS, Zalrevia.Strings.StringDB.RecNoRecs);
        /// <summary>
        /// The path keeps the %programdata% variable unexpanded, so anything that opens it must
        /// expand environment variables first.
        /// </summary>
        private string _logDBFile = @"%programdata%\Intel\ConnectivityService\ActivityLog\ActivityLog.db";
        /// <summary>
        /// Auto-reset event used only to wake the listener thread's WaitAny calls during shutdown;
        /// each Set releases one waiting call and then resets itself.
        /// </summary>
        EventWaitHandle QuitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

        public UIHelper()
        { 
        }

        /// <summary>
        /// Maps the adapter and AP PHY types to display text. Legacy types get fixed strings, while
        /// the 11n/ac/ax/be entries use localized generation names from StringDB. newNotification
        /// looks these keys up to fill the AP_GETTING_SLOW message.
        /// </summary>
        public static Dictionary<PhyType, string> PhyToString = new Dictionary<PhyType, string>()
        {
            { PhyType.DOT11_PHY_TYPE_UNKNOWN, "Unknown" },
            { PhyType.DOT11_PHY_TYPE_A, "802.11A" },
            { PhyType.DOT11_PHY_TYPE_B, "802.11B" },
            { PhyType.DOT11_PHY_TYPE_G, "802.11G" },
            { PhyType.DOT11_PHY_TYPE_11N_4X4_2CHAIN, Zalrevia.Strings.StringDB.wifi4 },
            { PhyType.DOT11_PHY_TYPE_11AC, Zalrevia.Strings.StringDB.wifi5 },
            { PhyType.DOT11_PHY_TYPE_11AX, Zalrevia.Strings.StringDB.wifi6 },
            { PhyType.DOT11_PHY_TYPE_11BE, Zalrevia.Strings.StringDB.wifi7 }
        };

        /// <summary>
        /// Pairs each mode with the category it favours; PROD maps to the category named DEFAULT,
        /// and the DEFAULT mode maps to NONE.
        /// </summary>
        public static Dictionary<ModeID, CategoryID> ModeToBoostedCat = new Dictionary<ModeID, CategoryID>()
        {
            { ModeID.VOICE, CategoryID.REALTIME },
            { ModeID.GAME,CategoryID.GAMES},
            { ModeID.STREAM, CategoryID.STREAMING},
            { ModeID.PROD, CategoryID.DEFAULT},
            { ModeID.DEFAULT,CategoryID.NONE}
        };

        /// <summary>
        /// Priority table for the VOICE mode, keyed by category. setMode passes each value
        /// unchanged to SetCategoryPrio. Values can repeat, as with WEBDOWNLOAD and DOWNLOAD
        /// sharing 5, and USERDEFINED and NONE are absent, so setMode leaves those two categories
        /// alone.
        /// </summary>
        public static Dictionary<CategoryID, int> config_voice = new Dictionary<CategoryID, int>()
        {
            { CategoryID.GAMES, 2 },
            { CategoryID.REALTIME, 1 },
            { CategoryID.STREAMING, 3 },
            { CategoryID.DEFAULT, 4 },
            { CategoryID.WEBDOWNLOAD, 5 },
            { CategoryID.DOWNLOAD, 5 }
        };
        /// <summary>
        /// GAME mode table: the same values as the default table except that GAMES and REALTIME
        /// swap, giving GAMES 1 and REALTIME 2.
        /// </summary>
        public static Dictionary<CategoryID, int> config_games = new Dictionary<CategoryID, int>()
        {
            { CategoryID.GAMES, 1 },
            { CategoryID.REALTIME, 2 },
            { CategoryID.STREAMING, 3 },
            { CategoryID.DEFAULT, 4 },
            { CategoryID.WEBDOWNLOAD, 5 },
            { CategoryID.DOWNLOAD, 5 }
        };
        /// <summary>
        /// STREAM mode table: STREAMING is raised from 3 to 2, so it shares 2 with GAMES.
        /// </summary>
        public static Dictionary<CategoryID, int> config_streaming = new Dictionary<CategoryID, int>()
        {
            { CategoryID.GAMES, 2 } ,
            { CategoryID.REALTIME, 1 },
            { CategoryID.STREAMING, 2 },
            { CategoryID.DEFAULT, 4 },
            { CategoryID.WEBDOWNLOAD, 5 },
            { CategoryID.DOWNLOAD, 5 }
        };
        /// <summary>
        /// PROD mode table: the DEFAULT category is raised from 4 to 3, so it shares 3 with
        /// STREAMING.
        /// </summary>
        public static Dictionary<CategoryID, int> config_prod = new Dictionary<CategoryID, int>()
        {
            { CategoryID.GAMES, 2 },
            { CategoryID.REALTIME, 1 },
            { CategoryID.STREAMING, 3 },
            { CategoryID.DEFAULT, 3 },
            { CategoryID.WEBDOWNLOAD, 5 },
            { CategoryID.DOWNLOAD, 5 }
        };
        /// <summary>
        /// Baseline table. VOICE uses identical values, so choosing either mode produces the same
        /// priorities.
        /// </summary>
        public static Dictionary<CategoryID, int> config_default = new Dictionary<CategoryID, int>()
        {
            { CategoryID.GAMES, 2 },
            { CategoryID.REALTIME, 1 },
            { CategoryID.STREAMING, 3 },
            { CategoryID.DEFAULT, 4 },
            { CategoryID.WEBDOWNLOAD, 5 },
            { CategoryID.DOWNLOAD, 5 }
        };
        
        /// <summary>
        /// Lookup used by setMode. Every ModeID member has an entry, so indexing with any in-range
        /// mode does not throw.
        /// </summary>
        public static Dictionary<ModeID, Dictionary<CategoryID, int>> ModeIDToConfig = new Dictionary<ModeID, Dictionary<CategoryID, int>>()
        {
            { ModeID.GAME, config_games },
            { ModeID.PROD, config_prod },
            { ModeID.STREAM, config_streaming },
            { ModeID.VOICE, config_voice },
            { ModeID.DEFAULT, config_default }
        };

        /// <summary>
        /// Stored as an int under the "CategoryMode" config attribute. getCurrentCatMode treats
        /// anything outside DEFAULT..PROD as invalid, which relies on these members staying
        /// contiguous.
        /// </summary>
        public enum ModeID
        {
            DEFAULT = 0,
            VOICE,
            GAME,
            STREAM,
            PROD
        }

        /// <summary>
        /// setMode casts these values to int to index categoryStrs, so member order has to match
        /// the order of names in that array.
        /// </summary>
        public enum CategoryID
        { 
            GAMES = 0,
            REALTIME,
            STREAMING,
            DEFAULT,
            WEBDOWNLOAD,
            DOWNLOAD,
            USERDEFINED,
            NONE
        }

        /// <summary>
        /// Bit flags that can be combined; updateErrorFlags and getErrorMsg test each bit on its
        /// own with HasFlag.
        /// </summary>
        [Flags]
        public enum Errors
        {
            NONE = 0x0,
            SERVICE_DISCONNECTED = 0x1,
            BWC_DISABLED = 0x2,
            NETWORK_DISCONNECTED = 0x4,
            KAPS_DISCONNECTED = 0x8,
            WIFI_DISABLED = 0x10,
            VPN_INHIBITED = 0x20,
            WIFI_MISSING = 0x40,
            INVALID_PLATFORM = 0x80,
            WWAN_ALWAYS = 0x100
        }

        /// <summary>
        /// True only while ConnectToApInfo's worker thread runs, from just before kaps.ConnectToAP
        /// until the connect loop ends or the call throws.
        /// </summary>
        public bool currentlyAttemptingConnect = false;
        /// <summary>
        /// Both flags are refreshed only by checkConnectivity when the network is connected; while
        /// it is disconnected they keep their last values.
        /// </summary>
        public bool bWiredConnected = false;
        public bool bWirelessConnected = false;

        /// <summary>
        /// Written by the listener thread just before each IsIdleChanged invocation, so it always
        /// matches the last value raised.
        /// </summary>
        public bool bIsIdle = false;
        /// <summary>
        /// Raised from Initialize only when high contrast is already on, and again from the
        /// SystemParameters handler on every change.
        /// </summary>
        public delegate void HighContrastHandler(object sender, bool bOn);
        public event HighContrastHandler? HighContrastChanged;

        /// <summary>
        /// Raised from the listener thread rather than the UI thread, so handlers that touch
        /// controls have to marshal to the dispatcher.
        /// </summary>
        public delegate void IdleChangedHandler(object sender, bool bIsIdle);
        public event IdleChangedHandler? IsIdleChanged;

        /// <summary>
        /// BSSID of the last BETTER_AP suggestion. A popup is shown only when a new suggestion
        /// differs from it, and CLEAR_BETTER_AP resets it to null so the same AP can trigger a
        /// popup again.
        /// </summary>
        private string _prevSuggestion;

        /// <summary>
        /// Remembers the last connected state seen by checkConnectivity, so CLEAR_NO_INTERNET is
        /// sent once per reconnect rather than on every call.
        /// </summary>
        private bool _previousconnected = false;
        private bool _previousethlowls = false;

        private bool _isHighContrast = false;
        /// <summary>
        /// Cache for isVPro, valid only once _checkedVpro is true.
        /// </summary>
        private bool _isVpro = false;
        private bool _checkedVpro = false;

        /// <summary>
        /// Reloaded from the "HiddenPopUps" config attribute on every suggestion, so changes saved
        /// elsewhere take effect without a restart.
        /// </summary>
        private List<string> _hiddenAPPopupBSSIDs;

        /// <summary>
        /// Order matters. Service events are hooked and the status checked before KAPS events can
        /// arrive, and handlers attached before this call receive the initial HighContrastChanged.
        /// The listener thread starts last. Calling this twice adds duplicate subscriptions and a
        /// second thread.
        /// </summary>
        public void Initialize()
        {
            SBVersionMismatch += VersionMismatch;
            CheckServiceStatus();
            kaps.KAPSEvent += Kaps_KAPSEvent;

            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
            // The live value is read and stored here because StaticPropertyChanged reports only
            // later changes, not the state at startup.
            var highContrast = (bool)SystemParameters.HighContrast;
            _isHighContrast = highContrast;
            if (_isHighContrast)
            {
                HighContrastChanged?.Invoke(this, _isHighContrast);
            }
             
            startListenerThread();
        }

        private bool _cancelThreadRequested = false;
        private Thread _listenerThread;

        /// <summary>
        /// Resets the cancel flag so the thread can be started again after stopListenerThread. The
        /// outer loop retries every 30 seconds while the service is down or the global events do
        /// not exist yet, and the inner loop then alternates between waiting for idle and waiting
        /// for active.
        /// </summary>
        private void startListenerThread()
        {
            _cancelThreadRequested = false;

            _listenerThread = new Thread(async () => 
            {
                StaticLogger.logger.SendVerbose("Beginning of Listener Thread");

                while (!_cancelThreadRequested)
                {
                    if (isServiceConnected())
                    {
                        try
                        {
                            EventWaitHandle? idleWaitHandle, activeWaitHandle;

                            // The named events live in the Global namespace and are opened, never
                            // created, here, so whatever signals idle and active has to create
                            // them first; until then this retries every 30 seconds.
                            if (!EventWaitHandle.TryOpenExisting(@"Global\RN_Idle", out idleWaitHandle))
                            {
                                StaticLogger.logger.SendWarn("failed to open Global\\RN_Idle");
                                await Task.Delay(30 * 1000);
                                continue;
                            }

                            if (!EventWaitHandle.TryOpenExisting(@"Global\RN_Active", out activeWaitHandle))
                            {
                                StaticLogger.logger.SendWarn("failed to open Global\\RN_Active");
                                await Task.Delay(30 * 1000);
                                continue;
                            }

                            while (!_cancelThreadRequested)
                            {
                                // Index 0 means the idle event fired. Index 1 is QuitHandle, which
                                // skips to the loop test so the cancel flag set by
                                // stopListenerThread ends the thread.
                                if (WaitHandle.WaitAny([idleWaitHandle, QuitHandle]) == 0)
                                {
                                    StaticLogger.logger.SendInfo("IDLE global event - stopping update thread and waiting for ACTIVE");
                                    bIsIdle = true;
                                    IsIdleChanged?.Invoke(this, bIsIdle);

                                    // After going idle the thread blocks until active or quit. If
                                    // quit wins, bIsIdle stays true and no active notification is
                                    // raised.
                                    if (WaitHandle.WaitAny([activeWaitHandle, QuitHandle]) == 0)
                                    {
                                        StaticLogger.logger.SendInfo("ACTIVE global event - starting update thread and waiting for IDLE");
                                        bIsIdle = false;
                                        IsIdleChanged?.Invoke(this, bIsIdle);
                                    }

                                }

                            } //end of while

                        }
                        catch (ThreadInterruptedException ex)
                        {
                            // An interrupt is treated as a permanent stop: the flag ends the outer
                            // loop instead of retrying like other exceptions.
                            StaticLogger.logger.SendError("Listener thread interrupted, stopping thread - " + ex.Message);
                            _cancelThreadRequested = true;
                            continue;
                        }
                        catch (Exception ex)
                        {
                            StaticLogger.logger.SendError("Error during listener thread - " + ex.Message);
                            await Task.Delay(30 * 1000);
                        }
                    }
                    else
                    {
                        await Task.Delay(30 * 1000);
                    }
                } //end of while cancel requested
                
                StaticLogger.logger.SendVerbose("end of Listener Thread");
                return;

            });
            // As a background thread it does not keep the process alive if cleanupHelper is never
            // called.
            _listenerThread.IsBackground = true;
            _listenerThread.SetApartmentState(ApartmentState.STA);
            _listenerThread.Start();
        }

        /// <summary>
        /// The flag has to be set before QuitHandle is signalled; otherwise the woken WaitAny would
        /// loop back and block again.
        /// </summary>
        private void stopListenerThread()
        {
            StaticLogger.logger.SendVerbose("Stopping listener thread");
            _cancelThreadRequested = true;
            QuitHandle.Set();    
        }

        /// <summary>
        /// Only stops the listener thread; the event subscriptions made in Initialize stay
        /// attached.
        /// </summary>
        public void cleanupHelper()
        {
            stopListenerThread();
        }

        /// <summary>
        /// StaticPropertyChanged fires for many system parameters, so only the "HighContrast" name
        /// updates the cache and raises the event.
        /// </summary>
        private void SystemParameters_StaticPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HighContrast")
            {
                _isHighContrast = (bool)SystemParameters.HighContrast;
                StaticLogger.logger.SendVerbose("High Contrast Changed - " + _isHighContrast);
                HighContrastChanged?.Invoke(this, _isHighContrast);
            }
        }

        /// <summary>
        /// Reads SystemParameters directly each time instead of returning the cached
        /// _isHighContrast.
        /// </summary>
        public bool isHighContrast()
        {
            return (bool)SystemParameters.HighContrast;
        }

        /// <summary>
        /// The result is cached only after the registry key opens. A missing key or an exception
        /// leaves _checkedVpro false, so later calls read the registry again.
        /// </summary>
        public bool isVPro()
        {
            if (_checkedVpro)
            {
                return _isVpro;
            }

            int val = 0;

            try
            {
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Intel Connectivity Network " +
                    "Service\\AppCFG");
                if (Key != null)
                {
                    // Only a stored value of exactly 1 counts as vPro. The int cast throws for
                    // non-DWORD data, which the catch below turns into false.
                    val = (int)Key.GetValue("vPro", 0);
                    _checkedVpro = true;
                }
            }
            catch
            {
                StaticLogger.logger.SendError("Exception looking for vPro registry entry");
            }

            _isVpro = val == 1;
            return _isVpro;
        }

        /// <summary>
        /// Forwards every KAPS notification into the shared list logic, so KAPS and local checks
        /// are merged the same way.
        /// </summary>
        void Kaps_KAPSEvent(object? sender, NotificationInfo ni)
        {
            newNotification(ni);
        }


        /// <summary>
        /// Any nonzero PlatformValid counts as valid. A missing key, a missing value or a read
        /// error all yield false.
        /// </summary>
        public bool isValidPlatform()
        {
            int val = 0;

            try
            {
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\Connectivity");
                if (Key != null)
                {
                    val = (int)Key.GetValue("PlatformValid", 0);
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("Exception looking for PlatformValid " + ex.Message);
            }

            if (val != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Only bit 0x2 of Intel_HWConfig is tested: a value of 3 gives true, while 1 or 4 give
        /// false.
        /// </summary>
        public bool isDoubleConnectHW()
        {
            int val = 0;

            try
            {
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\Connectivity");
                if (Key != null)
                {
                    val = (int)Key.GetValue("Intel_HWConfig", 0);
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("Exception looking for Intel_HWConfig " + ex.Message);
            }

            if ((val & 0x2) == 0x2)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Any positive App_DisableNormalization value disables normalization; zero, negative or
        /// absent values leave it enabled.
        /// </summary>
        public bool isNormalizingDisabled()
        {
            int val = 0;

            try
            {
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\ICPS");
                if (Key != null)
                {
                    val = (int)Key.GetValue("App_DisableNormalization", 0);
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("Exception looking for PlatformValid " + ex.Message);
            }

            if (val > 0)
                return true;
            else
                return false;
        }

        public bool isMultiInterfaceDisabled()
        {
            //DWORD value for fMinimizeConnections is 1 to disable MI, 0 (or not present) to leave it enabled
            int val = 0;

            try
            {
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(@"Software\Policies\Microsoft\Windows\WcmSvc\GroupPolicy");
                if (Key != null)
                {
                    val = (int)Key.GetValue("fMinimizeConnections", 0);
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("Exception looking for isMultiInterfaceDisabled " + ex.Message);
            }

            if (val == 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Looks up the category by name in the current list, moves the first match to the given
        /// priority, and then refreshes categories. A null list returns before UpdateCategories
        /// runs, but an unmatched name still triggers the refresh.
        /// </summary>
        public void SetCategoryPrio(string catName, int prio)
        {
            List<ZaldeLio.ICategoryInfo> clist = new List<ZaldeLio.ICategoryInfo>();
            clist = getCatList();

            if (clist == null)
                return;

            foreach (var ci in clist)
            {
                if (ci.Name == catName)
                {
                    MoveCategoryNoIndex(ci, prio);
                    break;
                }
            }
            UpdateCategories();
        }

        /// <summary>
        /// For each of four flags, a flag that was set before and is clear now sends its CLEAR
        /// notification first, and any flag set now is re-sent on every call, relying on
        /// newNotification's duplicate check. NETWORK_DISCONNECTED sends NO_INTERNET, which
        /// newNotification does not list itself but uses to remove CLEAR_NO_INTERNET entries.
        /// </summary>
        public void updateErrorFlags(Errors oldflags, Errors newflags)
        {
            if(oldflags.HasFlag(Errors.WWAN_ALWAYS) && !newflags.HasFlag(Errors.WWAN_ALWAYS))
            {
                newNotification(new NotificationInfo(NotificationType.CLEAR_WWAN_ALWAYS));
            }

            if (newflags.HasFlag(Errors.WWAN_ALWAYS))
            {
                newNotification(new NotificationInfo(NotificationType.WWAN_ALWAYS, Zalrevia.Strings.StringDB.CellAlways));
            }


            if (oldflags.HasFlag(Errors.SERVICE_DISCONNECTED) && !newflags.HasFlag(Errors.SERVICE_DISCONNECTED))
            {
                newNotification(new NotificationInfo(NotificationType.CLEAR_SERVICE_DISCONNECTED));
            }

            if (newflags.HasFlag(Errors.SERVICE_DISCONNECTED))
            {
                newNotification(new NotificationInfo(NotificationType.SERVICE_DISCONNECTED, Zalrevia.Strings.StringDB.ErrServiceDisconnected));
            }

            if (oldflags.HasFlag(Errors.VPN_INHIBITED) && !newflags.HasFlag(Errors.VPN_INHIBITED))
            {
                newNotification(new NotificationInfo(NotificationType.CLEAR_VPN_INHIBITED));
            }

            if (newflags.HasFlag(Errors.VPN_INHIBITED))
            {
                newNotification(new NotificationInfo(NotificationType.VPN_INHIBITED, Zalrevia.Strings.StringDB.ErrVPNInhibited));
            }

            if (oldflags.HasFlag(Errors.NETWORK_DISCONNECTED) && !newflags.HasFlag(Errors.NETWORK_DISCONNECTED))
            {
                newNotification(new NotificationInfo(NotificationType.CLEAR_NO_INTERNET));
            }

            if (newflags.HasFlag(Errors.NETWORK_DISCONNECTED))
            {
                newNotification(new NotificationInfo(NotificationType.NO_INTERNET));
            }
        }

        /// <summary>
        /// Builds a debug text in which some flags hide others. SERVICE_DISCONNECTED suppresses the
        /// network and BWC texts, and KAPS_DISCONNECTED suppresses the WiFi and VPN texts. For
        /// example, SERVICE_DISCONNECTED | NETWORK_DISCONNECTED | WIFI_DISABLED gives " *Service
        /// Disconnected* *WIFI Disabled*". WWAN_ALWAYS never produces text, and NONE returns an
        /// empty string.
        /// </summary>
        public string getErrorMsg(Errors flags)
        {
            string msg = "";

            if (flags == Errors.NONE)
                return msg;

            if(flags.HasFlag(Errors.SERVICE_DISCONNECTED))
            {
                msg = msg + " *Service Disconnected*";
            }
            else
            {
                if (flags.HasFlag(Errors.NETWORK_DISCONNECTED))
                {
                    msg = msg + " *Network Disconnected* ";
                }

                if (flags.HasFlag(Errors.BWC_DISABLED))
                {
                    msg = msg + " *BWC Disabled*";
                }
            }

            if (flags.HasFlag(Errors.KAPS_DISCONNECTED))
            {
                msg = msg + " *KAPS Disconnected*";
            }
            else
            {
                if (flags.HasFlag(Errors.WIFI_DISABLED))
                {
                    msg = msg + " *WIFI Disabled*";
                }

                if (flags.HasFlag(Errors.WIFI_MISSING))
                {
                    msg = msg + " *WIFI Interface Missing*";
                }

                if (flags.HasFlag(Errors.VPN_INHIBITED))
                {
                    msg = msg + " *VPN Inhibited*";
                }
            }

            if (flags.HasFlag(Errors.INVALID_PLATFORM))
            {
                msg = msg + " *Invalid Platform*";
            }

            return msg;
        }


        /// <summary>
        /// Only logs the two major versions; the connection continues regardless.
        /// </summary>
        private void VersionMismatch(object sender, int sbVersionMajor, int serviceVersionMajor)
        {
            StaticLogger.logger.SendWarn("Version mismatch - sdk version " + sbVersionMajor.ToString() + " service version " + serviceVersionMajor.ToString());
        }


        /// <summary>
        /// First decides whether the incoming item should be listed and fills in its localized
        /// text. It then rebuilds notificationList, keeping existing items except NO_RECS and those
        /// the new item clears or replaces, and finally restores the placeholder if nothing
        /// remains. A null argument empties the list entirely, and the placeholder is not re-added
        /// in that case.
        /// </summary>
        public void newNotification(NotificationInfo newni)
        {
            if (newni == null)
            {
                notificationList.Clear();
                return;
            }
         
            bool notificationAdded = true; //flag tells us whether we need to display 'NO Recommendations'

            List<NotificationInfo> newList = new List<NotificationInfo>(); 

            //KAPSEvent
            if (newni.type == NotificationType.AP_GETTING_SLOW)
            {
                // Corporate APs get no slow-AP entry. Otherwise %1 becomes the adapter's PHY name
                // and %2 the AP's best PHY name, both taken from PhyToString.
                if (kaps.isCorpAP())
                {
                    notificationAdded = false;
                }
                else
                {
                    newni.notificationStr = Zalrevia.Strings.StringDB.Rec_Adapter_GT_AP.Replace("%1", PhyToString[kaps.adapter_phy]);
                    newni.notificationStr = newni.notificationStr.Replace("%2", PhyToString[newni.apinfo.highestPhy]);
                }
            }
            else if (newni.type == NotificationType.GOOD_AP_GETTING_SLOW)
            {
                notificationAdded = false;
            }
            else if (newni.type == NotificationType.CLEAR_BETTER_AP)
            {
                _prevSuggestion = null;
                notificationAdded = false;
            }
            else if (newni.type == NotificationType.BETTER_AP)
            {
                // An empty incoming string or no current connection suppresses the suggestion. The
                // incoming text is only checked for emptiness here and is then replaced by the
                // localized template filled with the SSID.
                if (newni.notificationStr == "" || kaps.GetConnectedAP() == null)
                {
                    notificationAdded = false;
                }
                else
                {
                    newni.notificationStr = Zalrevia.Strings.StringDB.Rec_BetterAP.Replace("%1", newni.apinfo.SSID);
                    // Popups are throttled per BSSID: repeated suggestions for the same AP update
                    // the list entry but do not raise a new toast.
                    if( _prevSuggestion == null || _prevSuggestion != newni.apinfo.BSSID)
                    {
                       newSuggestedAP(newni.apinfo, newni.notificationStr);
                    }
                    _prevSuggestion = newni.apinfo.BSSID;
                }
            }
            else if (newni.type == NotificationType.WIFI_INTERFERENCE)
            {
                newni.notificationStr = Zalrevia.Strings.StringDB.RecWifiInterference;
            }
            else if (newni.type == NotificationType.ETH_LOW_LINKSPEED || 
                     newni.type == NotificationType.NO_SCAN_NO_ETH|| 
                     newni.type == NotificationType.NO_SCAN_NO_WIFI||
                     newni.type == NotificationType.WWAN_ALWAYS||
                     newni.type == NotificationType.WWAN_CR)
            {
                // These types arrive with their text already set by the caller, so they are listed
                // unchanged.
                notificationAdded = true;
            }
            else if(newni.type == NotificationType.POOR_WIFI_GENERAL || newni.type == NotificationType.NO_INTERNET)
            {
                // Neither type is listed, but each still passes through the loop below, so
                // NO_INTERNET removes CLEAR_NO_INTERNET entries.
                notificationAdded = false;

            }
            else if (newni.type == NotificationType.VPN_INHIBITED)
            {
                newni.notificationStr = Zalrevia.Strings.StringDB.ErrVPNInhibited;
            }
            else if (newni.type == NotificationType.SERVICE_DISCONNECTED)
            {
                newni.notificationStr = Zalrevia.Strings.StringDB.ErrServiceDisconnected;
            }
            else
            {
                // Every CLEAR_* type ends here, so clears only remove entries in the loop and
                // never appear in the list themselves.
                notificationAdded = false;
            }


            // The loop copies survivors into newList instead of removing items from
            // notificationList, which would break the enumeration.
            foreach (NotificationInfo ni in notificationList)
            {
                // A duplicate is updated in place and the method returns at once, so the rest of
                // the rebuild is skipped: NO_RECS and other entries are left as they were, and the
                // new item is not appended.
                if (NotificationInfo.isSameAs(newni, ni))  //update if duplicate
                {
                    ni.notificationStr = newni.notificationStr;
                    // The AP info is replaced only when the stored entry has AP info and its BSSID
                    // differs from the incoming one.
                    if(ni.apinfo != null && ni.apinfo.BSSID != newni.apinfo.BSSID)
                    {
                        ni.apinfo = newni.apinfo;
                    }
                    return;
                }
                else
                {
                    //drop 'no recommendations' and notifications that the new one clears or replaces
                    if ((ni.type == NotificationType.NO_RECS) ||
                        (newni.type == NotificationType.CLEAR_ETH_LOW_LINKSPEED && ni.type == NotificationType.ETH_LOW_LINKSPEED) ||
                        (newni.type == NotificationType.CLEAR_NO_INTERNET && ni.type == NotificationType.NO_INTERNET) ||
                        (newni.type == NotificationType.NO_INTERNET && ni.type == NotificationType.CLEAR_NO_INTERNET) ||
                        (newni.type == NotificationType.BETTER_AP && (ni.type == NotificationType.CLEAR_BETTER_AP || ni.type == NotificationType.BETTER_AP)) ||
                        (newni.type == NotificationType.CLEAR_BETTER_AP && ni.type == NotificationType.BETTER_AP) ||
                        (newni.type == NotificationType.CLEAR_VPN_INHIBITED && ni.type == NotificationType.VPN_INHIBITED) ||
                        (newni.type == NotificationType.CLEAR_SERVICE_DISCONNECTED && ni.type == NotificationType.SERVICE_DISCONNECTED) ||
                        (newni.type == NotificationType.CLEAR_POOR_WIFI_GENERAL && ni.type == NotificationType.POOR_WIFI_GENERAL) ||
                        (newni.type == NotificationType.CLEAR_AP_GETTING_SLOW && (ni.type == NotificationType.AP_GETTING_SLOW || ni.type == NotificationType.GOOD_AP_GETTING_SLOW)) ||
                        (newni.type == NotificationType.CLEAR_WWAN_ALWAYS && ni.type == NotificationType.WWAN_ALWAYS) || //clear always, remove always
                        (newni.type == NotificationType.CLEAR_WWAN_CR && ni.type == NotificationType.WWAN_CR)) //clear CR, remove CR
                    {
                        // Skipping means the entry is not copied, so it disappears when newList
                        // replaces the list.
                        continue;
                    }
                    else if(newni.type == NotificationType.ONE_AP && 
                            ni.type == NotificationType.BETTER_AP && ni.apinfo != null && ni.apinfo.BSSID == newni.apinfo.BSSID)
                    {
                        // ONE_AP removes only the BETTER_AP entry that suggests the same BSSID;
                        // BETTER_AP entries for other APs are kept.
                        continue;
                    }
                    else
                    {
                        newList.Add(ni);
                    }
                }
            }

            if (notificationAdded)
            {
                newList.Add(newni);
            }

            // Replaces the list object instead of mutating it, so code holding the old reference
            // keeps the previous contents.
            notificationList = newList;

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
        /// Shows a toast only when toasts are enabled (value 1) and KAPS auto-connect is off, and
        /// then only if the BSSID is not in the user's hidden-popup list.
        /// </summary>
        private void newSuggestedAP(APInfo info, string msg)
        {
            if (isToastEnabled() == 1 && !kaps.getAutoConnect())
            {
                // The setting holds a JSON array of BSSIDs; an empty or absent value deserializes
                // to null, which is replaced by an empty list below.
                _hiddenAPPopupBSSIDs = JsonConvert.DeserializeObject<List<string>>(GetConfigAttributeString("HiddenPopUps", ""));
                if (_hiddenAPPopupBSSIDs == null)
                {
                    _hiddenAPPopupBSSIDs = new List<string>();
                }

                if (!_hiddenAPPopupBSSIDs.Contains(info.BSSID))
                {
                    StaticLogger.logger.SendInfo("***SENDING POPUP for " + info.BSSID + " " + info.SSID + " ***");

                    ToastHelper.ShowAPToast(msg, info.BSSID);
                }
                else
                {
                    StaticLogger.logger.SendInfo("***Skipping popup for " + info.BSSID + " because it is in the hidden list " + (_hiddenAPPopupBSSIDs?.ToString()));
                }
            }
        }

        /// <summary>
        /// Sends CLEAR_NO_INTERNET only on the transition from disconnected to connected,
        /// optionally checks the analytics events, and then recomputes the wired and wireless
        /// flags. When disconnected it returns early, so those flags are not updated.
        /// </summary>
        public void checkConnectivity(bool checkDBForEvents = false)
        {
            if (isNetworkConnected())
            {
                if (!_previousconnected)
                {
                    StaticLogger.logger.SendVerbose("Network Restored");
                    newNotification(new NotificationInfo(NotificationType.CLEAR_NO_INTERNET));
                    _previousconnected = true;
                }

                if (checkDBForEvents)
                {
                    checkForDBEvents();
                }
            }
            else
            {
                _previousconnected = false;
                return;
            }

            bool connectedWired = false;
            bool connectedWireless = false;

            //determine if either/both wired or wireless interface connected
            foreach(ZaldeLio.INetworkInterfaceInfo info in getInterfaceList())
            {
                // An interface can set both flags if it reports itself as wired and wireless; any
                // connected interface of each kind is enough.
                if(info.Connected)
                {
                    if(info.IsWired())
                        connectedWired = true;

                    if(info.IsWireless())
                        connectedWireless = true;
                }
            }
            bWiredConnected = connectedWired;
            bWirelessConnected = connectedWireless;
        }

        /// <summary>
        /// Applies the mode's table one category at a time. Each SetCategoryPrio call rereads the
        /// category list and refreshes it, so a mode with six entries causes six refreshes. The
        /// mode is saved only after all categories are set.
        /// </summary>
        public void setMode(ModeID mode)
        {
            foreach(var pair in ModeIDToConfig[mode])
            {
                // categoryStrs is indexed by the enum's numeric value, so GAMES (0) uses the first
                // name.
                string catName = categoryStrs[(int)pair.Key];
                SetCategoryPrio(catName, pair.Value);
            }
            SetConfigAttribute("CategoryMode", (int)mode);
        }


        /// <summary>
        /// Reads the saved mode, defaulting to -1. An unset or out-of-range value is replaced by
        /// DEFAULT, which is also applied and saved through setMode. A valid value is returned
        /// without reapplying its priorities.
        /// </summary>
        public ModeID getCurrentCatMode()
        {
            getCatList();
            ModeID ret = (ModeID)GetConfigAttributeInt("CategoryMode", -1);
            ModeID tmp = ret;
            if (ret > ModeID.PROD || ret < ModeID.DEFAULT)
            {
                tmp = ModeID.DEFAULT;
            }

            if (ret != tmp)
            {
                setMode(tmp);
            }

            return tmp;
        }



        /// <summary>
        /// Blocks the UI with a modal ConnectingWindow until a worker thread finishes the attempt.
        /// The worker starts the KAPS connection, polls its status about once a second, and closes
        /// the window through the dispatcher. Does nothing for null.
        /// </summary>
        public void ConnectToApInfo(APInfo apData)
        {
            if (apData != null)
            {
                var splash = new ConnectingWindow();
                splash.Owner = Application.Current.MainWindow;

                var t = new Thread(() =>
                {
                    currentlyAttemptingConnect = true;
                    bool bDone = false;
                    bool bCredDialogOpen = false;
                    string status = "";
                    // Loop iterations, each roughly one second because of the sleep at the end;
                    // the credential dialog can stretch the wait indefinitely.
                    int timeout = 60;
                    int counter = 0;
                    try
                    {
                        kaps.ConnectToAP(apData);
                    }
                    catch (Exception ex)
                    {
                        StaticLogger.logger.SendError("Exception calling kaps ConnectToAP - " + ex.Message);
                        currentlyAttemptingConnect = false;
                        // The window has to be closed through the dispatcher because it belongs to
                        // the UI thread, and closing it ends ShowDialog below.
                        Application.Current.Dispatcher.Invoke(() => splash.Close());
                        return;
                    }

                    StaticLogger.logger.SendVerbose("Starting Connect Loop");
                    while (!bDone)
                    {
                        counter++;
                        //is user still trying to connect
                        try
                        {
                            // While a WifiCredentialPrompter process exists the counter stays at
                            // 0, so the user can take any amount of time. Once it closes, the
                            // counter jumps to 57, leaving about three seconds before the timeout
                            // applies.
                            Process[] procs = Process.GetProcessesByName("WifiCredentialPrompter");
                            if (procs.Length > 0)
                            {
                                bCredDialogOpen = true;
                                counter = 0;
                            }
                            else if (bCredDialogOpen)
                            {
                                bCredDialogOpen = false;
                                counter = timeout - 3;
                            }

                        }
                        catch (Exception ex)
                        {
                            StaticLogger.logger.SendError("Error in connect status thread - " + ex.Message);
                        }

                        status = kaps.getConnectStatus();
                        // Ends the wait when the user is not typing credentials and the counter
                        // passes 60, or when the status leaves connecting, pending, external and
                        // cancel. For example, a result such as "connected" ends the loop on the
                        // next check.
                        if ((!bCredDialogOpen && counter > timeout) || (status != "connecting" && status != "pending" && status != "external" && status != "cancel"))
                        {
                            if (status == "pending" || status == "external" || status == "cancel")
                            {
                                // For a status still pending, external or cancel after the
                                // timeout, the failure text appears at counter 61 and the window
                                // closes once the counter passes 65, so the message stays visible
                                // for about five seconds.
                                if (counter == timeout + 1)
                                {
                                    Application.Current.Dispatcher.Invoke(() => splash.SetMessage(Zalrevia.Strings.StringDB.ConnectFailed));
                                    StaticLogger.logger.SendVerbose("Connect Timed out");
                                }

                                if (counter > timeout + 5)
                                {
                                    bDone = true;
                                    StaticLogger.logger.SendVerbose("Ending Connect Loop");
                                }
                            }
                            else
                            {
                                // Reached on a final status, or on the timeout while still
                                // "connecting", which ends at once without the failure message.
                                bDone = true;
                            }
                        }

                        Thread.Sleep(1000);
                    }

                    StaticLogger.logger.SendVerbose("Connect attempt ended with " + status);
                    currentlyAttemptingConnect = false;
                    Application.Current.Dispatcher.Invoke(() => splash.Close());

                });
                t.Start();
                // Starting the thread before ShowDialog is required, because ShowDialog does not
                // return until the worker closes the window.
                splash.ShowDialog();
                Application.Current.MainWindow.Activate();
            }
        }

        /// <summary>
        /// Scans the analytics events for the most recent one from provider 201 with type 401 or
        /// 38. Type 401 posts a low Ethernet link speed recommendation and type 38 clears it. If
        /// none is found, the list is left unchanged. Always returns true.
        /// </summary>
        public bool checkForDBEvents()
        {
            DateTime mostrecent = DateTime.MinValue;
            AnalyticsDataAccess.IIntelligenceEvents? mostrecentEvent = null;

            List<AnalyticsDataAccess.IIntelligenceEvents>? events = null;

            if (AnalyticsHelper.analytics != null)
            {
                events = AnalyticsHelper.analytics.GetIntelligenceEvents(false);
                foreach (var x in events)
                {
                    if (x.ProviderID == 201)
                    {
                        if (x.Type == 401 || x.Type == 38)
                        {
                            // Strict greater-than keeps the first of several events with equal
                            // times, and an event stamped DateTime.MinValue is never chosen.
                            if (x.Time > mostrecent)
                            {
                                mostrecent = x.Time;
                                mostrecentEvent = x;
                            }
                        }
                    }

                    // Provider 0 events are only logged, and only when their attributes contain
                    // the "test string" key.
                    if (x.ProviderID == 0)
                    {
                        Dictionary<string, string>? eavdict = JsonConvert.DeserializeObject<Dictionary<string, string>>(x.EAVData);

                        if (eavdict.ContainsKey("test string"))
                        {
                            foreach (var tmp in eavdict)
                            {
                                StaticLogger.logger.SendVerbose("Key = " + tmp.Key + " Value = " + tmp.Value);
                            } 
                        }
                    }
                }
            }
            else
            {
                StaticLogger.logger.SendWarn("AnalyticsHelper was null!");
            }


            if (mostrecentEvent != null)
            {
                if (mostrecentEvent.Type == 401)
                {
                    Dictionary<string, string>? eavdict = JsonConvert.DeserializeObject<Dictionary<string, string>>(mostrecentEvent.EAVData);
                    string msgtext = Zalrevia.Strings.StringDB.RecEthLowLinkspeed;
                    // Missing Name or MACAddress attributes become empty text in the message
                    // instead of throwing.
                    msgtext = msgtext.Replace("%1", eavdict.ContainsKey("Name") ? eavdict["Name"] : "");
                    msgtext = msgtext.Replace("%2", eavdict.ContainsKey("MACAddress") ? eavdict["MACAddress"] : "");
                    newNotification(new NotificationInfo(NotificationType.ETH_LOW_LINKSPEED, msgtext));
                }
                else
                {
                    newNotification(new NotificationInfo(NotificationType.CLEAR_ETH_LOW_LINKSPEED));
                    _previousethlowls = false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a speed in Mbps, or -1 when nothing is connected or the diagnostics fail. It
        /// prefers the "blast" measurement from KAPS diagnostics and otherwise uses the TX link
        /// rate. It also calls checkPercentageOfMaxLinkRate, which adds or clears the poor-WiFi
        /// notification as a side effect.
        /// </summary>
        public double getLinkSpeed()
        {
            double diag1LinkSpeed = -1;
            double linkspdText = -1;

            try
            {
                string macWired = "";
                string macWireless = "";

                //get network interface with a connection
                foreach(ZaldeLio.INetworkInterfaceInfo info in getInterfaceList())
                {
                    if (info.Connected)
                    {
                        if(info.IsWired())
                            macWired = info.MACAddress;
                        if (info.IsWireless())
                            macWireless = info.MACAddress;
                    }
                }

                string jsonstr;
                // A connected wired interface takes precedence over wireless; with several of one
                // kind, the last one enumerated wins.
                if (macWired != "")
                {
                    jsonstr = kaps.getDiag2(-1, macWired);
                }
                else if (macWireless != "")
                {
                    jsonstr = kaps.getDiag2(-1, macWireless);
                }
                else
                {
                    return -1;
                }

                Dictionary<string, string>? diag2dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonstr);

                foreach (KeyValuePair<string, string> item in diag2dict)
                {
                    StaticLogger.logger.SendVerbose("got " + item.Key + " " + item.Value);
                }

                if (diag2dict.ContainsKey("status") && diag2dict.ContainsKey("blast"))
                {
                    // The "ok" and "scan" statuses both count as usable; any other status leaves
                    // both values at -1.
                    if (diag2dict["status"] == "ok" || diag2dict["status"] == "scan")
                    {
                        try
                        {
                            // A fixed English culture makes the parse accept '.' as the decimal
                            // separator whatever the user's locale. If "blast" parses but
                            // "linkrate_tx_mbps" does not, the blast value stays set.
                            CultureInfo ci = new CultureInfo("en");
                            diag1LinkSpeed = double.Parse(diag2dict["blast"], ci);
                            linkspdText = double.Parse(diag2dict["linkrate_tx_mbps"], ci);
                        }
                        catch (Exception ex)
                        {
                            StaticLogger.logger.SendError("Error parsing [" + diag2dict["blast"] + "] to double - " + ex.Message);
                        }
                    }
                    else
                    {
                        StaticLogger.logger.SendVerbose("Diag1 status = " + diag2dict["status"]);
                    }
                }
                else
                {
                    StaticLogger.logger.SendVerbose("Diag1 return does not include status and blast");
                }

                // On wired links the interface's LinkSpeedDown replaces the diagnostic TX rate as
                // the reference speed.
                if (macWired != "")
                {
                    linkspdText = getInterfaceInfoDetailed(macWired).LinkSpeedDown;
                }

                //When VPN is connected, use normal Link rate instead of BLAST
                if (diag1LinkSpeed < 0.5 || kaps.VPNFound())
                {
                    // A blast value under 0.5 (including the -1 left by a failed parse) falls back
                    // to the link rate. The ratio checked next is then 100%, which clears the
                    // poor-WiFi notification.
                    diag1LinkSpeed = linkspdText;
                }

                checkPercentageOfMaxLinkRate(diag1LinkSpeed, linkspdText);

            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("Exception when getting Diag1 " + ex.Message);
            }

            StaticLogger.logger.SendVerbose("Returning linkspeed of " + diag1LinkSpeed);

            return diag1LinkSpeed;
        }
        //Check Actual link speed
        /*Then, get the actual Link speed and compare to the max Linkspeed (code assumes that the max Linkspeed is received.
 */
        public double checkPercentageOfMaxLinkRate(double linkspeed, double max)
        {
            // Example: linkspeed 120 with max 400 gives 30%, which falls in the 0–50 band and
            // sends POOR_WIFI_GENERAL. A max of 0 yields infinity or NaN, and a result of 0 or
            // below is outside the band too, so both send the clear. newNotification does not list
            // POOR_WIFI_GENERAL itself; only the clear changes the list.
            double percent = -1;

            percent = ((linkspeed) / (max)) * 100;

            StaticLogger.logger.SendInfo("KAPS - returning percentage of max link rate " + percent + "% of " + max);


            if ((percent > 0.0) && (percent < 50.0)) //If less than 50%, we should put up the LOW_LINK_SPEED_GENERAL notification.
            {
                StaticLogger.logger.SendVerbose("POOR_WIFI_GENERAL - low linkrate -- " + percent);
                newNotification(new NotificationInfo(NotificationType.POOR_WIFI_GENERAL, Zalrevia.Strings.StringDB.Rec_PoorWifi));
            }
            else
            {
                StaticLogger.logger.SendVerbose("CLEAR_POOR_WIFI_GENERAL - linkrate good -- " + percent);
                newNotification(new NotificationInfo(NotificationType.CLEAR_POOR_WIFI_GENERAL));
            }

            return percent;
        }

        /// <summary>
        /// Finds the AP with this BSSID in the KAPS list and runs the normal modal connect flow; an
        /// unknown BSSID does nothing.
        /// </summary>
        public void connectOnce(string BSSID)
        {
            var ap = kaps.getAPs(true).FirstOrDefault(x => { return x.BSSID == BSSID; });
            if(ap != null) 
            {
                ConnectToApInfo(ap);
            }
        }

        /// <summary>
        /// Turns off KAPS passive mode instead of connecting to any particular AP.
        /// </summary>
        public void connectAlways()
        {
            kaps.setPassiveMode(false);
        }

        /// <summary>
        /// The out parameter replaces the freshly created list, so the result is whatever the
        /// routing manager returns.
        /// </summary>
        public List<ZaldeLio.IMultiInterfacePriority> getMultiInterfaceMapping()
        {
            List<ZaldeLio.IMultiInterfacePriority> list = new List<ZaldeLio.IMultiInterfacePriority>();

            _zaldeLio.MultiInterfaceManager.MultiInterfaceRoutingObject<ZaldeLio.IMultiInterfaceRoutingManagerType2>().GetMultiInterfacePriorityRouting(true, out list);

            return list;
        }

        /// <summary>
        /// Passes the list straight to the routing manager and returns its success value.
        /// </summary>
        public bool setMultiInterfaceMapping(List<ZaldeLio.IMultiInterfacePriority> prioList)
        {
            return _zaldeLio.MultiInterfaceManager.MultiInterfaceRoutingObject<ZaldeLio.IMultiInterfaceRoutingManagerType2>().SetMultiInterfacePriorityRouting(prioList);
        }

        /// <summary>
        /// Builds APInfo entries for the connected KAPS interfaces, excluding interface type 71.
        /// Each entry takes the adapter description, MAC address and score text, with the interface
        /// type converted to text.
        /// </summary>
        public List<APInfo> getStaticInterfaces()
        {
            List<APInfo> apInfoList = new List<APInfo>();

            foreach (IfaceInfo info in kaps.getInterfaceScores())
            {
                StaticLogger.logger.SendInfo("From KAPS --- " + info.adapter_Description + " " + info.mac + " " + info.ifType);
                if (info.connected && info.ifType != 71)
                {

                    apInfoList.Add(new APInfo(info.adapter_Description, info.mac, info.score.ToString(), "", "", "", true, info.ifType.ToString(), ""));
                    StaticLogger.logger.SendInfo("adding apinfo - " + info.adapter_Description);
                }
            }
            return apInfoList;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or see failures; every exception is
        /// logged and swallowed. Enabling is requested only from the Disabled state, and disabling
        /// only when the state is anything other than Disabled.
        /// </summary>
        public async void setStartUpTask(bool toEnable)
        {
            try
            {
                Windows.ApplicationModel.StartupTask task = await Windows.ApplicationModel.StartupTask.GetAsync("ICMTask");

                StaticLogger.logger.SendInfo("Startup task state is " + task.State);

                if (toEnable)
                {
                    try
                    {
                        // Other states, including an already enabled task, are left as they are;
                        // RequestEnableAsync reports the resulting state, which is only logged.
                        if (task.State == Windows.ApplicationModel.StartupTaskState.Disabled)
                        {
                            StaticLogger.logger.SendInfo("startup task requesting enable now");
                            Windows.ApplicationModel.StartupTaskState result = await task.RequestEnableAsync();
                            StaticLogger.logger.SendInfo("request result = " + result);
                        }
                    }
                    catch (Exception ex)
                    {
                        StaticLogger.logger.SendError("exception trying to set ICMTask as startup - " + ex.Message);
                        return;
                    }
                }
                else
                {
                    try
                    {
                        if (task.State != Windows.ApplicationModel.StartupTaskState.Disabled)
                        {
                            StaticLogger.logger.SendInfo("startup task disabling now");
                            task.Disable();
                        }
                    }
                    catch (Exception ex)
                    {
                        StaticLogger.logger.SendError("exception trying to disable ICMTask - " + ex.Message);
                    }
                }


            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("exception trying to get ICMTask info - " + ex.Message);
            }
        }

    }
}
