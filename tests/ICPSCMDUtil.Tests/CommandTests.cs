/*
 * Runs ICPSCMDUtil's Program.Main in-process, command by command, against a ConnectService on a
 * private pipe and a network-service replacement chosen through ZALDELIO_SERVICE_TYPE. The
 * StandIns fixture sets the environment variables, clears the replacement's state file and starts
 * the pipe service once for the whole class. All tests share that state, so each sets what it
 * later reads, and several switch settings back before finishing. Run captures both console
 * streams and checks the exit code.
 */
using System;
using System.IO;
using ConnectServiceStub;
using ICPSCMDUtil;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ICPSCMDUtil.Tests
{
    /// <summary>
    /// Starts the connect-service stand-in on a pipe of its own; the network-service replacement
    /// is reached through ZALDELIO_SERVICE_TYPE and starts from its defaults, in a state file of
    /// this project's own.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        /// <summary>
        /// Assembly-qualified type name written into ZALDELIO_SERVICE_TYPE; it is kept as a
        /// constant so the missing-service test can restore it after clearing the variable.
        /// </summary>
        public const string ServiceType = "NetworkServiceReplacement.BandwidthControlManager, NetworkServiceReplacement";
        /// <summary>
        /// A fresh GUID in "N" form gives each fixture its own pipe name.
        /// </summary>
        public readonly ConnectService Connect = new ConnectService("icpscmd-" + Guid.NewGuid().ToString("N"));

        public StandIns()
        {
            // Every variable is set before Connect.Start and before any command runs. Environment
            // variables are process-wide, which is one reason this assembly turns off test
            // parallelization.
            Environment.SetEnvironmentVariable(ConnectService.PipeNameSetting, Connect.PipeName);
            string stateFile = Path.Combine(AppContext.BaseDirectory, "NetworkServiceReplacement.json");
            // Deleting an old state file makes the replacement start from its defaults;
            // File.Delete does nothing when the file is absent.
            File.Delete(stateFile);
            Environment.SetEnvironmentVariable("NETWORK_SERVICE_REPLACEMENT_STATE", stateFile);
            Environment.SetEnvironmentVariable("ZALDELIO_SERVICE_TYPE", ServiceType);
            Connect.Start();
        }

        public void Dispose()
        {
            Connect.Dispose();
        }
    }

    /// <summary>
    /// Each family of commands through Program.Main, as a user runs them.
    /// </summary>
    public class CommandTests : IClassFixture<StandIns>
    {
        private const string WiredMac = "02-00-5E-00-00-01";
        private const string WirelessMac = "02-00-5E-00-00-02";
        private readonly StandIns _standIns;

        public CommandTests(StandIns standIns)
        {
            _standIns = standIns;
        }

        /// <summary>
        /// Console.Out and Console.Error both go to one StringWriter, so errors and normal output
        /// land in one text in the order written. The finally block restores both streams even when
        /// Main throws or the exit-code assertion fails. Removing "\r" and trimming the end lets
        /// expectations use "\n" on any platform.
        /// </summary>
        private static string Run(int expectedExitCode, params string[] args)
        {
            TextWriter stdout = Console.Out, stderr = Console.Error;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Console.SetError(output);
            try
            {
                Assert.Equal(expectedExitCode, Program.Main(args));
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
            }
            return output.ToString().Replace("\r", "").TrimEnd();
        }

        private static string Ok(params string[] args) => Run(Program.ExitSuccess, args);

        [Fact]
        public void PrioritizationIsSetAndReadBack()
        {
            // Command names match regardless of case, and the mode given in lower case reads back
            // upper-cased.
            Ok("SetPrioritization", "on", "stream");
            Assert.Equal("True\nprioritizationMode=STREAM", Ok("getprioritization"));
            Ok("SetPrioritization", "off");
            Assert.Equal("False\nprioritizationMode=null", Ok("GetPrioritization"));
        }

        [Fact]
        public void AcmIsSetAndReadBack_AndNeedsAModeToTurnOn()
        {
            Ok("SetACMSetting", "on", "max");
            Assert.Equal("True\nacmMode=MAX", Ok("GetACMSetting"));
            Ok("SetACMSetting", "off");
            // Switching ACM on without a mode fails with ExitCommandFailure and leaves ACM off, as
            // the next read shows.
            Assert.Contains("Mode is required when switching on ACM", Run(Program.ExitCommandFailure, "SetACMSetting", "on"));
            Assert.Equal("False\nacmMode=null", Ok("GetACMSetting"));
        }

        [Fact]
        public void RulesAreSetReadListedAndRemoved()
        {
            // The rule is keyed by the lower-cased file name taken from the path, so GetRule finds
            // it as "game.exe". After removal it reads back False with priority -1.
            Ok("SetRule", @"C:\Games\Game.EXE,2,1000", "off");
            Assert.Equal("True\npriority=2", Ok("GetRule", "game.exe"));
            Assert.Contains("game.exe: ", Ok("GetProcessDomainList"));
            Assert.Equal("True", Ok("RemoveRule", "game.exe", "off"));
            Assert.Equal("False\npriority=-1", Ok("GetRule", "game.exe"));
            // A non-numeric priority makes SetRule fail with ExitCommandFailure rather than a
            // usage error.
            Assert.Contains("Exception occured while setting a rule", Run(Program.ExitCommandFailure, "SetRule", "x.example,high,0", "on"));
        }

        [Fact]
        public void BandwidthLimitsAreSetUnlessAutoBandwidthIsOn()
        {
            // Auto bandwidth must be off for SetBandwidthLimit to be accepted. The last step turns
            // it off again so later tests see it off.
            Ok("SetAutoBandwidthEnabled", "off");
            Ok("SetBandwidthLimit", "50", "12.5");
            Assert.Equal("True\nmbpsdown=50\nmbpsup=12.5", Ok("GetBandwidthLimit"));
            Ok("SetAutoBandwidthEnabled", "on");
            Assert.Equal("True", Ok("GetAutoBandwidthEnabledSetting"));
            Assert.Contains("auto bandwidth setting is enabled", Run(Program.ExitCommandFailure, "SetBandwidthLimit", "5", "5"));
            Ok("SetAutoBandwidthEnabled", "off");
            Assert.Equal("False", Ok("GetAutoBandwidthEnabledSetting"));
        }

        [Fact]
        public void SwitchesAreSetAndReadBack()
        {
            // Each name yields a matching pair of commands, e.g. "VRMode" gives SetVRMode and
            // GetVRMode; every switch ends off.
            foreach (string name in new[] { "NotificationsEnabled", "EnableUserChanges", "VRMode" })
            {
                Ok("Set" + name, "on");
                Assert.Equal("True", Ok("Get" + name));
                Ok("Set" + name, "off");
                Assert.Equal("False", Ok("Get" + name));
            }
        }

        [Fact]
        public void DisplayGamesCannotBeTurnedOffWhileGamesAreBoosted()
        {
            Ok("SetDisplayGames", "off");
            Assert.Equal("False", Ok("GetDisplayGames"));
            // With display games off, HideGames prints True and games prioritization is refused.
            // The reverse rule holds once games are boosted.
            Assert.Equal("True", Ok("HideGames"));
            Assert.Contains("display games setting is disabled", Run(Program.ExitCommandFailure, "SetPrioritization", "on", "GAME"));
            Ok("SetDisplayGames", "on");
            Ok("SetPrioritization", "on", "GAME");
            Assert.Contains("boosted prioritization mode is games", Run(Program.ExitCommandFailure, "SetDisplayGames", "off"));
            Assert.Equal("True", Ok("GetDisplayGames"));
        }

        [Fact]
        public void InterfacesAndTheirManualPriorities()
        {
            Assert.Equal("2", Ok("GetNumberOfConnectedInterfaces"));
            Assert.Contains("MACAddress=" + WirelessMac, Ok("ConnectedInterfaces"));
            // Priorities go as comma-separated "number=MAC" pairs; setting them also switches ACM
            // to MANUAL.
            Ok("SetMultiInterfacePriority", $"1={WirelessMac},2={WiredMac}");
            Assert.Equal("True\nacmMode=MANUAL", Ok("GetACMSetting"));
            // The test doesn't rely on line order: each MAC is found with Assert.Single and its
            // line is checked for the right priority.
            string[] priorities = Ok("GetMultiInterfacePriorities").Split('\n');
            Assert.StartsWith("PriorityNumber=1 ", Assert.Single(priorities, x => x.EndsWith("MACAddress=" + WirelessMac)));
            Assert.StartsWith("PriorityNumber=2 ", Assert.Single(priorities, x => x.EndsWith("MACAddress=" + WiredMac)));
        }

        [Fact]
        public void ConnectServiceCommands()
        {
            Assert.Equal("1", Ok("IsKapsPipeRunning"));
            Ok("SetVPNAPSelectionEnabled", "on");
            Assert.Equal("True", Ok("GetVPNAPSelectionEnabled"));
            Ok("SetACMCorpSetting", "on");
            Assert.Equal("True", Ok("GetACMCorpSetting"));
            // IsAPSReady is flipped through the pipe service so the next command exits with
            // ExitNoService. It is then set back to "1" because later tests share the fixture.
            _standIns.Connect.SetValue("IsAPSReady", "0", false);
            Assert.Equal("Intel Connect Service not ready.", Run(Program.ExitNoService, "GetBetterNetworkEnabled"));
            _standIns.Connect.SetValue("IsAPSReady", "1", false);
            Assert.Equal("1", Ok("IsKapsReady"));
            Ok("SetBetterNetworkEnabled", "on");
            Assert.Equal("True", Ok("GetBetterNetworkEnabled"));
            // The same MAC appears among connected Ethernet interfaces but not in the Wi-Fi
            // listing, so the type argument filters the result.
            Assert.Contains("mac=02-00-00-00-00-20", Ok("ConnectedInterfacesWithScores", "ETHERNET"));
            Assert.DoesNotContain("mac=02-00-00-00-00-20", Ok("AllInterfacesWithScoresByInterfaceType", "WIFI"));
        }

        [Fact]
        public void SuggestedAPIsTheBestProfiledNetworkWhileDisconnected()
        {
            string suggestion = Ok("GetSuggestedAP");
            Assert.Contains("apinfo.SSID=HomeNet apinfo.BSSID=0a-00-00-00-00-01 apinfo.score=80 ", suggestion);
        }

        [Fact]
        public void MissingServiceAndBadInputHaveTheirOwnExitCodes()
        {
            // With ZALDELIO_SERVICE_TYPE cleared there is no network service, giving
            // ExitNoService. The finally block restores the variable for the other tests in this
            // process.
            Environment.SetEnvironmentVariable("ZALDELIO_SERVICE_TYPE", null);
            try
            {
                Assert.Equal("Intel Connectivity Network Service not available.", Run(Program.ExitNoService, "GetKAPSEnabled"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ZALDELIO_SERVICE_TYPE", StandIns.ServiceType);
            }
            // A bad argument value and an unknown command both give ExitUsage: the first with that
            // command's own usage line, the second with the general one.
            Assert.StartsWith("usage: ICPSCMDUtil SetBandwidthLimit <mbpsdown: decimal> <mbpsup: decimal>", Run(Program.ExitUsage, "SetBandwidthLimit", "fast", "1"));
            Assert.StartsWith("usage: ICPSCMDUtil command", Run(Program.ExitUsage, "Reboot"));
        }
    }
}
