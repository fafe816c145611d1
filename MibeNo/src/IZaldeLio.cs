/*
 * Declares COM interop definitions for calling a background networking service from managed code.
 * The service covers quality scores for network interfaces and access points, diagnostics and the
 * Win32 service list, speed tests, and multi-interface routing managers, along with integer enums
 * for the values these calls carry. Lists go across as parallel SAFEARRAYs, with BSTR for strings
 * and VT_I4 for 32-bit integers; for example, a MAC address array travels beside its score array.
 * The manager coclass returns a routing manager as a plain dispatch object selected by an integer
 * type, and the Type1 and Type2 coclasses describe two routing shapes. Enum-valued settings are
 * exposed as int properties, so callers cast in both directions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MibeNo
{
    /// <summary>
    /// The main global list of access point quality scores in the service
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [Guid("F8C2AFB9-7B7A-4869-876A-59AFA1F072A8")]
    public interface IScoringManager
    {
        /// <summary> Remove all interface scores and access point scores from the service </summary>
        [DispId(1)]
        void Clear();

        /// <summary>
        /// Both arrays are filled by the service and handed back; index i of the MAC address array
        /// belongs with index i of the score array.
        /// </summary>
        [DispId(2)]
        void GetInterfaceScores(
            [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayNetworkInterfaceMACAddress,
            [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayScore);

        /// <summary>
        /// The marshaller converts each managed array into a SAFEARRAY of BSTR or VT_I4, so the
        /// addresses and scores must be given in matching order.
        /// </summary>
        [DispId(3)]
        void SetInterfaceScores(
            [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] pArrayNetworkInterfaceMACAddress,
            [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArrayScore);

        /// <summary>
        /// Has the same two-array shape as GetInterfaceScores, but entries are keyed by BSSID
        /// strings instead of interface MAC addresses.
        /// </summary>
        [DispId(4)]
        void GetAccessPointScores(
            [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayBSSID,
            [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayScore);

        [DispId(5)]
        void SetAccessPointScores(
            [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] pArrayBSSID,
            [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArrayScore);
    }

    /// <summary>
    /// These interfaces use ComImport without an InterfaceType attribute, so they are dual and are
    /// called through the vtable. Member order therefore sets the native slots after IDispatch, and
    /// reordering or inserting members would call the wrong method even though the DispIds are
    /// unchanged.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [Guid("5365AA5B-1680-42ED-8EF5-69BA221BBDD6")]
    public interface IServiceManager
    {
        /// <summary>
        /// FHidden hides this member from type library browsers. It passes three integers and a
        /// string through unchanged, and its results come back as an array of strings.
        /// </summary>
        [DispId(1)]
        [TypeLibFunc(TypeLibFuncFlags.FHidden)]
        void Diagnostics([In] int lAction, [In] int lParameter1, [In] int lParameter2, [In, MarshalAs(UnmanagedType.BStr)] string bstrParameter3, [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayDiagnosticResults);

        /// <summary>
        /// The property is read-only, and its getter repeats the property's DispId 2.
        /// </summary>
        [DispId(2)]
        int DriverState { [DispId(2)] get; }

        /// <summary>
        /// bOnlyActive is passed straight through as a filter. The five out arrays are parallel,
        /// giving each service's name, display name, description, integer type and integer state at
        /// the same index.
        /// </summary>
        [DispId(3)]
        void GetWin32ServiceList([In] bool bOnlyActive,
            [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayName,
            [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayDisplayName,
            [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayDescription,
            [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayServiceType,
            [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayServiceState);
    }

    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    [Guid("C99F5736-E845-475E-BDF2-FEDC26D75B21")]
    public interface ISpeedTestManager
    {
        /// <summary>
        /// Every detail for the server at lServerIndex comes back as a BSTR, including distance and
        /// latency, so callers must parse those strings to do arithmetic on them.
        /// </summary>
        [DispId(1)]
        void GetServerDetails(
            [In] int lServerIndex,
            [Out, MarshalAs(UnmanagedType.BStr)] out string pbstrTargetHostName,
            [Out, MarshalAs(UnmanagedType.BStr)] out string pbstrHostedBy,
            [Out, MarshalAs(UnmanagedType.BStr)] out string pbstrServerLocation,
            [Out, MarshalAs(UnmanagedType.BStr)] out string pbstrDistance,
            [Out, MarshalAs(UnmanagedType.BStr)] out string pbstrLatency);

        /// <summary>
        /// The bandwidth result is a 64-bit out value.
        /// </summary>
        [DispId(2)]
        void RunUploadTest(
            [In] int lNetworkInfoID,
            [Out] out long pi64BandwidthUp
        );

        [DispId(3)]
        void RunDownloadTest(
            [In] int lNetworkInfoID,
            [Out] out long pi64BandwidthDown
        );

        [DispId(4)]
        bool IsRunning { [DispId(4)] get; }

        [DispId(5)]
        void Cancel();
    };


    /// <summary>
    /// FCanCreate plus ComImport means that calling new on this class activates the COM object for
    /// this CLSID. Its extern InternalCall members have no managed bodies; the runtime forwards
    /// each call to the COM object.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("FC518B3D-9422-4FC4-B143-40E4F137CF56")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MultiInterfaceManagerClass : IMultiInterfaceManager, MultiInterfaceManager
    {
        /// <summary>
        /// The result is typed only as an object marshalled from IDispatch, so callers cast it to
        /// the interface they need, such as those implemented by the Type1 and Type2 classes.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object GetMultiInterfaceRoutingManager([In] int lMultiInterfaceRoutingManagerType);

        /// <summary>
        /// This property takes a plain int, so set it with a cast such as
        /// (int)MultiInterfaceMode.MULTIINTERFACEMODE_ON, which is 1. A property and an enum share
        /// this name, so the compiler resolves MultiInterfaceMode by context.
        /// </summary>
        public virtual extern int MultiInterfaceMode { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        public virtual extern int MultiInterfaceSmartRedirectionMode { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Takes the integer values of MultiInterfacePriorityMappingMode, for example 0x20.
        /// </summary>
        public virtual extern int MultiInterfacePriorityMappingMode { [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] set; }
        /// <summary>
        /// Has only a getter, so this value can be read but never assigned from managed code.
        /// </summary>
        public virtual extern int MultiInterfaceRoutingManagerType { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }


    public enum MultiInterfaceMode
    {
        MULTIINTERFACEMODE_OFF = 0x00,
        MULTIINTERFACEMODE_ON = 0x01
    }

    public enum MultiInterfaceSmartRedirectionMode
    {
        MULTIINTERFACESMARTREDIRECTIONMODE_OFF = 0x00,
        MULTIINTERFACESMARTREDIRECTIONMODE_ON = 0x01
    }

    /// <summary>
    /// Each _MAX member is its base value with bit 0x100 set. AUTO_LEGACY_MAX 0x110 is 0x10 |
    /// 0x100, and AUTO_EXTERNAL_MAX 0x120 is 0x20 | 0x100, so value &amp; 0xF0 gives 0x10 or 0x20
    /// with or without that bit.
    /// </summary>
    public enum MultiInterfacePriorityMappingMode
    {
        MULTIINTERFACEPRIORITYMAPPINGMODE_MANUAL = 0x00,
        MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_LEGACY = 0x10,
        MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_EXTERNAL = 0x20,
        MULTIINTERFACEPRIORITYMAPPINGMODE_MAX = 0x00000100,
        MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_EXTERNAL_MAX = 0x00000120,
        MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_LEGACY_MAX = 0x00000110
    }

    public enum NetworkInterfaceState
    {
        NETWORKINTERFACESTATE_DISCONNECTED = 0x00,
        NETWORKINTERFACESTATE_CONNECTED = 0x01
    }

    public enum NetworkInterfaceType_Mask
    {
        /// <summary>
        /// As an int, ~0xFF is -256 (0xFFFFFF00), so an AND with it clears the low byte; for
        /// example, 0x1234 &amp; ~0xFF = 0x1200.
        /// </summary>
        NETWORKINTERFACETYPE_MASK_TYPE = ~0xFF,
        /// <summary>
        /// An AND with this mask keeps only the low byte, so 0x1234 &amp; 0xFF = 0x34. The
        /// NetworkInterfaceType_Device values, 0x00 through 0x10, all fit in this range.
        /// </summary>
        NETWORKINTERFACETYPE_MASK_DEVICE = 0xFF
    }

    /// <summary>
    /// These are single-bit flags that can be ORed together, with UNKNOWN at 0 standing for no bit.
    /// From LTE at 0x10, each later flag is LTE shifted left, so PPP is 0x20, 2_4GHZ is 0x40, 5GHZ
    /// is 0x80 and 6GHZ is 0x100.
    /// </summary>
    public enum NetworkInterfaceType_Type
    {
        NETWORKINTERFACETYPE_TYPE_UNKNOWN = 0x00,
        NETWORKINTERFACETYPE_TYPE_WIRED = 0x01,
        NETWORKINTERFACETYPE_TYPE_WIRELESS = 0x02,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC = 0x04,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD = 0x08,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE = 0x10,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_PPP = (NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE << 1),
        NETWORKINTERFACETYPE_TYPE_WIRELESS_2_4GHZ = (NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE << 2),
        NETWORKINTERFACETYPE_TYPE_WIRELESS_5GHZ = (NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE << 3),
        NETWORKINTERFACETYPE_TYPE_WIRELESS_6GHZ = (NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE << 4),
        /// <summary>
        /// The three UNUSED members take bits 0x200, 0x400 and 0x800, which keeps SECONDARY at the
        /// next bit up.
        /// </summary>
        NETWORKINTERFACETYPE_TYPE_UNUSED1 = (NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE << 5),
        NETWORKINTERFACETYPE_TYPE_UNUSED2 = (NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE << 6),
        NETWORKINTERFACETYPE_TYPE_UNUSED3 = (NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE << 7),
        /// <summary>
        /// 0x10 &lt;&lt; 8 = 0x1000, a bit above every other flag in this enum.
        /// </summary>
        NETWORKINTERFACETYPE_TYPE_SECONDARY = (NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE << 8),
        /// <summary>
        /// Each _2 member adds the SECONDARY bit to a base type; for example, WIRELESS_2 is 0x02 |
        /// 0x1000 = 0x1002. Test (value &amp; 0x1000) != 0 to find this bit, and clear it to
        /// recover the base type.
        /// </summary>
        NETWORKINTERFACETYPE_TYPE_WIRELESS_2 = NETWORKINTERFACETYPE_TYPE_WIRELESS | NETWORKINTERFACETYPE_TYPE_SECONDARY,
        NETWORKINTERFACETYPE_TYPE_WIRED_2 = NETWORKINTERFACETYPE_TYPE_WIRED | NETWORKINTERFACETYPE_TYPE_SECONDARY,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC_2 = NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC | NETWORKINTERFACETYPE_TYPE_SECONDARY,
        NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD_2 = NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD | NETWORKINTERFACETYPE_TYPE_SECONDARY
    }

    /// <summary>
    /// These are sequential small integers rather than flags, so compare them with == instead of
    /// testing bits.
    /// </summary>
    public enum NetworkInterfaceType_Device
    {
        NETWORKINTERFACETYPE_DEVICE_UNKNOWN = 0x00,
        NETWORKINTERFACETYPE_DEVICE_E2200 = 0x01,
        NETWORKINTERFACETYPE_DEVICE_E2400 = 0x02,
        NETWORKINTERFACETYPE_DEVICE_E2500 = 0x03,
        NETWORKINTERFACETYPE_DEVICE_E2600 = 0x04,
        NETWORKINTERFACETYPE_DEVICE_E3000 = 0x05,
        NETWORKINTERFACETYPE_DEVICE_E3000U = 0x06,
        NETWORKINTERFACETYPE_DEVICE_E3100 = 0x07,
        NETWORKINTERFACETYPE_DEVICE_E3100U = 0x08,
        NETWORKINTERFACETYPE_DEVICE_E3100G = 0x09,
        NETWORKINTERFACETYPE_DEVICE_1525 = 0x0A,
        NETWORKINTERFACETYPE_DEVICE_1535 = 0x0B,
        NETWORKINTERFACETYPE_DEVICE_1550 = 0x0C,
        NETWORKINTERFACETYPE_DEVICE_1650 = 0x0D,
        NETWORKINTERFACETYPE_DEVICE_AX500 = 0x0E,
        NETWORKINTERFACETYPE_DEVICE_AQUAN_5GIG = 0x0F,
        NETWORKINTERFACETYPE_DEVICE_AQUAN_10GIG = 0x10
    }


    /// <summary>
    /// Holds a single priority table with no type key, which is why Clear takes no arguments.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("E422B429-D8A8-464E-B63A-31D9BFF8E782")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MultiInterfaceRoutingManagerType1Class : IMultiInterfaceRoutingManagerType1, MultiInterfaceRoutingManagerType1
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Clear();
        /// <summary>
        /// bActive is passed through unchanged. The three out arrays are parallel, giving priority,
        /// interface type and MAC address at each index.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetPriorityRouting([In] bool bActive, [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArraylPriority, [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceType, [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayNetworkInterfaceMACAddress);
        /// <summary>
        /// Takes the same three parallel arrays in the same order that GetPriorityRouting returns
        /// them, so one call's output can be edited and passed back.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetPriorityRouting([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArraylPriority, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArrayNetworkInterfaceType, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] pArrayNetworkInterfaceMACAddress);
    }

    /// <summary>
    /// Unlike Type1, every member except GetTypes takes a bstrType string that selects which table
    /// the call acts on.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("8B59E224-0FC6-4643-A378-39F1B934D63D")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MultiInterfaceRoutingManagerType2Class : IMultiInterfaceRoutingManagerType2, MultiInterfaceRoutingManagerType2
    {
        /// <summary>
        /// Lists the type strings the service reports, which can then be passed as bstrType to the
        /// other members.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetTypes([Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayTypes);
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Clear([In, MarshalAs(UnmanagedType.BStr)] string bstrType);
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetPriorityRouting([In] bool bActive, [In, MarshalAs(UnmanagedType.BStr)] string bstrType, [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArraylPriority, [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceType, [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] ppArrayNetworkInterfaceMACAddress);
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetPriorityRouting([In, MarshalAs(UnmanagedType.BStr)] string bstrType, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArraylPriority, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArrayNetworkInterfaceType, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] string[] pArrayNetworkInterfaceMACAddress);
        /// <summary>
        /// Returns the interface order for one bstrType as an array of integers.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetTypeOrder([In, MarshalAs(UnmanagedType.BStr)] string bstrType, [Out, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] out int[] ppArrayNetworkInterfaceType);
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetTypeOrder([In, MarshalAs(UnmanagedType.BStr)] string bstrType, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_I4)] int[] pArrayNetworkInterfaceType);
        /// <summary>
        /// Returns the minimum for the given bstrType as an int; SetSignalStrengthMinimum writes it
        /// back as newVal.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int GetSignalStrengthMinimum([In, MarshalAs(UnmanagedType.BStr)] string bstrType);
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetSignalStrengthMinimum([In, MarshalAs(UnmanagedType.BStr)] string bstrType, [In] int newVal);
    }
}
