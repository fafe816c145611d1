using System;
using Microsoft.Win32;

namespace IntelConnectPrivacy
{
    /// <summary>
    /// Where the shared location-privacy code sends its log lines.
    /// </summary>
    public interface IPrivacyLogger
    {
        void Log(String message);
    }

    /// <summary>
    /// Windows location-privacy state read from the registry. Where there is no registry (not
    /// Windows) the answers are: no OOBE timestamp, not 24H2, location on, no policy block.
    /// </summary>
    public static class LocationPrivacyHelper
    {
        public static IPrivacyLogger _Logger = null;

        private const String CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private const String LocationConsentKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\location";
        private const String LocationPolicyKey = @"SOFTWARE\Policies\Microsoft\Windows\LocationAndSensors";
        private const int Build24H2 = 26100;

        private static object ReadLocalMachine(String keyPath, String name)
        {
            if (!OperatingSystem.IsWindows())
            {
                return null;
            }
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    return key?.GetValue(name);
                }
            }
            catch (Exception e)
            {
                _Logger?.Log("LocationPrivacyHelper - EXCEPTION reading " + keyPath + "\\" + name + " -- " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// The time Windows setup finished (InstallDate, seconds since 1970, UTC); null if unknown.
        /// </summary>
        public static DateTime? GetOOBECompleteTimestamp()
        {
            object installDate = ReadLocalMachine(CurrentVersionKey, "InstallDate");
            if (installDate is int seconds)
            {
                return DateTimeOffset.FromUnixTimeSeconds((uint)seconds).UtcDateTime;
            }
            return null;
        }

        public static bool isOS_24H2()
        {
            return OperatingSystem.IsWindows() && Environment.OSVersion.Version.Build >= Build24H2;
        }

        public static bool isLocationServicesToggleOn()
        {
            object consent = ReadLocalMachine(LocationConsentKey, "Value");
            return consent == null || !String.Equals(consent.ToString(), "Deny", StringComparison.OrdinalIgnoreCase);
        }

        public static bool isLocationServicesGPODisabled()
        {
            object disabled = ReadLocalMachine(LocationPolicyKey, "DisableLocation");
            return disabled is int value && value == 1;
        }
    }
}
