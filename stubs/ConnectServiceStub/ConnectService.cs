// Stand-in for the local connect service that the EvlaVan client talks to over a named pipe. It
// keeps the service's state in memory (the switches, passive mode, deny and allow lists, the
// networks it knows and their profiles, the current connection and the interfaces) and answers
// every PIPE_HELPER call from that state, with the same framing: byte mode, each message a 4-byte
// little-endian length and then UTF-8 JSON. It publishes, through "GetValue", the values the
// registry holds on Windows. What a real service computes from live scans (the AP candidate
// lists, their scores and the suggested network) it computes from the networks, profiles and
// connection it keeps; the ready flags are set while it listens.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace ConnectServiceStub
{
    public sealed class ConnectService : IDisposable
    {
        public const string DefaultPipeName = "KAPS";
        public const string PipeNameSetting = "KAPS_PIPE_NAME";
        public const string AdapterGuid = "{6f1c2a4e-3b7d-4e10-9a55-2c8d0e4b7a11}";
        private const string AdapterMac = "02-00-00-00-00-10";
        private const string EthernetMac = "02-00-00-00-00-20";
        private const int MaxScore = 100;

        private sealed class Network
        {
            public string Ssid;
            public string Bssid;
            public string Band;
            public int CenterMhz;
            public int Security;     // 1 open, 6 RSNA WPA2
            public int Quality;      // 0..100
            public int LinkRateMbps;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _global = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _adapter = new Dictionary<string, string>();
        private readonly List<Network> _networks = new List<Network>();
        private readonly HashSet<string> _profiles = new HashSet<string>();
        private readonly List<Stream> _subscribers = new List<Stream>();
        private CancellationTokenSource _cancel;
        private Task _acceptLoop;

        public string PipeName { get; }
        public string ClientDirectory { get; private set; } = "";

        public static string PipeNameFromSetting()
        {
            string setting = Environment.GetEnvironmentVariable(PipeNameSetting);
            return string.IsNullOrEmpty(setting) ? DefaultPipeName : setting;
        }

        public ConnectService(string pipeName)
        {
            PipeName = pipeName;
            _global["NumWifiAdapters"] = "1";
            _global["AdapterGuid0"] = AdapterGuid;
            _global["IsServiceInstalled"] = "1";
            _global["ServiceEnable"] = "1";
            _global["IgnoreVPN"] = "0";
            _global["EnableDCFilter"] = "0";
            _global["UITheme"] = "0";
            _global["VPNFound"] = "0";
            _global["DCFound"] = "0";
            _global["LTPSDetected"] = "0";
            _global["UsingDriverScoring"] = "0";
            _global["APScoreMaxDefault"] = MaxScore.ToString();

            _adapter["AdapterGuid"] = AdapterGuid;
            _adapter["AdapterName"] = "Wi-Fi";
            _adapter["AdapterDescription"] = "Stand-in Wi-Fi adapter";
            _adapter["AdapterMac"] = AdapterMac;
            _adapter["AdapterHighestPHYClass"] = "a/b/g/n/ac/ax";
            _adapter["DriverVersion"] = "23.30.0.0";
            _adapter["IsServiceEnabled"] = "1";
            _adapter["IsAdapterEnabled"] = "1";
            _adapter["IsRadioEnabled"] = "1";
            _adapter["IsAirplaneModeInhibited"] = "0";
            _adapter["IsDBSPrimary"] = "0";
            _adapter["IsPreferPrivateEnabled"] = "0";
            _adapter["IsLatchToPrivateEnabled"] = "0";
            _adapter["IsForceAutoConnectEnabled"] = "0";
            _adapter["PassiveModeState"] = "1";
            _adapter["AcceptAPSuggestion"] = "0";
            _adapter["ScanInterval"] = "30";
            _adapter["LQCThreshold"] = "50";
            _adapter["APScoreThreshold"] = "10";
            _adapter["DenylistJson"] = "[]";
            _adapter["AllowlistJson"] = "[]";
            SetCurrent(null, "disconnected");

            _networks.Add(new Network { Ssid = "HomeNet", Bssid = "0a-00-00-00-00-01", Band = "5Ghz", CenterMhz = 5180, Security = 6, Quality = 80, LinkRateMbps = 866 });
            _networks.Add(new Network { Ssid = "HomeNet", Bssid = "0a-00-00-00-00-02", Band = "2.4Ghz", CenterMhz = 2437, Security = 6, Quality = 60, LinkRateMbps = 144 });
            _networks.Add(new Network { Ssid = "Office", Bssid = "0a-00-00-00-00-03", Band = "5Ghz", CenterMhz = 5745, Security = 6, Quality = 70, LinkRateMbps = 1200 });
            _networks.Add(new Network { Ssid = "CafeOpen", Bssid = "0a-00-00-00-00-04", Band = "2.4Ghz", CenterMhz = 2462, Security = 1, Quality = 50, LinkRateMbps = 72 });
            _profiles.Add("HomeNet");
            _profiles.Add("Office");
            PublishCandidates();
        }

        /// <summary>
        /// Lets a test change the service's view of the machine (VPNFound, DCFound, IsRadioEnabled,
        /// ...), as the service's own monitoring would.
        /// </summary>
        public void SetValue(string name, string value, bool perAdapter)
        {
            lock (_lock)
            {
                (perAdapter ? _adapter : _global)[name] = value;
            }
        }

        public void Start()
        {
            SetReady("1");
            _cancel = new CancellationTokenSource();
            _acceptLoop = Task.Run(() => AcceptLoop(_cancel.Token));
        }

        public void Stop()
        {
            if (_cancel == null)
            {
                return;
            }
            _cancel.Cancel();
            SetReady("0");
            try { _acceptLoop.Wait(2000); } catch (AggregateException) { }
            lock (_subscribers)
            {
                foreach (Stream s in _subscribers) { s.Dispose(); }
                _subscribers.Clear();
            }
            _cancel = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void SetReady(string flag)
        {
            lock (_lock)
            {
                _global["IsAPSReady"] = flag;
                _global["IsACMReady"] = flag;
            }
        }

        // ---------------------------------------------------------------- transport

        private async Task AcceptLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                NamedPipeServerStream pipe = new NamedPipeServerStream(PipeName, PipeDirection.InOut,
                    NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                try
                {
                    await pipe.WaitForConnectionAsync(token);
                }
                catch (Exception)
                {
                    pipe.Dispose();
                    return;
                }
                _ = Task.Run(() => Serve(pipe));
            }
        }

        private void Serve(NamedPipeServerStream pipe)
        {
            bool keep = false;
            try
            {
                string request;
                while ((request = ReadFrame(pipe)) != null)
                {
                    JsonObject req = JsonNode.Parse(request).AsObject();
                    if ((string)req["cmd"] == "HangOnNotificationPipe")
                    {
                        lock (_subscribers) { _subscribers.Add(pipe); }
                        keep = true;
                        return;
                    }
                    WriteFrame(pipe, Handle(req).ToJsonString());
                }
            }
            catch (Exception)
            {
                // the client went away
            }
            finally
            {
                if (!keep) { pipe.Dispose(); }
            }
        }

        private static void WriteFrame(Stream stream, string json)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            byte[] header = BitConverter.GetBytes(body.Length);
            if (!BitConverter.IsLittleEndian) { Array.Reverse(header); }
            stream.Write(header, 0, 4);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        private static string ReadFrame(Stream stream)
        {
            byte[] header = new byte[4];
            if (!ReadExactly(stream, header)) { return null; }
            if (!BitConverter.IsLittleEndian) { Array.Reverse(header); }
            int length = BitConverter.ToInt32(header, 0);
            if (length < 0 || length > 16 * 1024 * 1024) { throw new InvalidDataException("bad frame length"); }
            byte[] body = new byte[length];
            return ReadExactly(stream, body) ? Encoding.UTF8.GetString(body) : null;
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0) { return false; }
                read += n;
            }
            return true;
        }

        private void Publish(string what)
        {
            string json = new JsonObject { ["event"] = what, ["guid"] = AdapterGuid }.ToJsonString();
            lock (_subscribers)
            {
                foreach (Stream s in _subscribers.ToList())
                {
                    try { WriteFrame(s, json); }
                    catch (Exception) { s.Dispose(); _subscribers.Remove(s); }
                }
            }
        }

        // ---------------------------------------------------------------- replies

        private static JsonObject Reply(int code, JsonNode response = null)
        {
            return new JsonObject { ["status"] = code == 0 ? "ok" : "error", ["code"] = code, ["response"] = response };
        }

        private static string Text(JsonObject req, string name)
        {
            JsonNode node = req[name];
            return node == null ? "" : node.GetValueKind() == JsonValueKind.String ? (string)node : node.ToJsonString();
        }

        private static string Flag(JsonObject req)
        {
            return (bool)req["value"] ? "1" : "0";
        }

        /// <summary>
        /// Requests name the adapter by GUID, or by slot when the GUID is empty.
        /// </summary>
        private static bool IsOurAdapter(JsonObject req)
        {
            string guid = Text(req, "guid");
            return guid == AdapterGuid || (guid == "" && (int)req["index"] == 0);
        }

        private JsonObject Handle(JsonObject req)
        {
            string cmd = (string)req["cmd"];
            string changed = null;
            JsonObject reply;
            lock (_lock)
            {
                switch (cmd)
                {
                    case "SendUINoDelay":
                        return Reply(0, new JsonObject { ["subservice"] = false });
                    case "SendClientDirectory":
                        ClientDirectory = Text(req, "dir");
                        return Reply(0);
                    case "GetValue":
                        return GetValue(Text(req, "guid"), Text(req, "name"));
                    case "SetKAPSDWORD":
                        string name = Text(req, "name");
                        if (name != "ServiceEnable" && name != "IgnoreVPN" && name != "EnableDCFilter" && name != "UITheme")
                        {
                            return Reply(1);
                        }
                        _global[name] = ((ulong)req["value"]).ToString();
                        return Reply(0);
                    case "GetIFScores":
                        return Reply(0, InterfaceScores());
                    case "Diag1":
                        return Diag1((int)req["mode"], (int)req["index"]);
                    case "Diag2":
                        return Diag2((int)req["index"], Text(req, "mac"));
                }
                if (!IsOurAdapter(req))
                {
                    return Reply(1);
                }
                reply = Reply(0);
                switch (cmd)
                {
                    case "SetServiceEnable": _adapter["IsServiceEnabled"] = Flag(req); break;
                    case "SetPreferPrivateNetwork": _adapter["IsPreferPrivateEnabled"] = Flag(req); break;
                    case "SetLatchToPrivateNetwork": _adapter["IsLatchToPrivateEnabled"] = Flag(req); break;
                    case "SetForceAutoConnect": _adapter["IsForceAutoConnectEnabled"] = Flag(req); break;
                    case "SetAcceptAPSuggestion": _adapter["AcceptAPSuggestion"] = Flag(req); break;
                    case "SetPassiveModeUlong": _adapter["PassiveModeState"] = ((ulong)req["value"]).ToString(); break;
                    case "SetScanInterval": _adapter["ScanInterval"] = ((ulong)req["value"]).ToString(); break;
                    case "SetLQCThreshold": _adapter["LQCThreshold"] = ((ulong)req["value"]).ToString(); break;
                    case "SetAPScoreThreshold": _adapter["APScoreThreshold"] = ((ulong)req["value"]).ToString(); break;
                    case "SaveScoreCfg": _adapter["ScoreCfg"] = Text(req, "value"); break;
                    case "WFCP_Cancel":
                        string status = _adapter["CurrentConnectStatus"];
                        if ((bool)req["value"] && (status == "connecting" || status == "pending"))
                        {
                            _adapter["CurrentConnectStatus"] = "cancel";
                        }
                        break;
                    case "SaveDenylist":
                    case "SaveAllowlist":
                        string list = Text(req, "value");
                        if (!IsListOfPairs(list))
                        {
                            return Reply(1);
                        }
                        _adapter[cmd == "SaveDenylist" ? "DenylistJson" : "AllowlistJson"] = list;
                        break;
                    case "GetBssidsForNetwork":
                        string ssid = Text(req, "ssid");
                        reply = Reply(0, new JsonArray(_networks.Where(n => n.Ssid == ssid).Select(n => (JsonNode)n.Bssid).ToArray()));
                        break;
                    case "DeleteProfile":
                        reply = Reply(_profiles.Remove(Text(req, "ssid")) ? 0 : 1);
                        break;
                    case "ConnectToAP":
                        reply = Reply(ConnectToAP(req));
                        break;
                    case "SignalConnectNow":
                        SetCurrent(_networks.FirstOrDefault(n => n.Bssid == Text(req, "bssid")), "connected");
                        break;
                    default:
                        return new JsonObject { ["status"] = "unknown command", ["code"] = -1 };
                }
                changed = cmd;
                PublishCandidates();
            }
            Publish(changed);
            return reply;
        }

        private JsonObject GetValue(string guid, string name)
        {
            string value;
            if (guid == "")
            {
                _global.TryGetValue(name, out value);
            }
            else if (guid != AdapterGuid)
            {
                value = null;
            }
            else
            {
                _adapter.TryGetValue(name, out value);
            }
            return value == null ? new JsonObject { ["status"] = "not found", ["code"] = 1 } : Reply(0, value);
        }

        private static bool IsListOfPairs(string json)
        {
            try
            {
                return JsonNode.Parse(json) is JsonArray list && list.All(e => e is JsonArray pair && pair.Count == 2);
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// 0 connected; 1 unknown network or no profile for a protected one; 2 VPN; 3 radio off;
        /// 4 airplane mode; 5 adapter disabled.
        /// </summary>
        private int ConnectToAP(JsonObject req)
        {
            string ssid = Text(req, "ssid");
            string bssid = Text(req, "bssid");
            string profileXml = Text(req, "profile_xml");
            if (_global["VPNFound"] != "0" && _global["IgnoreVPN"] == "0") { return 2; }
            if (_adapter["IsRadioEnabled"] == "0") { return 3; }
            if (_adapter["IsAirplaneModeInhibited"] != "0") { return 4; }
            if (_adapter["IsAdapterEnabled"] == "0") { return 5; }
            Network target = _networks.Where(n => n.Ssid == ssid && (bssid == "" || n.Bssid == bssid)).OrderByDescending(n => n.Quality).FirstOrDefault();
            if (target == null) { return 1; }
            if (target.Security != 1 && !_profiles.Contains(ssid) && profileXml == "") { return 1; }
            if (profileXml != "" && (bool)req["save_profile"]) { _profiles.Add(ssid); }
            SetCurrent(target, "connected");
            return 0;
        }

        private void SetCurrent(Network n, string status)
        {
            _adapter["CurrentNetwork"] = n?.Ssid ?? "";
            _adapter["CurrentSsid"] = n?.Ssid ?? "";
            _adapter["CurrentBssid"] = n?.Bssid ?? "";
            _adapter["ConnectedLinkRateTX"] = (n?.LinkRateMbps ?? 0).ToString();
            _adapter["ConnectedLinkRateRX"] = (n?.LinkRateMbps ?? 0).ToString();
            _adapter["ConnectedCenterMhz"] = (n?.CenterMhz ?? 0).ToString();
            _adapter["ConnectedSecurity"] = (n?.Security ?? 0).ToString();
            _adapter["ConnectedSQ"] = (n?.Quality ?? 0).ToString();
            _adapter["CurrentConnectStatus"] = status;
        }

        private Network Current()
        {
            return _networks.FirstOrDefault(n => n.Bssid == _adapter["CurrentBssid"]);
        }

        /// <summary>
        /// A network scores its link quality, 0 to MaxScore; no network scores 0.
        /// </summary>
        private static int Score(Network n)
        {
            return n?.Quality ?? 0;
        }

        /// <summary>
        /// Publishes what a real service derives from its scans: the networks with a profile, best
        /// first (the client takes the first as the best), the rest, the profiles with no network
        /// in range, the current network's score and the suggestion: the best profiled network off
        /// the deny list that beats the current one by at least APScoreThreshold.
        /// </summary>
        private void PublishCandidates()
        {
            Network current = Current();
            List<Network> ranked = _networks.OrderByDescending(Score).ToList();
            // deny-list strings arrive \uXXXX-escaped
            HashSet<string> denied = new HashSet<string>(JsonNode.Parse(_adapter["DenylistJson"]).AsArray()
                .Select(pair => Regex.Replace(pair[1]?.ToString() ?? "", @"\\u([0-9A-Fa-f]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString())));
            Network suggested = ranked.FirstOrDefault(n => _profiles.Contains(n.Ssid) && n != current && !denied.Contains(n.Bssid)
                && Score(n) - Score(current) >= double.Parse(_adapter["APScoreThreshold"]));
            _adapter["APCandidates"] = Candidates(ranked.Where(n => _profiles.Contains(n.Ssid)), "auto");
            _adapter["APNONCandidates"] = Candidates(ranked.Where(n => !_profiles.Contains(n.Ssid)), "unknown");
            _adapter["UNSEENCandidates"] = new JsonArray(_profiles.Where(p => _networks.All(n => n.Ssid != p))
                .Select(p => (JsonNode)new JsonObject { ["ssid"] = p, ["auto"] = "auto" }).ToArray()).ToJsonString();
            _adapter["ConnectedScore"] = Score(current).ToString();
            _adapter["SuggestedNetwork"] = suggested?.Ssid ?? "";
            _adapter["SuggestedNetworkSSID"] = suggested?.Ssid ?? "";
            _adapter["SuggestedNetworkBSSID"] = suggested?.Bssid ?? "";
        }

        /// <summary>
        /// A JSON array of the client's Candidate objects, every value a string.
        /// </summary>
        private static string Candidates(IEnumerable<Network> networks, string auto)
        {
            return new JsonArray(networks.Select(n => (JsonNode)new JsonObject
            {
                ["ssid"] = n.Ssid, ["bssid"] = n.Bssid, ["band"] = n.Band, ["channel"] = ((n.CenterMhz - (n.CenterMhz < 5000 ? 2407 : 5000)) / 5).ToString(),
                ["auto"] = auto, ["score"] = Score(n).ToString(), ["lq"] = n.Quality.ToString(), ["security"] = n.Security.ToString()
            }).ToArray()).ToJsonString();
        }

        /// <summary>
        /// The Wi-Fi interface scores its link quality while connected; the wired interface is up
        /// at 1 Gbit/s and scores full.
        /// </summary>
        private JsonArray InterfaceScores()
        {
            Network current = Current();
            return new JsonArray(
                new JsonObject { ["Score"] = Score(current), ["IFType"] = 71, ["Adapter_Description"] = _adapter["AdapterDescription"], ["MAC"] = AdapterMac,
                    ["Connected"] = current != null, ["BandDescription"] = current?.Band ?? "", ["SecurityLevel"] = current?.Security ?? 0 },
                new JsonObject { ["Score"] = MaxScore, ["IFType"] = 6, ["Adapter_Description"] = "Stand-in Ethernet adapter", ["MAC"] = EthernetMac,
                    ["Connected"] = true, ["BandDescription"] = "", ["SecurityLevel"] = 0 });
        }

        /// <summary>
        /// Mode 0 dumps the adapter's published values, mode 1 the global ones.
        /// </summary>
        private JsonObject Diag1(int mode, int index)
        {
            if ((mode != 0 && mode != 1) || (mode == 0 && index != 0))
            {
                return Reply(1);
            }
            JsonObject dump = new JsonObject();
            foreach (KeyValuePair<string, string> kv in mode == 0 ? _adapter : _global)
            {
                dump[kv.Key] = kv.Value;
            }
            return Reply(0, dump);
        }

        /// <summary>
        /// Link figures of one interface, by index (0 Wi-Fi, 1 wired) or by MAC when index is -1.
        /// blast is the usable rate estimated from link rate and link quality; "scan" while the
        /// Wi-Fi interface is not connected.
        /// </summary>
        private JsonObject Diag2(int index, string mac)
        {
            if (index == 1 || (index == -1 && mac == EthernetMac))
            {
                return Reply(0, new JsonObject { ["status"] = "ok", ["blast"] = "1000", ["linkrate_tx_mbps"] = "1000" });
            }
            if (index != 0 && !(index == -1 && mac == AdapterMac))
            {
                return Reply(1);
            }
            Network current = Current();
            int rate = current?.LinkRateMbps ?? 0;
            return Reply(0, new JsonObject
            {
                ["status"] = current != null ? "ok" : "scan",
                ["blast"] = (rate * (current?.Quality ?? 0) / 100).ToString(),
                ["linkrate_tx_mbps"] = rate.ToString()
            });
        }
    }
}
