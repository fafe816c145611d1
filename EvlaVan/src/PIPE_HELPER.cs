/*
 * Sends commands to a local service over a named pipe, opening a new connection for each call
 * except the notification subscription. Request builds the JSON with BuildRequest, writes it with
 * WriteFrame and reads one reply with ReadFrame, then Code, Response and Ok turn the reply into
 * the bool, int or string each wrapper returns. The pipe name is kept in shared static state, and
 * SetUsePipeNameFromProductMode must run before a request for the environment setting to apply.
 * HangOnNotificationPipe keeps one pipe open and registers it in _openPipes so that
 * DisposeAllPipes can close it from another thread.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.Json;

namespace EvlaVan
{
    /// <summary>
    /// The client of the connect service's named pipe. Each call opens the pipe, sends one request
    /// and reads one reply. The pipe runs in byte mode, and each message is framed as a 4-byte
    /// little-endian length followed by that many bytes of UTF-8 JSON.
    /// Request: {"cmd", "index", "guid", "tok", ...arguments}.
    /// Reply: {"status", "code", "response"}; code 0 is success.
    /// An unreachable service counts as a failure (false, a negative code, or no value).
    /// </summary>
    internal static class PIPE_HELPER
    {
        /// <summary>
        /// ConnectToAP sends a member of this enum by name through ToString, for example
        /// "NOTFOUND", so renaming a member changes the text the service receives.
        /// </summary>
        internal enum ProfileFoundStatus
        {
            UNKNOWN,
            FOUND,
            NOTFOUND
        }

        /// <summary>
        /// The service's pipe, unless the setting (environment variable) names another one.
        /// </summary>
        internal const String ServicePipeName = "KAPS";
        internal const String PipeNameSetting = "KAPS_PIPE_NAME";
        /// <summary>
        /// If the service does not accept the connection within 500 ms, Open throws, and Request
        /// turns that into a null reply.
        /// </summary>
        private const int ConnectTimeoutMs = 500;
        /// <summary>
        /// 16 * 1024 * 1024 is 16,777,216 bytes. ReadFrame rejects larger lengths before it
        /// allocates the body buffer.
        /// </summary>
        private const int MaxFrameBytes = 16 * 1024 * 1024;

        /// <summary>
        /// Every later Open reads this name, so changing it affects only connections made after the
        /// change.
        /// </summary>
        private static String _pipeName = ServicePipeName;
        /// <summary>
        /// Holds only notification pipes. All access locks on the list itself, because subscribers
        /// and DisposeAllPipes can run on different threads.
        /// </summary>
        private static readonly List<NamedPipeClientStream> _openPipes = new List<NamedPipeClientStream>();

        internal static void SetUsePipeNameFromProductMode()
        {
            String setting = Environment.GetEnvironmentVariable(PipeNameSetting);
            // An unset or empty variable falls back to the built-in name.
            _pipeName = String.IsNullOrEmpty(setting) ? ServicePipeName : setting;
            DEBUG.DEBUG_OUT(200, "PIPE_HELPER - using pipe " + _pipeName + "\n");
        }

        // ---------------------------------------------------------------- framing

        internal static void WriteFrame(Stream stream, String json)
        {
            // The length counts UTF-8 bytes, not characters. For example, "{}" gives a 2-byte body
            // and the 6-byte frame 02 00 00 00 '{' '}'.
            byte[] body = Encoding.UTF8.GetBytes(json);
            byte[] frame = new byte[4 + body.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, body.Length);
            body.CopyTo(frame, 4);
            stream.Write(frame, 0, frame.Length);
            // Flushing makes the whole frame reach the service before the caller blocks in
            // ReadFrame waiting for the reply.
            stream.Flush();
        }

        /// <summary>
        /// Returns null at the end of the stream.
        /// </summary>
        internal static String ReadFrame(Stream stream)
        {
            byte[] header = new byte[4];
            if (!ReadExactly(stream, header))
            {
                return null;
            }
            int length = BinaryPrimitives.ReadInt32LittleEndian(header);
            // A negative length appears when the top bit of the fourth header byte is set. The
            // InvalidDataException thrown here is caught by Request, which turns it into a null
            // reply.
            if (length < 0 || length > MaxFrameBytes)
            {
                throw new InvalidDataException("bad frame length " + length);
            }
            byte[] body = new byte[length];
            // A body cut short by the end of the stream returns null, the same as a missing
            // header.
            if (!ReadExactly(stream, body))
            {
                return null;
            }
            return Encoding.UTF8.GetString(body);
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            // With throwOnEndOfStream false, ReadAtLeast returns fewer bytes at the end of the
            // stream instead of throwing, so comparing the count turns a short read into false.
            return stream.ReadAtLeast(buffer, buffer.Length, false) == buffer.Length;
        }

        private static String BuildRequest(String cmd, int index, String guid, object[] args)
        {
            Dictionary<String, object> request = new Dictionary<String, object>();
            request["cmd"] = cmd;
            request["index"] = index;
            // A null guid is sent as an empty string, so the field is always a string.
            request["guid"] = guid ?? "";
            request["tok"] = MAIN.Art();
            // Arguments are taken as name/value pairs. With five items, items 0-1 and 2-3 are used
            // and item 4 is ignored. A name that is not a string throws InvalidCastException, and
            // Request catches it.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                // The indexer overwrites existing keys, so an argument named like a fixed key (for
                // example "index") replaces that key's value.
                request[(String)args[i]] = args[i + 1];
            }
            // Values typed object are serialized by their runtime type, so bools go out as
            // true/false and ulongs as JSON numbers.
            return JsonSerializer.Serialize(request);
        }

        private static NamedPipeClientStream Open()
        {
            NamedPipeClientStream pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.InOut);
            try
            {
                pipe.Connect(ConnectTimeoutMs);
                return pipe;
            }
            catch
            {
                // A failed connect disposes the handle before the exception is passed on to the
                // caller.
                pipe.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Sends one request; args are name/value pairs. Returns the reply text, or null when the
        /// service cannot be reached.
        /// </summary>
        private static String Request(String cmd, int index, String guid, params object[] args)
        {
            try
            {
                // The pipe is disposed after one request and reply, so every wrapper call
                // reconnects.
                using (NamedPipeClientStream pipe = Open())
                {
                    WriteFrame(pipe, BuildRequest(cmd, index, guid, args));
                    String reply = ReadFrame(pipe);
                    if (reply != null)
                    {
                        using (JsonDocument doc = JsonDocument.Parse(reply))
                        {
                            JsonElement status;
                            // Every reply rewrites the flag, so a later reply without
                            // "unauthorized" clears it. A status that is not a string makes
                            // GetString throw, and the reply is then lost to the catch below.
                            MAIN.UnauthorizedPipeAccess = doc.RootElement.TryGetProperty("status", out status) && status.GetString() == "unauthorized";
                        }
                    }
                    return reply;
                }
            }
            catch (Exception e)
            {
                DEBUG.DEBUG_OUT(200, "PIPE_HELPER." + cmd + " - EXCEPTION " + e.Message + "\n");
                return null;
            }
        }

        /// <summary>
        /// The reply's code; -1 when there was no reply.
        /// </summary>
        private static int Code(String reply)
        {
            if (reply == null)
            {
                return -1;
            }
            using (JsonDocument doc = JsonDocument.Parse(reply))
            {
                JsonElement code;
                // A missing "code" gives -1. A code that is not an int makes GetInt32 throw, and
                // because this runs outside Request's try, that exception reaches the wrapper's
                // caller.
                return doc.RootElement.TryGetProperty("code", out code) ? code.GetInt32() : -1;
            }
        }

        /// <summary>
        /// The reply's "response" as JSON text when the code is 0, otherwise null.
        /// </summary>
        private static String Response(String reply)
        {
            // No reply and any non-zero code both give null.
            if (Code(reply) != 0)
            {
                return null;
            }
            using (JsonDocument doc = JsonDocument.Parse(reply))
            {
                JsonElement response;
                // GetRawText returns JSON text, so a string response comes back with its quotes,
                // for example "\"abc\"". GetServiceValue therefore deserializes it again.
                return doc.RootElement.TryGetProperty("response", out response) ? response.GetRawText() : null;
            }
        }

        private static bool Ok(String reply)
        {
            return Code(reply) == 0;
        }

        private static String ToJson<T>(T value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // DataContractJsonSerializer is used here instead of System.Text.Json, so the
                // output follows the type's DataContract attributes.
                new DataContractJsonSerializer(typeof(T)).WriteObject(stream, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        // ---------------------------------------------------------------- liveness and client

        /// <summary>
        /// The liveness probe. The reply also says whether the service runs as the network
        /// subservice; that is only taken as settled on Windows, where MAIN can then ask the
        /// service controller.
        /// </summary>
        internal static bool SendUINoDelay(int index, String message, bool noDelay, bool checkRepository)
        {
            // A null response covers both an unreachable service and a non-zero code, and in both
            // cases the flags in MAIN are left as they were.
            String response = Response(Request("SendUINoDelay", index, "", "message", message, "noDelay", noDelay, "checkRepository", checkRepository));
            if (response == null)
            {
                return false;
            }
            using (JsonDocument doc = JsonDocument.Parse(response))
            {
                JsonElement sub;
                // The flag is false when the response is not an object or has no "subservice" key.
                MAIN.IsNSSubService = doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("subservice", out sub) && sub.GetBoolean();
            }
            MAIN.IsNSSubService_checked = OperatingSystem.IsWindows();
            return true;
        }

        internal static bool SendClientDirectory(String dir)
        {
            // Calls that are not tied to an adapter send index 0 and an empty guid.
            return Ok(Request("SendClientDirectory", 0, "", "dir", dir));
        }

        /// <summary>
        /// Reads a value the service publishes (the registry's stand-in where there is none);
        /// null when the service does not keep it or cannot be reached.
        /// </summary>
        internal static String GetServiceValue(String guid, String name)
        {
            String response = Response(Request("GetValue", 0, guid, "name", name));
            // Deserializing the raw JSON text gives the unquoted string. A JSON null response
            // gives null.
            return (response == null) ? null : JsonSerializer.Deserialize<String>(response);
        }

        internal static bool SetKAPSDWORD(String name, UInt64 value)
        {
            return Ok(Request("SetKAPSDWORD", 0, "", "name", name, "value", value));
        }

        // ---------------------------------------------------------------- per-adapter switches

        internal static bool SetServiceEnable(int index, String guid, bool value) { return Ok(Request("SetServiceEnable", index, guid, "value", value)); }
        /// <summary>
        /// Each switch sends its value under "value" and returns true only for code 0.
        /// </summary>
        internal static bool SetPreferPrivateNetwork(int index, String guid, bool value) { return Ok(Request("SetPreferPrivateNetwork", index, guid, "value", value)); }
        internal static bool SetLatchToPrivateNetwork(int index, String guid, bool value) { return Ok(Request("SetLatchToPrivateNetwork", index, guid, "value", value)); }
        internal static bool SetForceAutoConnect(int index, String guid, bool value) { return Ok(Request("SetForceAutoConnect", index, guid, "value", value)); }
        internal static bool SetPassiveModeUlong(int index, String guid, ulong value) { return Ok(Request("SetPassiveModeUlong", index, guid, "value", value)); }
        internal static bool SetScanInterval(int index, String guid, ulong value) { return Ok(Request("SetScanInterval", index, guid, "value", value)); }
        internal static bool SetLQCThreshold(int index, String guid, ulong value) { return Ok(Request("SetLQCThreshold", index, guid, "value", value)); }
        internal static bool SetAPScoreThreshold(int index, String guid, ulong value) { return Ok(Request("SetAPScoreThreshold", index, guid, "value", value)); }
        internal static bool SetAcceptAPSuggestion(int index, String guid, bool value) { return Ok(Request("SetAcceptAPSuggestion", index, guid, "value", value)); }
        internal static bool WFCP_Cancel(int index, String guid, bool value) { return Ok(Request("WFCP_Cancel", index, guid, "value", value)); }

        internal static bool SaveScoreCfgToRegistry(int index, String guid, ScoreConfigParameterSet cfg)
        {
            // ToJson produces text, so the service receives the weights as a JSON string inside
            // the request, not as a nested object.
            return Ok(Request("SaveScoreCfg", index, guid, "value", ToJson(cfg)));
        }

        // ---------------------------------------------------------------- deny and allow lists
        // The service stores a list as the JSON text of [ssid, bssid] pairs, every string
        // \uXXXX-escaped (MAIN.ToUnicodeStringEx).

        internal static bool SaveDenylistToRegistry(int index, String guid, List<DenylistEntry> list)
        {
            List<String[]> pairs = new List<String[]>();
            foreach (DenylistEntry entry in list)
            {
                // Null SSIDs and BSSIDs become empty strings. Order is kept, so the stored list
                // matches the input order.
                pairs.Add(new String[] { entry.ssid ?? "", entry.bssid ?? "" });
            }
            return SaveDenylistToRegistryInternal(index, guid, pairs.ToArray());
        }

        internal static bool SaveDenylistToRegistryInternal(int index, String guid, String escapedJson)
        {
            // The text is sent unchanged inside the "value" string, so it must already be in the
            // escaped list form.
            return Ok(Request("SaveDenylist", index, guid, "value", escapedJson));
        }

        internal static bool SaveDenylistToRegistryInternal(int index, String guid, String[][] list)
        {
            return SaveDenylistToRegistryInternal(index, guid, EscapedListJson(list));
        }

        internal static bool SaveAllowlistToRegistry(int index, String guid, List<AllowlistEntry> list)
        {
            List<String[]> pairs = new List<String[]>();
            foreach (AllowlistEntry entry in list)
            {
                pairs.Add(new String[] { entry.ssid ?? "", entry.bssid ?? "" });
            }
            return SaveAllowlistToRegistryInternal(index, guid, pairs.ToArray());
        }

        internal static bool SaveAllowlistToRegistryInternal(int index, String guid, String escapedJson)
        {
            return Ok(Request("SaveAllowlist", index, guid, "value", escapedJson));
        }

        internal static bool SaveAllowlistToRegistryInternal(int index, String guid, String[][] list)
        {
            return SaveAllowlistToRegistryInternal(index, guid, EscapedListJson(list));
        }

        private static String EscapedListJson(String[][] list)
        {
            // For two pairs the output has the shape [["s1","b1"],["s2","b2"]], with every string
            // passed through MAIN.ToUnicodeStringEx. An empty list gives "[]", and rows of any
            // length are written out in full.
            StringBuilder json = new StringBuilder("[");
            for (int i = 0; i < list.Length; i++)
            {
                json.Append(i > 0 ? ",[" : "[");
                for (int j = 0; j < list[i].Length; j++)
                {
                    json.Append(j > 0 ? ",\"" : "\"").Append(MAIN.ToUnicodeStringEx(list[i][j] ?? "")).Append("\"");
                }
                json.Append("]");
            }
            return json.Append("]").ToString();
        }

        // ---------------------------------------------------------------- networks and connects

        internal static List<String> GetBssidsForNetwork(int index, String guid, String ssid)
        {
            String reply = Request("GetBssidsForNetwork", index, guid, "ssid", ssid);
            // A failed or refused query returns an empty list rather than null, so callers cannot
            // tell failure from no BSSIDs.
            if (Code(reply) != 0)
            {
                return new List<String>();
            }
            // Unlike the other queries, this hands the whole reply to REGISTRY.FromJson, not only
            // its "response" part.
            ResponseForGetBssidsForNetwork parsed = REGISTRY.FromJson<ResponseForGetBssidsForNetwork>(reply);
            // A null parse result or null bssids gives an empty list. The returned list is a new
            // list, not the parsed array.
            return new List<String>(parsed?.bssids ?? new String[0]);
        }

        /// <summary>
        /// 0 deleted, above 0 no such profile, below 0 service failure.
        /// </summary>
        internal static int DeleteProfile(int index, String guid, String ssid)
        {
            return Code(Request("DeleteProfile", index, guid, "ssid", ssid));
        }

        /// <summary>
        /// 0 connected; 2 VPN, 3 radio off, 4 airplane mode, 5 adapter disabled, other positive
        /// codes another refusal; below 0 service failure. The last three arguments tell the
        /// service how the direct attempt went.
        /// </summary>
        internal static int ConnectToAP(int index, String guid, String ssid, String bssid, String profile_xml, bool save_profile, bool forceWCP, ProfileFoundStatus foundExistingProfile, int additionalError)
        {
            // The profile status is sent as its enum name, and additionalError as a plain number.
            return Code(Request("ConnectToAP", index, guid, "ssid", ssid, "bssid", bssid, "profile_xml", profile_xml, "save_profile", save_profile,
                "forceWCP", forceWCP, "found", foundExistingProfile.ToString(), "error", additionalError));
        }

        internal static bool SignalConnectNow(int index, String guid, String ssid, String bssid)
        {
            return Ok(Request("SignalConnectNow", index, guid, "ssid", ssid, "bssid", bssid));
        }

        // ---------------------------------------------------------------- queries

        internal static String Diag1(int mode, int index, String arg)
        {
            // Failure and an empty diagnostic both return an empty string.
            return Response(Request("Diag1", index, "", "mode", mode, "arg", arg ?? "")) ?? "";
        }

        internal static String Diag2(int ifindex, String mac)
        {
            return Response(Request("Diag2", ifindex, "", "mac", mac ?? "")) ?? "";
        }

        internal static IFScoreCtx[] GetIFScores()
        {
            // The ?? gives callers an empty array instead of null whenever the parse yields null.
            return REGISTRY.FromJson<IFScoreCtx[]>(Response(Request("GetIFScores", 0, ""))) ?? new IFScoreCtx[0];
        }

        // ---------------------------------------------------------------- notifications

        /// <summary>
        /// Subscribes to the service's events and hands each one to MAIN.m_NotificationClient
        /// until the service closes the pipe, DisposeAllPipes closes it, or the thread is told
        /// to stop.
        /// </summary>
        internal static void HangOnNotificationPipe(int index, String guid)
        {
            // Unlike Request, a failed connect throws out of this method, and nothing has been
            // added to _openPipes by then.
            NamedPipeClientStream pipe = Open();
            lock (_openPipes)
            {
                // The pipe is registered before the subscription is sent, so DisposeAllPipes can
                // close it while ReadFrame is blocked.
                _openPipes.Add(pipe);
            }
            try
            {
                WriteFrame(pipe, BuildRequest("HangOnNotificationPipe", index, guid, new object[0]));
                String notification;
                // The run flag is checked only between frames, so a blocked read ends only when a
                // frame arrives, the service closes the pipe or the pipe is disposed. There is no
                // catch, so read exceptions leave the method after the finally runs.
                while (MAIN.m_NotificationThreadRun && (notification = ReadFrame(pipe)) != null)
                {
                    // The notification is passed on as raw JSON text. When no client is set, it is
                    // dropped.
                    MAIN.m_NotificationClient?.Notify(notification);
                }
            }
            finally
            {
                lock (_openPipes)
                {
                    // After DisposeAllPipes has cleared the list, this Remove does nothing.
                    // Disposing the stream a second time is allowed.
                    _openPipes.Remove(pipe);
                }
                pipe.Dispose();
            }
        }

        internal static void DisposeAllPipes()
        {
            lock (_openPipes)
            {
                foreach (NamedPipeClientStream pipe in _openPipes)
                {
                    // Disposing under the lock unblocks each subscriber's read, and each
                    // subscriber then runs its own cleanup.
                    pipe.Dispose();
                }
                _openPipes.Clear();
            }
        }
    }
}
