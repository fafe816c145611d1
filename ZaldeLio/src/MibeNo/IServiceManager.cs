/*
 * Declares COM interfaces and enums shared with native code: a service manager for diagnostics,
 * driver state and Windows service lists, a speed test manager, and enums for priority mapping,
 * device models and interface types. The ComImport interfaces carry fixed GUIDs and DispIds, so
 * the runtime marshals each call to the native object. Strings travel as BSTRs and arrays as
 * SAFEARRAYs.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MibeNo
{
    /// <summary>
    /// Member order and DispIds must match the native definition; reordering or renumbering members
    /// breaks calls across COM.
    /// </summary>
    [ComImport, Guid("5365AA5B-1680-42ED-8EF5-69BA221BBDD6")]
  public interface IServiceManager
  {
    /// <summary>
    /// Diagnostic results come back as a string array converted from a SAFEARRAY of BSTR.
    /// </summary>
    [DispId(1)]
    void Diagnostics([In] int lAction, [In] int lParameter1, [In] int lParameter2, [In, MarshalAs(UnmanagedType.BStr)] string bstrParameter3, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayDiagnosticResults);

    [DispId(2)]
    int DriverState { [DispId(2)] get; }

    /// <summary>
    /// Each service field comes back in its own array: names, display names and descriptions as
    /// strings, service type and state as ints.
    /// </summary>
    [DispId(3)]
    void GetWin32ServiceList([In] bool bOnlyActive, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayName, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayDisplayName, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayDescription, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayServiceType, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayServiceState);
  }

    /// <summary>
    /// Speed test control: server details by index, upload and download tests for a network ID that
    /// return bandwidth as a long, a running flag and cancellation.
    /// </summary>
    [ComImport, Guid("C99F5736-E845-475E-BDF2-FEDC26D75B21")]
    public interface ISpeedTestManager
    {
        [DispId(1)]
        void GetServerDetails([In] int lServerIndex, [MarshalAs(UnmanagedType.BStr)] out string pbstrTargetHostName, [MarshalAs(UnmanagedType.BStr)] out string pbstrHostedBy, [MarshalAs(UnmanagedType.BStr)] out string pbstrServerLocation, [MarshalAs(UnmanagedType.BStr)] out string pbstrDistance, [MarshalAs(UnmanagedType.BStr)] out string pbstrLatency);

        [DispId(2)]
        void RunUploadTest([In] int lNetworkInfoID, out long pi64BandwidthUp);

        [DispId(3)]
        void RunDownloadTest([In] int lNetworkInfoID, out long pi64BandwidthDown);

        [DispId(4)]
        bool IsRunning { [DispId(4)] get; }

        [DispId(5)]
        void Cancel();
    }

    /// <summary>
    /// MAX (256) is a separate bit that combines with an auto mode. AUTO_EXTERNAL_MAX = 32 | 256 =
    /// 288 (0x120), and AUTO_LEGACY_MAX = 16 | 256 = 272 (0x110). Testing value &amp; 256 picks out
    /// the MAX variants.
    /// </summary>
    public enum MultiInterfacePriorityMappingMode
    {
        MULTIINTERFACEPRIORITYMAPPINGMODE_MANUAL = 0,
        MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_LEGACY = 16, // 0x00000010
        MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_EXTERNAL = 32, // 0x00000020
        MULTIINTERFACEPRIORITYMAPPINGMODE_MAX = 256, // 0x00000100
        MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_EXTERNAL_MAX = MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_EXTERNAL | MULTIINTERFACEPRIORITYMAPPINGMODE_MAX, // 0x00000120
        MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_LEGACY_MAX = MULTIINTERFACEPRIORITYMAPPINGMODE_MAX | MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_LEGACY, // 0x00000110
    }

    /// <summary>
    /// Values are implicit: UNKNOWN is 0 and each later member counts up by one. Inserting a member
    /// therefore shifts every value after it.
    /// </summary>
    public enum NetworkInterfaceType_Device
    {
        NETWORKINTERFACETYPE_DEVICE_UNKNOWN,
        NETWORKINTERFACETYPE_DEVICE_E2200,
        NETWORKINTERFACETYPE_DEVICE_E2400,
        NETWORKINTERFACETYPE_DEVICE_E2500,
        NETWORKINTERFACETYPE_DEVICE_E2600,
        NETWORKINTERFACETYPE_DEVICE_E3000,
        NETWORKINTERFACETYPE_DEVICE_E3000U,
        NETWORKINTERFACETYPE_DEVICE_E3100,
        NETWORKINTERFACETYPE_DEVICE_E3100U,
        NETWORKINTERFACETYPE_DEVICE_E3100G,
        NETWORKINTERFACETYPE_DEVICE_1525,
        NETWORKINTERFACETYPE_DEVICE_1535,
        NETWORKINTERFACETYPE_DEVICE_1550,
        NETWORKINTERFACETYPE_DEVICE_1650,
        NETWORKINTERFACETYPE_DEVICE_AX500,
        NETWORKINTERFACETYPE_DEVICE_AQUAN_5GIG,
        NETWORKINTERFACETYPE_DEVICE_AQUAN_10GIG,
    }

    /// <summary>
    /// Each base value is a single bit, so values combine with OR. SECONDARY (4096) is added to a
    /// base type, for example WIRED_2 = 4096 | 1 = 4097 (0x1001). The wireless subtypes use bits
    /// separate from WIRELESS (2), so WIRELESS_11AC is 4, not 4 | 2.
    /// </summary>
    public enum NetworkInterfaceType_Type
    {
        NETWORKINTERFACETYPE_TYPE_UNKNOWN = 0,
        NETWORKINTERFACETYPE_TYPE_WIRED = 1,
        NETWORKINTERFACETYPE_TYPE_WIRELESS = 2,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC = 4,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD = 8,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE = 16, // 0x00000010
        NETWORKINTERFACETYPE_TYPE_WIRELESS_PPP = 32, // 0x00000020
        NETWORKINTERFACETYPE_TYPE_WIRELESS_2_4GHZ = 64, // 0x00000040
        NETWORKINTERFACETYPE_TYPE_WIRELESS_5GHZ = 128, // 0x00000080
        NETWORKINTERFACETYPE_TYPE_WIRELESS_6GHZ = 256, // 0x00000100
        NETWORKINTERFACETYPE_TYPE_UNUSED1 = 512, // 0x00000200
        NETWORKINTERFACETYPE_TYPE_UNUSED2 = 1024, // 0x00000400
        NETWORKINTERFACETYPE_TYPE_UNUSED3 = 2048, // 0x00000800
        NETWORKINTERFACETYPE_TYPE_SECONDARY = 4096, // 0x00001000
        NETWORKINTERFACETYPE_TYPE_WIRELESS_2 = NETWORKINTERFACETYPE_TYPE_SECONDARY | NETWORKINTERFACETYPE_TYPE_WIRELESS, // 0x00001002
        NETWORKINTERFACETYPE_TYPE_WIRED_2 = NETWORKINTERFACETYPE_TYPE_SECONDARY | NETWORKINTERFACETYPE_TYPE_WIRED, // 0x00001001
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC_2 = NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC | NETWORKINTERFACETYPE_TYPE_SECONDARY, // 0x00001004
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD_2 = NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD | NETWORKINTERFACETYPE_TYPE_SECONDARY, // 0x00001008
    }
}
