/*
 * Runs the app's startup and shutdown. Startup logs the launch, can pause for a registry-driven
 * debug message box, and quits at once on either VR-mode argument. It then reads ProductMode from
 * the registry to choose between MainWindow and ICMWindow, and checks for an already running copy
 * using a named mutex plus a process scan. If a copy is found, that copy's window may be brought
 * forward and this process shuts down. Otherwise the chosen window is shown normally, or minimized
 * and hidden, and toasts are set up for MainWindow only. _isICMMode must be set before
 * IsAlreadyRunning, because it picks the window title searched for there.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using UIUtils;
using AnalyticsDataAccess;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.IO.Compression;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.DirectoryServices;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using System.Threading;
using Zalrevia.Strings;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Zalrevia
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Set to AUTO for a -minimized start and to MANUAL otherwise, before any window is built;
        /// it stays NOT_SET when startup ends early.
        /// </summary>
        public static UI_BOOT_STATE BootState = UI_BOOT_STATE.NOT_SET; // used to remember what mode we started in
        private MainWindow _curWindow = null;
        private ICMWindow _icmWindow = null;
        private bool _isICMMode = false;
        /// <summary>
        /// Kept in a field so Application_Exit can release the mutex that IsAlreadyRunning created;
        /// it stays null if startup ended before that check.
        /// </summary>
        private UIUtils.SingleInstanceManager _instanceManager = null;
        /// <summary>
        /// The Local\ prefix puts the mutex in the current logon session's namespace, which matches
        /// the SessionId filter used in IsAlreadyRunning.
        /// </summary>
        private const string ZalreviaMutexName = @"Local\ZalreviaAppMutex";

        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern Boolean ShowWindow(IntPtr hWnd, uint nCmdShow);
        /// <summary>
        /// ShowWindowAsync posts the show request to the target window's thread and does not wait
        /// for it, so an unresponsive running instance cannot block this startup.
        /// </summary>
        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ShowWindowAsync(IntPtr hWnd, uint nCmdShow);
        [DllImport("user32.dll")]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [return: MarshalAs(UnmanagedType.Bool)]
        [SuppressMessage("Microsoft.Security", "CA5122:PInvokesShouldNotBeSafeCriticalFxCopRule", Justification = "This method is only used to bring focus to an already running process's window. No security or input validation risks", MessageId = "SetForegroundWindow", Scope = "member", Target = "SingleInstance.SingleInstanceManager.#ApplyProcessWindowStyle(System.Diagnostics.Process)")]
        internal static extern Boolean SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// With a null class name, FindWindow matches any top-level window whose title equals
        /// lpWindowName and returns IntPtr.Zero when none does.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public static extern IntPtr FindWindow(string? lpClassName, string lpWindowName);


        /// <summary>
        /// Handles the Application Startup event; every early return calls Shutdown first, so no
        /// window is created on those paths.
        /// </summary>
        private void AppStartup(object sender, StartupEventArgs e)
        {
            StaticLogger.eTWForPDHS.SendInfo(UIStateMessage.Opened);

            // The toast argument is only logged here; startup then goes on as usual.
            if (e.Args.Contains("-ToastActivated"))
            {
                StaticLogger.logger.SendInfo("[ICPS.exe] Toast Activated!!");
            }

            // Debugging help for development. Set a DWORD value at SOFTWARE\Intel\ICPS\App_Debug_MessageBoxAtStart==1 to pause ICPS
            // immediately on start to attach a debugger and step into the code
            try
            {
                // A missing key leaves registryKey null and skips the pause; a value that is not a
                // DWORD makes the int cast throw, which the catch below logs before startup
                // continues.
                RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\ICPS");
                if (registryKey is not null)
                {
                    int regval = (int)registryKey.GetValue("App_Debug_MessageBoxAtStart", 0);
                    if (1 == regval)
                    {
                        System.Windows.Forms.MessageBox.Show("Pausing here. Dismiss to continue...", "ICPS Debugging");
                    }
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("exception looking for App_Debug_MessageBoxAtStart " + ex.Message);
            }

            // Either VR-mode argument ends startup before the single-instance check, so no mutex
            // is created and _instanceManager stays null.
            if ((e.Args.Length > 0) && e.Args.Contains("icps:VRModeOn"))
            {
                Shutdown();
                return;
            }

            if ((e.Args.Length > 0) && e.Args.Contains("icps:VRModeOff"))
            {
                Shutdown();
                return;
            }

            /* Check if product mode is ICM and launch accordingly */
            if (getProductMode() != 0)
            {
                _isICMMode = true;
                StaticLogger.logger.SendVerbose("ProductMode is ICM");
            }

            bool isMinimizedStart = e.Args.Length > 0 && e.Args.Contains("-minimized");

            // When another instance is confirmed, this process exits without opening a window; the
            // running instance may be brought forward inside the check.
            if (IsAlreadyRunning(isMinimizedStart))
            {
                Shutdown();
                return;
            }

            if (isMinimizedStart)
            {
                BootState = UI_BOOT_STATE.AUTO;
                try
                {
                    if (!(_isICMMode))
                    {
                        if (_curWindow == null)
                        {
                            _curWindow = new MainWindow(true);  // not normal open - - minimizetotray
                        }
                        // Showing and then hiding the window makes it get created and loaded while
                        // staying invisible, so a tray-style start leaves a ready window that is
                        // not on screen.
                        _curWindow.WindowState = WindowState.Minimized;
                        _curWindow.Show();
                        _curWindow.Hide();
                        SetUpToasts();//only intializing toast when it's MainWindow

                    }
                    else
                    {
                        if (_icmWindow == null)
                        {
                            _icmWindow = new ICMWindow(true);  // not normal open - - minimizetotray
                        }
                        _icmWindow.WindowState = WindowState.Minimized;
                        _icmWindow.Show();
                        _icmWindow.Hide();

                    }
                }
                catch (Exception ex)
                {
                    // log and back out
                    StaticLogger.logger.SendWarn("Exception: " + ex.Message);
                }
            }
            else
            {
                BootState = UI_BOOT_STATE.MANUAL;
                try
                {
                    if (!(_isICMMode))
                    {
                        if (_curWindow == null)
                        {
                            _curWindow = new MainWindow(false);  // not minimized start
                        }
                        _curWindow.Show();
                        SetUpToasts();//only intializing toast when it's MainWindow
                    }
                    else
                    {
                        if (_icmWindow == null)
                        {
                            _icmWindow = new ICMWindow(false);  // not minimized start
                        }
                        _icmWindow.Show();
                    }

                }
                catch (Exception ex)
                {
                    // log and back out
                    StaticLogger.logger.SendWarn("Exception: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns true only if the mutex already exists and another process matches this one's
        /// name, session and executable path, compared case-insensitively, with a different PID. If
        /// this process gets the mutex, cannot read its own path, finds no match or hits an
        /// exception, the result is false and startup goes on. For example, a same-named executable
        /// run from another folder fails the path test and does not count.
        /// </summary>
        private bool IsAlreadyRunning(bool isMinimizedStart)
        {
            _instanceManager = new UIUtils.SingleInstanceManager(ZalreviaMutexName);

            if (!_instanceManager.TryCreateMutex())
            {
                // Get current process info to match against
                Process currentProcess = Process.GetCurrentProcess();
                // The null-conditional covers a missing main module; an empty or null path makes
                // the method allow startup rather than guess.
                string? currentExePath = currentProcess.MainModule?.FileName;

                if (string.IsNullOrEmpty(currentExePath))
                {
                    StaticLogger.logger.SendWarn("$$ Could not determine current process executable path - allowing startup");
                    return false;
                }

                // Check if there's actually a legitimate running ICPS process
                bool foundLegitimateProcess = false;

                try
                {
                    // The Id test drops this process itself, and the session test drops copies
                    // running under other logged-in users.
                    var appProcesses = Process.GetProcesses()
                        .Where(p => p.ProcessName == currentProcess.ProcessName &&
                                   p.SessionId == currentProcess.SessionId &&
                                   p.Id != currentProcess.Id)
                        .ToList();

                    StaticLogger.logger.SendVerbose($"$$ Found {appProcesses.Count} processes with name '{currentProcess.ProcessName}' in session");

                    foreach (var process in appProcesses)
                    {
                        try
                        {
                            string? processPath = process.MainModule?.FileName;
                            if (!string.IsNullOrEmpty(processPath) &&
                                processPath.Equals(currentExePath, StringComparison.OrdinalIgnoreCase))
                            {
                                foundLegitimateProcess = true;
                                StaticLogger.logger.SendInfo($"$$ Verified legitimate instance found (PID: {process.Id})");

                                // Find the running instance's window by its title, falling back to
                                // the process name, and bring it to front
                                IntPtr hWnd = IntPtr.Zero;
                                // The title searched for follows this process's own product mode,
                                // as read from the registry, and not the running instance's mode.
                                if (!_isICMMode)
                                {
                                    hWnd = App.FindWindow(null, Strings.StringDB.Title_NoTranslation);
                                }
                                else
                                {
                                    hWnd = App.FindWindow(null, Strings.StringDB.ICMTitle_NoTranslation);
                                }
                                StaticLogger.logger.SendVerbose($"$$ Window handle = {hWnd}");
                                // If the title search finds nothing, the process name is tried as
                                // a window title instead.
                                if (hWnd == IntPtr.Zero)
                                {
                                    // Fallback: try to find by process name
                                    hWnd = App.FindWindow(null, currentProcess.ProcessName ?? "");
                                    StaticLogger.logger.SendVerbose($"$$ Fallback window handle = {hWnd}");
                                }
                                if (hWnd != IntPtr.Zero)
                                {
                                    // On a -minimized start the running window is left alone, but
                                    // the method still returns true, so this process exits.
                                    if (!isMinimizedStart)
                                    {
                                        // Foreground activation is requested first, then
                                        // SW_RESTORE brings the window back if it was minimized;
                                        // both results are only logged.
                                        bool result = App.SetForegroundWindow(hWnd);
                                        StaticLogger.logger.SendVerbose($"$$ SetForegroundWindow result = {result}");
                                        result = App.ShowWindowAsync(hWnd, 0x9); // SW_RESTORE
                                        StaticLogger.logger.SendVerbose($"$$ ShowWindowAsync result = {result}");
                                    }
                                    else
                                    {
                                        StaticLogger.logger.SendVerbose($"$$ Skipping window activation due to -minimized flag");
                                    }
                                }
                                else
                                {
                                    StaticLogger.logger.SendInfo($"$$ Find window failed for legitimate instance");
                                }
                                // One verified match is enough to decide, so the remaining
                                // candidates are skipped.
                                break; // found our process, no need to continue
                            }
                        }
                        catch (Exception ex)
                        {
                            // A lot of processes just don't have a main module, so this is common. Log and continue.
                            StaticLogger.logger.SendError($"Exception - Could not verify process {process.Id}: {ex.Message}");
                        }
                    }

                    // The mutex is held, but no process with the same path was verified, so
                    // startup is allowed rather than blocked.
                    if (!foundLegitimateProcess)
                    {
                        StaticLogger.logger.SendWarn("$$ Mutex exists but NO legitimate instance found");
                        return false; // allow startup
                    }
                }
                catch (Exception ex)
                {
                    StaticLogger.logger.SendError($"$$ Exception during instance verification: {ex.Message}");
                    return false; // allow startup
                }

                return true; // legitimate instance found
            }

            // TryCreateMutex succeeded, so this process now owns the single-instance mutex until
            // Application_Exit releases it.
            return false; // no mutex conflict
        }

        /// <summary>
        /// Called only after a MainWindow has been shown; the ICM path never sets up toasts.
        /// </summary>
        private void SetUpToasts()
        {
            ToastHelper.SetUpToastFramework("Intel.ICPS");
        }

        /// <summary>
        /// Reads ProductMode from the registry and returns 0 when the key or value is missing, or
        /// when reading or casting fails; any nonzero result makes AppStartup use ICM mode.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "<Pending>")]
        public int getProductMode()
        {
            int result = 0; // unmanaged
            try
            {
                RegistryKey connectivityKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intel\Connectivity");
                if (connectivityKey is not null)
                {
                    // A value stored as anything other than a DWORD makes the cast throw; the
                    // catch logs it, and result stays 0.
                    result = (int)connectivityKey.GetValue("ProductMode", 0);
                }
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError("Exception looking for ProductMode " + ex.Message);
            }
            return result;
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // The null-conditional covers exits that happen before IsAlreadyRunning created the
            // manager, such as the VR-mode shutdowns.
            _instanceManager?.ReleaseMutexAndCleanup();
            StaticLogger.logger.SendVerbose("Application_Exit completed");
        }
    }
}
