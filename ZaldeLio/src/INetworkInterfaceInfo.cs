/*
 * Describes one network interface: its MAC address, name, ID, the NetworkInfoID of its network and
 * its type. It offers tests for wired, wireless, a given type or a given device, plus two text
 * forms, Dump and DumpNoPII.
 */
using System;

namespace ZaldeLio
{
    public interface INetworkInterfaceInfo : IEquatable<INetworkInterfaceInfo>
    {
        string MACAddress { get; }
        string Name { get; }
        int ID { get; }
        int NetworkInfoID { get; }
        INetworkInterfaceType NetworkInterfaceType { get; }

        bool IsWireless();
        bool IsWired();
        bool IsType(MibeNo.NetworkInterfaceType_Type networkInterfaceType_Type);
        bool IsDevice(MibeNo.NetworkInterfaceType_Device networkInterfaceType_Device);

        string DisplayNetworkInterfaceType { get; set; }

        bool Connected { get; }

        bool Equals(INetworkInterfaceInfo other);

        // String Representation
        string Dump();
        string DumpNoPII();
    }
}
