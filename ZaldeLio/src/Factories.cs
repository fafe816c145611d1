/*
 * Static factories hand out the concrete classes only through their interfaces, so callers get
 * service, rule and priority objects without naming the implementations.
 */
namespace ZaldeLio
{
    public static class KillerNetworkServiceFactory
    {
        /// <summary>
        /// Cheap: nothing connects until IKillerNetworkService.Initialize.
        /// </summary>
        public static IKillerNetworkService CreateService()
        {
            return new KillerNetworkService();
        }
    }

    public static class ProcessDomainInfoFactory
    {
        /// <summary>
        /// A new rule entry, with no limits (-1) and priority 0 until the caller sets them.
        /// </summary>
        public static IProcessDomainInfo CreateProcessDomainInfo(string strName, string strCategory, ProcessDomainType type)
        {
            // The rule state starts as RULESTATE_DOESNOTEXISTS and the last argument stamps the
            // entry with the local time of the call.
            return new ProcessDomainInfo(strName, strCategory, "", "", type, false, -1, false, false, MibeNo.RuleState.RULESTATE_DOESNOTEXISTS, 0, -1, -1, 0, 0, 0, 0, 0, 0, System.DateTime.Now);
        }
    }

    public static class MultiInterfacePriorityFactory
    {
        public static IMultiInterfacePriority CreateMultiInterfacePriority(int iPriority, MibeNo.NetworkInterfaceType_Type networkInterfaceType_Type, string strMACAddress)
        {
            return new MultiInterfacePriority(iPriority, networkInterfaceType_Type, strMACAddress);
        }
    }

    /// <summary>
    /// The overload is chosen by the first argument: an int priority gives an ePriority entry with
    /// an empty category, and a string category gives an eCategory entry with priority 0.
    /// </summary>
    internal static class GroupBoostActionInfoFactory
    {
        internal static IGroupBoostActionInfo CreateGroupBoostActionInfo(int iPriority, string strServiceName, MibeNo.ServiceStart serviceStart, MibeNo.ServiceState serviceState, bool bWait)
        {
            return new GroupBoostActionInfo(GroupBoostActionInfoType.ePriority, iPriority, "", strServiceName, serviceStart, serviceState, bWait);
        }

        internal static IGroupBoostActionInfo CreateGroupBoostActionInfo(string strCategory, string strServiceName, MibeNo.ServiceStart serviceStart, MibeNo.ServiceState serviceState, bool bWait)
        {
            return new GroupBoostActionInfo(GroupBoostActionInfoType.eCategory, 0, strCategory, strServiceName, serviceStart, serviceState, bWait);
        }
    }
}
