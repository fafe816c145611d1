/*
 * Top-level entry point to the service: one property per manager interface, lifecycle calls,
 * connection checks and a version query. The connection-state event lets callers react when the
 * link to the service changes.
 */
using System;

namespace ZaldeLio
{
    public interface IKillerNetworkService
    {
        ICategoriesManager CategoriesManager { get; }
        IConfigurationFileManager ConfigurationFileManager { get; }
        IConfigurationManager ConfigurationManager { get; }
        INetworkManager NetworkManager { get; }
        IRulesManager RulesManager { get; }
        IServiceManager ServiceManager { get; }
        ISettingsManager SettingsManager { get; }
        IMultiInterfaceManager MultiInterfaceManager { get; }
        IActivityManager ActivityManager { get; }
        IGroupBoostManager GroupBoostManager { get; }
        IScoringManager ScoringManager { get; }
        IGlobalManager GlobalManager { get; }
        IExternalStateManager ExternalStateManager { get; }

        event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState;

        /// <summary>
        /// Initialize reports success as a bool; Shutdown returns nothing.
        /// </summary>
        bool Initialize();
        void Shutdown();

        bool ServiceConnected();
        bool ServiceVersionMismatch();

        /// <summary>
        /// Major and minor version come back as two out integers beside the success flag.
        /// </summary>
        bool GetVersion(out int iVersionMajor, out int iVersionMinor);
    }
}
