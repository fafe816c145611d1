using System;
using System.Collections.Generic;

namespace ZaldeLio
{
    /// <summary>
    /// The list getters return copies of the lists cached at the last refresh; the bool methods
    /// report success, and their out values are meaningful only when they return true.
    /// </summary>
    public interface INetworkManager
    {
        /// <summary>
        /// Raised on a background thread after the cached lists have been refreshed.
        /// </summary>
        event EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnected;

        List<INetworkInfo> GetNetworkInfoList();
        List<INetworkInfo> GetCurrentlyConnectedNetworkInfoList();
        List<INetworkInterfaceInfo> GetNetworkInterfaceInfoList();
        bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed);
        bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected);

        /// <summary>
        /// A network limit of -1 reads as the service default.
        /// </summary>
        bool GetCurrentUploadDownloadLimits(INetworkInfo networkInfo, out long lUploadLimit, out long lDownloadLimit);
        bool SetNetworkInfoLimits(INetworkInfo networkInfo);
        bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown);
    }
}
