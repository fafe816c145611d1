/*
 * Holds the concrete data objects the client builds from service replies and hands out through the
 * public info interfaces, plus one helper that computes traffic rates. Most classes just store
 * their constructor arguments. NetworkInterfaceInfo decodes the packed interface-type int into a
 * NetworkInterfaceType, and its Detailed subclass adds address and link values on top.
 * ProcessDomainInfo wraps its byte totals in BandwidthSnapshot objects stamped with their creation
 * time, and ProcessDomainRateTracking compares those with the snapshots kept from its previous
 * call to fill each Rate in place. Networks and interfaces are matched by MAC address alone.
 */
using System;
using System.Collections.Generic;
using MibeNo;

namespace ZaldeLio
{
    /// <summary>
    /// Plain holder for one category's name and display flags. Every property stays settable, so a
    /// caller can edit an entry in place before passing it to CategoriesManager.UpdateCategory.
    /// </summary>
    internal class CategoryInfo : ICategoryInfo
    {
        internal CategoryInfo(string strName, bool bHidden, bool bPinned, int iPriority)
        {
            Name = strName;
            Hidden = bHidden;
            Pinned = bPinned;
            Priority = iPriority;
        }

        public string Name { get; set; }
        public bool Hidden { get; set; }
        public bool Pinned { get; set; }
        public int Priority { get; set; }
    }

    /// <summary>
    /// Snapshot of one network as the service reported it at construction. Only DisplayName, the
    /// two bandwidth values and Dirty can change afterwards, so those are the only fields a caller
    /// can adjust on an existing entry.
    /// </summary>
    internal class NetworkInfo : INetworkInfo
    {
        internal NetworkInfo(string strMACAddress, string strName, int iID, bool bConnected, string strIPV4Address, string strIPV6Address, long lBandwidthUp, long lBandwidthDown, DateTime timeLastConnected)
        {
            MACAddress = strMACAddress;
            Name = strName;
            // DisplayName starts as a copy of Name and can be replaced later without touching
            // Name, which keeps the value the service sent.
            DisplayName = strName;
            ID = iID;
            Connected = bConnected;
            IPV4Address = strIPV4Address;
            IPV6Address = strIPV6Address;
            BandwidthUp = lBandwidthUp;
            BandwidthDown = lBandwidthDown;
            TimeLastConnected = timeLastConnected;
        }

        public string MACAddress { get; }
        public string Name { get; }
        public string DisplayName { get; set; }
        public int ID { get; }
        public bool Connected { get; }
        public string IPV4Address { get; }
        public string IPV6Address { get; }
        public long BandwidthUp { get; set; }
        public long BandwidthDown { get; set; }
        public DateTime TimeLastConnected { get; }
        /// <summary>
        /// Nothing in this class sets Dirty; it starts false and is left for callers to raise and
        /// clear.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// A network is identified by its MAC address.
        /// </summary>
        public bool Equals(INetworkInfo other)
        {
            // String == is an ordinal, case-sensitive match, so "AA-BB" and "aa-bb" count as
            // different networks. ID, name and connection state are ignored, and a null other
            // gives false rather than throwing.
            return (other != null) && (other.MACAddress == MACAddress);
        }

        public string Dump()
        {
            // Includes the MAC address and the name; unlike NetworkInterfaceInfo, this class has
            // no variant that leaves them out.
            return string.Format("NetworkInfo MAC {0}, Name {1}, ID {2}, Connected {3}, IPv4 {4}, IPv6 {5}, Up {6}, Down {7}, LastConnected {8}",
                                 MACAddress, Name, ID, Connected, IPV4Address, IPV6Address, BandwidthUp, BandwidthDown, TimeLastConnected);
        }
    }

    /// <summary>
    /// The service sends the interface type as one int: the NetworkInterfaceType_Type flags shifted
    /// above the low byte (NETWORKINTERFACETYPE_MASK_TYPE) and the device id in the low byte
    /// (NETWORKINTERFACETYPE_MASK_DEVICE).
    /// </summary>
    internal class NetworkInterfaceType : INetworkInterfaceType
    {
        /// <summary>
        /// Takes the two parts already separated; the int constructor below decodes a packed value
        /// and then chains here.
        /// </summary>
        internal NetworkInterfaceType(NetworkInterfaceType_Type networkInterfaceType_Type, NetworkInterfaceType_Device networkInterfaceType_Device)
        {
            InterfaceType = networkInterfaceType_Type;
            InterfaceDevice = networkInterfaceType_Device;
        }

        /// <summary>
        /// Masks, then shifts right by 8 to drop the device byte. For example, a packed 0x0203
        /// gives type flags 0x02 and device id 0x03 under the mask layout described above.
        /// </summary>
        internal NetworkInterfaceType(int iNetworkInterfaceType)
            : this((NetworkInterfaceType_Type)((iNetworkInterfaceType & (int)NetworkInterfaceType_Mask.NETWORKINTERFACETYPE_MASK_TYPE) >> 8),
                   (NetworkInterfaceType_Device)(iNetworkInterfaceType & (int)NetworkInterfaceType_Mask.NETWORKINTERFACETYPE_MASK_DEVICE))
        {
        }

        public NetworkInterfaceType_Type InterfaceType { get; }
        public NetworkInterfaceType_Device InterfaceDevice { get; }

        /// <summary>
        /// True when every flag of the given type is set; UNKNOWN matches only UNKNOWN.
        /// </summary>
        public bool IsType(NetworkInterfaceType_Type networkInterfaceType_Type)
        {
            // This check comes before the flag test so that UNKNOWN is decided by equality rather
            // than by its bits like any other flag.
            if (networkInterfaceType_Type == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_UNKNOWN)
            {
                return InterfaceType == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_UNKNOWN;
            }
            // All requested bits must be present and extra bits are allowed. A type with flags A
            // and B passes IsType(A) and IsType(A|B) but fails IsType(A|C).
            return (InterfaceType & networkInterfaceType_Type) == networkInterfaceType_Type;
        }

        public bool IsDevice(NetworkInterfaceType_Device networkInterfaceType_Device)
        {
            // Devices are compared for exact equality, not as flags, because the low byte carries
            // a single id.
            return InterfaceDevice == networkInterfaceType_Device;
        }

        public string Dump()
        {
            // Both parts use the enums' default string formatting.
            return string.Format("Type {0}, Device {1}", InterfaceType, InterfaceDevice);
        }
    }

    /// <summary>
    /// One network adapter as the service listed it. The packed type int is decoded once in the
    /// constructor, and every type and device test below delegates to that decoded object.
    /// </summary>
    internal class NetworkInterfaceInfo : INetworkInterfaceInfo
    {
        internal NetworkInterfaceInfo(string strMACAddress, string strName, int iID, int iNetworkInfoID, int iNetworkInterfaceType, bool bConnected)
        {
            MACAddress = strMACAddress;
            Name = strName;
            ID = iID;
            NetworkInfoID = iNetworkInfoID;
            // Decoding here means later IsType or IsDevice calls work on the split values without
            // unpacking again.
            NetworkInterfaceType = new NetworkInterfaceType(iNetworkInterfaceType);
            Connected = bConnected;
            // Starts empty rather than null, so DumpNoPII prints an empty field until a caller
            // sets a label.
            DisplayNetworkInterfaceType = "";
        }

        public string MACAddress { get; }
        public string Name { get; }
        public int ID { get; }
        public int NetworkInfoID { get; }
        public INetworkInterfaceType NetworkInterfaceType { get; }
        public string DisplayNetworkInterfaceType { get; set; }
        public bool Connected { get; }

        public bool IsWireless()
        {
            // Uses the same all-bits flag test as IsType, so a type that carries WIRELESS plus
            // other flags still counts as wireless.
            return IsType(NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS);
        }

        public bool IsWired()
        {
            // IsWired and IsWireless are both true only when the type carries both flags.
            return IsType(NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED);
        }

        public bool IsType(NetworkInterfaceType_Type networkInterfaceType_Type)
        {
            return NetworkInterfaceType.IsType(networkInterfaceType_Type);
        }

        public bool IsDevice(NetworkInterfaceType_Device networkInterfaceType_Device)
        {
            return NetworkInterfaceType.IsDevice(networkInterfaceType_Device);
        }

        /// <summary>
        /// An interface is identified by its MAC address.
        /// </summary>
        public bool Equals(INetworkInterfaceInfo other)
        {
            // Same ordinal, case-sensitive MAC-only match as NetworkInfo.Equals; a null other
            // yields false.
            return (other != null) && (other.MACAddress == MACAddress);
        }

        /// <summary>
        /// Virtual so that a subclass can extend the output. It puts the MAC and name in front of
        /// the DumpNoPII text, so both forms list the same remaining fields.
        /// </summary>
        public virtual string Dump()
        {
            return string.Format("NetworkInterfaceInfo MAC {0}, Name {1}, {2}", MACAddress, Name, DumpNoPII());
        }

        /// <summary>
        /// Leaves out the MAC address and the name.
        /// </summary>
        public string DumpNoPII()
        {
            // The decoded type and device come from NetworkInterfaceType.Dump.
            return string.Format("ID {0}, NetworkInfoID {1}, {2}, Display {3}, Connected {4}", ID, NetworkInfoID, NetworkInterfaceType.Dump(), DisplayNetworkInterfaceType, Connected);
        }
    }

    /// <summary>
    /// Adds address, gateway, subnet, link speed and wireless values to an interface entry. The
    /// base constructor still decodes the packed type, so the type tests behave the same on both
    /// classes. Dump is not overridden, so dumping a detailed entry prints only the base fields.
    /// </summary>
    internal class NetworkInterfaceInfoDetailed : NetworkInterfaceInfo, INetworkInterfaceInfoDetailed
    {
        internal NetworkInterfaceInfoDetailed(string strMACAddress, string strName, int iID, int iNetworkInfoID, int iNetworkInterfaceType, bool bConnected,
                                              string strIPV4Address, string strIPV6Address, string strDefaultGateway, string strSubnetMask,
                                              int iLinkSpeedUp, int iLinkSpeedDown, WirelessLinkMode wirelessLinkMode, APBand wirelessAPBand, int iWirelessSignalStrength)
            : base(strMACAddress, strName, iID, iNetworkInfoID, iNetworkInterfaceType, bConnected)
        {
            IPV4Address = strIPV4Address;
            IPV6Address = strIPV6Address;
            DefaultGateway = strDefaultGateway;
            SubnetMask = strSubnetMask;
            LinkSpeedUp = iLinkSpeedUp;
            LinkSpeedDown = iLinkSpeedDown;
            WirelessLinkMode = wirelessLinkMode;
            WirelessAPBand = wirelessAPBand;
            WirelessSignalstrength = iWirelessSignalStrength;
        }

        public string IPV4Address { get; }
        public string IPV6Address { get; }
        public string DefaultGateway { get; }
        public string SubnetMask { get; }
        public int LinkSpeedUp { get; }
        public int LinkSpeedDown { get; }
        public WirelessLinkMode WirelessLinkMode { get; }
        public APBand WirelessAPBand { get; }
        public int WirelessSignalstrength { get; }
    }

    /// <summary>
    /// Read-only values for one access point, each set once by the constructor in argument order.
    /// Many adjacent arguments are ints, so the HT, VHT and HE values must be passed in exactly
    /// this sequence: a swap would still compile.
    /// </summary>
    internal class AccessPointInfo : IAccessPointInfo
    {
        internal AccessPointInfo(string strSSID, string strBSSID, int iChannel, int iSignalStrength, APBand band, Dot11PhysicalType physicalType, int iBSSChannelUtilization, string strDataRates,
                                 int iHT_ChannelWidth, int iHT_ShortGuardInterval, int iHT_MCS, int iHT_SpatialStreams, int iHT_MaxDataRate,
                                 int iVHT_ChannelWidth, int iVHT_ShortGuardInterval, int iVHT_SUMIMOBeamforming, int iHE_ChannelWidth)
        {
            SSID = strSSID;
            BSSID = strBSSID;
            Channel = iChannel;
            SignalStrength = iSignalStrength;
            Band = band;
            PhysicalType = physicalType;
            BSSChannelUtilization = iBSSChannelUtilization;
            DataRates = strDataRates;
            HT_ChannelWidth = iHT_ChannelWidth;
            HT_ShortGuardInterval = iHT_ShortGuardInterval;
            HT_MCS = iHT_MCS;
            HT_SpatialStreams = iHT_SpatialStreams;
            HT_MaxDataRate = iHT_MaxDataRate;
            VHT_ChannelWidth = iVHT_ChannelWidth;
            VHT_ShortGuardInterval = iVHT_ShortGuardInterval;
            VHT_SUMIMOBeamforming = iVHT_SUMIMOBeamforming;
            HE_ChannelWidth = iHE_ChannelWidth;
        }

        public string SSID { get; }
        public string BSSID { get; }
        public int Channel { get; }
        public int SignalStrength { get; }
        public APBand Band { get; }
        public Dot11PhysicalType PhysicalType { get; }
        public int BSSChannelUtilization { get; }
        public string DataRates { get; }
        public int HT_ChannelWidth { get; }
        public int HT_ShortGuardInterval { get; }
        public int HT_MCS { get; }
        public int HT_SpatialStreams { get; }
        public int HT_MaxDataRate { get; }
        public int VHT_ChannelWidth { get; }
        public int VHT_ShortGuardInterval { get; }
        public int VHT_SUMIMOBeamforming { get; }
        public int HE_ChannelWidth { get; }
    }

    /// <summary>
    /// Read-only link details and error counters for a connected access point. The interface is
    /// identified by an int ID rather than a reference to an interface object.
    /// </summary>
    internal class AccessPointInfoConnected : IAccessPointInfoConnected
    {
        internal AccessPointInfoConnected(string strProfileName, string strBSSID, string strSSID, int iNetworkInterfaceInfoID, bool bSecurityEnabled, Dot11PhysicalType physicalType,
                                          int iSignalStrength, int iTxRate, int iRxRate, int iFCSErrors, int iDecryptErrors, int iRetries, int iTransmissionErrors, int iPacketErrors)
        {
            ProfileName = strProfileName;
            BSSID = strBSSID;
            SSID = strSSID;
            NetworkInterfaceInfoID = iNetworkInterfaceInfoID;
            SecurityEnabled = bSecurityEnabled;
            PhysicalType = physicalType;
            SignalStrength = iSignalStrength;
            TxRate = iTxRate;
            RxRate = iRxRate;
            FCSErrors = iFCSErrors;
            DecryptErrors = iDecryptErrors;
            Retries = iRetries;
            TransmissionErrors = iTransmissionErrors;
            PacketErrors = iPacketErrors;
        }

        public string ProfileName { get; }
        public string BSSID { get; }
        public string SSID { get; }
        public int NetworkInterfaceInfoID { get; }
        public bool SecurityEnabled { get; }
        public Dot11PhysicalType PhysicalType { get; }
        public int SignalStrength { get; }
        public int TxRate { get; }
        public int RxRate { get; }
        public int FCSErrors { get; }
        public int DecryptErrors { get; }
        public int Retries { get; }
        public int TransmissionErrors { get; }
        public int PacketErrors { get; }
    }

    /// <summary>
    /// The properties are internal and the public interface declares no members, so code outside
    /// this assembly sees no members on an instance at all.
    /// </summary>
    internal class WifiNetworkInterfaceInfo : IWifiNetworkInterfaceInfo
    {
        internal WifiNetworkInterfaceInfo(string strName, WifiInterfaceState wifiInterfaceState)
        {
            Name = strName;
            WifiInterfaceState = wifiInterfaceState;
        }

        internal string Name { get; }
        internal WifiInterfaceState WifiInterfaceState { get; }
    }

    /// <summary>
    /// Same pattern as WifiNetworkInterfaceInfo: internal values behind an empty public interface.
    /// </summary>
    internal class Win32ServiceInfo : IWin32ServiceInfo
    {
        internal Win32ServiceInfo(string strName, string strDisplayName, string strDescription, ServiceType serviceType, ServiceState serviceState)
        {
            Name = strName;
            DisplayName = strDisplayName;
            Description = strDescription;
            ServiceType = serviceType;
            ServiceState = serviceState;
        }

        internal string Name { get; }
        internal string DisplayName { get; }
        internal string Description { get; }
        internal ServiceType ServiceType { get; }
        internal ServiceState ServiceState { get; }
    }

    /// <summary>
    /// Holds a byte total and the time it was recorded. Rate starts at 0 and is filled in later,
    /// either from the service's value or by ProcessDomainRateTracking.
    /// </summary>
    internal class BandwidthSnapshot : IBandwidthSnapshot
    {
        internal BandwidthSnapshot(long lBandwidth)
        {
            Bandwidth = lBandwidth;
            // Uses local DateTime.Now taken when the object is built, not when the service
            // measured the bytes. A clock change between two snapshots can make their difference
            // zero or negative, and Rate below handles that by keeping the previous rate.
            LastSnapshot = DateTime.Now;
        }

        public long Bandwidth { get; set; }
        public long Rate { get; set; }
        public DateTime LastSnapshot { get; }

        public override string ToString()
        {
            return string.Format("Bandwidth {0}, Rate {1}, LastSnapshot {2}", Bandwidth, Rate, LastSnapshot);
        }
    }

    /// <summary>
    /// Entry for one process or domain. The constructor keeps the rule and traffic values it needs
    /// and wraps each direction's total and service-reported rate in a fresh BandwidthSnapshot. As
    /// a result, entries built at different times carry different LastSnapshot stamps for rate
    /// tracking.
    /// </summary>
    internal class ProcessDomainInfo : IProcessDomainInfo
    {
        /// <summary>
        /// Arguments in the order of the service's process/domain list arrays (IRulesManager.GetProcessList)
        /// with the rule values from GetProcessRule in between.
        /// </summary>
        internal ProcessDomainInfo(string strName, string strCategory, string strDescription, string strPath, ProcessDomainType type, bool bActive, int iNetworkInterfaceInfoID,
                                   bool bHidden, bool bPinned, RuleState ruleState, int iPriority, int iBandwidthLimitUp, int iBandwidthLimitDown,
                                   long lBandwidthUp, long lBandwidthDown, long lRateUp, long lRateDown, long lCount1, long lCount2, DateTime timeFirstConnected)
        {
            Name = strName;
            Category = strCategory;
            Description = strDescription;
            Type = type;
            Active = bActive;
            NetworkInterfaceInfoID = iNetworkInterfaceInfoID;
            Hidden = bHidden;
            Pinned = bPinned;
            Priority = iPriority;
            BandwidthLimitUp = iBandwidthLimitUp;
            BandwidthLimitDown = iBandwidthLimitDown;
            // The object initializer sets Rate right after construction. ProcessDomainRateTracking
            // overwrites it when it holds a previous snapshot for this entry.
            BandwidthUp = new BandwidthSnapshot(lBandwidthUp) { Rate = lRateUp };
            BandwidthDown = new BandwidthSnapshot(lBandwidthDown) { Rate = lRateDown };
            TimeFirstConnected = timeFirstConnected;
        }

        public string Name { get; }
        public string Category { get; }
        public string Description { get; }
        public ProcessDomainType Type { get; }
        public bool Active { get; }
        public int NetworkInterfaceInfoID { get; }
        public bool Hidden { get; }
        public bool Pinned { get; }
        public int Priority { get; set; }
        public int BandwidthLimitUp { get; set; }
        public int BandwidthLimitDown { get; set; }
        public IBandwidthSnapshot BandwidthUp { get; }
        public IBandwidthSnapshot BandwidthDown { get; }
        public DateTime TimeFirstConnected { get; }
    }

    /// <summary>
    /// Works out each entry's rate (bytes per second) from its byte totals and those seen at the
    /// previous call. While tracking is off, the list passes through unchanged.
    /// </summary>
    internal class ProcessDomainRateTracking : IProcessDomainRateTracking
    {
        /// <summary>
        /// Maps type plus name to the entry seen at the last call. An entry is only ever replaced
        /// by a newer one with the same key, so a name that stops appearing keeps its last
        /// snapshot.
        /// </summary>
        readonly Dictionary<string, IProcessDomainInfo> _dictionaryPrevious = new Dictionary<string, IProcessDomainInfo>();

        public bool EnableRateTracking { get; set; }

        public List<IProcessDomainInfo> ProcessForRate(List<IProcessDomainInfo> listProcessDomainInfo)
        {
            // While tracking is off, the service's rates stay and nothing is recorded. After
            // tracking is turned back on, the first rates are measured against whatever entries
            // were stored before it was turned off.
            if (!EnableRateTracking)
            {
                return listProcessDomainInfo;
            }
            // The lock makes concurrent calls take turns, so one call's reads and writes of the
            // stored entries never interleave with another's.
            lock (_dictionaryPrevious)
            {
                foreach (IProcessDomainInfo processDomainInfo in listProcessDomainInfo)
                {
                    // The type is part of the key, so a process and a domain with the same name
                    // are tracked apart, e.g. eProcess:foo and eDomain:foo.
                    string strKey = processDomainInfo.Type + ":" + processDomainInfo.Name;
                    if (_dictionaryPrevious.TryGetValue(strKey, out IProcessDomainInfo previous))
                    {
                        // Rates are written into the incoming objects themselves, and the list
                        // returned is the same list the caller passed in.
                        processDomainInfo.BandwidthUp.Rate = Rate(previous.BandwidthUp, processDomainInfo.BandwidthUp);
                        processDomainInfo.BandwidthDown.Rate = Rate(previous.BandwidthDown, processDomainInfo.BandwidthDown);
                    }
                    // Stored after the rate is computed, so the next call measures against this
                    // sample. If a key appears twice in one call, the later entry is stored and
                    // its rate is measured against the earlier one.
                    _dictionaryPrevious[strKey] = processDomainInfo;
                }
            }
            return listProcessDomainInfo;
        }

        static long Rate(IBandwidthSnapshot previous, IBandwidthSnapshot current)
        {
            // Worked example: 1,000 bytes, then 4,000 bytes two seconds later, gives (4000 - 1000)
            // / 2 = 1500 bytes per second.
            double dSeconds = (current.LastSnapshot - previous.LastSnapshot).TotalSeconds;
            // A zero or negative interval would divide by zero or run backwards, so the previous
            // rate is carried over instead. The cast to long truncates: 1000 bytes over 3 seconds
            // gives 333.
            return (dSeconds > 0) ? (long)((current.Bandwidth - previous.Bandwidth) / dSeconds) : previous.Rate;
        }
    }

    /// <summary>
    /// One entry of a priority-routing list: a priority number paired with an interface type and a
    /// MAC address, all fixed after construction.
    /// </summary>
    internal class MultiInterfacePriority : IMultiInterfacePriority
    {
        internal MultiInterfacePriority(int iPriorityNumber, NetworkInterfaceType_Type networkInterfaceType_Type, string strMACAddress)
        {
            PriorityNumber = iPriorityNumber;
            NetworkInterfaceType_Type = networkInterfaceType_Type;
            MACAddress = strMACAddress;
        }

        public int PriorityNumber { get; }
        public NetworkInterfaceType_Type NetworkInterfaceType_Type { get; }
        public string MACAddress { get; }

        public string Dump()
        {
            return string.Format("Priority {0}, Type {1}, MAC {2}", PriorityNumber, NetworkInterfaceType_Type, MACAddress);
        }
    }

    /// <summary>
    /// Trigger key of an activity rule; ActivityManager passes it back to the controller to fetch
    /// or remove that rule's service actions.
    /// </summary>
    internal class PriorityConnectionCountTriggeredInfo : IPriorityConnectionCountTriggeredInfo
    {
        internal PriorityConnectionCountTriggeredInfo(int iPriority, int iCurrentPortCount, int iPreviousPortCount)
        {
            Priority = iPriority;
            CurrentPortCount = iCurrentPortCount;
            PreviousPortCount = iPreviousPortCount;
        }

        public int Priority { get; }
        public int CurrentPortCount { get; }
        public int PreviousPortCount { get; }
    }

    /// <summary>
    /// One service action attached to a trigger; all three values are fixed once built.
    /// </summary>
    internal class ServiceActionInfo : IServiceActionInfo
    {
        internal ServiceActionInfo(string strName, ServiceState serviceState, bool bWait)
        {
            Name = strName;
            ServiceState = serviceState;
            Wait = bWait;
        }

        public string Name { get; }
        public ServiceState ServiceState { get; }
        public bool Wait { get; }
    }

    /// <summary>
    /// One group-boost action. Type and ServiceName are fixed, while the other values stay settable
    /// so a caller can edit an action before passing its list to SetBoostedGroupPriorityActionList
    /// or SetBoostedGroupCategoryActionList.
    /// </summary>
    internal class GroupBoostActionInfo : IGroupBoostActionInfo
    {
        internal GroupBoostActionInfo(GroupBoostActionInfoType type, int iPriority, string strCategory, string strServiceName, ServiceStart serviceStart, ServiceState serviceState, bool bWait)
        {
            Type = type;
            Priority = iPriority;
            Category = strCategory;
            ServiceName = strServiceName;
            ServiceStartType = serviceStart;
            ServiceState = serviceState;
            Wait = bWait;
        }

        public GroupBoostActionInfoType Type { get; }
        public int Priority { get; set; }
        public string Category { get; set; }
        public string ServiceName { get; }
        public ServiceStart ServiceStartType { get; set; }
        public ServiceState ServiceState { get; set; }
        public bool Wait { get; set; }
    }
}
