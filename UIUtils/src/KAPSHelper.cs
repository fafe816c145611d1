/*
 * Wraps one IIntelConnect service object and turns its state into answers and events for the UI.
 * Most methods read or write a single service property, use only the first adapter entry (APS[0]),
 * log, and turn an exception into a false, zero, empty or no-op result. getAPs is the core: under
 * aplistlock it rebuilds a cached APInfo list at most once every 3 seconds from the profiled and
 * no-profile candidate lists. It also tracks the current, first-ranked and suggested APs, marks
 * denylisted entries and raises KAPSEvent notifications. getProfiledAPs, GetConnectedAP and
 * GetSuggestedAP each refresh through getAPs before reading that shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using EvlaVan;
using IntelConnectPrivacy;
using System.Threading.Tasks;
using System.Diagnostics;


namespace UIUtils
{
    public class KAPSHelper
    {

        /// <summary>
        /// Handlers run synchronously on the caller's thread. Some events are raised from getAPs
        /// while aplistlock is held: the phy-mismatch check and the connect/disconnect notices
        /// inside the candidate loop.
        /// </summary>
        public delegate void KAPSEventHandler(object sender, NotificationInfo ni);
        public event KAPSEventHandler KAPSEvent;

        /// <summary>
        /// Stays null if the factory call throws. Methods that check for null then return false,
        /// empty or zero. Methods without the check reach their catch block instead.
        /// </summary>
        private IIntelConnect _SmartConnect;
        /// <summary>
        /// Shared with callers of getAPs, which return this same object. It is guarded by
        /// aplistlock while it is cleared, refilled and filtered.
        /// </summary>
        private List<APInfo> _fullaplist = new List<APInfo>();
        private List<DenylistEntry> _denylist = new List<DenylistEntry>();

        /// <summary>
        /// Carries over between polls. It changes only when a candidate matches the current SSID
        /// and primary BSSID, and is cleared when the current SSID is null or empty.
        /// </summary>
        private APInfo _currentAP;
        private APInfo _firstAP;
        private APInfo _sugAP;
        /// <summary>
        /// These three notification objects are reused. Each raise sends the same instance with
        /// apinfo overwritten, so a handler that keeps the reference will later see newer values.
        /// </summary>
        private NotificationInfo _suggestedAP = new NotificationInfo(NotificationType.BETTER_AP_FOUND);
        private NotificationInfo _phyMismatch = new NotificationInfo(NotificationType.UNDEFINED);
        private NotificationInfo _bestAP = new NotificationInfo(NotificationType.CURRENT_AP_IS_BEST);
        /// <summary>
        /// MinValue makes the first getAPs call always exceed the 3-second cache window and do a
        /// full poll.
        /// </summary>
        private DateTime _lastPoll = DateTime.MinValue;
        private object aplistlock = new object();
        /// <summary>
        /// Set from the first adapter's highest PHY class on each full poll, before
        /// CheckForMismatch reads it.
        /// </summary>
        public PhyType adapter_phy = PhyType.UNDEFINED;

        /// <summary>
        /// Builds the service object through the factory with empty strings and a null third
        /// argument. On failure it logs and leaves _SmartConnect null.
        /// </summary>
        public KAPSHelper()
        {
            try
            {
                _SmartConnect = IntelConnectFactory.CreateIntelConnect("", "", null);
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("failed to create smartconnect --- " + e.Message);
                return;

            }
        }

        /// <summary>
        /// Takes an already-built service object, for example a test double. No null check is made
        /// here.
        /// </summary>
        public KAPSHelper(IIntelConnect iIntelConnect)
        {
            try
            {
                _SmartConnect = iIntelConnect;
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);

            }
        }

        /// <summary>
        /// Only a ServiceEnable value of exactly 1 counts as enabled. Any other value, a null
        /// service or an exception gives false.
        /// </summary>
        public bool isKAPSEnabled()
        {
            try
            {
                if (_SmartConnect == null)
                {
                    return false;
                }
                else
                {
                    return (_SmartConnect.ServiceEnable == 1 ? true : false);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true when no OOBE-complete timestamp exists, or when less than one hour has
        /// passed since it. For example, completion 30 minutes ago gives 0.5 h and true, while
        /// completion 2 hours ago gives false. nowTS is never null.
        /// </summary>
        public bool isQuietPeriod()
        {
            DateTime? compTS = LocationPrivacyHelper.GetOOBECompleteTimestamp();
            DateTime? nowTS = DateTime.UtcNow;

            bool temp = true;
            if (compTS != null && nowTS != null)
            {
                TimeSpan timepassedsincecomplete = (DateTime)nowTS - (DateTime)compTS;
                temp = (timepassedsincecomplete.TotalHours < 1);
            }
            return temp;
        }

        /// <summary>
        /// Both getters combine an OS check with a location-services check from
        /// LocationPrivacyHelper. Each is true only when the OS check passes and location is off,
        /// either by the toggle here or by group policy in the next method.
        /// </summary>
        public bool getIs24H2_And_LocationOff()
        {
            return LocationPrivacyHelper.isOS_24H2() && !LocationPrivacyHelper.isLocationServicesToggleOn();
        }

        public bool getIs24H2_And_LocationServicesGPODisabled()
        {
            return LocationPrivacyHelper.isOS_24H2() && LocationPrivacyHelper.isLocationServicesGPODisabled();
        }

        /// <summary>
        /// Writes 1 or 0 to ServiceEnable. With a null service nothing happens and nothing is
        /// logged.
        /// </summary>
        public void setKAPSEnabled(bool toEnable)
        {
            try
            {
                if (_SmartConnect != null)
                {
                    _SmartConnect.ServiceEnable = (toEnable == true ? (UInt64)1 : (UInt64)0);
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
            }
        }

        /// <summary>
        /// Reads IsRunning and logs it. A null service or an exception gives false.
        /// </summary>
        public bool isServiceRunning()
        {
            try
            {
                if (_SmartConnect == null)
                {
                    StaticLogger.logger.SendInfo("isServiceRunning - SmartConnect is null");
                    return false;
                }
                else
                {
                    StaticLogger.logger.SendInfo(string.Format("isServiceRunning - SmartConnect IsRunning = {0}", _SmartConnect.IsRunning));
                    return _SmartConnect.IsRunning;
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Unlike isServiceRunning, there is no try block here. An exception from the IsReady
        /// getter reaches the caller.
        /// </summary>
        public bool IsServiceReady()
        {
            if (_SmartConnect == null)
            {
                StaticLogger.logger.SendInfo("IsServiceReady - SmartConnect is null");
                return false;
            }
            else
            {
                StaticLogger.logger.SendInfo(string.Format("IsServiceReady - SmartConnect IsReady = {0}", _SmartConnect.IsReady));
                return _SmartConnect.IsReady;
            }
        }

        /// <summary>
        /// Every call logs, so pollers such as SetTheme write one log line per check.
        /// </summary>
        public bool IsPipeRunning()
        {
            if (_SmartConnect == null)
            {
                StaticLogger.logger.SendInfo("IsServiceReady - SmartConnect is null");
                return false;
            }
            else
            {
                StaticLogger.logger.SendInfo(string.Format("IsServiceReady - SmartConnect IsPipeRunning = {0}", _SmartConnect.IsPipeRunning));
                return _SmartConnect.IsPipeRunning;
            }
        }

        /// <summary>
        /// True when the service reports no adapters or the first adapter's radio is off. With a
        /// null service both lifted comparisons are false, so the result is false. An exception
        /// also yields false.
        /// </summary>
        public bool isWifiDisabled()
        {
            
            try
            {
                if (_SmartConnect?.NumberWifiAdapters < 1)
                {
                    StaticLogger.logger.SendError("isWifiDisabled - No Wifi adapter");
                    return true;
                }

                if (_SmartConnect?.APS[0].RadioEnabled == false)
                    return true;
                return false;
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
                return false;
            }
        }

        public bool isWifiInterfaceMissing()
        {
            // A null service yields false here, because the lifted comparison with null is false.
            return _SmartConnect?.NumberWifiAdapters < 1;

        }

        public bool VPNFound()
        {
            try
            {
                return _SmartConnect?.VPNFound ?? false;
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Parsed as (VPNFound() &amp;&amp; IgnoreVPN == 0) ? true : false. It is true only when a
        /// VPN is present and the ignore-VPN setting is 0. A null service makes VPNFound false.
        /// </summary>
        public bool isVPNInhibited()
        {
            try
            {
                return (VPNFound() && _SmartConnect?.IgnoreVPN == 0 ? true : false);
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Calls getAPs(true), so it may poll and raise events. It then copies the entries that
        /// have a profile while holding the lock, so later polls do not change the returned list.
        /// </summary>
        public List<APInfo> getProfiledAPs()
        {
            List<APInfo> profiled_ap = null;
            getAPs(true);
            lock (aplistlock)
            {
                profiled_ap = new List<APInfo>(_fullaplist.Where(x => x.hasProfile));
            }
            return profiled_ap;
        }

        /// <summary>
        /// Compares the PhyType values with &gt; and &lt;, so the result follows the enum's numeric
        /// order. When called from getAPs, _currentAP is still the AP from the previous poll. Any
        /// failed precondition, including isKapsEventReq being false, raises CLEAR_PHYMISMATCH
        /// rather than nothing.
        /// </summary>
        public void CheckForMismatch(bool isKapsEventReq) {
            if (_currentAP != null && adapter_phy != PhyType.UNDEFINED && _currentAP.highestPhy != PhyType.UNDEFINED && isKapsEventReq)
            {
                if (adapter_phy > _currentAP.highestPhy)
                {
                    _phyMismatch.type = NotificationType.ADAPTER_GT_AP_PHY;
                    _phyMismatch.apinfo = _currentAP;
                    KAPSEvent?.Invoke(this, _phyMismatch);
                }
                else if (adapter_phy < _currentAP.highestPhy)
                {
                    _phyMismatch.type = NotificationType.AP_PHY_GT_ADAPTER;
                    _phyMismatch.apinfo = _currentAP;
                    KAPSEvent?.Invoke(this, _phyMismatch);
                }
                else
                {
                    KAPSEvent?.Invoke(this, new NotificationInfo(NotificationType.CLEAR_PHYMISMATCH));
                }
            }
            else
            {
                KAPSEvent?.Invoke(this, new NotificationInfo(NotificationType.CLEAR_PHYMISMATCH));
            }
        }

        /// <summary>
        /// Raises load and signal warnings for the current AP, each paired with a clear event, and
        /// only when isKapsEventReq is true. A load text of "30" gives LOW_BSSLOAD, "25" gives
        /// CLEAR_LOW_BSSLOAD, and unparseable text raises neither.
        /// </summary>
        public void CheckForWarnings(bool isKapsEventReq)
        {
            try
            {
                if (_currentAP == null)
                { 
                    return;
                }
                StaticLogger.logger.SendInfo("in CheckForWarnings " + _currentAP.load);
                double currentload = 0;
                if (double.TryParse(_currentAP.load, out currentload) == true)
                {
                    if (currentload > 25 && isKapsEventReq == true)
                    {
                        StaticLogger.logger.SendInfo("**KAPS - current BSSLoad = " + currentload + " higher than max 25");
                        KAPSEvent?.Invoke(this, new NotificationInfo(NotificationType.LOW_BSSLOAD, "", null, _currentAP));
                    }
                    else if(isKapsEventReq == true)
                    {
                        KAPSEvent?.Invoke(this, new NotificationInfo(NotificationType.CLEAR_LOW_BSSLOAD, "", null, _currentAP));
                    }
                }
                // Signal quality is read live from the first adapter, not from _currentAP. For
                // example, 49 raises LOWSQ and 50 raises CLEAR_LOWSQ.
                if (_SmartConnect.APS[0].ConnectedSQ < 50 && isKapsEventReq == true)
                {
                    StaticLogger.logger.SendInfo("**KAPS - current ConnectedSQ = " + _SmartConnect.APS[0].ConnectedSQ + " lower than min 50");
                    KAPSEvent?.Invoke(this, new NotificationInfo(NotificationType.LOWSQ, "", null, _currentAP));
                }
                else if (isKapsEventReq == true)
                {
                    KAPSEvent?.Invoke(this, new NotificationInfo(NotificationType.CLEAR_LOWSQ, "", null, _currentAP));
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
                return;

            }
        }

        /// <summary>
        /// Rebuilds the AP list from the service at most once per 3 seconds. Calls inside that
        /// window return the cached list and skip the phy, suggestion and warning checks. When
        /// there are no candidates, the previous list is kept. Every path returns a non-null list;
        /// on error it is a new empty one.
        /// </summary>
        public List<APInfo> getAPs(bool isKapsEventReq = true)
        {
            try
            {
                if (_SmartConnect == null)
                {
                    StaticLogger.logger.SendError("getAPs - Smart Connect is null, AP Count = 0");
                    return new List<APInfo>();
                }
                if (_SmartConnect.NumberWifiAdapters < 1)
                {
                    StaticLogger.logger.SendError("getAPs - No Wifi adapter, AP Count = 0");
                    return new List<APInfo>();
                }
                // These values are read before taking the lock and are used for matching in the
                // candidate loop below.
                string sugbssid = _SmartConnect.APS[0].SuggestedNetworkBSSID;
                String currentbssid = _SmartConnect.APS[0].CurrentNetworkBssid;
                String currentbssidsecondary = _SmartConnect.APS[0].CurrentNetworkBssid_Secondary;

                lock (aplistlock)
                {
                    if (_fullaplist == null)
                    {
                        _fullaplist = new List<APInfo>();
                    }
                    TimeSpan duration = DateTime.UtcNow - _lastPoll;
                    double sec = duration.TotalSeconds;
                    StaticLogger.logger.SendInfo(string.Format("getAPs - Polling Duration Difference = {0}", sec));
                    // For example, a full poll at t=0 followed by a call at t=2 s returns the same
                    // list object, while a call at t=3.5 s polls again and resets _lastPoll.
                    if (sec < 3)
                    {
                        StaticLogger.logger.SendInfo(string.Format("getAPs - fullaplist Count = {0}", _fullaplist.Count));
                        return _fullaplist;
                    }
                    _firstAP = null;
                    _sugAP = null;
                    _lastPoll = DateTime.UtcNow;
                    List<Candidate> copyprofile = new List<Candidate>();
                    // Must come before CheckForMismatch, which compares this value with the
                    // previous poll's current AP.
                    adapter_phy = ServiceHelper.getHighestPhy(_SmartConnect.APS[0].AdapterHighestPHYClass);

                    CheckForMismatch(isKapsEventReq);


                    // A copy of the service's CandidatesList, so appending the no-profile
                    // candidates leaves the service's own list untouched.
                    copyprofile = new List<Candidate>(_SmartConnect.APS[0].CandidatesList);
                    // Profiled candidates come first and no-profile ones after. _firstAP is
                    // therefore the top profiled entry whenever one exists.
                    foreach (Candidate c in _SmartConnect.APS[0].NoProfileCandidatesList)
                    {
                        copyprofile.Add(c);
                    }

                    if (_SmartConnect.NumberWifiAdapters == 0)
                    {
                        _fullaplist.Clear();
                        _currentAP = null;
                        StaticLogger.logger.SendInfo(string.Format("getaps - Number of Wifi Adapters = 0, full aplist count = {0}", _fullaplist.Count));
                        return _fullaplist;
                    }

                    string currentssid = _SmartConnect.APS[0].CurrentNetworkSsid;

                    if (copyprofile.Count > 0)
                    {
                        _fullaplist.Clear();

                        bool first = true;
                        // Null candidates are skipped. A candidate whose APInfo construction
                        // throws is logged and left out, and first stays true so that the next
                        // good candidate becomes _firstAP.
                        foreach (Candidate c in copyprofile)
                        {
                            if (c != null)
                            {
                                try
                                {
                                    APInfo ai = new APInfo(c);
                                    if (first == true)
                                        _firstAP = ai;
                                    // A match needs both the SSID and the primary BSSID. A
                                    // different BSSID than the previous current AP raises a
                                    // disconnect for the old AP, then a connect for the new one.
                                    // The same BSSID raises nothing.
                                    if (c.ssid == currentssid && c.bssid == currentbssid)
                                    {
                                        if (_currentAP != null && _currentAP.BSSID != ai.BSSID && isKapsEventReq == true)
                                            KAPSEvent?.Invoke(this, new NotificationInfo(NotificationType.AP_DISCONNECTED, _currentAP.SSID + " Disconnected", null, _currentAP));
                                        if ((_currentAP == null || _currentAP.BSSID != ai.BSSID) && isKapsEventReq == true)
                                            KAPSEvent?.Invoke(this, new NotificationInfo(NotificationType.AP_CONNECTED, ai.SSID + " Connected", null, ai));
                                        ai.setAsCurrent();
                                        _currentAP = ai;
                                    }
                                    else if (c.bssid != "" && c.bssid == currentbssidsecondary)
                                    {
                                        ai.setAsCurrent();
                                        StaticLogger.logger.SendVerbose("Got secondary match - " + currentbssidsecondary);
                                    }
                                    // A blank suggested BSSID never matches, so _sugAP stays null
                                    // and the first branch below applies.
                                    if (sugbssid != "" && ai.BSSID == sugbssid)
                                    {
                                        _sugAP = ai;
                                    }
                                    _fullaplist.Add(ai);
                                    first = false;
                                }
                                catch (Exception e)
                                {
                                    StaticLogger.logger.SendWarn("Exception in GetAPs - adding candidates " + e.Message);
                                }
                            }
                        }

                        StaticLogger.logger.SendInfo(string.Format("getaps - full aplist count after iterating through candidate list = {0}", _fullaplist.Count));

                        // Three outcomes. With no suggestion, the current AP counts as best only
                        // if it shares the SSID of the first-ranked AP. If the suggestion is on
                        // the current SSID, the current AP is best. Otherwise the suggestion
                        // notice carries _sugAP.
                        if (_sugAP == null) //if no suggested AP found and we are on the first AP's SSID, report the first AP as best
                        {
                            // The notice carries _firstAP, not _currentAP. If the current AP is on
                            // SSID "Home" and the top-ranked entry is another "Home" BSSID, the
                            // best AP reported is that other BSSID.
                            if (_currentAP != null && _firstAP != null && _currentAP.SSID == _firstAP.SSID)
                            {
                                _bestAP.apinfo = _firstAP;
                                if (isKapsEventReq == true)
                                    KAPSEvent?.Invoke(this, _bestAP);
                            }
                        }
                        else if (_currentAP != null && _currentAP.SSID == _sugAP.SSID) //if suggested AP is for current SSID
                        {
                            _bestAP.apinfo = _currentAP;
                            if (isKapsEventReq == true)
                                KAPSEvent?.Invoke(this, _bestAP);
                        }
                        else
                        {
                            // GetSuggestedAP later returns this same object. When a poll finds no
                            // suggestion, its apinfo keeps the value from an earlier poll, or null
                            // if there has never been one.
                            _suggestedAP.apinfo = _sugAP;
                            if (isKapsEventReq == true)
                                KAPSEvent?.Invoke(this, _suggestedAP);
                        }

                        //update AP hidden flag
                        _denylist = _SmartConnect.APS[0].Denylist;
                        if (_denylist.Count > 0)
                        {
                            int apindex;
                            foreach (DenylistEntry entry in _denylist)
                            {
                                // FindIndex marks only the first list entry with that BSSID.
                                // Duplicate BSSIDs later in the list stay unhidden.
                                apindex = _fullaplist.FindIndex(x => x.BSSID == entry.bssid);
                                if (apindex != -1)
                                {
                                    _fullaplist[apindex].isHidden = true;
                                }
                            }

                        }
                    }

                    // This runs even when there were no candidates, so losing the connection
                    // clears _currentAP even though the list is kept.
                    if (String.IsNullOrEmpty(currentssid))
                    {
                        _currentAP = null;
                        StaticLogger.logger.SendInfo("KAPS getaps - empty currentSSID so clearing _currentAP");
                    }

                }
                // Called after the lock is released and only on full polls. It sees the _currentAP
                // that was just updated.
                CheckForWarnings(isKapsEventReq);

                StaticLogger.logger.SendError(string.Format("getAPs - Final Count = {0}", _fullaplist.Count));

                return _fullaplist;
            } catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
                return new List<APInfo>();

            }
        }

        /// <summary>
        /// Only the SSID is sent to the service, with empty strings and false for the other
        /// arguments. The BSSID appears only in the log. A null ap, no adapter or an exception all
        /// return false.
        /// </summary>
        public bool ConnectToAP(APInfo ap)
        {
            try
            {
                bool ret = false;

                if (ap != null)
                {
                    if (_SmartConnect.NumberWifiAdapters < 1)
                    {
                        StaticLogger.logger.SendError("ConnectToAP - No Wifi adapter");
                        return ret;
                    }
                    ret = _SmartConnect.APS[0].ConnectAP(ap.SSID, "", "", false);
                    StaticLogger.logger.SendVerbose("attempting to connect to " + ap.SSID + " " + ap.BSSID + " result=" + ret.ToString());
                    return ret;
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Returns the first adapter's status text. With no adapter or on error, the result is an
        /// empty string.
        /// </summary>
        public string getConnectStatus()
        {
            try
            {
                if (_SmartConnect.NumberWifiAdapters < 1)
                {
                    StaticLogger.logger.SendError("getConnectStatus - No Wifi adapter");
                    return "";
                }
                return _SmartConnect.APS[0].CurrentConnectStatus;
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
            }
            return "";
        }

        /// <summary>
        /// Within the 3-second cache window this returns the current AP as of the last full poll.
        /// </summary>
        public APInfo GetConnectedAP()
        {
            getAPs(true);
         
            return _currentAP;
        }

        /// <summary>
        /// There is no adapter or null check. Any failure writing AcceptAPSuggestion is logged and
        /// ignored.
        /// </summary>
        public void SetAcceptSuggestedAP(bool enable)
        {
            try
            {
                _SmartConnect.APS[0].AcceptAPSuggestion = enable;
            }
            catch (Exception e)
            {

                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
                return;
            }
        }

        public NotificationInfo GetSuggestedAP()
        {
            getAPs(true);
          
            return _suggestedAP;
        }

        /// <summary>
        /// Auto-connect is the inverse of passive mode: true sets PASSIVE_OFF and false sets
        /// PASSIVE_ON. The change is applied only while the service pipe is running; otherwise it
        /// is just logged.
        /// </summary>
        public void setAutoConnect(bool toAutoConnect)
        {
            try
            {
                if (_SmartConnect != null && _SmartConnect.IsPipeRunning == true)
                {
                    StaticLogger.logger.SendInfo(string.Format("setAutoConnect - set AutoConnect value {0} using kaps", toAutoConnect));
                    setPassiveMode((toAutoConnect == true ? false : true));
                }
                else
                {
                    StaticLogger.logger.SendInfo("setAutoConnect - Smart Connect is not running");
                }
            }
            catch (Exception e)
            {

                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
                return;
            }
        }

        public bool getAutoConnect()
        {
            try
            {
                if (_SmartConnect == null)
                {
                    StaticLogger.logger.SendError("SmartConnect not initialized");
                    return false;
                }

                if (_SmartConnect.NumberWifiAdapters == 0)
                {
                    StaticLogger.logger.SendError("getAutoConnect - No Wifi adapter");
                    return false;
                }
                StaticLogger.logger.SendInfo("getAutoConnect - Get AutoConnect value from kaps");
                // Only PASSIVE_OFF counts as auto-connect on. Any other PassiveModeState value
                // gives false.
                return (_SmartConnect.APS[0].PassiveMode == PassiveModeState.PASSIVE_OFF ? true : false);

            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Like setAutoConnect, this writes only while the pipe is running. Writing needs
        /// IsPipeRunning, whereas setACMCorpEnabled checks IsRunning.
        /// </summary>
        public void setIgnoreVPN(bool toIgnore)
        {
            try
            {
                if (_SmartConnect != null && _SmartConnect.IsPipeRunning == true)
                {
                    StaticLogger.logger.SendInfo(string.Format("setIgnoreVPN - set IgnoreVPN value {0} using kaps", toIgnore));
                    _SmartConnect.IgnoreVPN = (toIgnore == true ? (UInt64)1 : (UInt64)0);
                }
                else
                {
                    StaticLogger.logger.SendInfo("SmartConnect is not running");
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
            }
        }

        public bool getIgnoreVPN()
        {
            StaticLogger.logger.SendInfo("getIgnoreVPN - Get IgnoreVPN value from kaps");
            // Only exactly 1 is true. A null service gives a null value that compares unequal, so
            // the result is false.
            return (_SmartConnect?.IgnoreVPN == 1 ? true : false);

        }

        /// <summary>
        /// Returns the first adapter's transmit link rate as the service reports it. A null
        /// service, no adapter or an exception gives 0.
        /// </summary>
        public UInt64 getMaxLinkRate()
        {
            try
            {
                if (_SmartConnect != null)
                {
                    if (_SmartConnect.NumberWifiAdapters > 0)
                    {
                        return _SmartConnect.APS[0].ConnectedLinkRateTX;
                    }
                    else
                    {
                        StaticLogger.logger.SendError("getMaxLinkRate - No Wifi adapter");
                    }
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
            }
            return 0;
        }

        public string getDiag1(int mode, int index = 0)
        {
            try
            {
                // Passes mode and index through with an empty string for the third argument. A
                // null service or any failure gives an empty string.
                return _SmartConnect.Diag1(mode, index, "");
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
            }

            return "";
        }

        public string getDiag2(int ifindex, string mac = null)
        {
            try
            {

                string ret = "";
                try
                {
                    // When a MAC is given, the interface index is ignored and -1 is sent with the
                    // MAC. Otherwise the index is sent with an empty MAC. The inner catch logs and
                    // returns the initial empty string.
                    if (mac != null)
                    {
                        ret = _SmartConnect.Diag2(-1, mac);
                    }
                    else
                    {
                        ret = _SmartConnect.Diag2(ifindex, "");
                    }


                }
                catch (Exception e)
                {
                    StaticLogger.logger.SendError("Diag2 failed with exception " + e.Message);
                }
                return ret;
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);

            }

            return "";
        }

        /// <summary>
        /// Writes the first adapter's passive mode only if an adapter exists. A null service makes
        /// the count check throw, and the catch logs it.
        /// </summary>
        public void setPassiveMode(bool ispassive)
        {
            try
            {
                if (_SmartConnect.NumberWifiAdapters > 0)
                {
                    _SmartConnect.APS[0].PassiveMode = ispassive == true ? PassiveModeState.PASSIVE_ON : PassiveModeState.PASSIVE_OFF;
                }
                else
                {
                    StaticLogger.logger.SendError("setPassiveMode - No Wifi adapter");
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
            }
        }

        /// <summary>
        /// Wraps each IFScoreCtx in an IfaceInfo. A null service or a null array makes a call
        /// throw, and the catch returns an empty list, so callers never get null.
        /// </summary>
        public List<IfaceInfo> getInterfaceScores()
        {
            try
            {
                List<IfaceInfo> fscores = new List<IfaceInfo>();
                IFScoreCtx[] copy = _SmartConnect.GetIFScores();
                StaticLogger.logger.SendInfo(string.Format("getInterfaceScores - returned interfacescorelist with count = {0} from kaps", copy.Count()));
                foreach (IFScoreCtx ctx in copy)
                {
                    fscores.Add(new IfaceInfo(ctx));
                }
                return fscores;
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
            }
            return new List<IfaceInfo>();
        }

        /// <summary>
        /// Same test as IsPipeRunning but without logging, so it suits frequent polling.
        /// </summary>
        public bool getSmartConnectStatus()
        {
            return (_SmartConnect != null && _SmartConnect.IsPipeRunning == true ? true : false);
        }

        public bool isCorpAP()
        {
            try
            {
                return _SmartConnect.DCFound;

            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
                return false;
            }
        }
        public bool isACMCorpEnabled()
        {
            try
            {
                if (_SmartConnect == null)
                {
                    return false;
                }
                StaticLogger.logger.SendInfo(string.Format("isACMCorpEnabled - get ACMCorp value {0} from kaps", _SmartConnect.EnableDCFilter));
                // Only exactly 1 counts as enabled. Other values, a null service or an exception
                // give false.
                return (_SmartConnect.EnableDCFilter == 1 ? true : false);

            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);

            }
            return false;
        }

        public void setACMCorpEnabled(bool toEnable)
        {
            try
            {
                // The write is gated on IsRunning rather than IsPipeRunning, which setAutoConnect
                // and setIgnoreVPN use.
                if (_SmartConnect != null && _SmartConnect.IsRunning == true)
                {
                    StaticLogger.logger.SendInfo(string.Format("setACMCorpEnabled - set ACMCorp value {0} using kaps", toEnable));
                    _SmartConnect.EnableDCFilter = (toEnable == true ? (UInt64)1 : (UInt64)0);
                }
                else
                {
                    StaticLogger.logger.SendInfo("setACMCorpEnabled - Smart Connect is not running");
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);

            }
        }
        
        public void ResetServiceDefaults()
        {
            // false here turns passive mode on. Both setters change nothing unless the pipe is
            // running.
            setAutoConnect(false);

            //set VPN ignore to OFF
            setIgnoreVPN(false);
        }

        public bool UsingDriverScoring()
        {
            try
            {
                if (_SmartConnect == null)
                {
                    return false;
                }
                return (_SmartConnect.UsingDriverScoring);
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);

            }
            return false;
        }

        /// <summary>
        /// Exposes the underlying service object directly, and it is null if construction failed.
        /// </summary>
        public IIntelConnect IntelConnect
        {
            get { return _SmartConnect; }
        }

        public List<APInfo> GetStaticIFs()
        {
            List<APInfo> newlist = new List<APInfo>();

            List<IfaceInfo> temp = getInterfaceScores();
            if (temp == null)
            {
                return newlist;
            }
            foreach (IfaceInfo iface in temp)
            {
                StaticLogger.logger.SendInfo("From KAPS --- " + iface.adapter_Description + " " + iface.mac + " " + iface.ifType.ToString());
                // Keeps only connected interfaces whose type letter is not 'G'. Each becomes an
                // APInfo built from the description, MAC, score text and type letter.
                if (iface.connected == true && iface.ifType != 'G')
                {
                    newlist.Add(new APInfo(iface.adapter_Description, iface.mac, iface.score.ToString(), "", "", "", true, iface.ifType.ToString(), ""));
                    StaticLogger.logger.SendInfo("adding apinfo - " + iface.adapter_Description);
                }
            }
            return newlist;
        }

        /// <summary>
        /// Returns the raw score array without wrapping. On any failure it returns an empty array,
        /// never null.
        /// </summary>
        public IFScoreCtx[] IFScores
        {
            get
            {
                try
                {
                    return _SmartConnect.GetIFScores();
                }
                catch (Exception e)
                {
                    StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);

                }
                return new IFScoreCtx[0];
            }
        }

        public bool GetLTPSStatus()
        {
            try
            {
                return _SmartConnect.LTPSDetected;
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper --- " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Polls IsPipeRunning every 100 ms for up to 10 s, then writes UITheme only if the pipe is
        /// running. For example, a pipe that starts after 350 ms gets the theme after about four
        /// delays. With a null service, the loop waits the full 10 s and then logs a warning.
        /// </summary>
        public async Task SetTheme(UInt64 theme)
        {
            try
            {
                TimeSpan timeout = TimeSpan.FromSeconds(10);
                TimeSpan pollInterval = TimeSpan.FromMilliseconds(100);

                var stopwatch = Stopwatch.StartNew();

                while (!IsPipeRunning() && stopwatch.Elapsed < timeout)
                {
                    await Task.Delay(pollInterval);
                }

                if (IsPipeRunning())
                {
                    _SmartConnect.UITheme = theme;
                }
                else
                {
                    StaticLogger.logger.SendWarn(string.Format("SetTheme timeout waiting for IsPipeRunning after {0} seconds", timeout.TotalSeconds));
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Exception in KapsHelper while trying to set UI theme: " + e.Message);
            }
        }
    }
}
