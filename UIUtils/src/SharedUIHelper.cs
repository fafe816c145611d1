using Microsoft.Win32;
using MibeDor;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;
using ZaldeLio;

namespace UIUtils
{
    /// <summary>
    /// The part of the app's UI helper that does not depend on the app: theme, window and
    /// Bluetooth helpers over ServiceHelper.
    /// </summary>
    public class SharedUIHelper : ServiceHelper
    {
        public delegate void UIModeHandler(object sender, int mode);
        public delegate void HighContrastHandler(object sender, bool bOn);
        public delegate void IdleChangedHandler(object sender, bool bIsIdle);
        public delegate void ConnectProgressUpdateDel(object sender, APInfo apInfo, string status);

        [Flags]
        public enum Errors
        {
            NONE = 0x0,
            SERVICE_DISCONNECTED = 0x1,
            BWC_DISABLED = 0x2,
            NETWORK_DISCONNECTED = 0x4,
            KAPS_DISCONNECTED = 0x8,
            WIFI_DISABLED = 0x10,
            VPN_INHIBITED = 0x20,
            WIFI_MISSING = 0x40,
            INVALID_PLATFORM = 0x80,
            WWAN_ALWAYS = 0x100
        }

        /// <summary>
        /// Stored as the UISkin setting. DarkMode and LightMode are the app's theme indexes;
        /// SystemColors (also ColorThemeUnset) follows the Windows app theme.
        /// </summary>
        public enum UIColorTheme
        {
            DarkMode = 0,
            LightMode = 1,
            SystemColors = 2,
            ColorThemeUnset = SystemColors
        }

        private const string PERSONALIZE_PATH = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
        private static readonly Guid GATT_AUDIO_STREAM_CONTROL = BluetoothUuidHelper.FromShortId(0x184E);

        public SharedUIHelper() : base()
        {
        }

        public SharedUIHelper(IKillerNetworkService killerNetworkService) : base(killerNetworkService)
        {
        }

        /// <summary>
        /// The theme index Windows uses for apps (AppsUseLightTheme), or defaultTheme when the
        /// setting cannot be read.
        /// </summary>
        public static int CheckWindowsUIMode(UIColorTheme defaultTheme)
        {
            int light = RegistryUtils.GetRegKeyValue<int>(Registry.CurrentUser, PERSONALIZE_PATH, "AppsUseLightTheme", -1);
            if (light == -1)
            {
                return (int)defaultTheme;
            }
            return (int)(light != 0 ? UIColorTheme.LightMode : UIColorTheme.DarkMode);
        }

        /// <summary>
        /// Closes the light effect on its own thread; the caller joins it. Null when there is none.
        /// </summary>
        protected Thread StopAlririoLightEffect(AlririoLightEffect alririoLightEffect)
        {
            Thread stopALEThread = null;
            if (alririoLightEffect != null)
            {
                stopALEThread = new Thread(delegate ()
                {
                    alririoLightEffect.Close();
                });
                try
                {
                    stopALEThread.Start();
                }
                catch
                {
                    // Do nothing.
                }
            }
            return stopALEThread;
        }

        /// <summary>
        /// Battery level in percent as text, read from the GATT battery service; null when the
        /// device does not report one.
        /// </summary>
        protected async Task<string> GetBTBatteryLevel(BluetoothLEDevice device, ulong address)
        {
            try
            {
                GattDeviceServicesResult services = await device.GetGattServicesForUuidAsync(GattServiceUuids.Battery, BluetoothCacheMode.Uncached);
                if (services.Status == GattCommunicationStatus.Success && services.Services.Count > 0)
                {
                    using (GattDeviceService service = services.Services[0])
                    {
                        GattCharacteristicsResult chars = await service.GetCharacteristicsForUuidAsync(GattCharacteristicUuids.BatteryLevel, BluetoothCacheMode.Uncached);
                        if (chars.Status == GattCommunicationStatus.Success && chars.Characteristics.Count > 0)
                        {
                            GattReadResult read = await chars.Characteristics[0].ReadValueAsync(BluetoothCacheMode.Uncached);
                            if (read.Status == GattCommunicationStatus.Success)
                            {
                                return DataReader.FromBuffer(read.Value).ReadByte().ToString();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("GetBTBatteryLevel FAILED for " + address + " " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// "LE Audio" when the device offers the audio stream control service, else empty.
        /// </summary>
        protected async Task<string> GetBTLeAppearance(BluetoothLEDevice device)
        {
            try
            {
                GattDeviceServicesResult services = await device.GetGattServicesForUuidAsync(GATT_AUDIO_STREAM_CONTROL, BluetoothCacheMode.Cached);
                if (services.Status == GattCommunicationStatus.Success && services.Services.Count > 0)
                {
                    foreach (GattDeviceService service in services.Services)
                    {
                        service.Dispose();
                    }
                    return "LE Audio";
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("GetBTLeAppearance FAILED " + e.Message);
            }
            return "";
        }

        /// <summary>
        /// Shows the window, restores it from minimized and brings it to the front.
        /// </summary>
        public static void RestoreAndActivateWindow(Window window, string name)
        {
            if (window == null)
            {
                return;
            }
            window.Dispatcher.Invoke(() =>
            {
                window.Show();
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
                window.Activate();
                window.Topmost = true;
                window.Topmost = false;
                window.Focus();
            });
            StaticLogger.logger.SendVerbose("RestoreAndActivateWindow " + name);
        }

        /// <summary>
        /// A click on a toast body opens the app's main window.
        /// </summary>
        public static void StartUIFromToast()
        {
            RestoreAndActivateWindow(Application.Current?.MainWindow, "MainWindow");
        }
    }
}
