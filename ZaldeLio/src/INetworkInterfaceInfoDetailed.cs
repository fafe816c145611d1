/*
 * Extends the interface description with IP addresses, gateway, subnet mask, link speeds and
 * wireless link details.
 */
using System;

namespace ZaldeLio
{
    public interface INetworkInterfaceInfoDetailed : INetworkInterfaceInfo, IEquatable<INetworkInterfaceInfo>
    {
        string IPV4Address { get; }
        string IPV6Address { get; }

        string DefaultGateway { get; }
        string SubnetMask { get; }

        int LinkSpeedUp { get; }
        int LinkSpeedDown { get; }

        MibeNo.WirelessLinkMode WirelessLinkMode { get; }

        MibeNo.APBand WirelessAPBand { get; }
        int WirelessSignalstrength { get; }

        /// <summary>
        /// The new modifier hides the inherited IsType. Which version runs depends on the static
        /// type of the reference it is called through.
        /// </summary>
        new bool IsType(MibeNo.NetworkInterfaceType_Type networkInterfaceType_Type);
    }
}
