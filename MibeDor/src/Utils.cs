/*
 * Desktop helpers: converting Unix seconds to DateTime, sampling one screen pixel's color, and
 * finding the taskbar's rectangle and which edge of the primary monitor it sits on.
 * GetTaskBarDocPosition is built on GetTaskbarRect.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MibeDor
{
    public class Utils
    {
        public enum TaskbarDockLocation
        {
            Primary_Top,
            Primary_Bottom,
            Primary_Left,
            Primary_Right,
            Secondary
        }

        /// <summary>
        /// Counts seconds from the Unix epoch. For example, 86400 gives exactly one day past the
        /// epoch, and negative values go before it. The result's Kind is Unspecified. Values beyond
        /// DateTime's range make AddSeconds throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime TimeT_to_DateTime(long lTimeT)
        {
            System.DateTime dtDateTime = new DateTime(1970, 1, 1);

            dtDateTime = dtDateTime.AddSeconds(lTimeT);
            return dtDateTime;
        }

        /// <summary>
        /// Copies the 1x1 screen area at location into a 1x1 ARGB bitmap and reads it back. If the
        /// copy throws, the error is swallowed and whatever the new bitmap already held is
        /// returned.
        /// </summary>
        public static Color GetColorAtScreenLocation(Point location)
        {
            using (Bitmap bmp = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    using (Graphics screenGraphics = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        try
                        {
                            g.CopyFromScreen(new Point(location.X, location.Y), new Point(0, 0), new Size(1, 1));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    return bmp.GetPixel(0, 0);
                }
            }
        }

        /// <summary>
        /// Asks the shell for the taskbar position with ABM_GETTASKBARPOS; a non-zero result counts
        /// as success. cbSize must be set to the structure's size before the call. The RECT edges
        /// are turned into a location plus width and height. On failure, rect is left untouched.
        /// </summary>
        public static bool GetTaskbarRect(ref Rectangle rect)
        {
            bool bFound = false;
            Win32API.APPBARDATA appDataTaskbar = new Win32API.APPBARDATA();
            appDataTaskbar.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(appDataTaskbar);
            IntPtr ptr = Win32API.SHAppBarMessage(
               (uint)Win32API.AppBarMessages.ABM_GETTASKBARPOS,
               ref appDataTaskbar);

            if (ptr != IntPtr.Zero)
            {
                rect = new Rectangle(appDataTaskbar.rc.left, appDataTaskbar.rc.top,
                    appDataTaskbar.rc.right - appDataTaskbar.rc.left,
                    appDataTaskbar.rc.bottom - appDataTaskbar.rc.top);
                bFound = true;
            }
            return bFound;
        }

        /// <summary>
        /// Returns Secondary whenever the rectangle cannot be read or no rule below matches, for
        /// example a bar that reaches the right edge but starts neither at the top nor at the left.
        /// </summary>
        public static TaskbarDockLocation GetTaskBarDocPosition()
        {
            TaskbarDockLocation location = TaskbarDockLocation.Secondary;
            Rectangle rect = new Rectangle();
            if (GetTaskbarRect(ref rect))
            {
                // Check if taskbar is at top or left of primary monitor
                if (rect.Top == 0 && rect.Left == 0)
                {
                    // A bar anchored at the origin is classified by shape. For example, on a
                    // 1920x1080 primary screen, (0,0)-(1920,40) has Right 1920 greater than Bottom
                    // 40, so it is Top; (0,0)-(48,1080) is Left.
                    if (rect.Right > rect.Bottom)
                    {
                        location = TaskbarDockLocation.Primary_Top;
                    }
                    else
                    {
                        location = TaskbarDockLocation.Primary_Left;
                    }
                }
                else if (rect.Right == Screen.PrimaryScreen.Bounds.Width)
                {
                    // A bar touching the right edge that starts at the top is Right. Otherwise, a
                    // bar that also starts at the left edge spans the full width lower down, so it
                    // is Bottom.
                    if (rect.Top == 0)
                    {
                        location = TaskbarDockLocation.Primary_Right;
                    }
                    else if (rect.Left == 0)
                    {
                        location = TaskbarDockLocation.Primary_Bottom;
                    }
                }
            }
            return location;
        }
    }
}
