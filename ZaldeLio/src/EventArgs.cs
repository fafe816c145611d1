/*
 * Immutable event payloads: each constructor copies its arguments into get-only properties
 * carrying the service link state, an interface's connect change, or the MAC address of a network
 * whose info changed.
 */
using System;

namespace ZaldeLio
{
    /// <summary>
    /// ServiceConnection.SetConnected raises this only when the new state differs from the previous
    /// one.
    /// </summary>
    public class ServiceConnectionStateEventArgs : EventArgs
    {
        public ServiceConnectionStateEventArgs(bool bConnected)
        {
            Connected = bConnected;
        }

        public bool Connected { get; }
    }

    public class NetworkInterfaceConnectedEventArgs : EventArgs
    {
        public NetworkInterfaceConnectedEventArgs(string strID, INetworkInterfaceType networkInterfaceType, bool bConnected)
        {
            ID = strID;
            NetworkInterfaceType = networkInterfaceType;
            Connected = bConnected;
        }

        /// <summary>
        /// The MAC address of the interface.
        /// </summary>
        public string ID { get; }
        public INetworkInterfaceType NetworkInterfaceType { get; }
        public bool Connected { get; }
    }

    public class NetworkInfoChangedEventArgs : EventArgs
    {
        public NetworkInfoChangedEventArgs(string strMACAddress)
        {
            MACAddress = strMACAddress;
        }

        public string MACAddress { get; }
    }
}
