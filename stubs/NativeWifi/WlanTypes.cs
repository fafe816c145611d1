// Stand-in for the WLAN API types of the outside managed Wi-Fi wrapper (NativeWifi): only the
// members the connect-service client uses, with the native values.
namespace NativeWifi
{
    public enum DOT11_PHY_TYPE : uint
    {
        dot11_phy_type_eht = 11,
    }

    public enum DOT11_BSS_TYPE
    {
        dot11_BSS_type_infrastructure = 1,
    }

    public enum WLAN_CONNECTION_MODE
    {
        wlan_connection_mode_profile = 0,
        wlan_connection_mode_temporary_profile = 1,
        wlan_connection_mode_discovery_unsecure = 3,
    }

    public struct WLAN_INTERFACE_CAPABILITY
    {
        public uint dwNumberOfSupportedPhys;
        public uint[] dot11PhyTypes;
    }
}
