using System;

namespace EvlaVan
{
    /// <summary>
    /// The public face of the connect-service client: the service state, its switches and
    /// queries, and the per-adapter objects APS[0] and APS[1]. Created by IntelConnectFactory.
    /// </summary>
    public interface IIntelConnect
    {
        IAPS[] APS { get; }
        UInt64 NumberWifiAdapters { get; }
        bool IsRunning { get; }
        bool IsReady { get; }
        bool IsPipeRunning { get; }
        /// <summary>
        /// 1 = on, 0 = off.
        /// </summary>
        UInt64 ServiceEnable { get; set; }
        UInt64 IgnoreVPN { get; set; }
        bool VPNFound { get; }
        UInt64 EnableDCFilter { get; set; }
        bool DCFound { get; }
        bool UsingDriverScoring { get; }
        bool LTPSDetected { get; }
        UInt64 UITheme { set; }
        /// <summary>
        /// Returns the service's diagnostics answer as JSON text.
        /// </summary>
        String Diag1(int mode, int index, String arg);
        /// <summary>
        /// Returns a flat JSON object of strings (status, blast, linkrate_tx_mbps) for the interface
        /// given by index, or by MAC when index is -1.
        /// </summary>
        String Diag2(int ifindex, String mac);
        IFScoreCtx[] GetIFScores();
    }

    /// <summary>
    /// Receives the events the service pushes on its notification pipe, one JSON text each.
    /// </summary>
    public interface IIntelConnectNotifyClient
    {
        void Notify(String notification);
    }
}
