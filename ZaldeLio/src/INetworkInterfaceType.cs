/*
 * Pairs an interface's type value and device model with a test against each and a text dump.
 */
namespace ZaldeLio
{
    public interface INetworkInterfaceType
    {
        MibeNo.NetworkInterfaceType_Type InterfaceType { get; }
        MibeNo.NetworkInterfaceType_Device InterfaceDevice { get; }

        bool IsType(MibeNo.NetworkInterfaceType_Type networkInterfaceType_Type);
        bool IsDevice(MibeNo.NetworkInterfaceType_Device networkInterfaceType_Device);

        string Dump();
    }
}
