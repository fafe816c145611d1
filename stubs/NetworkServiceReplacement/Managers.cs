// Stands in for the network service's other managers (MibeNo.IRulesManager, ICategoriesManager,
// IConfigurationManager, IConfigurationFileManager, ISpeedTestManager, IServiceManager,
// IMultiInterfaceManager, IMultiInterfaceRoutingManagerType2, IActivityManager, IGroupBoostManager,
// IScoringManager, IExternalStateManager): what is set is kept in the state of NetworkService.cs,
// saved to its state file after each change, and read back from it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using MibeNo;

namespace NetworkServiceReplacement
{
    public class RulesManager : ServiceObject, IRulesManager
    {
        public void GetProcessList(bool bActive, out string[] ppArrayName, out string[] ppArrayDescription, out string[] ppArrayPath, out bool[] ppArrayActive, out int[] ppArrayNetworkInterfaceInfoID, out int[] ppArrayRuleState, out long[] ppArrayBandwidthUp, out long[] ppArrayBandwidthDown, out long[] ppArrayRateUp, out long[] ppArrayRateDown, out int[] ppArrayCount1, out int[] ppArrayCount2, out long[] ppArrayTimeFirstConnected)
        {
            GetList(S.ProcessRules, bActive, out ppArrayName, out ppArrayDescription, out ppArrayPath, out ppArrayActive, out ppArrayNetworkInterfaceInfoID, out ppArrayRuleState, out ppArrayBandwidthUp, out ppArrayBandwidthDown, out ppArrayRateUp, out ppArrayRateDown, out ppArrayCount1, out ppArrayCount2, out ppArrayTimeFirstConnected);
        }

        public void GetDomainList(bool bActive, out string[] ppArrayName, out string[] ppArrayDescription, out string[] ppArrayPath, out bool[] ppArrayActive, out int[] ppArrayNetworkInterfaceInfoID, out int[] ppArrayRuleState, out long[] ppArrayBandwidthUp, out long[] ppArrayBandwidthDown, out long[] ppArrayRateUp, out long[] ppArrayRateDown, out int[] ppArrayCount1, out int[] ppArrayCount2, out long[] ppArrayTimeFirstConnected)
        {
            GetList(S.DomainRules, bActive, out ppArrayName, out ppArrayDescription, out ppArrayPath, out ppArrayActive, out ppArrayNetworkInterfaceInfoID, out ppArrayRuleState, out ppArrayBandwidthUp, out ppArrayBandwidthDown, out ppArrayRateUp, out ppArrayRateDown, out ppArrayCount1, out ppArrayCount2, out ppArrayTimeFirstConnected);
        }

        /// <summary>
        /// No traffic is seen here, so every known entry (one per rule) is inactive, with no bytes counted.
        /// </summary>
        static void GetList(Dictionary<string, Rule> rules, bool bActive, out string[] ppArrayName, out string[] ppArrayDescription, out string[] ppArrayPath, out bool[] ppArrayActive, out int[] ppArrayNetworkInterfaceInfoID, out int[] ppArrayRuleState, out long[] ppArrayBandwidthUp, out long[] ppArrayBandwidthDown, out long[] ppArrayRateUp, out long[] ppArrayRateDown, out int[] ppArrayCount1, out int[] ppArrayCount2, out long[] ppArrayTimeFirstConnected)
        {
            List<KeyValuePair<string, Rule>> list;
            lock (NetworkService.Lock)
            {
                list = bActive ? new List<KeyValuePair<string, Rule>>() : rules.ToList();
            }
            ppArrayName = list.Select(x => x.Key).ToArray();
            ppArrayDescription = ppArrayPath = list.Select(x => "").ToArray();
            ppArrayActive = new bool[list.Count];
            ppArrayNetworkInterfaceInfoID = list.Select(x => -1).ToArray();
            ppArrayRuleState = list.Select(x => (int)(x.Value.Hidden ? RuleState.RULESTATE_HIDDEN : RuleState.RULESTATE_EXISTS)).ToArray();
            ppArrayBandwidthUp = ppArrayBandwidthDown = ppArrayRateUp = ppArrayRateDown = new long[list.Count];
            ppArrayCount1 = ppArrayCount2 = new int[list.Count];
            ppArrayTimeFirstConnected = list.Select(x => x.Value.TimeSet).ToArray();
        }

        public void GetProcessRule(string strName, out string strCategory, out bool bHidden, out bool bPinned, out int iPriority, out int iBandwidthLimitUp, out int iBandwidthLimitDown)
        {
            GetRule(S.ProcessRules, strName, out strCategory, out bHidden, out bPinned, out iPriority, out iBandwidthLimitUp, out iBandwidthLimitDown);
        }

        public void GetDomainRule(string strName, out string strCategory, out bool bHidden, out bool bPinned, out int iPriority, out int iBandwidthLimitUp, out int iBandwidthLimitDown)
        {
            GetRule(S.DomainRules, strName, out strCategory, out bHidden, out bPinned, out iPriority, out iBandwidthLimitUp, out iBandwidthLimitDown);
        }

        static void GetRule(Dictionary<string, Rule> rules, string strName, out string strCategory, out bool bHidden, out bool bPinned, out int iPriority, out int iBandwidthLimitUp, out int iBandwidthLimitDown)
        {
            Rule rule;
            lock (NetworkService.Lock)
            {
                if (!rules.TryGetValue(strName, out rule))
                {
                    throw new COMException("No rule for " + strName, NetworkService.E_INVALIDARG);
                }
            }
            strCategory = rule.Category;
            bHidden = rule.Hidden;
            bPinned = rule.Pinned;
            iPriority = rule.Priority;
            iBandwidthLimitUp = rule.BandwidthLimitUp;
            iBandwidthLimitDown = rule.BandwidthLimitDown;
        }

        public void SetProcessRule(string strName, string strRegex, string strCategory, bool bHidden, bool bPinned, int iPriority, int iBandwidthLimitUp, int iBandwidthLimitDown)
        {
            SetRule(S.ProcessRules, strName, strRegex, strCategory, bHidden, bPinned, iPriority, iBandwidthLimitUp, iBandwidthLimitDown);
        }

        public void SetDomainRule(string strName, string strRegex, string strCategory, bool bHidden, bool bPinned, int iPriority, int iBandwidthLimitUp, int iBandwidthLimitDown)
        {
            SetRule(S.DomainRules, strName, strRegex, strCategory, bHidden, bPinned, iPriority, iBandwidthLimitUp, iBandwidthLimitDown);
            lock (NetworkService.Lock)
            {
                S.RecentDomains.Remove(strName);
                S.RecentDomains.Insert(0, strName);
                S.Save();
            }
        }

        static void SetRule(Dictionary<string, Rule> rules, string strName, string strRegex, string strCategory, bool bHidden, bool bPinned, int iPriority, int iBandwidthLimitUp, int iBandwidthLimitDown)
        {
            lock (NetworkService.Lock)
            {
                rules[strName] = new Rule { Regex = strRegex, Category = strCategory, Hidden = bHidden, Pinned = bPinned, Priority = iPriority, BandwidthLimitUp = iBandwidthLimitUp, BandwidthLimitDown = iBandwidthLimitDown, TimeSet = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                NetworkService.State.Save();
            }
        }

        /// <summary>
        /// A rule is removed only when both its name and its regex match.
        /// </summary>
        public void RemoveProcessRule(string strName, string strRegex)
        {
            RemoveRule(S.ProcessRules, strName, strRegex);
        }

        public void RemoveDomainRule(string strName, string strRegex)
        {
            RemoveRule(S.DomainRules, strName, strRegex);
        }

        static void RemoveRule(Dictionary<string, Rule> rules, string strName, string strRegex)
        {
            lock (NetworkService.Lock)
            {
                if (rules.TryGetValue(strName, out Rule rule) && (rule.Regex == strRegex))
                {
                    rules.Remove(strName);
                }
                NetworkService.State.Save();
            }
        }

        public void GetRecentDomainList(out string[] ppArrayDomain)
        {
            lock (NetworkService.Lock)
            {
                ppArrayDomain = S.RecentDomains.ToArray();
            }
        }

        public void ClearProcessDomainRules()
        {
            lock (NetworkService.Lock)
            {
                S.ProcessRules.Clear();
                S.DomainRules.Clear();
                S.Save();
            }
        }
    }

    /// <summary>
    /// The service starts with its own category set; Clear goes back to it.
    /// </summary>
    public class CategoriesManager : ServiceObject, ICategoriesManager
    {
        public void GetCategoryList(out string[] ppArrayCategoryName)
        {
            lock (NetworkService.Lock)
            {
                ppArrayCategoryName = S.Categories.Keys.ToArray();
            }
        }

        public void GetCategoryRule(string strName, out bool bHidden, out bool bPinned, out int iPriority, out int iBandwidthLimitUp, out int iBandwidthLimitDown)
        {
            int[] rule;
            lock (NetworkService.Lock)
            {
                if (!S.Categories.TryGetValue(strName, out rule))
                {
                    throw new COMException("No category " + strName, NetworkService.E_INVALIDARG);
                }
            }
            bHidden = rule[0] != 0;
            bPinned = rule[1] != 0;
            iPriority = rule[2];
            iBandwidthLimitUp = rule[3];
            iBandwidthLimitDown = rule[4];
        }

        public void SetCategoryRule(string strName, bool bHidden, bool bPinned, int iPriority, int iBandwidthLimitUp, int iBandwidthLimitDown)
        {
            lock (NetworkService.Lock)
            {
                S.Categories[strName] = new[] { bHidden ? 1 : 0, bPinned ? 1 : 0, iPriority, iBandwidthLimitUp, iBandwidthLimitDown };
                S.Save();
            }
        }

        public void ClearCategories()
        {
            lock (NetworkService.Lock)
            {
                S.ResetCategories();
                S.Save();
            }
        }
    }

    public class ConfigurationManager : ServiceObject, MibeNo.IConfigurationManager
    {
        public void GetNetworkBandwidthDefaults(out long lBandwidthUp, out long lBandwidthDown)
        {
            lBandwidthUp = S.DefaultBandwidthUp;
            lBandwidthDown = S.DefaultBandwidthDown;
        }

        public object GetConfigurationAttribute(string strAttribute)
        {
            lock (NetworkService.Lock)
            {
                return S.Attributes.TryGetValue(strAttribute, out object oValue) ? oValue : null;
            }
        }

        public void SetConfigurationAttribute(string strAttribute, object oValue)
        {
            lock (NetworkService.Lock)
            {
                S.Attributes[strAttribute] = oValue;
                S.Save();
            }
        }

        public void RemoveConfigurationAttribute(string strAttribute)
        {
            lock (NetworkService.Lock)
            {
                S.Attributes.Remove(strAttribute);
                S.Save();
            }
        }

        public void ClearConfigurationData()
        {
            lock (NetworkService.Lock)
            {
                S.Attributes.Clear();
                S.Save();
            }
        }

        public int PollInterval => S.PollInterval;
        public string HelpBasePath => S.HelpBasePath;
        public int BandwidthControlMode { get { return S.BandwidthControlMode; } set { S.BandwidthControlMode = value; S.Save(); } }
        public bool RunDriver { get { return S.RunDriver; } set { S.RunDriver = value; S.Save(); } }
        public int DynamicBandwidthServiceMode { get { return S.DynamicBandwidthServiceMode; } set { S.DynamicBandwidthServiceMode = value; S.Save(); } }
        public bool RunAPSuggestionService { get { return S.RunAPSuggestionService; } set { S.RunAPSuggestionService = value; S.Save(); } }
        public int RunSpeedTestOnNetworkConnect { get { return S.RunSpeedTestOnNetworkConnect; } set { S.RunSpeedTestOnNetworkConnect = value; S.Save(); } }
        public int DataCollection { get { return S.DataCollection; } set { S.DataCollection = value; S.Save(); } }
    }

    public class ConfigurationFileManager : ServiceObject, MibeNo.IConfigurationFileManager
    {
        public string CurrentProfile { get { return S.CurrentProfile; } set { S.CurrentProfile = value; S.Save(); } }

        /// <summary>
        /// There is no download server here; the start state stands for the data files.
        /// </summary>
        public void DownloadDataFiles()
        {
            _ = S;
        }
    }

    /// <summary>
    /// No speed test server can be reached here: the server list is empty and no test can run.
    /// </summary>
    public class SpeedTestManager : ServiceObject, ISpeedTestManager
    {
        public void GetServerDetails(int lServerIndex, out string pbstrTargetHostName, out string pbstrHostedBy, out string pbstrServerLocation, out string pbstrDistance, out string pbstrLatency)
        {
            _ = S;
            throw new COMException("No speed test server " + lServerIndex, NetworkService.E_INVALIDARG);
        }

        public void RunUploadTest(int lNetworkInfoID, out long pi64BandwidthUp)
        {
            GetServerDetails(0, out _, out _, out _, out _, out _);
            pi64BandwidthUp = 0;
        }

        public void RunDownloadTest(int lNetworkInfoID, out long pi64BandwidthDown)
        {
            GetServerDetails(0, out _, out _, out _, out _, out _);
            pi64BandwidthDown = 0;
        }

        public bool IsRunning
        {
            get { _ = S; return false; }
        }

        public void Cancel()
        {
            _ = S;
        }
    }

    /// <summary>
    /// The replacement is its own driver, so the driver runs while it does; it controls no Windows services.
    /// </summary>
    public class ServiceManager : ServiceObject, MibeNo.IServiceManager
    {
        public void Diagnostics(int lAction, int lParameter1, int lParameter2, string bstrParameter3, out string[] ppArrayDiagnosticResults)
        {
            ServiceState s = S;
            lock (NetworkService.Lock)
            {
                ppArrayDiagnosticResults = s.Adapters.Select(x => string.Format("{0} {1} connected={2}", x.Name, x.Type, x.Connected)).ToArray();
            }
        }

        public int DriverState => (int)(S.RunDriver ? MibeNo.ServiceState.SERVICESTATE_RUNNING : MibeNo.ServiceState.SERVICESTATE_STOPPED);

        public void GetWin32ServiceList(bool bOnlyActive, out string[] ppArrayName, out string[] ppArrayDisplayName, out string[] ppArrayDescription, out int[] ppArrayServiceType, out int[] ppArrayServiceState)
        {
            _ = S;
            ppArrayName = ppArrayDisplayName = ppArrayDescription = new string[0];
            ppArrayServiceType = ppArrayServiceState = new int[0];
        }
    }

    /// <summary>
    /// Routing manager type 2 is the one this service offers.
    /// </summary>
    public class MultiInterfaceManager : ServiceObject, MibeNo.MultiInterfaceManager
    {
        public int MultiInterfaceMode { get { return S.MultiInterfaceMode; } set { S.MultiInterfaceMode = value; S.Save(); } }
        public int MultiInterfaceSmartRedirectionMode { get { return S.MultiInterfaceSmartRedirectionMode; } set { S.MultiInterfaceSmartRedirectionMode = value; S.Save(); } }
        public int MultiInterfacePriorityMappingMode { get { return S.MultiInterfacePriorityMappingMode; } set { S.MultiInterfacePriorityMappingMode = value; S.Save(); } }
        public int MultiInterfaceRoutingManagerType
        {
            get { _ = S; return 2; }
        }

        public object GetMultiInterfaceRoutingManager(int lMultiInterfaceRoutingManagerType)
        {
            if (lMultiInterfaceRoutingManagerType != MultiInterfaceRoutingManagerType)
            {
                throw new COMException("No routing manager type " + lMultiInterfaceRoutingManagerType, NetworkService.E_INVALIDARG);
            }
            return new MultiInterfaceRoutingManagerType2();
        }
    }

    /// <summary>
    /// Routing data is kept per type name. The active routing is the set routing restricted to the
    /// adapters that are connected.
    /// </summary>
    public class MultiInterfaceRoutingManagerType2 : ServiceObject, MibeNo.MultiInterfaceRoutingManagerType2
    {
        public void Clear(string bstrType)
        {
            lock (NetworkService.Lock)
            {
                S.PriorityRouting.Remove(bstrType);
                S.TypeOrder.Remove(bstrType);
                S.SignalStrengthMinimum.Remove(bstrType);
                S.Save();
            }
        }

        public void GetPriorityRouting(bool bActive, string bstrType, out int[] ppArraylPriority, out int[] ppArrayNetworkInterfaceType, out string[] ppArrayNetworkInterfaceMACAddress)
        {
            var listIndex = new List<int>();
            Tuple<int[], int[], string[]> routing;
            lock (NetworkService.Lock)
            {
                ServiceState s = S;
                if (!s.PriorityRouting.TryGetValue(bstrType, out routing))
                {
                    routing = Tuple.Create(new int[0], new int[0], new string[0]);
                }
                for (int iIndex = 0; iIndex < routing.Item1.Length; iIndex++)
                {
                    if (!bActive || s.Adapters.Exists(x => x.Connected && (x.MACAddress == routing.Item3[iIndex])))
                    {
                        listIndex.Add(iIndex);
                    }
                }
            }
            ppArraylPriority = listIndex.Select(i => routing.Item1[i]).ToArray();
            ppArrayNetworkInterfaceType = listIndex.Select(i => routing.Item2[i]).ToArray();
            ppArrayNetworkInterfaceMACAddress = listIndex.Select(i => routing.Item3[i]).ToArray();
        }

        public void SetPriorityRouting(string bstrType, int[] pArraylPriority, int[] pArrayNetworkInterfaceType, string[] pArrayNetworkInterfaceMACAddress)
        {
            if ((pArrayNetworkInterfaceType.Length != pArraylPriority.Length) || (pArrayNetworkInterfaceMACAddress.Length != pArraylPriority.Length))
            {
                throw new COMException("Routing arrays differ in length", NetworkService.E_INVALIDARG);
            }
            lock (NetworkService.Lock)
            {
                S.PriorityRouting[bstrType] = Tuple.Create(pArraylPriority.ToArray(), pArrayNetworkInterfaceType.ToArray(), pArrayNetworkInterfaceMACAddress.ToArray());
                S.Save();
            }
        }

        public void GetTypeOrder(string bstrType, out int[] ppArrayNetworkInterfaceType)
        {
            lock (NetworkService.Lock)
            {
                ppArrayNetworkInterfaceType = S.TypeOrder.TryGetValue(bstrType, out int[] order) ? order.ToArray() : new int[0];
            }
        }

        public void SetTypeOrder(string bstrType, int[] pArrayNetworkInterfaceType)
        {
            lock (NetworkService.Lock)
            {
                S.TypeOrder[bstrType] = pArrayNetworkInterfaceType.ToArray();
                S.Save();
            }
        }

        public int GetSignalStrengthMinimum(string bstrType)
        {
            lock (NetworkService.Lock)
            {
                return S.SignalStrengthMinimum.TryGetValue(bstrType, out int iMinimum) ? iMinimum : 0;
            }
        }

        public void SetSignalStrengthMinimum(string bstrType, int newVal)
        {
            lock (NetworkService.Lock)
            {
                S.SignalStrengthMinimum[bstrType] = newVal;
                S.Save();
            }
        }
    }

    public class ActivityManager : ServiceObject, MibeNo.IActivityManager
    {
        public int ActivityRulesMode { get { return S.ActivityRulesMode; } set { S.ActivityRulesMode = value; S.Save(); } }

        public void ClearPriorityConnectionCountTriggeredRules()
        {
            lock (NetworkService.Lock)
            {
                S.ActivityRules.Clear();
                S.Save();
            }
        }

        public void GetPriorityConnectionCountTriggeredRuleList(out int[] ppArrayPriority, out int[] ppArrayCurrentPortCount, out int[] ppArrayPreviousPortCount)
        {
            List<Tuple<int, int, int>> keys;
            lock (NetworkService.Lock)
            {
                keys = S.ActivityRules.Keys.ToList();
            }
            ppArrayPriority = keys.Select(x => x.Item1).ToArray();
            ppArrayCurrentPortCount = keys.Select(x => x.Item2).ToArray();
            ppArrayPreviousPortCount = keys.Select(x => x.Item3).ToArray();
        }

        public void GetPriorityConnectionCountTriggeredRule(int iPriority, int iCurrentPortCount, int iPreviousPortCount, out string[] ppArrayName, out int[] ppArrayServiceState, out bool[] ppArrayWait)
        {
            ServiceAction action;
            lock (NetworkService.Lock)
            {
                if (!S.ActivityRules.TryGetValue(Tuple.Create(iPriority, iCurrentPortCount, iPreviousPortCount), out action))
                {
                    throw new COMException("No such rule", NetworkService.E_INVALIDARG);
                }
            }
            ppArrayName = action.Names.ToArray();
            ppArrayServiceState = action.States.ToArray();
            ppArrayWait = action.Waits.ToArray();
        }

        public void SetPriorityConnectionCountTriggeredRule(int iPriority, int iCurrentPortCount, int iPreviousPortCount, string[] pArrayName, int[] pArrayServiceState, bool[] pArrayWait)
        {
            lock (NetworkService.Lock)
            {
                S.ActivityRules[Tuple.Create(iPriority, iCurrentPortCount, iPreviousPortCount)] = new ServiceAction { Names = pArrayName.ToArray(), States = pArrayServiceState.ToArray(), Waits = pArrayWait.ToArray() };
                S.Save();
            }
        }

        public void RemovePriorityConnectionCountTriggeredRule(int iPriority, int iCurrentPortCount, int iPreviousPortCount)
        {
            lock (NetworkService.Lock)
            {
                S.ActivityRules.Remove(Tuple.Create(iPriority, iCurrentPortCount, iPreviousPortCount));
                S.Save();
            }
        }
    }

    public class GroupBoostManager : ServiceObject, MibeNo.IGroupBoostManager
    {
        public int GroupBoostEnabledState { get { return S.GroupBoostEnabledState; } set { S.GroupBoostEnabledState = value; S.Save(); } }

        public void ClearBoostedGroups()
        {
            lock (NetworkService.Lock)
            {
                S.BoostedPriorities.Clear();
                S.BoostedCategories.Clear();
                S.Save();
            }
        }

        public void GetBoostedGroupPriorityList(out int[] ppArrayPriority)
        {
            lock (NetworkService.Lock)
            {
                ppArrayPriority = S.BoostedPriorities.Keys.ToArray();
            }
        }

        public void GetBoostedGroupPriorityActionList(int iPriority, out string[] ppArrayServiceName, out int[] ppArrayServiceStartType, out int[] ppArrayServiceState, out bool[] ppArrayWait)
        {
            ServiceAction action;
            lock (NetworkService.Lock)
            {
                S.BoostedPriorities.TryGetValue(iPriority, out action);
            }
            GetActions(action, out ppArrayServiceName, out ppArrayServiceStartType, out ppArrayServiceState, out ppArrayWait);
        }

        public void SetBoostedGroupPriorityActionList(int iPriority, string[] pArrayServiceName, int[] pArrayServiceStartType, int[] pArrayServiceState, bool[] pArrayWait)
        {
            lock (NetworkService.Lock)
            {
                S.BoostedPriorities[iPriority] = new ServiceAction { Names = pArrayServiceName.ToArray(), StartTypes = pArrayServiceStartType.ToArray(), States = pArrayServiceState.ToArray(), Waits = pArrayWait.ToArray() };
                S.Save();
            }
        }

        public void ClearBoostedGroupPriorityActionList(int iPriority)
        {
            lock (NetworkService.Lock)
            {
                S.BoostedPriorities.Remove(iPriority);
                S.Save();
            }
        }

        public void GetBoostedGroupCategoryList(out string[] ppArrayCategory)
        {
            lock (NetworkService.Lock)
            {
                ppArrayCategory = S.BoostedCategories.Keys.ToArray();
            }
        }

        public void GetBoostedGroupCategoryActionList(string strCategory, out string[] ppArrayServiceName, out int[] ppArrayServiceStartType, out int[] ppArrayServiceState, out bool[] ppArrayWait)
        {
            ServiceAction action;
            lock (NetworkService.Lock)
            {
                S.BoostedCategories.TryGetValue(strCategory, out action);
            }
            GetActions(action, out ppArrayServiceName, out ppArrayServiceStartType, out ppArrayServiceState, out ppArrayWait);
        }

        public void SetBoostedGroupCategoryActionList(string strCategory, string[] pArrayServiceName, int[] pArrayServiceStartType, int[] pArrayServiceState, bool[] pArrayWait)
        {
            lock (NetworkService.Lock)
            {
                S.BoostedCategories[strCategory] = new ServiceAction { Names = pArrayServiceName.ToArray(), StartTypes = pArrayServiceStartType.ToArray(), States = pArrayServiceState.ToArray(), Waits = pArrayWait.ToArray() };
                S.Save();
            }
        }

        public void ClearBoostedGroupCategoryActionList(string strCategory)
        {
            lock (NetworkService.Lock)
            {
                S.BoostedCategories.Remove(strCategory);
                S.Save();
            }
        }

        /// <summary>
        /// No Windows services are stopped here, so no CPU or memory is freed.
        /// </summary>
        public void GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage, out int iBoostedGroupCount, out int iRecordAccessPointDuringSpeedTestCountDown)
        {
            lock (NetworkService.Lock)
            {
                iBoostedGroupCount = S.BoostedPriorities.Count + S.BoostedCategories.Count;
            }
            iCPUUsage = 0;
            lMemoryUsage = 0;
            iRecordAccessPointDuringSpeedTestCountDown = 0;
        }

        static void GetActions(ServiceAction action, out string[] ppArrayServiceName, out int[] ppArrayServiceStartType, out int[] ppArrayServiceState, out bool[] ppArrayWait)
        {
            ppArrayServiceName = action?.Names.ToArray() ?? new string[0];
            ppArrayServiceStartType = action?.StartTypes.ToArray() ?? new int[0];
            ppArrayServiceState = action?.States.ToArray() ?? new int[0];
            ppArrayWait = action?.Waits.ToArray() ?? new bool[0];
        }
    }

    public class ScoringManager : ServiceObject, MibeNo.IScoringManager
    {
        public void Clear()
        {
            lock (NetworkService.Lock)
            {
                S.InterfaceScores.Clear();
                S.AccessPointScores.Clear();
                S.Save();
            }
        }

        public void GetInterfaceScores(out string[] ppArrayNetworkInterfaceMACAddress, out int[] ppArrayScore)
        {
            GetScores(S.InterfaceScores, out ppArrayNetworkInterfaceMACAddress, out ppArrayScore);
        }

        public void SetInterfaceScores(string[] pArrayNetworkInterfaceMACAddress, int[] pArrayScore)
        {
            SetScores(S.InterfaceScores, pArrayNetworkInterfaceMACAddress, pArrayScore);
        }

        public void GetAccessPointScores(out string[] ppArrayBSSID, out int[] ppArrayScore)
        {
            GetScores(S.AccessPointScores, out ppArrayBSSID, out ppArrayScore);
        }

        public void SetAccessPointScores(string[] pArrayBSSID, int[] pArrayScore)
        {
            SetScores(S.AccessPointScores, pArrayBSSID, pArrayScore);
        }

        static void GetScores(Dictionary<string, int> scores, out string[] ppArrayKey, out int[] ppArrayScore)
        {
            lock (NetworkService.Lock)
            {
                ppArrayKey = scores.Keys.ToArray();
                ppArrayScore = scores.Values.ToArray();
            }
        }

        static void SetScores(Dictionary<string, int> scores, string[] pArrayKey, int[] pArrayScore)
        {
            lock (NetworkService.Lock)
            {
                for (int iIndex = 0; iIndex < pArrayKey.Length; iIndex++)
                {
                    scores[pArrayKey[iIndex]] = pArrayScore[iIndex];
                }
                NetworkService.State.Save();
            }
        }
    }

    /// <summary>
    /// Keeps the last report for each state code.
    /// </summary>
    public class ExternalStateManager : ServiceObject, MibeNo.IExternalStateManager
    {
        public void SetState(int iState, int iQualifier, int iInformation1, int iInformation2, string strInformation1, string strInformation2)
        {
            lock (NetworkService.Lock)
            {
                S.ExternalStates[iState] = new[] { iQualifier, iInformation1, iInformation2 };
                S.Save();
            }
        }
    }
}
