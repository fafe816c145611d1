/*
 * Exposes the service client as a set of manager objects, each a thin class whose members pass
 * their arguments to the static BWCServiceController and return its result unchanged.
 * KillerNetworkService builds one of each manager when it is constructed and forwards its own
 * lifecycle calls and connection event the same way, so every instance shares the controller's
 * state and event subscribers. A few members do more than forward. The multi-interface manager
 * picks a routing object by the routing type the service reports, and the activity and group-boost
 * managers build nested results from a list call plus one call per item, folding every success
 * flag into one.
 */
using System;
using System.Collections.Generic;
using MibeNo;

namespace ZaldeLio
{
    /// <summary>
    /// The facade over BWCServiceController: each member forwards to the controller method that does
    /// the work (the retrying overload).
    /// </summary>
    internal class KillerNetworkService : IKillerNetworkService
    {
        /// <summary>
        /// Each manager is created once per service object and holds no state of its own, apart
        /// from the multi-interface manager's two routing objects. All of them reach the same
        /// static controller, so two KillerNetworkService instances act through the same controller
        /// state.
        /// </summary>
        public ICategoriesManager CategoriesManager { get; } = new CategoriesManager();
        public IConfigurationFileManager ConfigurationFileManager { get; } = new ConfigurationFileManager();
        public IConfigurationManager ConfigurationManager { get; } = new ConfigurationManager();
        public INetworkManager NetworkManager { get; } = new NetworkManager();
        public IRulesManager RulesManager { get; } = new RulesManager();
        public IServiceManager ServiceManager { get; } = new ServiceManager();
        public ISettingsManager SettingsManager { get; } = new SettingsManager();
        public IMultiInterfaceManager MultiInterfaceManager { get; } = new MultiInterfaceManager();
        public IActivityManager ActivityManager { get; } = new ActivityManager();
        public IGroupBoostManager GroupBoostManager { get; } = new GroupBoostManager();
        public IScoringManager ScoringManager { get; } = new ScoringManager();
        public IGlobalManager GlobalManager { get; } = new GlobalManager();
        public IExternalStateManager ExternalStateManager { get; } = new ExternalStateManager();

        /// <summary>
        /// Add and remove go straight to the controller's static event, so a handler added here
        /// stays attached after this object is dropped. It can be detached through this or any
        /// other instance.
        /// </summary>
        public event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState
        {
            add { BWCServiceController.ServiceConnectionChangedState += value; }
            remove { BWCServiceController.ServiceConnectionChangedState -= value; }
        }

        /// <summary>
        /// Returns the controller's result unchanged; no manager checks it before forwarding its
        /// own calls.
        /// </summary>
        public bool Initialize() { return BWCServiceController.Initialize(); }
        public void Shutdown() { BWCServiceController.Shutdown(); }
        public bool ServiceConnected() { return BWCServiceController.ServiceConnected(); }
        public bool ServiceVersionMismatch() { return BWCServiceController.ServiceVersionMismatch(); }
        /// <summary>
        /// The out values come straight from the controller; this layer sets no defaults of its
        /// own.
        /// </summary>
        public bool GetVersion(out int iVersionMajor, out int iVersionMinor) { return BWCServiceController.GetVersion(out iVersionMajor, out iVersionMinor); }
    }

    /// <summary>
    /// Forwards the three category calls without touching arguments or results.
    /// </summary>
    internal class CategoriesManager : ICategoriesManager
    {
        public bool GetCategoryList(out List<ICategoryInfo> listCategoryInfo) { return BWCServiceController.GetCategoryList(out listCategoryInfo); }
        public bool UpdateCategory(ICategoryInfo categoryInfo) { return BWCServiceController.UpdateCategory(categoryInfo); }
        public bool ClearCategories() { return BWCServiceController.ClearCategories(); }
    }

    /// <summary>
    /// Profile and data-file calls, forwarded one to one.
    /// </summary>
    internal class ConfigurationFileManager : IConfigurationFileManager
    {
        public bool GetCurrentProfile(out string strProfile) { return BWCServiceController.GetCurrentProfile(out strProfile); }
        public bool SetCurrentProfile(string strProfile) { return BWCServiceController.SetCurrentProfile(strProfile); }
        public bool DownloadDataFiles() { return BWCServiceController.DownloadDataFiles(); }
    }

    /// <summary>
    /// Every member forwards to the controller method with the same name and signature.
    /// </summary>
    internal class ConfigurationManager : IConfigurationManager
    {
        public bool ClearConfigurationData() { return BWCServiceController.ClearConfigurationData(); }
        /// <summary>
        /// The four GetConfigurationAttribute overloads are chosen at compile time by the type of
        /// the caller's out variable. Passing out bool b picks the bool overload, and each overload
        /// forwards to the controller overload with the same out type.
        /// </summary>
        public bool GetConfigurationAttribute(string strAttribute, out object oValue) { return BWCServiceController.GetConfigurationAttribute(strAttribute, out oValue); }
        public bool GetConfigurationAttribute(string strAttribute, out string strValue) { return BWCServiceController.GetConfigurationAttribute(strAttribute, out strValue); }
        public bool GetConfigurationAttribute(string strAttribute, out bool bValue) { return BWCServiceController.GetConfigurationAttribute(strAttribute, out bValue); }
        public bool GetConfigurationAttribute(string strAttribute, out int iValue) { return BWCServiceController.GetConfigurationAttribute(strAttribute, out iValue); }
        /// <summary>
        /// Takes object, so one setter serves every value type; passing an int or bool boxes it at
        /// the call site.
        /// </summary>
        public bool SetConfigurationAttribute(string strAttribute, object oValue) { return BWCServiceController.SetConfigurationAttribute(strAttribute, oValue); }
        public bool RemoveConfigurationAttribute(string strAttribute) { return BWCServiceController.RemoveConfigurationAttribute(strAttribute); }
        public bool GetPollInterval(out int iPollInterval) { return BWCServiceController.GetPollInterval(out iPollInterval); }
        public bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled) { return BWCServiceController.GetBandwidthControlEnabled(out bBandwidthControlEnabled); }
        public bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled) { return BWCServiceController.SetBandwidthControlEnabled(bBandwidthControlEnabled); }
        public bool GetHelpBasePath(out string strHelpBasePath) { return BWCServiceController.GetHelpBasePath(out strHelpBasePath); }
        public bool GetRunDriver(out bool bRun) { return BWCServiceController.GetRunDriver(out bRun); }
        public bool SetRunDriver(bool bRun) { return BWCServiceController.SetRunDriver(bRun); }
        public bool GetDynamicBandwidthServiceMode(out DynamicBandwidthServiceMode eDynamicBandwidthServiceMode) { return BWCServiceController.GetDynamicBandwidthServiceMode(out eDynamicBandwidthServiceMode); }
        public bool SetDynamicBandwidthServiceMode(DynamicBandwidthServiceMode eDynamicBandwidthServiceMode) { return BWCServiceController.SetDynamicBandwidthServiceMode(eDynamicBandwidthServiceMode); }
        public bool GetRunAPSuggestionService(out bool bRun) { return BWCServiceController.GetRunAPSuggestionService(out bRun); }
        public bool SetRunAPSuggestionService(bool bRun) { return BWCServiceController.SetRunAPSuggestionService(bRun); }
        public bool GetRunSpeedTestOnNetworkConnect(out RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType) { return BWCServiceController.GetRunSpeedTestOnNetworkConnect(out eRunSpeedTestOnNetworkConnectType); }
        public bool SetRunSpeedTestOnNetworkConnect(RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType) { return BWCServiceController.SetRunSpeedTestOnNetworkConnect(eRunSpeedTestOnNetworkConnectType); }
        public bool GetDataCollection(out int iDataCollection) { return BWCServiceController.GetDataCollection(out iDataCollection); }
        public bool SetDataCollection(int iDataCollection) { return BWCServiceController.SetDataCollection(iDataCollection); }
    }

    /// <summary>
    /// Forwards network queries and limit changes; no list is built or filtered here.
    /// </summary>
    internal class NetworkManager : INetworkManager
    {
        /// <summary>
        /// Subscription goes directly to the controller's static event. Handlers run on whatever
        /// thread the controller raises it from, and they outlive this manager until removed.
        /// </summary>
        public event EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnected
        {
            add { BWCServiceController.NetworkInterfaceConnected += value; }
            remove { BWCServiceController.NetworkInterfaceConnected -= value; }
        }

        public List<INetworkInfo> GetNetworkInfoList() { return BWCServiceController.GetNetworkInfoList(); }
        public List<INetworkInfo> GetCurrentlyConnectedNetworkInfoList() { return BWCServiceController.GetCurrentlyConnectedNetworkInfoList(); }
        public List<INetworkInterfaceInfo> GetNetworkInterfaceInfoList() { return BWCServiceController.GetNetworkInterfaceInfoList(); }
        public bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed) { return BWCServiceController.GetNetworkInterfaceDetails(strMACAddress, out networkInterfaceInfoDetailed); }
        public bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected) { return BWCServiceController.GetConnectedAccessPointDetailsList(out listAccessPointInfoConnected); }
        public bool GetCurrentUploadDownloadLimits(INetworkInfo networkInfo, out long lUploadLimit, out long lDownloadLimit) { return BWCServiceController.GetCurrentUploadDownloadLimits(networkInfo, out lUploadLimit, out lDownloadLimit); }
        /// <summary>
        /// The NetworkInfo object itself is handed over, so anything a caller set on its settable
        /// fields beforehand travels with it.
        /// </summary>
        public bool SetNetworkInfoLimits(INetworkInfo networkInfo) { return BWCServiceController.SetNetworkInfoLimits(networkInfo); }
        public bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown) { return BWCServiceController.GetDefaultNetworkInterfaceLimits(out lBandwidthUp, out lBandwidthDown); }
    }

    /// <summary>
    /// Forwards rule calls, passing each entry object exactly as given.
    /// </summary>
    internal class RulesManager : IRulesManager
    {
        public bool GetProcessDomainlist(bool bActive, out List<IProcessDomainInfo> listProcessDomainInfo) { return BWCServiceController.GetProcessDomainlist(bActive, out listProcessDomainInfo); }
        public bool UpdateRule(IProcessDomainInfo processDomainInfo) { return BWCServiceController.UpdateRule(processDomainInfo); }
        public bool RemoveRule(IProcessDomainInfo processDomainInfo) { return BWCServiceController.RemoveRule(processDomainInfo); }
        public bool ClearProcessDomainRules() { return BWCServiceController.ClearProcessDomainRules(); }
    }

    /// <summary>
    /// Declares no members; it exists so that the ServiceManager property has an object to return.
    /// </summary>
    internal class ServiceManager : IServiceManager
    {
    }

    /// <summary>
    /// Declares no members; it exists so that the ScoringManager property has an object to return.
    /// </summary>
    internal class ScoringManager : IScoringManager
    {
    }

    internal class SettingsManager : ISettingsManager
    {
        /// <summary>
        /// This client keeps no settings of its own between calls, so there is nothing to drop.
        /// </summary>
        public void ClearCachedSettings()
        {
        }
    }

    /// <summary>
    /// The routing objects are built once and reused, so repeated MultiInterfaceRoutingObject calls
    /// under the same routing type return the same instance.
    /// </summary>
    internal class MultiInterfaceManager : IMultiInterfaceManager
    {
        readonly MultiInterfaceRoutingManagerType1 _multiInterfaceRoutingManagerType1 = new MultiInterfaceRoutingManagerType1();
        readonly MultiInterfaceRoutingManagerType2 _multiInterfaceRoutingManagerType2 = new MultiInterfaceRoutingManagerType2();

        /// <summary>
        /// The enable flags and mapping mode are forwarded as is; the routing accessors below
        /// depend on the service's current routing type.
        /// </summary>
        public bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled) { return BWCServiceController.GetMultiInterfaceEnabled(out bMultiInterfaceEnabled); }
        public bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled) { return BWCServiceController.SetMultiInterfaceEnabled(bMultiInterfaceEnabled); }
        public bool GetMultiInterfaceSmartRedirectionEnabled(out bool bMultiInterfaceSmartRedirectionEnabled) { return BWCServiceController.GetMultiInterfaceSmartRedirectionEnabled(out bMultiInterfaceSmartRedirectionEnabled); }
        public bool SetMultiInterfaceSmartRedirectionEnabled(bool bMultiInterfaceSmartRedirectionEnabled) { return BWCServiceController.SetMultiInterfaceSmartRedirectionEnabled(bMultiInterfaceSmartRedirectionEnabled); }
        public bool GetMultiInterfacePriorityMappingMode(out MultiInterfacePriorityMappingMode emultiInterfacePriorityMappingMode) { return BWCServiceController.GetMultiInterfacePriorityMappingMode(out emultiInterfacePriorityMappingMode); }
        public bool SetMultiInterfacePriorityMappingMode(MultiInterfacePriorityMappingMode emultiInterfacePriorityMappingMode) { return BWCServiceController.SetMultiInterfacePriorityMappingMode(emultiInterfacePriorityMappingMode); }

        /// <summary>
        /// Each read asks the service again. The int is cast straight to the enum, so a number
        /// other than 1 or 2 gives an unnamed value that matches neither case below.
        /// </summary>
        public MultiInterfaceRoutingManagerType RoutingType
        {
            get
            {
                BWCServiceController.GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType);
                return (MultiInterfaceRoutingManagerType)iMultiInterfaceRoutingManagerType;
            }
        }

        /// <summary>
        /// Returns the routing object of the service's routing type, or default(T) when T is not
        /// that type's interface.
        /// </summary>
        public T MultiInterfaceRoutingObject<T>()
        {
            // Stays null when the service reports a number other than 1 or 2, and null never
            // matches the type pattern below, so the result is default(T).
            object routingObject = null;
            switch (RoutingType)
            {
                case MultiInterfaceRoutingManagerType.eType1:
                    routingObject = _multiInterfaceRoutingManagerType1;
                    break;

                case MultiInterfaceRoutingManagerType.eType2:
                    routingObject = _multiInterfaceRoutingManagerType2;
                    break;
            }
            // The pattern succeeds only if the chosen object is a T. Asking for object always
            // succeeds when the type is 1 or 2, while an interface the object does not implement
            // gives default(T), which is null for reference types.
            return (routingObject is T t) ? t : default(T);
        }
    }

    /// <summary>
    /// Both routing classes forward Clear and the priority-routing get and set to the same
    /// controller methods, so they differ only in the second class's type-order and signal-strength
    /// members.
    /// </summary>
    internal class MultiInterfaceRoutingManagerType1 : IMultiInterfaceRoutingManagerType1
    {
        public bool Clear() { return BWCServiceController.ClearMultiInterfaceRoutingTypeData(); }
        public bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority) { return BWCServiceController.GetMultiInterfacePriorityRouting(bActive, out listMultiInterfacePriority); }
        public bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority) { return BWCServiceController.SetMultiInterfacePriorityRouting(listMultiInterfacePriority); }
    }

    internal class MultiInterfaceRoutingManagerType2 : IMultiInterfaceRoutingManagerType2
    {
        public bool Clear() { return BWCServiceController.ClearMultiInterfaceRoutingTypeData(); }
        public bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority) { return BWCServiceController.GetMultiInterfacePriorityRouting(bActive, out listMultiInterfacePriority); }
        public bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority) { return BWCServiceController.SetMultiInterfacePriorityRouting(listMultiInterfacePriority); }
        /// <summary>
        /// The getter hands back an IList while the setter takes a List, matching the controller
        /// methods they forward to.
        /// </summary>
        public bool GetTypeOrder(out IList<NetworkInterfaceType_Type> listNetworkInterfaceType_Type) { return BWCServiceController.GetMultiInterfaceTypeOrder(out listNetworkInterfaceType_Type); }
        public bool SetTypeOrder(List<NetworkInterfaceType_Type> listNetworkInterfaceType_Type) { return BWCServiceController.SetMultiInterfaceTypeOrder(listNetworkInterfaceType_Type); }

        /// <summary>
        /// Every read and every write is its own controller call, and nothing is cached. The getter
        /// returns whatever the out value holds.
        /// </summary>
        public int SignalStrengthMinimum
        {
            get
            {
                BWCServiceController.GetMultiInterfaceSignalStrengthMinimum(out int iSignalStrengthMinimum);
                return iSignalStrengthMinimum;
            }
            // A property setter returns nothing, so the controller's result is not passed on to
            // the caller.
            set { BWCServiceController.SetMultiInterfaceSignalStrengthMinimum(value); }
        }
    }

    /// <summary>
    /// Forwards activity-rule calls one to one, except the combined getter below, which gathers
    /// each trigger together with its actions.
    /// </summary>
    internal class ActivityManager : IActivityManager
    {
        public bool GetActivityRulesEnabled(out bool bActivityRulesEnabled) { return BWCServiceController.GetActivityRulesEnabled(out bActivityRulesEnabled); }
        public bool SetActivityRulesEnabled(bool bActivityRulesEnabled) { return BWCServiceController.SetActivityRulesEnabled(bActivityRulesEnabled); }
        public bool ClearPriorityConnectionCountTriggeredRules() { return BWCServiceController.ClearPriorityConnectionCountTriggeredRules(); }
        public bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo) { return BWCServiceController.SetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, listServiceActionInfo); }
        public bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo) { return BWCServiceController.RemovePriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo); }

        /// <summary>
        /// The trigger list, then each trigger's service actions.
        /// </summary>
        public bool GetPriorityConnectionCountTriggeredRules(out List<Tuple<IPriorityConnectionCountTriggeredInfo, List<IServiceActionInfo>>> listTuplePriorityConnectionCountTriggeredInfoToServiceActionInfoList)
        {
            // The list is created before any call, so the out list is a real, possibly empty, list
            // even when the controller reports failure.
            listTuplePriorityConnectionCountTriggeredInfoToServiceActionInfoList = new List<Tuple<IPriorityConnectionCountTriggeredInfo, List<IServiceActionInfo>>>();
            // The list call comes first because each trigger object it returns is the key for the
            // per-trigger call inside the loop.
            bool bRetVal = BWCServiceController.GetPriorityConnectionCountTriggeredRuleList(out List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfo);
            foreach (IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo in listPriorityConnectionCountTriggeredInfo)
            {
                // Compound &= always evaluates its right side, so every trigger is queried even
                // after a failure. The result is true only if the list call and every per-trigger
                // call succeeded. With three triggers and the second failing, all three tuples are
                // still added and false is returned.
                bRetVal &= BWCServiceController.GetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, out List<IServiceActionInfo> listServiceActionInfo);
                // Each tuple pairs the trigger from the list with the action list the controller
                // returned for it, in list order.
                listTuplePriorityConnectionCountTriggeredInfoToServiceActionInfoList.Add(Tuple.Create(priorityConnectionCountTriggeredInfo, listServiceActionInfo));
            }
            return bRetVal;
        }
    }

    /// <summary>
    /// Forwards group-boost calls one to one. The two dictionary overloads below build the full
    /// priority and category maps with one call per key.
    /// </summary>
    internal class GroupBoostManager : IGroupBoostManager
    {
        public bool GetGroupBoostEnabledState(out GroupBoostState groupBoostEnabledState) { return BWCServiceController.GetGroupBoostEnabledState(out groupBoostEnabledState); }
        public bool SetGroupBoostEnabledState(GroupBoostState groupBoostEnabledState) { return BWCServiceController.SetGroupBoostEnabledState(groupBoostEnabledState); }
        public bool ClearBoostedGroups() { return BWCServiceController.ClearBoostedGroups(); }
        public bool GetBoostedGroupPriorityList(out List<int> listPriorities) { return BWCServiceController.GetBoostedGroupPriorityList(out listPriorities); }
        public bool GetBoostedGroupPriorityActionList(int iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo) { return BWCServiceController.GetBoostedGroupPriorityActionList(iPriority, out listGroupBoostActionInfo); }
        public bool SetBoostedGroupPriorityActionList(int iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo) { return BWCServiceController.SetBoostedGroupPriorityActionList(iPriority, listGroupBoostActionInfo); }
        public bool ClearBoostedGroupPriorityActionList(int iPriority) { return BWCServiceController.ClearBoostedGroupPriorityActionList(iPriority); }
        public bool GetBoostedGroupCategoryList(out List<string> listCategories) { return BWCServiceController.GetBoostedGroupCategoryList(out listCategories); }
        public bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo) { return BWCServiceController.GetBoostedGroupCategoryActionList(strCategory, out listGroupBoostActionInfo); }
        public bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo) { return BWCServiceController.SetBoostedGroupCategoryActionList(strCategory, listGroupBoostActionInfo); }
        public bool ClearBoostedGroupCategoryActionList(string strCategory) { return BWCServiceController.ClearBoostedGroupCategoryActionList(strCategory); }
        public bool GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage) { return BWCServiceController.GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage); }

        /// <summary>
        /// The priority list, then each priority's action list.
        /// </summary>
        public bool GetBoostedGroupPriorityList(out Dictionary<int, List<IGroupBoostActionInfo>> dictionaryPriorityToGroupBoostActionInfo)
        {
            // The map is created before any call, so the caller gets a real, possibly empty,
            // dictionary even when the controller reports failure.
            dictionaryPriorityToGroupBoostActionInfo = new Dictionary<int, List<IGroupBoostActionInfo>>();
            bool bRetVal = BWCServiceController.GetBoostedGroupPriorityList(out List<int> listPriorities);
            foreach (int iPriority in listPriorities)
            {
                // Because &= keeps querying after a failure, the map still gets every priority,
                // and the return value reports whether all calls succeeded.
                bRetVal &= BWCServiceController.GetBoostedGroupPriorityActionList(iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo);
                // The indexer, unlike Add, overwrites a repeated key instead of throwing, so a
                // priority listed twice ends with the action list from its last query.
                dictionaryPriorityToGroupBoostActionInfo[iPriority] = listGroupBoostActionInfo;
            }
            return bRetVal;
        }

        /// <summary>
        /// The category list, then each category's action list.
        /// </summary>
        public bool GetBoostedGroupCategoryList(out Dictionary<string, List<IGroupBoostActionInfo>> dictionaryCategoryToGroupBoostActionInfo)
        {
            // The default string comparer is ordinal and case-sensitive, so "Games" and "games"
            // become separate keys.
            dictionaryCategoryToGroupBoostActionInfo = new Dictionary<string, List<IGroupBoostActionInfo>>();
            bool bRetVal = BWCServiceController.GetBoostedGroupCategoryList(out List<string> listCategories);
            foreach (string strCategory in listCategories)
            {
                // Same rule as the priority map: later categories are still queried after a
                // failure, and a single failure makes the result false.
                bRetVal &= BWCServiceController.GetBoostedGroupCategoryActionList(strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo);
                // A repeated category is handled the same way: the last query wins.
                dictionaryCategoryToGroupBoostActionInfo[strCategory] = listGroupBoostActionInfo;
            }
            return bRetVal;
        }
    }

    /// <summary>
    /// Passes the state number, the qualifier and the four information values through unchanged;
    /// what they mean is left to the service.
    /// </summary>
    internal class ExternalStateManager : IExternalStateManager
    {
        public bool SetState(int iState, int iQualifier, int iInformation1, int iInformatinon2, string strInformation1, string strInformation2) { return BWCServiceController.SetState(iState, iQualifier, iInformation1, iInformatinon2, strInformation1, strInformation2); }
    }
}
