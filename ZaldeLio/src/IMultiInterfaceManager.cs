/*
 * Controls multi-interface routing: the feature switch, smart redirection and the priority mapping
 * mode, each through a get and set pair that returns bool. The routing type is exposed alongside a
 * generic accessor for the routing object.
 */
using MibeNo;

namespace ZaldeLio
{
    public interface IMultiInterfaceManager
    {
        bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled);
        bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled);

        bool GetMultiInterfaceSmartRedirectionEnabled(out bool bMultiInterfaceSmartRedirectionEnabled);
        bool SetMultiInterfaceSmartRedirectionEnabled(bool bMultiInterfaceSmartRedirectionEnabled);

        bool GetMultiInterfacePriorityMappingMode(out MultiInterfacePriorityMappingMode emultiInterfacePriorityMappingMode);
        bool SetMultiInterfacePriorityMappingMode(MultiInterfacePriorityMappingMode emultiInterfacePriorityMappingMode);

        MultiInterfaceRoutingManagerType RoutingType { get; }
        /// <summary>
        /// T is unconstrained, so the caller chooses which interface to request.
        /// </summary>
        T MultiInterfaceRoutingObject<T>();
    }
}
