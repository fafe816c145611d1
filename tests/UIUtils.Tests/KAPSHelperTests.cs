/*
 * Exercises KAPSHelper against a ConnectService on a pipe whose name reaches KAPSHelper through an
 * environment variable. xUnit builds a new instance for each test, so every test gets its own pipe
 * name, service and helper, and Dispose stops the service afterwards. Notices raised through
 * KAPSEvent are collected in _events, so tests can check which notices a call such as getAPs
 * raised and in what order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConnectServiceStub;
using Xunit;

namespace UIUtils.Tests
{
    /// <summary>
    /// KAPSHelper as the app builds it: EvlaVan's client on the connect-service stand-in, which
    /// listens on the pipe named by KAPS_PIPE_NAME.
    /// </summary>
    public class KAPSHelperTests : IDisposable
    {
        private readonly ConnectService _service;
        private readonly KAPSHelper _kaps;
        private readonly List<NotificationInfo> _events = new List<NotificationInfo>();

        public KAPSHelperTests()
        {
            string pipe = "uiutils-kaps-" + Guid.NewGuid().ToString("N");
            // The pipe name is set in the environment and the service started before the helper is
            // built, so the helper looks for this pipe.
            Environment.SetEnvironmentVariable(ConnectService.PipeNameSetting, pipe);
            _service = new ConnectService(pipe);
            _service.Start();
            _kaps = new KAPSHelper();
            // The handler only appends, so _events keeps every notice raised during the test, in
            // order.
            _kaps.KAPSEvent += (s, ni) => _events.Add(ni);
        }

        public void Dispose()
        {
            _service.Dispose();
        }

        [Fact]
        public void ServiceChecksAndFlagsGoThroughTheService()
        {
            Assert.True(_kaps.isServiceRunning());
            Assert.True(_kaps.IsPipeRunning());
            Assert.True(_kaps.isKAPSEnabled());
            Assert.False(_kaps.isWifiDisabled());

            // With VPNFound at "1" the helper reports VPN as inhibiting until ignoreVPN is set,
            // which lifts it.
            _service.SetValue("VPNFound", "1", false);
            Assert.True(_kaps.isVPNInhibited());
            _kaps.setIgnoreVPN(true);
            Assert.True(_kaps.getIgnoreVPN());
            Assert.False(_kaps.isVPNInhibited());

            _kaps.setACMCorpEnabled(true);
            Assert.True(_kaps.isACMCorpEnabled());
            _kaps.setAutoConnect(true);
            Assert.True(_kaps.getAutoConnect());

            // ResetServiceDefaults puts autoconnect and ignoreVPN back to false.
            _kaps.ResetServiceDefaults();
            Assert.False(_kaps.getAutoConnect());
            Assert.False(_kaps.getIgnoreVPN());
        }

        [Fact]
        public void ConnectingReachesTheServiceAndStaticInterfacesLeaveWifiOut()
        {
            Assert.Equal("disconnected", _kaps.getConnectStatus());
            // profiled networks best first, then the one without a profile; the best is suggested
            Assert.Equal(new[] { "0a-00-00-00-00-01 80", "0a-00-00-00-00-03 70", "0a-00-00-00-00-02 60", "0a-00-00-00-00-04 50" },
                _kaps.getAPs().Select(ap => ap.BSSID + " " + ap.score));
            // Listing the APs also raised these two notices, in this order.
            Assert.Equal(new[] { NotificationType.CLEAR_PHYMISMATCH, NotificationType.BETTER_AP_FOUND }, _events.Select(e => e.type));

            Assert.True(_kaps.ConnectToAP(new APInfo("HomeNet", "", "", "", "", "", true, "", "")));
            Assert.Equal("connected", _kaps.getConnectStatus());
            Assert.True(_kaps.getMaxLinkRate() > 0);

            List<IfaceInfo> scores = _kaps.getInterfaceScores();
            List<APInfo> statics = _kaps.GetStaticIFs();
            // Static interfaces are the connected ones whose ifType isn't 'G'. Each one carries
            // the interface MAC as BSSID and its score as dscore, as checked below for the wired
            // one.
            Assert.Equal(scores.Count(x => x.connected && x.ifType != 'G'), statics.Count);
            IfaceInfo wired = scores.Single(x => x.adapter_Description.Contains("Ethernet"));
            Assert.Equal(wired.score, statics.Single(x => x.BSSID == wired.mac).dscore);
        }

        [Fact]
        public void TheBetterAPNoticeCarriesTheSuggestedAPRatherThanTheFirst()
        {
            // with the best AP on the deny list, it still heads the list but the next one is suggested
            EvlaVan.IntelConnectFactory.CreateIntelConnect("", "", null).APS[0].Denylist =
                new List<EvlaVan.DenylistEntry> { new EvlaVan.DenylistEntry { ssid = "HomeNet", bssid = "0a-00-00-00-00-01" } };
            Assert.Equal("0a-00-00-00-00-01", _kaps.getAPs()[0].BSSID);
            Assert.Equal("0a-00-00-00-00-03", _events.Single(e => e.type == NotificationType.BETTER_AP_FOUND).apinfo.BSSID);
        }

        [Fact]
        public void WithoutAClientEveryCheckIsFalseAndNothingThrows()
        {
            // A null client is passed explicitly: every query falls back to false, empty or "",
            // and setters change nothing.
            KAPSHelper kaps = new KAPSHelper((EvlaVan.IIntelConnect)null);
            Assert.False(kaps.isServiceRunning());
            Assert.False(kaps.IsPipeRunning());
            kaps.setIgnoreVPN(true);
            Assert.False(kaps.getIgnoreVPN());
            Assert.Empty(kaps.getAPs());
            Assert.Empty(kaps.GetStaticIFs());
            Assert.Equal("", kaps.getConnectStatus());
        }
    }
}
