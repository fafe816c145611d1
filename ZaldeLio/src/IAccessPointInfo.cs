/*
 * Read-only view of one scanned wireless access point: its identity, channel, signal strength,
 * band and physical type, plus capability fields for each 802.11 generation, named HT, VHT and HE.
 * Data rates come back as a string, not a number.
 */
namespace ZaldeLio
{
    public interface IAccessPointInfo
    {
        string SSID { get; }
        string BSSID { get; }
        int Channel { get; }
        int SignalStrength { get; }
        MibeNo.APBand Band { get; }

        MibeNo.Dot11PhysicalType PhysicalType { get; }
        int BSSChannelUtilization { get; }
        string DataRates { get; }

        // 802.11n
        int HT_ChannelWidth { get; }
        int HT_ShortGuardInterval { get; }
        int HT_MCS { get; }
        int HT_SpatialStreams { get; }
        int HT_MaxDataRate { get; }

        // 802.11ac
        int VHT_ChannelWidth { get; }
        int VHT_ShortGuardInterval { get; }
        int VHT_SUMIMOBeamforming { get; }

        // 802.11ax
        int HE_ChannelWidth { get; }
    }
}
