/*
 * Reads the connect service's published state through one funnel. ReadValue turns a guid and a
 * value name into text, and ReadString, ReadUInt64, GetString, GetUInt64 and GetBool layer
 * found/not-found results and defaults on top of it. The public getters pass a null guid for
 * global values and an adapter guid for per-adapter ones. JSON-valued entries (score
 * configuration, candidate lists, deny and allow pairs) go through FromJson, which turns empty or
 * malformed text into null. Callers then fall back to a default object, an empty list or the list
 * they already hold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using Microsoft.Win32;

namespace EvlaVan
{
    /// <summary>
    /// The read side: the values the connect service publishes, global ones (guid null) under
    /// KAPS_KEY and per-adapter ones under KAPS_KEY\{adapter guid}. Where there is no registry (not Windows)
    /// the same names are asked of the service over its pipe, which answers only for the state
    /// it keeps. A value found nowhere leaves the caller's default (ref getters return false).
    /// </summary>
    internal static class REGISTRY
    {
        /// <summary>
        /// Opened under HKEY_LOCAL_MACHINE; per-adapter values sit in a subkey named by the adapter
        /// guid.
        /// </summary>
        private const String KAPS_KEY = @"SOFTWARE\KAPS";
        private const String CURRENT_VERSION_KEY = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        // ---------------------------------------------------------------- raw reads

        private static String ReadValue(String guid, String name)
        {
            // Null and empty mean different things here: null selects the global key, while ""
            // returns nothing at once. A slot without an adapter therefore never picks up global
            // values of the same name.
            if (guid != null && guid.Length == 0)
            {
                return null;   // no adapter in this slot
            }
            // Off Windows, the guid is handed to the pipe as it is, null included, so global and
            // per-adapter lookups keep the same split.
            if (!OperatingSystem.IsWindows())
            {
                return PIPE_HELPER.GetServiceValue(guid, name);
            }
            try
            {
                // With guid G the path becomes SOFTWARE\KAPS\G; with a null guid it is
                // SOFTWARE\KAPS itself.
                String path = (guid == null) ? KAPS_KEY : KAPS_KEY + "\\" + guid;
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                {
                    // A missing key gives a null key, and a missing value gives null; both end as
                    // null without an exception.
                    object value = key?.GetValue(name);
                    // DWORD and QWORD values come back signed; the service writes them unsigned.
                    if (value is int i) { return ((uint)i).ToString(); }
                    // A DWORD of 0xFFFFFFFF arrives as int -1 and becomes "4294967295"; a QWORD of
                    // all ones arrives as long -1 and becomes "18446744073709551615".
                    if (value is long l) { return ((ulong)l).ToString(); }
                    // String values come back as they are; anything absent yields null, which
                    // every caller above treats as not found.
                    return value?.ToString();
                }
            }
            catch (Exception e)
            {
                // A failed read is logged and then reported as absent, so callers see the same
                // result as for a missing value.
                DEBUG.DEBUG_OUT(200, "REGISTRY.ReadValue " + name + " - EXCEPTION " + e.Message + "\n");
                return null;
            }
        }

        /// <summary>
        /// An empty string counts as found and is copied out; only null leaves the caller's value
        /// untouched and returns false.
        /// </summary>
        private static bool ReadString(String guid, String name, ref String value)
        {
            String s = ReadValue(guid, name);
            if (s == null)
            {
                return false;
            }
            value = s;
            return true;
        }

        private static bool ReadUInt64(String guid, String name, ref UInt64 value)
        {
            UInt64 v;
            // TryParse fails on null, "", negative or non-numeric text, and on numbers above
            // UInt64.MaxValue. In each of those cases the caller's value is kept; "12" sets it to
            // 12.
            if (UInt64.TryParse(ReadValue(guid, name), out v))
            {
                value = v;
                return true;
            }
            return false;
        }

        private static String GetString(String guid, String name)
        {
            // Starts at "", so an absent value reads as an empty string rather than null.
            String value = "";
            ReadString(guid, name, ref value);
            return value;
        }

        private static UInt64 GetUInt64(String guid, String name, UInt64 defaultValue = 0)
        {
            // The default survives whenever the value is absent or does not parse, for example
            // "abc".
            UInt64 value = defaultValue;
            ReadUInt64(guid, name, ref value);
            return value;
        }

        private static bool GetBool(String guid, String name)
        {
            // Any nonzero number is true; absent or unparsable values read as 0 and so as false.
            return GetUInt64(guid, name) != 0;
        }

        // ---------------------------------------------------------------- global values

        internal static bool GetRegistryKAPSDWORD(String name, ref UInt64 value) { return ReadUInt64(null, name, ref value); }

        /// <summary>
        /// On failure the count is left as it was.
        /// </summary>
        internal static bool GetRegistryNumWifiAdapters(ref UInt64 value) { return ReadUInt64(null, "NumWifiAdapters", ref value); }

        /// <summary>
        /// The value name is built from the index, so index 0 reads AdapterGuid0 and index 1 reads
        /// AdapterGuid1.
        /// </summary>
        internal static bool GetAdapterGuidForIndex(int index, ref String guid)
        {
            String value = "";
            // An empty stored guid is rejected as well as a missing one, so the caller's guid
            // stays unchanged in both cases.
            if (ReadString(null, "AdapterGuid" + index, ref value) && value.Length > 0)
            {
                guid = value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Absent reads as false, the same as a stored 0.
        /// </summary>
        internal static bool IsServiceInstalled() { return GetBool(null, "IsServiceInstalled"); }
        internal static bool GetRegistryIsAPSReady(ref UInt64 value) { return ReadUInt64(null, "IsAPSReady", ref value); }
        internal static bool GetRegistryIsACMReady(ref UInt64 value) { return ReadUInt64(null, "IsACMReady", ref value); }
        internal static bool GetRegistryUsingDriverScoring(ref UInt64 value) { return ReadUInt64(null, "UsingDriverScoring", ref value); }
        internal static bool GetRegistryBootCounter(ref UInt64 value) { return ReadUInt64(null, "BootCounter", ref value); }
        internal static bool GetRegistryPIEAPIVersion(ref UInt64 value) { return ReadUInt64(null, "PIEAPIVersion", ref value); }
        internal static bool GetRegistryPIEAPIVersionMINIMUM(ref UInt64 value) { return ReadUInt64(null, "PIEAPIVersionMinimum", ref value); }
        internal static bool GetRegistryAPScoreMaxDefault(ref UInt64 value) { return ReadUInt64(null, "APScoreMaxDefault", ref value); }
        internal static bool GetRegistryAPScoreMaxDefault_AC(ref UInt64 value) { return ReadUInt64(null, "APScoreMaxDefault_AC", ref value); }
        internal static bool GetRegistryAPScoreMaxDefault_Mid_AC(ref UInt64 value) { return ReadUInt64(null, "APScoreMaxDefault_Mid_AC", ref value); }
        internal static bool GetRegistryAPScoreMaxDefault_Low_AC(ref UInt64 value) { return ReadUInt64(null, "APScoreMaxDefault_Low_AC", ref value); }
        internal static bool GetRegistrySystemGuid(ref String value) { return ReadString(null, "SystemGuid", ref value); }
        internal static bool GetRegistryUFIVersion(ref String value) { return ReadString(null, "UFIVersion", ref value); }
        internal static bool GetRegistryAPSVersion(ref String value) { return ReadString(null, "APSVersion", ref value); }
        internal static bool GetRegistryIWSDKVersionString(ref String value) { return ReadString(null, "IWSDKVersion", ref value); }
        internal static bool GetRegistryPIEAPIStatusString(ref String value) { return ReadString(null, "PIEAPIStatus", ref value); }
        internal static bool GetRegistryDBSPrimaryAdapterGuid(ref String value) { return ReadString(null, "DBSPrimaryAdapterGuid", ref value); }
        internal static bool GetProfiledNetworksJson(ref String value) { return ReadString(null, "ProfiledNetworksJson", ref value); }

        /// <summary>
        /// Windows: major.minor.build.UBR from the registry; elsewhere the running OS version.
        /// </summary>
        internal static String GetOSVersionString()
        {
            // Only the Windows branch reads the registry; the other branch needs no key.
            if (!OperatingSystem.IsWindows())
            {
                // Version.ToString gives the dotted parts that the running platform reports.
                return Environment.OSVersion.Version.ToString();
            }
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(CURRENT_VERSION_KEY))
            {
                return String.Format("{0}.{1}.{2}.{3}", key.GetValue("CurrentMajorVersionNumber"), key.GetValue("CurrentMinorVersionNumber"),
                    key.GetValue("CurrentBuildNumber"), key.GetValue("UBR"));
            }
        }

        /// <summary>
        /// Absent or malformed JSON yields a freshly constructed ScoreConfigParameterSet, never
        /// null.
        /// </summary>
        internal static ScoreConfigParameterSet GetDefaultScoreValues() { return ParseScoreCfg(GetString(null, "DefaultScoreCfg")); }

        // ---------------------------------------------------------------- per adapter

        internal static bool IsServiceEnabled(String guid) { return GetBool(guid, "IsServiceEnabled"); }
        /// <summary>
        /// Reads AdapterGuid inside the adapter's own key, a different value from the global
        /// AdapterGuid0 and AdapterGuid1 read by GetAdapterGuidForIndex.
        /// </summary>
        internal static String GetAdapterGuid(String guid) { return GetString(guid, "AdapterGuid"); }
        internal static String GetDriverVersion(String guid) { return GetString(guid, "DriverVersion"); }
        internal static String GetAdapterName(String guid) { return GetString(guid, "AdapterName"); }
        internal static String GetAdapterDescription(String guid) { return GetString(guid, "AdapterDescription"); }
        internal static String GetAdapterMac(String guid) { return GetString(guid, "AdapterMac"); }
        internal static String GetAdapterHighestPHYClass(String guid) { return GetString(guid, "AdapterHighestPHYClass"); }
        internal static bool IsAdapterEnabled(String guid) { return GetBool(guid, "IsAdapterEnabled"); }
        internal static bool IsRadioEnabled(String guid) { return GetBool(guid, "IsRadioEnabled"); }
        internal static bool IsVPNInhibited(String guid) { return GetBool(guid, "IsVPNInhibited"); }
        internal static bool IsAirplaneModeInhibited(String guid) { return GetBool(guid, "IsAirplaneModeInhibited"); }
        internal static bool IsDBSPrimary(String guid) { return GetBool(guid, "IsDBSPrimary"); }
        internal static bool IsPreferPrivateEnabled(String guid) { return GetBool(guid, "IsPreferPrivateEnabled"); }
        internal static bool IsLatchToPrivateEnabled(String guid) { return GetBool(guid, "IsLatchToPrivateEnabled"); }
        internal static bool IsForceAutoConnectEnabled(String guid) { return GetBool(guid, "IsForceAutoConnectEnabled"); }

        /// <summary>
        /// Absent means the service default: suggest only (PASSIVE_ON).
        /// </summary>
        internal static PassiveModeState GetPassiveModeState(String guid) { return (PassiveModeState)GetUInt64(guid, "PassiveModeState", (UInt64)PassiveModeState.PASSIVE_ON); }

        /// <summary>
        /// These numeric getters return 0 when the value is absent; only GetPassiveModeState above
        /// uses another default.
        /// </summary>
        internal static UInt64 GetScanInterval(String guid) { return GetUInt64(guid, "ScanInterval"); }
        internal static UInt64 GetLQCThreshold(String guid) { return GetUInt64(guid, "LQCThreshold"); }
        internal static UInt64 GetAPScoreThreshold(String guid) { return GetUInt64(guid, "APScoreThreshold"); }
        internal static ScoreConfigParameterSet GetScoreCfgFromRegistry(String guid) { return ParseScoreCfg(GetString(guid, "ScoreCfg")); }
        internal static String GetStatusMessage(String guid) { return GetString(guid, "StatusMessage"); }
        internal static String GetCurrentNetwork(String guid) { return GetString(guid, "CurrentNetwork"); }
        internal static String GetCurrentSsid(String guid) { return GetString(guid, "CurrentSsid"); }
        internal static String GetCurrentBssid(String guid) { return GetString(guid, "CurrentBssid"); }
        internal static String GetCurrentMLDBssid(String guid) { return GetString(guid, "CurrentMLDBssid"); }
        internal static String GetCurrentSsid_Secondary(String guid) { return GetString(guid, "CurrentSsid_Secondary"); }
        internal static String GetCurrentBssid_Secondary(String guid) { return GetString(guid, "CurrentBssid_Secondary"); }
        internal static UInt64 GetScanCount(String guid) { return GetUInt64(guid, "ScanCount"); }
        internal static UInt64 GetConnectedLinkRateTX(String guid) { return GetUInt64(guid, "ConnectedLinkRateTX"); }
        internal static UInt64 GetConnectedLinkRateRX(String guid) { return GetUInt64(guid, "ConnectedLinkRateRX"); }
        internal static UInt64 GetConnectedCenterMhz(String guid) { return GetUInt64(guid, "ConnectedCenterMhz"); }
        internal static UInt64 GetConnectedSecurity(String guid) { return GetUInt64(guid, "ConnectedSecurity"); }
        /// <summary>
        /// The cast wraps in the default unchecked context, so a stored 4294967295 reads as -1.
        /// </summary>
        internal static int GetConnectedScore(String guid) { return (int)GetUInt64(guid, "ConnectedScore"); }
        internal static UInt64 GetConnectedSQ(String guid) { return GetUInt64(guid, "ConnectedSQ"); }
        internal static UInt64 GetConnectedAPClass(String guid) { return GetUInt64(guid, "ConnectedAPClass"); }

        /// <summary>
        /// One of connecting, pending, external, cancel, connected, error, disconnected; "" if absent.
        /// </summary>
        internal static String GetCurrentConnectStatus(String guid) { return GetString(guid, "CurrentConnectStatus"); }

        internal static String GetSuggestedNetwork(String guid) { return GetString(guid, "SuggestedNetwork"); }
        internal static String GetSuggestedNetworkSSID(String guid) { return GetString(guid, "SuggestedNetworkSSID"); }
        internal static String GetSuggestedNetworkBSSID(String guid) { return GetString(guid, "SuggestedNetworkBSSID"); }
        internal static String GetSuggestedNetworkBSSID2(String guid) { return GetString(guid, "SuggestedNetworkBSSID2"); }
        internal static String GetSuggestedNetworkReason(String guid) { return GetString(guid, "SuggestedNetworkReason"); }
        /// <summary>
        /// The JSON comes back as raw text, or "" when absent, and is not parsed here.
        /// </summary>
        internal static String GetProfiledNetworksInRangeJsonString(String guid) { return GetString(guid, "ProfiledNetworksInRangeJson"); }

        // ---------------------------------------------------------------- candidate lists (JSON arrays of Candidate)

        internal static bool PollRegistryForAPCandidates(String guid, ref List<Candidate> list) { return ReadCandidates(guid, "APCandidates", ref list); }
        /// <summary>
        /// All three lists share ReadCandidates and differ only in the value name.
        /// </summary>
        internal static bool PollRegistryForAPNONCandidates(String guid, ref List<Candidate> list) { return ReadCandidates(guid, "APNONCandidates", ref list); }
        internal static bool PollRegistryForUNSEENCandidates(String guid, ref List<Candidate> list) { return ReadCandidates(guid, "UNSEENCandidates", ref list); }

        private static bool ReadCandidates(String guid, String name, ref List<Candidate> list)
        {
            // A stored "[]" parses to an empty list and replaces the caller's list. Absent, empty
            // or malformed text returns false and leaves the caller's list as it was.
            List<Candidate> read = FromJson<List<Candidate>>(GetString(guid, name));
            if (read == null)
            {
                return false;
            }
            list = read;
            return true;
        }

        // ---------------------------------------------------------------- deny and allow lists
        // Stored as JSON arrays of [ssid, bssid] pairs whose strings are \uXXXX-escaped.

        internal static bool GetRegistryDenylistJson(String guid, ref String json) { return ReadString(guid, "DenylistJson", ref json); }
        /// <summary>
        /// These two return the stored text with its escapes intact; only ReadPairs below decodes
        /// the strings.
        /// </summary>
        internal static bool GetRegistryAllowlistJson(String guid, ref String json) { return ReadString(guid, "AllowlistJson", ref json); }

        /// <summary>
        /// Always returns a list, which is empty when nothing is stored or nothing parses.
        /// </summary>
        internal static List<DenylistEntry> GetDenylistFromRegistry(String guid)
        {
            List<DenylistEntry> list = new List<DenylistEntry>();
            // In each pair, the first element becomes the ssid and the second the bssid.
            foreach (String[] pair in ReadPairs(guid, "DenylistJson"))
            {
                list.Add(new DenylistEntry { ssid = pair[0], bssid = pair[1] });
            }
            return list;
        }

        internal static List<AllowlistEntry> GetAllowlistFromRegistry(String guid)
        {
            List<AllowlistEntry> list = new List<AllowlistEntry>();
            foreach (String[] pair in ReadPairs(guid, "AllowlistJson"))
            {
                list.Add(new AllowlistEntry { ssid = pair[0], bssid = pair[1] });
            }
            return list;
        }

        private static List<String[]> ReadPairs(String guid, String name)
        {
            List<String[]> pairs = new List<String[]>();
            // Absent or malformed text gives null, which the check below turns into an empty
            // result.
            String[][] stored = ConvertStringtoArrayOfArrayInternal(GetString(guid, name));
            if (stored != null)
            {
                foreach (String[] entry in stored)
                {
                    // Null entries and entries shorter than two elements are skipped; elements
                    // past the second are ignored.
                    if (entry != null && entry.Length >= 2)
                    {
                        // Both strings pass through MAIN.FromUnicodeString before they reach the
                        // entry objects.
                        pairs.Add(new String[] { MAIN.FromUnicodeString(entry[0]), MAIN.FromUnicodeString(entry[1]) });
                    }
                }
            }
            return pairs;
        }

        /// <summary>
        /// Parses a JSON array of string arrays; null when the text is not one.
        /// </summary>
        internal static String[][] ConvertStringtoArrayOfArrayInternal(String json)
        {
            // Parsing is left to FromJson, so the same null rules apply here.
            return FromJson<String[][]>(json);
        }

        // ---------------------------------------------------------------- helpers

        private static ScoreConfigParameterSet ParseScoreCfg(String json)
        {
            // The fallback object keeps callers free of null checks on score configurations.
            return FromJson<ScoreConfigParameterSet>(json) ?? new ScoreConfigParameterSet();
        }

        /// <summary>
        /// The class constraint lets failures return null and lets the result be checked with "as".
        /// </summary>
        internal static T FromJson<T>(String json) where T : class
        {
            // Null or empty text skips the serializer, so absent values cost nothing and log
            // nothing.
            if (String.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                // The serializer reads a byte stream, so the text is encoded as UTF-8 first.
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    // "as T" turns an object of an unexpected type into null instead of throwing.
                    return new DataContractJsonSerializer(typeof(T)).ReadObject(stream) as T;
                }
            }
            catch (Exception e)
            {
                // Malformed JSON is logged and returned as null, which every caller treats the
                // same as an absent value.
                DEBUG.DEBUG_OUT(200, "REGISTRY.FromJson - EXCEPTION " + e.Message + "\n");
                return null;
            }
        }
    }
}
