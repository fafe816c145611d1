/*
 * Each public method works on the list from GetTrayProcesses, so tray copies running in other
 * users' sessions are never counted, closed or killed. Every method catches and logs its own
 * exceptions and never throws to the caller. The close request and the forced kill are separate
 * calls, and neither waits for the process to exit.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace UIUtils
{
    /// <summary>
    /// Finds, starts and stops the tray app (ICMTray, shipped beside the app) in this session.
    /// </summary>
    public static class TrayAppManager
    {
        private const string TRAY_APP_NAME = "ICMTray";

        private static Process[] GetTrayProcesses()
        {
            // GetProcessesByName returns matches from every session, so the session id of this
            // process is used to keep only the ones started for the same user.
            int sessionId = Process.GetCurrentProcess().SessionId;
            return Array.FindAll(Process.GetProcessesByName(TRAY_APP_NAME), p => p.SessionId == sessionId);
        }

        public static bool IsTrayAppRunning()
        {
            try
            {
                return GetTrayProcesses().Length > 0;
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("TrayAppManager IsTrayAppRunning FAILED " + e.Message);
                // When the processes cannot be listed, the tray counts as not running, so
                // EnsureTrayAppRunning goes on to try a start.
                return false;
            }
        }

        /// <summary>
        /// Asks each tray process to close its main window; it exits on its own.
        /// </summary>
        public static void RequestTrayAppClose()
        {
            try
            {
                foreach (Process p in GetTrayProcesses())
                {
                    StaticLogger.logger.SendInfo("TrayAppManager - requesting close of tray app " + p.Id);
                    // CloseMainWindow only posts a close message and returns at once; a tray
                    // process without a main window is not affected.
                    p.CloseMainWindow();
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("TrayAppManager RequestTrayAppClose FAILED " + e.Message);
            }
        }

        public static void ForceTerminateTrayApp()
        {
            try
            {
                foreach (Process p in GetTrayProcesses())
                {
                    StaticLogger.logger.SendWarn("TrayAppManager - terminating tray app " + p.Id);
                    // The try wraps the whole loop, so an exception from one process leaves any
                    // later ones in the list running.
                    p.Kill();
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("TrayAppManager ForceTerminateTrayApp FAILED " + e.Message);
            }
        }

        /// <summary>
        /// Starts the tray app from the app's own folder when none runs in this session.
        /// </summary>
        public static void EnsureTrayAppRunning()
        {
            try
            {
                if (!IsTrayAppRunning())
                {
                    // AppContext.BaseDirectory is the folder of the running app, which is where
                    // the tray executable is looked for.
                    string path = Path.Combine(AppContext.BaseDirectory, TRAY_APP_NAME + ".exe");
                    StaticLogger.logger.SendInfo("TrayAppManager - starting tray app " + path);
                    // Process.Start can return null, hence the null check; the handle is disposed
                    // at once because nothing here waits on the tray process.
                    Process.Start(new ProcessStartInfo(path) { UseShellExecute = false })?.Dispose();
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("TrayAppManager EnsureTrayAppRunning FAILED " + e.Message);
            }
        }
    }
}
