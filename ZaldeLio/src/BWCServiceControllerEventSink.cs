/*
 * Implements the MibeNo._INetworkManagerEvents callbacks by forwarding each one to a matching
 * delegate field, wrapping the raw arguments in event-args objects with this sink as sender.
 */
using System;

namespace ZaldeLio
{
	internal class BWCServiceControllerEventSink : MibeNo._INetworkManagerEvents
	{
		internal EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnectedEventHandler;

		internal EventHandler<NetworkInfoChangedEventArgs> NetworkInfoChangedEventHandler;

		/// <summary>
		/// The interface type arrives as a plain int and is wrapped in a NetworkInterfaceType;
		/// nothing is raised while no handler is assigned.
		/// </summary>
		void MibeNo._INetworkManagerEvents.NetworkInterfaceConnected(string strID, int iNetworkInterfaceType, bool bConnected)
		{
			if (NetworkInterfaceConnectedEventHandler != null)
			{
				NetworkInterfaceConnectedEventHandler(this, new NetworkInterfaceConnectedEventArgs(strID, new NetworkInterfaceType(iNetworkInterfaceType), bConnected));
			}
		}

		/// <summary>
		/// Only the MAC address string is passed on.
		/// </summary>
		void MibeNo._INetworkManagerEvents.NetworkInfoChanged(string strMACAddress)
		{
			if (NetworkInfoChangedEventHandler != null)
			{
				NetworkInfoChangedEventHandler(this, new NetworkInfoChangedEventArgs(strMACAddress));
			}
		}
	}
}
