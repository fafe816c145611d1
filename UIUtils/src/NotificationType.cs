/*
 * Gives each notification code an integer, and every value from 0 through 87 has at least one
 * name. Codes 1 to 55 come first, many as a condition plus a CLEAR_ code; an alias block then
 * gives more names to those same values, and codes 56 to 87 exist only under such names. Since an
 * alias shares its target's value, a value with several names turns into text as just one of them,
 * with no set rule for which.
 */
namespace UIUtils
{
    public enum NotificationType
    {
        /// <summary>
        /// Zero is what an unassigned field or default(NotificationType) holds.
        /// </summary>
        UNDEFINED = 0,

        AP_CONNECTED = 1,
        AP_DISCONNECTED = 2,
        CURRENT_AP_IS_BEST = 3,     // When in the background, and we see getting better
        BETTER_AP_FOUND = 4,        // When in the foreground, and we see a better AP

        /// <summary>
        /// POOR_WIFI_SIGNAL has no CLEAR_ code, while POOR_WIFI_GENERAL below has one.
        /// </summary>
        POOR_WIFI_SIGNAL = 5,
        NEW_NETWORK_WO_BW = 6,      // When changing to a network without bandwidth
        LOW_LINKSPEED = 7,          // AP conectivity external only

        AP_PHY_GT_ADAPTER = 8,
        ADAPTER_GT_AP_PHY = 9,

        QUALITY_GREAT = 10,
        QUALITY_GOOD = 11,
        QUALITY_FAIR = 12,

        NO_INTERNET = 13,
        INTERNET_RESTORED = 14,

        ETHERNET_LOW_LINKSPEED = 15,
        CLEAR_ETHERNET_LOW_LINKSPEED = 16,
        /// <summary>
        /// Cleared by CLEAR_POOR_WIFI_GENERAL at 22, not by the next value, 18.
        /// </summary>
        POOR_WIFI_GENERAL = 17,

        SERVICE_DISCONNECTED = 18,
        SERVICE_CONNECTED = 19,

        VPN_INHIBITED = 20,
        CLEAR_VPN_INHIBITED = 21,
        CLEAR_POOR_WIFI_GENERAL = 22,
        /// <summary>
        /// Named after neither 8 nor 9; the alias block also calls it
        /// NotificationTypeGoodRecInactiveBadInternet.
        /// </summary>
        CLEAR_PHYMISMATCH = 23,

        CORP_AP_DETECTED = 24,

        OS_ACM_DISABLED = 25,

        NOTIF_ALL_GOOD = 26,     // Notify any riot that things are good, do not display anything to user

        /// <summary>
        /// From 27 to 55 each condition is followed by its CLEAR_ code one higher, for example 27
        /// and 28.
        /// </summary>
        WWAN_ALWAYS = 27,
        CLEAR_WWAN_ALWAYS = 28,
        LOW_BSSLOAD = 29,
        CLEAR_LOW_BSSLOAD = 30,
        LOWSQ = 31,
        CLEAR_LOWSQ = 32,
        DIFF_SSID = 33,
        CLEAR_DIFF_SSID = 34,

        PRIO1_DETECTED = 35,
        CLEAR_PRIO1_DETECTED = 36,
        STREAM_DETECTED = 37,
        CLEAR_STREAM_DETECTED = 38,
        DL_DETECTED = 39,
        CLEAR_DL_DETECTED = 40,
        AI_DETECTED = 41,
        CLEAR_AI_DETECTED = 42,

        BAD_WIFI_MOVED = 43,
        CLEAR_BAD_WIFI_MOVED = 44,
        NUM_WIFI_SWITCH = 45,
        CLEAR_NUM_WIFI_SWITCH = 46,

        /// <summary>
        /// IE_NONE is the one code from 27 to 55 with no CLEAR_ partner.
        /// </summary>
        IE_NONE = 47,
        DCA_ASK_LATER = 48,
        CLEAR_DCA_ASK_LATER = 49,

        OS24H2 = 50,
        CLEAR_OS24H2 = 51,
        IE_BETTERAP = 52,
        CLEAR_IE_BETTERAP = 53,
        IE_BETTERAP_VOICE = 54,
        CLEAR_IE_BETTERAP_VOICE = 55,

        // Names the Zalrevia app (006) uses for the codes above
        NotificationTypeNetworkDisconnected = NO_INTERNET, NotificationTypeNetworkReconnected = INTERNET_RESTORED,
        NotificationTypeServiceDisconnected = SERVICE_DISCONNECTED, NotificationTypeServiceReconnected = SERVICE_CONNECTED,
        NotificationTypeVPNInhibited = VPN_INHIBITED, NotificationTypeVPNRestored = CLEAR_VPN_INHIBITED,
        NotificationTypeBadRecInactiveHasInternet = WWAN_ALWAYS, NotificationTypeGoodRecInactiveHasInternet = CLEAR_WWAN_ALWAYS,
        /// <summary>
        /// With notifyLegacyDriverDetected below, value 9 has three names: ADAPTER_GT_AP_PHY,
        /// NotificationTypeSuggest and notifyLegacyDriverDetected.
        /// </summary>
        NotificationTypeSuggest = ADAPTER_GT_AP_PHY, NotificationTypeSuggestOptimalOrLVI = AP_PHY_GT_ADAPTER, NotificationTypeGoodRecInactiveBadInternet = CLEAR_PHYMISMATCH,
        NotificationTypeSuggestApAvailable = BETTER_AP_FOUND, NotificationTypeSuggestClear = CURRENT_AP_IS_BEST, NotificationTypeGoodRecActive = AP_CONNECTED,
        NotificationTypeBadRecBSSLOAD = LOW_BSSLOAD, NotificationTypeGoodRecBSSLOAD = CLEAR_LOW_BSSLOAD,
        NotificationTypeBadRecRSSI = LOWSQ, NotificationTypeBadRecRSSIClear = CLEAR_LOWSQ,
        NotificationTypeBadRecActiveDegraded = ETHERNET_LOW_LINKSPEED, NotificationTypeGoodRecActiveDegraded = CLEAR_ETHERNET_LOW_LINKSPEED,
        NotificationTypePoorWifiGeneral = POOR_WIFI_GENERAL, NotificationTypePoorWifiGeneralClear = CLEAR_POOR_WIFI_GENERAL,
        NotificationTypeRec_Interference_Roam = DIFF_SSID, NotificationTypeRecInterference_Clear = CLEAR_DIFF_SSID,
        NotificationTypePriority1Detected = PRIO1_DETECTED, NotificationTypePriority1Detected_Clear = CLEAR_PRIO1_DETECTED,
        NotificationTypeStreamDetected = STREAM_DETECTED, NotificationTypeStreamDetected_Clear = CLEAR_STREAM_DETECTED,
        NotificationTypeDownloadDetected = DL_DETECTED, NotificationTypeDownloadDetected_Clear = CLEAR_DL_DETECTED,
        NotificationTypeAIDetected = AI_DETECTED, NotificationTypeAIDetected_Clear = CLEAR_AI_DETECTED,
        /// <summary>
        /// NotificationTypeEventRemoval is the name given to CLEAR_BAD_WIFI_MOVED, 44.
        /// </summary>
        NotificationTypeWifiBadMoved = BAD_WIFI_MOVED, NotificationTypeEventRemoval = CLEAR_BAD_WIFI_MOVED,
        NotificationTypeBetterAP = IE_BETTERAP, NotificationTypeBetterAP_Clear = CLEAR_IE_BETTERAP,
        NotificationTypeBetterAPVoice = IE_BETTERAP_VOICE, NotificationTypeBetterAPVoice_Clear = CLEAR_IE_BETTERAP_VOICE,
        /// <summary>
        /// Aliases add no values, and C# rejects a switch that holds case labels for both an alias
        /// and its target, as both are the same constant.
        /// </summary>
        notifyLegacyDriverDetected = ADAPTER_GT_AP_PHY, notifyBetterAP = BETTER_AP_FOUND, notifyNotInternet = NO_INTERNET, notifyNotService = SERVICE_DISCONNECTED,
        notifyVPNInhibited = VPN_INHIBITED, notifyCorpPolicy = CORP_AP_DETECTED, notifyITDisabled = OS_ACM_DISABLED,

        // Codes that only the Zalrevia app raises or lists
        NoRecs = 56, NotificationTypeError = NoRecs, notifyNoRecommendation = NoRecs, NoMsgs = 57, notifyNoMessage = NoMsgs, NoIntelEvents = 58,
        /// <summary>
        /// New values resume at 56, one past CLEAR_IE_BETTERAP_VOICE; NoRecs is also
        /// NotificationTypeError and notifyNoRecommendation, and NoMsgs is also notifyNoMessage.
        /// </summary>
        NotificationTypeInterference = 59, NotificationTypeVPNInhibitionHint = 60, NotificationTypeBadRecChannelCongestion = 61, NotificationTypeGoodRecSystemWide = 62,
        NotificationTypeBluetoothNoAudio = 63, NotificationTypeBluetoothNoAudio_Clear = 64,
        PortalAccess = 65, HasInternet = 66, NonOpenCaptive = 67, TunnlrDeviceReport = 68, RefreshStuckConnection = 69, RefreshConnection = 70, DDNSecured = 71, CopyAuthTokenMessage = 72,
        UpdateAvailable = 73, UpdateUnavailable = 74, CaptivePortalTyrant = 75, NoSecureAvailable = 76, ReconnectCheck = 77,
        TunnlrSignalEvent = 78, TunnlrActivatedEvent = 79, TunnlrConnectingEvent = 80, TunnlrReasertingEvent = 81, TunnlrDisableEvent = 82, TunnlrConnectComplete = 83, TunnlrReconnectComplete = 84,
        /// <summary>
        /// ADVERTORIAL, 87, is the largest value.
        /// </summary>
        HIDDEN_WARRANTY_NOTIFICATION = 85, MAN_UPGRADE_MESSAGE = 86, ADVERTORIAL = 87
    };
}
