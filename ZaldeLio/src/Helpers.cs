using System;
using System.Text.RegularExpressions;
using MibeNo;

namespace ZaldeLio
{
    internal static class Logger
    {
        internal static void Log(string strMessage)
        {
            System.Diagnostics.Trace.WriteLine("ZaldeLio: " + strMessage);
        }

        internal static void Log_E(string strMessage)
        {
            System.Diagnostics.Trace.TraceError("ZaldeLio: " + strMessage);
        }
    }

    internal static class LogHelper
    {
        internal static string GetGroupBoostStateStr(GroupBoostState groupBoostState)
        {
            return string.Format("{0} ({1})", groupBoostState, (int)groupBoostState);
        }

        internal static string GetMultiInterfacePriorityMappingModeStr(MultiInterfacePriorityMappingMode multiInterfacePriorityMappingMode)
        {
            return string.Format("{0} ({1})", multiInterfacePriorityMappingMode, (int)multiInterfacePriorityMappingMode);
        }
    }

    /// <summary>
    /// Builds the regex the service stores with a rule and matches traffic against.
    /// </summary>
    internal static class ProcessDomainUtils
    {
        /// <summary>
        /// Matches the executable name alone or at the end of a path, ignoring case.
        /// </summary>
        internal static string ProcessToRegex(string strName)
        {
            return @"(?i)(^|[\\/])" + Regex.Escape(strName) + "$";
        }

        /// <summary>
        /// Matches the domain and its subdomains, ignoring case.
        /// </summary>
        internal static string DomainToRegex(string strName)
        {
            return @"(?i)(^|\.)" + Regex.Escape(strName) + "$";
        }
    }

    internal class GlobalManager : IGlobalManager
    {
        /// <summary>
        /// Client-side setting, passed to the service with every access point and Wi-Fi interface query.
        /// </summary>
        internal static bool _RivetOnly;

        public bool RivetOnly
        {
            get { return _RivetOnly; }
            set { _RivetOnly = value; }
        }
    }

    /// <summary>
    /// Owns the connection to the service: every (re)connect drops the old COM references and event
    /// registration first, and ServiceConnectionChangedState is raised whenever the connected state
    /// changes. One reconnect runs at a time; a reconnect asked for while another runs (the cache
    /// refresh inside ConnectToService can ask for one) returns false at once instead of waiting.
    /// </summary>
    internal static class ServiceConnection
    {
        internal static event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState;

        static readonly object _oLock = new object();
        static int _iConnecting;
        static bool _bConnected;

        internal static bool ReConnectToService()
        {
            if (System.Threading.Interlocked.CompareExchange(ref _iConnecting, 1, 0) != 0)
            {
                return false;
            }
            bool bConnected = false;
            try
            {
                BWCServiceController.ReleaseServiceConnection();
                bConnected = BWCServiceController.ConnectToService();
            }
            finally
            {
                System.Threading.Interlocked.Exchange(ref _iConnecting, 0);
            }
            SetConnected(bConnected);
            return bConnected;
        }

        internal static void Shutdown()
        {
            BWCServiceController.ReleaseServiceConnection();
            SetConnected(false);
        }

        static void SetConnected(bool bConnected)
        {
            bool bChanged;
            lock (_oLock)
            {
                bChanged = (_bConnected != bConnected);
                _bConnected = bConnected;
            }
            if (bChanged)
            {
                Logger.Log(string.Format("ServiceConnection connected={0}", bConnected));
                ServiceConnectionChangedState?.Invoke(null, new ServiceConnectionStateEventArgs(bConnected));
            }
        }
    }
}
