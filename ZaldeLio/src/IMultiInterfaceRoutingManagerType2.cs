/*
 * Second routing manager variant. It has the same priority list calls, plus an ordering of
 * interface types and a minimum signal strength.
 */
using System.Collections.Generic;

namespace ZaldeLio
{
    public interface IMultiInterfaceRoutingManagerType2 
    {
        bool Clear();

        bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority);
        bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority);

        /// <summary>
        /// The getter yields an IList, but the setter requires a concrete List.
        /// </summary>
        bool GetTypeOrder(out IList<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type);
        bool SetTypeOrder(List<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type);

        int SignalStrengthMinimum { get; set; }
    }
}
