/*
 * Describes one adapter slot as a set of properties and calls. Read-only members report the
 * adapter's identity, its blocking conditions, and the current, suggested and candidate networks.
 * Members with setters carry per-adapter settings and lists that a caller can change. Candidate,
 * deny and allow lists each come both as typed lists and as JSON text. Connecting goes either
 * through a saved profile name or through an SSID, BSSID and profile XML.
 */
using System;
using System.Collections.Generic;

namespace EvlaVan
{
    /// <summary>
    /// One Wi-Fi adapter as the connect service sees it (slot 0 or 1); implemented by APS.
    /// </summary>
    public interface IAPS
    {
        bool Enabled { get; set; }
        string AdapterGuid { get; }
        Version DriverVersion { get; }
        string AdapterName { get; }
        string AdapterDescription { get; }
        string AdapterMac { get; }
        string AdapterHighestPHYClass { get; }
        bool AdapterEnabled { get; }
        bool RadioEnabled { get; }
        bool VPNInhibited { get; }
        bool AirplaneModeInhibited { get; }
        bool IsDBSPrimary { get; }
        bool PreferPrivateEnabled { get; set; }
        bool LatchToPrivateEnabled { get; set; }
        bool ForceAutoConnectEnabled { get; set; }
        PassiveModeState PassiveMode { get; set; }
        ulong ScanInterval { get; set; }
        ulong LQCThreshold { get; set; }
        ulong ScoreThreshold { get; set; }
        /// <summary>
        /// ScoreConfiguration and DefaultScoreConfiguration share the type ScoreConfigParameterSet,
        /// so the read-only default can be assigned back to the setting.
        /// </summary>
        ScoreConfigParameterSet ScoreConfiguration { get; set; }
        ScoreConfigParameterSet DefaultScoreConfiguration { get; }
        string StatusMessage { get; }
        string CurrentNetwork { get; }
        string CurrentNetworkSsid { get; }
        string CurrentNetworkBssid { get; }
        string CurrentNetworkMLDBssid { get; }
        string CurrentNetworkSsid_Secondary { get; }
        string CurrentNetworkBssid_Secondary { get; }
        ulong ScanCount { get; }
        ulong ConnectedLinkRateTX { get; }
        ulong ConnectedLinkRateRX { get; }
        ulong ConnectedCenterMhz { get; }
        ulong ConnectedSecurity { get; }
        /// <summary>
        /// ConnectedScore is the only signed number among the connection readings; the rest are
        /// ulong.
        /// </summary>
        int ConnectedScore { get; }
        ulong ConnectedSQ { get; }
        ulong ConnectedAPClass { get; }
        string CurrentConnectStatus { get; }
        string SuggestedNetwork { get; }
        string SuggestedNetworkSSID { get; }
        string SuggestedNetworkBSSID { get; }
        string SuggestedNetworkBSSID2 { get; }
        string SuggestedNetworkReason { get; }
        /// <summary>
        /// AcceptAPSuggestion and WFCP_Cancel have no getter, so they act as commands rather than
        /// as state that can be read back.
        /// </summary>
        bool AcceptAPSuggestion { set; }
        bool WFCP_Cancel { set; }
        string ProfiledNetworksInRangeJson { get; }
        List<Candidate> CandidatesList { get; }
        string CandidatesListJson { get; }
        List<Candidate> NoProfileCandidatesList { get; }
        string NoProfileCandidatesListJson { get; }
        List<Candidate> UnseenCandidatesList { get; }
        string UnseenCandidatesListJson { get; }
        /// <summary>
        /// Deny and allow lists can be set in either form, as a typed list or as JSON text.
        /// </summary>
        List<DenylistEntry> Denylist { get; set; }
        string DenylistJson { get; set; }
        List<AllowlistEntry> Allowlist { get; set; }
        string AllowlistJson { get; set; }
        List<string> GetBssidsForNetwork(string ssid);
        bool DeleteProfile(string ssid);
        bool ConnectProfile(string profileName);
        bool ConnectAP(string ssid, string bssid, string profile_xml, bool save_profile);
        /// <summary>
        /// Takes the same inputs as the overload above plus a reason string passed by ref, so the
        /// call can hand text back through it alongside the bool result.
        /// </summary>
        bool ConnectAP(ref string reason, string ssid, string bssid, string profile_xml, bool save_profile);
    }
}
