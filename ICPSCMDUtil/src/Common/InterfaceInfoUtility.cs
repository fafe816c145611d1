using UIUtils;

namespace ICPSCMDUtil.Common
{
    public static class InterfaceInfoUtility
    {
        /// <summary>
        /// Turns the IANA interface type the connect service reports (IfaceInfo.ifType) into the
        /// type name the user gives on the command line: ETHERNET, WIFI, WWAN or UNKNOWN.
        /// </summary>
        public static string GetIfTypeDescription(int ifType)
        {
            switch (ifType)
            {
                case 6:     // ethernetCsmacd
                    return SimpleInterfaceType.ETHERNET.ToString();
                case 71:    // ieee80211
                    return SimpleInterfaceType.WIFI.ToString();
                case 243:   // wwanPP
                case 244:   // wwanPP2
                    return SimpleInterfaceType.WWAN.ToString();
                default:
                    return SimpleInterfaceType.UNKNOWN.ToString();
            }
        }
    }
}
