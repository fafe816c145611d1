/*
 * Read-only view of the access point currently connected, with its profile, security flag, link
 * rates and error and retry counters. A NetworkInterfaceInfoID integer ties it to an interface.
 */
namespace ZaldeLio
{
    public interface IAccessPointInfoConnected
    {
        string ProfileName { get; }
        string BSSID { get; }
        string SSID { get; }
        int NetworkInterfaceInfoID { get; }
        bool SecurityEnabled { get; }

        MibeNo.Dot11PhysicalType PhysicalType { get; }
        int SignalStrength { get; }
        int TxRate { get; }
        int RxRate { get; }
        int FCSErrors { get; }
        int DecryptErrors { get; }
        int Retries { get; }
        int TransmissionErrors { get; }
        int PacketErrors { get; }
    }
}
