/*
 * Contract for the service's stored configuration. It offers a generic attribute store addressed
 * by string name, plus typed getters and setters for global settings such as poll interval,
 * bandwidth control, driver and service run flags, speed-test behaviour and data collection.
 * Values come back through out parameters, while the bool return reports success.
 */
using MibeNo;

namespace ZaldeLio
{
public interface IConfigurationManager
{
    // Attributes
    bool ClearConfigurationData();

    /// <summary>
    /// These overloads differ only in the out type. C# picks one from the declared type of the
    /// caller's variable, so an int variable selects the int version and an object variable selects
    /// this one.
    /// </summary>
    bool GetConfigurationAttribute(string strAttribute, out object oValue);
    bool GetConfigurationAttribute(string strAttribute, out string strValue);
    bool GetConfigurationAttribute(string strAttribute, out bool bValue);
    bool GetConfigurationAttribute(string strAttribute, out int iValue);

    bool SetConfigurationAttribute(string strAttribute, object oValue);
    bool RemoveConfigurationAttribute(string strAttribute);

    // Global
    bool GetPollInterval(out int iPollInterval);

    bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled);
    bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled);

    bool GetHelpBasePath(out string strHelpBasePath);

    bool GetRunDriver(out bool bRun);
    bool SetRunDriver(bool bRun);

    bool GetDynamicBandwidthServiceMode(out DynamicBandwidthServiceMode eDynamicBandwidthServiceMode);
    bool SetDynamicBandwidthServiceMode(DynamicBandwidthServiceMode eDynamicBandwidthServiceMode);

    bool GetRunAPSuggestionService(out bool bRun);
    bool SetRunAPSuggestionService(bool bRun);

    bool GetRunSpeedTestOnNetworkConnect(out RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType);
    bool SetRunSpeedTestOnNetworkConnect(RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType);

    bool GetDataCollection(out int iDataCollection);
    bool SetDataCollection(int iDataCollection);
}
}
