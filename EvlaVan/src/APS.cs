/*
 * Wraps one of at most two Wi-Fi adapter slots, 0 or 1, and serves a client that reads the
 * adapter's state and drives connections on it. Setup maps the slot to an adapter GUID through
 * REGISTRY, reads the driver version and asks the WLAN client for PHY capabilities to decide Wi-Fi
 * 7 MLD support. A _badInit flag records failed setup, and CheckForBadInit, run at the start of
 * most members, retries setup once the slot exists. Getters read registry values keyed by the
 * GUID, while setters and actions go to the service through PIPE_HELPER. Candidate polls publish
 * lock-guarded snapshots, and ConnectNow reads them to choose security, MLD and fallback-band
 * details before it calls the WLAN API directly, with the service's ConnectToAP as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Threading;
using NativeWifi;

namespace EvlaVan
{
    /// <summary>
    /// Most members throw when MAIN.UnauthorizedPipeAccess is set. The connect methods change
    /// MAIN's global selection (index and GUID), so calls on the two slot objects affect each
    /// other's shared state.
    /// </summary>
    internal class APS : IAPS
    {
        /// <summary>
        /// Parsed form of _guid, used for the capability query during setup. It keeps its default
        /// value until a parse succeeds.
        /// </summary>
        System.Guid _guidAsGuid = new System.Guid();
        /// <summary>
        /// Cached driver version. Setup refreshes it, and so does every DriverVersion read. When
        /// the registry text cannot be parsed, it holds 0.0.0.0.
        /// </summary>
        System.Version _DriverVersion;
        /// <summary>
        /// Adapter slot, 0 or 1 once construction succeeds. It goes to every PIPE_HELPER call
        /// together with _guid.
        /// </summary>
        private int _index = -1;
        /// <summary>
        /// GUID string for this slot, used as the key for all REGISTRY lookups. On a retry it keeps
        /// its earlier value if the new slot lookup does not overwrite it.
        /// </summary>
        private string _guid = "";
        private string _guid_0 = "";
        private string _guid_1 = "";
        /// <summary>
        /// Both lock objects are static, so every APS instance shares them. Snapshot reads and
        /// writes on slot 0 and slot 1 serialize against each other, not only within one adapter.
        /// </summary>
        private static readonly object _last_candidates_lock = new object();
        private static readonly object _last_np_candidates_lock = new object();
        /// <summary>
        /// Profiled-candidate snapshot published by CandidatesList. It is null until the first poll
        /// and is replaced by a new list rather than edited.
        /// </summary>
        List<Candidate> _last_candidates;
        /// <summary>
        /// No-profile-candidate snapshot published by NoProfileCandidatesList. It follows the same
        /// null-until-polled and replace-only rules.
        /// </summary>
        List<Candidate> _last_noprofile_candidates;
        /// <summary>
        /// Status, ssid and bssid recorded after a verified direct connect. CurrentConnectStatus
        /// reports this status while the registry still shows the same ssid and bssid.
        /// </summary>
        private string ConnectNow_CurrentConnectStatus = "";
        private string ConnectNow_ssid = "";
        private string ConnectNow_bssid = "";
        /// <summary>
        /// Filled by WlanGetInterfaceCapability during setup. Only the first
        /// dwNumberOfSupportedPhys entries of dot11PhyTypes are examined.
        /// </summary>
        private WLAN_INTERFACE_CAPABILITY _resultIFCaps = new WLAN_INTERFACE_CAPABILITY();
        /// <summary>
        /// Becomes true only when an EHT PHY type is found and the OS and driver-version test in
        /// setup passes. Nothing in this class sets it back to false.
        /// </summary>
        private bool _SupportsWiFi7_MLD = false;
        /// <summary>
        /// Set when the slot exceeds the adapter count, the GUID lookup or parse fails, or setup
        /// throws. A successful GUID parse clears it again.
        /// </summary>
        private bool _badInit = false;

        /// <summary>
        /// Any index other than 0 or 1 throws at once. A slot beyond the current adapter count is
        /// flagged bad but still goes through setup. A successful GUID parse in setup clears that
        /// flag.
        /// </summary>
        public APS(int index)
        {
            if ((index < 0) || (index > 1))
            {
                DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + string.Format("[APS-CTOR] APS(index={0}): index is INVALID... throwing..\n", index));
                throw new Exception(string.Format("APS-Ctor: index={0} is INVALID (Only 0 or 1 is supported)", index));
            }

            ulong NumWifiAdapters = MAIN.GetNumWifiAdapters();

            // The unsigned count is cast to int. For example, with one adapter present, slot 1 is
            // flagged here, yet InitAdapterGuidIndexReferences still runs below.
            if (index >= (int)NumWifiAdapters)
            {
                _badInit = true;
                DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + string.Format("[APS-CTOR] APS(index={0}): index >= NumWifiAdapters [{1}] [SET _badInit = true]\n", index, NumWifiAdapters));
            }
            InitAdapterGuidIndexReferences(index);

        }

        /// <summary>
        /// Resolves the slot to a GUID, parses it, reads the driver version and scans the PHY types
        /// for Wi-Fi 7 MLD. It returns true only when all of that finishes without an exception,
        /// and a false return leaves _badInit set. The constructor calls it, and CheckForBadInit
        /// may call it again, so each call overwrites the cached fields.
        /// </summary>
        private bool InitAdapterGuidIndexReferences(int index)
        {
            // _index is stored before anything can fail, so CheckForBadInit can retry with the
            // right slot even after a failed setup.
            _index = index;
            // A failed lookup flags the object, but execution continues. Whatever _guid holds is
            // then parsed below, and an unparsable value ends in the catch with a false return.
            if (!REGISTRY.GetAdapterGuidForIndex(_index, ref _guid))
            {
                _badInit = true;
                DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + string.Format("InitAdapterGuidIndexReferences: APS(index={0}): GetAdapterGuidForIndex failed! INDEX IS INVALID?\n", index));
            }
            // The GUIDs of both adapter slots are cached whatever this object's own index is.
            REGISTRY.GetAdapterGuidForIndex(0, ref _guid_0);
            REGISTRY.GetAdapterGuidForIndex(1, ref _guid_1);
            try
            {
                // Guid.Parse throws on an empty or malformed string, which sends control to the
                // catch and leaves _badInit true.
                _guidAsGuid = System.Guid.Parse(_guid);
                // The flag is cleared as soon as the GUID parses, before the remaining steps run.
                // An exception later in this block sets it back to true in the catch.
                _badInit = false;
                // This throw sits inside the try, so the caller never sees it. The catch flags the
                // object bad and the method returns false.
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                try
                {
                    _DriverVersion = Version.Parse(REGISTRY.GetDriverVersion(_guid));
                }
                catch (Exception dex)
                {
                    DEBUG.DEBUG_OUT(200, String.Format("APS[{0}].DriverVersion - EXCEPTION {1}\n", _index, dex.Message));
                    _DriverVersion = new Version("0.0.0.0");
                }
                Version driver_ver = _DriverVersion;
                DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + string.Format("InitAdapterGuidIndexReferences: APS(index={0}): PARSED guid {1} [WiFi Driver: {2}] [SET _badInit = false]\n",
                index, _guid,
                driver_ver.ToString()));
                // The capability structure is filled in place through the ref argument. An
                // exception from the WLAN client lands in the outer catch and flags the object
                // bad.
                MAIN._wlanClient.WlanGetInterfaceCapability(_guidAsGuid, ref _resultIFCaps);
                
                uint num_phys = _resultIFCaps.dwNumberOfSupportedPhys;
                // The loop stops at the first EHT PHY, whichever way the version test goes.
                // Entries that are not EHT are only logged.
                for (uint z = 0; z < num_phys; ++z)
                {
                    if (DOT11_PHY_TYPE.dot11_phy_type_eht == (DOT11_PHY_TYPE)_resultIFCaps.dot11PhyTypes[z])    // wifi 7?
                    {
                        DEBUG.DEBUG_OUT(200, string.Format("WlanGetInterfaceCapability: FOUND WIFI7: [z={0}] PHY Type = {1}\n",
                        z, _resultIFCaps.dot11PhyTypes[z]));
                        //
                        // MLD is only supported when the OS meets the minimum requirement and on driver 99.0.85.3 or later (99.x builds), or 23.30.0.0 or later (other builds).
                        //
                        if ( (!MAIN._OSVersionMeetsMinMLDRequirement) ||
                            (driver_ver == null) ||
                            ((driver_ver == null) || ((driver_ver < new Version("99.0.85.3")) && ((driver_ver.Major == 99) || driver_ver < new Version("23.30.0.0") ) ) )
                            )
                        {
                            break;
                        }
                        else
                        {
                            _SupportsWiFi7_MLD = true;   // MLD capable
                            break;
                        }
                    }
                    else
                    {
                        DEBUG.DEBUG_OUT(200, string.Format("WlanGetInterfaceCapability: Not WIFI7: [z={0}] PHY Type = {1}\n",
                        z, _resultIFCaps.dot11PhyTypes[z]));
                    }
                }
                // True is also returned when no EHT PHY exists; in that case MLD support simply
                // stays false.
                return true;
            }
            catch (Exception ex)
            {
                // Any failure from the parse through the capability query ends here. The cached
                // fields may then be partly updated.
                _badInit = true;
                DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + string.Format("InitAdapterGuidIndexReferences: APS(index={0}): EXCEPTION parsing guid {1} -- {2} [SET _badInit = true]\n",
                index, _guid, ex.Message));
            }
            return false;
        }

        /// <summary>
        /// Refreshes MAIN.NumWifiAdapters from the registry. When this object is flagged bad and
        /// its slot now exists, it reruns InitAdapterGuidIndexReferences. Because most members call
        /// it first, an adapter that appears after construction is picked up on the next access. It
        /// never clears _badInit itself; only a successful setup does that.
        /// </summary>
        private void CheckForBadInit()
        {
            // MAIN.NumWifiAdapters is updated in place through ref. A failed read flags this
            // object even if its earlier setup succeeded, which leads to a new setup below when
            // the count still covers the slot.
            if (!REGISTRY.GetRegistryNumWifiAdapters(ref MAIN.NumWifiAdapters))
            {
                _badInit = true;
                DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + "CheckForBadInit: GetRegistryNumWifiAdapters failed [SET _badInit = true]\n");
            }

            if (_badInit)
            {
                if (_index == 0 || _index == 1)
                {
                    if (MAIN.NumWifiAdapters != (ulong)0)
                    {
                        // For example, slot 1 with a count of 2 reruns setup. Slot 1 with a count
                        // of 1 only logs and stays bad.
                        if (_index < (int)MAIN.NumWifiAdapters)
                        {
                            DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + string.Format("CheckForBadInit:[_badInit][_index = {0}] NumWifiAdapters = {1} - calling InitAdapterGuidIndexReferences\n",
                                _index, MAIN.NumWifiAdapters)); 
                            InitAdapterGuidIndexReferences(_index);
                            return;
                        }
                        else
                        {
                            DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + string.Format("CheckForBadInit:[_badInit][_index = {0}] NumWifiAdapters = {1} - BAD INDEX\n",
                                _index, MAIN.NumWifiAdapters));
                            return;
                        }
                    }
                    else
                    {
                        DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + string.Format("CheckForBadInit:[_badInit][_index = {0}] NumWifiAdapters = {1} - BAD INDEX\n",
                            _index, MAIN.NumWifiAdapters));
                        return;
                    }
                }
            }

            // With the flag set, this point is reached only when _index is outside 0..1, since
            // every branch for those two slots returns above.
            if (_badInit)
            {
                DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + string.Format("CheckForBadInit:[_badInit] BAD _index = {0}]\n", _index));
            }
        }

        /// <summary>
        /// Pattern for the members below. A getter rejects the call when
        /// MAIN.UnauthorizedPipeAccess is set, runs CheckForBadInit, then reads the registry value
        /// keyed by _guid. A setter runs CheckForBadInit, sends the change to the service through
        /// PIPE_HELPER with both slot and GUID, and turns a false result into an "E/S Service
        /// Failure" exception.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                // The value comes from the registry, so a change made through the setter shows
                // here only after the service has stored it.
                return REGISTRY.IsServiceEnabled(_guid);
            }
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.SetServiceEnable(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        public string AdapterGuid
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetAdapterGuid(_guid);
            }
        }
        public Version DriverVersion
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                try
                {
                    _DriverVersion = Version.Parse(REGISTRY.GetDriverVersion(_guid));
                }
                catch (Exception ex)
                {
                    DEBUG.DEBUG_OUT(200, String.Format("APS[{0}].DriverVersion - EXCEPTION {1}\n", _index, ex.Message));
                    _DriverVersion = new Version("0.0.0.0");
                }
                return _DriverVersion;
            }
        }
        public string AdapterName
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetAdapterName(_guid);
            }
        }
        public string AdapterDescription
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetAdapterDescription(_guid);
            }
        }
        public string AdapterMac
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetAdapterMac(_guid);
            }
        }
        public string AdapterHighestPHYClass
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetAdapterHighestPHYClass(_guid);
            }
        }
        public bool AdapterEnabled
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.IsAdapterEnabled(_guid);
            }
        }
        public bool RadioEnabled
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.IsRadioEnabled(_guid);
            }
        }
        public bool VPNInhibited
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.IsVPNInhibited(_guid);
            }
        }
        public bool AirplaneModeInhibited
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.IsAirplaneModeInhibited(_guid);
            }
        }
        public bool IsDBSPrimary
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.IsDBSPrimary(_guid);
            }
        }
        public bool PreferPrivateEnabled
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.IsPreferPrivateEnabled(_guid);
            }
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.SetPreferPrivateNetwork(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        public bool LatchToPrivateEnabled
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.IsLatchToPrivateEnabled(_guid);
            }
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.SetLatchToPrivateNetwork(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        public bool ForceAutoConnectEnabled
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.IsForceAutoConnectEnabled(_guid);
            }
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.SetForceAutoConnect(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        /// <summary>
        /// The getter returns the registry's PassiveModeState. The setter sends the enum to the
        /// service as its numeric value cast to ulong.
        /// </summary>
        public PassiveModeState PassiveMode
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();  
                return REGISTRY.GetPassiveModeState(_guid);
            }
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.SetPassiveModeUlong(_index, _guid, (ulong)value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        public ulong ScanInterval
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetScanInterval(_guid);
            }
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.SetScanInterval(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        public ulong LQCThreshold
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetLQCThreshold(_guid);
            }
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.SetLQCThreshold(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        public ulong ScoreThreshold
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetAPScoreThreshold(_guid);
            }
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.SetAPScoreThreshold(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        /// <summary>
        /// Both directions work on a whole ScoreConfigParameterSet for this adapter, read from or
        /// saved to the registry.
        /// </summary>
        public ScoreConfigParameterSet ScoreConfiguration
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetScoreCfgFromRegistry(_guid);
            }
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.SaveScoreCfgToRegistry(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        /// <summary>
        /// REGISTRY.GetDefaultScoreValues takes no GUID, so this value does not depend on _guid.
        /// </summary>
        public ScoreConfigParameterSet DefaultScoreConfiguration
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetDefaultScoreValues();
            }
        }
        public string StatusMessage
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetStatusMessage(_guid);
            }
        }
        public string CurrentNetwork
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetCurrentNetwork(_guid);
            }
        }
        public string CurrentNetworkSsid
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetCurrentSsid(_guid);
            }
        }
        public string CurrentNetworkBssid
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetCurrentBssid(_guid);
            }
        }
        /// <summary>
        /// Reads the MLD BSSID stored for the current connection, a separate registry value from
        /// CurrentNetworkBssid.
        /// </summary>
        public string CurrentNetworkMLDBssid
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetCurrentMLDBssid(_guid);
            }
        }
        public string CurrentNetworkSsid_Secondary
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetCurrentSsid_Secondary(_guid);
            }
        }
        public string CurrentNetworkBssid_Secondary
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetCurrentBssid_Secondary(_guid);
            }
        }
        public ulong ScanCount
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetScanCount(_guid);
            }
        }
        public ulong ConnectedLinkRateTX
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetConnectedLinkRateTX(_guid);
            }
        }
        public ulong ConnectedLinkRateRX
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetConnectedLinkRateRX(_guid);
            }
        }
        public ulong ConnectedCenterMhz
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetConnectedCenterMhz(_guid);
            }
        }
        /// <summary>
        /// ConnectNow compares candidate security strings against "1", treated as open, and "10",
        /// treated as OWE.
        /// </summary>
        public ulong ConnectedSecurity //1,6,10
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetConnectedSecurity(_guid);
            }
        }
        public int ConnectedScore
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetConnectedScore(_guid);
            }
        }
        public ulong ConnectedSQ
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetConnectedSQ(_guid);
            }
        }
        public ulong ConnectedAPClass
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetConnectedAPClass(_guid);
            }
        }
        /// <summary>
        /// ConnectNow's recorded status takes precedence over the registry while the registry's
        /// current ssid and bssid still equal the pair recorded at success. Once either one
        /// differs, the record is cleared and the registry status is returned. Example: after a
        /// recorded "connected" for ssid A and bssid X, a read while the registry shows A/X returns
        /// "connected"; once it shows A/Y, the record is dropped.
        /// </summary>
        public string CurrentConnectStatus
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                // An empty recorded bssid means no override is active, and the registry status is
                // returned directly.
                if (ConnectNow_bssid != "")
                {
                    string bssid = REGISTRY.GetCurrentBssid(_guid);
                    string ssid = REGISTRY.GetCurrentSsid(_guid);
                    if (bssid == ConnectNow_bssid && ssid == ConnectNow_ssid)
                    {
                        DEBUG.DEBUG_OUT(200, String.Format("APS[{0}].CurrentConnectStatus returning ConnectNow_CurrentConnectStatus={1}, ConnectNow_bssid={2}, ConnectNow_ssid={3}\n",
                        _index, ConnectNow_CurrentConnectStatus, ConnectNow_bssid, ConnectNow_ssid));
                        return ConnectNow_CurrentConnectStatus;
                    }
                    else
                    {
                        SetConnectNowStatus("", "", "");
                    }
                }              
                // Reached with no override, or just after clearing a stale one.
                return REGISTRY.GetCurrentConnectStatus(_guid);
            }         
        }
        public string SuggestedNetwork
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetSuggestedNetwork(_guid);
            }
        }
        public string SuggestedNetworkSSID
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetSuggestedNetworkSSID(_guid);
            }
        }
        public string SuggestedNetworkBSSID
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetSuggestedNetworkBSSID(_guid);
            }
        }
        public string SuggestedNetworkBSSID2
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetSuggestedNetworkBSSID2(_guid);
            }
        }
        public string SuggestedNetworkReason
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetSuggestedNetworkReason(_guid);
            }
        }
        /// <summary>
        /// Write-only. It forwards the decision on the suggested network to the service and has no
        /// getter.
        /// </summary>
        public bool AcceptAPSuggestion
        {
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.SetAcceptAPSuggestion(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        /// <summary>
        /// Write-only. The value is forwarded as given to the service's WFCP_Cancel call.
        /// </summary>
        public bool WFCP_Cancel
        {
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.WFCP_Cancel(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        public string ProfiledNetworksInRangeJson
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetProfiledNetworksInRangeJsonString(_guid);
            }
        }

        /// <summary>
        /// Returns a new list with the snapshot's elements, taken under the lock. Callers on other
        /// threads, such as ConnectNow on a pipe server thread, can sort or enumerate it while
        /// CandidatesList swaps in a new list. Before any poll it returns an empty list rather than
        /// null.
        /// </summary>
        internal List<Candidate> LastCandidatesList
        {
            get
            {
                lock (_last_candidates_lock) // locked
                {
                    if (_last_candidates != null)
                    {
                        return _last_candidates.ToList(); // copy
                    }
                    else
                    {
                        return new List<Candidate>();
                    }
                }
            }
        }
        /// <summary>
        /// Same copy-under-lock rule for the no-profile snapshot, with an empty list before its
        /// first poll.
        /// </summary>
        internal List<Candidate> LastNoProfileCandidatesList
        {
            get
            {
                lock (_last_np_candidates_lock) // locked
                {
                    if (_last_noprofile_candidates != null)
                    {
                        return _last_noprofile_candidates.ToList(); // copy
                    }
                    else
                    {
                        return new List<Candidate>();
                    }
                }
            }
        }
        /// <summary>
        /// Profiled candidates come first, then no-profile ones. In non-DBS mode, ConnectNow's
        /// first-match search therefore finds a profiled entry before a no-profile entry for the
        /// same ssid. Each half is copied under its own lock, so the two halves can come from
        /// different polls.
        /// </summary>
        internal List<Candidate> LastCombinedCandidatesList
        {
            get
            {
                return LastCandidatesList.Concat(LastNoProfileCandidatesList).ToList();
            }
        }
        /// <summary>
        /// Publishes this adapter as MAIN's current selection: slot, GUID string and parsed GUID.
        /// ConnectNow and ConnectProfileNow connect through MAIN.SelectedGuidAsGuid, so this must
        /// run before them. If the parse fails, SelectedGuidAsGuid keeps its previous value.
        /// </summary>
        private void SelectCurrentIndex(string dbg)
        {
            MAIN.SelectedIndex = _index;
            MAIN.SelectedGuid = _guid;
            try
            {
                MAIN.SelectedGuidAsGuid = System.Guid.Parse(_guid);
            }
            catch (Exception ex)
            {
                DEBUG.DEBUG_OUT(10, MAIN.DbgHdr + dbg + ": EXCEPTION parsing guid " + _guid + " -- " + ex.Message + "\n");
            }
        }
        /// <summary>
        /// Throws unless the service is installed and running. It polls the registry into a new
        /// list, publishes that list as the snapshot, and selects this adapter in MAIN as a side
        /// effect. The returned list is the same instance that is stored as the snapshot, so
        /// readers that need isolation use LastCandidatesList's copies.
        /// </summary>
        public List<Candidate> CandidatesList
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();

                // The running check passes false to IsServiceRunning, and a failure throws rather
                // than returning an empty list.
                if (!REGISTRY.IsServiceInstalled() || !MAIN.IsServiceRunning(false))
                {
                    DEBUG.DEBUG_OUT(102, MAIN.DbgHdr + String.Format("CandidatesList: !IsRunning: throwing Exception(\"E/S Service Not Running\")\n"));
                    throw new Exception("E/S Service Not Running");
                }
                SelectCurrentIndex("CandidatesList");
                List<Candidate> lc = new List<Candidate>();
                // The list is filled through ref. Because it is new, the previous snapshot stays
                // untouched until the swap below.
                REGISTRY.PollRegistryForAPCandidates(_guid, ref lc);
                lock (_last_candidates_lock) // locked
                {
                    _last_candidates = lc; // expose to WFCP
                }
                return lc;
            }
        }
        /// <summary>
        /// Runs a full poll through CandidatesList, including its service check, snapshot update
        /// and selection change, then serializes the result.
        /// </summary>
        public string CandidatesListJson
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return MAIN.CandidatesToJson(CandidatesList);
            }
        }
        /// <summary>
        /// Same flow as CandidatesList for networks with no saved profile. The result becomes the
        /// second half of LastCombinedCandidatesList.
        /// </summary>
        public List<Candidate> NoProfileCandidatesList
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();

                if (!REGISTRY.IsServiceInstalled() || !MAIN.IsServiceRunning(false))
                {
                    DEBUG.DEBUG_OUT(102, MAIN.DbgHdr + String.Format("NoProfileCandidatesList: !IsRunning: throwing Exception(\"E/S Service Not Running\")\n"));
                    throw new Exception("E/S Service Not Running");
                }
                SelectCurrentIndex("NoProfileCandidatesList");

                List<Candidate> lc = new List<Candidate>();
                // The list is filled through ref, then published under the no-profile lock.
                REGISTRY.PollRegistryForAPNONCandidates(_guid, ref lc);
                lock (_last_np_candidates_lock) // locked
                {
                    _last_noprofile_candidates = lc; // expose to WFCP
                }
                return lc;

            }
        }
        /// <summary>
        /// Each read runs a fresh no-profile poll and updates that snapshot before serializing.
        /// </summary>
        public string NoProfileCandidatesListJson
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return MAIN.CandidatesToJson(NoProfileCandidatesList);
            }
        }
        /// <summary>
        /// Same checks and selection change as CandidatesList, but the polled list is not kept as a
        /// snapshot, so ConnectNow never sees these candidates.
        /// </summary>
        public List<Candidate> UnseenCandidatesList
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();

                if (!REGISTRY.IsServiceInstalled() || !MAIN.IsServiceRunning(false))
                {
                    DEBUG.DEBUG_OUT(102, MAIN.DbgHdr + String.Format("UnseenCandidatesList: !IsRunning: throwing Exception(\"E/S Service Not Running\")\n"));
                    throw new Exception("E/S Service Not Running");
                }
                SelectCurrentIndex("UnseenCandidatesList");

                List<Candidate> lc = new List<Candidate>();
                REGISTRY.PollRegistryForUNSEENCandidates(_guid, ref lc);
                return lc;      
            }
        }
        public string UnseenCandidatesListJson
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return MAIN.CandidatesToJson(UnseenCandidatesList);
            }
        }

        /// <summary>
        /// The list form of the denylist. The setter sends the whole list to the service, which
        /// replaces what is stored.
        /// </summary>
        public List<DenylistEntry> Denylist
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetDenylistFromRegistry(_guid);
            }
            set
            {
                if (!PIPE_HELPER.SaveDenylistToRegistry(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        /// <summary>
        /// Returns the stored JSON after MAIN.FromUnicodeString, or the literal "[]" when the
        /// registry read fails.
        /// </summary>
        public string DenylistJson
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                string denylist_json = "";
                if (REGISTRY.GetRegistryDenylistJson(_guid, ref denylist_json))
                {
                    return MAIN.FromUnicodeString(denylist_json);
                }
                return "[]";
            }
            set
            {
                CheckForBadInit();     
                
                // Parses the proposed JSON into rows. A null result means the text was rejected,
                // and the setter returns without contacting the service or throwing.
                string[][] proposed = REGISTRY.ConvertStringtoArrayOfArrayInternal(value);
                if (proposed != null)
                {
                    if (value.Contains("\\u"))
                    {
                        if (!PIPE_HELPER.SaveDenylistToRegistryInternal(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
                    }
                    else
                    {
                        if (!PIPE_HELPER.SaveDenylistToRegistryInternal(_index, _guid, proposed)) { throw new Exception("E/S Service Failure"); }
                    }
                }
            }
        }


        public List<AllowlistEntry> Allowlist
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                return REGISTRY.GetAllowlistFromRegistry(_guid);
            }
            set
            {
                CheckForBadInit();
                if (!PIPE_HELPER.SaveAllowlistToRegistry(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
            }
        }
        /// <summary>
        /// Allowlist JSON is read the same way as DenylistJson, with "[]" when the registry read
        /// fails.
        /// </summary>
        public string AllowlistJson
        {
            get
            {
                if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
                CheckForBadInit();
                string allowlist_json = "";
                if(REGISTRY.GetRegistryAllowlistJson(_guid, ref allowlist_json))
                {
                    return MAIN.FromUnicodeString(allowlist_json);
                }
                return "[]";
            }
            set
            {
                CheckForBadInit();
                // Same rules as the DenylistJson setter: null from the parse is ignored, escaped
                // text goes as the string, and anything else goes as rows.
                string[][] proposed = REGISTRY.ConvertStringtoArrayOfArrayInternal(value);
                if (proposed != null)
                {
                    if (value.Contains("\\u"))
                    {
                        if (!PIPE_HELPER.SaveAllowlistToRegistryInternal(_index, _guid, value)) { throw new Exception("E/S Service Failure"); }
                    }
                    else
                    {
                        if (!PIPE_HELPER.SaveAllowlistToRegistryInternal(_index, _guid, proposed)) { throw new Exception("E/S Service Failure"); }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the service for the BSSIDs it lists for the given ssid on this adapter.
        /// </summary>
        public List<string> GetBssidsForNetwork(string ssid)
        {
            return PIPE_HELPER.GetBssidsForNetwork(_index, _guid, ssid);
        }
        /// <summary>
        /// A service result of 0 means deleted and returns true. A negative result is a service
        /// failure and throws. A positive result returns false.
        /// </summary>
        public bool DeleteProfile(string ssid)
        {            
            int r = PIPE_HELPER.DeleteProfile(_index, _guid, ssid);
            if (r == 0)
            {
                return true;
            }
            else if (r < 0)
            {
                throw new Exception("E/S Service Failure");
            }
            else // r > 0
            {
                return false;
            }
        }
        /// <summary>
        /// Returns true only for a non-empty value with no hyphen. For example, "0a1b2c3d4e5f"
        /// gives true, while "", "0a-1b-2c-3d-4e-5f" and "abc-1" give false. A null bssid throws
        /// NullReferenceException on Length. ConnectAP sends every false case through ConnectNow.
        /// </summary>
        internal bool IsValidHashBssid(string bssid)
        {
            // splits AP API bssid ignoring: "-1", "-2", "-3" list sub items
            if (bssid.Length > 0)
            { 
                if (!bssid.Contains('-'))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Records the override read by CurrentConnectStatus, or clears it when called with three
        /// empty strings.
        /// </summary>
        private void SetConnectNowStatus(string status, string ssid, string bssid)
        {
            ConnectNow_CurrentConnectStatus = status;
            ConnectNow_ssid = ssid;
            ConnectNow_bssid = bssid;
            DEBUG.DEBUG_OUT(200, String.Format("APS[{0}].SetConnectNowStatus [{1}] [{2}] [{3}]\n",
            _index, ConnectNow_CurrentConnectStatus, ConnectNow_ssid, ConnectNow_bssid));
        }

        /// <summary>
        /// Builds a WLAN profile XML string for an OWE network. ConnectNow passes the result as the
        /// profile argument in temporary-profile mode.
        /// </summary>
        string MakeOWEProfile(string UseThisProfileName, string UseThisSSID_in_tag, bool SetConnectionAuto = false)
        {
            // Example: ssid "ab" has UTF-8 bytes 0x61 0x62. BitConverter writes them as "61-62",
            // and the Replace below turns that into "6162".
            string ssid_as_hex = BitConverter.ToString(System.Text.UTF8Encoding.UTF8.GetBytes(UseThisSSID_in_tag)); // hyphen sep
            ssid_as_hex = ssid_as_hex.Replace("-", "");

            // An empty ssid adds nonBroadcast. The connection mode is manual unless
            // SetConnectionAuto is true.
            string nonbroadcast = (UseThisSSID_in_tag.Length == 0) ? "<nonBroadcast>true</nonBroadcast>" : "";
            string manual = "<connectionMode>manual</connectionMode>";
            string auto = "<connectionMode>auto</connectionMode>";
            string connmode = (SetConnectionAuto) ? auto : manual;

            // OWE profile: ssid as hex and as text, OWE authentication with AES encryption
            string escapedProfileName = System.Security.SecurityElement.Escape(UseThisProfileName);
            // Both values are XML-escaped so characters such as & or < cannot break the document.
            // The hex form is built from the raw, unescaped ssid.
            string escapedSsid = System.Security.SecurityElement.Escape(UseThisSSID_in_tag);

            return @"<?xml version=""1.0""?>" +             
@"<WLANProfile xmlns=""http://www.microsoft.com/networking/WLAN/profile/v1"">" +
@"<name>" + escapedProfileName + @"</name>" +
@"<SSIDConfig>" + @"<SSID>" + @"<hex>" + ssid_as_hex + @"</hex>" + @"<name>" + escapedSsid + @"</name>" + @"</SSID>" +
nonbroadcast +
@"</SSIDConfig>" +
@"<connectionType>ESS</connectionType>" +
connmode +
@"<MSM>" + @"<security>" +
@"<authEncryption>" +
@"<authentication>OWE</authentication>" +
@"<encryption>AES</encryption>" +
@"<useOneX>false</useOneX>" +
@"</authEncryption></security></MSM>" +
@"</WLANProfile>";

        }
        /// <summary>
        /// Tries a direct connect through MAIN._wlanClient on MAIN's selected adapter. It works
        /// only when profile_xml is empty; any XML returns false. The latest candidate snapshots
        /// supply the network's security and MLD details and, on a DBS primary adapter, a fallback
        /// BSSID in another band. It connects when the network is open, OWE, or has a saved
        /// profile, waits up to about 30 seconds and checks the result against the registry. The
        /// out values tell ConnectAP's service fallback what happened here.
        /// </summary>
        private bool ConnectNow(string ssid, string bssid, string profile_xml, bool save_profile, out bool forceWCP, out int additionaError, out PIPE_HELPER.ProfileFoundStatus FoundExistingProfile)
        {
            // FoundExistingProfile and additionaError get defaults before any early return.
            // forceWCP is assigned just before the profile_xml check.
            additionaError = 0;
            FoundExistingProfile = PIPE_HELPER.ProfileFoundStatus.UNKNOWN;

            // Any earlier override is cleared first, so a failed attempt leaves
            // CurrentConnectStatus reporting the registry.
            SetConnectNowStatus("", "", "");

            // MLD suggestion follow-up support and/or wlanClient backup: always look for the 'matching' SSID/BSSID alternative profile
            string bssid_alternative = "";
            string candidate_security = "";
            string candidate_mldstatus = "";
            string candidate_mldbssid = "";

            // A fresh combined copy. Sorting it below does not reorder the stored snapshots.
            var clist = LastCombinedCandidatesList;  // lock/copy that list under an SH lock return a copy. safe to use in pipeserver code thread.

            // IsDBSPrimary is a registry read that also runs the authorization check, so it can
            // throw. ConnectAP catches that and moves on to the service path.
            if (IsDBSPrimary == false)
            {
                // simple non-dbs candidate lookup! We need capabilities ONLY
                if ((clist != null) && ((clist.Count > 0)))
                {
                    // The first match in list order wins, and an empty bssid accepts any entry
                    // with the ssid. With no match, security, MLD status and MLD BSSID stay empty,
                    // so the network counts as neither open nor OWE.
                    foreach (var c in clist)
                    {
                        if (c.ssid == ssid)  // match ssid
                        {
                            if (c.bssid == bssid || (bssid.Length == 0))  // match bssid/wifi7 mld or profile (no bssid=don't care -- or profile-name entry)
                            {
                                candidate_security = c.security;                                
                                candidate_mldstatus = c.mldstatus;
                                candidate_mldbssid = c.mldbssid;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // (optional) refresh/search/dual band roam support
                if ((clist != null) && (clist.Count > 0))
                {
                    // Sorts descending by score parsed as a double, with a score that fails to
                    // parse counting as 0. Example: scores "72.5", "abc" and "80" sort as 80,
                    // 72.5, then abc. List.Sort is not stable, so entries with equal scores can
                    // swap.
                    clist.Sort((Candidate a, Candidate b) => { double sa, sb; double.TryParse(a.score, out sa); double.TryParse(b.score, out sb); return sb.CompareTo(sa); }); // sort, high to low score, so we can stop search quickly

                    string bssid_band = "";
                    // INIT PARAM: FIND FIRST SCORE CANDIDATE in LIST [match bssid, ssid]
                    foreach (var c in clist)
                    {
                        if (c.ssid == ssid)  // match ssid
                        {
                            if (c.bssid == bssid || (bssid.Length == 0))  // match bssid/wifi7 mld or profile (no bssid=don't care -- or profile-name entry)
                            {
                                // The band of the best-scoring match is the reference for the
                                // alternative search below. If it stays empty, no alternative is
                                // sought.
                                bssid_band = c.band;
                                candidate_security = c.security;
                                candidate_mldstatus = c.mldstatus;
                                candidate_mldbssid = c.mldbssid;
                                break; // STOP SEARCH AT FIRST (BEST) CANDIDATE SERVING THIS SSID
                            }
                        }
                    }
                    // FIND [OTHER ex 2.4/5/6] BAND [scored] ALTERNATIVE BSSID for CONNECT_NOW
                    if (bssid_band.Length > 0)   // was the init param for the 'desired' connect bssid capable and in the list? if so, query possible alternative.
                    {
                        // The alternative must share the ssid and differ in both bssid and band.
                        // From a 5Ghz or 6Ghz match, only a 2.4Ghz entry qualifies; from any other
                        // band, the first entry in a different band qualifies. Example, sorted:
                        // A/5Ghz (match), B/6Ghz, C/2.4Ghz gives C; with A/2.4Ghz as the match,
                        // B/6Ghz is taken. The chosen BSSID goes to WifiConnect as
                        // bssid_alternative.
                        bool safer = false;
                        // Band strings are compared exactly, so any spelling other than "5Ghz" or
                        // "6Ghz" counts as the non-safer case.
                        if (bssid_band == "5Ghz" || bssid_band == "6Ghz") { safer = true; }

                        foreach (var c in clist)
                        {
                            if (c.ssid == ssid)  // match ssid
                            {
                                if (c.bssid != bssid)  // DIFFERENT bssid [its an alternate we are looking for]
                                {
                                    if (bssid_band != c.band)  // is this alternative a backup band = our solution?
                                    {
                                        if (safer)   // connected 5g /6g primary (speed and STA safety first)
                                        {
                                            if (c.band == "2.4Ghz") // [safer] backup fallback!
                                            {
                                                bssid_alternative = c.bssid;
                                                break;  // take first in score-sorted list
                                            }
                                        }
                                        else  // connected or primary 2.4ghz [speed is usually never 2.4]
                                        {
                                            bssid_alternative = c.bssid;
                                            break;  // take first in score-sorted list
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // With no matching candidate, both flags are false, so the network can connect here
            // only through a saved profile.
            bool IsOpenSecurity = (candidate_security == "1");    // [OPEN   <client desc should be "None"]
            bool IsOWE = (candidate_security == "10");            // [OWE_OPEN/OWE_TRANSITION(but no OPEN)

            DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] - [candidate_security={3}] [IsOpenSecurity={4}][IsOWE={5}]\n", _index, ssid, bssid, candidate_security, IsOpenSecurity, IsOWE));
            forceWCP = false;
            // Any supplied profile XML skips the direct path entirely and reaches the final return
            // false.
            if (profile_xml.Length == 0)
            {
                if (MAIN._wlanClient != null)
                {
                    // This uses MAIN's selection, set by SelectCurrentIndex in ConnectAP, rather
                    // than this object's _guid.
                    System.Guid guidApToUse = MAIN.SelectedGuidAsGuid;
                    if (guidApToUse != Guid.Empty)
                    {
                        // find existing profile for ssid.
                        MAIN._wlanClient.RefreshProfilesForInterface(MAIN.SelectedGuidAsGuid); // <<< refresh/repopulate dictionary!
                        // The static dictionary maps an adapter GUID to an ssid-to-profile-name
                        // map. It is read right after the refresh call above, and may be null or
                        // lack this adapter.
                        bool adapter_dictionary_found = false;
                        if( WlanClient._dictionaryGuid2dictionarySSID2ProfileName != null)
                        {
                            adapter_dictionary_found = WlanClient._dictionaryGuid2dictionarySSID2ProfileName.ContainsKey(guidApToUse);
                        }
                        DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [found {1}] [{2}] [AdapterDictFound={3}]\n", _index, ssid, bssid, adapter_dictionary_found));
                        // Open and OWE networks go on even without a dictionary for the adapter.
                        // Any other network needs the adapter's dictionary to exist.
                        if (IsOpenSecurity || IsOWE || adapter_dictionary_found)  // a null adapter dict= no profiles. so dont attempt to lookup SSID from the dict.
                        {
                            bool ssid_dictionary_profile_found = false;
                            if (adapter_dictionary_found)
                            {
                                ssid_dictionary_profile_found = WlanClient._dictionaryGuid2dictionarySSID2ProfileName[guidApToUse].ContainsKey(ssid);  // PROFILED network(SSID) was found (either OPEN or protected)
                                DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [found {1}] [{2}] [AdapterDictFound={3}] LU-ATTEMPT:[ProfileNameFound={4}]\n", _index, ssid, bssid, adapter_dictionary_found, ssid_dictionary_profile_found));
                            }
                            else
                            {
                                DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [found {1}] [{2}] NO-DICT:[AdapterDictFound={3}][ProfileNameFound={4}]\n", _index, ssid, bssid, adapter_dictionary_found, ssid_dictionary_profile_found));
                            }
                            if (IsOpenSecurity || IsOWE || ssid_dictionary_profile_found)  
                            {
                                // open networks need no profile, but a named profile is used when one exists for the ssid
                                string profileName = ssid_dictionary_profile_found ? WlanClient._dictionaryGuid2dictionarySSID2ProfileName[guidApToUse][ssid] : ""; // defaults to "" if no profile found
                                // Examples: an open ssid with no profile leaves
                                // FoundExistingProfile at UNKNOWN and connects in discovery mode.
                                // An OWE ssid with no profile becomes NOTFOUND but still connects
                                // with a temporary profile. A protected ssid with a saved name
                                // becomes FOUND and connects by profile.
                                if (profileName.Length > 0)  // if a named profile was found for this ssid use it!
                                {
                                    FoundExistingProfile = PIPE_HELPER.ProfileFoundStatus.FOUND;
                                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [found {1}] [{2}] [IsOpenSecurity={3}] [{4}] - SET FoundExistingProfile={5}\n", _index, ssid, bssid, IsOpenSecurity, profileName,FoundExistingProfile.ToString()));
                                }
                                else if (!IsOpenSecurity) // named profile NOT found for a non-open network
                                {
                                    FoundExistingProfile = PIPE_HELPER.ProfileFoundStatus.NOTFOUND;
                                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [found {1}] [{2}] [IsOpenSecurity={3}] [profileName EMPTY] - SET FoundExistingProfile={4}\n", _index, ssid, bssid, IsOpenSecurity, FoundExistingProfile.ToString()));
                                }
                             

                                // The else branch is reached only when the dictionary holds the
                                // ssid with an empty profile name for a network that is neither
                                // open nor OWE.
                                if (IsOpenSecurity || IsOWE || PIPE_HELPER.ProfileFoundStatus.FOUND == FoundExistingProfile)
                                {                                    
                                    try
                                    {
                                        var curr_bss_before_connect = REGISTRY.GetCurrentBssid(_guid);

                                        if (IsOpenSecurity)
                                        {
                                            DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] - WifiConnect to WLAN API -- [OPEN CONNECT]\n", _index, ssid, bssid));
                                        }
                                        else
                                        {
                                            DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] - WifiConnect to WLAN API -- using profile={3}\n", _index, ssid, bssid, profileName));
                                        }
                                        // Wifi 7 MLD: connect to the candidate's MLD bssid when available
                                        if (candidate_mldstatus == "2")
                                        {

                                            // MLD status "2" with a known MLD BSSID replaces the
                                            // target bssid. The wait loop, the success check and
                                            // the recorded status then all use the MLD address.
                                            // This substitution does not depend on
                                            // _SupportsWiFi7_MLD.
                                            if (candidate_mldbssid.Length > 0)
                                            {
                                                bssid = candidate_mldbssid;  // use the candidate's mldbssid (mld mode)
                                                DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectNow - [mldstatus={1}][_SupportsWiFi7_MLD={2}] MLD connecting to link bssid=mldbssid={3} \n", _index, candidate_mldstatus, _SupportsWiFi7_MLD, candidate_mldbssid));
                                            }
                                            else
                                            {
                                                DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectNow - [mldstatus={1}][_SupportsWiFi7_MLD={2}] MLD connecting to link bssid={3} [mldbssid NOT FOUND!]\n", _index, candidate_mldstatus, _SupportsWiFi7_MLD, bssid));
                                            }
                                        }
                                        else if (candidate_mldstatus == "1")   // per spec (only one I EXPECT TO SEE IN THE LIST)
                                        {
                                            DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectNow - [mldstatus={1}][_SupportsWiFi7_MLD={2}] connecting to link bssid={3}\n", _index, candidate_mldstatus, _SupportsWiFi7_MLD, bssid));
                                        }
                                        else
                                        {                                            
                                            DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectNow - [mldstatus={1}][_SupportsWiFi7_MLD={2}] connecting with bssid={3} \n", _index, candidate_mldstatus, _SupportsWiFi7_MLD, bssid));
                                        }
                                        // A named profile connects in profile mode; otherwise
                                        // discovery mode without security is used. Only an open
                                        // network reaches that mode here, because the OWE case
                                        // below overrides it.
                                        var wlc_mode = (profileName.Length > 0) ? WLAN_CONNECTION_MODE.wlan_connection_mode_profile : WLAN_CONNECTION_MODE.wlan_connection_mode_discovery_unsecure;
                                        if (IsOWE && (profileName.Length == 0))
                                        {
                                            // no profile for the OWE network: connect with a temporary OWE profile
                                            profileName = MakeOWEProfile(ssid, ssid);
                                            // From here on, profileName holds the whole XML
                                            // document rather than a name, and it is passed as the
                                            // profile argument.
                                            wlc_mode = WLAN_CONNECTION_MODE.wlan_connection_mode_temporary_profile;
                                            DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectNow - [IsOWE][profileName empty] forcing OWE Profile and wlan_connection_mode_temporary_profile\n", _index));
                                        }


                                        // The last argument is null rather than an empty string
                                        // when there is no profile.
                                        MAIN._wlanClient.WifiConnect(MAIN.SelectedGuidAsGuid, wlc_mode, DOT11_BSS_TYPE.dot11_BSS_type_infrastructure, bssid, bssid_alternative, (profileName.Length>0)?profileName:null);

                                        bool ret = true;
                                        // Polls once a second for up to 30 tries. If the connect
                                        // never reports finished, ret stays true and the registry
                                        // check below decides the outcome.
                                        int tries_allow_connect = 30;
                                        while (tries_allow_connect-- > 0)
                                        {
                                            if (MAIN._wlanClient.HasLastConnectFinished() == true)  // OS REPLIED WITH CONNECT AS FINISHED (EITHER WAY)
                                            {
                                                if (MAIN._wlanClient.HasLastConnectFailed() == true)   // AND FAILED AS LAST CONNECT? return false
                                                {
                                                    // A failed open connect leaves forceWCP false. Any
                                                    // other failed connect sets it true, and ConnectAP
                                                    // forwards it to PIPE_HELPER.ConnectToAP.
                                                    if (IsOpenSecurity)
                                                    {
                                                        // treat as AP reject
                                                        forceWCP = false;
                                                    }
                                                    else
                                                    {
                                                        forceWCP = true;
                                                    }
                                                    ret = false;
                                                    DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectNow - Finished and HasLastConnectFailed() = true,... forcing pipe [forceWCP={1}][ret={2}]\n", _index, forceWCP, ret));
                                                    break;
                                                }
                                                else       // OS RAN CONNECT - AS FINISHED BUT DID NOT FAIL!?
                                                {
                                                    DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectNow - Finished and HasLastConnectFailed() = false\n", _index));
                                                    break;
                                                }
                                            }
                                            else   // OS HAS NOT STATED CONNECT AS FINISHED - CONTINUE WAIT 
                                            {
                                                DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectNow - sleeping ... wait_loops={1}, target={2},{3}\n", _index, tries_allow_connect, bssid, ssid));
                                                // Sleeps only while the connect is unfinished. A
                                                // finished report on a later poll breaks out at
                                                // once.
                                                Thread.Sleep(1000);   // 1s but breaks on finished.
                                            }
                                        }

                                        if (ret == true) // connected (open) or WifiConnect succeeded "without failure" (secure non-open)
                                        {  
                                            // Read back through this object's getters, which run
                                            // the authorization and setup checks again.
                                            string curr_ssid = CurrentNetworkSsid;
                                            string curr_bssid = CurrentNetworkBssid;

                                            // && binds tighter than ||, so this reads as (a bssid
                                            // was given and matches) or (no bssid, an ssid was
                                            // given and matches). Example: a target of MLD BSSID X
                                            // requires the registry bssid to be X, while bssid
                                            // empty with ssid A accepts any bssid on A.
                                            if ((bssid.Length > 0) && (curr_bssid == bssid) || // connected to the requested bssid
                                                  (bssid.Length == 0 && ssid.Length > 0) && (curr_ssid == ssid))    // or, without a bssid, to the requested ssid
                                            {
                                                // The recorded pair is what the registry reported.
                                                // CurrentConnectStatus therefore returns "connected"
                                                // until either value changes.
                                                SetConnectNowStatus("connected", curr_ssid, curr_bssid);   
                                                DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] [mldstatus={3}] - WifiConnect Succeeded, curr=[{4}][{5}], calling SetConnectNowStatus\n", _index, ssid, bssid, candidate_mldstatus, curr_bssid, curr_ssid));
                                                PIPE_HELPER.SignalConnectNow(_index, _guid, curr_ssid, curr_bssid); // now async, doesnt wait for connect to complete
                                            }
                                            else   
                                            {
                                                // The connect finished without reaching the target.
                                                // The last failure flag decides between a reason
                                                // code and the fixed mismatch code.
                                                if (MAIN._wlanClient.HasLastConnectFailed() == true)   // AND FAILED AS LAST CONNECT? return false
                                                {
                                                    if (IsOpenSecurity)
                                                    {
                                                        // treat as AP reject
                                                        forceWCP = false;
                                                    }
                                                    else
                                                    {
                                                        forceWCP = true;
                                                    }
                                                    ret = false;
                                                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] - WifiConnect FAILED, target ssid={3} [{4}] [forceWCP={5}][ret={6}]\n", _index, ssid, bssid, ssid, bssid, forceWCP, ret));
                                                    // The reason code comes from the last notification.
                                                    // A 0 is replaced by 1000001 so this failure always
                                                    // carries a non-zero code. 1000000 below marks a
                                                    // finished connect that ended up elsewhere.
                                                    additionaError = (int)MAIN._wlanClient.GetLastNotificationReasonCode();
                                                    if (additionaError == 0) additionaError = 1000001;
                                                }
                                                else
                                                {   // CONNECT finished, not last fail notification, not curr ssid=target ssid
                                                    // forceWCP stays false for a mismatch, even for
                                                    // secured networks.
                                                    forceWCP = false;
                                                    ret = false;
                                                    // curr != target
                                                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] [mldstatus={3}] - WifiConnect finished, target ssid={4}[vs {5}], MISMATCH: {6} != curr [{7}][forceWCP={8}][ret={9}]\n", _index, ssid, bssid, candidate_mldstatus, ssid, curr_ssid, bssid, curr_bssid, forceWCP, ret));
                                                    additionaError = 1000000;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] - WifiConnect Failed, WlanReason=[{3}]\n", _index, ssid, bssid, MAIN._wlanClient.GetLastNotificationReasonCode()));
                                            ret = false;
                                            // When the wait loop saw a failure, the raw reason
                                            // code is passed on without replacing 0.
                                            additionaError = (int)MAIN._wlanClient.GetLastNotificationReasonCode();
                                        }
                                        DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectNow - returning {1} ***************** \n", _index, ret));
                                        return ret;
                                    }
                                    catch (Exception exc)
                                    {
                                        // any exception here is an OS level access failure
                                        additionaError = exc.HResult;
                                        // Control then reaches the final return false. forceWCP
                                        // keeps any value set before the exception, and
                                        // additionaError carries the exception's HResult.
                                        DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] - WifiConnect EXCEPTION -- {3}, hr=0x{4:x8} ...[forceWCP={5}] will return false...\n", _index, ssid, bssid, exc.Message, exc.HResult,forceWCP));
                                    }
                                }
                                else
                                {
                                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] - profileName is empty - return false\n", _index, ssid, bssid));
                                }
                            }
                            else
                            {
                                FoundExistingProfile = PIPE_HELPER.ProfileFoundStatus.NOTFOUND;
                                DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [not found: {1}] [{2}] [IsOpenSecurity={3}] [profileName EMPTY] - SET FoundExistingProfile={4}\n", _index, ssid, bssid, IsOpenSecurity, FoundExistingProfile.ToString()));
                                DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] -_dictionaryGuid2dictionarySSID2ProfileName does not contain ssid - return false\n", _index, ssid, bssid));
                            }
                        }
                        else
                        {
                            DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] -_dictionaryGuid2dictionarySSID2ProfileName[{3}] is NULL - return false\n", _index, ssid, bssid, MAIN.SelectedGuidAsGuid.ToString()));
                        }
                    }
                    else
                    {
                        DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] - SelectedGuidAsGuid is NULL or EMPTY - return false\n", _index, ssid, bssid));
                    }
                }
                else
                {
                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] - wlanClient is NULL - return false\n", _index, ssid, bssid));
                }
            }
            else
            {
                DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectNow - [{1}] [{2}] - profile_xml.Length = {3} ... return false\n", _index, ssid, bssid, profile_xml.Length));
            }
            // Every path that neither attempts nor completes a connect ends here with false, so
            // ConnectAP tries the service.
            return false;
        }
        /// <summary>
        /// Connects by saved profile name on MAIN's selected adapter, with no bssid and no
        /// alternative, then waits up to about 30 seconds like ConnectNow. Success means the
        /// registry shows some current bssid afterwards; any non-empty value counts. There is no
        /// service fallback on this path.
        /// </summary>
        private bool ConnectProfileNow(string profileName,  out int additionaError)
        {
            additionaError = 0;

            SetConnectNowStatus("", "", "");
            string bssid_alternative = "";
            string bssid = "";

            if (MAIN._wlanClient != null)
            {              
                System.Guid guidApToUse = MAIN.SelectedGuidAsGuid;
                if (guidApToUse != Guid.Empty)
                {                   
                   // An empty profile name is refused before any WLAN call and returns false.
                   if (profileName.Length >0)  // must have profile names
                    {                     
                        try
                        {
                            var curr_bss_before_connect = REGISTRY.GetCurrentBssid(_guid);

                            DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectProfileNow - [{1}] - WifiConnect to WLAN API\n", _index, profileName));                         
                            // Profile mode with an empty bssid lets the profile decide which
                            // access point to use.
                            MAIN._wlanClient.WifiConnect(MAIN.SelectedGuidAsGuid, WLAN_CONNECTION_MODE.wlan_connection_mode_profile, DOT11_BSS_TYPE.dot11_BSS_type_infrastructure, bssid, bssid_alternative, profileName);
                            bool ret = true;
                            int tries_allow_connect = 30;
                            while (tries_allow_connect-- > 0)
                            {
                                // Same 30-try, one-second wait as ConnectNow. A connect that never
                                // reports finished is judged by the registry check.
                                if (MAIN._wlanClient.HasLastConnectFinished() == true)  // OS REPLIED WITH CONNECT AS FINISHED (EITHER WAY)
                                {
                                    if (MAIN._wlanClient.HasLastConnectFailed() == true)   // AND FAILED AS LAST CONNECT? return false
                                    {
                                        ret = false;  
                                        DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectProfileNow - [{1}] - Finished and HasLastConnectFailed() = true ... [ret={2}]\n", _index, profileName, ret));
                                        break;
                                    }
                                    else       // OS RAN CONNECT - AS FINISHED BUT DID NOT FAIL!?
                                    {
                                        DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectProfileNow - [{1}] - Finished and HasLastConnectFailed() = false\n", _index, profileName));
                                        break;
                                    }
                                }
                                else   // OS HAS NOT STATED CONNECT AS FINISHED - CONTINUE WAIT 
                                {
                                    DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectProfileNow - [{1}] - sleeping ... wait_loops={2}\n", _index, profileName, tries_allow_connect));
                                    Thread.Sleep(1000);   // 1s but breaks on finished.
                                }
                            }                            
                            if (ret == true) // WifiConnect finished "without failure"
                            {
                                string curr_ssid = ""; // unused, just tell the UI it connected
                                string curr_bssid = CurrentNetworkBssid;
                                // curr_ssid is always empty here, so the test depends only on
                                // curr_bssid.
                                if ( ( curr_bssid.Length >0 ) ||  ( curr_ssid.Length > 0) )  
                                {
                                    SetConnectNowStatus("connected", curr_ssid, curr_bssid);
                                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectProfileNow - [{1}] - WifiConnect Succeeded, curr=[{2}][{3}], calling SetConnectNowStatus\n", _index, profileName, curr_bssid, curr_ssid));
                                    PIPE_HELPER.SignalConnectNow(_index, _guid, curr_ssid, curr_bssid); // now async, doesnt wait for connect to complete
                                }
                                else   // no current bssid
                                {
                                    // No current bssid: a reported failure gives its reason code
                                    // (0 becomes 1000001), and otherwise the fixed code 1000000.
                                    if (MAIN._wlanClient.HasLastConnectFailed() == true)   // AND FAILED AS LAST CONNECT? return false
                                    {
                                        ret = false;
                                     
                                        DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectProfileNow - [{1}] - WifiConnect FAILED [ret={2}]\n", _index, profileName, ret));
                                        additionaError = (int)MAIN._wlanClient.GetLastNotificationReasonCode();
                                        if (additionaError == 0) additionaError = 1000001;
                                    }
                                    else
                                    {   // CONNECT finished, not last fail notification, but no current bssid
                                        ret=false;
                                        DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectProfileNow - [{1}] - WifiConnect finished, but GetCurrentConnectionBssidString returned empty strings for ssid/bssid [ret={2}]\n", _index, profileName, ret));
                                        additionaError = 1000000;
                                    }
                                }                                
                            }
                            else
                            {
                                DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectProfileNow - [{1}] - WifiConnect Failed, WlanReason=[{2}]\n", _index, profileName, MAIN._wlanClient.GetLastNotificationReasonCode()));
                                additionaError = (int)MAIN._wlanClient.GetLastNotificationReasonCode();
                            }
                            DEBUG.DEBUG_OUT(10, string.Format("APS[{0}].ConnectProfileNow - [{1}] - returning {2}\n", _index, profileName, ret));
                            // On a failure the error code is only logged by ConnectProfile; it is
                            // not returned to its caller.
                            return ret;
                        }
                        catch (Exception exc)
                        {
                            // any exception here is an OS level access (or policy/wifi svc/driver/hardware) failure
                            additionaError = exc.HResult;
                            DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectProfileNow - [{1}] - WifiConnect EXCEPTION -- {2}, hr=0x{3:x8} ...will return false...\n", _index, profileName, exc.Message, exc.HResult));
                        }
                    }
                    else
                    {
                        DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectProfileNow - [{1}] - profileName is empty - return false\n", _index, profileName));
                    }
                }
                else
                {
                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectProfileNow - [{1}] - SelectedGuidAsGuid is NULL or EMPTY - return false\n", _index, profileName));
                }
            }
            else
            {
                DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectProfileNow - [{1}] - wlanClient is NULL - return false\n", _index, profileName));
            }
            return false;
        }


        /// <summary>
        /// Runs the setup retry, selects this adapter in MAIN, then tries ConnectProfileNow. Any
        /// exception or failure yields false, with the error code only logged.
        /// </summary>
        public bool ConnectProfile(string profileName)
        {
            int additionaError = 0;

            CheckForBadInit();
            SelectCurrentIndex("ConnectProfile");

            try
            {
                if (ConnectProfileNow(profileName, out additionaError))
                {
                    return true;
                }
            }
            catch (Exception exx)
            {
                DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectProfileNow [{1}] - EXCEPTION - {2}\n", _index, profileName, exx.Message));
            }
            DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectProfileNow [{1}] - Failed [additionalError={2}]\n", _index, profileName, additionaError));
            return false;
        }

        /// <summary>
        /// Tries a direct connect first when the bssid is empty or contains a hyphen; a plain
        /// hyphen-free bssid goes straight to the service. A failed or skipped direct try is
        /// followed by the service's ConnectToAP, which gets the forceWCP, profile status and error
        /// code the direct try left. Service result 0 is success, a negative result throws and a
        /// positive result returns false.
        /// </summary>
        public bool ConnectAP(string ssid, string bssid, string profile_xml, bool save_profile)
        {
            bool forceWCP = false;
            int additionaError = 0;
            PIPE_HELPER.ProfileFoundStatus FoundExistingProfile = PIPE_HELPER.ProfileFoundStatus.UNKNOWN;

            CheckForBadInit();
            // Must come before ConnectNow, which connects through MAIN.SelectedGuidAsGuid.
            SelectCurrentIndex("ConnectAP(a)");

            // OPEN / NO-PROFILE NETS: IF NO PROFILE & NO SECURITY, THEN -- APS needs no profile to connect, its allowed to us 'no profile' WFC call make (MAIN will enforce this allow rule)
            if ((IsValidHashBssid(bssid) == false) || ((ssid.Length > 0) && (bssid.Length == 0)))
            {
                try
                {
                    // A direct success returns true without contacting the service.
                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectAP[a] calling ConnectNow \n", _index));
                    if (ConnectNow(ssid, bssid, profile_xml, save_profile, out forceWCP, out additionaError, out FoundExistingProfile))
                    {
                        return true;
                    }
                }
                catch (Exception exx)
                {
                    // If ConnectNow throws, out values it wrote before the exception are kept,
                    // since out arguments are passed by reference. Otherwise the initial values
                    // above are sent.
                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectAP - ConnectNow EXCEPTION - {1} - {2} [proceed to pipe command]\n", _index, ssid, exx.Message));
                }
            }
            else
            {             
                DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectAP - ConnectNow SKIP due to hash {1} - {2} [proceed to pipe command]\n", _index, bssid, ssid));
            }

            // Runs after every failed or skipped direct try, carrying the direct try's results.
            int resultWCP = PIPE_HELPER.ConnectToAP(_index, _guid, ssid, bssid, profile_xml, save_profile,forceWCP, FoundExistingProfile,additionaError); 

            if (resultWCP == 0)
            {
                return true;
            }
            else if (resultWCP < 0)
            {
                throw new Exception("E/S Service Failure");
            }
            return false;
        }
        /// <summary>
        /// Same flow as the other overload, but reports through reason why the connect did not
        /// happen. It is "none" on success from either path. Service codes 2 to 5 map to named
        /// causes, 1 and any other positive code give "unknown", and "service error" is set just
        /// before the exception.
        /// </summary>
        public bool ConnectAP(ref string reason, string ssid, string bssid, string profile_xml, bool save_profile)
        {
            bool forceWCP = false;
            int additionaError = 0;
            PIPE_HELPER.ProfileFoundStatus FoundExistingProfile = PIPE_HELPER.ProfileFoundStatus.UNKNOWN;


            // Set first so that a direct success also leaves a defined reason.
            reason = "none";

            CheckForBadInit();
            SelectCurrentIndex("ConnectAP(b)");

            // OPEN / NO-PROFILE NETS: IF NO PROFILE & NO SECURITY, THEN -- APS needs no profile to connect, its allowed to us 'no profile' WFC call make (MAIN will enforce this allow rule)
            if ((IsValidHashBssid(bssid) == false) || ((ssid.Length > 0) && (bssid.Length == 0)))
            {
                try
                {
                    // The same routing test as the first overload decides whether ConnectNow runs.
                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectAP[b] calling ConnectNow \n", _index));
                    if (ConnectNow(ssid, bssid, profile_xml, save_profile, out forceWCP, out additionaError, out FoundExistingProfile))
                    {
                        return true;
                    }
                }
                catch (Exception exx)
                {
                    DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectAP[r] - ConnectNow EXCEPTION - {1} - {2} [proceed to pipe command]\n", _index, ssid, exx.Message));
                }
            }
            else
            {              
                DEBUG.DEBUG_OUT(200, string.Format("APS[{0}].ConnectAP[r] - ConnectNow SKIP due to hash {1} - {2} [proceed to pipe command]\n", _index, bssid, ssid));
            }
            // Receives the same out values from ConnectNow as in the first overload.
            int resultWCP = PIPE_HELPER.ConnectToAP(_index, _guid, ssid, bssid, profile_xml, save_profile, forceWCP, FoundExistingProfile,additionaError);
         
            if (resultWCP == 0)
            {
                return true;
            }
            else if (resultWCP < 0)
            {
                // reason is a ref argument, so the caller sees "service error" even though the
                // exception follows.
                reason = "service error";
                throw new Exception("E/S Service Failure");
            }
            else
            {
                // Example: a service result of 4 gives "airplane mode" and false, while 7 gives
                // "unknown".
                switch (resultWCP)
                {
                    case 2:
                        reason = "vpn";
                        break;
                    case 3:
                        reason = "radio disabled";
                        break;
                    case 4:
                        reason = "airplane mode";
                        break;
                    case 5:
                        reason = "adapter disabled";
                        break;
                    default:
                        reason = "unknown";
                        break;
                }
            }
            return false;
        }
    }
}
