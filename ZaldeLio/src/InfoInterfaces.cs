using System.Collections.Generic;

namespace ZaldeLio
{
    /// <summary>
    /// Values 1 and 2 match the service's MultiInterfaceRoutingManagerType numbers.
    /// </summary>
    public enum MultiInterfaceRoutingManagerType
    {
        eType1 = 1,
        eType2 = 2,
    }

    public interface IPriorityConnectionCountTriggeredInfo
    {
        int Priority { get; }
        int CurrentPortCount { get; }
        int PreviousPortCount { get; }
    }

    public interface IServiceActionInfo
    {
        string Name { get; }
        MibeNo.ServiceState ServiceState { get; }
        bool Wait { get; }
    }

    public interface IWifiNetworkInterfaceInfo
    {
    }

    public interface IWin32ServiceInfo
    {
    }

    internal interface IProcessDomainRateTracking
    {
        bool EnableRateTracking { get; set; }
        /// <summary>
        /// Fills the Rate of each entry's bandwidth snapshots from the previous call's totals.
        /// </summary>
        List<IProcessDomainInfo> ProcessForRate(List<IProcessDomainInfo> listProcessDomainInfo);
    }
}
