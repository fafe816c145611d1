/*
 * One interface's entry in a priority order: its number, its type and its MAC address, plus a text
 * dump.
 */
namespace ZaldeLio
{
    public interface IMultiInterfacePriority
    {
        int PriorityNumber { get; }
        MibeNo.NetworkInterfaceType_Type NetworkInterfaceType_Type { get; }
        string MACAddress { get; }

        string Dump();
    }
}
