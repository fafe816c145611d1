/*
 * Describes one network by MAC address, name, ID and IP addresses. It adds an editable display
 * name, editable up and down bandwidth, the time of the last connection and a Dirty flag, and
 * declares equality for comparing instances.
 */
using System;

namespace ZaldeLio
{
    public interface INetworkInfo : IEquatable<INetworkInfo>
    {
        string MACAddress { get; }
        string Name { get; }
        string DisplayName { get; set; }
        int ID { get; }
        bool Connected { get; }

        string IPV4Address { get; }
        string IPV6Address { get; }
        long BandwidthUp { get; set; }
        long BandwidthDown { get; set; }
        DateTime TimeLastConnected { get; }
        bool Dirty { get; set; }

        bool Equals(INetworkInfo other);
        string Dump();
    }
}
