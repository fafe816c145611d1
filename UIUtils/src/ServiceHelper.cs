using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.IO;
using Microsoft.Win32;
using ZaldeLio;
using MibeNo;

namespace UIUtils
{
    /// <summary>
    /// Several members are static and therefore shared by every instance and by the static helpers:
    /// _zaldeLio, both list locks, VRModeMobileHotspot, _vrLegacyMode and the category and mode
    /// tables. The cached lists, status flags, NetworkInfoConnected, the isVPro cache and the
    /// events belong to each instance, so two instances can record different status for the same
    /// shared service.
    /// </summary>
    public class ServiceHelper
    {

        /// <summary>
        /// The numeric values are used as list indexes: setMode reads categoryStrs[(int)id], so
        /// categoryStrs must keep the same order as this enum, where index 2 is the AI string, 8 is
        /// the literal None and 9 is the Creator string. Renumbering a member without reordering
        /// that list makes setMode address the wrong category name.
        /// </summary>
        public enum CategoryID
        {
            GAMES = 0,
            REALTIME = 1,
            AI = 2,
            STREAMING = 3,
            DEFAULT = 4,
            WEBDOWNLOAD = 5,
            DOWNLOAD = 6,
            USERDEFINED = 7,
            NONE = 8,
            CREATOR = 9,

        };

        //These strings are the same between the GUI and NetService helper
        // but leaving them here for backwards compatibility.
        public static string STR_CATEGORY_GAMES = "Games";
        public static string STR_CATEGORY_REALTIME = "RealTime";
        public static string STR_CATEGORY_STREAMING = "Streaming";
        public static string STR_CATEGORY_DEFAULT = "Default";
        public static string STR_CATEGORY_WEBDOWNLOADS = "WebDownloads";
        public static string STR_CATEGORY_DOWNLOAD = "Downloads";
        public static string STR_CATEGORY_USERDEFINED = "UserDefined";
        public static string STR_CATEGORY_CREATOR = "Creator";
        public static string STR_CATEGORY_AI = "AI";

        /// <summary>
        /// Static field initializers run in declaration order, so the string fields above already
        /// hold their values when this table and the two after it are built. The tables keep those
        /// values, so assigning a new string to one of the public fields later changes none of
        /// them. This table has no NONE key, so indexing it with CategoryID.NONE throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<CategoryID, string> DictCatIDToServiceString = new Dictionary<CategoryID, string>()
        {
            { CategoryID.GAMES, STR_CATEGORY_GAMES },
            { CategoryID.REALTIME, STR_CATEGORY_REALTIME},
            { CategoryID.STREAMING, STR_CATEGORY_STREAMING},
            { CategoryID.DEFAULT, STR_CATEGORY_DEFAULT},
            { CategoryID.WEBDOWNLOAD, STR_CATEGORY_WEBDOWNLOADS},
            { CategoryID.DOWNLOAD, STR_CATEGORY_DOWNLOAD},
            { CategoryID.USERDEFINED, STR_CATEGORY_USERDEFINED},
            { CategoryID.CREATOR, STR_CATEGORY_CREATOR },
            { CategoryID.AI, STR_CATEGORY_AI },
        };

        //Object that maps the network service string to the enum value
        public static Dictionary<string, CategoryID> DictServiceStrToCatID = new Dictionary<string, CategoryID>()
        {
            { STR_CATEGORY_GAMES, CategoryID.GAMES },
            { STR_CATEGORY_REALTIME, CategoryID.REALTIME},
            { STR_CATEGORY_STREAMING, CategoryID.STREAMING},
            { STR_CATEGORY_DEFAULT, CategoryID.DEFAULT},
            { STR_CATEGORY_WEBDOWNLOADS, CategoryID.WEBDOWNLOAD},
            { STR_CATEGORY_DOWNLOAD, CategoryID.DOWNLOAD},
            { STR_CATEGORY_USERDEFINED, CategoryID.USERDEFINED},
            { STR_CATEGORY_CREATOR, CategoryID.CREATOR},
            { STR_CATEGORY_AI, CategoryID.AI},
            {"", CategoryID.NONE},
        };

        //Object that makes it easy to iterate over the known categories in the NetworkService
        public static List<string> categoryStrs = new List<string>
        {
            STR_CATEGORY_GAMES,
            STR_CATEGORY_REALTIME,
            STR_CATEGORY_AI,
            STR_CATEGORY_STREAMING,
            STR_CATEGORY_DEFAULT,
            STR_CATEGORY_WEBDOWNLOADS,
            STR_CATEGORY_DOWNLOAD,
            STR_CATEGORY_USERDEFINED,
            "None",
            STR_CATEGORY_CREATOR
        };

        /// <summary>
        /// Cached category list, read and replaced under catlistlock by getCatList. The list handed
        /// out by one getCatList call is the object the next call clears before fetching, so a
        /// caller that keeps a returned list sees it emptied later.
        /// </summary>
        protected List<ZaldeLio.ICategoryInfo> _listCategory = new List<ZaldeLio.ICategoryInfo>();
        /// <summary>
        /// Cached interface list with the same clear-then-replace behaviour as _listCategory,
        /// guarded by infolistlock inside getInterfaceList.
        /// </summary>
        protected List<ZaldeLio.INetworkInterfaceInfo> _iinfolist = new List<ZaldeLio.INetworkInterfaceInfo>();
        /// <summary>
        /// Created once when the type is initialized and replaced by every constructor, so the
        /// static helpers and all instances act on whichever service was assigned last.
        /// </summary>
        protected static ZaldeLio.IKillerNetworkService _zaldeLio = ZaldeLio.KillerNetworkServiceFactory.CreateService();
        protected List<ZaldeLio.IAccessPointInfo> _apInfoList = new List<ZaldeLio.IAccessPointInfo>();

        /// <summary>
        /// Last connection state seen by ServiceConnected and ServiceDisconnected; it lets
        /// NetworkServiceStatusChanged be raised on a change rather than on every check.
        /// </summary>
        protected bool _bServiceConnected = false;
        protected bool _bToggleSwitch_ActionThreadRunning = false;
        protected bool _bResetThreadRunning = false;
        /// <summary>
        /// Written only by UpdateConnectedNetworkInformation, which compares against it to decide
        /// whether NWStatusChanged must be raised.
        /// </summary>
        protected bool _bInternetConnected = false;        

        /// <summary>
        /// GetNotifications returns this list object itself, so a caller that adds or removes
        /// entries changes what every later caller of GetNotifications sees.
        /// </summary>
        public List<NotificationInfo> notificationList = new List<NotificationInfo>();


        protected const string _strcfgServiceBWC = "DynamicBandwidthServiceOnWhenBandwidthControlTurnedOff";
        /// <summary>
        /// These two flags are overwritten on each numOfConnectedInterfaces call and hold the
        /// result of the most recent count, not a live state.
        /// </summary>
        public bool WWANInterfaceConnected = false;
        public bool wifiIfaceConnected = false;
        /// <summary>
        /// Becomes true the first time InitCategoryList obtains a non-empty list and is not reset
        /// anywhere in this class. Until then MoveCategoryAndUpdateService, and through it
        /// SetCategoryPrio and setMode, report failure without contacting the service.
        /// </summary>
        protected bool _CategoriesInitialized = false;

        /// <summary>
        /// Read from the registry once, when the type is initialized; a value of 1 keeps the
        /// parameterless constructor from creating VRModeMobileHotspot.
        /// </summary>
        public static int _vrLegacyMode = RegistryHelper.IsVrLegacyMode();
        /// <summary>
        /// Shared by all instances and created at most once, by the first parameterless constructor
        /// that runs while _vrLegacyMode is not 1. SetVRMode and StopVrMode dereference it
        /// directly, so they need that constructor to have run first.
        /// </summary>
        public static IVRModeMobileHotspotLogic VRModeMobileHotspot = null;
        /// <summary>
        /// The network that bandwidth limits are read from and written to.
        /// UpdateConnectedNetworkInformation resets it to the first currently connected network,
        /// and GetBWLimits and SetBWLimits refresh it before use.
        /// </summary>
        public ZaldeLio.INetworkInfo NetworkInfoConnected { get; set; }

        /// <summary>
        /// Cache for isVPro: _checkedVpro is set only after the registry key was opened, so a
        /// missing key is looked up again on every call.
        /// </summary>
        private bool _isVpro = false;
        private bool _checkedVpro = false;

        /// <summary>
        /// Seven entries, UNDEFINED and A through AX. getHighestPhy can also return BE, which has
        /// no key here, so indexing this table with that value throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<PhyType, string> PhyToString = new Dictionary<PhyType, string>()
        {
            { PhyType.UNDEFINED, "Unknown" },
            { PhyType.A, "802.11A" },
            { PhyType.B, "802.11B" },
            { PhyType.G, "802.11G" },
            { PhyType.N, "802.11N" },
            { PhyType.AC, "802.11AC" },
            { PhyType.AX, "802.11AX" },
        };
        
        /// <summary>
        /// Raised by ServiceConnected and ServiceDisconnected with the newly recorded state.
        /// Handlers run synchronously on the thread that made the call, which for
        /// Service_ConnectionChangedState is the thread the service raises its event on.
        /// </summary>
        public delegate void ServiceConnectionStatusChanged(object sender, bool bOn);
        public event ServiceConnectionStatusChanged NetworkServiceStatusChanged;

        /// <summary>
        /// Raised by UpdateConnectedNetworkInformation only when the internet state flips between
        /// connected and not connected.
        /// </summary>
        public delegate void NetworkConnectionStatusChanged(object sender, bool bOn);
        public event NetworkConnectionStatusChanged NWStatusChanged;

        /// <summary>
        /// Raised by VersionMismatch; see that method for which numbers arrive in the two integer
        /// arguments.
        /// </summary>
        public delegate void SBVersionMismatchHandler(object sender, int sbVersionMajor, int serviceVersionMajor);
        public event SBVersionMismatchHandler SBVersionMismatch;
        
        /// <summary>
        /// _zaldeLio is static, so creating another ServiceHelper replaces the service
        /// instance shared by every other instance and by the static helpers.
        /// </summary>
        public ServiceHelper()
        {
            // Everything that talks to the new service sits in this try block, so a failing
            // factory or initialization is logged and the object is still constructed.
            try
            {                
                _zaldeLio = KillerNetworkServiceFactory.CreateService();
                _zaldeLio.Initialize();

                // needed for vrMode check in order later to instantiate VR constructor
                if (_vrLegacyMode != 1 && VRModeMobileHotspot == null) 
                {
                    // Because the field is static and checked for null, the hotspot logic is built
                    // and initialized only once per process. Instances constructed later replace
                    // _zaldeLio but do not call Initialize on it again with their new service.
                    VRModeMobileHotspot = new VRModeMobileHotspotLogic();
                    VRModeMobileHotspot.Initialize(_zaldeLio);
                }

                // network connection signal (internet)
                _zaldeLio.NetworkManager.NetworkInterfaceConnected += Service_NetworkInterfaceConnected;
                // Both handlers are attached before CheckServiceStatus runs, so a state change
                // reported by the service after this point reaches Service_ConnectionChangedState
                // and Service_NetworkInterfaceConnected.
                _zaldeLio.ServiceConnectionChangedState +=
                    new EventHandler<ServiceConnectionStateEventArgs>(Service_ConnectionChangedState);

                // No handler can be attached to this instance's events while its constructor runs,
                // so this call mainly sets _bServiceConnected. A subscriber that needs the initial
                // state can call CheckServiceStatus(true) afterwards.
                CheckServiceStatus();
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in ServiceHelper Constructor. " + e.Message);
            }

            // Runs after the try block even when it failed, so the category list and connected
            // network are loaded from whatever _zaldeLio holds at that point.
            Initialize();
        }

        /// <summary>
        /// Only stores the given service in the shared static field. It does not initialize it,
        /// subscribe to its events, load categories or check status, so _bServiceConnected and
        /// _CategoriesInitialized stay false until the caller runs CheckServiceStatus and
        /// Initialize.
        /// </summary>
        public ServiceHelper(ZaldeLio.IKillerNetworkService iNetworkService)
        {
            _zaldeLio = iNetworkService;
        }

        /// <summary>
        /// Returns the highest PHY type found in a slash separated list of PHY names.
        /// </summary>
        /// <param name="instr"></param>
        /// <returns></returns>
        public static PhyType getHighestPhy(string instr)
        {
            // A null string yields UNDEFINED without splitting.
            if (instr == null)
            {
                return PhyType.UNDEFINED;
            }

            // Tokens are compared whole and case-sensitively, so "a/b/g/n/ac" contains the token
            // "ac", but "802.11ac" or "AC" match nothing and give UNDEFINED.
            string[] phys = instr.Split('/');
            if (phys != null)
            {
                // Checks run from the newest standard down, so the first hit is the highest. For
                // example, "a/b/g/n/ac/ax" returns AX, and "a/b" returns A because "a" is tested
                // before "b".
                if (phys.Contains("be"))
                {
                    return PhyType.BE;
                }
                if (phys.Contains("ax"))
                {
                    return PhyType.AX;
                }
                if (phys.Contains("ac"))
                {
                    return PhyType.AC;
                }
                if (phys.Contains("n"))
                {
                    return PhyType.N;
                }
                if (phys.Contains("g"))
                {
                    return PhyType.G;
                }
                if (phys.Contains("a"))
                {
                    return PhyType.A;
                }
                if (phys.Contains("b"))
                {
                    return PhyType.B;
                }
            }

            return PhyType.UNDEFINED;
        }

        /// <summary>
        /// Asks the service for its live connection state and records it through ServiceConnected
        /// or ServiceDisconnected. With bForceEvent true, the event is raised even when the state
        /// has not changed.
        /// </summary>
        public void CheckServiceStatus(bool bForceEvent = false)
        {
            if (bForceEvent)
            {
                StaticLogger.logger.SendVerbose("Forcing CheckServiceStatus Connected/Disconnected Events");
            }
            
            if (_zaldeLio.ServiceConnected())
            {
                ServiceConnected(bForceEvent);
            }
            else
            {                
                ServiceDisconnected(bForceEvent);

                // The version check is made only on the disconnected path, so a connected service
                // raises no SBVersionMismatch here.
                if(_zaldeLio.ServiceVersionMismatch())
                {
                    VersionMismatch();
                }
            }            
        }

        /// <summary>
        /// Loads the category list and then the connected network from the service. Calling it
        /// again refreshes both and raises NWStatusChanged if the internet state changed since the
        /// last call.
        /// </summary>
        public void Initialize()
        {
            InitCategoryList();
            UpdateConnectedNetworkInformation();
        }

        /// <summary>
        /// Shuts down the shared service, which every instance and static helper uses, not one
        /// owned by this instance; ServiceShutdown does the same.
        /// </summary>
        public void Shutdown()
        {
            if (_zaldeLio != null)
            {
                _zaldeLio.Shutdown();
            }
        }

        /// <summary>
        /// The result of isBWCEnabled is discarded; the call queries the service and logs the
        /// current bandwidth control state.
        /// </summary>
        public void Update()
        {
            // Check if App was restarted without desktop closing (rerun GPA.exe), we want to revert prioritization settings after closing the app
            isBWCEnabled();
        }

        /// <summary>
        /// Returns the service most recently assigned by any constructor, which may differ from the
        /// one this caller's instance created.
        /// </summary>
        public static IKillerNetworkService GetKillerNetworkService()
        {
            return _zaldeLio;
        }

        /// <summary>
        /// Returns the cached flag from the last UpdateConnectedNetworkInformation call; it does
        /// not query the service.
        /// </summary>
        public bool isNetworkConnected()
        {            
            return _bInternetConnected;
        }

        /// <summary>
        /// Returns the recorded flag without asking the service; it changes only through
        /// CheckServiceStatus and the service's connection event. Each call writes an info log
        /// line.
        /// </summary>
        public bool isServiceConnected()
        {            
            StaticLogger.logger.SendInfo(string.Format("isServiceConnected - Network Service Connected = {0}", _bServiceConnected));

            // if _zaldeLio is null then this function should return false
            return _bServiceConnected;
        }

        /// <summary>
        /// Raises NetworkServiceStatusChanged only on a transition unless forced. With the flag
        /// already true, a second call without bForceEvent does nothing, while
        /// ServiceConnected(true) raises the event again with true.
        /// </summary>
        internal void ServiceConnected(bool bForceEvent = false)
        {
            if (bForceEvent || _bServiceConnected != true)
            {
                _bServiceConnected = true;

                // notify listeners of the network service connection status
                NetworkServiceStatusChanged?.Invoke(this, _bServiceConnected);
            }
        }

        /// <summary>
        /// Mirror of ServiceConnected for the disconnected state: the flag is set to false and the
        /// event carries false.
        /// </summary>
        internal void ServiceDisconnected(bool bForceEvent = false)
        {
            if (bForceEvent || _bServiceConnected != false)
            {
                _bServiceConnected = false;

                // notify listeners of the network service connection status
                NetworkServiceStatusChanged?.Invoke(this, _bServiceConnected);
            }
        }

        /// <summary>
        /// Compares nothing itself: it reads the versions from the service and raises
        /// SBVersionMismatch. The first number passed is the fixed local value 8, and the second is
        /// the first value written by GetVersion.
        /// </summary>
        internal void VersionMismatch()
        {
            int sbVersionMajor;
            int serviceVersionMajor;

            // get UI Version
            int VERSION_MAJOR = 8;

            // get SW Version
            _zaldeLio.GetVersion(out sbVersionMajor, out serviceVersionMajor);

            // notify listeners of the version mismatch with the following parameters
            SBVersionMismatch?.Invoke(this, VERSION_MAJOR, sbVersionMajor);
        }

        /// <summary>
        /// Handle Network Service connection status change events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="serviceConnectionStateEventArgs"></param>
        internal void Service_ConnectionChangedState(object sender, ServiceConnectionStateEventArgs serviceConnectionStateEventArgs)
        {
            // A null argument is ignored, leaving the recorded state unchanged. Otherwise the
            // state is recorded without forcing, so repeated identical notifications raise the
            // event once.
            if (serviceConnectionStateEventArgs != null)
            {
                if (serviceConnectionStateEventArgs.Connected)
                {
                    ServiceConnected();
                }
                else
                {
                    ServiceDisconnected();
                }
            }
        }

        /// <summary>
        /// This will set who the highest internet connection is.
        /// There are 3 types of connections to online (Ethernet, WiFi and WWAN);
        /// Ethernet has highest priority over WiFi which has priority over WWAN.
        /// </summary>
        internal void UpdateConnectedNetworkInformation()
        {
            // Set only on a transition, so NWStatusChanged fires when the internet state flips,
            // not on every refresh.
            bool bSendEvent = false;

            // _zaldeLio and its NetworkManager are used directly, so this method needs a service
            // to be present; with none it throws NullReferenceException.
            List<ZaldeLio.INetworkInfo> networkInfoList = _zaldeLio.NetworkManager.GetCurrentlyConnectedNetworkInfoList();

            // A null list is treated as no information: the connected flag, NetworkInfoConnected
            // and the event all stay as they were.
            if (networkInfoList != null)
            {
                // Cleared first so an empty list leaves NetworkInfoConnected null rather than
                // pointing at a network that is gone.
                NetworkInfoConnected = null;
                if (networkInfoList.Count > 0)
                {
                    if(!_bInternetConnected)
                    {
                        bSendEvent = true;
                    }
                    _bInternetConnected = true;
                    // The first list entry is taken as the connected network, so which one is used
                    // depends on the order the service returns. For example, from the list [wired,
                    // wireless] the wired entry is used, and an empty list makes the state
                    // disconnected.
                    NetworkInfoConnected = networkInfoList[0];
                }
                else
                {
                    if(_bInternetConnected)
                    {
                        bSendEvent = true;
                    }
                    _bInternetConnected = false;
                }
            }

            if (bSendEvent)
            {
                NWStatusChanged?.Invoke(this, _bInternetConnected);
            }
        }

        /// <summary>
        /// Handle Network Interface connection status change events
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void Service_NetworkInterfaceConnected(object sender, NetworkInterfaceConnectedEventArgs e)
        {
            // make sure we are still connected
            UpdateConnectedNetworkInformation();
        }

        /// <summary>
        /// Static, so every instance serializes on the same lock objects. A C# lock is re-entrant
        /// on the same thread, which lets InitCategoryList hold catlistlock while calling
        /// getCatList, which takes it again.
        /// </summary>
        private static object catlistlock = new object();
        private static object infolistlock = new object();

        /// <summary>
        /// Initialize the internal list of application categories from the Network Service.  
        /// </summary>
        public void InitCategoryList()
        {
            lock(catlistlock)
            {
                _listCategory = getCatList();
                // An empty result leaves _CategoriesInitialized as it was. A service that has no
                // categories yet therefore keeps MoveCategoryAndUpdateService disabled until a
                // later InitCategoryList call finds some.
                if(_listCategory.Count > 0)
                {
                    this._CategoriesInitialized = true;
                }
            }
        }

        /// <summary>
        /// Return a list of the application categories from the Network Service.
        /// </summary>
        /// <returns></returns>
        public List<ZaldeLio.ICategoryInfo> getCatList()
        {
            lock (catlistlock)
            {
                // Clearing the existing list object first empties any previously returned
                // reference. If _zaldeLio is null, the method returns that empty list.
                _listCategory.Clear();
                if (_zaldeLio != null)
                {
                    // The service replaces the field with its own list through the out parameter.
                    _zaldeLio.CategoriesManager.GetCategoryList(out _listCategory);
                }
            }

            // The reference is returned after the lock is released, so another thread can clear or
            // replace the list while the caller iterates it.
            return _listCategory;
        }

        public ZaldeLio.ICategoryInfo getCategoryFromName(string catName)
        {            
            // Refreshes the cache from the service on every lookup, then searches it under the
            // lock.
            getCatList();
            
            lock (catlistlock)
            {
                foreach (ZaldeLio.ICategoryInfo catInfo in _listCategory)
                {
                    // Exact, case-sensitive comparison; the first category with the name wins, and
                    // null is returned when none matches.
                    if (catInfo.Name == catName)
                    {
                        return catInfo;
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// Network list retrieved from the Network Service
        /// </summary>
        /// <returns></returns>
        public List<ZaldeLio.INetworkInfo> getNetworkList()
        {
            // Returns null when there is no service, whereas getCatList and getInterfaceList
            // return an empty list in that case.
            List<ZaldeLio.INetworkInfo> networkList = null;
            if (_zaldeLio != null)
            {
                networkList = _zaldeLio.NetworkManager.GetNetworkInfoList();
            }
            return networkList;
        }


        /// <summary>
        /// Network interfaces –interfaces details retrieved from the Network Service
        /// </summary>
        /// <returns></returns>
        public List<ZaldeLio.INetworkInterfaceInfo> getInterfaceList()
        {
            lock (infolistlock)
            {
                // Same pattern as getCatList: the previous list object is emptied, then replaced
                // by the service's list, and an absent service yields that empty list.
                _iinfolist.Clear();
                if (_zaldeLio != null)
                {
                    _iinfolist = _zaldeLio.NetworkManager.GetNetworkInterfaceInfoList();
                    StaticLogger.logger.SendInfo("getInterfaceList - retrieved interface list from network service");
                }
            }
            return _iinfolist;
        }

        /// <summary>
        /// Passes the MAC string through unchanged and returns whatever the service writes to the
        /// out parameter; it needs _zaldeLio to be set.
        /// </summary>
        public ZaldeLio.INetworkInterfaceInfoDetailed getInterfaceInfoDetailed(string macAddr)
        {
            ZaldeLio.INetworkInterfaceInfoDetailed infolistDetailed;
            _zaldeLio.NetworkManager.GetNetworkInterfaceDetails(macAddr, out infolistDetailed);
            return infolistDetailed;
        }


        /// <summary>
        /// Get the limits currently set on the NetworkInfo instance managed by the service.
        /// </summary>
        /// <param name="ldown">The download limit in bytes per second</param>
        /// <param name="lup">The upload limit in bytes per second</param>
        /// <returns>True if success otherwise false.</returns>
        public bool GetBWLimits(out long ldown, out long lup)
        {
            // bSuccess stays false, and both outputs stay 0, when no network can be found or the
            // service call fails.
            bool bSuccess = false;
            long lclup = 0, lcldown = 0;
            long lDown, lUp;

            List<ZaldeLio.INetworkInfo> currentlyConnected = _zaldeLio.NetworkManager.GetCurrentlyConnectedNetworkInfoList();
            if (currentlyConnected != null && currentlyConnected.Count > 0)
            {
                // An already known network is looked up again by ID so the fresh object from the
                // service is used. If it is no longer among the connected ones, the older object
                // is kept and queried.
                if (NetworkInfoConnected != null)
                {
                    ZaldeLio.INetworkInfo ap = currentlyConnected.Find(x => x.ID == NetworkInfoConnected.ID);
                    if (ap != null)
                    {
                        NetworkInfoConnected = ap;
                    }
                }
                else
                {
                    // With no known network, the first connected one is adopted, the same choice
                    // UpdateConnectedNetworkInformation makes.
                    NetworkInfoConnected = currentlyConnected[0];
                }
            }
            if (NetworkInfoConnected != null)
            {
                bSuccess = _zaldeLio.NetworkManager.GetCurrentUploadDownloadLimits(NetworkInfoConnected, out lDown, out lUp);
                if (bSuccess)
                {
                    // The service's first out value is stored in lclup and its second in lcldown,
                    // and these are returned as lup and ldown. The caller's lup therefore receives
                    // the first value the service wrote.
                    lclup = lDown;
                    lcldown = lUp;
                }
            }

            ldown = lcldown;
            lup = lclup;

            return bSuccess;
        }

        /// <summary>
        /// Set the BW limits on the NetworkInfo instance managed by the service.
        /// </summary>
        /// <param name="ldown">The download limit in bytes per second</param>
        /// <param name="lup">The upload limit in bytes per second</param>
        /// <returns>ErrorCode</returns>
        public int SetBWLimits(long ldown, long lup)
        {
            // The error code is 0 unless no network is available; a failed SetNetworkInfoLimits
            // call is only logged and still returns 0.
            int uierr = 0;

            StaticLogger.logger.SendVerbose(String.Format("SetBWLimits - entering with up: {0} down: {1}", lup, ldown));

            // Same refresh of NetworkInfoConnected as in GetBWLimits, so reading and writing
            // limits target the same network.
            List<ZaldeLio.INetworkInfo> currentlyConnected = _zaldeLio.NetworkManager.GetCurrentlyConnectedNetworkInfoList();
            if (currentlyConnected != null && currentlyConnected.Count > 0)
            {
                if (NetworkInfoConnected != null)
                {
                    ZaldeLio.INetworkInfo ap = currentlyConnected.Find(x => x.ID == NetworkInfoConnected.ID);
                    if (ap != null)
                    {
                        NetworkInfoConnected = ap;
                    }
                }
                else
                {
                    NetworkInfoConnected = currentlyConnected[0];
                }
            }

            if (NetworkInfoConnected != null)
            {
                // The new limits are written onto the shared network object before the service
                // call, so if the call fails the object still carries the values that were not
                // applied.
                NetworkInfoConnected.BandwidthDown = ldown;
                NetworkInfoConnected.BandwidthUp = lup;
                if (_zaldeLio.NetworkManager.SetNetworkInfoLimits(NetworkInfoConnected))
                {
                    StaticLogger.logger.SendInfo(String.Format("SetBWLimits - Set bandwidth limits - download = {0}, upload = {1}", ldown, lup));
                }
                else
                {
                    // Fail silently
                    StaticLogger.logger.SendWarn("Unable to set Bandwidth limits");
                }
            }
            else
            {
                StaticLogger.logger.SendVerbose("SetBWLimits - failed to find a connected network to set the BW limits to.");

                // invalid network
                return -1;
            }
            return uierr;
        }

        /// <summary>
        /// Have the service update the application categories
        /// </summary>
        public void UpdateCategories()
        {
            // Update category list
            getCatList();
        }


        /// <summary>
        /// Toggle the bandwidth control priorities in the service
        /// </summary>
        /// <param name="enable">True --enable bandwidth control priorities.</param>
        /// <returns>True for success otherwise false.</returns>
        public bool toggleBWC(bool enable, out bool isACMEnableProcessed)
        {
            // isACMEnableProcessed reports whether multi-interface mode was switched off as a side
            // effect. It is false on enabling, on failure, and when multi-interface mode was
            // already off.
            bool bSuccess = false;
            isACMEnableProcessed = false;
            try
            {
                bSuccess = setBandwidthControlEnabled(enable);
                // Only a successful disable triggers the follow-up; enabling prioritization leaves
                // multi-interface mode as it is.
                if (!enable && bSuccess) // disabling BPE/prioritization
                {
                    StaticLogger.logger.SendInfo("toggleBWC - Disable ACM when prioritization is disabled");
                    // disable multiinterface if Prioritization is disabled                    
                    if (isMultiInterfaceEnabled() && setMultiInterfaceEnabled(false))
                    {
                        isACMEnableProcessed = true;
                    }                    
                } else
                {
                    StaticLogger.logger.SendInfo("toggleBWC - ACM is already disabled");
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in toggle BWC. " + e.Message);
            }

            return bSuccess;
        }

        /// <summary>
        /// Returns false without contacting the service when category is null or
        /// _CategoriesInitialized is not yet set. An unchanged priority counts as success with no
        /// service call. A changed one is written into the given object before UpdateCategory, so
        /// after a failed update the object holds the new priority while the service does not.
        /// </summary>
        public bool MoveCategoryAndUpdateService(ZaldeLio.ICategoryInfo category, int prio)
        {
            bool bSuccess = false;

            if (this._CategoriesInitialized && category != null)
            {
                // Only set the priority in the find list and update the service if the priority is changed
                if (category.Priority == prio)
                {
                    bSuccess = true;
                }
                else
                {
                    category.Priority = prio;
                    bSuccess = _zaldeLio.CategoriesManager.UpdateCategory(category);
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Same behaviour as MoveCategoryAndUpdateService; SetCategoryPrio goes through this name.
        /// </summary>
        public bool MoveCategoryNoIndex(ZaldeLio.ICategoryInfo category, int prio)
        {
            return MoveCategoryAndUpdateService(category, prio);
        }

        /// <summary>
        /// Integer division by 8,000,000 (8 bits per byte, 1,000,000 bytes per megabyte) truncates:
        /// 12,000,000 bits per second gives 1, and anything below 8,000,000 gives 0.
        /// </summary>
        public static long LongBitsToMegaBytes(long lBitsPerSecond)
        {
            long lInMB = lBitsPerSecond / 8000000;
            return lInMB;
        }

        public static decimal BitsPerSecondToMegaBitsPerSecond(long lBitsPerSecond)
        {
            // Done in decimal, so no fraction is lost: 12,500,000 gives 12.5.
            decimal dMegaBitsPerSecond = (decimal)lBitsPerSecond / 1000000;
            return dMegaBitsPerSecond;
        }

        public static long MegaBitsPerSecondToBitsPerSecond(decimal dMegaBitsPerSecond)
        {
            // The cast to long truncates toward zero, so 1.2345678 megabits per second gives
            // 1,234,567; a value too large for long throws OverflowException.
            long bitsPerSecond = (long)(dMegaBitsPerSecond * 1000000);
            return bitsPerSecond;
        }

        public static string DisplayStringFromBitsPerSecond(long lBitsPerSecond)
        {
            // Two decimal places with rounding and the current culture's separator: 12,345,678
            // bits per second shows as 12.35.
            return String.Format("{0:F2}", BitsPerSecondToMegaBitsPerSecond(lBitsPerSecond));
        }

        public void setDynamicBWTestingEnabled(bool enabled)
        {
            int errorCode;

            setDynamicBWTestingEnabled(enabled, out errorCode);
        }

        /// <summary>
        /// Reads the current mode first and writes only when it differs, so asking for the state
        /// already set makes no service call and leaves errorCode at 0. errorCode becomes 1 only
        /// when the write fails; a failed read is not reflected here.
        /// </summary>
        public void setDynamicBWTestingEnabled(bool enabled, out int errorCode)
        {
            errorCode = 0;

            if (isDynamicBWTestingEnabled() != enabled)
            {
                // true maps to the SERVICE mode and false to the TESTER mode, matching
                // isDynamicBWTestingEnabled, which reports true for any mode other than TESTER.
                DynamicBandwidthServiceMode mode = (enabled ? DynamicBandwidthServiceMode.DYNAMICBANDWIDTHSERVICEMODE_SERVICE : DynamicBandwidthServiceMode.DYNAMICBANDWIDTHSERVICEMODE_TESTER);
                if (!_zaldeLio.ConfigurationManager.SetDynamicBandwidthServiceMode(mode))
                {
                    // return an error
                    errorCode = 1;
                }
                else
                {
                    StaticLogger.logger.SendInfo(String.Format("Successfully set DynamicBandwidthServiceMode = {0}", mode));
                }
            }
        }

        public bool isDynamicBWTestingEnabled()
        {
            int errorCode;

            return isDynamicBWTestingEnabled(out errorCode);
        }

        public bool isDynamicBWTestingEnabled(out int errorCode)
        {
            errorCode = 0;

            DynamicBandwidthServiceMode Mode = DynamicBandwidthServiceMode.DYNAMICBANDWIDTHSERVICEMODE_TESTER;
            // On a failed read, errorCode becomes 1 and the method still returns a result computed
            // from Mode.
            if (!_zaldeLio.ConfigurationManager.GetDynamicBandwidthServiceMode(out Mode))
            {
                // Default value if Error
                StaticLogger.logger.SendError("Error while Getting Dynamic Bandwidth Service mode");
                errorCode = 1;
            }

            StaticLogger.logger.SendInfo(String.Format("Current Dynamic Bandwidth Service Mode = {0}", Mode));

            // we are using this variabe as service mode rather than testing mode
            return Mode != DynamicBandwidthServiceMode.DYNAMICBANDWIDTHSERVICEMODE_TESTER;
        }


        /// <summary>
        /// Returns true if the bandwidth control mode is enabled.
        /// </summary>
        /// <returns>True if enabled otherwise false.</returns>
        public bool isBWCEnabled()
        {
            int errorCode;

            return isBWCEnabled(out errorCode);
        }

        /// <summary>
        /// Falls back to true with errorcode 1 when the service is missing or disconnected, fails
        /// the read, or throws. A true result on its own therefore does not show that the service
        /// confirmed it.
        /// </summary>
        public bool isBWCEnabled(out int errorcode)
        {
            errorcode = 0;
            bool bBwcEnabled = true; // We are defaulting to enabled.

            try
            {
                bool bEnabled;
                // The conditions are evaluated left to right and stop at the first false one, so
                // the service is asked only when it exists and reports itself connected.
                if ((_zaldeLio != null) && _zaldeLio.ServiceConnected()
                     && _zaldeLio.ConfigurationManager.GetBandwidthControlEnabled(out bEnabled))
                {
                    bBwcEnabled = bEnabled;

                    StaticLogger.logger.SendVerbose(String.Format("isBWCEnabled ConfigurationManager.GetBandwidthControlEnabled returned {0} from the NS", bBwcEnabled));
                }
                else
                {
                    errorcode = 1;
                    StaticLogger.logger.SendError(String.Format("isBWCEnabled ConfigurationManager.GetBandwidthControlEnabled FAILED, assuming default {0}", bBwcEnabled));
                }
            }
            catch (Exception e)
            {
                errorcode = 1;
                StaticLogger.logger.SendError("isBWCEnabled FAILED with exception -> " + e.Message);
            }

            return bBwcEnabled;
        }


        /// <summary>
        /// Return the list of connected AP info objects from the service.
        /// </summary>
        /// <returns></returns>
        public List<ZaldeLio.IAccessPointInfoConnected> getServiceAPConnectedInfo()
        {
            // This empty list is replaced by whatever the service writes to the out parameter.
            List<ZaldeLio.IAccessPointInfoConnected> accessPointInfoList = new List<ZaldeLio.IAccessPointInfoConnected>();

            _zaldeLio.NetworkManager.GetConnectedAccessPointDetailsList(out accessPointInfoList);

            return accessPointInfoList;
        }

        public List<NotificationInfo> GetNotifications()
        {
            return notificationList;
        }


        public void ServiceShutdown()
        {
            if (_zaldeLio != null)
            {
                _zaldeLio.Shutdown();
            }
        }

        public bool isMultiInterfaceEnabled()
        {
            int errorCode;

            return isMultiInterfaceEnabled(out errorCode);
        }

        /// <summary>
        /// When enabling while prioritization is off, prioritization is switched on first and
        /// IsBWCToggleProcessed reports that. The multi-interface write happens even if that first
        /// step failed, and its result alone is returned. Disabling never touches prioritization.
        /// </summary>
        public bool setDoubleConnectEnabled(bool Enable, out bool IsBWCToggleProcessed) {

            IsBWCToggleProcessed = false;
            //Check if Prioritization is already toggled off, wen enabling Double Solution
            if (!isBWCEnabled() && Enable) {
                if (setBandwidthControlEnabled(true)) {
                    // Prioritization is toggled On, in ServiceHelper
                    IsBWCToggleProcessed = true;
                }

            }

            return setMultiInterfaceEnabled(Enable);
        }
         

        /// <summary>
        /// Toggle the MutliInterface Mode within the service
        /// </summary>
        /// <param name="Enabled"></param>
        /// <returns>True for success otherwise false.</returns>
        public bool setMultiInterfaceEnabled(bool Enabled)
        {
            bool bSuccess = false;

            try
            {
                // Requires an existing, connected service; otherwise false is returned and nothing
                // is sent.
                if ((_zaldeLio != null) && _zaldeLio.ServiceConnected()
                     && _zaldeLio.MultiInterfaceManager.SetMultiInterfaceEnabled(Enabled))
                {
                    bSuccess = true;
                    StaticLogger.logger.SendInfo(String.Format("setMultiInterfaceEnabled - Setting ACM value : {0}", Enabled));
                }
                else
                {
                    StaticLogger.logger.SendError(String.Format("setMultiInterfaceEnabled MultiInterfaceManager.SetMultiInterfaceEnabled FAILED to set ACM value to {0}", Enabled));
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError(String.Format("setMultiInterfaceEnabled FAILED to set ACM value to {0} with exception -> {1}", Enabled, e.Message));
            }

            return bSuccess;
        }

        public bool setBandwidthControlEnabled(bool ToEnable)
        {
            bool bSuccess = false;

            try
            {
                // Same guard as setMultiInterfaceEnabled: a missing or disconnected service means
                // false without a call.
                if ((_zaldeLio != null) && _zaldeLio.ServiceConnected()
                     && _zaldeLio.ConfigurationManager.SetBandwidthControlEnabled(ToEnable))
                {
                    bSuccess = true;

                    StaticLogger.logger.SendInfo(String.Format("setBandwidthControlEnabled - successfully set BWC to {0}", ToEnable));

                    // AlririoLightEffect is notified only after the service accepted the new
                    // setting, so it is not told about a change that failed.
                    AlririoLightEffect.PrioritizationEnabled(ToEnable);
                }
                else
                {
                    StaticLogger.logger.SendError(String.Format("setBandwidthControlEnabled ConfigurationManager.SetBandwidthControlEnabled FAILED to set BWC to {0} using network service", ToEnable));
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError(String.Format("setBandwidthControlEnabled FAILED to set BWC to {0} with exception -> {1}", ToEnable, e.Message));
            }

            return bSuccess;
        }
                
        /// <summary>
        /// UI-side names for the service's priority mapping modes. setMultiInterfaceMode and
        /// getMultiInterfaceMode translate in both directions, and AUTO corresponds to the
        /// service's AUTO_LEGACY mode.
        /// </summary>
        public enum MyMultiInterfaceMode
        {
            AUTO = 0,
            MAX = 1,
            MANUAL = 2
        };

        public MyMultiInterfaceMode getMultiInterfaceMode()
        {
            int errorCode;

            return getMultiInterfaceMode(out errorCode);
        }

        public bool setMultiInterfaceMode(MyMultiInterfaceMode myMode)
        {
            bool bSuccess = false;

            try
            {
                MultiInterfacePriorityMappingMode mode;

                // Any value outside the three named members, for example a cast integer, falls to
                // default and is sent as AUTO_LEGACY.
                switch (myMode)
                {
                    case MyMultiInterfaceMode.MANUAL:
                        mode = MultiInterfacePriorityMappingMode.MULTIINTERFACEPRIORITYMAPPINGMODE_MANUAL;
                        break;
                    case MyMultiInterfaceMode.MAX:
                        mode = MultiInterfacePriorityMappingMode.MULTIINTERFACEPRIORITYMAPPINGMODE_MAX;
                        break;
                    case MyMultiInterfaceMode.AUTO:
                    default:
                        mode = MultiInterfacePriorityMappingMode.MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_LEGACY;
                        break;
                }

                // Same connected-service guard; exceptions from the service are logged and give
                // false.
                if ((_zaldeLio != null) && _zaldeLio.ServiceConnected()
                     && _zaldeLio.MultiInterfaceManager.SetMultiInterfacePriorityMappingMode(mode))
                {
                    bSuccess = true;
                    StaticLogger.logger.SendInfo("setMultiInterfaceMode - successfully set ACM mode " + GetMyMultiInterfaceModeStr(myMode));
                }
                else
                {
                    StaticLogger.logger.SendError("setMultiInterfaceMode MultiInterfaceManager.SetMultiInterfacePriorityMappingMode FAILED to set ACM mode " + GetMyMultiInterfaceModeStr(myMode) + " using network service");
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("setMultiInterfaceMode MultiInterfaceManager.SetMultiInterfacePriorityMappingMode FAILED to set ACM mode " + GetMyMultiInterfaceModeStr(myMode) + " using network service with exception -> " + e.Message);
            }

            return bSuccess;
        }

        /// <summary>
        /// Log text for a mode; values outside the three members give UNKNOWN.
        /// </summary>
        public static string GetMyMultiInterfaceModeStr(MyMultiInterfaceMode Mode)
        {
            string str = "UNKNOWN";
            switch (Mode)
            {
                case MyMultiInterfaceMode.AUTO:
                    str = "AUTO";
                    break;
                case MyMultiInterfaceMode.MAX:
                    str = "MAX";
                    break;
                case MyMultiInterfaceMode.MANUAL:
                    str = "MANUAL";
                    break;
            }

            return str;
        }

        /// <summary>
        /// Get the third party notification state from ICM Config
        /// 
        /// Priority order is ICM -> Registry -> Default
        /// </summary>
        /// <returns>The state as read see description on return values</returns>
        public static Int32 isToastEnabled()
        {
            bool bResult;
            int errorCode = 0;

            // The result is 1 for on, 0 for off, or -1 when the registry read throws. The service
            // attribute is read with a default of -1, which also comes back when the attribute is
            // missing or unreadable, and any of those cases falls through to the registry.
            var AP = GetConfigAttributeInt("AllowAPNotifications", -1, out errorCode);
            
            if (AP == -1)
            {
                try
                {
                    RegistryKey reg;

                    // With the attribute unset, the registry value decides: 1 gives 1, any other
                    // number gives 0, and a missing key gives 0.
                    reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\ICPS");

                    if (reg != null)
                    {
                        // The value is cast to int, so a value stored with another registry type
                        // throws InvalidCastException and the method returns -1 from the catch.
                        bResult = ((int)(reg.GetValue("DefaultToastEnable", 0))) == 1;
                        return bResult ? 1 : 0;
                    }
                    return 0;
                    
                }
                catch (Exception e)
                {
                    StaticLogger.logger.SendError("Exception trying to read DefaultToastEnable from registry " + e.Message);
                    return -1;
                }
            }
            else
            {
                if (errorCode == 2) // 2 means a default value(network service not running)
                    return errorCode;


                // Only a stored 1 means on; 0 or any other value except -1 returns 0.
                return AP == 1 ? 1 : 0;
            }
        }

        /// <summary>
        /// Set the Toast state.
        ///
        /// It is written a new attribute AllowAPNotifications as integer.
        /// OFF (0) means use OutSourcedToast control for toasts.
        /// DEFAULT (-1) means third party(KillerOSD) control for toasts.
        /// ON (1) means embedded suppress control for KillerOSD.
        /// </summary>
        /// <param name="isEnabled">The new state of embedded toasts</param>
        public static bool SetToastEnabled(bool isEnabled)
        {
            // Writes only 1 or 0, so after this call isToastEnabled no longer consults the
            // registry; ResetDefaultSettings writes -1 to restore that fallback.
            return (SetConfigAttribute("AllowAPNotifications", isEnabled ? 1 : 0));
            
        }

        /// <summary>
        /// Clears boosted groups, rules, categories, configuration data and cached settings in that
        /// order, without checking whether the service is connected. An exception from one step
        /// stops the steps after it.
        /// </summary>
        public void ResetServiceData()
        {
            if (_zaldeLio != null)
            {
                _zaldeLio.GroupBoostManager.ClearBoostedGroups();
                _zaldeLio.RulesManager.ClearProcessDomainRules();
                _zaldeLio.CategoriesManager.ClearCategories();
                _zaldeLio.ConfigurationManager.ClearConfigurationData();
                _zaldeLio.SettingsManager.ClearCachedSettings();
            }
        }

        /// <summary>
        /// Clears categories on a new background thread and returns at once, before the clearing is
        /// done. _bResetThreadRunning keeps a further call from starting a second thread while one
        /// is still running.
        /// </summary>
        public void ResetCategoryData()
        {
            if ((_zaldeLio != null) &&
                (_bResetThreadRunning != true))
            {
                _bResetThreadRunning = true;
                new Thread(delegate ()
                {
                    _zaldeLio.CategoriesManager.ClearCategories();
                    _bResetThreadRunning = false;

                }).Start();

            }
        }


        /// <summary>
        /// Call all service apis to restore default settings
        /// </summary>
        /// <returns></returns>
        public bool ResetDefaultSettings()
        {
            // Steps are chained with &&, so the first failing step skips every later one.
            // UpdateSettingsCustomized and the log line still run whatever the outcome, and the
            // returned value is the combined result.
            bool bSuccess = false;
            bSuccess = setMultiInterfaceMode(MyMultiInterfaceMode.AUTO); // set ACM to Auto
            bSuccess = bSuccess && setBandwidthControlEnabled(true); // set Prioritization to On
            bSuccess = bSuccess && setMultiInterfaceEnabled(false); // set DC to Off
            // ResetICMDefaultsSettings writes some of the same attributes as the calls that
            // follow, such as DataUsageEnabled and HiddenRecs, so those are set twice with the
            // same values.
            bSuccess = bSuccess && ResetICMDefaultsSettings(); // add reset all ICM && this will reset GameCategory Settings
            bSuccess = bSuccess && SetConfigAttribute("OnlyShowAuthNetworks", false); // reset show networks to off
            bSuccess = bSuccess && SetConfigAttribute("SeenMultipleInterfaces", false); // reset notification to mode disabled(prompt)
            // -1 is the value isToastEnabled treats as unset, so after a reset the toast state
            // comes from the registry default again.
            bSuccess = bSuccess && SetConfigAttribute("AllowAPNotifications", -1); // reset notification to mode disabled(prompt)
            bSuccess = bSuccess && SetConfigAttribute("HiddenPopUps", ""); // reset hidden popups
            bSuccess = bSuccess && SetConfigAttribute("HiddenRecs", ""); // reset hidden recs
            bSuccess = bSuccess && SetConfigAttribute("DataUsageEnabled", true); // set Data Usage to on
            bSuccess = bSuccess && SetConfigAttribute("DataUsageEnableTime", "0"); // reset Data Usage earliest date to default
            bSuccess = bSuccess && SetConfigAttribute("DCA_No_Consent", "false"); // reset DCA_No_Consent
            bSuccess = bSuccess && SetConfigAttribute("AskLater_Prompt", "false"); // reset AskLater_Prompt
            bSuccess = bSuccess && SetConfigAttribute("DataUsageWeek", true); // set Weekly Email Notification toggle to on
            bSuccess = bSuccess && SetConfigAttribute("OS24H2LocPopup_Dismissed", false); //reset Location Popup Dismissed
            bSuccess = bSuccess && SetConfigAttribute("VRModeEnabled", false);
            bSuccess = bSuccess && SetConfigAttribute("DefaultHotspotValue", false);

            // Passing true makes UpdateSettingsCustomized clear the customized flag if it is
            // currently 1.
            UpdateSettingsCustomized(isDefaultSettingValue: true);

            StaticLogger.logger.SendInfo(String.Format("ResetDefaultSettings {0}", bSuccess));

            return bSuccess;
        }

        /// <summary>
        /// Call service apis to restore only ICM default settings
        /// </summary>
        /// <returns></returns>
        public bool ResetICMDefaultsSettings()
        {
            // CategoryMode -1 is outside the ModeID range, so after this reset
            // getSavedCategoryMode returns DEFAULT while its savedMode output is -1. The && chain
            // stops at the first failing write.
            return
                  SetConfigAttribute("CategoryMode", -1)
                && SetConfigAttribute("DataUsageEnabled", true)
                && SetConfigAttribute("DataUsageEnableTime", "0")
                && SetConfigAttribute("DataUsageWeek", true)
                && SetConfigAttribute("DataUsageWeekPrio", true)
                && SetConfigAttribute("HiddenRecs", "")
                && SetConfigAttribute("DCA_No_Consent", "false")
                && SetConfigAttribute("AskLater_Prompt", "false");
        }

        /// <summary>
        /// Passes the flag straight to the service and returns whatever list it writes, which may
        /// be null; a missing service throws.
        /// </summary>
        public List<ZaldeLio.IProcessDomainInfo> getProcessList(bool getOnlyActive = true)
        {
            // Update getprocess function at service helper level. common for service, voice and proc
            List<ZaldeLio.IProcessDomainInfo> ProcessDomainlist = null;
            _zaldeLio.RulesManager.GetProcessDomainlist(getOnlyActive, out ProcessDomainlist);

            return ProcessDomainlist;
        }



        /// <summary>
        /// Static helper used by every attribute setter in this class. The service is called only
        /// when it exists and reports itself connected; otherwise false is returned. A failure and
        /// a disconnected service log the same error text.
        /// </summary>
        public static bool SetConfigAttribute(string attribute, Object obj)
        {
            bool succeeded = false;

            if ((_zaldeLio != null) && (_zaldeLio.ServiceConnected()))
            {
                succeeded = _zaldeLio.ConfigurationManager.SetConfigurationAttribute(attribute, obj);
            }

            if (!succeeded)
            {
                StaticLogger.logger.SendError("Exception setting configuration value for " + attribute);
            }
            else
            {
                StaticLogger.logger.SendVerbose("SetConfigAttribute - Set attribute " + attribute + " is successful");
            }

            return succeeded;
        }

        /// <summary>
        /// The result is only logged, so callers get no indication of failure; SetGameFastState
        /// does the same through an instance.
        /// </summary>
        public static void SetGroupBoostEnabledState(MibeNo.GroupBoostState State)
        {
            bool bSuccess = false;

            if ((_zaldeLio != null) && (_zaldeLio.ServiceConnected()))
            {
                bSuccess = _zaldeLio.GroupBoostManager.SetGroupBoostEnabledState(State);
            }

            StaticLogger.logger.SendVerbose(String.Format("SetGroupBoostEnabledState {0}, {1}", State, bSuccess));
        }


        /// <summary>
        /// Overload that drops the error code, with the same connection check and defaults as the
        /// three-argument version.
        /// </summary>
        public static bool GetConfigAttributeBool(string attribute, bool defaultValue)
        {
            int errorCode;
            return GetConfigAttributeBool(attribute, defaultValue, out errorCode);
        }

        /// <summary>
        /// This method does not check the connection first. A missing service throws
        /// NullReferenceException inside the try, which is logged, and the default is returned.
        /// </summary>
        public static string GetConfigAttributeString(string attribute, string defaultValue)
        {
            string result = defaultValue;

            try
            {
                bool succeeded;
                object ucResult;

                // Get Attribute
                succeeded = (_zaldeLio.ConfigurationManager.GetConfigurationAttribute(attribute, out ucResult));

                // A null value returns the default straight away, whether or not the service
                // reported success.
                if (ucResult == null)
                {
                    // return default value
                    return result;
                }

                // The converted value is assigned before the success check. When the service
                // reports failure but still wrote a value, that value is returned after the error
                // is logged.
                result = Convert.ToString(ucResult);

                if (!succeeded)
                {
                    throw new Exception("Service failed to get attribute successfully");
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for Config attribute " + attribute + " - " + e.Message);
            }

            return result;
        }


        /// <summary>
        /// Toggle the enable/disable the permission of network service processing user changes.
        /// EnableUserChange is the "Master" on/off switch and if it is off, User can not manually update their settings.
        /// </summary>
        /// <param name="enabled">(True / False) Enables/disables user changes</param>
        /// <returns>Returns the success of toggling</returns>
        public bool SetEnableUserChanges(bool enabled)
        {
            return SetConfigAttribute("EnableUserChanges", enabled);
        }

        /// <summary>
        /// Toggle the enable/disable the permission of network service Games on/off.
        /// DisplayGame is the "Master" on/off switch and if it is off, then Games tile can not be shown on monitoring dialog.
        /// </summary>
        /// <param name="enabled">(True / False) Enables/disables DisplayGames</param>
        /// <returns>Returns the success of toggling</returns>
        public bool SetEnableDisplayGames(bool enabled)
        {
            StaticLogger.logger.SendInfo(String.Format("DisplayGames to enable = {0}", enabled));

            return SetConfigAttribute("EnableDisplayGames", enabled);
        }

        public bool GetEnableUserChanges()
        {
            int errorCode;
            return (GetEnableUserChanges(out errorCode));
        }

        /// <summary>
        /// Returns the integer form from GetDisplayGames: -1 when absent, 0 when off, and any other
        /// value for on.
        /// </summary>
        public int GetEnableDisplayGames()
        {
            int errorCode;
            return (GetDisplayGames(out errorCode));
        }

        /// <summary>
        /// Counts connected interfaces from a freshly fetched list and, as side effects, sets
        /// WWANInterfaceConnected and wifiIfaceConnected. Example: a connected wired adapter, a
        /// connected wireless adapter, and a connected cellular adapter with failover set to 0 give
        /// 2, with wifi true and WWAN false.
        /// </summary>
        public int numOfConnectedInterfaces()
        {
            int cnt = 0;
            bool wwan = false;
            bool wifi = false;

            List<ZaldeLio.INetworkInterfaceInfo> list = getInterfaceList();
            foreach (ZaldeLio.INetworkInterfaceInfo info in list)
            {
                if (info.Connected)
                {
                    // The cellular type is tested by equality before the wireless bit test, so an
                    // interface of exactly that type is handled here and is not counted as
                    // wireless.
                    if (info.NetworkInterfaceType.InterfaceType == MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE)
                    {
                        // getWWANFailover reads the registry again for every connected cellular
                        // interface; a value of 0 excludes the interface from the count and from
                        // the WWAN flag.
                        if (getWWANFailover() == 0)
                        {
                            // the WWAN interface is connected but WWAN Failover is set to Never
                            StaticLogger.logger.SendInfo("Got a connected WWAN interface but WWAN failover is set to 'Never'. Skipping it and not counting it in our connected interfaces " + info.Name +
                                                 " " + info.MACAddress + " " + info.NetworkInterfaceType.InterfaceType);
                            continue;

                        }
                        wwan = true;
                    }
                    else if ((info.NetworkInterfaceType.InterfaceType & MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS) ==
                        MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS)
                    {
                        // A bit test: any type value that contains all bits of the wireless flag
                        // counts as wireless.
                        wifi = true;
                    }

                    cnt++;
                    StaticLogger.logger.SendVerbose("Connected - " + info.Name +
                                         " " + info.MACAddress + " " + info.NetworkInterfaceType.InterfaceType);
                }
                else
                {
                    StaticLogger.logger.SendVerbose("DISConnected - " + info.Name +
                                         " " + info.MACAddress + " " + info.NetworkInterfaceType.InterfaceType);
                }
            }

            StaticLogger.logger.SendInfo("Found " + cnt + " connected interfaces");

            WWANInterfaceConnected = wwan;
            wifiIfaceConnected = wifi;


            return cnt;
        }

        /// <summary>
        /// Returns 1 when the key or value is missing or the read throws, so cellular interfaces
        /// are counted unless the registry holds 0.
        /// </summary>
        public int getWWANFailover()
        {
            int result = 1;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\WcmSvc\CellularFailover"))
                {
                    if (key != null)
                    {
                        // The value is cast to int, so a non-integer registry type throws and the
                        // catch leaves the result at 1.
                        result = (int)(key.GetValue("AllowFailover", 1));
                    }
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception looking for AllowFailover " + e.Message);
            }

            return result;
        }


        /// <summary>
        /// Verify network service is allowing user changes by checking ICM config.
        /// EnableUserChanges is the master on/off Switch, if this is off, users can not change anything
        /// </summary>
        /// <param name="errorCode">Returns any error code encountered during processing</param>
        /// <returns>True if config attribute exists and is on, otherwise false</returns>
        public bool GetEnableUserChanges(out int errorCode)
        {
            // Defaults to true, so a missing attribute or a disconnected service reads as user
            // changes being allowed.
            return GetConfigAttributeBool("EnableUserChanges", true, out errorCode);
        }


        /// <summary>
        /// Verify network service is allowing Game Aggregation by checking ICM config.
        /// : >0 is ON Sum of enabled
        /// :0 OFF
        /// :-1 is not present in ICM config
        /// </summary>
        /// <param name="errorCode">Returns any error code encountered during processing</param>
        /// <returns></returns>
        public int GetDisplayGames(out int errorCode)
        {
            // -1 is the default for a missing or unreadable attribute. The log maps -1 to Not
            // Available, 0 to Off, and any other value to ON.
            Int32 enabled = GetConfigAttributeInt("EnableDisplayGames", -1, out errorCode);

            string result = (enabled == -1) ? "Not Available" : (enabled == 0) ? "Off" : "ON";

            StaticLogger.logger.SendInfo(String.Format("Display Games = {0}", result));

            return enabled;
        }

        /// <summary>
        /// Does not check the connection, so a missing service throws inside the try and yields the
        /// default with errorCode 1. A null value returns the default with errorCode 0. A value
        /// that Convert.ToInt32 cannot handle, such as a non-numeric string, also gives the default
        /// with errorCode 1.
        /// </summary>
        public static Int32 GetConfigAttributeInt(string attribute, Int32 defaultValue, out int errorCode)
        {
            bool succeeded;

            errorCode = 0;

            Int32 result = defaultValue;

            try
            {
                object ucResult;

                // Get Attribute
                succeeded = (_zaldeLio.ConfigurationManager.GetConfigurationAttribute(attribute, out ucResult));

                if (ucResult == null)
                {
                    // return default value
                    return result;
                }

                // Assigned before the success test, so a value written by a failed read is
                // returned with errorCode 1.
                result = Convert.ToInt32(ucResult);

                if (succeeded)
                {
                    StaticLogger.logger.SendVerbose(String.Format("GetConfigAttributeInt - Get attribute {0} is successful with result {1}", attribute, result));
                }
                else
                {
                    throw new Exception("network service failed to get attribute successfully");
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("GetConfigAttributeInt - Exception looking for Config attribute " + attribute + " - " + e.Message);

                errorCode = 1;
            }

            return result;
        }

        /// <summary>
        /// Checks the connection first. With a missing or disconnected service, the default comes
        /// back with errorCode 0, so callers cannot tell that case apart from a stored value.
        /// </summary>
        public static bool GetConfigAttributeBool(string attribute, bool defaultValue, out int errorCode)
        {
            bool succeeded;

            errorCode = 0;

            bool result = defaultValue;

            if ((_zaldeLio != null) && (_zaldeLio.ServiceConnected()))
            {
                try
                {
                    object ucResult;

                    // Get Attribute
                    succeeded = (_zaldeLio.ConfigurationManager.GetConfigurationAttribute(attribute, out ucResult));

                    if (ucResult == null)
                    {
                        // return default value
                        return result;
                    }

                    // Goes through Convert.ToInt32, so any non-zero number is true and 0 is false.
                    // A string such as "true" fails that conversion, and the default is returned
                    // with errorCode 1.
                    result = Convert.ToBoolean(Convert.ToInt32(ucResult));

                    if (succeeded)
                    {
                        StaticLogger.logger.SendVerbose(String.Format("GetConfigAttributeBool - Get attribute {0} is successful with result - {1}", attribute, result));
                    }
                    else
                    {
                        throw new Exception("Service failed to get attribute successfully");
                    }
                }
                catch (Exception e)
                {
                    StaticLogger.logger.SendError("GetConfigAttributeBool - Exception looking for Config attribute " + attribute + " - " + e.Message);

                    errorCode = 1;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false with errorCode 1 when the service is missing or disconnected, fails the
        /// read, or throws.
        /// </summary>
        public bool isMultiInterfaceEnabled(out int errorCode)
        {
            bool result = false;

            errorCode = 0;

            try
            {
                bool enabled;

                if ((_zaldeLio != null) && _zaldeLio.ServiceConnected()
                     && _zaldeLio.MultiInterfaceManager.GetMultiInterfaceEnabled(out enabled))
                {
                    result = enabled;

                    StaticLogger.logger.SendInfo(String.Format("isMultiInterfaceEnabled - returned Value {0} from network service", result));
                }
                else
                {
                    errorCode = 1;
                    StaticLogger.logger.SendError(String.Format("isMultiInterfaceEnabled - MultiInterfaceManager.GetMultiInterfaceEnabled FAILED to get value from network service. Returning default {0}", result));
                }
            }
            catch (Exception e)
            {
                errorCode = 1;
                StaticLogger.logger.SendError(String.Format("isMultiInterfaceEnabled FAILED with exception. Returning default {0}. Exception -> {1}", result, e));
            }

            return result;
        }

        /// <summary>
        /// Maps the service mode back to the UI enum; any service mode other than MANUAL or MAX,
        /// and every failure, gives AUTO. errorCode 1 marks failure, so callers need it to tell a
        /// real AUTO from a default.
        /// </summary>
        public MyMultiInterfaceMode getMultiInterfaceMode(out int errorCode)
        {
            errorCode = 0;
            MyMultiInterfaceMode myRetMode = MyMultiInterfaceMode.AUTO;
            MultiInterfacePriorityMappingMode mode = new MultiInterfacePriorityMappingMode();

            try
            {
                if ((_zaldeLio != null) && _zaldeLio.ServiceConnected()
                     && _zaldeLio.MultiInterfaceManager.GetMultiInterfacePriorityMappingMode(out mode))
                {
                    switch (mode)
                    {
                        case MultiInterfacePriorityMappingMode.MULTIINTERFACEPRIORITYMAPPINGMODE_MANUAL:
                            myRetMode = MyMultiInterfaceMode.MANUAL;
                            break;
                        case MultiInterfacePriorityMappingMode.MULTIINTERFACEPRIORITYMAPPINGMODE_MAX:
                            myRetMode = MyMultiInterfaceMode.MAX;
                            break;
                        case MultiInterfacePriorityMappingMode.MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_LEGACY:
                        default:
                            myRetMode = MyMultiInterfaceMode.AUTO;
                            break;
                    }
                    StaticLogger.logger.SendInfo(String.Format("getMultiInterfaceMode - returned MultiInterfacePriorityMappingMode {0} == MyMultiInterfaceMode {1} from network service", mode, myRetMode));
                }
                else
                {
                    errorCode = 1;
                    StaticLogger.logger.SendError(String.Format("MultiInterfaceManager.GetMultiInterfacePriorityMappingMode FAILED, returning default mode ${0}", myRetMode));
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("getMultiInterfaceMode FAILED getting MultiInterface Mode with exception " + e.Message);
                errorCode = 1;
            }

            return myRetMode;
        }



        /// <summary>
        /// Retreive a basic list of process name/domain info objects from the service
        /// </summary>
        /// <returns></returns>
        public bool GetProcessDomainList(out List<ZaldeLio.IProcessDomainInfo> _listProcessDomainInfo)
        {
            // Fetches the active list into the out parameter, then fetches the inactive list and
            // appends it, so active entries come first.
            bool success = _zaldeLio.RulesManager.GetProcessDomainlist(true, out _listProcessDomainInfo);

            if (success)
            {
                StaticLogger.logger.SendInfo("GetProcessDomainList - returned active process domain list from network service");
                List<ZaldeLio.IProcessDomainInfo> _listProcessDomainInfoInactive = new List<ZaldeLio.IProcessDomainInfo>();
                // If this second request fails, the method returns false, yet the out list still
                // holds the active entries from the first request.
                success = _zaldeLio.RulesManager.GetProcessDomainlist(false, out _listProcessDomainInfoInactive);

                if (success)
                {
                    StaticLogger.logger.SendInfo("GetProcessDomainList - returned inactive process domain list from network service");
                    _listProcessDomainInfo.AddRange(_listProcessDomainInfoInactive);
                }
            }
            return success;
        }



        /// <summary>
        /// RemoveRule and UpdateRule pass the object straight to the service and need _zaldeLio to
        /// be set.
        /// </summary>
        public bool RemoveRule(ZaldeLio.IProcessDomainInfo processDomainInfo)
        {
            return _zaldeLio.RulesManager.RemoveRule(processDomainInfo);
        }

        public bool UpdateRule(ZaldeLio.IProcessDomainInfo processDomainInfo)
        {
            return _zaldeLio.RulesManager.UpdateRule(processDomainInfo);
        }

        /// <summary>
        /// Checks only that the service exists, not that it is connected, whereas the bandwidth and
        /// multi-interface setters check both.
        /// </summary>
        public bool setKAPSServiceEnabled(bool toEnable)
        {
            bool bSuccess = false;
            if (_zaldeLio != null)
            {
                bSuccess = _zaldeLio.ConfigurationManager.SetRunAPSuggestionService(toEnable);
                if (bSuccess)
                {
                    StaticLogger.logger.SendInfo(String.Format("setKAPSServiceEnabled - Set Kaps enabled value {0} using network service", toEnable));
                }
                else
                {
                    StaticLogger.logger.SendError(String.Format("setKAPSServiceEnabled - Failed to set Kaps enabled value {0} using network service", toEnable));
                }
            }
            return bSuccess;
        }

        public bool getKAPSServiceEnabled(out int errorCode)
        {
            bool enabled = false;
            // errorCode starts at 1 so that a missing service is reported as an error and false is
            // returned.
            errorCode = 1;

            if (_zaldeLio != null)
            {
                errorCode = _zaldeLio.ConfigurationManager.GetRunAPSuggestionService(out enabled)
                            ? 0
                            : 1;

                // This line is written whether or not the read succeeded; the error line after it
                // follows when the read failed.
                StaticLogger.logger.SendInfo(String.Format("getKAPSServiceEnabled - Retrieved kaps enabled value {0} from network service", enabled));
            }

            if (errorCode == 1)
            {
                StaticLogger.logger.SendError("getKAPSServiceEnabled - Failed to get kaps enabled value from network service");
            }

            return enabled;
        }

        public bool getKAPSServiceEnabled()
        {
            int errorCode;
            return (getKAPSServiceEnabled(out errorCode));
        }

        /// <summary>
        /// Set the ICM Network Service prioritization state(ON/OFF)
        /// </summary>
        /// <param name="enabled">True to Enable</param>
        /// <returns></returns>
        public bool TogglePrioritization(bool enabled)
        {
            bool isACMEnableProcessed;
            return TogglePrioritization(enabled, out isACMEnableProcessed);
        }

        /// <summary>
        /// Both overloads end in toggleBWC.
        /// </summary>
        public bool TogglePrioritization(bool enabled, out bool isACMEnableProcessed)
        {
            return toggleBWC(enabled, out isACMEnableProcessed);
        }

        /// <summary>
        /// Gets the Saved Category Mode
        /// </summary>
        /// <param name="savedMode">Out the Saved category mode</param>
        /// <param name="errorCode">The Return code</param>
        /// <returns></returns>
        public ModeID getSavedCategoryMode(out ModeID savedMode, out int errorCode)
        {
            // savedMode receives the raw stored integer cast to ModeID, which may be outside the
            // enum; only the return value is clamped. Example: a stored 7, or the default -1,
            // gives savedMode 7 or -1 and returns DEFAULT, while a stored 3 gives STREAM for both.
            savedMode = (ModeID)GetConfigAttributeInt("CategoryMode", -1, out errorCode);
            ModeID retMode = savedMode;
            if (savedMode > ModeID.AI || savedMode < ModeID.DEFAULT)
            {
                retMode = ModeID.DEFAULT;
            }
            return retMode;
        }

        public ModeID getSavedCategoryMode(out ModeID savedMode)
        {
            int errorCode;
            return getSavedCategoryMode(out savedMode, out errorCode);
        }


        /// <summary>
        /// Values 0 to 5 are the range getSavedCategoryMode accepts, and each member has a priority
        /// table in ModeIDToConfig that setMode applies.
        /// </summary>
        public enum ModeID
        {
            DEFAULT = 0,
            VOICE = 1,
            GAME = 2,
            STREAM = 3,
            PROD = 4,
            AI = 5,
        };

        /// <summary>
        /// Maps each mode to a category: DEFAULT maps to NONE, and PROD maps to the DEFAULT
        /// category.
        /// </summary>
        public static Dictionary<ModeID, CategoryID> ModeToBoostedCat = new Dictionary<ModeID, CategoryID>()
        {
            {ModeID.AI, CategoryID.AI},
            {ModeID.VOICE, CategoryID.REALTIME},
            {ModeID.GAME, CategoryID.GAMES},
            {ModeID.STREAM, CategoryID.STREAMING},
            {ModeID.PROD, CategoryID.DEFAULT},
            {ModeID.DEFAULT, CategoryID.NONE},
        };

        /// <summary>
        /// Priority numbers per category that setMode writes for the VOICE mode. Each mode table
        /// covers the same seven categories and leaves USERDEFINED, CREATOR and NONE out, so
        /// setMode never changes those. Numbers may repeat; for example, WEBDOWNLOAD and DOWNLOAD
        /// share 5.
        /// </summary>
        public static Dictionary<CategoryID, int> config_voice = new Dictionary<CategoryID, int>()
        {
            { CategoryID.GAMES, 2 },
            { CategoryID.REALTIME, 1 },
            { CategoryID.STREAMING, 3 },
            { CategoryID.DEFAULT, 4 },
            { CategoryID.WEBDOWNLOAD, 5 },
            { CategoryID.DOWNLOAD, 5 },
            { CategoryID.AI, 3 },
        };

        /// <summary>
        /// Differs from config_default in GAMES 1 and REALTIME 2, the reverse of those two entries
        /// in the other tables.
        /// </summary>
        public static Dictionary<CategoryID, int> config_games = new Dictionary<CategoryID, int>()
        {
            { CategoryID.GAMES, 1 },
            { CategoryID.REALTIME, 2 },
            { CategoryID.STREAMING, 3 },
            { CategoryID.DEFAULT, 4 },
            { CategoryID.WEBDOWNLOAD, 5 },
            { CategoryID.DOWNLOAD, 5 },
            { CategoryID.AI, 3 },
        };


        /// <summary>
        /// Differs from config_default only in STREAMING 2.
        /// </summary>
        public static Dictionary<CategoryID, int> config_streaming = new Dictionary<CategoryID, int>()
        {
            { CategoryID.GAMES, 2 },
            { CategoryID.REALTIME, 1 },
            { CategoryID.STREAMING, 2 },
            { CategoryID.DEFAULT, 4 },
            { CategoryID.WEBDOWNLOAD, 5 },
            { CategoryID.DOWNLOAD, 5 },
            { CategoryID.AI, 3 },
        };

        /// <summary>
        /// Differs from config_default only in DEFAULT 3.
        /// </summary>
        public static Dictionary<CategoryID, int> config_prod = new Dictionary<CategoryID, int>()
        {
            { CategoryID.GAMES, 2 },
            { CategoryID.REALTIME, 1 },
            { CategoryID.STREAMING, 3 },
            { CategoryID.DEFAULT, 3 },
            { CategoryID.WEBDOWNLOAD, 5 },
            { CategoryID.DOWNLOAD, 5 },
            { CategoryID.AI, 3 },
        };

        /// <summary>
        /// Same values as config_voice.
        /// </summary>
        public static Dictionary<CategoryID, int> config_default = new Dictionary<CategoryID, int>()
        {
            { CategoryID.GAMES, 2 },
            { CategoryID.REALTIME, 1 },
            { CategoryID.STREAMING, 3 },
            { CategoryID.DEFAULT, 4 },
            { CategoryID.WEBDOWNLOAD, 5 },
            { CategoryID.DOWNLOAD, 5 },
            { CategoryID.AI, 3 },
        };

        /// <summary>
        /// Differs from config_default only in AI 2.
        /// </summary>
        public static Dictionary<CategoryID, int> config_ai = new Dictionary<CategoryID, int>()
        {
            { CategoryID.GAMES, 2 },
            { CategoryID.REALTIME, 1 },
            { CategoryID.STREAMING, 3 },
            { CategoryID.DEFAULT, 4 },
            { CategoryID.WEBDOWNLOAD, 5 },
            { CategoryID.DOWNLOAD, 5 },
            { CategoryID.AI, 2 },
        };

        /// <summary>
        /// Every ModeID member has an entry, so setMode fails the lookup only for integers cast to
        /// ModeID outside 0 to 5.
        /// </summary>
        public static Dictionary<ModeID, Dictionary<CategoryID, int>> ModeIDToConfig = new Dictionary<ModeID, Dictionary<CategoryID, int>>()
        {
            { ModeID.GAME, config_games},
            { ModeID.PROD, config_prod},
            { ModeID.STREAM, config_streaming},
            { ModeID.VOICE,   config_voice  },
            { ModeID.AI,        config_ai        },
            { ModeID.DEFAULT,   config_default   },
        };

        public static int NumOfPriorities = 6;

        public static int MaxNumOfInterfacesForDoubleShot = 4;

        /// <summary>
        /// This function sets the config file with the new Category Mode.
        /// ModeID contains the category mode to set.
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool setMode(ModeID mode)
        {
            // Writes every category priority in the mode's table and then stores the mode number
            // in CategoryMode. A failure on one category is recorded but does not stop the others,
            // and CategoryMode is written even if some failed.
            bool retVal = false;
            if (ModeIDToConfig.ContainsKey(mode))
            {
                retVal = true;
                foreach (var prio in ModeIDToConfig[mode])
                {
                    // Uses the CategoryID value as an index into categoryStrs. Example: for
                    // config_games, GAMES (0) becomes "Games" with priority 1, and AI (2) becomes
                    // "AI" with priority 3.
                    var catStr = categoryStrs[(int)(prio.Key)];
                    // Each SetCategoryPrio call fetches the category list from the service both
                    // before and after the change, so one setMode fetches it repeatedly.
                    if (!SetCategoryPrio(catStr, prio.Value))
                    {
                        retVal = false;
                    }
                }
                if (!SetConfigAttribute("CategoryMode", (int)mode))
                {
                    retVal = false;
                }
            }
            else
            {
                StaticLogger.logger.SendError("ERROR invalid ModeID not present in ModeIDToConfig");
            }

            return retVal;
        }

        /// <summary>
        /// Returns true only when a category with the exact name exists and moving it succeeds; an
        /// unknown name gives false. MoveCategoryNoIndex needs _CategoriesInitialized, so this
        /// fails before InitCategoryList has found categories.
        /// </summary>
        public bool SetCategoryPrio(string catName, int prio)
        {
            bool retVal = false;
            List<ZaldeLio.ICategoryInfo> list = new List<ZaldeLio.ICategoryInfo>();
            list = getCatList();

            if (list != null)
            {
                foreach (ZaldeLio.ICategoryInfo info in list)
                {
                    if (info.Name == catName)
                    {
                        var success = MoveCategoryNoIndex(info, prio);
                        if (success)
                        {
                            retVal = true;
                        }
                        StaticLogger.logger.SendVerbose(String.Format("SetCategoryPrio Name {0}  Prio {1}  {2}", catName, prio, ((success) ? "SUCCESS" : "FAILED")));
                        // Stops at the first category with the name, so any later duplicates are
                        // not changed.
                        break;
                    }
                }
                // Refreshes the cache after the change. This clears the list iterated above, which
                // is why it comes after the loop has ended.
                UpdateCategories();
            }
            return retVal;
        }


        /// <summary>
        /// Return a list of multi interface priority types and priority values.
        /// </summary>
        /// <returns></returns>
        public List<IMultiInterfacePriority> getMultiInterfaceMapping()
        {
            int errorCode;
            return getMultiInterfaceMapping(out errorCode);
        }

        /// <summary>
        /// Return a list of multi interface priority types and priority values and any error codes encountered during processing
        /// </summary>
        /// <param name="errorCode">(Out) returns any error code encountered during processing void</param>
        /// <returns>Returns a list of IMultiInterfacePriority objects from the service</returns>
        public List<IMultiInterfacePriority> getMultiInterfaceMapping(out int errorCode)
        {
            // Starts as an empty list with errorCode 1; with a missing or disconnected service,
            // that empty list is returned with errorCode 1.
            List<IMultiInterfacePriority> prioList = new List<IMultiInterfacePriority>();
            bool success;
            errorCode = 1;

            if (_zaldeLio != null && _zaldeLio.ServiceConnected())
            {
                try
                {
                    // The list comes from the service's Type2 routing object; whatever it writes
                    // to prioList, including null, is what the method returns.
                    success = _zaldeLio.MultiInterfaceManager.MultiInterfaceRoutingObject<ZaldeLio.IMultiInterfaceRoutingManagerType2>().GetMultiInterfacePriorityRouting(true, out prioList);
                }
                catch (Exception e)
                {
                    success = false;
                    StaticLogger.logger.SendError("getMultiInterfaceMapping - Exception occurred: " + e.Message);
                }

                // A null list counts as failure even when the service reports success.
                if (success && prioList != null)
                {
                    StaticLogger.logger.SendInfo(String.Format("getMultiInterfaceMapping - returned list of IMultiInterfacePriority with count {0} from network service", prioList.Count));
                    errorCode = 0;
                }
                else
                {
                    StaticLogger.logger.SendInfo("getMultiInterfaceMapping - failure while returning list of IMultiInterfacePriority");
                    errorCode = 1;
                }

            }
            else
            {
                StaticLogger.logger.SendError("getMultiInterfaceMapping - _zaldeLio is null or not connected");
            }

            StaticLogger.logger.SendVerbose(String.Format("getMultiInterfaceMapping - Returning with errorCode={0}, count={1}",
                errorCode, prioList != null ? prioList.Count : 0));

            return prioList;
        }

        /// <summary>
        /// Set the destination mapping for multi-interface priorities in the service
        /// </summary>
        /// <param name="prioList"></param>
        /// <returns></returns>
        public bool setMultiInterfaceMapping(List<ZaldeLio.IMultiInterfacePriority> prioList)
        {
            // Makes no connection or null check, and uses the same Type2 routing object that
            // getMultiInterfaceMapping reads from.
            return _zaldeLio.MultiInterfaceManager.MultiInterfaceRoutingObject<ZaldeLio.IMultiInterfaceRoutingManagerType2>().SetMultiInterfacePriorityRouting(prioList);
        }


        /// <summary>
        /// Create an instance of a MultipleInterfacePriority object to be used when setting the MultiInterface mapping.
        /// </summary>
        /// <param name="priority">The priority (1-6/Off) for the interface</param>
        /// <param name="interfaceType">The interface type. (wifi/ethernet/WWAN/etc..)</param>
        /// <param name="macAddress">The mac address of the interface.</param>
        /// <returns></returns>
        public ZaldeLio.IMultiInterfacePriority CreateMultiInterfacePriority(int priority, NetworkInterfaceType_Type interfaceType, string macAddress)
        {
            StaticLogger.logger.SendInfo("Setting prio " + priority + " for type " + interfaceType);

            return ZaldeLio.MultiInterfacePriorityFactory.CreateMultiInterfacePriority(priority, interfaceType, macAddress);
        }


        /// <summary>
        /// Create an instance of a MultipleInterfacePriority object to be used when setting the MultiInterface mapping.
        /// </summary>
        /// <param name="priority">The priority (1-6/Off) for the interface</param>
        /// <param name="mac">The mac address of the interface</param>
        /// <param name="ilist">The list of Network Interface Info objects received from the service</param>
        /// <returns></returns>
        public IMultiInterfacePriority CreateMultiIFPrio(int priority, string mac, List<ZaldeLio.INetworkInterfaceInfo> ilist)
        {
            // The MAC comparison ignores case by lowering both sides, so "AA-BB" matches "aa-bb".
            // First throws InvalidOperationException when no interface matches, and an entry with
            // a null MACAddress throws NullReferenceException.
            var networkInterfaceInfo = ilist.Where(x => x.MACAddress.ToLower() == mac.ToLower()).First();
            // The interface's own MAC spelling is passed on, not the argument's.
            return CreateMultiInterfacePriority(priority, networkInterfaceInfo.NetworkInterfaceType.InterfaceType, networkInterfaceInfo.MACAddress);
        }

        public bool SetPowerMode(int NewMode)
        {
            bool retVal = false;
            StaticLogger.logger.SendVerbose(String.Format("SetPowerMode NewMode {0} {1}", NewMode, ((retVal) ? "SUCCESS" : "FAILED")));
            return retVal;
        }


        public bool GetDataUsageStatus()
        {
            int errorCode;
            // Defaults to true, so a disconnected service reads as data usage being enabled.
            return GetConfigAttributeBool("DataUsageEnabled", true, out errorCode);
        }

        public bool GetDataUsageWeeklyToggleStatus()
        {
            return GetConfigAttributeBool("DataUsageWeek", true);
        }

        public bool GetDefaultNetworkInterfaceLimits(out long ldown, out long lup)
        {
            // The service's first out value goes to lup and the second to ldown, the same order
            // GetBWLimits ends up with.
            return _zaldeLio.NetworkManager.GetDefaultNetworkInterfaceLimits(out lup, out ldown);
        }


        /**************  WINDOWS SPECIFIC   ************************/

        public bool GetVRModeConfigAttribute(out int errorCode) // windows hardcoding
        {
            // The VR and hotspot attribute getters default to false, so a missing attribute or a
            // disconnected service reads as off.
            return GetConfigAttributeBool("VRModeEnabled", false, out errorCode);
        }
        

        public bool SetVRModeConfigAttribute(bool enabled)
        {
            return SetConfigAttribute("VRModeEnabled", enabled);
        }

        public bool SetDefaultHotspotConfigAttribute(bool state)
        {
            return SetConfigAttribute("DefaultHotspotValue", state);
        }

        public bool GetDefaultHotspotConfigAttribute(out int errorCode)
        {
            return GetConfigAttributeBool("DefaultHotspotValue", false, out errorCode);
        }
        /// <summary>
        /// Fetches a fresh interface list, which empties any list getInterfaceList returned
        /// earlier. The type checks run in the order wireless, wired, cellular; the first match
        /// wins, and an unknown ID gives UNKNOWN.
        /// </summary>
        public SimpleInterfaceType GetTypeFromInterfaceID(int id)
        {
            ZaldeLio.INetworkInterfaceInfo info = getInterfaceList().FirstOrDefault(x => x.ID == id);

            if (info == null)
            {
                return SimpleInterfaceType.UNKNOWN;
            }

            if (info.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS))
            {
                return SimpleInterfaceType.WIFI;
            }

            if (info.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED))
            {
                return SimpleInterfaceType.ETHERNET;
            }

            if (info.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE))
            {
                return SimpleInterfaceType.WWAN;
            }

            return SimpleInterfaceType.UNKNOWN;
        }

        /// <summary>
        /// Maps a raw score onto bands: below 20,000 to 0–40, below 200,000 to 40–70, below
        /// 1,000,000 to 70–95, below 2,000,000 to 95–100, and above that relative to HighestScore.
        /// Examples: 10,000 gives 20, 100,000 gives 55, 500,000 gives 82.5, and 1,500,000 gives
        /// 98.75.
        /// </summary>
        public static double DriverScore(double RawScore, double HighestScore)
        {
            double Result = -1;

            // A HighestScore of -1 returns 98 for any raw score, so the bands are used only once a
            // highest score is known.
            if(HighestScore == -1) //If we don't know highest score yet.
            {
                //Set default high score of 98 that way it will prompt later if it detects a higher score than this.
                Result = 98; 
            }
            else if(RawScore < 20000)
            {
                Result = ((RawScore / 20000) * 40);
            }
            else if (RawScore < 200000)
            {
                Result = ((RawScore / 200000) * 30) + 40;
            }
            else if (RawScore < 1000000)
            {
                Result = ((RawScore / 1000000) * 25) + 70;
            }
            else if (RawScore < 2000000)
            {
                Result = ((RawScore / 2000000) * 5) + 95;
            }
            else if (HighestScore == 0)
            {
                // Reached only for raw scores of 2,000,000 or more; a highest score of 0 gives 100
                // instead of dividing by zero.
                Result = 100;
            }
            else
            {
                // Example: a raw score of 2,500,000 with a highest of 5,000,000 gives 97.5. A raw
                // score above the highest exceeds 100, and NormalizeScore caps it.
                Result = ((RawScore / HighestScore) * 5) + 95;
            }
            
            return Result;
        }

        /// <summary>
        /// Percent of the highest score, with the highest raised to at least 70. Example: raw 63
        /// with highest 50 uses 70 and gives 90; raw 80 with highest 100 gives 80; a HighestScore
        /// of -1 gives 98.
        /// </summary>
        public static double LegacyScore(double RawScore, double HighestScore)
        {
            double Result = 0;
            if (HighestScore == -1)
            {
                //Set default high score of 98 that way it will prompt later if it detects a higher score than this.
                Result = 98;
            }
            else
            {
                if(HighestScore < 70) //Device may be underconfigured and we shouldn't penalize it.
                {
                    HighestScore = 70;
                }
                Result = (RawScore / HighestScore) * 100;
            }

            return Result;
        }

        /// <summary>
        /// The cast truncates toward zero, so 82.5 becomes 82 and 98.75 becomes 98. Results above
        /// 100 are capped at 100, but nothing limits the low end, so a negative raw score stays
        /// negative.
        /// </summary>
        public static int NormalizeScore(double RawScore, double HighestScore, bool IsUsingDriverScore)
        {
            int Result = -1;
            if (IsUsingDriverScore)
            {
                Result = (int)DriverScore(RawScore, HighestScore);
            }
            else
            {
                Result = (int)LegacyScore(RawScore, HighestScore);
            }

            if(Result > 100)
            {
                Result = 100;
            }


            return Result;
        }

        /// <summary>
        /// Use network service to start and stop the mobile hotspot.
        /// </summary>
        /// <param name="toTurnOn"></param>
        public void SetVRHotSpotOn(bool toTurnOn)
        {
            StaticLogger.logger.SendVerbose(String.Format("ServiceHelper SetVRHotspotON setting to {0}", toTurnOn));

            // The local constant and the zero and empty arguments are passed to SetState
            // unchanged; only the third argument varies, 1 to turn on and 0 to turn off.
            int VRHOTSPOT = 3;

            if (_zaldeLio != null)
            {
                // Checks only that a service exists, not that it is connected, and ignores the
                // call's result.
                _zaldeLio.ExternalStateManager.SetState(VRHOTSPOT, 0, (toTurnOn ? 1 : 0), 0, "", "");
            }
        }

        public void StopVrMode()
        {
            // Needs VRModeMobileHotspot to exist; the hotspot is turned off here only when
            // isOsVersionMSFT_API returns true.
            if (VRModeMobileHotspot.isOsVersionMSFT_API()) 
            {
                SetVRHotSpotOn(false);
            }
        }

        /// <summary>
        /// The same registry key is read by isVPro through this constant and by
        /// UpdateSettingsCustomized through a repeated literal.
        /// </summary>
        internal const string VPRO_PATH = @"SYSTEM\CurrentControlSet\Services\Intel Connectivity Network Service\Parameters";
        public int GetUISkinConfigAttribute(int DefaultIndex)
        {
            Int32 errorCode = 0;
            Int32 value = DefaultIndex;

            // Any missing or unreadable attribute returns the caller's DefaultIndex.
            value = GetConfigAttributeInt("UISkin", value, out errorCode);

            return value;
        }
        public bool SetUISkinConfigAttribute(int SkinIndex)
        {
            bool result = false;


            result = ServiceHelper.SetConfigAttribute("UISkin", SkinIndex);


            return result;
        }


        public bool HideGames(out int error)
        {
            // GetDisplayGames is called once or twice, so error holds the result of the last call.
            // When isVPro is true, games are hidden unless the value is exactly 1; otherwise they
            // are hidden only when it is exactly 0. Example: -1 hides them in the first case and
            // shows them in the second.
            return ((GetDisplayGames(out error) != 1 && isVPro()) || (GetDisplayGames(out error) == 0 && !isVPro()));
        }


        /// <summary>
        /// Only a registry value of exactly 1 counts as true. The answer is cached once the key has
        /// been opened; a missing key or an exception leaves the cache unset, so later calls read
        /// the registry again.
        /// </summary>
        public bool isVPro()
        {
            if (_checkedVpro == true)
            {
                return _isVpro;
            }

            Int32 vpro = 0;

            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(VPRO_PATH))
                {
                    if (key != null)
                    {
                        vpro = ((Int32)key.GetValue("vPro", 0));

                        _checkedVpro = true;
                    }
                }
            }
            catch
            {
                StaticLogger.logger.SendError("Exception looking for vPro registry entry");
            }

            _isVpro = vpro == 1 ? true : false;

            StaticLogger.logger.SendInfo(String.Format("Is Vpro = {0}", _isVpro));
            return _isVpro;
        }
        /// <summary>
        /// Enabling sets Active to false first if it is already on, then to true, so the property
        /// always goes through an off-to-on change. Disabling sets Active to false only when
        /// vrModeOn is true. isVrModeOn follows isEnable, SetVR's result is returned, and
        /// VRModeMobileHotspot must exist.
        /// </summary>
        public bool SetVRMode(bool isEnable, bool vrModeOn)
        {
            if (isEnable) {
                if (VRModeMobileHotspot.Active) {
                    VRModeMobileHotspot.Active = false;
                }
                VRModeMobileHotspot.Active = isEnable;
                VRModeMobileHotspot.isVrModeOn = true;
            } else {
                if (vrModeOn) {
                    VRModeMobileHotspot.Active = isEnable;
                }
                VRModeMobileHotspot.isVrModeOn = false;
            }

            return VRModeMobileHotspot.SetVR();
        }

        /// <summary>
        /// Returns -1 when the service is missing or disconnected, and otherwise whatever the
        /// service wrote for the allocated memory.
        /// </summary>
        public long GetGameFastMemory()
        {
            bool bSuccess = false;
            long allocatedMemory = -1;
            Int32 cnt = -1;

            if ((_zaldeLio != null) && (_zaldeLio.ServiceConnected()))
            {
                bSuccess = _zaldeLio.GroupBoostManager.GetBoostedGroupActiveStastics(out cnt, out allocatedMemory);
            }

            string status = bSuccess ? "" : "ERROR: ";
            StaticLogger.logger.SendVerbose(String.Format("{0}GameFast GetBoostedGroupActiveStastics MemorySaved {1}, {2}",status, allocatedMemory, bSuccess));

            return allocatedMemory;
        }

        /// <summary>
        /// Returns DISABLED when the service is missing or disconnected, so without the log a
        /// caller cannot tell that from a real disabled state.
        /// </summary>
        public GroupBoostState GetGameFastState()
        {
            GroupBoostState state = GroupBoostState.GROUPBOOSTSTATE_DISABLED;
            bool bSuccess = false;

            if ((_zaldeLio != null) && (_zaldeLio.ServiceConnected()))
            {
                bSuccess = _zaldeLio.GroupBoostManager.GetGroupBoostEnabledState(out state);
            }

            string status = bSuccess ? "" : "ERROR: ";
            StaticLogger.logger.SendVerbose(String.Format("{0}GameFast GetGroupBoostEnabledState {1}, {2}",status, state, bSuccess));

            return state;
        }

        /// <summary>
        /// Same guard and logging as the static SetGroupBoostEnabledState; the result is only
        /// logged.
        /// </summary>
        public void SetGameFastState(MibeNo.GroupBoostState State)
        {
            bool bSuccess = false;

            if ((_zaldeLio != null) && (_zaldeLio.ServiceConnected()))
            {
                bSuccess = _zaldeLio.GroupBoostManager.SetGroupBoostEnabledState(State);
            }

            string status = bSuccess ? "" : "ERROR: ";
            StaticLogger.logger.SendVerbose(String.Format("{0}Gamefast SetGroupBoostEnabledState {1}, {2}",status, State, bSuccess));
        }

        /// <summary>
        /// 60,000 milliseconds, one minute, passed to WaitForExit in CallProcess.
        /// </summary>
        const Int32 MS_TIMEOUT = 60000;

        public Int32 CallProcess()
        {
            Int32 exitCode = -1;

            // The helper program is looked for in a folder under the Windows directory taken from
            // the windir environment variable.
            string path = Path.Combine(new string[] { Environment.GetEnvironmentVariable("windir"), "System32", "Drivers", "Intel", "ICPS" });

            StaticLogger.logger.SendInfo("CallProcess - using path of " + path);

            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = "EnableStartService.exe";
            processStartInfo.WorkingDirectory = path;
            // The runas verb with UseShellExecute set to true asks Windows to start the program
            // elevated, which can show a consent prompt. Declining it makes Process.Start throw
            // Win32Exception, which is reported as -2.
            processStartInfo.Verb = "runas";
            processStartInfo.UseShellExecute = true;

            try
            {
                using (Process process = Process.Start(processStartInfo))
                {
                    // Returns -3 when Process.Start returns null.
                    if (process == null)
                    {
                        StaticLogger.logger.SendError("EnableStartService process failed to start.");
                        exitCode = -3;
                    }
                    else
                    {
                        // If the program is still running after MS_TIMEOUT, WaitForExit returns
                        // false and reading ExitCode throws InvalidOperationException, so a
                        // timeout also ends as -2.
                        process.WaitForExit(MS_TIMEOUT);
                        exitCode = process.ExitCode;
                    }
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("EnableStartService process failed with exception: " + e.Message);
                exitCode = -2;
            }

            return exitCode;
        }

        /// <summary>
        /// Requires a connected service. The constant first argument and the zero and empty ones
        /// are passed unchanged, with settingsChanged as the third argument.
        /// </summary>
        public bool SetSettingsCustomized(Int32 settingsChanged)
        {
            bool bSuccess = false;

            if ((_zaldeLio != null) && (_zaldeLio.ServiceConnected()))
            {
                bSuccess = _zaldeLio.ExternalStateManager.SetState(4, 0, settingsChanged, 0, "", "");
            }

            StaticLogger.logger.SendVerbose("SetSettingsCustomized " + (bSuccess ? "SUCCESS" : "FAILED"));
            return bSuccess;
        }

        /// <summary>
        /// Keeps the stored flag in step with whether settings are at their defaults. When settings
        /// are not at defaults, a stored 0 is set to 1; when they are, a stored 1 is set to 0; any
        /// other stored value is left as it is. The change goes through SetSettingsCustomized, this
        /// method never writes the registry itself, and errors are logged, not thrown.
        /// </summary>
        public void UpdateSettingsCustomized(bool isDefaultSettingValue)
        {
            try
            {
                // A missing value reads as 0, so a reset with no value present sends nothing.
                int currentValue = RegistryHelper.GetRegKeyValue<int>(
                    @"SYSTEM\CurrentControlSet\Services\Intel Connectivity Network Service\Parameters", "SettingsCustomized", 0);

                if (!isDefaultSettingValue)
                {
                    if (currentValue == 0)
                    {
                        StaticLogger.logger.SendInfo("UpdateSettingsCustomized: currentValue=0, setting to 1");
                        SetSettingsCustomized(1);
                    }
                    else
                    {
                        StaticLogger.logger.SendInfo($"UpdateSettingsCustomized: currentValue={currentValue}, no change needed");
                    }
                }
                else
                {
                    if (currentValue == 1)
                    {
                        StaticLogger.logger.SendInfo("UpdateSettingsCustomized: currentValue=1, setting to 0");
                        SetSettingsCustomized(0);
                    }
                    else
                    {
                        StaticLogger.logger.SendInfo($"UpdateSettingsCustomized: currentValue={currentValue}, no change needed");
                    }
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("UpdateSettingsCustomized: Exception updating settings customization flag - " + ex.Message);
            }
        }
    } // end of ServiceHelper class
} // end of UIUtils namespace
