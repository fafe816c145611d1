/*
 * Starts the executable beside this program with a "-minimized" argument and exits without
 * waiting.
 */
using System.IO;
using System.Diagnostics;

namespace ICMTray
{
    class Program
    {
        private static string AppNameStr = @".\ICPS.exe";
        static void Main(string[] args)
        {
            // Resolves against this program's folder, not the working directory.
            Process.Start(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) , AppNameStr)), "-minimized");
        }
    }
}
