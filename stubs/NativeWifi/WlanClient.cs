// Stand-in for the outside managed Wi-Fi wrapper's WlanClient (NativeWifi), which drives the
// Windows WLAN API and through it the Wi-Fi radio. There is no radio here: no interface is ever
// found, so an interface has no PHYs and no profiles, and every connect finishes at once as failed.
using System;
using System.Collections.Generic;

namespace NativeWifi
{
    public class WlanClient
    {
        /// <summary>
        /// ERROR_NOT_FOUND: the reason given for a connect on an interface that is not there.
        /// </summary>
        private const uint ERROR_NOT_FOUND = 1168;

        /// <summary>
        /// Interface GUID to (SSID to profile name), refilled by RefreshProfilesForInterface.
        /// </summary>
        public static Dictionary<Guid, Dictionary<string, string>> _dictionaryGuid2dictionarySSID2ProfileName = new Dictionary<Guid, Dictionary<string, string>>();

        private bool _lastConnectFinished = false;
        private bool _lastConnectFailed = false;
        private uint _lastReasonCode = 0;

        public void WlanGetInterfaceCapability(Guid interfaceGuid, ref WLAN_INTERFACE_CAPABILITY capability)
        {
            capability.dwNumberOfSupportedPhys = 0;
            capability.dot11PhyTypes = new uint[0];
        }

        public void RefreshProfilesForInterface(Guid interfaceGuid)
        {
            // No interface, so no profiles: the entry for it is dropped.
            _dictionaryGuid2dictionarySSID2ProfileName.Remove(interfaceGuid);
        }

        public void WifiConnect(Guid interfaceGuid, WLAN_CONNECTION_MODE mode, DOT11_BSS_TYPE bssType, string bssid, string bssidAlternative, string profileNameOrXml)
        {
            _lastConnectFinished = true;
            _lastConnectFailed = true;
            _lastReasonCode = ERROR_NOT_FOUND;
        }

        public bool HasLastConnectFinished()
        {
            return _lastConnectFinished;
        }

        public bool HasLastConnectFailed()
        {
            return _lastConnectFailed;
        }

        public uint GetLastNotificationReasonCode()
        {
            return _lastReasonCode;
        }
    }
}
