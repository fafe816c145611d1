/*
 * First routing manager variant. It can clear the priority list, read it for active or inactive
 * entries, or replace it.
 */
using System.Collections.Generic;

namespace ZaldeLio
{
    public interface IMultiInterfaceRoutingManagerType1
    {
        bool Clear();
        bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority);
        bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority);
    }
}
