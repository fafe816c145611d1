/*
 * Settings for the user interface: list sort and display options, counts of how often notices have
 * been shown, and read-only process list settings.
 */
namespace ZaldeLio
{
public interface IKillerSettings
{
    bool DomainNoRulePinned { get; set; }
    bool ShowAllApplicationsDomains { get; set; }
    bool SortAscending { get; set; }
    int SortColumnNumber { get; set; }
    int DisplayItemLifeTimeCleanupDelay { get; set; }

    int MaxNumberTimesToDisplayUserNeedsBandwidthValues { get; }
    /// <summary>
    /// This count is kept per network name, while the two multi-interface counts below are single
    /// values.
    /// </summary>
    int GetNumberTimesDisplayedUserNeedsBandwidthValues(string strNetwork);
    void SetNumberTimesDisplayedUserNeedsBandwidthValues(string strNetwork, int iTimes);

    int NumberTimesDisplayedMultiInterfaceNotificationOnEnable { get; set; }
    int NumberTimesDisplayedMultiInterfaceNotificationOnPriorityChange { get; set; }

    bool ProcessesPrefixedWithOther { get; }
    string BrowserProcessesList { get; }
}
}
