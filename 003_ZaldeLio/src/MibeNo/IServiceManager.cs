using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MibeNo
{
    /// <summary>
    /// COM interface bound to the native service by GUID; member order and DispIds must keep
    /// matching the native definition, or calls land on the wrong method.
    /// </summary>
    [ComImport, Guid("5365AA5B-1680-42ED-8EF5-69BA221BBDD6")]
  public interface IServiceManager
  {
    [DispId(1)]
    void Diagnostics([In] int lAction, [In] int lParameter1, [In] int lParameter2, [In, MarshalAs(UnmanagedType.BStr)] string bstrParameter3, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayDiagnosticResults);

    [DispId(2)]
    int DriverState { [DispId(2)] get; }

    /// <summary>
    /// The five out arrays are parallel: the same index describes the same service in each, so they
    /// must be read together and never sorted independently.
    /// </summary>
    [DispId(3)]
    void GetWin32ServiceList([In] bool bOnlyActive, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayName, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayDisplayName, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayDescription, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayServiceType, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayServiceState);
  }

    [ComImport, Guid("C99F5736-E845-475E-BDF2-FEDC26D75B21")]
    public interface ISpeedTestManager
    {
        /// <summary>
        /// All server details come back as strings, including distance and latency, so callers must
        /// parse them before doing arithmetic.
        /// </summary>
        [DispId(1)]
        void GetServerDetails([In] int lServerIndex, [MarshalAs(UnmanagedType.BStr)] out string pbstrTargetHostName, [MarshalAs(UnmanagedType.BStr)] out string pbstrHostedBy, [MarshalAs(UnmanagedType.BStr)] out string pbstrServerLocation, [MarshalAs(UnmanagedType.BStr)] out string pbstrDistance, [MarshalAs(UnmanagedType.BStr)] out string pbstrLatency);

        /// <summary>
        /// Bandwidth is returned as a 64-bit value; narrowing it to int can overflow on fast links.
        /// </summary>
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
    /// Values combine as flags: the MAX bit 256 ORed with a mode, e.g. 32 | 256 = 0x120 for
    /// AUTO_EXTERNAL_MAX, so test bits rather than compare for equality.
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
    /// Members are numbered implicitly from zero, so inserting or reordering entries changes the
    /// values exchanged with the service.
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
    /// Bit flags: a base kind ORed with qualifiers. SECONDARY (0x1000) marks a second adapter of a
    /// kind, e.g. WIRED_2 = 0x1000 | 1 = 0x1001.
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

    public enum RuleState
    {
        /// <summary>
        /// Negative sentinel distinct from zero, which means the rule does not exist; value 2 is
        /// not defined.
        /// </summary>
        RULESTATE_UNKNOWN = -1, // 0xFFFFFFFF
        RULESTATE_DOESNOTEXISTS = 0,
        RULESTATE_EXISTS = 1,
        RULESTATE_HIDDEN = 3,
    }

    public enum RunSpeedTestOnNetworkConnectType
    {
        /// <summary>
        /// Members are numbered implicitly from zero, so reordering changes the stored
        /// configuration values.
        /// </summary>
        RUNSPEEDTESTONNETWORKCONNECTTYPE_NEVER,
        RUNSPEEDTESTONNETWORKCONNECTTYPE_DOWNLOAD,
        RUNSPEEDTESTONNETWORKCONNECTTYPE_UPLOAD,
        RUNSPEEDTESTONNETWORKCONNECTTYPE_DOWNLOAD_UPLOAD,
    }

    public enum ServiceStart
    {
        /// <summary>
        /// Implicit values run 0 to 4; reordering changes what the service receives.
        /// </summary>
        SERVICESTART_BOOT,
        SERVICESTART_SYSTEM,
        SERVICESTART_AUTO,
        SERVICESTART_DEMAND,
        SERVICESTART_DISABLED,
    }

    public enum ServiceState
    {
        /// <summary>
        /// Numbering starts at 1; zero is not a defined state.
        /// </summary>
        SERVICESTATE_STOPPED = 1,
        SERVICESTATE_START_PENDING = 2,
        SERVICESTATE_STOP_PENDING = 3,
        SERVICESTATE_RUNNING = 4,
        SERVICESTATE_CONTINUE_PENDING = 5,
        SERVICESTATE_PAUSE_PENDING = 6,
        SERVICESTATE_PAUSED = 7,
    }

    public enum ServiceType
    {
        SERVICETYPE_KERNEL_DRIVER = 1,
        SERVICETYPE_FILE_SYSTEM_DRIVER = 2,
        SERVICETYPE_ADAPTER = 4,
        SERVICETYPE_RECOGNIZER_DRIVER = 8,
        /// <summary>
        /// Composite of KERNEL, FILE_SYSTEM and RECOGNIZER: 1 | 2 | 8 = 11; the ADAPTER bit is left
        /// out.
        /// </summary>
        SERVICETYPE_DRIVER = 11, // 0x0000000B
        SERVICETYPE_SERVICE_WIN32_OWN_PROCESS = 16, // 0x00000010
        SERVICETYPE_SERVICE_WIN32_SHARE_PROCESS = 32, // 0x00000020
        SERVICETYPE_WIN32 = SERVICETYPE_SERVICE_WIN32_OWN_PROCESS | SERVICETYPE_SERVICE_WIN32_SHARE_PROCESS, // 0x00000030
        SERVICETYPE_INTERACTIVE_PROCESS = 256, // 0x00000100
        /// <summary>
        /// Union of every single-type bit: 0x100 | 8 | 4 | 2 | 1 | 0x20 | 0x10 = 0x13F.
        /// </summary>
        SERVICETYPE_TYPE_ALL = SERVICETYPE_INTERACTIVE_PROCESS | SERVICETYPE_RECOGNIZER_DRIVER | SERVICETYPE_ADAPTER | SERVICETYPE_FILE_SYSTEM_DRIVER | SERVICETYPE_KERNEL_DRIVER | SERVICETYPE_SERVICE_WIN32_SHARE_PROCESS | SERVICETYPE_SERVICE_WIN32_OWN_PROCESS, // 0x0000013F
    }

    public enum WifiInterfaceState
    {
        /// <summary>
        /// Implicit values from zero; order must match the service.
        /// </summary>
        WIFIINTERFACESTATE_NOTREADY,
        WIFIINTERFACESTATE_CONNECTED,
        WIFIINTERFACESTATE_ADHOCNETWORKFORMED,
        WIFIINTERFACESTATE_DISCONNECTING,
        WIFIINTERFACESTATE_DISCONNECTED,
        WIFIINTERFACESTATE_ASSOCIATING,
        WIFIINTERFACESTATE_DISCOVERING,
        WIFIINTERFACESTATE_AUTHENTICATING,
    }

    public enum WirelessLinkMode
    {
        WIRELESSLINKMODE_STATION = 1,
        WIRELESSLINKMODE_IBSS_ADHOC_WFD = 2,
    }

    /// <summary>
    /// Dispatch-only event interface; the service calls these members by DispId, so the ids must
    /// stay as they are.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("6B1832AC-42B0-42CB-AF5F-68426D42B406")]
    public interface _INetworkManagerEvents
    {
        /// <summary>
        /// The interface type is passed as an int holding NetworkInterfaceType_Type flag bits.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void NetworkInterfaceConnected([In] [MarshalAs(UnmanagedType.BStr)] string bstrMACAddress, [In] int lNetworkInterfaceType, [In] bool bConnected);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void NetworkInfoChanged([In] [MarshalAs(UnmanagedType.BStr)] string bstrMACAddress);
    }
}
