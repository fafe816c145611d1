/*
 * Runs the ICMTray launcher from a copy of its build output and checks that it starts the app file
 * beside itself with only "-minimized". A shell script sits in the app's place and records the
 * arguments it receives.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Threading;
using Xunit;

namespace Parts.Tests
{
    /// <summary>
    /// Linux only, because the test sets Unix file modes and the app is a sh script.
    /// </summary>
    [SupportedOSPlatform("linux")]
    public class LauncherTests
    {
        [Fact]
        public void StartsTheAppBesideItselfMinimized_FromAnyWorkingDirectory()
        {
            // The launcher's output folder comes from assembly metadata keyed "LauncherDir"; First
            // throws if that entry is absent.
            string launcherDir = typeof(LauncherTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
                .First(a => a.Key == "LauncherDir").Value;
            string dir = Directory.CreateTempSubdirectory("icmtray").FullName;
            foreach (string file in Directory.GetFiles(launcherDir))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            // On Linux the launcher's @".\ICPS.exe" is one file name beside the apphost.
            string argsFile = Path.Combine(dir, "args.txt");
            // A backslash is an ordinary character in Linux file names, so this is a single file
            // named ".\ICPS.exe" inside dir.
            string app = Path.Combine(dir, @".\ICPS.exe");
            // Writing a .tmp file and then renaming it means the args file is either complete or
            // not there at all.
            File.WriteAllText(app, "#!/bin/sh\nprintf '%s\\n' \"$@\" > '" + argsFile + ".tmp' && mv '" + argsFile + ".tmp' '" + argsFile + "'\n");
            File.SetUnixFileMode(app, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            // The working directory is the temp root, not dir, so the launcher must find the app
            // by its own location.
            var startInfo = new ProcessStartInfo(Path.Combine(dir, "ICMTray")) { WorkingDirectory = Path.GetTempPath() };
            using (Process launcher = Process.Start(startInfo))
            {
                Assert.True(launcher.WaitForExit(30000));
                Assert.Equal(0, launcher.ExitCode);
            }
            // The launcher may exit before the app has run, so the test polls up to 100 × 100 ms,
            // about ten seconds.
            for (int i = 0; i < 100 && !File.Exists(argsFile); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(new[] { "-minimized" }, File.ReadAllLines(argsFile));
            Directory.Delete(dir, true);
        }
    }
}
