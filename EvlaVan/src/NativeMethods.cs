/*
 * Wraps three Win32 calls behind operating-system checks, so the same internal methods can be
 * called on every platform.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EvlaVan
{
    /// <summary>
    /// kernel32/user32 calls. Where those libraries are absent (not Windows) debug text goes to
    /// System.Diagnostics.Debug and there is no foreground window.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The imports are private and renamed through EntryPoint, which leaves the plain names
        /// free for the checked wrappers below.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "OutputDebugStringW")]
        private static extern void OutputDebugStringW(string message);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern IntPtr GetForegroundWindowW32();

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetWindowTextW")]
        private static extern int GetWindowTextW32(IntPtr hWnd, StringBuilder text, int count);

        internal static void OutputDebugString(string message)
        {
            if (OperatingSystem.IsWindows())
            {
                OutputDebugStringW(message);
            }
            else
            {
                System.Diagnostics.Debug.Write(message);
            }
        }

        internal static IntPtr GetForegroundWindow()
        {
            // Off Windows this returns IntPtr.Zero, which GetWindowText below treats as having no
            // window.
            return OperatingSystem.IsWindows() ? GetForegroundWindowW32() : IntPtr.Zero;
        }

        internal static int GetWindowText(IntPtr hWnd, StringBuilder text, int count)
        {
            // A zero handle returns 0 characters without calling user32, so the StringBuilder is
            // left as it was.
            return (OperatingSystem.IsWindows() && hWnd != IntPtr.Zero) ? GetWindowTextW32(hWnd, text, count) : 0;
        }
    }
}
