// Stands in for the network service's network manager (MibeNo.INetworkManager) and its connection
// point for _INetworkManagerEvents: networks, adapters and access points come from the in-memory
// state in NetworkService.cs, and the events go to every advised sink when that state changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using MibeNo;

namespace NetworkServiceReplacement
{
    public class NetworkManager : ServiceObject, MibeNo.INetworkManager, IConnectionPointContainer, IConnectionPoint
    {
        public void GetAvailableAccessPointList(bool bRivetOnly, out string[] ppArraySSID, out string[] ppArrayBSSID, out int[] ppArrayChannel, out int[] ppArraySignalStrength, out int[] ppArrayAPBand, out int[] ppArrayPhysicalType, out int[] ppArrayBSSChannelUtilization, out string[] ppArrayDataRates, out int[] ppArrayHTChannelWidth, out int[] ppArrayHTShortGuardInterval, out int[] ppArrayHTMCS, out int[] ppArrayHTSpatialStreams, out int[] ppArrayHTMaxDataRate, out int[] ppArrayVHTChannelWidth, out int[] ppArrayVHTShortGuardInterval, out int[] ppArrayVHTSUMIMOBeamforming, out int[] ppArrayHEChannelWidth)
        {
            List<AccessPoint> list;
            lock (NetworkService.Lock)
            {
                list = S.AccessPoints.ToList();
            }
            ppArraySSID = list.Select(x => x.SSID).ToArray();
            ppArrayBSSID = list.Select(x => x.BSSID).ToArray();
            ppArrayChannel = list.Select(x => x.Channel).ToArray();
            ppArraySignalStrength = list.Select(x => x.SignalStrength).ToArray();
            ppArrayAPBand = list.Select(x => x.Band).ToArray();
            ppArrayPhysicalType = list.Select(x => x.PhysicalType).ToArray();
            ppArrayDataRates = list.Select(x => x.DataRates).ToArray();
            // No radio here reports load or HT/VHT/HE capabilities: 0 for each.
            ppArrayBSSChannelUtilization = ppArrayHTChannelWidth = ppArrayHTShortGuardInterval = ppArrayHTMCS = ppArrayHTSpatialStreams = ppArrayHTMaxDataRate =
                ppArrayVHTChannelWidth = ppArrayVHTShortGuardInterval = ppArrayVHTSUMIMOBeamforming = ppArrayHEChannelWidth = new int[list.Count];
        }

        public void GetConnectedAccessPointDetailsList(out string[] ppArrayProfileName, out string[] ppArrayBSSID, out string[] ppArraySSID, out int[] ppArrayNetworkInterfaceInfoID, out bool[] ppArraySecurityEnabled, out int[] ppArrayPhysicalType, out int[] ppArraySignalStrength, out int[] ppArrayTxRate, out int[] ppArrayRxRate, out int[] ppArrayFCSErrors, out int[] ppArrayDecryptErrors, out int[] ppArrayRetries, out int[] ppArrayTransmissionErrors, out int[] ppArrayPacketErrors)
        {
            List<Adapter> list;
            lock (NetworkService.Lock)
            {
                list = S.Adapters.Where(x => x.Wireless && x.Connected && (x.AccessPoint != null)).ToList();
            }
            ppArrayProfileName = list.Select(x => x.AccessPoint.SSID).ToArray();
            ppArrayBSSID = list.Select(x => x.AccessPoint.BSSID).ToArray();
            ppArraySSID = list.Select(x => x.AccessPoint.SSID).ToArray();
            ppArrayNetworkInterfaceInfoID = list.Select(x => x.ID).ToArray();
            ppArraySecurityEnabled = list.Select(x => true).ToArray();
            ppArrayPhysicalType = list.Select(x => x.AccessPoint.PhysicalType).ToArray();
            ppArraySignalStrength = list.Select(x => x.AccessPoint.SignalStrength).ToArray();
            ppArrayTxRate = ppArrayRxRate = list.Select(x => x.LinkSpeed / 1000000).ToArray();
            // No frames are counted here.
            ppArrayFCSErrors = ppArrayDecryptErrors = ppArrayRetries = ppArrayTransmissionErrors = ppArrayPacketErrors = new int[list.Count];
        }

        public void GetAvailableWifiNetworkInterfaceList(bool bRivetOnly, out string[] ppArrayName, out int[] ppArrayWifiInterfaceState)
        {
            List<Adapter> list;
            lock (NetworkService.Lock)
            {
                list = S.Adapters.Where(x => x.Wireless).ToList();
            }
            ppArrayName = list.Select(x => x.Name).ToArray();
            ppArrayWifiInterfaceState = list.Select(x => (int)(x.Connected ? WifiInterfaceState.WIFIINTERFACESTATE_CONNECTED : WifiInterfaceState.WIFIINTERFACESTATE_DISCONNECTED)).ToArray();
        }

        public void GetNetworkInfoList(out string[] ppArrayMACAddress, out string[] ppArrayName, out int[] ppArrayID, out bool[] ppArrayConnected, out string[] ppArrayIPV4Address, out string[] ppArrayIPV6Address, out long[] ppArrayBandwidthUp, out long[] ppArrayBandwidthDown, out long[] ppArrayTimeLastConnected)
        {
            List<Network> list;
            lock (NetworkService.Lock)
            {
                list = S.Networks.ToList();
            }
            ppArrayMACAddress = list.Select(x => x.MACAddress).ToArray();
            ppArrayName = list.Select(x => x.Name).ToArray();
            ppArrayID = list.Select(x => x.ID).ToArray();
            ppArrayConnected = list.Select(x => x.Adapter != null).ToArray();
            ppArrayIPV4Address = list.Select(x => x.Adapter?.IPV4Address ?? "").ToArray();
            ppArrayIPV6Address = list.Select(x => x.Adapter?.IPV6Address ?? "").ToArray();
            ppArrayBandwidthUp = list.Select(x => x.BandwidthUp).ToArray();
            ppArrayBandwidthDown = list.Select(x => x.BandwidthDown).ToArray();
            ppArrayTimeLastConnected = list.Select(x => x.TimeLastConnected).ToArray();
        }

        /// <summary>
        /// A disconnected adapter has ID -1 and network ID -1.
        /// </summary>
        public void GetNetworkInterfaceList(out string[] ppArrayMACAddress, out string[] ppArrayName, out int[] ppArrayID, out int[] ppArrayNetworkInfoID, out int[] ppArrayNetworkInterfaceType, out int[] ppArrayConnected)
        {
            List<Adapter> list;
            lock (NetworkService.Lock)
            {
                list = S.Adapters.ToList();
            }
            ppArrayMACAddress = list.Select(x => x.MACAddress).ToArray();
            ppArrayName = list.Select(x => x.Name).ToArray();
            ppArrayID = list.Select(x => x.Connected ? x.ID : -1).ToArray();
            ppArrayNetworkInfoID = list.Select(x => x.Network?.ID ?? -1).ToArray();
            ppArrayNetworkInterfaceType = list.Select(x => x.TypeCode).ToArray();
            ppArrayConnected = list.Select(x => x.Connected ? 1 : 0).ToArray();
        }

        public void GetNetworkInterfaceDetails(string strMACAddress, out string strName, out int iID, out int iNetworkInfoID, out int iNetworkInterfaceType, out int iConnected, out string strIPV4Address, out string strIPV6Address, out string strDefaultGateway, out string strSubnetMask, out int iLinkSpeedUp, out int iLinkSpeedDown, out int iWirelessLinkMode, out int iAPBand, out int iWirelessSignalStrength)
        {
            Adapter adapter;
            lock (NetworkService.Lock)
            {
                adapter = S.Adapters.Find(x => x.MACAddress == strMACAddress);
            }
            if (adapter == null)
            {
                throw new COMException("Unknown network interface " + strMACAddress, NetworkService.E_INVALIDARG);
            }
            strName = adapter.Name;
            iID = adapter.Connected ? adapter.ID : -1;
            iNetworkInfoID = adapter.Network?.ID ?? -1;
            iNetworkInterfaceType = adapter.TypeCode;
            iConnected = adapter.Connected ? 1 : 0;
            strIPV4Address = adapter.Connected ? adapter.IPV4Address : "";
            strIPV6Address = adapter.Connected ? adapter.IPV6Address : "";
            // The gateway is the first host of the adapter's /24.
            strDefaultGateway = adapter.Connected ? adapter.IPV4Address.Substring(0, adapter.IPV4Address.LastIndexOf('.')) + ".1" : "";
            strSubnetMask = adapter.Connected ? "255.255.255.0" : "";
            iLinkSpeedUp = iLinkSpeedDown = adapter.Connected ? adapter.LinkSpeed : 0;
            iWirelessLinkMode = adapter.Wireless ? (int)WirelessLinkMode.WIRELESSLINKMODE_STATION : 0;
            iAPBand = (adapter.Connected && adapter.AccessPoint != null) ? adapter.AccessPoint.Band : 0;
            iWirelessSignalStrength = (adapter.Connected && adapter.AccessPoint != null) ? adapter.AccessPoint.SignalStrength : 0;
        }

        public void SetNetworkLimits(string strMACAddress, long lBandwidthUp, long lBandwidthDown)
        {
            lock (NetworkService.Lock)
            {
                Network network = S.Networks.Find(x => x.MACAddress == strMACAddress);
                if (network == null)
                {
                    throw new COMException("Unknown network " + strMACAddress, NetworkService.E_INVALIDARG);
                }
                network.BandwidthUp = lBandwidthUp;
                network.BandwidthDown = lBandwidthDown;
                S.Save();
            }
            S.RaiseNetworkInfoChanged(strMACAddress);
        }

        public bool DoesAcessPointHaveAProfile(string strSSID)
        {
            lock (NetworkService.Lock)
            {
                return S.Profiles.Contains(strSSID);
            }
        }

        /// <summary>
        /// Moves the first wireless adapter onto the access point with this SSID (the first preferred
        /// BSSID among them, if any) and its network, which is new the first time.
        /// </summary>
        public void ConnectToAccessPoint(string strSSID, string[] pArrayPreferredBSSID, string strInterfaceGUID, bool bParameter1, bool bParameter2)
        {
            Adapter adapter;
            lock (NetworkService.Lock)
            {
                ServiceState s = S;
                List<AccessPoint> listAccessPoint = s.AccessPoints.Where(x => x.SSID == strSSID).ToList();
                AccessPoint accessPoint = listAccessPoint.Find(x => (pArrayPreferredBSSID ?? new string[0]).Contains(x.BSSID)) ?? listAccessPoint.FirstOrDefault();
                adapter = s.Adapters.Find(x => x.Wireless);
                if ((accessPoint == null) || (adapter == null))
                {
                    throw new COMException("Access point not in range: " + strSSID, NetworkService.E_INVALIDARG);
                }
                Network network = s.Networks.Find(x => x.Name == strSSID);
                if (network == null)
                {
                    network = new Network { ID = s.Networks.Max(x => x.ID) + 1, MACAddress = accessPoint.BSSID, Name = strSSID };
                    s.Networks.Add(network);
                }
                adapter.AccessPoint = accessPoint;
                adapter.Connect(network);
                s.Profiles.Add(strSSID);
            }
            S.RaiseNetworkInterfaceConnected(adapter, true);
        }

        public int MultiStationCount
        {
            get { return S.MultiStationCount; }
            set { S.MultiStationCount = value; }
        }

        /// <summary>
        /// Forgets the networks no adapter is on.
        /// </summary>
        public void ClearNetworkInfoAndInterfaceLists()
        {
            lock (NetworkService.Lock)
            {
                ServiceState s = S;
                s.Networks.RemoveAll(x => x.Adapter == null);
                s.Adapters.ForEach(x => x.LastNetwork = null);
            }
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            _ = S;
            // An interface ID other than _INetworkManagerEvents gives a null connection point and
            // no error in this stub, whereas a COM connection point container's
            // FindConnectionPoint fails with CONNECT_E_NOCONNECTION for an interface it does not
            // support.
            ppCP = (riid == typeof(_INetworkManagerEvents).GUID) ? this : null;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new COMException("Not implemented", NetworkService.E_NOTIMPL);
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(_INetworkManagerEvents).GUID;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = this;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (NetworkService.Lock)
            {
                ServiceState s = S;
                pdwCookie = s.NextCookie++;
                s.Sinks[pdwCookie] = (_INetworkManagerEvents)pUnkSink;
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (NetworkService.Lock)
            {
                if (!S.Sinks.Remove(dwCookie))
                {
                    throw new COMException("Not advised", NetworkService.E_INVALIDARG);
                }
            }
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new COMException("Not implemented", NetworkService.E_NOTIMPL);
        }
    }
}
