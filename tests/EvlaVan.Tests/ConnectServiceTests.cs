using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using ConnectServiceStub;
using EvlaVan;
using Xunit;

namespace EvlaVan.Tests
{
    /// <summary>
    /// Starts the stand-in connect service once, on a pipe name of its own for this run.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        /// <summary>
        /// Guid format "N" is 32 hex digits without hyphens, and the first 8 are kept. The name is
        /// "kaps_" followed by 8 hex digits, new each time a fixture is built.
        /// </summary>
        public readonly ConnectService Service = new ConnectService("kaps_" + Guid.NewGuid().ToString("N").Substring(0, 8));

        public ServiceFixture()
        {
            // xUnit builds the fixture once, before the first test of the class, so Start has run
            // before any test creates a client. Dispose runs after the last test of the class.
            Service.Start();
        }

        public void Dispose()
        {
            Service.Dispose();
        }
    }

    // One class, so the tests (which share the static client state) run one after another.
    public class ConnectServiceTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// The BSSID the tests expect for the "Office" network once it is connected. The denylist
        /// test reuses it as a well-formed BSSID.
        /// </summary>
        private const string OfficeBssid = "0a-00-00-00-00-03";
        private readonly ConnectService _service;

        public ConnectServiceTests(ServiceFixture fixture)
        {
            _service = fixture.Service;
        }

        /// <summary>
        /// Environment.SetEnvironmentVariable changes the variable for the whole process, so it is
        /// set right before CreateIntelConnect. The last value set is the one anything reading it
        /// afterwards sees.
        /// </summary>
        private static IIntelConnect Create(string pipeName)
        {
            Environment.SetEnvironmentVariable("KAPS_PIPE_NAME", pipeName);
            return IntelConnectFactory.CreateIntelConnect("", "", null);
        }

        private IIntelConnect Create()
        {
            return Create(_service.PipeName);
        }

        [Fact]
        public void RunningServiceAnswersThePipeAndPublishesItsAdapter()
        {
            IIntelConnect ic = Create();
            Assert.True(ic.IsRunning);
            Assert.True(ic.IsPipeRunning);
            Assert.Equal(1UL, ic.NumberWifiAdapters);
            Assert.True(ic.APS[0].RadioEnabled);
            Assert.True(ic.IsReady);
        }

        [Fact]
        public void StoppedServiceReadsAsNotRunning()
        {
            // A second service on its own pipe name, so stopping it leaves the fixture's service
            // up for the other tests. The using block disposes it even when an assertion fails.
            using (ConnectService other = new ConnectService("kaps_" + Guid.NewGuid().ToString("N").Substring(0, 8)))
            {
                other.Start();
                IIntelConnect before = Create(other.PipeName);
                Assert.True(before.IsRunning);
                // before was made while the service ran, so it shows what an existing client reads
                // after the stop. ic below is made only after the stop.
                other.Stop();
                // the adapter count can no longer be read: the accessor falls back to its default
                // instead of redoing the adapter set-up again and again
                Assert.False(before.APS[0].RadioEnabled);
                IIntelConnect ic = Create(other.PipeName);
                Assert.False(ic.IsRunning);
                Assert.False(ic.IsPipeRunning);
                // Assert.Throws matches the exact type, so a subclass of Exception thrown here
                // would fail the test.
                Assert.Throws<Exception>(() => ic.ServiceEnable = 1);
            }
        }

        [Fact]
        public void ServiceCanBeDisabledAndEnabled()
        {
            IIntelConnect ic = Create();
            // Each setter is read back through the same client. The test ends with ServiceEnable
            // at 1 and the adapter enabled.
            ic.ServiceEnable = 0;
            Assert.Equal(0UL, ic.ServiceEnable);
            ic.ServiceEnable = 1;
            Assert.Equal(1UL, ic.ServiceEnable);

            ic.APS[0].Enabled = false;
            Assert.False(ic.APS[0].Enabled);
            ic.APS[0].Enabled = true;
            Assert.True(ic.APS[0].Enabled);
        }

        [Fact]
        public void IgnoreVpnAndCorporateFilterFlags()
        {
            IIntelConnect ic = Create();
            // With VPNFound at "1" and IgnoreVPN at 0, the connect to Office is refused; with
            // IgnoreVPN at 1, the same call succeeds. The finally block resets both, so later
            // ConnectAP calls against the shared service are not refused.
            _service.SetValue("VPNFound", "1", false);
            try
            {
                Assert.True(ic.VPNFound);
                ic.IgnoreVPN = 0;
                Assert.False(ic.APS[0].ConnectAP("Office", "", "", false));

                ic.IgnoreVPN = 1;
                Assert.Equal(1UL, ic.IgnoreVPN);
                Assert.True(ic.APS[0].ConnectAP("Office", "", "", false));
            }
            finally
            {
                _service.SetValue("VPNFound", "0", false);
                ic.IgnoreVPN = 0;
            }

            ic.EnableDCFilter = 1;
            Assert.Equal(1UL, ic.EnableDCFilter);
            ic.EnableDCFilter = 0;
            Assert.Equal(0UL, ic.EnableDCFilter);
        }

        [Fact]
        public void PassiveModeAndAcceptingTheSuggestion()
        {
            IIntelConnect ic = Create();
            ic.APS[0].PassiveMode = PassiveModeState.PASSIVE_OFF;
            Assert.Equal(PassiveModeState.PASSIVE_OFF, ic.APS[0].PassiveMode);
            ic.APS[0].PassiveMode = PassiveModeState.PASSIVE_ON;
            Assert.Equal(PassiveModeState.PASSIVE_ON, ic.APS[0].PassiveMode);

            // The flag is read through the adapter dump, where it must appear as the string "1".
            ic.APS[0].AcceptAPSuggestion = true;
            Assert.Equal("1", AdapterDump(ic)["AcceptAPSuggestion"]);
        }

        [Fact]
        public void ConnectFallsBackToThePipeWhenTheRadioHasNoAdapter()
        {
            IIntelConnect ic = Create();
            // After a successful connect, the current SSID, BSSID and connect status all read back
            // the Office network.
            Assert.True(ic.APS[0].ConnectAP("Office", "", "", false));
            Assert.Equal("Office", ic.APS[0].CurrentNetworkSsid);
            Assert.Equal(OfficeBssid, ic.APS[0].CurrentNetworkBssid);
            Assert.Equal("connected", ic.APS[0].CurrentConnectStatus);

            // an open network needs no profile; an unknown one is refused
            Assert.True(ic.APS[0].ConnectAP("CafeOpen", "", "", false));
            Assert.False(ic.APS[0].ConnectAP("NoSuchNet", "", "", false));
        }

        [Fact]
        public void BssidsOfANetwork()
        {
            IIntelConnect ic = Create();
            // OrderBy makes the check independent of the order the BSSIDs come back in. An unknown
            // SSID must give an empty sequence, since Assert.Empty fails on null.
            Assert.Equal(new[] { "0a-00-00-00-00-01", "0a-00-00-00-00-02" }, ic.APS[0].GetBssidsForNetwork("HomeNet").OrderBy(b => b).ToArray());
            Assert.Empty(ic.APS[0].GetBssidsForNetwork("NoSuchNet"));
        }

        [Fact]
        public void DeletedProfileCannotBeUsedToConnect()
        {
            IIntelConnect ic = Create();
            // The first delete reports true and the second false, as the profile is already gone.
            // Connecting to HomeNet then fails.
            Assert.True(ic.APS[0].DeleteProfile("HomeNet"));
            Assert.False(ic.APS[0].DeleteProfile("HomeNet"));
            Assert.False(ic.APS[0].ConnectAP("HomeNet", "", "", false));
        }

        [Fact]
        public void SavedDenylistIsReadBack()
        {
            IIntelConnect ic = Create();
            // The SSID holds a non-ASCII letter and double quotes, so the write and the read-back
            // must keep both intact. The list is emptied at the end.
            ic.APS[0].Denylist = new List<DenylistEntry> { new DenylistEntry { ssid = "Caf\u00e9 \"A\"", bssid = OfficeBssid } };
            DenylistEntry entry = Assert.Single(ic.APS[0].Denylist);
            Assert.Equal("Caf\u00e9 \"A\"", entry.ssid);
            Assert.Equal(OfficeBssid, entry.bssid);
            ic.APS[0].Denylist = new List<DenylistEntry>();
        }

        [Fact]
        public void InterfaceScoresFollowTheConnection()
        {
            IIntelConnect ic = Create();
            Assert.True(ic.APS[0].ConnectAP("Office", "", "", false));
            // Single throws unless exactly one score entry has IFType 71. That entry must show as
            // connected, with a score equal to ConnectedSQ cast to int.
            IFScoreCtx wifi = ic.GetIFScores().Single(s => s.IFType == 71);
            Assert.True(wifi.Connected);
            Assert.Equal((int)ic.APS[0].ConnectedSQ, wifi.Score);
        }

        [Fact]
        public void DiagnosticsCalls()
        {
            IIntelConnect ic = Create();
            Assert.True(ic.APS[0].ConnectAP("Office", "", "", false));
            Assert.Equal(ConnectService.AdapterGuid, AdapterDump(ic)["AdapterGuid"]);

            string mac = ic.GetIFScores().Single(s => s.IFType == 71).MAC;
            // Diag2 with -1 and the adapter's MAC returns a JSON object of strings. Its TX link
            // rate must equal ConnectedLinkRateTX.ToString(), and "blast" must parse to a positive
            // number. An unknown MAC gives an empty string instead.
            Dictionary<string, string> diag2 = JsonSerializer.Deserialize<Dictionary<string, string>>(ic.Diag2(-1, mac));
            Assert.Equal("ok", diag2["status"]);
            Assert.Equal(ic.APS[0].ConnectedLinkRateTX.ToString(), diag2["linkrate_tx_mbps"]);
            Assert.True(double.Parse(diag2["blast"]) > 0);
            Assert.Equal("", ic.Diag2(-1, "02-ff-ff-ff-ff-ff"));
        }

        private static Dictionary<string, string> AdapterDump(IIntelConnect ic)
        {
            // Diag1(0, 0, "") is parsed as a flat object of string values. System.Text.Json throws
            // if any value is a number, bool, object or array, so every field read must come back
            // as a JSON string.
            return JsonSerializer.Deserialize<Dictionary<string, string>>(ic.Diag1(0, 0, ""));
        }
    }
}
