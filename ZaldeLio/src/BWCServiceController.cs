using System;
using System.Collections.Generic;
using System.Linq;

namespace ZaldeLio
{
    /// <summary>
    /// Static bridge to the out-of-process network service over COM. All state is static, so there
    /// is one connection per process. Most public calls have a private overload that does the raw
    /// COM call and an internal overload that catches any exception, pings the service, reconnects
    /// and retries exactly once.
    /// </summary>
    class BWCServiceController
    {
        /// <summary>
        /// Default per-network bandwidth limits, read from the service on every cache refresh. -1
        /// means no default was obtained; Initialize resets both to -1 before connecting.
        /// </summary>
        static long _lDefaultBandwidthUpLimit;
        /// <summary>
        /// GetDefaultNetworkInterfaceLimits writes both fields through its out parameters during
        /// every cache refresh, and GetCurrentUploadDownloadLimits reads them. No lock guards
        /// either field, and each read first resets them to -1. A reader that runs while a refresh
        /// is in progress can therefore get -1 for a moment, even after real defaults were read
        /// before.
        /// </summary>
        static long _lDefaultBandwidthDownLimit;

        /// <summary>
        /// Raised on the thread that ServiceConnection reports from; this class only forwards it
        /// and does not marshal it to another thread.
        /// </summary>
        internal static event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState;
        /// <summary>
        /// Raised on a new background thread, after the cached lists have been refreshed, so
        /// handlers see up-to-date data.
        /// </summary>
        internal static event EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnected;
        /// <summary>
        /// Raised on a new background thread, after the cached lists have been refreshed, so
        /// handlers see up-to-date data.
        /// </summary>
        internal static event EventHandler<NetworkInfoChangedEventArgs> NetworkInfoChanged;

        /// <summary>
        /// Connects without subscribing to connection state changes. Use Initialize to also forward
        /// ServiceConnectionChangedState.
        /// </summary>
        internal static bool InitializeConnection()
        {
            // Returns ServiceConnection's own result unchanged. No handler is attached here, so
            // state changes raised during this connect reach ServiceConnectionChangedState only if
            // Initialize attached the forwarding handler at some earlier point.
            return ServiceConnection.ReConnectToService();
        }

        internal static void CleanupConnection()
        {
            // Only the COM references and the event sink are dropped. Unlike Shutdown, this leaves
            // the forwarding handler subscribed to ServiceConnection and does not call
            // ServiceConnection.Shutdown. Any state change ServiceConnection raises later is
            // therefore still forwarded to this class's subscribers.
            ReleaseServiceConnection();
        }

        /// <summary>
        /// Drops every COM reference and marks the service disconnected. The event sink is
        /// unadvised first, because that step needs _pINetworkManager and would be skipped once it
        /// is null. The cached lists are left as they are.
        /// </summary>
        internal static void ReleaseServiceConnection()
        {
            ReleaseServiceEventListener();

            // Once these fields are null, most private methods take their null branch and return
            // false without throwing, so their retry wrappers see a plain failure and never ping
            // or reconnect. The two group-boost action-list getters are the exception: they call
            // _pIGroupBoostManager without a check, so they throw, and their wrappers do go on to
            // ping and reconnect.
            _pIBandwidthControlManager = null;
            _pIFactoryManager = null;
            _pIRulesManager = null;
            _pICategoriesManager = null;
            _pINetworkManager = null;
            _pIConfigurationManager = null;
            _pISpeedTestManager = null;
            _pIServiceManager = null;
            _pIConfigurationFileManager = null;
            _pIMultiInterfaceManager = null;
            _pIMultiInterfaceRoutingManagerType1 = null;
            _pIMultiInterfaceRoutingManagerType2 = null;
            _pIActivityManager = null;
            _pIGroupBoostManager = null;
            _pIScoringManager = null;
            _pIExternalStateManager = null;

            // ServiceConnected() returns this flag as it is. From here on it reports false until a
            // later ConnectToService passes its full manager check, whatever state
            // ServiceConnection itself tracks.
            _bServiceConnected = false;
        }

        /// <summary>
        /// Called by the COM event sink. The refresh runs on its own thread so the callback returns
        /// to the service at once and does not make more COM calls inside the notification. Threads
        /// are not pooled, so a burst of events starts one thread per event, and these refreshes
        /// can overlap one another.
        /// </summary>
        static void NetworkInterfaceConnectedCallback(object sender, NetworkInterfaceConnectedEventArgs networkInterfaceConnectedEventArgs)
        {
            // The refresh comes before the event, so subscribers never read cache data older than
            // the change they are told about.
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                // This calls the retry overload, so a refresh that throws on a dead service can
                // start a reconnect from this thread. Exceptions thrown by the refresh itself are
                // caught inside that overload.
                RefreshCachedData(true);
                // The class is static, so null is passed as the sender. Handlers must take
                // everything they need from the event arguments, which are the same object the
                // sink passed to this callback.
                NetworkInterfaceConnected?.Invoke(null, networkInterfaceConnectedEventArgs);
            });
            // A Thread created this way is a foreground thread unless IsBackground is set. A
            // refresh that is still running when the application exits therefore keeps the process
            // alive until the refresh finishes.
            thread.Start();
        }

        /// <summary>
        /// Same pattern as NetworkInterfaceConnectedCallback: refresh off the callback thread, then
        /// forward the event.
        /// </summary>
        static void NetworkInfoChangedCallback(object sender, NetworkInfoChangedEventArgs networkInfoChangedEventArgs)
        {
            System.Threading.Thread thread = new System.Threading.Thread(() =>
            {
                // The refresh result is ignored and the event is raised either way. When the
                // refresh failed, handlers read caches that can still hold data from before the
                // change they are told about. The return value of the refresh is the only sign of
                // that failure.
                RefreshCachedData(true);
                NetworkInfoChanged?.Invoke(null, networkInfoChangedEventArgs);
            });
            // Threading is the same as in NetworkInterfaceConnectedCallback: each event gets one
            // new foreground thread, and its refresh can run at the same time as a refresh started
            // by the other callback.
            thread.Start();
        }

        /// <summary>
        /// Subscribes before connecting so the state change raised by the first connect is
        /// forwarded. The handler is removed first, so calling this again does not add it twice.
        /// </summary>
        static bool InitializeService()
        {
            ServiceConnection.ServiceConnectionChangedState -= ServiceConnectionChangedStateCallback;
            ServiceConnection.ServiceConnectionChangedState += ServiceConnectionChangedStateCallback;
            // The subscription made above stays in place even when this first attempt fails.
            // Reconnects that ServiceConnection performs later are still forwarded to this class's
            // subscribers.
            return ServiceConnection.ReConnectToService();
        }

        /// <summary>
        /// The -1 defaults stand until a cache refresh reads real values from the configuration
        /// manager.
        /// </summary>
        internal static bool Initialize()
        {
            _lDefaultBandwidthUpLimit = -1;
            _lDefaultBandwidthDownLimit = -1;
            // If no refresh reads real defaults after this, GetCurrentUploadDownloadLimits returns
            // -1 for every network whose own limit is also -1.
            return InitializeService();
        }

        /// <summary>
        /// Unsubscribes before shutting the connection down, so the state change raised by the
        /// shutdown is not forwarded.
        /// </summary>
        internal static void Shutdown()
        {
            ServiceConnection.ServiceConnectionChangedState -= ServiceConnectionChangedStateCallback;
            ServiceConnection.Shutdown();
        }

        /// <summary>
        /// Reads the flag without a lock. A ConnectToService or ReleaseServiceConnection on another
        /// thread can change it right after this returns, so callers should treat the result as a
        /// snapshot.
        /// </summary>
        internal static bool ServiceConnected()
        {
            return _bServiceConnected;
        }

        internal static bool ServiceVersionMismatch()
        {
            return _bServiceVersionMismatch;
        }

        /// <summary>
        /// Always returns true. Both values stay 0 until UpdateServiceVersion has read them from
        /// the service at least once.
        /// </summary>
        internal static bool GetVersion(out int iVersionMajor, out int iVersionMinor)
        {
            iVersionMajor = _iServerCOMAPIVersionMajor;
            iVersionMinor = _iServerCOMAPIVersionMinor;
            return true;
        }

        /// <summary>
        /// Used by every retry wrapper to tell a dead service from a failed call. Any exception,
        /// including a disconnected RPC server, counts as "not alive". A null manager also returns
        /// false, and a wrapper then reconnects.
        /// </summary>
        internal static bool PingService()
        {
            bool bSuccess = false;
            if (_pIBandwidthControlManager != null)
            {
                try
                {
                    // Ping's own result is passed on as it is. A service that answers but returns
                    // false is treated the same as one that is gone, so the retry wrappers go on
                    // to call ReConnectToService.
                    bSuccess = _pIBandwidthControlManager.Ping();
                }
                catch (Exception)
                {
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Undoes SetServiceEventListener. Failures while unadvising are swallowed, because this
        /// also runs after the service has died and the connection point can no longer be reached.
        /// The cookie and sink are cleared whatever happens, so a later SetServiceEventListener can
        /// advise again.
        /// </summary>
        internal static void ReleaseServiceEventListener()
        {
            // All three must be set. A cookie of 0 means nothing was advised, and there is nothing
            // to unadvise.
            if (_pINetworkManager != null &&
                _pBWCServiceControllerEventSink != null &&
                _cookie_BWCServiceControllerEventSink != 0)
            {
                // The as-cast gives null instead of throwing when the runtime callable wrapper
                // does not expose IConnectionPointContainer. In that case nothing is unadvised,
                // but the cookie and sink are still cleared after this block.
                var icpc = _pINetworkManager as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
                if (icpc != null)
                {
                    // The connection point is located by the GUID of the outgoing event interface,
                    // the same one used when advising.
                    Guid guid = typeof(MibeNo._INetworkManagerEvents).GUID;
                    System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
                    try
                    {
                        // FindConnectionPoint and Unadvise both run inside this try. A failure in
                        // either only skips the unadvise and never stops the cleanup that follows
                        // the outer if-block.
                        icpc.FindConnectionPoint(ref guid, out pCP);
                        if (pCP != null)
                        {
                            pCP.Unadvise(_cookie_BWCServiceControllerEventSink);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Cleared even when Unadvise failed or was skipped. The old registration cannot be
            // used after a reconnect, and a non-zero cookie would block SetServiceEventListener.
            _cookie_BWCServiceControllerEventSink = 0;
            try
            {
                // The null check matters because ReleaseServiceConnection calls this method
                // whether or not SetServiceEventListener ever created a sink. With no sink, only
                // the cookie reset above takes effect.
                if (_pBWCServiceControllerEventSink != null)
                {
                    // Handlers are detached before the sink reference is dropped, so a late
                    // callback on the old sink cannot reach this class.
                    _pBWCServiceControllerEventSink.NetworkInterfaceConnectedEventHandler -= NetworkInterfaceConnectedCallback;
                    _pBWCServiceControllerEventSink.NetworkInfoChangedEventHandler -= NetworkInfoChangedCallback;
                    // Once the sink is null and the cookie is 0, the guard in
                    // SetServiceEventListener passes again, provided _pINetworkManager is set when
                    // that method runs.
                    _pBWCServiceControllerEventSink = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Registers a sink for the network manager's outgoing events. The guard makes this a no-op
        /// while a sink is still registered, so a second advise does not happen. Unlike
        /// ReleaseServiceEventListener, exceptions here are not caught; they reach
        /// ConnectToService's catch.
        /// </summary>
        internal static void SetServiceEventListener()
        {
            if (_pINetworkManager != null &&
                _pBWCServiceControllerEventSink == null &&
                _cookie_BWCServiceControllerEventSink == 0)
            {
                // When the network manager is not a connection point container, no sink is created
                // and the cookie stays 0. Events are then never delivered, and ConnectToService
                // still reports success because its manager check does not look at the listener.
                var icpc = _pINetworkManager as System.Runtime.InteropServices.ComTypes.IConnectionPointContainer;
                if (icpc != null)
                {
                    System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
                    Guid guid = typeof(MibeNo._INetworkManagerEvents).GUID;
                    // An exception at this point happens before the sink is created, so the sink
                    // field stays null and a later call can try to advise again. Inside
                    // ConnectToService the exception is caught after the success result has
                    // already been decided.
                    icpc.FindConnectionPoint(ref guid, out pCP);
                    if (pCP != null)
                    {
                        // The handlers are attached before Advise, so an event the service fires
                        // right after Advise is not lost.
                        _pBWCServiceControllerEventSink = new BWCServiceControllerEventSink();
                        // No -= precedes these lines. Each handler is still attached only once,
                        // because the sink was created on the line above and starts with no
                        // handlers.
                        _pBWCServiceControllerEventSink.NetworkInterfaceConnectedEventHandler += NetworkInterfaceConnectedCallback;
                        _pBWCServiceControllerEventSink.NetworkInfoChangedEventHandler += NetworkInfoChangedCallback;

                        // The cookie returned here is what ReleaseServiceEventListener must pass
                        // to Unadvise.
                        pCP.Advise(_pBWCServiceControllerEventSink, out _cookie_BWCServiceControllerEventSink);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds all cached lists from the service. The order matters: the network list is built
        /// first, because the interface-to-network map only links interface entries to network IDs
        /// that appear in it. The detailed lists are built last, from the interface list refreshed
        /// just before. The return value reflects only the last step that ran, so an earlier
        /// failure can be reported as success.
        /// </summary>
        static bool RefreshCachedData()
        {
            // GetDefaultNetworkInterfaceLimits is called below through its private overload. If
            // the configuration manager throws, the exception leaves this method before any list
            // is touched and reaches the RefreshCachedData wrapper. The call's out arguments are
            // the static default fields themselves: they are set to -1 first and then take the
            // values the service reports.
            bool bRetVal = false;
            // The return value is ignored. When the configuration manager is missing, both
            // defaults become -1.
            GetDefaultNetworkInterfaceLimits(out _lDefaultBandwidthUpLimit, out _lDefaultBandwidthDownLimit);

            // Local ID lookup that bridges the network list and the interface list. Built under
            // the network list lock and read later without it.
            var networkInfoIDToNetworkInfo = new Dictionary<int, INetworkInfo>();
            // The network list is written through the wrapper's out parameter, which is the field
            // itself. The field is swapped for an empty list and then filled in place, and holding
            // this lock the whole time stops GetNetworkInfoList from copying it half built.
            // Because the wrapper is used here, a COM failure is caught there, may lead to a
            // reconnect, and leaves the field as an empty list.
            lock (_oLockListNetworkInfo)
            {
                // update _listNetworkInfo
                bRetVal = GetNetworkInfoList(out _listNetworkInfo, true);
                // In this block the lock order is the network list, then its connected list. When
                // the fetch fails, the connected list is not cleared and can keep networks from
                // the previous refresh while _listNetworkInfo is empty.
                if (bRetVal && (_listNetworkInfo != null))
                {
                    // update currently connected network info list
                    lock (_oLockListNetworkInfoCurrentlyConnected)
                    {
                        // The list is cleared and refilled while both locks are held, so
                        // GetCurrentlyConnectedNetworkInfoList never returns a half-rebuilt list.
                        _listNetworkInfoCurrentlyConnected.Clear();
                        // UpdateNetworkInfoList_DisplayName has already sorted _listNetworkInfo
                        // connected-first, so the connected list comes out in that same order.
                        foreach (INetworkInfo networkInfo in _listNetworkInfo)
                        {
                            // -1 is treated as "no ID", so such networks cannot be the target of
                            // an interface-to-network mapping.
                            if (networkInfo.ID != -1)
                            {
                                // This is an indexer assignment, so two networks with the same ID
                                // do not throw. The later one replaces the earlier one, and
                                // interfaces with that network ID are then mapped to the later
                                // network.
                                networkInfoIDToNetworkInfo[networkInfo.ID] = networkInfo;
                            }

                            if (networkInfo.Connected)
                            {
                                _listNetworkInfoCurrentlyConnected.Add(networkInfo);
                            }
                        }
                    }
                }
            }

            // update dictionary
            bRetVal = GetNetworkInterfaceList(out List<INetworkInterfaceInfo> listNetworkInterfaceInfo, true);
            // On failure the existing map is kept as it is, not cleared.
            if (bRetVal)
            {
                // This lock is taken on its own, not nested inside the network-list lock, because
                // the local lookup it reads was finished above.
                // GetNetworkInfoForNetworkInterfaceInfoID takes the same lock, so it never sees
                // the map between Clear and refill. Entries kept after a failed fetch point at
                // network objects from an earlier refresh that may no longer be in
                // _listNetworkInfo.
                lock (_oLockDictionaryNetworkInterfaceInfoIDToNetworkInfo)
                {
                    _dictionaryNetworkInterfaceInfoIDToNetworkInfo.Clear();
                    // With no networks known, the map stays empty, and every interface-to-network
                    // lookup returns null.
                    if ((listNetworkInterfaceInfo != null) &&
                        (networkInfoIDToNetworkInfo.Count > 0))
                    {
                        foreach (INetworkInterfaceInfo networkInterfaceInfo in listNetworkInterfaceInfo)
                        {
                            // An interface whose network ID is not in the current network list is
                            // left out of the map, not mapped to null.
                            if (networkInfoIDToNetworkInfo.ContainsKey(networkInterfaceInfo.NetworkInfoID))
                            {
                                // Example: an interface with ID 3 and NetworkInfoID 7, while
                                // network 7 is in the lookup, sets map[3] to that network object.
                                // It is the same instance that _listNetworkInfo holds. If two
                                // interfaces share ID 3, the one processed last decides the
                                // mapping.
                                _dictionaryNetworkInterfaceInfoIDToNetworkInfo[networkInterfaceInfo.ID] = networkInfoIDToNetworkInfo[networkInterfaceInfo.NetworkInfoID];
                            }
                        }
                    }
                }
            }

            // Under this lock the field is cleared and then fetched again through the private
            // overload, whose out argument is the field itself. The field is replaced by a new
            // list before the COM call, so if that call throws, the field stays empty. The
            // exception then goes to the RefreshCachedData wrapper; it is not retried here.
            lock (_oLockListNetworkInterfaceInfo)
            {
                // The field is never null, because every assignment comes from an out parameter
                // the callee sets to a new list. The check only guards a future change.
                if (_listNetworkInterfaceInfo != null)
                {
                    // update _listNetworkInterfaceInfo
                    _listNetworkInterfaceInfo.Clear();
                    // Fetched a second time, although the same data was read above for the map.
                    // This copy is what the detailed lists and the getters use.
                    bRetVal = GetNetworkInterfaceList(out _listNetworkInterfaceInfo);
                    // In this block the lock order is the interface list, then its connected list.
                    // A failed fetch leaves the connected list as it was after the last successful
                    // refresh.
                    if (bRetVal && (_listNetworkInterfaceInfo != null))
                    {
                        // update currently connected network interface info list
                        lock (_oLockListNetworkInterfaceInfoCurrentlyConnected)
                        {
                            _listNetworkInterfaceInfoCurrentlyConnected.Clear();
                            foreach (INetworkInterfaceInfo networkInterfaceInfo in _listNetworkInterfaceInfo)
                            {
                                // Here, ID -1 means "not currently connected". An interface counts
                                // as connected by its ID, not by its Connected flag.
                                if (networkInterfaceInfo.ID != -1)
                                {
                                    // The entries are the same objects as in
                                    // _listNetworkInterfaceInfo. They keep its connected-first
                                    // order and already carry their display types.
                                    _listNetworkInterfaceInfoCurrentlyConnected.Add(networkInterfaceInfo);
                                }
                            }
                        }
                    }
                }
            }

            // Lock order here is detailed, then detailed-connected, then interface list.
            // GetNetworkInterfaceDetails takes the interface list lock again inside this; that
            // works because Monitor locks are re-entrant on the same thread. Any new code path
            // that takes these locks in a different order can deadlock against this block.
            lock (_oLockListNetworkInterfaceInfoDetailed)
            {
                // _listNetworkInterfaceInfoDetailed is the full list of detailed information for all known (currently and not connected network interfaces)
                _listNetworkInterfaceInfoDetailed.Clear();

                lock (_oLockListNetworkInterfaceInfoDetailedCurrentlyConnected)
                {
                    // This is cleared while the detailed-list lock is still held, so both detailed
                    // lists are empty together before the loop refills them.
                    _listNetworkInterfaceInfoDetailedCurrentlyConnected.Clear();
                    // The interface-list lock is taken again because another refresh thread may
                    // have cleared and refilled _listNetworkInterfaceInfo since the block above
                    // released it. Holding the lock keeps that list from changing while the
                    // foreach runs; a change during enumeration would throw
                    // InvalidOperationException.
                    lock (_oLockListNetworkInterfaceInfo)
                    {
                        if (_listNetworkInterfaceInfo != null)
                        {
                            foreach (INetworkInterfaceInfo networkInterfaceInfo in _listNetworkInterfaceInfo)
                            {
                                // The private overload is called here, so a throw ends the loop
                                // and the whole refresh. Both detailed lists then hold only the
                                // interfaces processed so far, and the wrapper decides whether to
                                // reconnect and start the refresh over.
                                INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed;
                                // One COM round trip per interface, while three locks are held. A
                                // slow service blocks every reader of these lists for that time.
                                bRetVal = GetNetworkInterfaceDetails(networkInterfaceInfo.MACAddress, out networkInterfaceInfoDetailed);
                                // Interfaces whose details cannot be fetched are left out, so the
                                // detailed lists can be shorter than the interface list.
                                if (bRetVal)
                                {
                                    // The object goes into the full list first. The ID check below
                                    // then decides whether the same object also goes into the
                                    // connected list, so the two detailed lists share instances
                                    // rather than copies.
                                    _listNetworkInterfaceInfoDetailed.Add(networkInterfaceInfoDetailed);

                                    // Example: an interface with ID 4 goes into both detailed
                                    // lists, and one with ID -1 goes only into the full list. The
                                    // connected detailed list is therefore never longer than the
                                    // full one.
                                    if (networkInterfaceInfo.ID != -1)
                                    {
                                        _listNetworkInterfaceInfoDetailedCurrentlyConnected.Add(networkInterfaceInfoDetailed);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // With an empty interface list the loop never runs, and the value returned is the
            // result of the second interface fetch.
            return bRetVal;
        }

        /// <summary>
        /// Empties every cached collection after a failed connect, so callers do not see data from
        /// an earlier session. Each list gets its own lock, and the locks are never nested, so this
        /// cannot deadlock with RefreshCachedData; but a reader can briefly see some lists cleared
        /// and others not.
        /// </summary>
        static void ClearCachedData()
        {
            // Each Clear empties the existing instance rather than replacing it, so copies already
            // returned by the cache getters keep their old contents. The default bandwidth limits
            // are not touched here and keep whatever values were read last.
            lock (_oLockListNetworkInfo)
            {
                _listNetworkInfo.Clear();
            }

            lock (_oLockListNetworkInfoCurrentlyConnected)
            {
                _listNetworkInfoCurrentlyConnected.Clear();
            }

            lock (_oLockListNetworkInterfaceInfo)
            {
                _listNetworkInterfaceInfo.Clear();
            }

            lock (_oLockListNetworkInterfaceInfoCurrentlyConnected)
            {
                _listNetworkInterfaceInfoCurrentlyConnected.Clear();
            }

            lock (_oLockListNetworkInterfaceInfoDetailedCurrentlyConnected)
            {
                _listNetworkInterfaceInfoDetailedCurrentlyConnected.Clear();
            }

            lock (_oLockListNetworkInterfaceInfoDetailed)
            {
                _listNetworkInterfaceInfoDetailed.Clear();
            }

            lock (_oLockDictionaryNetworkInterfaceInfoIDToNetworkInfo)
            {
                // With the map empty, GetNetworkInfoForNetworkInterfaceInfoID returns null for
                // every ID, and GetCurrentPercentageBandwidthUsage then returns false with both
                // percentages at 0.
                _dictionaryNetworkInterfaceInfoIDToNetworkInfo.Clear();
            }
        }

        /// <summary>
        /// Creates the top-level COM object, fetches every sub-manager from it, and counts as
        /// connected only when every one of them is present. On success it registers for events and
        /// fills the caches; on any failure it clears them. All exceptions are swallowed; only the
        /// return value and the log report the result.
        /// </summary>
        internal static bool ConnectToService()
        {
            bool bRetVal = false;
            // Marked disconnected first, so the flag does not stay true during the rebuild or
            // after an exception halfway through.
            _bServiceConnected = false;

            try
            {
                // The class is activated by its fixed CLSID, not a ProgID; where COM has no class
                // for it, ServiceActivation names a replacement type. The cast throws when
                // the returned object does not implement the expected interface, and the catch
                // below handles that.
                _pIBandwidthControlManager = (MibeNo.BandwidthControlManager)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("BF2E3B84-9D7F-4DA7-9EDC-104BDCC37727")) ?? ServiceActivation.FallbackType());
                // Activator.CreateInstance throws when activation fails, so that case goes to the
                // catch below and does not reach this check with null.
                if (_pIBandwidthControlManager != null)
                {
                    // The numeric arguments are passed as they are; their meaning is defined by
                    // the service's COM interface.
                    _pIBandwidthControlManager.Initialize(8, 1, 0, "", "");
                    // Read right after Initialize, so GetVersion can report the server version
                    // even if a later step fails.
                    UpdateServiceVersion();

                    // From Initialize onwards, any exception jumps to the catch with
                    // _bServiceConnected still false and bRetVal false. Managers fetched before
                    // the throw stay in their fields, and ClearCachedData then empties the caches.
                    _pIFactoryManager = (MibeNo.IFactoryManager)_pIBandwidthControlManager.GetFactoryManager();
                    // Without a factory, none of the sub-managers below is fetched on this
                    // attempt, and the connection check fails on the factory term.
                    if (_pIFactoryManager != null)
                    {
                        // Each getter returns a plain object that is cast to its interface. A
                        // failed cast throws InvalidCastException into the catch, while a null
                        // return passes the cast and only fails the connection check below.
                        _pIRulesManager = (MibeNo.IRulesManager)_pIFactoryManager.GetRulesManager();
                        _pICategoriesManager = (MibeNo.ICategoriesManager)_pIFactoryManager.GetCategoriesManager();
                        _pINetworkManager = (MibeNo.INetworkManager)_pIFactoryManager.GetNetworkManager();
                        _pIConfigurationManager = (MibeNo.IConfigurationManager)_pIFactoryManager.GetConfigurationManager();
                        _pISpeedTestManager = (MibeNo.ISpeedTestManager)_pIFactoryManager.GetSpeedTestManager();
                        _pIServiceManager = (MibeNo.IServiceManager)_pIFactoryManager.GetServiceManager();
                        _pIConfigurationFileManager = (MibeNo.IConfigurationFileManager)_pIFactoryManager.GetConfigurationFileManager();
                        _pIMultiInterfaceManager = (MibeNo.IMultiInterfaceManager)_pIFactoryManager.GetMultiInterfaceManager();
                        _pIActivityManager = (MibeNo.IActivityManager)_pIFactoryManager.GetActivityManager();
                        _pIGroupBoostManager = (MibeNo.IGroupBoostManager)_pIFactoryManager.GetGroupBoostManager();
                        _pIScoringManager = (MibeNo.IScoringManager)_pIFactoryManager.GetScoringManager();
                        _pIExternalStateManager = (MibeNo.IExternalStateManager)_pIFactoryManager.GetExternalStateManager();

                        // Only one routing manager is fetched, selected by the type the service
                        // reports. The other field keeps whatever value it had, and
                        // ReleaseServiceConnection is what nulls both.
                        if (_pIMultiInterfaceManager != null)
                        {
                            // Later calls read the type again through
                            // GetMultiInterfaceRoutingManagerType and switch on that new value.
                            // They reach the manager fetched here only while the service keeps
                            // reporting the same type.
                            var iMultiInterfaceRoutingManagerType = _pIMultiInterfaceManager.MultiInterfaceRoutingManagerType;
                            // Any type other than 1 or 2 gets no routing manager, so the
                            // connection fails the check below.
                            switch (iMultiInterfaceRoutingManagerType)
                            {
                                case 1:
                                    // The same type number is passed back to
                                    // GetMultiInterfaceRoutingManager, and the result is cast to
                                    // the interface that matches that number. An object of the
                                    // other kind makes the cast throw into the catch.
                                    _pIMultiInterfaceRoutingManagerType1 = (MibeNo.IMultiInterfaceRoutingManagerType1)_pIMultiInterfaceManager.GetMultiInterfaceRoutingManager(iMultiInterfaceRoutingManagerType);
                                    break;

                                case 2:
                                    _pIMultiInterfaceRoutingManagerType2 = (MibeNo.IMultiInterfaceRoutingManagerType2)_pIMultiInterfaceManager.GetMultiInterfaceRoutingManager(iMultiInterfaceRoutingManagerType);
                                    break;
                            }
                        }
                    }

                    // The two routing managers are alternatives; exactly one is fetched, so either
                    // one is enough.
                    _bServiceConnected = (_pIBandwidthControlManager != null) &&
                                         (_pIFactoryManager != null) &&
                                         (_pIRulesManager != null) &&
                                         (_pICategoriesManager != null) &&
                                         (_pINetworkManager != null) &&
                                         (_pIConfigurationManager != null) &&
                                         (_pISpeedTestManager != null) &&
                                         (_pIServiceManager != null) &&
                                         (_pIConfigurationFileManager != null) &&
                                         (_pIMultiInterfaceManager != null) &&
                                         ((_pIMultiInterfaceRoutingManagerType1 != null) || (_pIMultiInterfaceRoutingManagerType2 != null)) &&
                                         (_pIActivityManager != null) &&
                                         (_pIGroupBoostManager != null) &&
                                         (_pIScoringManager != null) &&
                                         (_pIExternalStateManager != null);

                    bRetVal = _bServiceConnected;
                    if (bRetVal)
                    {
                        // bRetVal is already true when this runs. If registering the listener
                        // throws, the catch below leaves the result as success and the cache is
                        // still refreshed, only without event notifications.
                        SetServiceEventListener();
                    }
                    else
                    {
                        // Each manager appears as True or False, so one log line shows which
                        // fetches came back null. When the service reported a routing type other
                        // than 1 or 2, both routing entries read False.
                        Logger.Log_E(string.Format("ConnectToService FAILED -> " +
                                                     "_pIBandwidthControlManager={0}, " +
                                                     "_pIFactoryManager={1}, " +
                                                     "_pIRulesManager={2}, " +
                                                     "_pICategoriesManager={3}, " +
                                                     "_pINetworkManager={4}, " +
                                                     "_pIConfigurationManager={5}, " +
                                                     "_pISpeedTestManager={6}, " +
                                                     "_pIServiceManager={7}, " +
                                                     "_pIConfigurationFileManager={8}, " +
                                                     "_pIMultiInterfaceManager={9}, " +
                                                     "_pIMultiInterfaceRoutingManagerType1={10}, " +
                                                     "_pIMultiInterfaceRoutingManagerType2={11}, " +
                                                     "_pIActivityManager={12}, " +
                                                     "_pIGroupBoostManager{13}, " +
                                                     "_pIScoringManager={14}, " +
                                                     "_pIExternalStateManager={15}",
                                                     _pIBandwidthControlManager != null,
                                                     _pIFactoryManager != null,
                                                     _pIRulesManager != null,
                                                     _pICategoriesManager != null,
                                                     _pINetworkManager != null,
                                                     _pIConfigurationManager != null,
                                                     _pISpeedTestManager != null,
                                                     _pIServiceManager != null,
                                                     _pIConfigurationFileManager != null,
                                                     _pIMultiInterfaceManager != null,
                                                     _pIMultiInterfaceRoutingManagerType1 != null,
                                                     _pIMultiInterfaceRoutingManagerType2 != null,
                                                     _pIActivityManager != null,
                                                     _pIGroupBoostManager != null,
                                                     _pIScoringManager != null,
                                                     _pIExternalStateManager != null));
                    }
                }
            }
            catch (Exception e)
            {
                // This HRESULT is treated as a version mismatch between client and service. The
                // flag is never cleared here, so it stays set for the life of the process even
                // after a later connect succeeds.
                if (e.HResult == unchecked((int)0x80010110))
                {
                    _bServiceVersionMismatch = true;
                    // This succeeds only if the exception came after _pIBandwidthControlManager
                    // was assigned. Otherwise there is no object to ask, and GetVersion keeps
                    // reporting whatever it reported before.
                    UpdateServiceVersion();
                }
            }

            if (bRetVal)
            {
                // The refresh runs after the event sink is registered, so a change that happens
                // while the cache is filling is still followed by another refresh.
                RefreshCachedData(true);
            }
            else
            {
                // Only the caches are cleared. COM fields assigned during this attempt stay set
                // until ReleaseServiceConnection runs, so private methods that check just their
                // own manager can still call them.
                ClearCachedData();
            }

            // The result is logged after the cache work, so this line comes after any log output
            // from the refresh, such as the per-interface lines.
            Logger.Log(String.Format("ConnectToService _bServiceConnected={0}, {1}", _bServiceConnected, bRetVal ? "SUCCESS" : "FAILED"));
            return bRetVal;
        }

        /// <summary>
        /// Writes straight into the static version fields. On failure they keep their previous
        /// values (0 before any success).
        /// </summary>
        static bool UpdateServiceVersion()
        {
            bool bRetVal = false;
            if (_pIBandwidthControlManager != null)
            {
                try
                {
                    _pIBandwidthControlManager.GetVersion(out _iServerCOMAPIVersionMajor, out _iServerCOMAPIVersionMinor);
                    bRetVal = true;
                }
                catch (Exception)
                {
                }
            }
            return bRetVal;
        }

        static bool GetDriverState(out MibeNo.ServiceState eDriverState)
        {
            bool bRetVal = false;
            // This default is returned whenever the service manager is missing; the caller tells
            // it apart only by the false return value.
            eDriverState = default(MibeNo.ServiceState);
            if (_pIServiceManager != null)
            {
                // The service's integer is cast to ServiceState without a range check, so an
                // unknown value becomes an unnamed enum value and does not cause an error.
                eDriverState = (MibeNo.ServiceState)_pIServiceManager.DriverState;
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Each private list getter in this class follows the same shape: the service returns
        /// parallel arrays, and entry i is built from index i of every array. The first array's
        /// length sets the count; a shorter companion array would throw IndexOutOfRangeException,
        /// which the retry wrapper catches. The out list is always non-null, and empty when the
        /// manager is missing.
        /// </summary>
        static bool GetWin32ServiceList(bool bOnlyActive, out List<IWin32ServiceInfo> listWin32ServiceInfo)
        {
            bool bRetVal = false;
            var listWin32ServiceInfoTmp = new List<IWin32ServiceInfo>();
            if (_pIServiceManager != null)
            {
                // bOnlyActive is only passed through; this method does no filtering of its own and
                // keeps the entries in the order the service returns them.
                _pIServiceManager.GetWin32ServiceList(bOnlyActive,
                                                      out string[] arrayValue1,
                                                      out string[] arrayValue2,
                                                      out string[] arrayValue3,
                                                      out int[] arrayServiceTypes,
                                                      out int[] arrayServiceStates);
                // A null first array throws NullReferenceException here. Like an index mismatch,
                // it reaches the wrapper as an ordinary failure.
                for (int iIndex = 0; iIndex < arrayValue1.Length; iIndex++)
                {
                    listWin32ServiceInfoTmp.Add(new Win32ServiceInfo(arrayValue1[iIndex],
                                                                     arrayValue2[iIndex],
                                                                     arrayValue3[iIndex],
                                                                     (MibeNo.ServiceType)arrayServiceTypes[iIndex],
                                                                     (MibeNo.ServiceState)arrayServiceStates[iIndex]));
                }
                bRetVal = true;
            }
            // The list is assigned to the out parameter only here. An exception in the loop
            // therefore leaves the caller's variable as it was before the call, which is why each
            // wrapper starts with its own empty list.
            listWin32ServiceInfo = listWin32ServiceInfoTmp;
            return bRetVal;
        }

        static bool GetAvailableAccessPointList(out List<IAccessPointInfo> listAccessPointInfo)
        {
            bool bRetVal = false;
            var listAccessPointInfoTmp = new List<IAccessPointInfo>();
            if (_pINetworkManager != null)
            {
                // The first argument comes from GlobalManager and is passed to the service without
                // change.
                _pINetworkManager.GetAvailableAccessPointList(GlobalManager._RivetOnly,
                                                              out string[] arrayValue1,
                                                              out string[] arrayValue2,
                                                              out int[] arrayValue3,
                                                              out int[] arrayValue4,
                                                              out int[] arrayAPBands,
                                                              out int[] arrayPhysicalTypes,
                                                              out int[] arrayValue7,
                                                              out string[] arrayValue8,
                                                              out int[] arrayValue9,
                                                              out int[] arrayValue10,
                                                              out int[] arrayValue11,
                                                              out int[] arrayValue12,
                                                              out int[] arrayValue13,
                                                              out int[] arrayValue14,
                                                              out int[] arrayValue15,
                                                              out int[] arrayValue16,
                                                              out int[] arrayValue17);
                // Example: three names with only two band values make index 2 throw
                // IndexOutOfRangeException. No list is assigned, and if the service still answers
                // the ping, the wrapper returns false with its own empty list.
                for (int iIndex = 0; iIndex < arrayValue1.Length; iIndex++)
                {
                    // The integer band and PHY values are cast to the library enums without range
                    // checks; an unknown value becomes an unnamed enum value, not an error.
                    listAccessPointInfoTmp.Add(new AccessPointInfo(arrayValue1[iIndex],
                                                                   arrayValue2[iIndex],
                                                                   arrayValue3[iIndex],
                                                                   arrayValue4[iIndex],
                                                                   (MibeNo.APBand)arrayAPBands[iIndex],
                                                                   (MibeNo.Dot11PhysicalType)arrayPhysicalTypes[iIndex],
                                                                   arrayValue7[iIndex],
                                                                   arrayValue8[iIndex],
                                                                   arrayValue9[iIndex],
                                                                   arrayValue10[iIndex],
                                                                   arrayValue11[iIndex],
                                                                   arrayValue12[iIndex],
                                                                   arrayValue13[iIndex],
                                                                   arrayValue14[iIndex],
                                                                   arrayValue15[iIndex],
                                                                   arrayValue16[iIndex],
                                                                   arrayValue17[iIndex]));
                }
                // This is set only after every entry is built. A throw in the loop leaves it false
                // and skips the out assignment below.
                bRetVal = true;
            }
            listAccessPointInfo = listAccessPointInfoTmp;
            return bRetVal;
        }

        /// <summary>
        /// Same parallel-array pattern as GetAvailableAccessPointList, here for the access points
        /// the device is connected to.
        /// </summary>
        static bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected)
        {
            bool bRetVal = false;
            var listAccessPointInfoConnectedTmp = new List<IAccessPointInfoConnected>();
            if (_pINetworkManager != null)
            {
                // Fourteen arrays come back. Only the physical type is cast to an enum; the rest
                // go to the constructor as raw values.
                _pINetworkManager.GetConnectedAccessPointDetailsList(out string[] arrayValue1,
                                                                     out string[] arrayValue2,
                                                                     out string[] arrayValue3,
                                                                     out int[] arrayValue4,
                                                                     out bool[] arrayValue5,
                                                                     out int[] arrayPhysicalTypes,
                                                                     out int[] arrayValue7,
                                                                     out int[] arrayValue8,
                                                                     out int[] arrayValue9,
                                                                     out int[] arrayValue10,
                                                                     out int[] arrayValue11,
                                                                     out int[] arrayValue12,
                                                                     out int[] arrayValue13,
                                                                     out int[] arrayValue14);
                for (int iIndex = 0; iIndex < arrayValue1.Length; iIndex++)
                {
                    listAccessPointInfoConnectedTmp.Add(new AccessPointInfoConnected(arrayValue1[iIndex],
                                                                                     arrayValue2[iIndex],
                                                                                     arrayValue3[iIndex],
                                                                                     arrayValue4[iIndex],
                                                                                     arrayValue5[iIndex],
                                                                                     (MibeNo.Dot11PhysicalType)arrayPhysicalTypes[iIndex],
                                                                                     arrayValue7[iIndex],
                                                                                     arrayValue8[iIndex],
                                                                                     arrayValue9[iIndex],
                                                                                     arrayValue10[iIndex],
                                                                                     arrayValue11[iIndex],
                                                                                     arrayValue12[iIndex],
                                                                                     arrayValue13[iIndex],
                                                                                     arrayValue14[iIndex]));
                }
                bRetVal = true;
            }
            listAccessPointInfoConnected = listAccessPointInfoConnectedTmp;
            return bRetVal;
        }

        static bool GetAvailableWifiNetworkInterfaceList(out List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfo)
        {
            bool bRetVal = false;
            var listWifiNetworkInterfaceInfoTmp = new List<IWifiNetworkInterfaceInfo>();
            if (_pINetworkManager != null)
            {
                // The first argument comes from GlobalManager and is passed to the service without
                // change.
                _pINetworkManager.GetAvailableWifiNetworkInterfaceList(GlobalManager._RivetOnly, out string[] arrayValue1, out int[] arrayInterfaceStates);
                // The state array must be at least as long as the name array. Entry i pairs name i
                // with state i, cast to WifiInterfaceState without a range check.
                for (int iIndex = 0; iIndex < arrayValue1.Length; iIndex++)
                {
                    listWifiNetworkInterfaceInfoTmp.Add(new WifiNetworkInterfaceInfo(arrayValue1[iIndex], (MibeNo.WifiInterfaceState)arrayInterfaceStates[iIndex]));
                }
                bRetVal = true;
            }
            listWifiNetworkInterfaceInfo = listWifiNetworkInterfaceInfoTmp;
            return bRetVal;
        }

        /// <summary>
        /// Costs one COM call for the list plus one per category. The last two rule values are read
        /// and then dropped, because CategoryInfo does not hold them.
        /// </summary>
        static bool GetCategoryList(out List<ICategoryInfo> listCategoryInfo)
        {
            bool bRetVal = false;
            var listCategoryInfoTmp = new List<ICategoryInfo>();
            if (_pICategoriesManager != null)
            {
                _pICategoriesManager.GetCategoryList(out string[] arrayCategoryNames);
                for (int iIndex = 0; iIndex < arrayCategoryNames.Length; iIndex++)
                {
                    _pICategoriesManager.GetCategoryRule(arrayCategoryNames[iIndex], out bool bHidden, out bool bPinned, out int iPriority, out int iValue1, out int iValue2);
                    listCategoryInfoTmp.Add(new CategoryInfo(arrayCategoryNames[iIndex], bHidden, bPinned, iPriority));
                }
                bRetVal = true;
            }
            listCategoryInfo = listCategoryInfoTmp;
            return bRetVal;
        }

        static bool UpdateCategory(ICategoryInfo categoryInfo)
        {
            bool bRetVal = false;
            if (_pICategoriesManager != null)
            {
                // -1 is passed for the two values that GetCategoryList reads and drops.
                _pICategoriesManager.SetCategoryRule(categoryInfo.Name, categoryInfo.Hidden, categoryInfo.Pinned, categoryInfo.Priority, -1, -1);
                bRetVal = true;
            }
            // The log line is written when the manager is missing, reporting FAILED. It is not
            // written when the COM call throws, because the exception leaves the method first.
            Logger.Log(string.Format("UpdateCategory Name {0}  Prio {1}  {2}",
                                     categoryInfo.Name,
                                     categoryInfo.Priority,
                                     bRetVal ? "SUCCESS" : "FAILED"));
            return bRetVal;
        }

        static bool ClearCategories()
        {
            bool bRetVal = false;
            if (_pICategoriesManager != null)
            {
                _pICategoriesManager.ClearCategories();
                bRetVal = true;
            }
            // As in UpdateCategory, a throw from the clear call skips this log line. A successful
            // retry through the wrapper writes its own line.
            Logger.Log(string.Format("ClearCategories, {0}", bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// Builds one combined list: processes first, then domains, each tagged with its
        /// ProcessDomainType. The output arrays are reused for the second call. Each entry costs an
        /// extra COM call to fetch its rule.
        /// </summary>
        static bool GetProcessDomainlist(bool bActive, out List<IProcessDomainInfo> listProcessDomainInfo)
        {
            bool bRetVal = false;
            var listProcessDomainInfoTmp = new List<IProcessDomainInfo>();
            // The process half and the domain half both need only _pIRulesManager. When it is
            // missing, neither list call is made and an empty list is returned.
            if (_pIRulesManager != null)
            {
                // The same bActive value goes to both list calls, so the two halves of the
                // combined list are selected by one flag.
                _pIRulesManager.GetProcessList(bActive,
                                               out string[] arrayNames,
                                               out string[] arrayValue2,
                                               out string[] arrayValue3,
                                               out bool[] arrayValue4,
                                               out int[] arrayValue5,
                                               out int[] arrayRuleStates,
                                               out long[] arrayValue7,
                                               out long[] arrayValue8,
                                               out long[] arrayValue9,
                                               out long[] arrayValue10,
                                               out int[] arrayValue11,
                                               out int[] arrayValue12,
                                               out long[] arrayTimes);
                for (int iIndex = 0; iIndex < arrayNames.Length; iIndex++)
                {
                    // The rule is looked up by name. Category, hidden, pinned, priority and both
                    // limits come from the rule, while every other field comes from the list
                    // arrays at the same index.
                    _pIRulesManager.GetProcessRule(arrayNames[iIndex], out string strCategory, out bool bHidden, out bool bPinned, out int iPriority, out int iBandwidthLimitUp, out int iBandwidthLimitDown);
                    listProcessDomainInfoTmp.Add(new ProcessDomainInfo(arrayNames[iIndex],
                                                                       strCategory,
                                                                       arrayValue2[iIndex],
                                                                       arrayValue3[iIndex],
                                                                       ProcessDomainType.eProcess,
                                                                       arrayValue4[iIndex],
                                                                       arrayValue5[iIndex],
                                                                       bHidden,
                                                                       bPinned,
                                                                       (MibeNo.RuleState)arrayRuleStates[iIndex],
                                                                       iPriority,
                                                                       iBandwidthLimitUp,
                                                                       iBandwidthLimitDown,
                                                                       arrayValue7[iIndex],
                                                                       arrayValue8[iIndex],
                                                                       arrayValue9[iIndex],
                                                                       arrayValue10[iIndex],
                                                                       (long)arrayValue11[iIndex],
                                                                       (long)arrayValue12[iIndex],
                                                                       TimeT_to_DateTime(arrayTimes[iIndex])));
                }

                _pIRulesManager.GetDomainList(bActive,
                                              out arrayNames,
                                              out arrayValue2,
                                              out arrayValue3,
                                              out arrayValue4,
                                              out arrayValue5,
                                              out arrayRuleStates,
                                              out arrayValue7,
                                              out arrayValue8,
                                              out arrayValue9,
                                              out arrayValue10,
                                              out arrayValue11,
                                              out arrayValue12,
                                              out arrayTimes);
                for (int iIndex = 0; iIndex < arrayNames.Length; iIndex++)
                {
                    // This is the same lookup as for processes, through GetDomainRule. A domain
                    // and a process with the same name are looked up separately and give separate
                    // entries, each tagged with its own type.
                    _pIRulesManager.GetDomainRule(arrayNames[iIndex], out string strCategory, out bool bHidden, out bool bPinned, out int iPriority, out int iBandwidthLimitUp, out int iBandwidthLimitDown);
                    listProcessDomainInfoTmp.Add(new ProcessDomainInfo(arrayNames[iIndex],
                                                                       strCategory,
                                                                       arrayValue2[iIndex],
                                                                       arrayValue3[iIndex],
                                                                       ProcessDomainType.eDomain,
                                                                       arrayValue4[iIndex],
                                                                       arrayValue5[iIndex],
                                                                       bHidden,
                                                                       bPinned,
                                                                       (MibeNo.RuleState)arrayRuleStates[iIndex],
                                                                       iPriority,
                                                                       iBandwidthLimitUp,
                                                                       iBandwidthLimitDown,
                                                                       arrayValue7[iIndex],
                                                                       arrayValue8[iIndex],
                                                                       arrayValue9[iIndex],
                                                                       arrayValue10[iIndex],
                                                                       (long)arrayValue11[iIndex],
                                                                       (long)arrayValue12[iIndex],
                                                                       TimeT_to_DateTime(arrayTimes[iIndex])));
                }
                // Reached only after both halves have succeeded. The list is assigned to the out
                // parameter after this point, so a throw in the domain half discards the process
                // entries already built.
                bRetVal = true;
            }
            listProcessDomainInfo = listProcessDomainInfoTmp;
            return bRetVal;
        }

        static bool GetRecentDomainList(out List<string> listDomains)
        {
            bool bRetVal = false;
            var listDomainsTmp = new List<string>();
            if (_pIRulesManager != null)
            {
                _pIRulesManager.GetRecentDomainList(out string[] arrayDomains);
                for (int iIndex = 0; iIndex < arrayDomains.Length; iIndex++)
                {
                    // The names are copied one by one in the service's order, with no filtering or
                    // deduplication here.
                    listDomainsTmp.Add(arrayDomains[iIndex]);
                }
                bRetVal = true;
            }
            listDomains = listDomainsTmp;
            return bRetVal;
        }

        /// <summary>
        /// The service matches a rule by both the display name and a regex built from it. The regex
        /// must come from the same ProcessDomainUtils helper that UpdateRule uses, or the removal
        /// will not match the stored rule.
        /// </summary>
        static bool RemoveRule(IProcessDomainInfo processDomainInfo)
        {
            bool bRetVal = false;
            if (_pIRulesManager != null)
            {
                // Only eProcess takes the process path, and every other type is removed as a
                // domain. UpdateRule splits the types the same way, so a rule is removed through
                // the same path that stored it.
                if (processDomainInfo.Type == ProcessDomainType.eProcess)
                {
                    // The regex, not the name, is what the log line below shows under "Name".
                    string strRegex = ProcessDomainUtils.ProcessToRegex(processDomainInfo.Name);
                    _pIRulesManager.RemoveProcessRule(processDomainInfo.Name, strRegex);
                    Logger.Log(string.Format("[RemoveRule] RemoveProcessRule: Name {0}, Category {1}, Prio {2}",
                                             strRegex,
                                             processDomainInfo.Category,
                                             processDomainInfo.Priority));
                }
                else
                {
                    string strRegex = ProcessDomainUtils.DomainToRegex(processDomainInfo.Name);
                    _pIRulesManager.RemoveDomainRule(processDomainInfo.Name, strRegex);
                    Logger.Log(string.Format("[RemoveRule] RemoveDomainRule: Name {0}, Category {1}, Prio {2}",
                                             strRegex,
                                             processDomainInfo.Category,
                                             processDomainInfo.Priority));
                }
                // True means the remove call returned without an exception. The method does not
                // check whether a matching rule existed.
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Creates or replaces a process or domain rule. Every type other than eProcess is treated
        /// as a domain.
        /// </summary>
        static bool UpdateRule(IProcessDomainInfo processDomainInfo)
        {
            bool bRetVal = false;
            if (_pIRulesManager != null)
            {
                if (processDomainInfo.Type == ProcessDomainType.eProcess)
                {
                    string strRegex = ProcessDomainUtils.ProcessToRegex(processDomainInfo.Name);
                    // Name, regex and all rule settings are sent in one call. The limits are
                    // passed as they are, with no conversion or range check here.
                    _pIRulesManager.SetProcessRule(processDomainInfo.Name,
                                                   strRegex,
                                                   processDomainInfo.Category,
                                                   processDomainInfo.Hidden,
                                                   processDomainInfo.Pinned,
                                                   processDomainInfo.Priority,
                                                   processDomainInfo.BandwidthLimitUp,
                                                   processDomainInfo.BandwidthLimitDown);
                    Logger.Log(string.Format("[UpdateRule] SetProcessRule: Name {0}, Category {1}, Prio {2}",
                                             strRegex,
                                             processDomainInfo.Category,
                                             processDomainInfo.Priority));
                }
                else
                {
                    string strRegex = ProcessDomainUtils.DomainToRegex(processDomainInfo.Name);
                    _pIRulesManager.SetDomainRule(processDomainInfo.Name,
                                                  strRegex,
                                                  processDomainInfo.Category,
                                                  processDomainInfo.Hidden,
                                                  processDomainInfo.Pinned,
                                                  processDomainInfo.Priority,
                                                  processDomainInfo.BandwidthLimitUp,
                                                  processDomainInfo.BandwidthLimitDown);
                    Logger.Log(string.Format("[UpdateRule] SetDomainRule: Name {0}, Category {1}, Prio {2}",
                                             strRegex,
                                             processDomainInfo.Category,
                                             processDomainInfo.Priority));
                }
                bRetVal = true;
            }
            else
            {
                // Among the rule methods, only this one logs a missing manager as an error.
                // RemoveRule returns false in that case without any log line.
                Logger.Log_E("UpdateRule FAILED - _pIRulesManager is null");
            }
            return bRetVal;
        }

        static bool ClearProcessDomainRules()
        {
            bool bRetVal = false;
            if (_pIRulesManager != null)
            {
                _pIRulesManager.ClearProcessDomainRules();
                bRetVal = true;
            }
            Logger.Log(string.Format("ClearProcessDomainRules, {0}", bRetVal));
            return bRetVal;
        }

        static bool ClearConfigurationData()
        {
            bool bRetVal = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.ClearConfigurationData();
                bRetVal = true;
            }
            Logger.Log(string.Format("ClearConfigurationData, {0}", bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// Checks _pIConfigurationManager but reads from _pIMultiInterfaceManager. Both are
        /// non-null whenever the connection check in ConnectToService passed. 0 is returned when
        /// the type cannot be read; 0 matches neither 1 nor 2 in the callers' switches.
        /// </summary>
        static bool GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType)
        {
            bool bRetVal = false;
            iMultiInterfaceRoutingManagerType = 0;
            if (_pIConfigurationManager != null)
            {
                iMultiInterfaceRoutingManagerType = _pIMultiInterfaceManager.MultiInterfaceRoutingManagerType;
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Always returns false, and nothing is sent to the service. The routing type can only be
        /// read.
        /// </summary>
        static bool SetMultiInterfaceRoutingManagerType(int iMultiInterfaceRoutingManagerType)
        {
            bool bRetVal = false;
            return bRetVal;
        }

        /// <summary>
        /// Clears the data of whichever routing manager type is active. The Type2 manager takes an
        /// extra string argument; an empty string is passed, and the same is done at every other
        /// Type2 call in this class.
        /// </summary>
        static bool ClearMultiInterfaceRoutingTypeData()
        {
            bool bRetVal = false;
            // The type is read from the service on every call, not taken from what
            // ConnectToService saw, so the clear follows the service's current setting.
            if (GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType))
            {
                switch (iMultiInterfaceRoutingManagerType)
                {
                    case 1:
                        // If the service now reports a type whose manager was not fetched at
                        // connect time, this field is null and the method returns false without
                        // contacting the service.
                        if (_pIMultiInterfaceRoutingManagerType1 != null)
                        {
                            _pIMultiInterfaceRoutingManagerType1.Clear();
                            bRetVal = true;
                        }
                        break;

                    case 2:
                        if (_pIMultiInterfaceRoutingManagerType2 != null)
                        {
                            _pIMultiInterfaceRoutingManagerType2.Clear("");
                            bRetVal = true;
                        }
                        break;
                }
            }
            return bRetVal;
        }

        static bool ClearNetworkInfoAndInterfaceLists()
        {
            bool bRetVal = false;
            if (_pINetworkManager != null)
            {
                _pINetworkManager.ClearNetworkInfoAndInterfaceLists();
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool DoesAcessPointHaveAProfile(IAccessPointInfo accessPointInfo, out bool bHasProfile)
        {
            bool bRetVal = false;
            bHasProfile = false;
            if (_pINetworkManager != null)
            {
                // Only the SSID is sent. Access points that share an SSID therefore get the same
                // answer, whatever their BSSID.
                bHasProfile = _pINetworkManager.DoesAcessPointHaveAProfile(accessPointInfo.SSID);
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// The BSSID list is copied into an array because COM expects a SAFEARRAY. A null list is
        /// sent as an empty array, not as null.
        /// </summary>
        static bool ConnectToAccessPoint(IAccessPointInfo accessPointInfo, List<string> listPreferredBSSID, string strInterfaceGUID)
        {
            bool bRetVal = false;
            int iCount = 0;
            if (listPreferredBSSID != null)
            {
                iCount = listPreferredBSSID.Count;
            }
            // Example: a list ["aa","bb"] becomes a two-element array in the same order. The copy
            // is made before the manager check, so it happens even when nothing is sent.
            string[] arrayPreferredBSSID = new string[iCount];
            for (int iIndex = 0; iIndex < iCount; iIndex++)
            {
                arrayPreferredBSSID[iIndex] = listPreferredBSSID[iIndex];
            }
            if (_pINetworkManager != null)
            {
                // The two boolean flags are fixed for every connection attempt.
                _pINetworkManager.ConnectToAccessPoint(accessPointInfo.SSID, arrayPreferredBSSID, strInterfaceGUID, false, true);
                // True means the request call returned without an exception. It does not say
                // whether a connection was established.
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool GetMultiStationCount(out int iCount)
        {
            bool bRetVal = false;
            iCount = 0;
            if (_pINetworkManager != null)
            {
                iCount = _pINetworkManager.MultiStationCount;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool SetMultiStationCount(int iCount)
        {
            bool bRetVal = false;
            if (_pINetworkManager != null)
            {
                _pINetworkManager.MultiStationCount = iCount;
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// The DateTime has Kind Unspecified even though Unix time is UTC; callers must not treat
        /// the result as local time. Example: 86400 gives 1970-01-02 00:00:00.
        /// </summary>
        static DateTime TimeT_to_DateTime(long lTimeT)
        {
            // A negative value gives a time before 1970. A value outside DateTime's range makes
            // AddSeconds throw ArgumentOutOfRangeException, which reaches the calling wrapper as
            // an ordinary failure.
            return new DateTime(1970, 1, 1).AddSeconds(lTimeT);
        }

        /// <summary>
        /// Parallel-array pattern; entry i is built from index i of each array, and the length of
        /// the first array sets the count.
        /// </summary>
        static bool GetNetworkInfoList(out List<INetworkInfo> listNetworkInfo)
        {
            bool bRetVal = false;
            // The out list is created before the manager check, so callers always receive a
            // non-null list, which is empty when the manager is missing. When RefreshCachedData
            // passes its cached field through the wrapper, this assignment already replaces that
            // field.
            listNetworkInfo = new List<INetworkInfo>();
            if (_pINetworkManager != null)
            {
                // Nine arrays come back, and entry i uses index i of each. The last array holds
                // Unix times in seconds, which TimeT_to_DateTime turns into DateTime values.
                _pINetworkManager.GetNetworkInfoList(out string[] arrayValue1,
                                                     out string[] arrayValue2,
                                                     out int[] arrayValue3,
                                                     out bool[] arrayValue4,
                                                     out string[] arrayValue5,
                                                     out string[] arrayValue6,
                                                     out long[] arrayValue7,
                                                     out long[] arrayValue8,
                                                     out long[] arrayTimes);
                for (int iIndex = 0; iIndex < arrayValue1.Length; iIndex++)
                {
                    INetworkInfo networkInfo = new NetworkInfo(arrayValue1[iIndex],
                                                               arrayValue2[iIndex],
                                                               arrayValue3[iIndex],
                                                               arrayValue4[iIndex],
                                                               arrayValue5[iIndex],
                                                               arrayValue6[iIndex],
                                                               arrayValue7[iIndex],
                                                               arrayValue8[iIndex],
                                                               TimeT_to_DateTime(arrayTimes[iIndex]));
                    listNetworkInfo.Add(networkInfo);
                }
                // The display names depend on the final order of the list, so they are set after
                // the sort, in one place.
                UpdateNetworkInfoList_DisplayName(ref listNetworkInfo);
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Puts connected networks first, then gives networks with no name numbered display names.
        /// Example: with three nameless networks, two of them connected, the connected ones become
        /// "&lt;Unknown&gt;" and "&lt;Unknown&gt; 2" and the disconnected one becomes
        /// "&lt;Unknown&gt; 3". The counter runs across both passes, so numbering does not restart
        /// for disconnected networks.
        /// </summary>
        static void UpdateNetworkInfoList_DisplayName(ref List<INetworkInfo> listNetworkInfo)
        {
            // List.Sort is not stable, so entries with the same Connected state may change their
            // relative order from one refresh to the next.
            listNetworkInfo.Sort((INetworkInfo networkInfo1, INetworkInfo networkInfo2) =>
            {
                // Returns -1 when only the first network is connected, 1 when only the second is,
                // and 0 otherwise, so the connected state is the only thing that affects the
                // order.
                int iResult = 0;
                if (networkInfo1.Connected != networkInfo2.Connected)
                {
                    // Example: [off, on, off] sorts to [on, off, off]; the two disconnected
                    // entries may end up in either order.
                    iResult = networkInfo1.Connected ? -1 : 1;
                }
                return iResult;
            });

            int iUnknownNetworkCount = 0;
            // Two passes, connected first, so connected networks always get the lowest numbers,
            // whatever the order inside each group.
            for (int iPass = 0; iPass < 2; iPass++)
            {
                bool bConnected = (iPass == 0);
                foreach (INetworkInfo networkInfo in listNetworkInfo)
                {
                    if (networkInfo.Connected == bConnected)
                    {
                        // The base text is a localized resource, so the placeholder follows the UI
                        // language. Named networks keep their own name and never get a number.
                        networkInfo.DisplayName = networkInfo.Name != "" ? networkInfo.Name : ZaldeLio.Properties.Resource.strUnknownNetwork;
                        // Only nameless networks count toward the suffix, and the first one gets
                        // no number.
                        if (networkInfo.Name == "")
                        {
                            iUnknownNetworkCount++;
                            if (iUnknownNetworkCount > 1)
                            {
                                networkInfo.DisplayName = networkInfo.DisplayName + " " + iUnknownNetworkCount.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Here the count comes from the second array, not the first; all six arrays are expected
        /// to have the same length.
        /// </summary>
        static bool GetNetworkInterfaceList(out List<INetworkInterfaceInfo> listNetworkInterfaceInfo)
        {
            bool bRetVal = false;
            listNetworkInterfaceInfo = new List<INetworkInterfaceInfo>();
            if (_pINetworkManager != null)
            {
                _pINetworkManager.GetNetworkInterfaceList(out string[] arrayValue1,
                                                          out string[] arrayValue2,
                                                          out int[] arrayValue3,
                                                          out int[] arrayValue4,
                                                          out int[] arrayValue5,
                                                          out int[] arrayValue6);
                for (int iIndex = 0; iIndex < arrayValue2.Length; iIndex++)
                {
                    // The sixth value becomes a bool that is true only when it equals 1; 0, 2 and
                    // -1 all give false.
                    INetworkInterfaceInfo networkInterfaceInfo = new NetworkInterfaceInfo(arrayValue1[iIndex],
                                                                                          arrayValue2[iIndex],
                                                                                          arrayValue3[iIndex],
                                                                                          arrayValue4[iIndex],
                                                                                          arrayValue5[iIndex],
                                                                                          arrayValue6[iIndex] == 1);
                    listNetworkInterfaceInfo.Add(networkInterfaceInfo);
                }
                // The display types depend on the final order and need every entry to be present,
                // so they are assigned once here. GetNetworkInterfaceDetails later copies them
                // onto the detailed entries by MAC.
                UpdateNetworkInterfaceList_DisplayType(ref listNetworkInterfaceInfo);
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Gives each interface a display type with a counter per kind. Example: two connected
        /// wired adapters and one disconnected wired adapter become "Wired", "Wired 2", "Wired 3".
        /// The checks run in order, so the multi-gig device match wins over the wired check. An
        /// interface that matches none of the three keeps its previous DisplayNetworkInterfaceType.
        /// </summary>
        static void UpdateNetworkInterfaceList_DisplayType(ref List<INetworkInterfaceInfo> listNetworkInterfaceInfo)
        {
            // This uses the same connected-first comparer as for networks. Interfaces with the
            // same connected state keep no guaranteed order, and that order decides which one gets
            // the plain name and which gets a number.
            listNetworkInterfaceInfo.Sort((INetworkInterfaceInfo networkInterfaceInfo1, INetworkInterfaceInfo networkInterfaceInfo2) =>
            {
                int iResult = 0;
                if (networkInterfaceInfo1.Connected != networkInterfaceInfo2.Connected)
                {
                    iResult = networkInterfaceInfo1.Connected ? -1 : 1;
                }
                return iResult;
            });

            // The three counters are independent, so numbering restarts for each kind. One
            // multi-gig, one wired and one wireless adapter all get plain names with no number.
            int iWiredCount = 0;
            int iWirelessCount = 0;
            int iMultiGigCount = 0;
            // Two passes, connected first, so connected adapters get the lowest numbers in each
            // kind.
            for (int iPass = 0; iPass < 2; iPass++)
            {
                bool bConnected = (iPass == 0);
                foreach (INetworkInterfaceInfo networkInterfaceInfo in listNetworkInterfaceInfo)
                {
                    if (networkInterfaceInfo.Connected == bConnected)
                    {
                        if (networkInterfaceInfo.IsDevice(MibeNo.NetworkInterfaceType_Device.NETWORKINTERFACETYPE_DEVICE_AQUAN_10GIG) ||
                            networkInterfaceInfo.IsDevice(MibeNo.NetworkInterfaceType_Device.NETWORKINTERFACETYPE_DEVICE_AQUAN_5GIG))
                        {
                            networkInterfaceInfo.DisplayNetworkInterfaceType = ZaldeLio.Properties.Resource.strKillerNetworkTypeMultiGig;
                            iMultiGigCount++;
                            if (iMultiGigCount > 1)
                            {
                                networkInterfaceInfo.DisplayNetworkInterfaceType = networkInterfaceInfo.DisplayNetworkInterfaceType + " " + iMultiGigCount.ToString();
                            }
                        }
                        else if (networkInterfaceInfo.IsWired())
                        {
                            networkInterfaceInfo.DisplayNetworkInterfaceType = ZaldeLio.Properties.Resource.strKillerNetworkTypeWired;
                            iWiredCount++;
                            if (iWiredCount > 1)
                            {
                                networkInterfaceInfo.DisplayNetworkInterfaceType = networkInterfaceInfo.DisplayNetworkInterfaceType + " " + iWiredCount.ToString();
                            }
                        }
                        else if (networkInterfaceInfo.IsWireless())
                        {
                            networkInterfaceInfo.DisplayNetworkInterfaceType = ZaldeLio.Properties.Resource.strKillerNetworkTypeWireless;
                            iWirelessCount++;
                            if (iWirelessCount > 1)
                            {
                                networkInterfaceInfo.DisplayNetworkInterfaceType = networkInterfaceInfo.DisplayNetworkInterfaceType + " " + iWirelessCount.ToString();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Besides fetching the details, copies the display type from the cached interface with the
        /// same MAC, because the service does not provide it. That copy only works when the cached
        /// interface list has already been filled, which is why RefreshCachedData fills the
        /// interface list before the detailed lists.
        /// </summary>
        static bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed)
        {
            bool bRetVal = false;
            networkInterfaceInfoDetailed = null;
            // Without the network manager the out value stays null and false is returned. No cache
            // lookup is attempted.
            if (_pINetworkManager != null)
            {
                // The MAC string is the only key sent. The details come back as fourteen separate
                // out values, not as arrays, so one call describes one interface.
                _pINetworkManager.GetNetworkInterfaceDetails(strMACAddress,
                                                             out string strValue1,
                                                             out int iValue2,
                                                             out int iValue3,
                                                             out int iValue4,
                                                             out int iValue5,
                                                             out string strValue6,
                                                             out string strValue7,
                                                             out string strValue8,
                                                             out string strValue9,
                                                             out int iValue10,
                                                             out int iValue11,
                                                             out int iWirelessLinkMode,
                                                             out int iAPBand,
                                                             out int iValue14);
                // The MAC passed in is stored as given, not as the service returns it. The fifth
                // value becomes a bool that is true only when it equals 1.
                networkInterfaceInfoDetailed = new NetworkInterfaceInfoDetailed(strMACAddress,
                                                                                strValue1,
                                                                                iValue2,
                                                                                iValue3,
                                                                                iValue4,
                                                                                iValue5 == 1,
                                                                                strValue6,
                                                                                strValue7,
                                                                                strValue8,
                                                                                strValue9,
                                                                                iValue10,
                                                                                iValue11,
                                                                                (MibeNo.WirelessLinkMode)iWirelessLinkMode,
                                                                                (MibeNo.APBand)iAPBand,
                                                                                iValue14);
                // Takes the interface list lock. It is re-entered when called from
                // RefreshCachedData, which already holds it.
                lock (_oLockListNetworkInterfaceInfo)
                {
                    // MAC strings are compared with an exact, case-sensitive match.
                    INetworkInterfaceInfo networkInterfaceInfo = _listNetworkInterfaceInfo.Find(x => x.MACAddress == strMACAddress);
                    // When no cached interface has this MAC, the detailed object keeps whatever
                    // DisplayNetworkInterfaceType it had after construction.
                    if (networkInterfaceInfo != null)
                    {
                        networkInterfaceInfoDetailed.DisplayNetworkInterfaceType = networkInterfaceInfo.DisplayNetworkInterfaceType;
                    }
                }
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool SetNetworkInfoLimits(INetworkInfo networkInfo)
        {
            bool bRetVal = false;
            if (_pINetworkManager != null)
            {
                // Limits are stored per network, keyed by MAC address. By
                // GetCurrentUploadDownloadLimits, -1 means "use the service default".
                _pINetworkManager.SetNetworkLimits(networkInfo.MACAddress, networkInfo.BandwidthUp, networkInfo.BandwidthDown);
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Leaves both values at -1 when the configuration manager is missing; -1 is also the "no
        /// default" marker in GetCurrentUploadDownloadLimits.
        /// </summary>
        static bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown)
        {
            bool bRetVal = false;
            // When RefreshCachedData calls this method, these out arguments are the static default
            // fields. They therefore hold -1 from here until the service's values are written.
            lBandwidthUp = -1;
            lBandwidthDown = -1;
            if (_pIConfigurationManager != null)
            {
                // If this call throws, the out values keep the -1 set above. Inside
                // RefreshCachedData that leaves both static defaults at -1 until a later refresh
                // succeeds.
                _pIConfigurationManager.GetNetworkBandwidthDefaults(out lBandwidthUp, out lBandwidthDown);
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool GetPollInterval(out int iPollInterval)
        {
            bool bRetVal = false;
            iPollInterval = 0;
            if (_pIConfigurationManager != null)
            {
                iPollInterval = _pIConfigurationManager.PollInterval;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool GetHelpBasePath(out string strHelpBasePath)
        {
            bool bRetVal = false;
            // An empty string is what callers get when the manager is missing. Only the return
            // value tells it apart from an empty path reported by the service.
            strHelpBasePath = "";
            if (_pIConfigurationManager != null)
            {
                strHelpBasePath = _pIConfigurationManager.HelpBasePath;
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// The service returns the value as an object; it is turned into an int first, so 0 means
        /// false and any other number means true. A value that cannot become an int makes the call
        /// return false, not throw.
        /// </summary>
        static bool GetConfigurationAttribute(string strAttribute, out bool bValue)
        {
            bool bRetVal = false;
            bValue = false;
            // This calls the object overload, which writes its own log line. This overload then
            // logs again with the converted value, so each read produces two lines.
            bRetVal = GetConfigurationAttribute(strAttribute, out object oValue);
            if (bRetVal)
            {
                try
                {
                    // Example: the string "1" converts to 1 and then to true, and "0" gives false.
                    // "yes" makes Convert.ToInt32 throw FormatException, so the method returns
                    // false and bValue stays false.
                    int iValue = Convert.ToInt32(oValue);
                    bValue = Convert.ToBoolean(iValue);
                }
                catch (Exception)
                {
                    bRetVal = false;
                }
            }
            Logger.Log(string.Format("GetConfigurationAttribute {0} == {1}, {2}", strAttribute, bValue, bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// Convert.ToString on a non-null object does not throw in practice; the catch only keeps
        /// the pattern the same as the other overloads.
        /// </summary>
        static bool GetConfigurationAttribute(string strAttribute, out string strValue)
        {
            bool bRetVal = false;
            strValue = "";
            bRetVal = GetConfigurationAttribute(strAttribute, out object oValue);
            if (bRetVal)
            {
                try
                {
                    strValue = Convert.ToString(oValue);
                }
                catch (Exception)
                {
                    bRetVal = false;
                }
            }
            Logger.Log(string.Format("GetConfigurationAttribute {0} == {1}, {2}", strAttribute, strValue, bRetVal));
            return bRetVal;
        }

        static bool GetConfigurationAttribute(string strAttribute, out int iValue)
        {
            bool bRetVal = false;
            iValue = 0;
            bRetVal = GetConfigurationAttribute(strAttribute, out object oValue);
            if (bRetVal)
            {
                try
                {
                    // Example: a boxed long 5 gives 5. A value above int.MaxValue throws
                    // OverflowException, so the method returns false and iValue stays 0.
                    iValue = Convert.ToInt32(oValue);
                }
                catch (Exception)
                {
                    bRetVal = false;
                }
            }
            Logger.Log(string.Format("GetConfigurationAttribute {0} == {1}, {2}", strAttribute, iValue, bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// A null from the service counts as "attribute not present" and returns false. The typed
        /// overloads build on this.
        /// </summary>
        static bool GetConfigurationAttribute(string strAttribute, out object oValue)
        {
            bool bRetVal = false;
            oValue = null;
            if (_pIConfigurationManager != null)
            {
                // An empty string from the service is not null, so it counts as present and the
                // call returns true.
                oValue = _pIConfigurationManager.GetConfigurationAttribute(strAttribute);
                if (oValue != null)
                {
                    bRetVal = true;
                }
            }
            // Only whether the value was found is logged here, not the value itself. The typed
            // overloads log the converted value.
            Logger.Log(string.Format("GetConfigurationAttribute {0}, {1}", strAttribute, bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// The value is converted to a string only for the log, and that step's failure is ignored,
        /// so a null value still gets passed to the service and logged as empty.
        /// </summary>
        static bool SetConfigurationAttribute(string strAttribute, object oValue)
        {
            bool bRetVal = false;
            string strValue = "";
            if (_pIConfigurationManager != null)
            {
                // The value goes to the service as the original object, so its runtime type
                // decides which COM variant the service receives.
                _pIConfigurationManager.SetConfigurationAttribute(strAttribute, oValue);
                bRetVal = true;
            }
            try
            {
                strValue = oValue.ToString();
            }
            catch
            {
            }
            Logger.Log(string.Format("SetConfigurationAttribute {0} == {1}, {2}", strAttribute, strValue, bRetVal));
            return bRetVal;
        }

        static bool RemoveConfigurationAttribute(string strAttribute)
        {
            bool bRetVal = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.RemoveConfigurationAttribute(strAttribute);
                bRetVal = true;
            }
            Logger.Log(string.Format("RemoveConfigurationAttribute {0}, {1}", strAttribute, bRetVal));
            return bRetVal;
        }

        static bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled)
        {
            bool bRetVal = false;
            bBandwidthControlEnabled = false;
            if (_pIConfigurationManager != null)
            {
                // The service stores this as a mode integer; only 1 reads as enabled, so any other
                // mode reads as disabled.
                bBandwidthControlEnabled = _pIConfigurationManager.BandwidthControlMode == 1;
                bRetVal = true;
            }
            Logger.Log(string.Format("GetBandwidthControlEnabled {0}, {1}", bBandwidthControlEnabled, bRetVal));
            return bRetVal;
        }

        static bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled)
        {
            bool bRetVal = false;
            if (_pIConfigurationManager != null)
            {
                // true writes 1 and false writes 0. Any other mode value the service held is
                // replaced by one of these two on the next write.
                _pIConfigurationManager.BandwidthControlMode = bBandwidthControlEnabled ? 1 : 0;
                bRetVal = true;
            }
            Logger.Log(string.Format("SetBandwidthControlEnabled {0}, {1}", bBandwidthControlEnabled, bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// Checks _pIConfigurationManager but uses _pIActivityManager. A successful connect
        /// requires both, so neither is null at the same time as the other is set.
        /// </summary>
        static bool GetActivityRulesEnabled(out bool bActivityRulesEnabled)
        {
            bool bRetVal = false;
            bActivityRulesEnabled = false;
            if (_pIConfigurationManager != null)
            {
                // Only mode 1 counts as enabled.
                bActivityRulesEnabled = _pIActivityManager.ActivityRulesMode == 1;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool SetActivityRulesEnabled(bool bActivityRulesEnabled)
        {
            bool bRetVal = false;
            if (_pIConfigurationManager != null)
            {
                _pIActivityManager.ActivityRulesMode = bActivityRulesEnabled ? 1 : 0;
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Checks _pIConfigurationManager but uses _pIGroupBoostManager. A successful connect
        /// requires both. MANUAL_OFF is returned when the state cannot be read.
        /// </summary>
        static bool GetGroupBoostEnabledState(out MibeNo.GroupBoostState groupBoostEnabledState)
        {
            bool bRetVal = false;
            groupBoostEnabledState = MibeNo.GroupBoostState.GROUPBOOSTSTATE_MANUAL_OFF;
            if (_pIConfigurationManager != null)
            {
                // The integer is cast to GroupBoostState without a range check.
                groupBoostEnabledState = (MibeNo.GroupBoostState)_pIGroupBoostManager.GroupBoostEnabledState;
                bRetVal = true;
            }
            Logger.Log(string.Format("GetGroupBoostEnabledState {0}, {1}", LogHelper.GetGroupBoostStateStr(groupBoostEnabledState), bRetVal));
            return bRetVal;
        }

        static bool SetGroupBoostEnabledState(MibeNo.GroupBoostState groupBoostEnabledState)
        {
            bool bRetVal = false;
            if (_pIConfigurationManager != null)
            {
                // The enum's integer value is written as it is, so any GroupBoostState member can
                // be sent, not only an on or off state.
                _pIGroupBoostManager.GroupBoostEnabledState = (int)groupBoostEnabledState;
                bRetVal = true;
            }
            Logger.Log(string.Format("SetGroupBoostEnabledState {0}, {1}", LogHelper.GetGroupBoostStateStr(groupBoostEnabledState), bRetVal));
            return bRetVal;
        }

        static bool GetRunDriver(out bool bRun)
        {
            bool bRetVal = false;
            bRun = false;
            if (_pIConfigurationManager != null)
            {
                bRun = _pIConfigurationManager.RunDriver;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool SetRunDriver(bool bRun)
        {
            bool bRetVal = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.RunDriver = bRun;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool GetDynamicBandwidthServiceMode(out MibeNo.DynamicBandwidthServiceMode eDynamicBandwidthServiceMode)
        {
            bool bRetVal = false;
            // OFF is what callers see when the manager is missing; only the false return tells
            // that apart from a real OFF.
            eDynamicBandwidthServiceMode = MibeNo.DynamicBandwidthServiceMode.DYNAMICBANDWIDTHSERVICEMODE_OFF;
            if (_pIConfigurationManager != null)
            {
                eDynamicBandwidthServiceMode = (MibeNo.DynamicBandwidthServiceMode)_pIConfigurationManager.DynamicBandwidthServiceMode;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool SetDynamicBandwidthServiceMode(MibeNo.DynamicBandwidthServiceMode eDynamicBandwidthServiceMode)
        {
            bool bRetVal = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.DynamicBandwidthServiceMode = (int)eDynamicBandwidthServiceMode;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool GetRunAPSuggestionService(out bool bRun)
        {
            bool bRetVal = false;
            bRun = false;
            if (_pIConfigurationManager != null)
            {
                bRun = _pIConfigurationManager.RunAPSuggestionService;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool SetRunAPSuggestionService(bool bRun)
        {
            bool bRetVal = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.RunAPSuggestionService = bRun;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool GetRunSpeedTestOnNetworkConnect(out MibeNo.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType)
        {
            bool bRetVal = false;
            // NEVER is returned when the setting cannot be read; only the bool result tells it
            // apart from a real NEVER.
            eRunSpeedTestOnNetworkConnectType = MibeNo.RunSpeedTestOnNetworkConnectType.RUNSPEEDTESTONNETWORKCONNECTTYPE_NEVER;
            if (_pIConfigurationManager != null)
            {
                eRunSpeedTestOnNetworkConnectType = (MibeNo.RunSpeedTestOnNetworkConnectType)_pIConfigurationManager.RunSpeedTestOnNetworkConnect;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool SetRunSpeedTestOnNetworkConnect(MibeNo.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType)
        {
            bool bRetVal = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.RunSpeedTestOnNetworkConnect = (int)eRunSpeedTestOnNetworkConnectType;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool GetDataCollection(out int iDataCollection)
        {
            bool bRetVal = false;
            iDataCollection = 0;
            if (_pIConfigurationManager != null)
            {
                // The raw integer is returned without interpretation. SetDataCollection writes a
                // value back the same way.
                iDataCollection = _pIConfigurationManager.DataCollection;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool SetDataCollection(int iDataCollection)
        {
            bool bRetVal = false;
            if (_pIConfigurationManager != null)
            {
                _pIConfigurationManager.DataCollection = iDataCollection;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool CancelSpeedTest()
        {
            bool bRetVal = false;
            if (_pISpeedTestManager != null)
            {
                _pISpeedTestManager.Cancel();
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// The action code and parameters are passed to the service as they are. The results array
        /// is empty, never null, when the service manager is missing.
        /// </summary>
        static bool Diagnostics(int iAction, int iParameter1, int iParameter2, string strParameter3, out string[] strArrayDiagnosticsResults)
        {
            bool bRetVal = false;
            strArrayDiagnosticsResults = new string[0];
            if (_pIServiceManager != null)
            {
                // The service fills the results array. The empty array set above is what callers
                // get only when the manager is missing or the call throws.
                _pIServiceManager.Diagnostics(iAction, iParameter1, iParameter2, strParameter3, out strArrayDiagnosticsResults);
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled)
        {
            bMultiInterfaceEnabled = false;
            bool bRetVal = false;
            if (_pIMultiInterfaceManager != null)
            {
                // Only mode 1 counts as enabled.
                bMultiInterfaceEnabled = _pIMultiInterfaceManager.MultiInterfaceMode == 1;
                bRetVal = true;
            }
            Logger.Log(string.Format("GetMultiInterfaceEnabled {0}, {1}", bMultiInterfaceEnabled, bRetVal));
            return bRetVal;
        }

        static bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled)
        {
            bool bRetVal = false;
            if (_pIMultiInterfaceManager != null)
            {
                // Only 0 or 1 is written, matching the read side, which treats only 1 as enabled.
                _pIMultiInterfaceManager.MultiInterfaceMode = bMultiInterfaceEnabled ? 1 : 0;
                bRetVal = true;
            }
            Logger.Log(string.Format("SetMultiInterfaceEnabled {0}, {1}", bMultiInterfaceEnabled, bRetVal));
            return bRetVal;
        }

        static bool GetMultiInterfaceSmartRedirectionEnabled(out bool bMultiInterfaceSmartRedirectionEnabled)
        {
            bMultiInterfaceSmartRedirectionEnabled = false;
            bool bRetVal = false;
            if (_pIMultiInterfaceManager != null)
            {
                bMultiInterfaceSmartRedirectionEnabled = _pIMultiInterfaceManager.MultiInterfaceSmartRedirectionMode == 1;
                bRetVal = true;
            }
            Logger.Log(string.Format("GetMultiInterfaceSmartRedirectionEnabled {0}, {1}", bMultiInterfaceSmartRedirectionEnabled, bRetVal));
            return bRetVal;
        }

        static bool SetMultiInterfaceSmartRedirectionEnabled(bool bMultiInterfaceSmartRedirectionEnabled)
        {
            bool bRetVal = false;
            if (_pIMultiInterfaceManager != null)
            {
                _pIMultiInterfaceManager.MultiInterfaceSmartRedirectionMode = bMultiInterfaceSmartRedirectionEnabled ? 1 : 0;
                bRetVal = true;
            }
            Logger.Log(string.Format("SetMultiInterfaceSmartRedirectionEnabled {0}, {1}", bMultiInterfaceSmartRedirectionEnabled, bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// MANUAL is the value returned when the mode cannot be read; callers must check the bool
        /// return to tell that apart from a real MANUAL.
        /// </summary>
        static bool GetMultiInterfacePriorityMappingMode(out MibeNo.MultiInterfacePriorityMappingMode emultiInterfacePriorityMappingMode)
        {
            emultiInterfacePriorityMappingMode = MibeNo.MultiInterfacePriorityMappingMode.MULTIINTERFACEPRIORITYMAPPINGMODE_MANUAL;
            bool bRetVal = false;
            if (_pIMultiInterfaceManager != null)
            {
                // The value is cast without a range check. An unknown mode becomes an unnamed enum
                // value, and LogHelper receives that same value for the log line.
                emultiInterfacePriorityMappingMode = (MibeNo.MultiInterfacePriorityMappingMode)_pIMultiInterfaceManager.MultiInterfacePriorityMappingMode;
                bRetVal = true;
            }
            Logger.Log(string.Format("GetMultiInterfacePriorityMappingMode {0}, {1}", LogHelper.GetMultiInterfacePriorityMappingModeStr(emultiInterfacePriorityMappingMode), bRetVal));
            return bRetVal;
        }

        static bool SetMultiInterfacePriorityMappingMode(MibeNo.MultiInterfacePriorityMappingMode emultiInterfacePriorityMappingMode)
        {
            bool bRetVal = false;
            if (_pIMultiInterfaceManager != null)
            {
                _pIMultiInterfaceManager.MultiInterfacePriorityMappingMode = (int)emultiInterfacePriorityMappingMode;
                bRetVal = true;
            }
            Logger.Log(string.Format("SetMultiInterfacePriorityMappingMode {0} {1} {2}",
                                     (int)emultiInterfacePriorityMappingMode,
                                     LogHelper.GetMultiInterfacePriorityMappingModeStr(emultiInterfacePriorityMappingMode),
                                     bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// Reads the priority order from whichever routing manager type is active and returns it
        /// sorted by priority number. It returns false, not an empty success, when the service has
        /// no entries. Index i of the three arrays describes one entry.
        /// </summary>
        static bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            listMultiInterfacePriority = new List<IMultiInterfacePriority>();
            bool bRetVal = false;
            // The type is read before any routing call. If it cannot be read, the method returns
            // false with the empty list created above.
            if (GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType))
            {
                // These stay null when the manager for the active type is missing or the type is
                // neither 1 nor 2. The check below then fails and the method returns false.
                int[] arrayPriorityNumbers = null;
                int[] arrayNetworkInterfaceTypes = null;
                string[] arrayMACAddresses = null;
                switch (iMultiInterfaceRoutingManagerType)
                {
                    case 1:
                        if (_pIMultiInterfaceRoutingManagerType1 != null)
                        {
                            // bActive is passed through unchanged; the Type2 call takes the extra
                            // empty string before it.
                            _pIMultiInterfaceRoutingManagerType1.GetPriorityRouting(bActive, out arrayPriorityNumbers, out arrayNetworkInterfaceTypes, out arrayMACAddresses);
                        }
                        break;

                    case 2:
                        if (_pIMultiInterfaceRoutingManagerType2 != null)
                        {
                            _pIMultiInterfaceRoutingManagerType2.GetPriorityRouting(bActive, "", out arrayPriorityNumbers, out arrayNetworkInterfaceTypes, out arrayMACAddresses);
                        }
                        break;
                }

                // The MAC array is not null-checked. Priority numbers and types are present, so it
                // is expected to have the same length.
                if ((arrayPriorityNumbers != null) && (arrayNetworkInterfaceTypes != null) && (arrayPriorityNumbers.Length != 0))
                {
                    for (int iIndex = 0; iIndex < arrayPriorityNumbers.Length; iIndex++)
                    {
                        listMultiInterfacePriority.Add(new MultiInterfacePriority(arrayPriorityNumbers[iIndex],
                                                                                  (MibeNo.NetworkInterfaceType_Type)arrayNetworkInterfaceTypes[iIndex],
                                                                                  arrayMACAddresses[iIndex]));
                    }
                    // Example: priorities 3, 1, 2 come back in the order 1, 2, 3. List.Sort is not
                    // stable, so entries with equal priority numbers may come back in any order.
                    listMultiInterfacePriority.Sort((first, second) => first.PriorityNumber.CompareTo(second.PriorityNumber));
                    bRetVal = true;
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Sorts the caller's list in place by priority number, then sends it as three parallel
        /// arrays. An empty or null list sends nothing and returns false, so this method cannot
        /// clear routing; use ClearMultiInterfaceRoutingTypeData for that.
        /// </summary>
        static bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            bool bRetVal = false;
            if ((listMultiInterfacePriority != null) && (listMultiInterfacePriority.Count > 0))
            {
                // Sorting changes the list the caller passed in.
                listMultiInterfacePriority.Sort((first, second) => first.PriorityNumber.CompareTo(second.PriorityNumber));

                // The arrays are filled after the sort, so index 0 always holds the lowest
                // priority number, and index i of all three arrays describes the same entry.
                int[] arrayPriorityNumbers = new int[listMultiInterfacePriority.Count];
                int[] arrayNetworkInterfaceTypes = new int[listMultiInterfacePriority.Count];
                string[] arrayMACAddresses = new string[listMultiInterfacePriority.Count];
                for (int iIndex = 0; iIndex < listMultiInterfacePriority.Count; iIndex++)
                {
                    // Every entry is logged through its Dump output before the type check, so an
                    // attempt that sends nothing still leaves these lines.
                    Logger.Log("SetMultiInterfacePriorityRouting Dump " + listMultiInterfacePriority[iIndex].Dump());
                    arrayPriorityNumbers[iIndex] = listMultiInterfacePriority[iIndex].PriorityNumber;
                    arrayNetworkInterfaceTypes[iIndex] = (int)listMultiInterfacePriority[iIndex].NetworkInterfaceType_Type;
                    arrayMACAddresses[iIndex] = listMultiInterfacePriority[iIndex].MACAddress;
                }

                // The type is read only after the arrays are built. When the type is neither 1 nor
                // 2, or its manager is missing, nothing is sent and false is returned.
                if (GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType))
                {
                    switch (iMultiInterfaceRoutingManagerType)
                    {
                        case 1:
                            if (_pIMultiInterfaceRoutingManagerType1 != null)
                            {
                                _pIMultiInterfaceRoutingManagerType1.SetPriorityRouting(arrayPriorityNumbers, arrayNetworkInterfaceTypes, arrayMACAddresses);
                                bRetVal = true;
                            }
                            break;

                        case 2:
                            if (_pIMultiInterfaceRoutingManagerType2 != null)
                            {
                                _pIMultiInterfaceRoutingManagerType2.SetPriorityRouting("", arrayPriorityNumbers, arrayNetworkInterfaceTypes, arrayMACAddresses);
                                bRetVal = true;
                            }
                            break;
                    }
                }
            }
            Logger.Log(string.Format("SetMultiInterfacePriorityRouting {0}", bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// Only the Type2 routing manager has a type order. With Type1 this returns false and an
        /// empty list.
        /// </summary>
        static bool GetMultiInterfaceTypeOrder(out IList<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type)
        {
            listNetworkInterfaceType_Type = new List<MibeNo.NetworkInterfaceType_Type>();
            bool bRetVal = false;
            if (GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType))
            {
                if ((iMultiInterfaceRoutingManagerType == 2) && (_pIMultiInterfaceRoutingManagerType2 != null))
                {
                    _pIMultiInterfaceRoutingManagerType2.GetTypeOrder("", out int[] arrayNetworkInterfaceTypes);
                    // An empty order from the service also returns false with an empty list, so
                    // false alone does not mean Type1 is active.
                    if ((arrayNetworkInterfaceTypes != null) && (arrayNetworkInterfaceTypes.Length != 0))
                    {
                        for (int iIndex = 0; iIndex < arrayNetworkInterfaceTypes.Length; iIndex++)
                        {
                            // Each integer is cast to NetworkInterfaceType_Type without a range
                            // check, and the service's order is kept.
                            listNetworkInterfaceType_Type.Add((MibeNo.NetworkInterfaceType_Type)arrayNetworkInterfaceTypes[iIndex]);
                        }
                        bRetVal = true;
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Only valid with the Type2 routing manager and a non-empty list. Anything else returns
        /// false without calling the service.
        /// </summary>
        static bool SetMultiInterfaceTypeOrder(List<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type)
        {
            // All five conditions are checked before any array is built, so an unsupported case
            // sends nothing and allocates nothing.
            bool bRetVal = false;
            if (GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType) &&
                (iMultiInterfaceRoutingManagerType == 2) &&
                (_pIMultiInterfaceRoutingManagerType2 != null) &&
                (listNetworkInterfaceType_Type != null) &&
                (listNetworkInterfaceType_Type.Count > 0))
            {
                // Example: the list [wired, wireless] is sent as the two enum integer values, in
                // the same order.
                int[] arrayNetworkInterfaceTypes = new int[listNetworkInterfaceType_Type.Count];
                for (int iIndex = 0; iIndex < listNetworkInterfaceType_Type.Count; iIndex++)
                {
                    arrayNetworkInterfaceTypes[iIndex] = (int)listNetworkInterfaceType_Type[iIndex];
                }
                _pIMultiInterfaceRoutingManagerType2.SetTypeOrder("", arrayNetworkInterfaceTypes);
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Only the Type2 routing manager has a signal-strength minimum; with Type1 this returns
        /// false and 0.
        /// </summary>
        static bool GetMultiInterfaceSignalStrengthMinimum(out int iSignalStrengthMinimum)
        {
            iSignalStrengthMinimum = 0;
            bool bRetVal = false;
            if (GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType))
            {
                switch (iMultiInterfaceRoutingManagerType)
                {
                    // Only case 2 exists, so with type 1 the switch matches nothing and the out
                    // value stays 0.
                    case 2:
                        if (_pIMultiInterfaceRoutingManagerType2 != null)
                        {
                            iSignalStrengthMinimum = _pIMultiInterfaceRoutingManagerType2.GetSignalStrengthMinimum("");
                            bRetVal = true;
                        }
                        break;
                }
            }
            return bRetVal;
        }

        static bool SetMultiInterfaceSignalStrengthMinimum(int iSignalStrengthMinimum)
        {
            bool bRetVal = false;
            if (GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType))
            {
                switch (iMultiInterfaceRoutingManagerType)
                {
                    case 2:
                        if (_pIMultiInterfaceRoutingManagerType2 != null)
                        {
                            // With Type1 active nothing is sent and false is returned. Under Type2
                            // the minimum goes to the service unchecked.
                            _pIMultiInterfaceRoutingManagerType2.SetSignalStrengthMinimum("", iSignalStrengthMinimum);
                            bRetVal = true;
                        }
                        break;
                }
            }
            return bRetVal;
        }

        static bool GetSpeedTestServerDetails(int iServerIndex, out string strTargetHostName, out string strHostedBy, out string strServerLocation, out string strDistance, out string strLatency)
        {
            bool bRetVal = false;
            strTargetHostName = "";
            strHostedBy = "";
            strServerLocation = "";
            strDistance = "";
            strLatency = "";
            if (_pISpeedTestManager != null)
            {
                // The index is passed through. The five out strings stay empty when the manager is
                // missing; otherwise whatever the service fills in is returned unchanged.
                _pISpeedTestManager.GetServerDetails(iServerIndex, out strTargetHostName, out strHostedBy, out strServerLocation, out strDistance, out strLatency);
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// The test runs against the network's ID. A null network returns false without throwing.
        /// This blocks until the service returns a result.
        /// </summary>
        static bool RunDownloadSpeedTest(INetworkInfo networkInfo, out long lBandwidthDown)
        {
            bool bRetVal = false;
            lBandwidthDown = 0;
            if ((_pISpeedTestManager != null) && (networkInfo != null))
            {
                _pISpeedTestManager.RunDownloadTest(networkInfo.ID, out lBandwidthDown);
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool RunUploadSpeedTest(INetworkInfo networkInfo, out long lBandwidthUp)
        {
            bool bRetVal = false;
            lBandwidthUp = 0;
            if ((_pISpeedTestManager != null) && (networkInfo != null))
            {
                // As in the download test, the service receives the network's ID, and this call
                // returns only when the service call does.
                _pISpeedTestManager.RunUploadTest(networkInfo.ID, out lBandwidthUp);
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool IsSpeedTestRunning(out bool bRunning)
        {
            bool bRetVal = false;
            bRunning = false;
            if (_pISpeedTestManager != null)
            {
                bRunning = _pISpeedTestManager.IsRunning;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool GetCurrentProfile(out string strProfile)
        {
            bool bRetVal = false;
            strProfile = "";
            if (_pIConfigurationFileManager != null)
            {
                strProfile = _pIConfigurationFileManager.CurrentProfile;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool SetCurrentProfile(string strProfile)
        {
            bool bRetVal = false;
            if (_pIConfigurationFileManager != null)
            {
                _pIConfigurationFileManager.CurrentProfile = strProfile;
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool DownloadDataFiles()
        {
            bool bRetVal = false;
            if (_pIConfigurationFileManager != null)
            {
                _pIConfigurationFileManager.DownloadDataFiles();
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Keys the scores by cached interface object, so the dictionary uses reference identity.
        /// Matching is by MAC; a scored MAC with no cached interface is dropped. Only call this
        /// after the cache has been filled.
        /// </summary>
        static bool GetInterfaceScores(out Dictionary<INetworkInterfaceInfo, int> dictionaryNetworkInterfaceInfoToScore)
        {
            bool bRetVal = false;
            dictionaryNetworkInterfaceInfoToScore = new Dictionary<INetworkInterfaceInfo, int>();
            if (_pIScoringManager != null)
            {
                // Scores come back as two parallel arrays, with MAC i paired with score i.
                _pIScoringManager.GetInterfaceScores(out string[] strArrayMACAddress, out int[] arrayScores);
                // Logs every cached interface as a side effect.
                List<INetworkInterfaceInfo> listNetworkInterfaceInfo = GetNetworkInterfaceInfoList();
                for (int iIndex = 0; iIndex < strArrayMACAddress.Length; iIndex++)
                {
                    // MAC strings are compared exactly, so any difference in letter case or
                    // separators between the scoring data and the cached interfaces drops that
                    // score.
                    INetworkInterfaceInfo networkInterfaceInfo = listNetworkInterfaceInfo.Find(x => x.MACAddress == strArrayMACAddress[iIndex]);
                    if (networkInterfaceInfo != null)
                    {
                        // This is an indexer assignment, so if a MAC appears twice, the later
                        // score replaces the earlier one.
                        dictionaryNetworkInterfaceInfoToScore[networkInterfaceInfo] = arrayScores[iIndex];
                    }
                }
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Keys the scores by freshly fetched access point objects, matched by BSSID. The objects
        /// are new on every call, so keys from two calls never compare equal.
        /// </summary>
        static bool GetAvailableAccessPointScores(out Dictionary<IAccessPointInfo, int> dictionaryAccessPointInfoToScore)
        {
            bool bRetVal = false;
            dictionaryAccessPointInfoToScore = new Dictionary<IAccessPointInfo, int>();
            if (_pIScoringManager != null)
            {
                // BSSID i pairs with score i, the same layout as the interface scores.
                _pIScoringManager.GetAccessPointScores(out string[] strArrayBSSID, out int[] arrayScores);
                // Any exception from this nested call propagates, because the private overload is
                // called, not the retry wrapper.
                GetAvailableAccessPointList(out List<IAccessPointInfo> listAccessPointInfo);
                for (int iIndex = 0; iIndex < strArrayBSSID.Length; iIndex++)
                {
                    // When two access points share a BSSID, Find returns the first one, and only
                    // that object gets the score.
                    IAccessPointInfo accessPointInfo = listAccessPointInfo.Find(x => x.BSSID == strArrayBSSID[iIndex]);
                    if (accessPointInfo != null)
                    {
                        dictionaryAccessPointInfoToScore[accessPointInfo] = arrayScores[iIndex];
                    }
                }
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// The retry pattern used by every internal wrapper below. It retries only when the call
        /// threw and the service no longer answers a ping, and the reconnect worked. The retry
        /// passes false, so recursion stops after one retry. If the call threw but the service
        /// still answers, the failure is returned as false with no retry. A reconnect also runs
        /// ConnectToService, which refreshes the cache itself.
        /// </summary>
        internal static bool RefreshCachedData(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                // A call with no arguments resolves to the parameterless private overload, not to
                // this one, because C# prefers the candidate that needs no default arguments
                // filled in.
                bRetVal = RefreshCachedData();
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = RefreshCachedData(false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetDriverState(out MibeNo.ServiceState eDriverState, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            eDriverState = default(MibeNo.ServiceState);
            try
            {
                bRetVal = GetDriverState(out eDriverState);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetDriverState(out eDriverState, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetWin32ServiceList(bool bOnlyActive, out List<IWin32ServiceInfo> listWin32ServiceInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            // The private method assigns its out list only at its end. On a throw, this empty list
            // is what the caller receives.
            var listWin32ServiceInfoTmp = new List<IWin32ServiceInfo>();
            try
            {
                bRetVal = GetWin32ServiceList(bOnlyActive, out listWin32ServiceInfoTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetWin32ServiceList(bOnlyActive, out listWin32ServiceInfoTmp, false);
                    }
                }
            }
            listWin32ServiceInfo = listWin32ServiceInfoTmp;
            return bRetVal;
        }

        internal static bool GetAvailableAccessPointList(out List<IAccessPointInfo> listAccessPointInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            var listAccessPointInfoTmp = new List<IAccessPointInfo>();
            try
            {
                // After a throw, such as one caused by mismatched array lengths, a service that
                // still answers the ping gets no reconnect. The caller receives false and an empty
                // list.
                bRetVal = GetAvailableAccessPointList(out listAccessPointInfoTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetAvailableAccessPointList(out listAccessPointInfoTmp, false);
                    }
                }
            }
            listAccessPointInfo = listAccessPointInfoTmp;
            return bRetVal;
        }

        internal static bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            var listAccessPointInfoConnectedTmp = new List<IAccessPointInfoConnected>();
            try
            {
                bRetVal = GetConnectedAccessPointDetailsList(out listAccessPointInfoConnectedTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetConnectedAccessPointDetailsList(out listAccessPointInfoConnectedTmp, false);
                    }
                }
            }
            listAccessPointInfoConnected = listAccessPointInfoConnectedTmp;
            return bRetVal;
        }

        internal static bool GetAvailableWifiNetworkInterfaceList(out List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            var listWifiNetworkInterfaceInfoTmp = new List<IWifiNetworkInterfaceInfo>();
            try
            {
                bRetVal = GetAvailableWifiNetworkInterfaceList(out listWifiNetworkInterfaceInfoTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetAvailableWifiNetworkInterfaceList(out listWifiNetworkInterfaceInfoTmp, false);
                    }
                }
            }
            listWifiNetworkInterfaceInfo = listWifiNetworkInterfaceInfoTmp;
            return bRetVal;
        }

        internal static bool GetCategoryList(out List<ICategoryInfo> listCategoryInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            var listCategoryInfoTmp = new List<ICategoryInfo>();
            try
            {
                // A throw on any single per-category rule fetch discards the categories already
                // read, because the private method assigns its list only at the end.
                bRetVal = GetCategoryList(out listCategoryInfoTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetCategoryList(out listCategoryInfoTmp, false);
                    }
                }
            }
            listCategoryInfo = listCategoryInfoTmp;
            return bRetVal;
        }

        internal static bool UpdateCategory(ICategoryInfo categoryInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                // If the first attempt threw after the service had already applied the rule, the
                // retry sends the same values a second time.
                bRetVal = UpdateCategory(categoryInfo);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = UpdateCategory(categoryInfo, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool ClearCategories(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = ClearCategories();
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = ClearCategories(false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetProcessDomainlist(bool bActive, out List<IProcessDomainInfo> listProcessDomainInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            var listProcessDomainInfoTmp = new List<IProcessDomainInfo>();
            try
            {
                bRetVal = GetProcessDomainlist(bActive, out listProcessDomainInfoTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetProcessDomainlist(bActive, out listProcessDomainInfoTmp, false);
                    }
                }
            }

            // Passed through rate tracking even when the fetch failed, in which case an empty list
            // goes in.
            listProcessDomainInfo = _processDomainRateTracking.ProcessForRate(listProcessDomainInfoTmp);

            return bRetVal;
        }

        internal static bool GetRecentDomainList(out List<string> listDomains, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            var listDomainsTmp = new List<string>();
            try
            {
                bRetVal = GetRecentDomainList(out listDomainsTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetRecentDomainList(out listDomainsTmp, false);
                    }
                }
            }
            listDomains = listDomainsTmp;
            return bRetVal;
        }

        internal static bool UpdateRule(IProcessDomainInfo processDomainInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                // The private method logs only after the service call returns. A retried update
                // therefore leaves a single log line, written by the retry.
                bRetVal = UpdateRule(processDomainInfo);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = UpdateRule(processDomainInfo, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool RemoveRule(IProcessDomainInfo processDomainInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = RemoveRule(processDomainInfo);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = RemoveRule(processDomainInfo, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool ClearProcessDomainRules(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = ClearProcessDomainRules();
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = ClearProcessDomainRules(false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool ClearConfigurationData(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = ClearConfigurationData();
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = ClearConfigurationData(false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool ClearMultiInterfaceRoutingTypeData(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                // The private method reads the routing type again, so a retry after a reconnect
                // clears whichever type the service reports at that moment.
                bRetVal = ClearMultiInterfaceRoutingTypeData();
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = ClearMultiInterfaceRoutingTypeData(false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool ClearNetworkInfoAndInterfaceLists(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = ClearNetworkInfoAndInterfaceLists();
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = ClearNetworkInfoAndInterfaceLists(false);
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Same retry pattern, plus one HRESULT that counts as success with no retry. bHasProfile
        /// stays false in that case. The ping and reconnect still run, because only the retry is
        /// turned off.
        /// </summary>
        internal static bool DoesAcessPointHaveAProfile(IAccessPointInfo accessPointInfo, out bool bHasProfile, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            bHasProfile = false;
            try
            {
                bRetVal = DoesAcessPointHaveAProfile(accessPointInfo, out bHasProfile);
            }
            catch (Exception e)
            {
                // Exceptions that are not a COMException give null here and go straight to the
                // usual ping check.
                System.Runtime.InteropServices.COMException parsedException = e as System.Runtime.InteropServices.COMException;
                // With this HRESULT the call reports success and no profile; see the method
                // comment above.
                if ((parsedException != null) && (parsedException.HResult == unchecked((int)0x8000000A)))
                {
                    bRetVal = true;
                    // Turning off the retry keeps this true result from being replaced by a second
                    // call. bHasProfile keeps the value from the failed first attempt.
                    bRetryOnFailure = false;
                }

                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = DoesAcessPointHaveAProfile(accessPointInfo, out bHasProfile, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool ConnectToAccessPoint(IAccessPointInfo accessPointInfo, List<string> listPreferredBSSID, string strInterfaceGUID, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                // A retry repeats the whole connection request on the new connection, with the
                // same SSID, BSSID list and interface GUID.
                bRetVal = ConnectToAccessPoint(accessPointInfo, listPreferredBSSID, strInterfaceGUID);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = ConnectToAccessPoint(accessPointInfo, listPreferredBSSID, strInterfaceGUID, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetMultiStationCount(out int iCount, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            iCount = 0;
            try
            {
                bRetVal = GetMultiStationCount(out iCount);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetMultiStationCount(out iCount, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetMultiStationCount(int iCount, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetMultiStationCount(iCount);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetMultiStationCount(iCount, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetNetworkInfoList(out List<INetworkInfo> listNetworkInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            listNetworkInfo = new List<INetworkInfo>();
            try
            {
                // The private method replaces this list as soon as it starts, so on a throw the
                // caller gets the empty list created there. When the out target is a cached field,
                // that field is already empty at that point.
                bRetVal = GetNetworkInfoList(out listNetworkInfo);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetNetworkInfoList(out listNetworkInfo, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetNetworkInterfaceList(out List<INetworkInterfaceInfo> listNetworkInterfaceInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            listNetworkInterfaceInfo = new List<INetworkInterfaceInfo>();
            try
            {
                // Unlike most list getters in this class, the private method assigns its out list
                // before calling the service, so a throw returns that empty list.
                bRetVal = GetNetworkInterfaceList(out listNetworkInterfaceInfo);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetNetworkInterfaceList(out listNetworkInterfaceInfo, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            networkInterfaceInfoDetailed = null;
            try
            {
                // On a throw the detailed out value is null, not an empty object, so callers must
                // check the return value before using it.
                bRetVal = GetNetworkInterfaceDetails(strMACAddress, out networkInterfaceInfoDetailed);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetNetworkInterfaceDetails(strMACAddress, out networkInterfaceInfoDetailed, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetNetworkInfoLimits(INetworkInfo networkInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetNetworkInfoLimits(networkInfo);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetNetworkInfoLimits(networkInfo, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            // -1 here matches the private method and the "no default" meaning that
            // GetCurrentUploadDownloadLimits uses.
            lBandwidthUp = -1;
            lBandwidthDown = -1;
            try
            {
                bRetVal = GetDefaultNetworkInterfaceLimits(out lBandwidthUp, out lBandwidthDown);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetDefaultNetworkInterfaceLimits(out lBandwidthUp, out lBandwidthDown, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetPollInterval(out int iPollInterval, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            iPollInterval = 0;
            try
            {
                // 0 is what callers get on any failure; the private method also leaves 0 when the
                // manager is missing.
                bRetVal = GetPollInterval(out iPollInterval);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetPollInterval(out iPollInterval, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetHelpBasePath(out string strHelpBasePath, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            strHelpBasePath = "";
            try
            {
                bRetVal = GetHelpBasePath(out strHelpBasePath);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetHelpBasePath(out strHelpBasePath, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetConfigurationAttribute(string strAttribute, out string strValue, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            strValue = "";
            try
            {
                // Two arguments select the private string overload, which calls the object
                // overload without a retry. Conversion errors are caught there and never reach
                // this catch.
                bRetVal = GetConfigurationAttribute(strAttribute, out strValue);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetConfigurationAttribute(strAttribute, out strValue, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetConfigurationAttribute(string strAttribute, out object oValue, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            oValue = null;
            try
            {
                bRetVal = GetConfigurationAttribute(strAttribute, out oValue);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetConfigurationAttribute(strAttribute, out oValue, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetConfigurationAttribute(string strAttribute, out bool bValue, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            bValue = false;
            try
            {
                // A value that cannot become an int is caught inside the private overload and
                // returned as false, so only COM failures lead to the ping and reconnect here.
                bRetVal = GetConfigurationAttribute(strAttribute, out bValue);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetConfigurationAttribute(strAttribute, out bValue, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetConfigurationAttribute(string strAttribute, out int iValue, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            iValue = 0;
            try
            {
                bRetVal = GetConfigurationAttribute(strAttribute, out iValue);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetConfigurationAttribute(strAttribute, out iValue, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetConfigurationAttribute(string strAttribute, object oValue, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                // The retry receives the same value object, so the service gets the same object on
                // both attempts.
                bRetVal = SetConfigurationAttribute(strAttribute, oValue);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetConfigurationAttribute(strAttribute, oValue, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool RemoveConfigurationAttribute(string strAttribute, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = RemoveConfigurationAttribute(strAttribute);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = RemoveConfigurationAttribute(strAttribute, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            bBandwidthControlEnabled = false;
            try
            {
                bRetVal = GetBandwidthControlEnabled(out bBandwidthControlEnabled);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetBandwidthControlEnabled(out bBandwidthControlEnabled, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetBandwidthControlEnabled(bBandwidthControlEnabled);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetBandwidthControlEnabled(bBandwidthControlEnabled, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetActivityRulesEnabled(out bool bActivityRulesEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            bActivityRulesEnabled = false;
            try
            {
                bRetVal = GetActivityRulesEnabled(out bActivityRulesEnabled);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetActivityRulesEnabled(out bActivityRulesEnabled, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetActivityRulesEnabled(bool bActivityRulesEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetActivityRulesEnabled(bActivityRulesEnabled);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetActivityRulesEnabled(bActivityRulesEnabled, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetGroupBoostEnabledState(out MibeNo.GroupBoostState groupBoostEnabledState, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            groupBoostEnabledState = MibeNo.GroupBoostState.GROUPBOOSTSTATE_MANUAL_OFF;
            try
            {
                bRetVal = GetGroupBoostEnabledState(out groupBoostEnabledState);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetGroupBoostEnabledState(out groupBoostEnabledState, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetGroupBoostEnabledState(MibeNo.GroupBoostState groupBoostEnabledState, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetGroupBoostEnabledState(groupBoostEnabledState);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetGroupBoostEnabledState(groupBoostEnabledState, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetRunDriver(out bool bRun, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            bRun = false;
            try
            {
                bRetVal = GetRunDriver(out bRun);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetRunDriver(out bRun, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetRunDriver(bool bRun, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetRunDriver(bRun);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetRunDriver(bRun, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetDynamicBandwidthServiceMode(out MibeNo.DynamicBandwidthServiceMode eDynamicBandwidthServiceMode, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            eDynamicBandwidthServiceMode = MibeNo.DynamicBandwidthServiceMode.DYNAMICBANDWIDTHSERVICEMODE_OFF;
            try
            {
                bRetVal = GetDynamicBandwidthServiceMode(out eDynamicBandwidthServiceMode);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetDynamicBandwidthServiceMode(out eDynamicBandwidthServiceMode, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetDynamicBandwidthServiceMode(MibeNo.DynamicBandwidthServiceMode eDynamicBandwidthServiceMode, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetDynamicBandwidthServiceMode(eDynamicBandwidthServiceMode);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetDynamicBandwidthServiceMode(eDynamicBandwidthServiceMode, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetRunAPSuggestionService(out bool bRun, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            bRun = false;
            try
            {
                bRetVal = GetRunAPSuggestionService(out bRun);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetRunAPSuggestionService(out bRun, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetRunAPSuggestionService(bool bRun, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetRunAPSuggestionService(bRun);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetRunAPSuggestionService(bRun, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetRunSpeedTestOnNetworkConnect(out MibeNo.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            eRunSpeedTestOnNetworkConnectType = MibeNo.RunSpeedTestOnNetworkConnectType.RUNSPEEDTESTONNETWORKCONNECTTYPE_NEVER;
            try
            {
                bRetVal = GetRunSpeedTestOnNetworkConnect(out eRunSpeedTestOnNetworkConnectType);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetRunSpeedTestOnNetworkConnect(out eRunSpeedTestOnNetworkConnectType, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetRunSpeedTestOnNetworkConnect(MibeNo.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetRunSpeedTestOnNetworkConnect(eRunSpeedTestOnNetworkConnectType);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetRunSpeedTestOnNetworkConnect(eRunSpeedTestOnNetworkConnectType, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetDataCollection(out int iDataCollection, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            iDataCollection = 0;
            try
            {
                bRetVal = GetDataCollection(out iDataCollection);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetDataCollection(out iDataCollection, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetDataCollection(int iDataCollection, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetDataCollection(iDataCollection);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetDataCollection(iDataCollection, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool CancelSpeedTest(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = CancelSpeedTest();
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = CancelSpeedTest(false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool Diagnostics(int iAction, int iParameter1, int iParameter2, string strParameter3, out string[] strArrayDiagnosticsResults, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            strArrayDiagnosticsResults = new string[0];
            try
            {
                // The action and parameters go to the retry unchanged. On failure the caller gets
                // an empty array, never null.
                bRetVal = Diagnostics(iAction, iParameter1, iParameter2, strParameter3, out strArrayDiagnosticsResults);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = Diagnostics(iAction, iParameter1, iParameter2, strParameter3, out strArrayDiagnosticsResults, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            bMultiInterfaceEnabled = false;
            try
            {
                bRetVal = GetMultiInterfaceEnabled(out bMultiInterfaceEnabled);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetMultiInterfaceEnabled(out bMultiInterfaceEnabled, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetMultiInterfaceEnabled(bMultiInterfaceEnabled);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetMultiInterfaceEnabled(bMultiInterfaceEnabled, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetMultiInterfaceSmartRedirectionEnabled(out bool bMultiInterfaceSmartRedirectionEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            bMultiInterfaceSmartRedirectionEnabled = false;
            try
            {
                bRetVal = GetMultiInterfaceSmartRedirectionEnabled(out bMultiInterfaceSmartRedirectionEnabled);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetMultiInterfaceSmartRedirectionEnabled(out bMultiInterfaceSmartRedirectionEnabled, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetMultiInterfaceSmartRedirectionEnabled(bool bMultiInterfaceSmartRedirectionEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetMultiInterfaceSmartRedirectionEnabled(bMultiInterfaceSmartRedirectionEnabled);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetMultiInterfaceSmartRedirectionEnabled(bMultiInterfaceSmartRedirectionEnabled, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetMultiInterfacePriorityMappingMode(out MibeNo.MultiInterfacePriorityMappingMode emultiInterfacePriorityMappingMode, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            emultiInterfacePriorityMappingMode = MibeNo.MultiInterfacePriorityMappingMode.MULTIINTERFACEPRIORITYMAPPINGMODE_MANUAL;
            try
            {
                bRetVal = GetMultiInterfacePriorityMappingMode(out emultiInterfacePriorityMappingMode);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetMultiInterfacePriorityMappingMode(out emultiInterfacePriorityMappingMode, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetMultiInterfacePriorityMappingMode(MibeNo.MultiInterfacePriorityMappingMode emultiInterfacePriorityMappingMode, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetMultiInterfacePriorityMappingMode(emultiInterfacePriorityMappingMode);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetMultiInterfacePriorityMappingMode(emultiInterfacePriorityMappingMode, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            iMultiInterfaceRoutingManagerType = 0;
            try
            {
                // Any failure leaves 0, which every routing switch in this class treats as no
                // match.
                bRetVal = GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType, false);
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Always returns false and contacts nothing; the retry flag has no effect.
        /// </summary>
        internal static bool SetMultiInterfaceRoutingManagerType(int iMultiInterfaceRoutingManagerType, bool bRetryOnFailure = true)
        {
            return false;
        }

        internal static bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority, bool bRetryOnFailure = true)
        {
            listMultiInterfacePriority = new List<IMultiInterfacePriority>();
            bool bRetVal = false;

            try
            {
                // The private method assigns the out list before contacting the service, so on a
                // throw the caller receives that empty list.
                bRetVal = GetMultiInterfacePriorityRouting(bActive, out listMultiInterfacePriority);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetMultiInterfacePriorityRouting(bActive, out listMultiInterfacePriority, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                // The private method sorts the caller's list in place on the first attempt. A
                // retry therefore receives the list already sorted, and sorting it again leaves
                // the order as it is.
                bRetVal = SetMultiInterfacePriorityRouting(listMultiInterfacePriority);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetMultiInterfacePriorityRouting(listMultiInterfacePriority, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetMultiInterfaceTypeOrder(out IList<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            listNetworkInterfaceType_Type = new List<MibeNo.NetworkInterfaceType_Type>();

            try
            {
                bRetVal = GetMultiInterfaceTypeOrder(out listNetworkInterfaceType_Type);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetMultiInterfaceTypeOrder(out listNetworkInterfaceType_Type, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetMultiInterfaceTypeOrder(List<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetMultiInterfaceTypeOrder(listNetworkInterfaceType_Type);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetMultiInterfaceTypeOrder(listNetworkInterfaceType_Type, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetMultiInterfaceSignalStrengthMinimum(out int iSignalStrengthMinimum, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            iSignalStrengthMinimum = 0;

            try
            {
                bRetVal = GetMultiInterfaceSignalStrengthMinimum(out iSignalStrengthMinimum);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetMultiInterfaceSignalStrengthMinimum(out iSignalStrengthMinimum, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetMultiInterfaceSignalStrengthMinimum(int iSignalStrengthMinimum, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetMultiInterfaceSignalStrengthMinimum(iSignalStrengthMinimum);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetMultiInterfaceSignalStrengthMinimum(iSignalStrengthMinimum, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool ClearPriorityConnectionCountTriggeredRules(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = ClearPriorityConnectionCountTriggeredRules();
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = ClearPriorityConnectionCountTriggeredRules(false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetPriorityConnectionCountTriggeredRuleList(out List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfoTmp = new List<IPriorityConnectionCountTriggeredInfo>();
            try
            {
                bRetVal = GetPriorityConnectionCountTriggeredRuleList(out listPriorityConnectionCountTriggeredInfoTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetPriorityConnectionCountTriggeredRuleList(out listPriorityConnectionCountTriggeredInfoTmp, false);
                    }
                }
            }
            listPriorityConnectionCountTriggeredInfo = listPriorityConnectionCountTriggeredInfoTmp;
            return bRetVal;
        }

        internal static bool GetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, out List<IServiceActionInfo> listServiceActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            List<IServiceActionInfo> listServiceActionInfoTmp = new List<IServiceActionInfo>();
            try
            {
                bRetVal = GetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, out listServiceActionInfoTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, out listServiceActionInfoTmp, false);
                    }
                }
            }
            listServiceActionInfo = listServiceActionInfoTmp;
            return bRetVal;
        }

        internal static bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                // A null action list throws inside the private method. If the service still
                // answers the ping, false comes back with no retry.
                bRetVal = SetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, listServiceActionInfo);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, listServiceActionInfo, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = RemovePriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = RemovePriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool ClearBoostedGroups(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = ClearBoostedGroups();
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = ClearBoostedGroups(false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetBoostedGroupPriorityList(out List<int> listGroupBoostPriroities, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            List<int> listGroupBoostPriroitiesTmp = new List<int>();
            try
            {
                bRetVal = GetBoostedGroupPriorityList(out listGroupBoostPriroitiesTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetBoostedGroupPriorityList(out listGroupBoostPriroitiesTmp, false);
                    }
                }
            }
            listGroupBoostPriroities = listGroupBoostPriroitiesTmp;
            return bRetVal;
        }

        internal static bool GetBoostedGroupPriorityActionList(int iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            List<IGroupBoostActionInfo> listGroupBoostActionInfoTmp = new List<IGroupBoostActionInfo>();
            try
            {
                bRetVal = GetBoostedGroupPriorityActionList(iPriority, out listGroupBoostActionInfoTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetBoostedGroupPriorityActionList(iPriority, out listGroupBoostActionInfoTmp, false);
                    }
                }
            }
            listGroupBoostActionInfo = listGroupBoostActionInfoTmp;
            return bRetVal;
        }

        internal static bool SetBoostedGroupPriorityActionList(int iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetBoostedGroupPriorityActionList(iPriority, listGroupBoostActionInfo);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetBoostedGroupPriorityActionList(iPriority, listGroupBoostActionInfo, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool ClearBoostedGroupPriorityActionList(int iPriority, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = ClearBoostedGroupPriorityActionList(iPriority);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = ClearBoostedGroupPriorityActionList(iPriority, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetBoostedGroupCategoryList(out List<string> listGroupBoostCategories, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            List<string> listGroupBoostCategoriesTmp = new List<string>();
            try
            {
                bRetVal = GetBoostedGroupCategoryList(out listGroupBoostCategoriesTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetBoostedGroupCategoryList(out listGroupBoostCategoriesTmp, false);
                    }
                }
            }
            listGroupBoostCategories = listGroupBoostCategoriesTmp;
            return bRetVal;
        }

        internal static bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            List<IGroupBoostActionInfo> listGroupBoostActionInfoTmp = new List<IGroupBoostActionInfo>();
            try
            {
                bRetVal = GetBoostedGroupCategoryActionList(strCategory, out listGroupBoostActionInfoTmp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetBoostedGroupCategoryActionList(strCategory, out listGroupBoostActionInfoTmp, false);
                    }
                }
            }
            listGroupBoostActionInfo = listGroupBoostActionInfoTmp;
            return bRetVal;
        }

        internal static bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetBoostedGroupCategoryActionList(strCategory, listGroupBoostActionInfo);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetBoostedGroupCategoryActionList(strCategory, listGroupBoostActionInfo, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool ClearBoostedGroupCategoryActionList(string strCategory, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = ClearBoostedGroupCategoryActionList(strCategory);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = ClearBoostedGroupCategoryActionList(strCategory, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            iCPUUsage = -1;
            lMemoryUsage = -1;
            try
            {
                // -1 for both values marks "not read", matching the private method's defaults.
                bRetVal = GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetState(int iState, int iQualifier, int iInformation1, int iInformatinon2, string strInformation1, string strInformation2, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetState(iState, iQualifier, iInformation1, iInformatinon2, strInformation1, strInformation2);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetState(iState, iQualifier, iInformation1, iInformatinon2, strInformation1, strInformation2, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetSpeedTestServerDetails(int iServerIndex,
                                                       out string strTargetHostName,
                                                       out string strHostedBy,
                                                       out string strServerLocation,
                                                       out string strDistance,
                                                       out string strLatency,
                                                       bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            strTargetHostName = "";
            strHostedBy = "";
            strServerLocation = "";
            strDistance = "";
            strLatency = "";
            try
            {
                bRetVal = GetSpeedTestServerDetails(iServerIndex, out strTargetHostName, out strHostedBy, out strServerLocation, out strDistance, out strLatency);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetSpeedTestServerDetails(iServerIndex, out strTargetHostName, out strHostedBy, out strServerLocation, out strDistance, out strLatency, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool RunDownloadSpeedTest(INetworkInfo networkInfo, out long lBandwidthDown, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            lBandwidthDown = 0;
            try
            {
                // A retry runs a whole new download test after reconnecting, so the caller can
                // wait through two tests before getting a result.
                bRetVal = RunDownloadSpeedTest(networkInfo, out lBandwidthDown);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = RunDownloadSpeedTest(networkInfo, out lBandwidthDown, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool RunUploadSpeedTest(INetworkInfo networkInfo, out long lBandwidthUp, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            lBandwidthUp = 0;
            try
            {
                bRetVal = RunUploadSpeedTest(networkInfo, out lBandwidthUp);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = RunUploadSpeedTest(networkInfo, out lBandwidthUp, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool IsSpeedTestRunning(out bool bRunning, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            bRunning = false;
            try
            {
                bRetVal = IsSpeedTestRunning(out bRunning);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = IsSpeedTestRunning(out bRunning, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetCurrentProfile(out string strProfile, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            strProfile = "";
            try
            {
                bRetVal = GetCurrentProfile(out strProfile);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetCurrentProfile(out strProfile, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool SetCurrentProfile(string strProfile, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = SetCurrentProfile(strProfile);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = SetCurrentProfile(strProfile, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool DownloadDataFiles(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            try
            {
                bRetVal = DownloadDataFiles();
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = DownloadDataFiles(false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetInterfaceScores(out Dictionary<INetworkInterfaceInfo, int> dictionaryNetworkInterfaceInfoToScore, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            dictionaryNetworkInterfaceInfoToScore = new Dictionary<INetworkInterfaceInfo, int>();
            try
            {
                bRetVal = GetInterfaceScores(out dictionaryNetworkInterfaceInfoToScore);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetInterfaceScores(out dictionaryNetworkInterfaceInfoToScore, false);
                    }
                }
            }
            return bRetVal;
        }

        internal static bool GetAvailableAccessPointScores(out Dictionary<IAccessPointInfo, int> dictionaryAccessPointInfoToScore, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;
            dictionaryAccessPointInfoToScore = new Dictionary<IAccessPointInfo, int>();
            try
            {
                bRetVal = GetAvailableAccessPointScores(out dictionaryAccessPointInfoToScore);
            }
            catch (Exception)
            {
                if (!PingService())
                {
                    if (ServiceConnection.ReConnectToService() && bRetryOnFailure)
                    {
                        bRetVal = GetAvailableAccessPointScores(out dictionaryAccessPointInfoToScore, false);
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Every cache getter returns a copy taken under the list's lock, so callers can enumerate
        /// it while a background refresh rebuilds the original. The elements themselves are shared,
        /// not copied.
        /// </summary>
        internal static List<INetworkInfo> GetNetworkInfoList()
        {
            lock (_oLockListNetworkInfo)
            {
                return _listNetworkInfo.ToList();
            }
        }

        internal static List<INetworkInterfaceInfoDetailed> GetNetworkInterfaceInfoDetailedList()
        {
            lock (_oLockListNetworkInterfaceInfoDetailed)
            {
                return _listNetworkInterfaceInfoDetailed.ToList();
            }
        }

        /// <summary>
        /// Logs each interface before the copy is made; a failing dump is logged and skipped, so it
        /// never stops the list from being returned.
        /// </summary>
        internal static List<INetworkInterfaceInfo> GetNetworkInterfaceInfoList()
        {
            lock (_oLockListNetworkInterfaceInfo)
            {
                // The logging loop runs under the same lock as the copy, so the entries logged are
                // exactly the entries returned.
                foreach (INetworkInterfaceInfo networkInterfaceInfo in _listNetworkInterfaceInfo)
                {
                    try
                    {
                        Logger.Log("GetNetworkInterfaceInfoList -> " + networkInterfaceInfo.DumpNoPII());
                    }
                    catch (Exception e)
                    {
                        Logger.Log(String.Format("GetNetworkInterfaceInfoList DumpNoPII FAILED with exception -> {0}", e));
                    }

                }
                return _listNetworkInterfaceInfo.ToList();
            }
        }

        internal static List<INetworkInfo> GetCurrentlyConnectedNetworkInfoList()
        {
            lock (_oLockListNetworkInfoCurrentlyConnected)
            {
                return _listNetworkInfoCurrentlyConnected.ToList();
            }
        }

        internal static List<INetworkInterfaceInfo> GetCurrentlyConnectedNetworkInterfaceInfoList()
        {
            lock (_oLockListNetworkInterfaceInfoCurrentlyConnected)
            {
                return _listNetworkInterfaceInfoCurrentlyConnected.ToList();
            }
        }

        internal static List<INetworkInterfaceInfoDetailed> GetCurrentlyConnectedNetworkInterfaceInfoDetailedList()
        {
            lock (_oLockListNetworkInterfaceInfoDetailedCurrentlyConnected)
            {
                return _listNetworkInterfaceInfoDetailedCurrentlyConnected.ToList();
            }
        }

        /// <summary>
        /// -1 and false mean the interface ID is not in the map, which also happens before the
        /// first refresh or when the interface's network ID was not in the network list.
        /// </summary>
        internal static bool GetNetworkInfoIDFromNetworkInterfaceInfoID(int iNetworkInterfaceInfoID, out int iNetworkInfoID)
        {
            bool bRetVal = false;
            iNetworkInfoID = -1;
            INetworkInfo networkInfo = GetNetworkInfoForNetworkInterfaceInfoID(iNetworkInterfaceInfoID);
            if (networkInfo != null)
            {
                iNetworkInfoID = networkInfo.ID;
                bRetVal = true;
            }
            return bRetVal;
        }

        internal static INetworkInfo GetNetworkInfoForNetworkInterfaceInfoID(int iNetworkInterfaceInfoID)
        {
            INetworkInfo networkInfo = null;
            lock (_oLockDictionaryNetworkInterfaceInfoIDToNetworkInfo)
            {
                // ContainsKey and the indexer both run under the same lock, so a refresh cannot
                // clear the map between them.
                if (_dictionaryNetworkInterfaceInfoIDToNetworkInfo.ContainsKey(iNetworkInterfaceInfoID))
                {
                    networkInfo = _dictionaryNetworkInterfaceInfoIDToNetworkInfo[iNetworkInterfaceInfoID];
                }
            }
            return networkInfo;
        }

        /// <summary>
        /// The checks go from most specific to most general wireless type, so the first match wins.
        /// The device is passed as unknown because only the type is compared. An unmatched type
        /// gets the unknown-network string.
        /// </summary>
        internal static string GetNetworkInterfaceStringFromType(MibeNo.NetworkInterfaceType_Type networkInterfaceType_Type)
        {
            string strNetworkInterfaceType = ZaldeLio.Properties.Resource.strUnknownNetwork;

            NetworkInterfaceType networkInterfaceType = new NetworkInterfaceType(networkInterfaceType_Type, MibeNo.NetworkInterfaceType_Device.NETWORKINTERFACETYPE_DEVICE_UNKNOWN);
            if (networkInterfaceType.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD))
            {
                strNetworkInterfaceType = ZaldeLio.Properties.Resource.strKillerNetworkType11AD;
            }
            else if (networkInterfaceType.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC))
            {
                strNetworkInterfaceType = ZaldeLio.Properties.Resource.strKillerNetworkType11AC;
            }

            else if (networkInterfaceType.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE))
            {
                strNetworkInterfaceType = ZaldeLio.Properties.Resource.strKillerNetworkTypeLTE;
            }

            else if (networkInterfaceType.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS))
            {
                strNetworkInterfaceType = ZaldeLio.Properties.Resource.strKillerNetworkTypeWireless;
            }
            else if (networkInterfaceType.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED))
            {
                strNetworkInterfaceType = ZaldeLio.Properties.Resource.strKillerNetworkTypeWired;
            }
            return strNetworkInterfaceType;
        }

        /// <summary>
        /// Inverse of GetNetworkInterfaceStringFromType. It compares against the same localized
        /// resources, so it only matches strings produced in the same UI culture. Unmatched strings
        /// map to UNKNOWN, including the unknown-network string.
        /// </summary>
        internal static MibeNo.NetworkInterfaceType_Type GetNetworkInterfaceTypeFromString(string strNetworkInterfaceType)
        {
            var networkInterfaceType_Type = MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_UNKNOWN;
            // Example: the wired resource string returns WIRED, while the same word in a different
            // letter case returns UNKNOWN, because == on strings is an ordinal, case-sensitive
            // comparison.
            if (strNetworkInterfaceType == ZaldeLio.Properties.Resource.strKillerNetworkType11AD)
            {
                networkInterfaceType_Type = MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD;
            }
            else if (strNetworkInterfaceType == ZaldeLio.Properties.Resource.strKillerNetworkType11AC)
            {
                networkInterfaceType_Type = MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC;
            }
            else if (strNetworkInterfaceType == ZaldeLio.Properties.Resource.strKillerNetworkTypeLTE)
            {
                networkInterfaceType_Type = MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE;
            }
            else if (strNetworkInterfaceType == ZaldeLio.Properties.Resource.strKillerNetworkTypeWireless)
            {
                networkInterfaceType_Type = MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS;
            }
            else if (strNetworkInterfaceType == ZaldeLio.Properties.Resource.strKillerNetworkTypeWired)
            {
                networkInterfaceType_Type = MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED;
            }
            return networkInterfaceType_Type;
        }

        static void ServiceConnectionChangedStateCallback(object sender, ServiceConnectionStateEventArgs connectionStateEventArgs)
        {
            // The sender from ServiceConnection is passed on unchanged, unlike the network events,
            // which are raised with a null sender.
            ServiceConnectionChangedState?.Invoke(sender, connectionStateEventArgs);
        }

        /// <summary>
        /// The private priority-connection-count rule methods below take priority, current port
        /// count and previous port count together as the rule's key.
        /// </summary>
        static bool ClearPriorityConnectionCountTriggeredRules()
        {
            bool bRetVal = false;
            if (_pIActivityManager != null)
            {
                _pIActivityManager.ClearPriorityConnectionCountTriggeredRules();
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool GetPriorityConnectionCountTriggeredRuleList(out List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfo)
        {
            bool bRetVal = false;
            List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfoTmp = new List<IPriorityConnectionCountTriggeredInfo>();
            if (_pIActivityManager != null)
            {
                // Three parallel arrays come back; entry i combines priority i with the current
                // and previous port counts at index i.
                _pIActivityManager.GetPriorityConnectionCountTriggeredRuleList(out int[] iArrayPriority, out int[] iArrayCurrentPortCount, out int[] iArrayPreviousPortCount);
                for (int iIndex = 0; iIndex < iArrayPriority.Length; iIndex++)
                {
                    listPriorityConnectionCountTriggeredInfoTmp.Add(new PriorityConnectionCountTriggeredInfo(iArrayPriority[iIndex], iArrayCurrentPortCount[iIndex], iArrayPreviousPortCount[iIndex]));
                }
                bRetVal = true;
            }
            listPriorityConnectionCountTriggeredInfo = listPriorityConnectionCountTriggeredInfoTmp;
            return bRetVal;
        }

        static bool GetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, out List<IServiceActionInfo> listServiceActionInfo)
        {
            bool bRetVal = false;
            List<IServiceActionInfo> listServiceActionInfoTmp = new List<IServiceActionInfo>();
            if (_pIActivityManager != null)
            {
                // The priority and the two port counts are sent together as the key, and the
                // matching actions come back as three parallel arrays.
                _pIActivityManager.GetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo.Priority,
                                                                           priorityConnectionCountTriggeredInfo.CurrentPortCount,
                                                                           priorityConnectionCountTriggeredInfo.PreviousPortCount,
                                                                           out string[] arrayNames,
                                                                           out int[] arrayServiceStates,
                                                                           out bool[] arrayWaits);
                for (int iIndex = 0; iIndex < arrayNames.Length; iIndex++)
                {
                    // The state integer is cast to ServiceState without a range check.
                    listServiceActionInfoTmp.Add(new ServiceActionInfo(arrayNames[iIndex], (MibeNo.ServiceState)arrayServiceStates[iIndex], arrayWaits[iIndex]));
                }
                bRetVal = true;
            }
            listServiceActionInfo = listServiceActionInfoTmp;
            return bRetVal;
        }

        /// <summary>
        /// Sends the actions as three parallel arrays. A null list throws, and the retry wrapper
        /// catches that.
        /// </summary>
        static bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo)
        {
            bool bRetVal = false;
            if (_pIActivityManager != null)
            {
                // LINQ's Count() on a List reads its Count property, so calling it for each array
                // and on each loop test does not enumerate the list.
                string[] arrayNames = new string[listServiceActionInfo.Count()];
                int[] arrayServiceStates = new int[listServiceActionInfo.Count()];
                bool[] arrayWaits = new bool[listServiceActionInfo.Count()];
                for (int iIndex = 0; iIndex < listServiceActionInfo.Count(); iIndex++)
                {
                    arrayNames[iIndex] = listServiceActionInfo[iIndex].Name;
                    arrayServiceStates[iIndex] = (int)listServiceActionInfo[iIndex].ServiceState;
                    arrayWaits[iIndex] = listServiceActionInfo[iIndex].Wait;
                }

                // An empty action list still calls the service, with three zero-length arrays. The
                // group-boost setters, by contrast, skip the call for an empty list.
                _pIActivityManager.SetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo.Priority,
                                                                           priorityConnectionCountTriggeredInfo.CurrentPortCount,
                                                                           priorityConnectionCountTriggeredInfo.PreviousPortCount,
                                                                           arrayNames, 
                                                                           arrayServiceStates,
                                                                           arrayWaits);
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo)
        {
            bool bRetVal = false;
            if (_pIActivityManager != null)
            {
                _pIActivityManager.RemovePriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo.Priority,
                                                                              priorityConnectionCountTriggeredInfo.CurrentPortCount,
                                                                              priorityConnectionCountTriggeredInfo.PreviousPortCount);
                bRetVal = true;
            }
            return bRetVal;
        }

        static bool ClearBoostedGroups()
        {
            bool bRetVal = false;
            if (_pIGroupBoostManager != null)
            {
                _pIGroupBoostManager.ClearBoostedGroups();
                bRetVal = true;
            }

            Logger.Log(string.Format("ClearBoostedGroups, {0}",
                                      bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// Calling ToList on the returned array throws if the service returns null instead of an
        /// empty array.
        /// </summary>
        static bool GetBoostedGroupPriorityList(out List<int> listGroupBoostPriroities)
        {
            bool bRetVal = false;
            List<int> listGroupBoostPriroitiesTmp = new List<int>();
            if (_pIGroupBoostManager != null)
            {
                _pIGroupBoostManager.GetBoostedGroupPriorityList(out int[] arrayGroupBoostPriroities);
                listGroupBoostPriroitiesTmp = arrayGroupBoostPriroities.ToList();
                bRetVal = true;
            }

            listGroupBoostPriroities = listGroupBoostPriroitiesTmp;
            // The count is logged even when the manager is missing, as 0 from the empty list.
            Logger.Log(string.Format("GetBoostedGroupPriorityList Count {0}, {1}",
                                      listGroupBoostPriroities.Count,
                                      bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// Unlike its siblings, this does not check _pIGroupBoostManager. When disconnected, the
        /// NullReferenceException goes to the retry wrapper, which pings, reconnects and retries.
        /// </summary>
        static bool GetBoostedGroupPriorityActionList(int iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bRetVal = false;
            List<IGroupBoostActionInfo> listGroupBoostActionInfoTmp = new List<IGroupBoostActionInfo>();
            _pIGroupBoostManager.GetBoostedGroupPriorityActionList(iPriority, out string[] arrayServiceNames, out int[] arrayIServiceStartTypes, out int[] arrayIServicestates, out bool[] arrayWaits);
            for (int iIndex = 0; iIndex < arrayServiceNames.Length; iIndex++)
            {
                // The priority passed to the factory is the caller's argument, not a value read
                // back from the service.
                listGroupBoostActionInfoTmp.Add(GroupBoostActionInfoFactory.CreateGroupBoostActionInfo(iPriority,
                                                                                                       arrayServiceNames[iIndex],
                                                                                                       (MibeNo.ServiceStart)arrayIServiceStartTypes[iIndex],
                                                                                                       (MibeNo.ServiceState)arrayIServicestates[iIndex],
                                                                                                       arrayWaits[iIndex]));
            }
            // Set unconditionally once the loop finishes. There is no null-manager branch in this
            // method that could return false.
            bRetVal = true;
            listGroupBoostActionInfo = listGroupBoostActionInfoTmp;

            Logger.Log(string.Format("GetBoostedGroupPriorityActionList Priority {0}, {1}",
                                      iPriority,
                                      bRetVal));

            return bRetVal;
        }

        /// <summary>
        /// The arrays are sized to the whole list, but only entries of priority type with this
        /// priority fill their slots. Any other entry leaves a null name and zero values at its
        /// index, and those are still sent. An empty list sends nothing and returns false; use
        /// ClearBoostedGroupPriorityActionList to remove the actions.
        /// </summary>
        static bool SetBoostedGroupPriorityActionList(int iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bRetVal = false;
            // When a manager is present, a null list makes Count() throw ArgumentNullException.
            // With no manager, the && stops first and false is returned.
            if ((_pIGroupBoostManager != null) && (listGroupBoostActionInfo.Count() > 0))
            {
                string[] arrayServiceNames = new string[listGroupBoostActionInfo.Count()];
                int[] arrayIServiceStartTypes = new int[listGroupBoostActionInfo.Count()];
                int[] arrayIServicestates = new int[listGroupBoostActionInfo.Count()];
                bool[] arrayWaits = new bool[listGroupBoostActionInfo.Count()];
                for (int iIndex = 0; iIndex < listGroupBoostActionInfo.Count(); iIndex++)
                {
                    // Example: for priority 2 and a list with a priority-2 action for service A
                    // followed by a priority-3 action for service B, slot 0 gets A's values. Slot
                    // 1 keeps a null name and zeros, and both slots are sent.
                    if ((listGroupBoostActionInfo[iIndex].Type == GroupBoostActionInfoType.ePriority) &&
                        (listGroupBoostActionInfo[iIndex].Priority == iPriority))
                    {
                        arrayServiceNames[iIndex] = listGroupBoostActionInfo[iIndex].ServiceName;
                        arrayIServiceStartTypes[iIndex] = (int)listGroupBoostActionInfo[iIndex].ServiceStartType;
                        arrayIServicestates[iIndex] = (int)listGroupBoostActionInfo[iIndex].ServiceState;
                        arrayWaits[iIndex] = listGroupBoostActionInfo[iIndex].Wait;
                    }
                }
                _pIGroupBoostManager.SetBoostedGroupPriorityActionList(iPriority, 
                                                                       arrayServiceNames, 
                                                                       arrayIServiceStartTypes,
                                                                       arrayIServicestates,
                                                                       arrayWaits);
                bRetVal = true;
            }

            Logger.Log(string.Format("SetBoostedGroupPriorityActionList Priority {0}, {1}",
                                      iPriority,
                                      bRetVal));

            return bRetVal;
        }

        static bool ClearBoostedGroupPriorityActionList(int iPriority)
        {
            bool bRetVal = false;
            if (_pIGroupBoostManager != null)
            {
                _pIGroupBoostManager.ClearBoostedGroupPriorityActionList(iPriority);
                bRetVal = true;
            }
            Logger.Log(string.Format("ClearBoostedGroupPriorityActionList Priority {0}, {1}",
                                      iPriority,
                                      bRetVal));

            return bRetVal;
        }

        static bool GetBoostedGroupCategoryList(out List<string> listGroupBoostCategories)
        {
            bool bRetVal = false;
            List<string> listGroupBoostCategoriesTmp = new List<string>();
            if (_pIGroupBoostManager != null)
            {
                _pIGroupBoostManager.GetBoostedGroupCategoryList(out string[] arrayGroupBoostCategories);
                // A null array from the service throws in ToList, and the wrapper handles that
                // like any COM failure.
                listGroupBoostCategoriesTmp = arrayGroupBoostCategories.ToList();
                bRetVal = true;
            }
            Logger.Log(string.Format("GetBoostedGroupCategoryList {0}",
                                      bRetVal));

            listGroupBoostCategories = listGroupBoostCategoriesTmp;
            return bRetVal;
        }

        /// <summary>
        /// Like the priority variant, this does not check _pIGroupBoostManager. When disconnected,
        /// the exception goes to the retry wrapper.
        /// </summary>
        static bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bRetVal = false;
            List<IGroupBoostActionInfo> listGroupBoostActionInfoTmp = new List<IGroupBoostActionInfo>();
            _pIGroupBoostManager.GetBoostedGroupCategoryActionList(strCategory, out string[] arrayServiceNames, out int[] arrayIServiceStartTypes, out int[] arrayIServicestates, out bool[] arrayWaits);
            for (int iIndex = 0; iIndex < arrayServiceNames.Length; iIndex++)
            {
                listGroupBoostActionInfoTmp.Add(GroupBoostActionInfoFactory.CreateGroupBoostActionInfo(strCategory,
                                                                                                       arrayServiceNames[iIndex],
                                                                                                       (MibeNo.ServiceStart)arrayIServiceStartTypes[iIndex],
                                                                                                       (MibeNo.ServiceState)arrayIServicestates[iIndex],
                                                                                                       arrayWaits[iIndex]));
            }
            bRetVal = true;
            listGroupBoostActionInfo = listGroupBoostActionInfoTmp;
            Logger.Log(string.Format("GetBoostedGroupCategoryActionList Profile {0}, {1}",
                                      strCategory,
                                      bRetVal));

            return bRetVal;
        }

        /// <summary>
        /// Same filtering and sizing as SetBoostedGroupPriorityActionList. Entries of other types
        /// or categories leave null or zero slots in the arrays sent. An empty list returns false
        /// without calling the service.
        /// </summary>
        static bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bRetVal = false;
            // As in the priority variant, a null list throws in Count() when a manager is present.
            if (_pIGroupBoostManager != null && listGroupBoostActionInfo.Count() > 0)
            {
                string[] arrayServiceNames = new string[listGroupBoostActionInfo.Count()];
                int[] arrayIServiceStartTypes = new int[listGroupBoostActionInfo.Count()];
                int[] arrayIServicestates = new int[listGroupBoostActionInfo.Count()];
                bool[] arrayWaits = new bool[listGroupBoostActionInfo.Count()];
                for (int iIndex = 0; iIndex < listGroupBoostActionInfo.Count(); iIndex++)
                {
                    if ((listGroupBoostActionInfo[iIndex].Type == GroupBoostActionInfoType.eCategory) &&
                        (listGroupBoostActionInfo[iIndex].Category == strCategory))
                    {
                        arrayServiceNames[iIndex] = listGroupBoostActionInfo[iIndex].ServiceName;
                        arrayIServiceStartTypes[iIndex] = (int)listGroupBoostActionInfo[iIndex].ServiceStartType;
                        arrayIServicestates[iIndex] = (int)listGroupBoostActionInfo[iIndex].ServiceState;
                        arrayWaits[iIndex] = listGroupBoostActionInfo[iIndex].Wait;
                        // One log line is written per entry that fills its slot; skipped slots are
                        // not logged.
                        Logger.Log(string.Format("---> SetBoostedGroupCategoryActionList[{0}] ServiceName {1}, ServiceStartType {2}, ServiceState {3},  Wait {4}",
                                                 iIndex,
                                                 arrayServiceNames[iIndex],
                                                 arrayIServiceStartTypes[iIndex],
                                                 arrayIServicestates[iIndex],
                                                 arrayWaits[iIndex]));
                    }
                }

                _pIGroupBoostManager.SetBoostedGroupCategoryActionList(strCategory, 
                                                                       arrayServiceNames, 
                                                                       arrayIServiceStartTypes, 
                                                                       arrayIServicestates, 
                                                                       arrayWaits);
                bRetVal = true;
            }
            // Count() runs here even when the manager was null and the check above stopped early,
            // so in that case a null list throws at this line.
            Logger.Log(string.Format("SetBoostedGroupCategoryActionList Profile {0}, List<IGroupBoostActionInfo>.Count {1}, {2}",
                                      strCategory,
                                      listGroupBoostActionInfo.Count(),
                                      bRetVal));
            return bRetVal;
        }

        static bool ClearBoostedGroupCategoryActionList(string strCategory)
        {
            bool bRetVal = false;
            if (_pIGroupBoostManager != null)
            {
                _pIGroupBoostManager.ClearBoostedGroupCategoryActionList(strCategory);
                bRetVal = true;
            }
            Logger.Log(string.Format("ClearBoostedGroupCategoryActionList Profile {0}, {1}",
                                     strCategory,
                                     bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// The service also returns a boosted-group count and a countdown value; both are dropped.
        /// -1 is kept for CPU and memory when the manager is missing.
        /// </summary>
        static bool GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage)
        {
            bool bRetVal = false;
            iCPUUsage = -1;
            lMemoryUsage = -1;
            if (_pIGroupBoostManager != null)
            {
                _pIGroupBoostManager.GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage, out int iBoostedGroupCount, out int iRecordAccessPointDuringSpeedTestCountDown);
                bRetVal = true;
            }
            Logger.Log(string.Format("GetBoostedGroupActiveStastics iCPUUsage {0}, lMemoryUsage {1}, {2}",
                                      iCPUUsage,
                                      lMemoryUsage,
                                      bRetVal));
            return bRetVal;
        }

        /// <summary>
        /// Forwards an external state report as it is. The log has no separator before the result
        /// word, so it is run together with the last value.
        /// </summary>
        static bool SetState(int iState, int iQualifier, int iInformation1, int iInformatinon2, string strInformation1, string strInformation2)
        {
            bool bRetVal = false;
            if (_pIExternalStateManager != null)
            {
                _pIExternalStateManager.SetState(iState, iQualifier, iInformation1, iInformatinon2, strInformation1, strInformation2);
                bRetVal = true;
            }
            Logger.Log(string.Format("ExternalStateManager SetState iState {0}  iQualifier {1}  iInformation1 {2} iInformatinon2 {3} strInformation1 {4} strInformation2 {5}{6}",
                                     iState,
                                     iQualifier,
                                     iInformation1,
                                     iInformatinon2,
                                     strInformation1,
                                     strInformation2,
                                     bRetVal ? "SUCCESS" : "FAILED"));
            return bRetVal;
        }

        /// <summary>
        /// 0 means "no sink advised"; the listener methods rely on this.
        /// </summary>
        static int _cookie_BWCServiceControllerEventSink = 0;
        /// <summary>
        /// Non-null from SetServiceEventListener's advise until ReleaseServiceEventListener clears
        /// it. The guard in SetServiceEventListener tests this field together with the cookie.
        /// </summary>
        static BWCServiceControllerEventSink _pBWCServiceControllerEventSink = null;

        /// <summary>
        /// ConnectToService writes these fields and ReleaseServiceConnection nulls them. Every
        /// private method reads them without a lock.
        /// </summary>
        static MibeNo.IBandwidthControlManager _pIBandwidthControlManager = null;
        static MibeNo.IFactoryManager _pIFactoryManager = null;
        static MibeNo.IRulesManager _pIRulesManager = null;
        static MibeNo.ICategoriesManager _pICategoriesManager = null;
        static MibeNo.INetworkManager _pINetworkManager = null;
        static MibeNo.IConfigurationManager _pIConfigurationManager = null;
        static MibeNo.ISpeedTestManager _pISpeedTestManager = null;
        static MibeNo.IServiceManager _pIServiceManager = null;
        static MibeNo.IConfigurationFileManager _pIConfigurationFileManager = null;
        static MibeNo.IMultiInterfaceManager _pIMultiInterfaceManager = null;
        /// <summary>
        /// At most one of the two routing manager fields is set after a connect, matching the type
        /// the service reported.
        /// </summary>
        static MibeNo.IMultiInterfaceRoutingManagerType1 _pIMultiInterfaceRoutingManagerType1 = null;
        static MibeNo.IMultiInterfaceRoutingManagerType2 _pIMultiInterfaceRoutingManagerType2 = null;
        static MibeNo.IActivityManager _pIActivityManager = null;
        static MibeNo.IGroupBoostManager _pIGroupBoostManager = null;
        static MibeNo.IScoringManager _pIScoringManager = null;
        static MibeNo.IExternalStateManager _pIExternalStateManager = null;

        /// <summary>
        /// Each cached collection has its own lock. RefreshCachedData nests several of them, and
        /// new code must take them in the same order it does.
        /// </summary>
        readonly static object _oLockListNetworkInterfaceInfo = new object();
        /// <summary>
        /// Refreshes replace this field, not only its contents, because the private list getters
        /// assign new lists through out parameters. Read the field only while holding its lock.
        /// </summary>
        static List<INetworkInterfaceInfo> _listNetworkInterfaceInfo = new List<INetworkInterfaceInfo>();

        readonly static object _oLockListNetworkInterfaceInfoDetailed = new object();
        /// <summary>
        /// Filled only by RefreshCachedData, in interface-list order, leaving out any interface
        /// whose details could not be fetched.
        /// </summary>
        static List<INetworkInterfaceInfoDetailed> _listNetworkInterfaceInfoDetailed = new List<INetworkInterfaceInfoDetailed>();

        readonly static object _oLockListNetworkInterfaceInfoCurrentlyConnected = new object();
        /// <summary>
        /// Holds the interfaces whose ID is not -1, in the order of _listNetworkInterfaceInfo.
        /// </summary>
        static List<INetworkInterfaceInfo> _listNetworkInterfaceInfoCurrentlyConnected = new List<INetworkInterfaceInfo>();

        readonly static object _oLockListNetworkInterfaceInfoDetailedCurrentlyConnected = new object();
        static List<INetworkInterfaceInfoDetailed> _listNetworkInterfaceInfoDetailedCurrentlyConnected = new List<INetworkInterfaceInfoDetailed>();

        readonly static object _oLockListNetworkInfo = new object();
        /// <summary>
        /// Sorted connected-first with display names set. The wrapper replaces this instance on
        /// each refresh.
        /// </summary>
        static List<INetworkInfo> _listNetworkInfo = new List<INetworkInfo>();

        readonly static object _oLockListNetworkInfoCurrentlyConnected = new object();
        static List<INetworkInfo> _listNetworkInfoCurrentlyConnected = new List<INetworkInfo>();

        readonly static object _oLockDictionaryNetworkInterfaceInfoIDToNetworkInfo = new object();
        /// <summary>
        /// Keys are interface IDs, and values are network objects from _listNetworkInfo at the time
        /// of the refresh that built the map.
        /// </summary>
        static Dictionary<int, INetworkInfo> _dictionaryNetworkInterfaceInfoIDToNetworkInfo = new Dictionary<int, INetworkInfo>();

        /// <summary>
        /// Set only by ConnectToService and cleared by ReleaseServiceConnection; a failed COM call
        /// does not clear it.
        /// </summary>
        static bool _bServiceConnected = false;
        static bool _bServiceVersionMismatch = false;

        static int _iServerCOMAPIVersionMajor = 0;
        static int _iServerCOMAPIVersionMinor = 0;

        /// <summary>
        /// The flag lives in the tracker object; this property keeps no copy of its own.
        /// </summary>
        internal static bool EnableRateTracking
        {
            get { return _processDomainRateTracking.EnableRateTracking; }
            set { _processDomainRateTracking.EnableRateTracking = value; }
        }

        /// <summary>
        /// Created once for the class and shared by every GetProcessDomainlist call, so any state
        /// it keeps is shared by all callers and threads.
        /// </summary>
        static IProcessDomainRateTracking _processDomainRateTracking = new ProcessDomainRateTracking();

        /// <summary>
        /// -1 on the network means "use the service default". The result can still be -1 when no
        /// default was read. Always returns true; a null network gives -1 for both limits.
        /// </summary>
        internal static bool GetCurrentUploadDownloadLimits(INetworkInfo networkInfo, out long lUploadLimit, out long lDownloadLimit)
        {
            bool bRetVal = false;
            lUploadLimit = -1;
            lDownloadLimit = -1;
            bRetVal = true;
            if (networkInfo != null)
            {
                // Example: with BandwidthUp -1 and a default of 5000, the result is 5000; with
                // BandwidthUp 2000, the result is 2000 whatever the default.
                if (networkInfo.BandwidthUp == -1)
                {
                    lUploadLimit = _lDefaultBandwidthUpLimit;
                }
                else
                {
                    lUploadLimit = networkInfo.BandwidthUp;
                }

                if (networkInfo.BandwidthDown == -1)
                {
                    lDownloadLimit = _lDefaultBandwidthDownLimit;
                }
                else
                {
                    lDownloadLimit = networkInfo.BandwidthDown;
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Usage as a whole percentage of the current limit. Example: a rate of 250 against a limit
        /// of 1000 gives (250*100)/1000 = 25. Integer division truncates toward zero. The limit
        /// comes from the network mapped to the entry's interface; an unmapped interface returns
        /// false and 0.
        /// </summary>
        internal static bool GetCurrentPercentageBandwidthUsage(IProcessDomainInfo processDomainInfo, out int iCurrentPercentageBandwidthUsageUp, out int iCurrentPercentageBandwidthUsageDown)
        {
            bool bRetVal = false;
            iCurrentPercentageBandwidthUsageUp = 0;
            iCurrentPercentageBandwidthUsageDown = 0;

            // A null entry, or one with interface ID -1, returns false before any lookup.
            if (processDomainInfo != null && processDomainInfo.NetworkInterfaceInfoID != -1)
            {
                INetworkInfo networkInfo = GetNetworkInfoForNetworkInterfaceInfoID(processDomainInfo.NetworkInterfaceInfoID);
                if (networkInfo != null)
                {
                    long lUploadLimit = 0;
                    long lDownloadLimit = 0;
                    bRetVal = GetCurrentUploadDownloadLimits(networkInfo, out lUploadLimit, out lDownloadLimit);
                    if (bRetVal)
                    {
                        // A limit that is not positive (0, or -1 when no default was read)
                        // gives a percentage of 0.
                        iCurrentPercentageBandwidthUsageUp = lUploadLimit > 0 ? (int)((processDomainInfo.BandwidthUp.Rate * 100) / lUploadLimit) : 0;
                        // Example: a rate of 1500 against a limit of 1000 gives 150, so the result
                        // is not capped at 100.
                        iCurrentPercentageBandwidthUsageDown = lDownloadLimit > 0 ? (int)((processDomainInfo.BandwidthDown.Rate * 100) / lDownloadLimit) : 0;
                    }
                }
            }
            return bRetVal;
        }
    }
}
