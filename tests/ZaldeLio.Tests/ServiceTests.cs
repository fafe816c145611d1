/*
 * Runs the network-service client end to end against the in-process replacement service. A single
 * static client is created once and shared by every test. Each test reads back what it sets, and
 * any test that changes link state or event subscriptions puts them back before it ends. Effects
 * that show up later, such as applied limits or link-state events, are polled with WaitFor instead
 * of being asserted at once. The last two tests restart the replacement to check that the client
 * reports the lost connection, connects again, and is subscribed for events again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MibeNo;
using NetworkServiceReplacement;
using Xunit;
using ZaldeLio;

namespace ZaldeLio.Tests
{
    /// <summary>
    /// The jobs of the network-service client, run through KillerNetworkServiceFactory and
    /// IKillerNetworkService on the in-process replacement of the service.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// The tests expect the replacement to list its wired and wireless interfaces under these
        /// two addresses, and they look interfaces up by them.
        /// </summary>
        const string WiredMAC = "02-00-5E-00-00-01";
        const string WirelessMAC = "02-00-5E-00-00-02";

        /// <summary>
        /// A static initializer runs once for the class, so all tests share this one connection and
        /// whatever state the service holds. A test that changes shared state must undo it or
        /// tolerate any test order.
        /// </summary>
        static readonly IKillerNetworkService Service = Connect();

        static IKillerNetworkService Connect()
        {
            // Deleting the state file makes each run start from the replacement's defaults instead
            // of what an earlier run left behind.
            string strStateFile = Path.Combine(AppContext.BaseDirectory, "NetworkServiceReplacement.json");
            File.Delete(strStateFile);
            // Both variables must be set before CreateService. The second one names the
            // replacement type by its assembly-qualified name. The restart test shows that once
            // this setting is cleared, the service cannot be reached after a restart.
            Environment.SetEnvironmentVariable("NETWORK_SERVICE_REPLACEMENT_STATE", strStateFile);
            Environment.SetEnvironmentVariable("ZALDELIO_SERVICE_TYPE", "NetworkServiceReplacement.BandwidthControlManager, NetworkServiceReplacement");
            IKillerNetworkService service = KillerNetworkServiceFactory.CreateService();
            service.Initialize();
            return service;
        }

        static void WaitFor(Func<bool> condition)
        {
            // Checks the condition up to 100 times with a 50 ms sleep between checks, about 5
            // seconds in all. A condition that is already true exits at once with no sleep.
            for (int i = 0; (i < 100) && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            // This last check lets a condition that turned true during the final sleep still pass.
            // A timeout fails the test here.
            Assert.True(condition());
        }

        [Fact]
        public void Connects_AndReportsTheServiceVersion()
        {
            Assert.True(Service.ServiceConnected());
            Assert.False(Service.ServiceVersionMismatch());
            Assert.True(Service.GetVersion(out int iMajor, out int iMinor));
            // The replacement is expected to report version 8.1.
            Assert.Equal((8, 1), (iMajor, iMinor));
        }

        [Fact]
        public void ProcessAndDomainRules_AreSetListedAndRemoved()
        {
            IProcessDomainInfo process = ProcessDomainInfoFactory.CreateProcessDomainInfo("game.exe", "Games", ProcessDomainType.eProcess);
            process.Priority = 1;
            process.BandwidthLimitUp = 500;
            IProcessDomainInfo domain = ProcessDomainInfoFactory.CreateProcessDomainInfo("video.example", "Streaming", ProcessDomainType.eDomain);
            domain.Priority = 3;
            Assert.True(Service.RulesManager.UpdateRule(process));
            Assert.True(Service.RulesManager.UpdateRule(domain));

            // Single throws if a name is missing or appears twice, so each lookup also checks that
            // the rule was stored exactly once.
            Assert.True(Service.RulesManager.GetProcessDomainlist(false, out List<IProcessDomainInfo> list));
            IProcessDomainInfo readProcess = list.Single(x => x.Name == "game.exe");
            Assert.Equal((ProcessDomainType.eProcess, "Games", 1, 500), (readProcess.Type, readProcess.Category, readProcess.Priority, readProcess.BandwidthLimitUp));
            Assert.Equal((ProcessDomainType.eDomain, 3), list.Where(x => x.Name == "video.example").Select(x => (x.Type, x.Priority)).Single());

            // The rule is removed through the instance read back from the list, not the one built
            // above. The domain rule must survive the removal.
            Assert.True(Service.RulesManager.RemoveRule(readProcess));
            Service.RulesManager.GetProcessDomainlist(false, out list);
            Assert.DoesNotContain(list, x => x.Name == "game.exe");
            Assert.Contains(list, x => x.Name == "video.example");
        }

        [Fact]
        public void Categories_KeepTheirPriorities()
        {
            Assert.True(Service.CategoriesManager.GetCategoryList(out List<ICategoryInfo> list));
            // This needs a Streaming category to exist exactly once in the replacement's category
            // list.
            ICategoryInfo streaming = list.Single(x => x.Name == "Streaming");
            streaming.Priority = 7;
            Assert.True(Service.CategoriesManager.UpdateCategory(streaming));

            Service.CategoriesManager.GetCategoryList(out list);
            Assert.Equal(7, list.Single(x => x.Name == "Streaming").Priority);
            // The names must stay distinct after the update, so updating changed the existing
            // category instead of adding a second one.
            Assert.Equal(list.Count, list.Select(x => x.Name).Distinct().Count());
        }

        [Fact]
        public void BandwidthLimits_FallBackToTheDefaults_AndAutoBandwidthIsKept()
        {
            // First throws unless at least one connected network exists.
            INetworkInfo network = Service.NetworkManager.GetCurrentlyConnectedNetworkInfoList().First();
            Assert.True(Service.NetworkManager.GetDefaultNetworkInterfaceLimits(out long lDefaultUp, out long lDefaultDown));
            // An upload of -1 falls back to the default. For example, up -1 and down 4000 read
            // back as (lDefaultUp, 4000).
            network.BandwidthUp = -1;
            network.BandwidthDown = 4000;
            Assert.True(Service.NetworkManager.GetCurrentUploadDownloadLimits(network, out long lUp, out long lDown));
            Assert.Equal((lDefaultUp, 4000L), (lUp, lDown));

            network.BandwidthUp = 3000;
            Assert.True(Service.NetworkManager.SetNetworkInfoLimits(network));
            // Setting limits does not show up in the network list at once, so the test polls for
            // the entry with this MAC until both values are present.
            WaitFor(() => Service.NetworkManager.GetNetworkInfoList().Any(x => x.MACAddress == network.MACAddress && x.BandwidthUp == 3000 && x.BandwidthDown == 4000));

            Assert.True(Service.ConfigurationManager.SetDynamicBandwidthServiceMode(DynamicBandwidthServiceMode.DYNAMICBANDWIDTHSERVICEMODE_TESTER));
            Assert.True(Service.ConfigurationManager.GetDynamicBandwidthServiceMode(out DynamicBandwidthServiceMode mode));
            Assert.Equal(DynamicBandwidthServiceMode.DYNAMICBANDWIDTHSERVICEMODE_TESTER, mode);
        }

        [Fact]
        public void BandwidthControl_TurnsOnAndOff()
        {
            // False runs first and true last, so bandwidth control ends up enabled for the other
            // tests.
            foreach (bool bEnabled in new[] { false, true })
            {
                Assert.True(Service.ConfigurationManager.SetBandwidthControlEnabled(bEnabled));
                Assert.True(Service.ConfigurationManager.GetBandwidthControlEnabled(out bool bRead));
                Assert.Equal(bEnabled, bRead);
            }
        }

        [Fact]
        public void MultiInterface_OnOffModeAndPriorityMapping()
        {
            IMultiInterfaceManager manager = Service.MultiInterfaceManager;
            Assert.True(manager.SetMultiInterfaceEnabled(true));
            Assert.True(manager.GetMultiInterfaceEnabled(out bool bEnabled) && bEnabled);
            Assert.True(manager.SetMultiInterfacePriorityMappingMode(MultiInterfacePriorityMappingMode.MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_LEGACY_MAX));
            Assert.True(manager.GetMultiInterfacePriorityMappingMode(out MultiInterfacePriorityMappingMode mode));
            Assert.Equal(MultiInterfacePriorityMappingMode.MULTIINTERFACEPRIORITYMAPPINGMODE_AUTO_LEGACY_MAX, mode);

            // The routing type is eType2, so asking for the Type1 routing object gives null.
            Assert.Equal(MultiInterfaceRoutingManagerType.eType2, manager.RoutingType);
            Assert.Null(manager.MultiInterfaceRoutingObject<ZaldeLio.IMultiInterfaceRoutingManagerType1>());
            var routing = manager.MultiInterfaceRoutingObject<ZaldeLio.IMultiInterfaceRoutingManagerType2>();
            // The entries are given out of priority order, and the third one names an address that
            // is neither of the two known interfaces.
            var mapping = new List<IMultiInterfacePriority>
            {
                MultiInterfacePriorityFactory.CreateMultiInterfacePriority(2, NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS, WirelessMAC),
                MultiInterfacePriorityFactory.CreateMultiInterfacePriority(1, NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED, WiredMAC),
                MultiInterfacePriorityFactory.CreateMultiInterfacePriority(3, NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED_2, "02-00-5E-00-00-09"),
            };
            Assert.True(routing.SetMultiInterfacePriorityRouting(mapping));
            Assert.True(routing.GetMultiInterfacePriorityRouting(false, out List<IMultiInterfacePriority> all));
            // Passing false returns all three entries sorted by priority number: wired (1),
            // wireless (2), then the third address (3).
            Assert.Equal(new[] { WiredMAC, WirelessMAC, "02-00-5E-00-00-09" }, all.Select(x => x.MACAddress));
            Assert.True(routing.GetMultiInterfacePriorityRouting(true, out List<IMultiInterfacePriority> active));
            // Passing true leaves out the entry with priority 3 and keeps only priorities 1 and 2.
            Assert.Equal(new[] { 1, 2 }, active.Select(x => x.PriorityNumber));

            // Multi-interface is turned off again so later tests do not run with it on.
            Assert.True(manager.SetMultiInterfaceEnabled(false));
            Assert.True(manager.GetMultiInterfaceEnabled(out bEnabled) && !bEnabled);
        }

        [Fact]
        public void GroupBoost_StateAndGroups()
        {
            // DISABLED is set last, so that is the state the other tests see.
            foreach (GroupBoostState state in new[] { GroupBoostState.GROUPBOOSTSTATE_MANUAL_OFF, GroupBoostState.GROUPBOOSTSTATE_DISABLED })
            {
                Assert.True(Service.GroupBoostManager.SetGroupBoostEnabledState(state));
                Assert.True(Service.GroupBoostManager.GetGroupBoostEnabledState(out GroupBoostState read));
                Assert.Equal(state, read);
            }
            Assert.True(Service.GroupBoostManager.ClearBoostedGroups());
            Assert.True(Service.GroupBoostManager.GetBoostedGroupPriorityList(out Dictionary<int, List<IGroupBoostActionInfo>> groups));
            Assert.Empty(groups);
            // With no boosted groups, the statistics read back as zero CPU and zero memory.
            Assert.True(Service.GroupBoostManager.GetBoostedGroupActiveStastics(out int iCPU, out long lMemory));
            Assert.Equal((0, 0L), (iCPU, lMemory));
        }

        [Fact]
        public void ConfigurationAttributes_AreReadBackByType_AndRemoved()
        {
            IConfigurationManager configuration = Service.ConfigurationManager;
            Assert.True(configuration.SetConfigurationAttribute("AllowAPNotifications", 1));
            Assert.True(configuration.SetConfigurationAttribute("UISkin", "dark"));
            // The attribute stored as 1 also reads as true through the bool overload.
            Assert.True(configuration.GetConfigurationAttribute("AllowAPNotifications", out int iValue));
            Assert.True(configuration.GetConfigurationAttribute("AllowAPNotifications", out bool bValue));
            Assert.True(configuration.GetConfigurationAttribute("UISkin", out string strValue));
            Assert.Equal((1, true, "dark"), (iValue, bValue, strValue));
            // A string attribute read as an int fails, so each getter accepts only values that fit
            // its type.
            Assert.False(configuration.GetConfigurationAttribute("UISkin", out int _));

            Assert.True(configuration.RemoveConfigurationAttribute("UISkin"));
            // Once an attribute is removed, reading it returns false.
            Assert.False(configuration.GetConfigurationAttribute("UISkin", out strValue));
        }

        [Fact]
        public void NetworkInterfaceAndAccessPointLists()
        {
            List<INetworkInterfaceInfo> list = Service.NetworkManager.GetNetworkInterfaceInfoList();
            INetworkInterfaceInfo wired = list.Single(x => x.MACAddress == WiredMAC);
            INetworkInterfaceInfo wireless = list.Single(x => x.MACAddress == WirelessMAC);
            Assert.True(wired.IsWired() && !wired.IsWireless());
            // The wireless interface also matches the more specific 11AC type through IsType.
            Assert.True(wireless.IsWireless() && wireless.IsType(NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC));
            Assert.Equal(("Wired", "Wireless"), (wired.DisplayNetworkInterfaceType, wireless.DisplayNetworkInterfaceType));

            Assert.True(Service.NetworkManager.GetNetworkInterfaceDetails(WirelessMAC, out INetworkInterfaceInfoDetailed details));
            Assert.Equal(("Wi-Fi", "Wireless", WirelessLinkMode.WIRELESSLINKMODE_STATION), (details.Name, details.DisplayNetworkInterfaceType, details.WirelessLinkMode));

            Assert.True(Service.NetworkManager.GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> accessPoints));
            Assert.Equal("HomeWiFi", accessPoints.Single().SSID);
            // The access point is tied to its interface through that interface's ID.
            Assert.Equal(wireless.ID, accessPoints.Single().NetworkInterfaceInfoID);
        }

        [Fact]
        public void ConnectionStateAndNetworkEvents_ReachSubscribers()
        {
            var listConnected = new List<bool>();
            var listInterface = new List<NetworkInterfaceConnectedEventArgs>();
            // The handlers lock their lists because the test reads the same lists while polling.
            EventHandler<ServiceConnectionStateEventArgs> onState = (s, e) => { lock (listConnected) listConnected.Add(e.Connected); };
            EventHandler<NetworkInterfaceConnectedEventArgs> onInterface = (s, e) => { lock (listInterface) listInterface.Add(e); };
            Service.ServiceConnectionChangedState += onState;
            Service.NetworkManager.NetworkInterfaceConnected += onInterface;
            try
            {
                // Shutdown's own change is not forwarded; a second Initialize must not forward twice.
                Service.Shutdown();
                Assert.False(Service.ServiceConnected());
                // Initialize after Shutdown must report true both times.
                Assert.True(Service.Initialize());
                Assert.True(Service.Initialize());
                // Without the setting, the service cannot be reached after it restarts.
                string strType = Environment.GetEnvironmentVariable("ZALDELIO_SERVICE_TYPE");
                // The type setting is cleared before the restart and restored afterwards, so the
                // client cannot connect again in between.
                Environment.SetEnvironmentVariable("ZALDELIO_SERVICE_TYPE", null);
                NetworkService.Restart();
                // While it cannot connect, a call fails and the client reports itself
                // disconnected.
                Assert.False(Service.ConfigurationManager.GetBandwidthControlEnabled(out bool _));
                Assert.False(Service.ServiceConnected());
                Environment.SetEnvironmentVariable("ZALDELIO_SERVICE_TYPE", strType);
                Assert.True(Service.Initialize());
                // The sequence is: connected after the first Initialize, disconnected when the
                // restart is noticed, and connected again after the setting is restored.
                Assert.Equal(new[] { true, false, true }, listConnected);

                // Taking the wired link down must raise exactly one interface event, and the Home
                // LAN network must drop out of the connected list.
                NetworkService.SetLinkState(WiredMAC, false);
                WaitFor(() => { lock (listInterface) return listInterface.Count == 1; });
                Assert.Equal((WiredMAC, false), (listInterface[0].ID, listInterface[0].Connected));
                Assert.True(listInterface[0].NetworkInterfaceType.IsType(NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED));
                Assert.DoesNotContain(Service.NetworkManager.GetCurrentlyConnectedNetworkInfoList(), x => x.Name == "Home LAN");
            }
            finally
            {
                // The finally block brings the wired link back and removes both handlers even when
                // an assertion fails, so later tests see the same setup.
                NetworkService.SetLinkState(WiredMAC, true);
                Service.ServiceConnectionChangedState -= onState;
                Service.NetworkManager.NetworkInterfaceConnected -= onInterface;
            }
            // This waits for Home LAN to reappear so the next test does not start while the link
            // is still coming back.
            WaitFor(() => Service.NetworkManager.GetCurrentlyConnectedNetworkInfoList().Any(x => x.Name == "Home LAN"));
        }

        [Fact]
        public void AfterTheServiceRestarts_ACallReconnectsAndRetries()
        {
            var listInterface = new List<NetworkInterfaceConnectedEventArgs>();
            EventHandler<NetworkInterfaceConnectedEventArgs> onInterface = (s, e) => { lock (listInterface) listInterface.Add(e); };
            Service.NetworkManager.NetworkInterfaceConnected += onInterface;
            try
            {
                // After this restart, no explicit Initialize is made; the next call must connect
                // again on its own and still succeed.
                NetworkService.Restart();
                Assert.True(Service.ConfigurationManager.SetConfigurationAttribute("RetriedAttribute", 42));
                Assert.True(Service.ServiceConnected());
                // The attribute written right after the restart must be readable, so the write
                // actually reached the restarted service.
                Assert.True(Service.ConfigurationManager.GetConfigurationAttribute("RetriedAttribute", out int iValue));
                Assert.Equal(42, iValue);

                // The new connection is advised for events again.
                NetworkService.SetLinkState(WirelessMAC, true);
                // An event for the wireless address must arrive, which shows the new connection is
                // subscribed for events.
                WaitFor(() => { lock (listInterface) return listInterface.Any(x => x.ID == WirelessMAC); });
            }
            finally
            {
                // The handler is removed even on failure, so it does not collect events during
                // other tests.
                Service.NetworkManager.NetworkInterfaceConnected -= onInterface;
            }
        }
    }
}
