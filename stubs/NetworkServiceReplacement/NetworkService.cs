// Stands in for the out-of-process network service that ZaldeLio reaches over COM (CLSID
// BF2E3B84-9D7F-4DA7-9EDC-104BDCC37727), which cannot be had here. It runs in process and keeps the
// service's state in memory and, as the service keeps its settings across runs, in one file: the
// settings are loaded when the replacement starts and saved after each change (SavedState below). The
// file is named by the environment variable NETWORK_SERVICE_REPLACEMENT_STATE, else it is
// NetworkServiceReplacement.json in the system temp folder; delete it to start from the defaults.
// ZaldeLio activates BandwidthControlManager when the environment
// variable ZALDELIO_SERVICE_TYPE is "NetworkServiceReplacement.BandwidthControlManager, NetworkServiceReplacement".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using MibeNo;

namespace NetworkServiceReplacement
{
    /// <summary>
    /// The service process: its state, the objects handed out since it last started, and the network
    /// adapters it watches (a small start set). Restart and SetLinkState stand in for the service
    /// process restarting and for a cable or radio link going up or down.
    /// </summary>
    public static class NetworkService
    {
        internal const int ApiVersionMajor = 8;
        internal const int ApiVersionMinor = 1;
        internal const int RPC_E_DISCONNECTED = unchecked((int)0x80010108);
        internal const int RPC_E_VERSION_MISMATCH = unchecked((int)0x80010110);
        internal const int E_INVALIDARG = unchecked((int)0x80070057);
        internal const int E_NOTIMPL = unchecked((int)0x80004001);

        internal static readonly object Lock = new object();
        internal static int Generation;
        internal static readonly ServiceState State = new ServiceState();

        /// <summary>
        /// The service process restarts: every object handed out before fails from now on, and event
        /// registrations are gone. Settings survive, as the service keeps them across restarts.
        /// </summary>
        public static void Restart()
        {
            lock (Lock)
            {
                Generation++;
                State.Sinks.Clear();
            }
        }

        /// <summary>
        /// The link of the adapter with this MAC address goes up (back onto the network it was last on)
        /// or down; subscribers get NetworkInterfaceConnected.
        /// </summary>
        public static void SetLinkState(string strMACAddress, bool bConnected)
        {
            Adapter adapter;
            lock (Lock)
            {
                adapter = State.Adapters.Find(x => x.MACAddress == strMACAddress);
                if (adapter == null)
                {
                    throw new ArgumentException("No adapter " + strMACAddress);
                }
                adapter.Connect(bConnected ? (adapter.Network ?? adapter.LastNetwork) : null);
            }
            State.RaiseNetworkInterfaceConnected(adapter, bConnected);
        }
    }

    /// <summary>
    /// Base of every object the service hands out: each call checks that the service has not restarted
    /// since the object was made, as a COM proxy to a dead server would fail.
    /// </summary>
    public abstract class ServiceObject
    {
        readonly int _iGeneration = NetworkService.Generation;

        internal ServiceState S
        {
            get
            {
                if (_iGeneration != NetworkService.Generation)
                {
                    throw new COMException("The object invoked has disconnected from its clients.", NetworkService.RPC_E_DISCONNECTED);
                }
                return NetworkService.State;
            }
        }
    }

    /// <summary>
    /// The service's top-level class.
    /// </summary>
    public class BandwidthControlManager : ServiceObject, MibeNo.BandwidthControlManager
    {
        public void Initialize(int iVersionMajor, int iVersionMinor, int iVersionBuild, string strParameter1, string strParameter2)
        {
            _ = S;
            if (iVersionMajor != NetworkService.ApiVersionMajor)
            {
                throw new COMException("Client API version not supported", NetworkService.RPC_E_VERSION_MISMATCH);
            }
        }

        public void GetVersion(out int iVersionMajor, out int iVersionMinor)
        {
            _ = S;
            iVersionMajor = NetworkService.ApiVersionMajor;
            iVersionMinor = NetworkService.ApiVersionMinor;
        }

        public bool Ping()
        {
            return S != null;
        }

        public object GetFactoryManager()
        {
            _ = S;
            return new FactoryManager();
        }
    }

    public class FactoryManager : ServiceObject, IFactoryManager
    {
        readonly NetworkManager _networkManager = new NetworkManager();

        public object GetRulesManager() { _ = S; return new RulesManager(); }
        public object GetCategoriesManager() { _ = S; return new CategoriesManager(); }
        public object GetNetworkManager() { _ = S; return _networkManager; }
        public object GetConfigurationManager() { _ = S; return new ConfigurationManager(); }
        public object GetSpeedTestManager() { _ = S; return new SpeedTestManager(); }
        public object GetServiceManager() { _ = S; return new ServiceManager(); }
        public object GetConfigurationFileManager() { _ = S; return new ConfigurationFileManager(); }
        public object GetMultiInterfaceManager() { _ = S; return new MultiInterfaceManager(); }
        public object GetActivityManager() { _ = S; return new ActivityManager(); }
        public object GetGroupBoostManager() { _ = S; return new GroupBoostManager(); }
        public object GetScoringManager() { _ = S; return new ScoringManager(); }
        public object GetExternalStateManager() { _ = S; return new ExternalStateManager(); }
    }

    internal class Network
    {
        internal int ID;
        internal string MACAddress;
        internal string Name;
        internal long BandwidthUp = -1;
        internal long BandwidthDown = -1;
        internal long TimeLastConnected;
        internal Adapter Adapter;
    }

    internal class AccessPoint
    {
        internal string SSID;
        internal string BSSID;
        internal int Channel;
        internal int SignalStrength;
        internal int Band;
        internal int PhysicalType;
        internal string DataRates;
    }

    internal class Adapter
    {
        internal int ID;
        internal string MACAddress;
        internal string Name;
        internal NetworkInterfaceType_Type Type;
        internal NetworkInterfaceType_Device Device;
        internal string IPV4Address;
        internal string IPV6Address;
        internal int LinkSpeed;
        internal Network Network;
        internal Network LastNetwork;
        internal AccessPoint AccessPoint;

        internal bool Connected => Network != null;
        internal bool Wireless => (Type & NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS) != 0;
        /// <summary> Type flags above the low byte, device id in it (NetworkInterfaceType_Mask). </summary>
        internal int TypeCode => ((int)Type << 8) | (int)Device;

        internal void Connect(Network network)
        {
            if (Network != null)
            {
                Network.Adapter = null;
                LastNetwork = Network;
            }
            Network = network;
            if (network != null)
            {
                network.Adapter = this;
                network.TimeLastConnected = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
        }
    }

    internal class Rule
    {
        public string Regex;
        public string Category;
        public bool Hidden;
        public bool Pinned;
        public int Priority;
        public int BandwidthLimitUp;
        public int BandwidthLimitDown;
        public long TimeSet;
    }

    internal class ServiceAction
    {
        public string[] Names;
        public int[] StartTypes;
        public int[] States;
        public bool[] Waits;
    }

    /// <summary>
    /// What the service keeps across its runs, as the state file holds it: its settings, with each
    /// configuration attribute's type, and not the event sinks nor the adapters, links, access points
    /// and profiles it starts with.
    /// </summary>
    internal class SavedState
    {
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        public Dictionary<string, Rule> ProcessRules;
        public Dictionary<string, Rule> DomainRules;
        public List<string> RecentDomains;
        public Dictionary<string, int[]> Categories;
        public Dictionary<string, KeyValuePair<TypeCode, string>> Attributes;
        public int BandwidthControlMode;
        public bool RunDriver;
        public int DynamicBandwidthServiceMode;
        public bool RunAPSuggestionService;
        public int RunSpeedTestOnNetworkConnect;
        public int DataCollection;
        public string CurrentProfile;
        public int MultiInterfaceMode;
        public int MultiInterfaceSmartRedirectionMode;
        public int MultiInterfacePriorityMappingMode;
        public Dictionary<string, Tuple<int[], int[], string[]>> PriorityRouting;
        public Dictionary<string, int[]> TypeOrder;
        public Dictionary<string, int> SignalStrengthMinimum;
        public int ActivityRulesMode;
        public List<KeyValuePair<Tuple<int, int, int>, ServiceAction>> ActivityRules;
        public int GroupBoostEnabledState;
        public Dictionary<int, ServiceAction> BoostedPriorities;
        public Dictionary<string, ServiceAction> BoostedCategories;
        public Dictionary<string, int> InterfaceScores;
        public Dictionary<string, int> AccessPointScores;
        public Dictionary<int, int[]> ExternalStates;
        /// <summary> Network MAC address to its bandwidth limits, up and down. </summary>
        public Dictionary<string, long[]> NetworkLimits;
    }

    /// <summary>
    /// Everything the service holds. Collections are read and written under NetworkService.Lock.
    /// </summary>
    internal class ServiceState
    {
        internal static readonly string[] StartCategories = { "Games", "RealTime", "AI", "Streaming", "Default", "WebDownloads", "Downloads", "UserDefined" };

        internal readonly Dictionary<int, _INetworkManagerEvents> Sinks = new Dictionary<int, _INetworkManagerEvents>();
        internal int NextCookie = 1;

        internal readonly List<Adapter> Adapters = new List<Adapter>();
        internal readonly List<Network> Networks = new List<Network>();
        internal readonly List<AccessPoint> AccessPoints = new List<AccessPoint>();
        internal readonly HashSet<string> Profiles = new HashSet<string>();
        internal int MultiStationCount = 1;

        internal Dictionary<string, Rule> ProcessRules = new Dictionary<string, Rule>();
        internal Dictionary<string, Rule> DomainRules = new Dictionary<string, Rule>();
        internal List<string> RecentDomains = new List<string>();
        internal Dictionary<string, int[]> Categories = new Dictionary<string, int[]>();

        internal Dictionary<string, object> Attributes = new Dictionary<string, object>();
        internal long DefaultBandwidthUp = 20000000;
        internal long DefaultBandwidthDown = 100000000;
        internal int PollInterval = 1000;
        internal string HelpBasePath = AppContext.BaseDirectory;
        internal int BandwidthControlMode = 1;
        internal bool RunDriver = true;
        internal int DynamicBandwidthServiceMode;
        internal bool RunAPSuggestionService;
        internal int RunSpeedTestOnNetworkConnect;
        internal int DataCollection;
        internal string CurrentProfile = "";

        internal int MultiInterfaceMode;
        internal int MultiInterfaceSmartRedirectionMode;
        internal int MultiInterfacePriorityMappingMode;
        internal Dictionary<string, Tuple<int[], int[], string[]>> PriorityRouting = new Dictionary<string, Tuple<int[], int[], string[]>>();
        internal Dictionary<string, int[]> TypeOrder = new Dictionary<string, int[]>();
        internal Dictionary<string, int> SignalStrengthMinimum = new Dictionary<string, int>();

        internal int ActivityRulesMode;
        internal Dictionary<Tuple<int, int, int>, ServiceAction> ActivityRules = new Dictionary<Tuple<int, int, int>, ServiceAction>();
        internal int GroupBoostEnabledState;
        internal Dictionary<int, ServiceAction> BoostedPriorities = new Dictionary<int, ServiceAction>();
        internal Dictionary<string, ServiceAction> BoostedCategories = new Dictionary<string, ServiceAction>();
        internal Dictionary<string, int> InterfaceScores = new Dictionary<string, int>();
        internal Dictionary<string, int> AccessPointScores = new Dictionary<string, int>();
        internal Dictionary<int, int[]> ExternalStates = new Dictionary<int, int[]>();

        internal ServiceState()
        {
            ResetCategories();
            var lan = new Network { ID = 1, MACAddress = "02-00-5E-00-01-01", Name = "Home LAN" };
            var wlan = new Network { ID = 2, MACAddress = "02-00-5E-00-01-02", Name = "HomeWiFi" };
            Networks.AddRange(new[] { lan, wlan });
            AccessPoints.Add(new AccessPoint { SSID = "HomeWiFi", BSSID = "02-00-5E-00-02-01", Channel = 36, SignalStrength = 80, Band = 2, PhysicalType = 8, DataRates = "6 9 12 18 24 36 48 54" });
            AccessPoints.Add(new AccessPoint { SSID = "Cafe", BSSID = "02-00-5E-00-02-02", Channel = 6, SignalStrength = 40, Band = 1, PhysicalType = 7, DataRates = "1 2 5.5 11" });
            Profiles.Add("HomeWiFi");
            var wired = new Adapter { ID = 1, MACAddress = "02-00-5E-00-00-01", Name = "Ethernet", Type = NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED, Device = NetworkInterfaceType_Device.NETWORKINTERFACETYPE_DEVICE_E3100, IPV4Address = "192.0.2.10", IPV6Address = "2001:db8::10", LinkSpeed = 1000000000 };
            var wireless = new Adapter { ID = 2, MACAddress = "02-00-5E-00-00-02", Name = "Wi-Fi", Type = NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS | NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC, Device = NetworkInterfaceType_Device.NETWORKINTERFACETYPE_DEVICE_1650, IPV4Address = "198.51.100.20", IPV6Address = "2001:db8::20", LinkSpeed = 866000000, AccessPoint = AccessPoints[0] };
            Adapters.AddRange(new[] { wired, wireless });
            wired.Connect(lan);
            wireless.Connect(wlan);
            Load();
        }

        internal static string StateFile => Environment.GetEnvironmentVariable("NETWORK_SERVICE_REPLACEMENT_STATE") ?? Path.Combine(Path.GetTempPath(), "NetworkServiceReplacement.json");

        /// <summary>
        /// A state file that is missing or can't be read leaves the defaults.
        /// </summary>
        void Load()
        {
            SavedState saved;
            try
            {
                saved = JsonSerializer.Deserialize<SavedState>(File.ReadAllText(StateFile), SavedState.Options);
            }
            catch (Exception)
            {
                return;
            }
            if (saved == null)
            {
                return;
            }
            ProcessRules = saved.ProcessRules;
            DomainRules = saved.DomainRules;
            RecentDomains = saved.RecentDomains;
            Categories = saved.Categories;
            Attributes = saved.Attributes.ToDictionary(x => x.Key, x => (x.Value.Key == TypeCode.Empty) ? null : Convert.ChangeType(x.Value.Value, x.Value.Key, CultureInfo.InvariantCulture));
            BandwidthControlMode = saved.BandwidthControlMode;
            RunDriver = saved.RunDriver;
            DynamicBandwidthServiceMode = saved.DynamicBandwidthServiceMode;
            RunAPSuggestionService = saved.RunAPSuggestionService;
            RunSpeedTestOnNetworkConnect = saved.RunSpeedTestOnNetworkConnect;
            DataCollection = saved.DataCollection;
            CurrentProfile = saved.CurrentProfile;
            MultiInterfaceMode = saved.MultiInterfaceMode;
            MultiInterfaceSmartRedirectionMode = saved.MultiInterfaceSmartRedirectionMode;
            MultiInterfacePriorityMappingMode = saved.MultiInterfacePriorityMappingMode;
            PriorityRouting = saved.PriorityRouting;
            TypeOrder = saved.TypeOrder;
            SignalStrengthMinimum = saved.SignalStrengthMinimum;
            ActivityRulesMode = saved.ActivityRulesMode;
            ActivityRules = saved.ActivityRules.ToDictionary(x => x.Key, x => x.Value);
            GroupBoostEnabledState = saved.GroupBoostEnabledState;
            BoostedPriorities = saved.BoostedPriorities;
            BoostedCategories = saved.BoostedCategories;
            InterfaceScores = saved.InterfaceScores;
            AccessPointScores = saved.AccessPointScores;
            ExternalStates = saved.ExternalStates;
            foreach (Network network in Networks.Where(x => saved.NetworkLimits.ContainsKey(x.MACAddress)))
            {
                network.BandwidthUp = saved.NetworkLimits[network.MACAddress][0];
                network.BandwidthDown = saved.NetworkLimits[network.MACAddress][1];
            }
        }

        /// <summary>
        /// Called after each change. A failed save does not fail the call that made the change.
        /// </summary>
        internal void Save()
        {
            lock (NetworkService.Lock)
            {
                var saved = new SavedState
                {
                    ProcessRules = ProcessRules,
                    DomainRules = DomainRules,
                    RecentDomains = RecentDomains,
                    Categories = Categories,
                    Attributes = Attributes.ToDictionary(x => x.Key, x => new KeyValuePair<TypeCode, string>(Convert.GetTypeCode(x.Value), Convert.ToString(x.Value, CultureInfo.InvariantCulture))),
                    BandwidthControlMode = BandwidthControlMode,
                    RunDriver = RunDriver,
                    DynamicBandwidthServiceMode = DynamicBandwidthServiceMode,
                    RunAPSuggestionService = RunAPSuggestionService,
                    RunSpeedTestOnNetworkConnect = RunSpeedTestOnNetworkConnect,
                    DataCollection = DataCollection,
                    CurrentProfile = CurrentProfile,
                    MultiInterfaceMode = MultiInterfaceMode,
                    MultiInterfaceSmartRedirectionMode = MultiInterfaceSmartRedirectionMode,
                    MultiInterfacePriorityMappingMode = MultiInterfacePriorityMappingMode,
                    PriorityRouting = PriorityRouting,
                    TypeOrder = TypeOrder,
                    SignalStrengthMinimum = SignalStrengthMinimum,
                    ActivityRulesMode = ActivityRulesMode,
                    ActivityRules = ActivityRules.ToList(),
                    GroupBoostEnabledState = GroupBoostEnabledState,
                    BoostedPriorities = BoostedPriorities,
                    BoostedCategories = BoostedCategories,
                    InterfaceScores = InterfaceScores,
                    AccessPointScores = AccessPointScores,
                    ExternalStates = ExternalStates,
                    NetworkLimits = Networks.ToDictionary(x => x.MACAddress, x => new[] { x.BandwidthUp, x.BandwidthDown })
                };
                try
                {
                    File.WriteAllText(StateFile, JsonSerializer.Serialize(saved, SavedState.Options));
                }
                catch (Exception)
                {
                }
            }
        }

        internal void ResetCategories()
        {
            Categories.Clear();
            for (int iIndex = 0; iIndex < StartCategories.Length; iIndex++)
            {
                Categories[StartCategories[iIndex]] = new[] { 0, 0, iIndex + 1, -1, -1 };
            }
        }

        internal void RaiseNetworkInterfaceConnected(Adapter adapter, bool bConnected)
        {
            foreach (_INetworkManagerEvents sink in SinksCopy())
            {
                sink.NetworkInterfaceConnected(adapter.MACAddress, adapter.TypeCode, bConnected);
            }
        }

        internal void RaiseNetworkInfoChanged(string strMACAddress)
        {
            foreach (_INetworkManagerEvents sink in SinksCopy())
            {
                sink.NetworkInfoChanged(strMACAddress);
            }
        }

        List<_INetworkManagerEvents> SinksCopy()
        {
            lock (NetworkService.Lock)
            {
                return new List<_INetworkManagerEvents>(Sinks.Values);
            }
        }
    }
}
