using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Moved from ZaldeLio/src/MibeNo/IServiceManager.cs: the MibeNo types that only that copy
// declared. The types it repeats stay there, out of the build; each is built once, in this assembly.
namespace MibeNo
{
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
