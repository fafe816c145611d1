namespace MibeNo
{
    // The service's remaining interfaces, with the members ZaldeLio.BWCServiceController calls. The
    // tree holds no type library for them, so their IIDs and DispIds are not known here: they are
    // declared as plain interfaces. Arrays are parallel by index, as in the declarations above.

    /// <summary>
    /// Interface of the service's top-level class (CLSID BF2E3B84-9D7F-4DA7-9EDC-104BDCC37727).
    /// </summary>
    public interface BandwidthControlManager : IBandwidthControlManager
    {
    }

    /// <summary>
    /// The entry interface. Its other managers are reached only through GetFactoryManager, each
    /// returned as an IDispatch that has to be cast before use.
    /// </summary>
    public interface IBandwidthControlManager
    {
        /// <summary>
        /// Takes the caller's version as major, minor and build, while GetVersion hands back only
        /// major and minor.
        /// </summary>
        void Initialize(int iVersionMajor, int iVersionMinor, int iVersionBuild, string strParameter1, string strParameter2);
        void GetVersion(out int iVersionMajor, out int iVersionMinor);
        bool Ping();
        /// <summary> Returns the IFactoryManager as an IDispatch. </summary>
        object GetFactoryManager();
    }

    /// <summary>
    /// Every getter returns an IDispatch that the caller casts to the matching MibeNo.I*Manager.
    /// </summary>
    public interface IFactoryManager
    {
        /// <summary>
        /// Each getter maps to one manager interface below. A cast to the wrong one fails at the
        /// cast, not at this call.
        /// </summary>
        object GetRulesManager();
        object GetCategoriesManager();
        object GetNetworkManager();
        object GetConfigurationManager();
        object GetSpeedTestManager();
        object GetServiceManager();
        object GetConfigurationFileManager();
        object GetMultiInterfaceManager();
        object GetActivityManager();
        object GetGroupBoostManager();
        object GetScoringManager();
        object GetExternalStateManager();
    }

    /// <summary>
    /// A rule is addressed by name and regex together: Set and Remove both take the pair, while Get
    /// looks it up by name alone.
    /// </summary>
    public interface IRulesManager
    {
        /// <summary>
        /// Parallel arrays, one index per process: name, description, path, active, network
        /// interface ID, RuleState, bytes up, bytes down, rate up, rate down, two counters, and the
        /// time first seen (time_t).
        /// </summary>
        void GetProcessList(bool bActive, out string[] ppArrayName, out string[] ppArrayDescription, out string[] ppArrayPath, out bool[] ppArrayActive, out int[] ppArrayNetworkInterfaceInfoID, out int[] ppArrayRuleState, out long[] ppArrayBandwidthUp, out long[] ppArrayBandwidthDown, out long[] ppArrayRateUp, out long[] ppArrayRateDown, out int[] ppArrayCount1, out int[] ppArrayCount2, out long[] ppArrayTimeFirstConnected);
        /// <summary> Same arrays as GetProcessList, one index per domain. </summary>
        void GetDomainList(bool bActive, out string[] ppArrayName, out string[] ppArrayDescription, out string[] ppArrayPath, out bool[] ppArrayActive, out int[] ppArrayNetworkInterfaceInfoID, out int[] ppArrayRuleState, out long[] ppArrayBandwidthUp, out long[] ppArrayBandwidthDown, out long[] ppArrayRateUp, out long[] ppArrayRateDown, out int[] ppArrayCount1, out int[] ppArrayCount2, out long[] ppArrayTimeFirstConnected);
        /// <summary>
        /// The out values mirror SetProcessRule's arguments minus the regex, so writing a rule back
        /// after reading it needs the regex from elsewhere.
        /// </summary>
        void GetProcessRule(string strName, out string strCategory, out bool bHidden, out bool bPinned, out int iPriority, out int iBandwidthLimitUp, out int iBandwidthLimitDown);
        void GetDomainRule(string strName, out string strCategory, out bool bHidden, out bool bPinned, out int iPriority, out int iBandwidthLimitUp, out int iBandwidthLimitDown);
        void SetProcessRule(string strName, string strRegex, string strCategory, bool bHidden, bool bPinned, int iPriority, int iBandwidthLimitUp, int iBandwidthLimitDown);
        void SetDomainRule(string strName, string strRegex, string strCategory, bool bHidden, bool bPinned, int iPriority, int iBandwidthLimitUp, int iBandwidthLimitDown);
        void RemoveProcessRule(string strName, string strRegex);
        void RemoveDomainRule(string strName, string strRegex);
        /// <summary>
        /// Only names come back, without the per-domain arrays of GetDomainList.
        /// </summary>
        void GetRecentDomainList(out string[] ppArrayDomain);
        void ClearProcessDomainRules();
    }

    /// <summary>
    /// Category rules carry no regex and no category of their own, unlike process and domain rules.
    /// </summary>
    public interface ICategoriesManager
    {
        void GetCategoryList(out string[] ppArrayCategoryName);
        void GetCategoryRule(string strName, out bool bHidden, out bool bPinned, out int iPriority, out int iBandwidthLimitUp, out int iBandwidthLimitDown);
        void SetCategoryRule(string strName, bool bHidden, bool bPinned, int iPriority, int iBandwidthLimitUp, int iBandwidthLimitDown);
        void ClearCategories();
    }

    /// <summary>
    /// Raises _INetworkManagerEvents through its connection point.
    /// </summary>
    public interface INetworkManager
    {
        /// <summary>
        /// Seventeen parallel arrays, one index per access point. Band and physical type arrive as
        /// plain ints and are cast on the caller's side.
        /// </summary>
        void GetAvailableAccessPointList(bool bRivetOnly, out string[] ppArraySSID, out string[] ppArrayBSSID, out int[] ppArrayChannel, out int[] ppArraySignalStrength, out int[] ppArrayAPBand, out int[] ppArrayPhysicalType, out int[] ppArrayBSSChannelUtilization, out string[] ppArrayDataRates, out int[] ppArrayHTChannelWidth, out int[] ppArrayHTShortGuardInterval, out int[] ppArrayHTMCS, out int[] ppArrayHTSpatialStreams, out int[] ppArrayHTMaxDataRate, out int[] ppArrayVHTChannelWidth, out int[] ppArrayVHTShortGuardInterval, out int[] ppArrayVHTSUMIMOBeamforming, out int[] ppArrayHEChannelWidth);
        void GetConnectedAccessPointDetailsList(out string[] ppArrayProfileName, out string[] ppArrayBSSID, out string[] ppArraySSID, out int[] ppArrayNetworkInterfaceInfoID, out bool[] ppArraySecurityEnabled, out int[] ppArrayPhysicalType, out int[] ppArraySignalStrength, out int[] ppArrayTxRate, out int[] ppArrayRxRate, out int[] ppArrayFCSErrors, out int[] ppArrayDecryptErrors, out int[] ppArrayRetries, out int[] ppArrayTransmissionErrors, out int[] ppArrayPacketErrors);
        void GetAvailableWifiNetworkInterfaceList(bool bRivetOnly, out string[] ppArrayName, out int[] ppArrayWifiInterfaceState);
        /// <summary>
        /// ppArrayConnected is bool here but int in GetNetworkInterfaceList and
        /// GetNetworkInterfaceDetails.
        /// </summary>
        void GetNetworkInfoList(out string[] ppArrayMACAddress, out string[] ppArrayName, out int[] ppArrayID, out bool[] ppArrayConnected, out string[] ppArrayIPV4Address, out string[] ppArrayIPV6Address, out long[] ppArrayBandwidthUp, out long[] ppArrayBandwidthDown, out long[] ppArrayTimeLastConnected);
        /// <summary> ppArrayConnected holds 1 for a connected interface. </summary>
        void GetNetworkInterfaceList(out string[] ppArrayMACAddress, out string[] ppArrayName, out int[] ppArrayID, out int[] ppArrayNetworkInfoID, out int[] ppArrayNetworkInterfaceType, out int[] ppArrayConnected);
        /// <summary>
        /// iNetworkInterfaceType is the packed type-and-device int that
        /// ZaldeLio.NetworkInterfaceType decodes. iConnected is an int flag like the list's.
        /// </summary>
        void GetNetworkInterfaceDetails(string strMACAddress, out string strName, out int iID, out int iNetworkInfoID, out int iNetworkInterfaceType, out int iConnected, out string strIPV4Address, out string strIPV6Address, out string strDefaultGateway, out string strSubnetMask, out int iLinkSpeedUp, out int iLinkSpeedDown, out int iWirelessLinkMode, out int iAPBand, out int iWirelessSignalStrength);
        /// <summary>
        /// Limits are longs here, while rule limits elsewhere are ints.
        /// </summary>
        void SetNetworkLimits(string strMACAddress, long lBandwidthUp, long lBandwidthDown);
        bool DoesAcessPointHaveAProfile(string strSSID);
        /// <summary>
        /// Takes one SSID but an array of preferred BSSIDs.
        /// </summary>
        void ConnectToAccessPoint(string strSSID, string[] pArrayPreferredBSSID, string strInterfaceGUID, bool bParameter1, bool bParameter2);
        int MultiStationCount { get; set; }
        void ClearNetworkInfoAndInterfaceLists();
    }

    public interface IConfigurationManager
    {
        void GetNetworkBandwidthDefaults(out long lBandwidthUp, out long lBandwidthDown);
        /// <summary> Returns null when the attribute is not set. </summary>
        object GetConfigurationAttribute(string strAttribute);
        /// <summary>
        /// Values go in as object, a VARIANT, and come back the same way from
        /// GetConfigurationAttribute.
        /// </summary>
        void SetConfigurationAttribute(string strAttribute, object oValue);
        void RemoveConfigurationAttribute(string strAttribute);
        void ClearConfigurationData();
        int PollInterval { get; }
        string HelpBasePath { get; }
        /// <summary> 1 means bandwidth control is on. </summary>
        int BandwidthControlMode { get; set; }
        bool RunDriver { get; set; }
        /// <summary>
        /// Holds a DynamicBandwidthServiceMode value as an int.
        /// </summary>
        int DynamicBandwidthServiceMode { get; set; }
        bool RunAPSuggestionService { get; set; }
        /// <summary>
        /// An int, unlike the bool switches beside it.
        /// </summary>
        int RunSpeedTestOnNetworkConnect { get; set; }
        int DataCollection { get; set; }
    }

    public interface IConfigurationFileManager
    {
        string CurrentProfile { get; set; }
        void DownloadDataFiles();
    }

    public interface IMultiInterfaceManager
    {
        int MultiInterfaceMode { get; set; }
        int MultiInterfaceSmartRedirectionMode { get; set; }
        int MultiInterfacePriorityMappingMode { get; set; }
        /// <summary> 1 or 2: which routing manager GetMultiInterfaceRoutingManager returns. </summary>
        int MultiInterfaceRoutingManagerType { get; }
        /// <summary>
        /// The result is cast to the Type1 or Type2 interface below to match the value passed in.
        /// </summary>
        object GetMultiInterfaceRoutingManager(int lMultiInterfaceRoutingManagerType);
    }

    public interface MultiInterfaceManager : IMultiInterfaceManager
    {
    }

    /// <summary>
    /// One priority table for all traffic. Type2 keeps a separate one for each bstrType.
    /// </summary>
    public interface IMultiInterfaceRoutingManagerType1
    {
        void Clear();
        /// <summary>
        /// Three parallel arrays, one index per entry. MultiInterfacePriority holds the same
        /// triple.
        /// </summary>
        void GetPriorityRouting(bool bActive, out int[] ppArraylPriority, out int[] ppArrayNetworkInterfaceType, out string[] ppArrayNetworkInterfaceMACAddress);
        void SetPriorityRouting(int[] pArraylPriority, int[] pArrayNetworkInterfaceType, string[] pArrayNetworkInterfaceMACAddress);
    }

    public interface MultiInterfaceRoutingManagerType1 : IMultiInterfaceRoutingManagerType1
    {
    }

    /// <summary>
    /// Every member takes bstrType, so clearing or setting one type's table leaves the others as
    /// they were.
    /// </summary>
    public interface IMultiInterfaceRoutingManagerType2
    {
        void Clear(string bstrType);
        void GetPriorityRouting(bool bActive, string bstrType, out int[] ppArraylPriority, out int[] ppArrayNetworkInterfaceType, out string[] ppArrayNetworkInterfaceMACAddress);
        void SetPriorityRouting(string bstrType, int[] pArraylPriority, int[] pArrayNetworkInterfaceType, string[] pArrayNetworkInterfaceMACAddress);
        void GetTypeOrder(string bstrType, out int[] ppArrayNetworkInterfaceType);
        void SetTypeOrder(string bstrType, int[] pArrayNetworkInterfaceType);
        /// <summary>
        /// The minimum is kept per bstrType, like the tables and type orders.
        /// </summary>
        int GetSignalStrengthMinimum(string bstrType);
        void SetSignalStrengthMinimum(string bstrType, int newVal);
    }

    public interface MultiInterfaceRoutingManagerType2 : IMultiInterfaceRoutingManagerType2
    {
    }

    public interface IActivityManager
    {
        /// <summary> 1 means activity rules are on. </summary>
        int ActivityRulesMode { get; set; }
        void ClearPriorityConnectionCountTriggeredRules();
        /// <summary>
        /// Returns the keys of all rules as three parallel arrays. Each triple is the key that Get,
        /// Set and Remove take.
        /// </summary>
        void GetPriorityConnectionCountTriggeredRuleList(out int[] ppArrayPriority, out int[] ppArrayCurrentPortCount, out int[] ppArrayPreviousPortCount);
        void GetPriorityConnectionCountTriggeredRule(int iPriority, int iCurrentPortCount, int iPreviousPortCount, out string[] ppArrayName, out int[] ppArrayServiceState, out bool[] ppArrayWait);
        /// <summary>
        /// pArrayName, pArrayServiceState and pArrayWait are parallel, one index per service
        /// action.
        /// </summary>
        void SetPriorityConnectionCountTriggeredRule(int iPriority, int iCurrentPortCount, int iPreviousPortCount, string[] pArrayName, int[] pArrayServiceState, bool[] pArrayWait);
        void RemovePriorityConnectionCountTriggeredRule(int iPriority, int iCurrentPortCount, int iPreviousPortCount);
    }

    /// <summary>
    /// Boost action lists are kept twice, once keyed by priority and once by category, each with
    /// its own get, set and clear.
    /// </summary>
    public interface IGroupBoostManager
    {
        /// <summary> Holds a GroupBoostState value. </summary>
        int GroupBoostEnabledState { get; set; }
        void ClearBoostedGroups();
        void GetBoostedGroupPriorityList(out int[] ppArrayPriority);
        /// <summary>
        /// Four parallel arrays, one index per service action.
        /// </summary>
        void GetBoostedGroupPriorityActionList(int iPriority, out string[] ppArrayServiceName, out int[] ppArrayServiceStartType, out int[] ppArrayServiceState, out bool[] ppArrayWait);
        void SetBoostedGroupPriorityActionList(int iPriority, string[] pArrayServiceName, int[] pArrayServiceStartType, int[] pArrayServiceState, bool[] pArrayWait);
        void ClearBoostedGroupPriorityActionList(int iPriority);
        void GetBoostedGroupCategoryList(out string[] ppArrayCategory);
        void GetBoostedGroupCategoryActionList(string strCategory, out string[] ppArrayServiceName, out int[] ppArrayServiceStartType, out int[] ppArrayServiceState, out bool[] ppArrayWait);
        void SetBoostedGroupCategoryActionList(string strCategory, string[] pArrayServiceName, int[] pArrayServiceStartType, int[] pArrayServiceState, bool[] pArrayWait);
        void ClearBoostedGroupCategoryActionList(string strCategory);
        /// <summary>
        /// All four values are filled in one call.
        /// </summary>
        void GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage, out int iBoostedGroupCount, out int iRecordAccessPointDuringSpeedTestCountDown);
    }

    public interface IExternalStateManager
    {
        void SetState(int iState, int iQualifier, int iInformation1, int iInformation2, string strInformation1, string strInformation2);
    }

    /// <summary> Values are exchanged as int; only their casts are used. </summary>
    public enum APBand
    {
    }

    /// <summary> Values are exchanged as int; only their casts are used. </summary>
    public enum Dot11PhysicalType
    {
    }

    /// <summary>
    /// Exchanged through IConfigurationManager.DynamicBandwidthServiceMode as an int, so the
    /// numbers must stay as they are.
    /// </summary>
    public enum DynamicBandwidthServiceMode
    {
        DYNAMICBANDWIDTHSERVICEMODE_OFF = 0,
        DYNAMICBANDWIDTHSERVICEMODE_SERVICE = 1,
        DYNAMICBANDWIDTHSERVICEMODE_TESTER = 2
    }

    /// <summary>
    /// Only two values are named. Other ints in GroupBoostEnabledState cast without error and print
    /// as numbers.
    /// </summary>
    public enum GroupBoostState
    {
        GROUPBOOSTSTATE_DISABLED = 0,
        GROUPBOOSTSTATE_MANUAL_OFF = 1
    }
}
