/*
 * Small enums used by the UI code: PHY generation, window state, boot mode, interface type and VR
 * mode status.
 */
namespace UIUtils
{
    public enum PhyType
    {
        /// <summary>
        /// Values run from 0 to 7 with no gaps.
        /// </summary>
        UNDEFINED = 0,
        B = 1,
        A = 2,
        G = 3,
        N = 4,
        AC = 5,
        AX = 6,
        BE = 7
    }

    public enum UIStateMessage
    {
        /// <summary>
        /// States step by 10 from 10 to 50, so a raw 0 matches no member.
        /// </summary>
        Opened = 10,
        Minimized = 20,
        Maximized = 30,
        Hiding = 40,
        Closed = 50
    }

    public enum UI_BOOT_STATE
    {
        /// <summary>
        /// -1 marks an unset boot state, which leaves 0 for AUTO.
        /// </summary>
        NOT_SET = -1,
        AUTO = 0,
        MANUAL = 1,
        AUTO_MANUAL = 2
    }

    public enum SimpleInterfaceType
    {
        UNKNOWN = 0,
        ETHERNET = 1,
        WIFI = 2,
        WWAN = 3
    }

    public enum eVRMode_Status
    {
        /// <summary>
        /// Only the no-status value is negative; a default value of 0 reads as READY.
        /// </summary>
        eVRMODE_STATUS_NOSTATUS = -1,        //eVRMODE_STATE_NOSTATUS
        eVRMODE_STATUS_READY = 0,            //eVRMODE_STATE_READY
        eVRMODE_STATUS_NOSERVICE = 1,        //eVRMODE_STATE_NOSERVICE
        eVRMODE_STATUS_NETWORK_ISSUES = 2,   //eVRMODE_STATE_NETWORK_ISSUES
        eVRMODE_STATUS_NOSERVICE_NETWORK_ISSUES = 3,  //eVRMODE_STATE_NOSERVICE_NETWORK_ISSUES
        eVRMODE_STATUS_MOBILEHOTSPOT_ISSUES = 4,
    }
}
