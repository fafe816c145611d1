using System.Collections.Generic;
using ICPSCMDUtil.Common;
using UIUtils;
using ZaldeLio;
using static UIUtils.ServiceHelper;

namespace ICPSCMDUtil.Interfaces
{
    /// <summary>
    /// The commands of the command-line utility: each method is one command word.
    /// </summary>
    public interface IServiceHelper
    {
        /// <summary>
        /// Program finds commands by method name, ignoring case, so renaming a method renames its
        /// command. Names must stay distinct ignoring case, because only the first match reflection
        /// returns can be reached.
        /// </summary>
        bool GetKAPSEnabled();
        /// <summary>
        /// bool parameters accept on/off, true/false or 1/0.
        /// </summary>
        void SetKAPSEnabled(bool isEnable);
        bool GetBetterNetworkEnabled();
        void SetSuggestedAP(bool enable);
        NotificationInfo GetSuggestedAP();
        void SetBetterNetworkEnabled(bool isEnable);
        bool GetVPNAPSelectionEnabled();
        void SetVPNAPSelectionEnabled(bool isIgnoreEnable);
        bool GetNotificationsEnabled();
        void SetNotificationsEnabled(bool isEnable);
        void SetDefaultsCommand();
        void SetDefaultsCommandICM();
        /// <summary>
        /// out parameters take no argument. Program prints them after the result, named by
        /// parameter.
        /// </summary>
        bool GetACMSetting(out MyMultiInterfaceMode? acmMode);
        void SetACMSetting(bool isACMEnabled, MyMultiInterfaceMode? mode, out bool isBWCToggleProcessed);
        bool GetACMCorpSetting();
        void SetACMCorpSetting(bool isEnable);
        bool GetEnableUserChanges();
        void SetEnableUserChanges(bool isEnable);
        bool GetDisplayGames();
        void SetDisplayGames(bool isEnable);
        Dictionary<string, IProcessDomainInfo> GetProcessDomainList();
        /// <summary>
        /// string[] is read from one comma-separated argument, so a value cannot contain a comma. A
        /// trailing bool? may be omitted or given as "all" to pass null.
        /// </summary>
        void SetRule(string[] ruleInfo, bool? isDomain);
        bool RemoveRule(string processDomain, bool? isDomain);
        bool GetRule(string processDomain, out int priority);
        int GetNumberOfConnectedInterfaces();
        List<IfaceInfo> GetAllInterfacesWithScores();
        List<IfaceInfo> ConnectedInterfacesWithScores(string interfaceType);
        List<IfaceInfo> AllInterfacesWithScoresByInterfaceType(string interfaceType);
        List<APInfo> GetWifiAPlist(bool? showHideAuthorized);
        bool GetPrioritization(out ModeID? prioritizationMode);
        void SetPrioritization(bool isPrioEnabled, ModeID? prioMode, out bool isACMAutoModeProcessed, out bool isACMEnableProcessed);
        List<IMultiInterfacePriority> GetMultiInterfacePriorities();
        List<INetworkInterfaceInfo> ConnectedInterfaces();
        List<INetworkInterfaceInfo> AllInterfaces();
        /// <summary>
        /// The list is written as priority=mac pairs, for example 1=m1,2=m2. A non-integer priority
        /// is a usage error.
        /// </summary>
        void SetMultiInterfacePriority(List<InterfacePriority> ifacePrio, out bool isPrioDefaultModeSet);
        bool GetAutoBandwidthEnabledSetting();
        void SetAutoBandwidthEnabled(bool isEnable);
        /// <summary>
        /// decimal arguments are parsed with invariant culture, so write 1.5 rather than 1,5.
        /// </summary>
        bool GetBandwidthLimit(out decimal mbpsdown, out decimal mbpsup);
        void SetBandwidthLimit(decimal mbpsdown, decimal mbpsup);
        bool HideGames();
        bool GetVRMode();
        void SetVRMode(bool isEnable);
        int IsVRLegacyMode();
        int IsKapsReady();
        int IsKapsPipeRunning();
    }
}
