/*
 * Defines integer codes for kinds of network interface, with each non-zero base kind on its own
 * bit and a separate bit marking a second interface of a kind.
 */
namespace MibeNo
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// TypeIdentifier lets the runtime treat this enum as equivalent to another declaration with
    /// the same GUID and name.
    /// </summary>
    [TypeIdentifier("4D37D161-48B0-4596-8176-F101B9EB7992", "MibeNo.NetworkInterfaceType_Type")]
    public enum NetworkInterfaceType_Type
    {
        /// <summary>
        /// Zero, so an unset field of this type reads as UNKNOWN.
        /// </summary>
        NETWORKINTERFACETYPE_TYPE_UNKNOWN = 0x0,
        NETWORKINTERFACETYPE_TYPE_WIRED = 0x1,
        NETWORKINTERFACETYPE_TYPE_WIRELESS = 0x2,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC = 0x4,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD = 0x8,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE = 0x10,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_PPP = 0x20,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_2_4GHZ = 0x40,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_5GHZ = 0x80,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_6GHZ = 0x100,
        NETWORKINTERFACETYPE_TYPE_UNUSED1 = 0x200,
        NETWORKINTERFACETYPE_TYPE_UNUSED2 = 0x400,
        NETWORKINTERFACETYPE_TYPE_UNUSED3 = 0x800,
        /// <summary>
        /// Each _2 member below is this bit ORed with a base value: WIRED_2 is 0x1000 | 0x1 =
        /// 0x1001.
        /// </summary>
        NETWORKINTERFACETYPE_TYPE_SECONDARY = 0x1000,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_2 = 0x1002,
        NETWORKINTERFACETYPE_TYPE_WIRED_2 = 0x1001,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC_2 = 0x1004,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD_2 = 0x1008
    }
}
