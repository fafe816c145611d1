/*
 * Drives UIUtils.ServiceHelper against the network-service replacement named in
 * ZALDELIO_SERVICE_TYPE. The static constructor sets the environment and deletes the state file
 * once, before the first test. xUnit then builds a new ServiceHelper for each test, but the
 * replacement's state carries over between tests, so tests that change a mode put it back.
 * Parallelization is off for this assembly because the environment and the service state are
 * process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UIUtils;
using Xunit;
using ZaldeLio;
using static UIUtils.ServiceHelper;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UIUtils.Tests
{
    /// <summary>
    /// UIUtils.ServiceHelper as the app builds it: ZaldeLio over the in-process network-service
    /// replacement, selected through ZALDELIO_SERVICE_TYPE. The replacement's state is process-wide, and starts
    /// from its defaults in a state file of this project's own.
    /// </summary>
    public class ServiceHelperTests
    {
        /// <summary>
        /// Runs once before the first instance, so all tests share one clean start rather than each
        /// resetting state.
        /// </summary>
        static ServiceHelperTests()
        {
            string stateFile = Path.Combine(AppContext.BaseDirectory, "NetworkServiceReplacement.json");
            File.Delete(stateFile);
            Environment.SetEnvironmentVariable("NETWORK_SERVICE_REPLACEMENT_STATE", stateFile);
            Environment.SetEnvironmentVariable("ZALDELIO_SERVICE_TYPE", "NetworkServiceReplacement.BandwidthControlManager, NetworkServiceReplacement");
        }

        private readonly ServiceHelper _sh = new ServiceHelper();

        /// <summary>
        /// Priority of the category looked up by its service name.
        /// </summary>
        private int Prio(string category) => _sh.getCategoryFromName(category).Priority;

        [Fact]
        public void SetModeWritesTheModesCategoryPrioritiesAndSavesTheMode()
        {
            Assert.True(_sh.isServiceConnected());
            Assert.True(_sh.setMode(ModeID.GAME));
            // config_games maps each CategoryID to the priority GAME mode writes; categoryStrs
            // gives that category's name, indexed by the CategoryID value.
            foreach (var prio in config_games)
            {
                Assert.Equal(prio.Value, Prio(categoryStrs[(int)prio.Key]));
            }
            // The return value is the saved mode; only the return is checked here.
            Assert.Equal(ModeID.GAME, _sh.getSavedCategoryMode(out ModeID saved));
            Assert.True(_sh.setMode(ModeID.VOICE));
            Assert.Equal(1, Prio("RealTime"));
            Assert.Equal(2, Prio("Games"));
            Assert.Equal(ModeID.VOICE, _sh.getSavedCategoryMode(out saved));
            Assert.Equal("Creator", categoryStrs[(int)CategoryID.CREATOR]);
            Assert.Equal("None", categoryStrs[(int)CategoryID.NONE]);
        }

        [Fact]
        public void TurningBandwidthControlOffAlsoTurnsMultiInterfaceOff()
        {
            // Multi-interface is turned on first so the test can see toggleBWC(false) turn it off;
            // acmProcessed is expected to be true.
            Assert.True(_sh.setDoubleConnectEnabled(true, out _));
            Assert.True(_sh.toggleBWC(false, out bool acmProcessed));
            Assert.True(acmProcessed);
            Assert.False(_sh.isBWCEnabled(out int error));
            Assert.Equal(0, error);
            Assert.False(_sh.isMultiInterfaceEnabled());
            // Turning prioritization on brings bandwidth control back on, leaving it on for later
            // tests.
            Assert.True(_sh.TogglePrioritization(true));
            Assert.True(_sh.isBWCEnabled());
        }

        [Fact]
        public void RulesAreAddedUpdatedAndRemoved()
        {
            IProcessDomainInfo rule = ProcessDomainInfoFactory.CreateProcessDomainInfo("game.exe", STR_CATEGORY_USERDEFINED, ProcessDomainType.eProcess);
            rule.Priority = 2;
            // The rule is a process-type rule in the user-defined category with priority 2; after
            // UpdateRule it appears in the list.
            Assert.True(_sh.UpdateRule(rule));
            Assert.True(_sh.GetProcessDomainList(out List<IProcessDomainInfo> rules));
            Assert.Equal(2, rules.Single(x => x.Name == "game.exe").Priority);
            Assert.True(_sh.RemoveRule(rules.Single(x => x.Name == "game.exe")));
            _sh.GetProcessDomainList(out rules);
            Assert.DoesNotContain(rules, x => x.Name == "game.exe");
        }

        [Fact]
        public void BandwidthLimitsReadBackAsSet()
        {
            // SetBWLimits takes bits per second and is expected to return 0. 50 and 10 Mbps
            // convert there and back to exactly 50 and 10.
            Assert.Equal(0, _sh.SetBWLimits(MegaBitsPerSecondToBitsPerSecond(50), MegaBitsPerSecondToBitsPerSecond(10)));
            Assert.True(_sh.GetBWLimits(out long down, out long up));
            Assert.Equal(50m, BitsPerSecondToMegaBitsPerSecond(down));
            Assert.Equal(10m, BitsPerSecondToMegaBitsPerSecond(up));
        }

        [Fact]
        public void ManualMultiInterfaceMappingIsStoredPerInterface()
        {
            Assert.Equal(2, _sh.numOfConnectedInterfaces());
            Assert.True(_sh.wifiIfaceConnected);
            List<INetworkInterfaceInfo> interfaces = _sh.getInterfaceList();
            Assert.True(_sh.setMultiInterfaceMode(MyMultiInterfaceMode.MANUAL));
            Assert.Equal(MyMultiInterfaceMode.MANUAL, _sh.getMultiInterfaceMode());
            // Priorities 1, 2 and so on follow the interface list order, with MACs upper-cased.
            // The list is reversed before it is sent, and the check sorts both sides by priority,
            // so only the pairs must match, not their order.
            var mapping = interfaces.Select((x, i) => _sh.CreateMultiIFPrio(i + 1, x.MACAddress.ToUpper(), interfaces)).Reverse().ToList();
            Assert.True(_sh.setMultiInterfaceMapping(mapping));
            List<IMultiInterfacePriority> read = _sh.getMultiInterfaceMapping(out int error);
            Assert.Equal(0, error);
            Assert.Equal(mapping.Select(x => (x.PriorityNumber, x.MACAddress)).OrderBy(x => x.PriorityNumber), read.Select(x => (x.PriorityNumber, x.MACAddress)).OrderBy(x => x.PriorityNumber));
            // Set back to AUTO so later tests see that mode.
            Assert.True(_sh.setMultiInterfaceMode(MyMultiInterfaceMode.AUTO));
            Assert.Equal(MyMultiInterfaceMode.AUTO, _sh.getMultiInterfaceMode());
        }

        [Fact]
        public void VRModeSwitchesTheHotspotThroughTheService()
        {
            // Turning VR mode on sets both hotspot flags, and turning it off clears both.
            Assert.True(_sh.SetVRMode(true, false));
            Assert.True(VRModeMobileHotspot.Active && VRModeMobileHotspot.isVrModeOn);
            Assert.True(_sh.SetVRMode(false, true));
            Assert.False(VRModeMobileHotspot.Active || VRModeMobileHotspot.isVrModeOn);
        }

        [Fact]
        public void ConfigAttributesAndTheNotificationSetting()
        {
            Assert.True(SetConfigAttribute("UISkin", 1));
            // UISkin was just set to 1, so the read gives 1 rather than the argument 2.
            Assert.Equal(1, _sh.GetUISkinConfigAttribute(2));
            Assert.True(_sh.SetEnableUserChanges(false));
            Assert.False(_sh.GetEnableUserChanges());
            Assert.True(_sh.SetEnableUserChanges(true));
            Assert.True(SetToastEnabled(true));
            // The toast setting reads back as an int, 1 or 0.
            Assert.Equal(1, isToastEnabled());
            Assert.True(SetToastEnabled(false));
            Assert.Equal(0, isToastEnabled());
            // After the reset the saved mode is DEFAULT and the out value is -1.
            Assert.True(_sh.ResetDefaultSettings());
            Assert.Equal(ModeID.DEFAULT, _sh.getSavedCategoryMode(out ModeID saved));
            Assert.Equal((ModeID)(-1), saved);
        }
    }
}
