/*
 * Emits ETW events through two EventSource subclasses, and holds data objects that describe
 * network interfaces and access points. ETWLogger and ETWForPDHS each wrap a static singleton
 * source, and their Send methods forward a message at a fixed level. Every event uses the Info
 * opcode and carries the message in an anonymous payload. IfaceInfo copies fields from an
 * IFScoreCtx. APInfo is built either from raw strings or from a Candidate, clearing a literal
 * "null" SSID and parsing score and link quality into doubles.
 */
using System;
using System.Diagnostics.Tracing;
using EvlaVan;

namespace UIUtils
{
    public class ETWLogger
    {
        /// <summary>
        /// Holds the shared static instance, so every ETWLogger writes to the same provider.
        /// </summary>
        ETW_EventSource eventSource;

        public ETWLogger()
        {
            eventSource = ETW_EventSource.Log;
        }

        /// <summary>
        /// Trace sessions enable the provider by this Name and Guid, so changing either stops
        /// existing listeners from receiving these events.
        /// </summary>
        [EventSource(Name = "ETW_ICPS_UIUtils", Guid = "{3C1F0B6E-5A7D-4E2B-9C84-6D2F1A9E7B53}")]
        class ETW_EventSource : EventSource
        {
            /// <summary>
            /// Created once per process, so the provider is registered only once however many
            /// wrappers exist.
            /// </summary>
            public static ETW_EventSource Log = new ETW_EventSource();

            public void Error(string message)
            {
                // This Write overload is the self-describing form, so the event is named "Error"
                // and its single payload field is named "message" after the anonymous property.
                // Log is the same instance the wrapper holds.
                Log.Write("Error", new EventSourceOptions()
                {
                    Opcode = EventOpcode.Info,
                    Level = EventLevel.Error
                },
                   new { message });
            }

            public void Warn(string message)
            {
                Log.Write("Warn", new EventSourceOptions()
                {
                    Opcode = EventOpcode.Info,
                    Level = EventLevel.Warning
                },
                   new { message });
            }


            public void Info(string message)
            {
                Log.Write("Info", new EventSourceOptions()
                {
                    Opcode = EventOpcode.Info,
                    Level = EventLevel.Informational
                },
                   new { message });
            }

            public void Verbose(string message)
            {
                Log.Write("Verbose", new EventSourceOptions()
                {
                    Opcode = EventOpcode.Info,
                    Level = EventLevel.Verbose
                },
                   new { message });
            }
        }

        public void SendError(string message)
        {
            eventSource.Error(message);
        }

        public void SendWarn(string message)
        {
            eventSource.Warn(message);
        }

        public void SendInfo(string message)
        {
            eventSource.Info(message);
        }

        public void SendVerbose(string message)
        {
            eventSource.Verbose(message);
        }
    }

    public class ETWForPDHS
    {
        ETWForPDHS_EventSource eventSource;

        public ETWForPDHS()
        {
            eventSource = ETWForPDHS_EventSource.Log;
        }

        [EventSource(Name = "ETW_ICPS_PDHS", Guid = "{BDF55D67-35BE-4888-9150-587C39EF9009}")]
        class ETWForPDHS_EventSource : EventSource
        {
            public static ETWForPDHS_EventSource Log = new ETWForPDHS_EventSource();

            public void Info(UIStateMessage message)
            {
                // Unlike the other methods, the event name here is the provider name rather than
                // "Info", so consumers that filter by event name must look for "ETW_ICPS_PDHS".
                Log.Write("ETW_ICPS_PDHS", new EventSourceOptions()
                {
                    Opcode = EventOpcode.Info,
                    Level = EventLevel.Informational
                },
                   new {message});
            }

            public void Verbose(UIStateMessage message)
            {
                Log.Write("Verbose", new EventSourceOptions()
                {
                    Opcode = EventOpcode.Info,
                    Level = EventLevel.Verbose
                },
                   new { message });
            }
        }

        public void SendInfo(UIStateMessage message)
        {
            eventSource.Info(message);
        }

        public void SendVerbose(UIStateMessage message)
        {
            eventSource.Verbose(message);
        }
    }

    public class IfaceInfo
    {
        public int score { get; set; }
        public int ifType { get; set; }
        public string adapter_Description { get; set; }
        public string mac { get; set; }
        public bool connected { get; set; }
        public string bandDescription { get; set; }
        public int securityLevel { get; set; }
        public bool ChoosenP1 { get; set; }
        public bool ChoosenPX { get; set; }
        public string NetworkName { get; set; }
        /// <summary>
        /// ChoosenP1, ChoosenPX and NetworkName are not set here, so they stay false or null until
        /// a caller assigns them.
        /// </summary>
        public IfaceInfo(EvlaVan.IFScoreCtx ctx)
        {
            score = ctx.Score;
            ifType = ctx.IFType;
            adapter_Description = ctx.Adapter_Description;
            mac = ctx.MAC;
            connected = ctx.Connected;
            bandDescription = ctx.BandDescription;
            securityLevel = ctx.SecurityLevel;
        }
    }
    public class APInfo
    {
        public APInfo(string Ssid, string Bssid, string Score, string Channel, string Band, string Load, bool haveProfile, string HighestPhy, string Lq)
        {
            // A case-insensitive match maps any spelling of the literal "null" to an empty SSID,
            // e.g. "NULL" becomes "".
            if (string.Equals(Ssid, "null", StringComparison.InvariantCultureIgnoreCase))
            {
                this.SSID = "";
            }
            else
            {
                this.SSID = Ssid;
            }
            this.BSSID = Bssid;
            this.score = Score;
            // TryParse uses the current culture and leaves dscore at 0 on failure, e.g. a score of
            // "n/a" gives 0.
            double.TryParse(score, out this.dscore);
            this.channel = Channel;
            this.band = Band;
            this.load = Load;
            this.hasProfile = haveProfile;
            this.classStr = HighestPhy;

            // highestPhy is derived from the raw HighestPhy string, which is also kept unchanged
            // in classStr.
            this.highestPhy = ServiceHelper.getHighestPhy(HighestPhy);

            double.TryParse(score, out this.dscore);
            // An unparsable link quality leaves lq at 0.
            double.TryParse(Lq, out this.lq);
        }
        /// <summary>
        /// Unlike the string constructor, this one also fills channelWidths, mumimo, security,
        /// securityStr and the MLD fields, and it strips the band suffix.
        /// </summary>
        public APInfo(EvlaVan.Candidate c)
        {
            if (string.Equals(c.ssid, "null", StringComparison.InvariantCultureIgnoreCase))
            {
                this.SSID = "";
            }
            else
            {
                this.SSID = c.ssid;
            }
            this.BSSID = c.bssid;
            this.score = c.score;
            this.channel = c.channel;
            this.band = c.band;
            this.load = c.load;
            this.classStr = c.classStr;
            this.channelWidths = c.channelwidths;
            // Only the exact string "1" counts as MU-MIMO, so "true" or " 1" give false.
            this.mumimo = c.mumimo == "1";
            this.security = c.security;
            // Any auto value other than the exact, case-sensitive "unknown" counts as having a
            // profile, including null or empty.
            this.hasProfile = c.auto != "unknown";
            this.securityStr = getSecurityString(c.security);
            this.highestPhy = ServiceHelper.getHighestPhy(this.classStr);
            this.mldbssid = c.mldbssid;
            this.mldstatus = c.mldstatus;

            // Removes a case-sensitive "Ghz", e.g. "5Ghz" becomes "5", while "5GHz" stays
            // unchanged.
            this.band = this.band.Replace("Ghz", "");

            double.TryParse(this.score, out this.dscore);
            double.TryParse(c.lq, out this.lq);
        }

        public string SSID;
        public string BSSID;
        public string score;
        public double dscore;
        public string channel;
        public string band;
        public string load;
        public double lq;
        public string classStr;
        public string channelWidths;
        public bool mumimo;
        public string security;
        public string securityStr;
        public bool isCurrent;
        public bool hasProfile;
        public bool isHidden;
        public PhyType highestPhy;
        /// <summary>
        /// Get-only and set only by the Candidate constructor, so it is null for objects built from
        /// strings.
        /// </summary>
        public string mldstatus { get; }
        public string mldbssid { get; }
        /// <summary>
        /// The speed fields start at -1 rather than 0 and stay there until a caller assigns them.
        /// </summary>
        public long linkspeedInBytes = -1;
        public long netspeedUpInBytes = -1;
        public long netspeedDownInBytes = -1;
        

        public void setAsCurrent()
        {
            this.isCurrent = true;
        }

        /// <summary>
        /// Maps a numeric security id, given as decimal or hex text, to a display name, falling
        /// back to "Undefined" or "Unknown".
        /// </summary>
        private string getSecurityString(string id)
        {
            // Decimal is tried before hex, so "10" means ten and only text such as "A" reaches the
            // hex parse. Text that neither form accepts returns "Undefined".
            if (true != (long.TryParse(id, out long securityInt) ||
                         long.TryParse(id, System.Globalization.NumberStyles.AllowHexSpecifier, null, out securityInt)))
            {
                return "Undefined";
            }

            switch (securityInt)
            {
                case 1:
                    return "Open Network";
                case 2:
                    return "WEP Shared Key";
                case 3:
                    return "WPA";
                case 4:
                    return "WPA PSK";
                case 5:
                    return "WPA NatSTA";
                case 6:
                    return "RSNA WPA2";
                case 7:
                    return "RSNA PSK";
            }

            // The bounds are exclusive. "8000000A" fails the decimal parse, reads as hex
            // 2147483658 and lands here, but "80000001" parses as decimal 80,000,001, which is
            // below 0x80000000.
            if (securityInt > 0x80000000 && securityInt < 0xFFFFFFFF)
            {
                return "IHV Proprietary authentication";
            }

            // Everything else ends here, including 0, negative ids and numbers from 8 up to the
            // lower bound.
            return "Unknown";
        }

    }
}
