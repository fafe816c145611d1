using Microsoft.Win32;
using MibeDor;
using System;
using System.Collections.Generic;

namespace UIUtils
{
    /// <summary>
    /// Reads of HKLM values by key path. Every read falls back to its default when the key, the
    /// value or the registry itself is missing (Registry.LocalMachine is null off Windows).
    /// </summary>
    public static class RegistryHelper
    {
        private const string BT_DEVICES_PATH = @"SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\Devices";

        public static T GetRegKeyValue<T>(string keyPath, string valueName, T defaultValue)
        {
            return RegistryUtils.GetRegKeyValue<T>(Registry.LocalMachine, keyPath, valueName, defaultValue);
        }

        /// <summary>
        /// 1 when the network service parameter VRLegacyMode is set to 1, otherwise 0.
        /// </summary>
        public static int IsVrLegacyMode()
        {
            return GetRegKeyValue<int>(ServiceHelper.VPRO_PATH, "VRLegacyMode", 0) == 1 ? 1 : 0;
        }

        /// <summary>
        /// Paired Bluetooth devices from the BTHPORT device keys, keyed by the address key name.
        /// deviceType "LE" lists the devices that carry an LE address type, any other value the
        /// classic ones. Empty when the keys cannot be read.
        /// </summary>
        public static Dictionary<string, (ulong Address, string ContainerID, string DeviceClass, string Version, string VersionStr, int DriverNumber)> GetCompleteClassicDeviceInfo(string deviceType)
        {
            var result = new Dictionary<string, (ulong Address, string ContainerID, string DeviceClass, string Version, string VersionStr, int DriverNumber)>();
            try
            {
                using (RegistryKey devices = Registry.LocalMachine?.OpenSubKey(BT_DEVICES_PATH))
                {
                    if (devices == null)
                    {
                        return result;
                    }
                    bool wantLE = deviceType == "LE";
                    foreach (string name in devices.GetSubKeyNames())
                    {
                        using (RegistryKey dev = devices.OpenSubKey(name))
                        {
                            if (dev == null || (dev.GetValue("LEAddressType") != null) != wantLE
                                || !ulong.TryParse(name, System.Globalization.NumberStyles.HexNumber, null, out ulong address))
                            {
                                continue;
                            }
                            // Version is the class of device and VersionStr the LE appearance, both
                            // as decimal text ("0" when absent), which the device icons are chosen by.
                            string cod = Convert.ToString(Convert.ToUInt32(dev.GetValue("COD", 0)));
                            string appearance = Convert.ToString(Convert.ToUInt32(dev.GetValue("LEAppearance", 0)));
                            result[name] = (address, Convert.ToString(dev.GetValue("ContainerId", "")), Convert.ToString(dev.GetValue("ClassGUID", "")),
                                cod, appearance, Convert.ToInt32(dev.GetValue("LmpSubversion", 0)));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("GetCompleteClassicDeviceInfo FAILED " + e.Message);
            }
            return result;
        }
    }
}
