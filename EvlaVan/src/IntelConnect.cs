/*
 * Builds the public client and maps its global switches onto the service. Construction initializes
 * the static MAIN with the caller's three arguments, then creates adapter objects for slots 0 and
 * 1. Global readings go through ReadKAPSDWORD, which refuses when MAIN reports unauthorized pipe
 * access and otherwise reads REGISTRY with 0 as the default. Setters go through WriteKAPSDWORD to
 * PIPE_HELPER and throw when the service does not confirm. Diagnostics and interface scores are
 * passed through to PIPE_HELPER unchanged.
 */
using System;

namespace EvlaVan
{
    public static class IntelConnectFactory
    {
        /// <summary>
        /// Each call re-runs MAIN.Initialize (MAIN is static) and builds new objects for adapter
        /// slots 0 and 1.
        /// </summary>
        public static IIntelConnect CreateIntelConnect(String art, String art2, Func<String, String> strobe)
        {
            return new IntelConnect(art, art2, strobe);
        }
    }

    /// <summary>
    /// IIntelConnect over MAIN: reads come from REGISTRY, switches go to the service over
    /// PIPE_HELPER; a failed write throws, as the APS setters do.
    /// </summary>
    internal class IntelConnect : IIntelConnect
    {
        private readonly IAPS[] _aps;

        internal IntelConnect(String art, String art2, Func<String, String> strobe)
        {
            // MAIN.Initialize runs first, so the shared static state is set up before the APS
            // objects are built.
            MAIN.Initialize(art, art2, strobe);
            // The array always holds exactly two slots, whatever NumberWifiAdapters reports.
            _aps = new IAPS[] { new APS(0), new APS(1) };
        }

        public IAPS[] APS
        {
            get { return _aps; }
        }

        public UInt64 NumberWifiAdapters
        {
            get { return MAIN.GetNumWifiAdapters(); }
        }

        public bool IsRunning
        {
            get { return MAIN.IsServiceRunning(); }
        }

        public bool IsReady
        {
            get { return MAIN.IsAPSReady(); }
        }

        public bool IsPipeRunning
        {
            // Passes true to the same MAIN check that IsRunning calls without an argument; that
            // flag is the only difference between the two.
            get { return MAIN.IsServiceRunning(true); }
        }

        public UInt64 ServiceEnable
        {
            get { return ReadKAPSDWORD("ServiceEnable"); }
            set { WriteKAPSDWORD("ServiceEnable", value); }
        }

        public UInt64 IgnoreVPN
        {
            get { return ReadKAPSDWORD("IgnoreVPN"); }
            set { WriteKAPSDWORD("IgnoreVPN", value); }
        }

        public bool VPNFound
        {
            // Any nonzero value counts as found, and an absent value reads as 0, so it reads as
            // false.
            get { return ReadKAPSDWORD("VPNFound") != 0; }
        }

        public UInt64 EnableDCFilter
        {
            get { return ReadKAPSDWORD("EnableDCFilter"); }
            set { WriteKAPSDWORD("EnableDCFilter", value); }
        }

        public bool DCFound
        {
            get { return ReadKAPSDWORD("DCFound") != 0; }
        }

        public bool UsingDriverScoring
        {
            get { return MAIN.GetUsingDriverScoring() != 0; }
        }

        public bool LTPSDetected
        {
            get { return ReadKAPSDWORD("LTPSDetected") != 0; }
        }

        public UInt64 UITheme
        {
            set { WriteKAPSDWORD("UITheme", value); }
        }

        public String Diag1(int mode, int index, String arg)
        {
            return PIPE_HELPER.Diag1(mode, index, arg);
        }

        public String Diag2(int ifindex, String mac)
        {
            return PIPE_HELPER.Diag2(ifindex, mac);
        }

        public IFScoreCtx[] GetIFScores()
        {
            return PIPE_HELPER.GetIFScores();
        }

        private static UInt64 ReadKAPSDWORD(String name)
        {
            if (MAIN.UnauthorizedPipeAccess) { throw new Exception("Unauthorized"); }
            // The value stays 0 when the name is absent or not a number, because the REGISTRY
            // reader leaves its ref argument untouched on failure.
            UInt64 value = 0;
            REGISTRY.GetRegistryKAPSDWORD(name, ref value);
            return value;
        }

        private static void WriteKAPSDWORD(String name, UInt64 value)
        {
            // A false answer becomes an exception, so a setter either succeeds or throws; nothing
            // is read back to confirm the new value.
            if (!PIPE_HELPER.SetKAPSDWORD(name, value)) { throw new Exception("E/S Service Failure"); }
        }
    }
}
