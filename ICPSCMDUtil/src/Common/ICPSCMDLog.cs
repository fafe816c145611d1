using UIUtils;

namespace ICPSCMDUtil.Common
{
    /// <summary>
    /// The command-line utility's log: it writes through the shared UI logger with the
    /// "ICPSCMD : " tag the utility already uses there.
    /// </summary>
    public static class ICPSCMDLog
    {
        public static void LogInfo(string message)
        {
            StaticLogger.logger.SendInfo("ICPSCMD : " + message);
        }

        public static void LogError(string message)
        {
            StaticLogger.logger.SendError("ICPSCMD : " + message);
        }
    }
}
