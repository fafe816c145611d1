/*
 * Defines constants for a few window messages and hit-test codes, plus helpers that turn a
 * control's repainting off and back on by sending WM_SETREDRAW.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

/* from winuser.h
 * #define WM_SETREDRAW                    0x000B
 * #define WM_NCLBUTTONDOWN                0x00A1
 * #define HTTOP 12
 * #define HTBORDER 18
 * #define HTCAPTION                       2
 * */

namespace MibeDor
{
    public sealed class Messages
    {
        public const int WM_SETREDRAW = 0x000B;
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int HT_TOP = 12;
        public const int HT_BORDER = 18;
        public const int HT_CAPTION = 2;
    }

    public static class WinFormUtils
    {
        /// <summary>
        /// A wParam of 0 stops the control from redrawing until ResumeRedraw is called. Null,
        /// disposed and handle-less controls are skipped, so no handle gets created just for this.
        /// </summary>
        public static void SuspendRedraw(Control control)
        {
            if (control != null && !control.IsDisposed && control.IsHandleCreated)
            {
                _ = Win32API.SendMessage(control.Handle, Messages.WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            }
        }

        public static void ResumeRedraw(Control control)
        {
            if (control != null && !control.IsDisposed && control.IsHandleCreated)
            {
                // A wParam of 1 turns redrawing back on but does not itself repaint, so callers
                // usually invalidate or refresh the control afterwards.
                _ = Win32API.SendMessage(control.Handle, Messages.WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
            }
        }
    }
}
