/*
 * Builds and keeps current a WPF list of paired Bluetooth devices, with battery, link quality,
 * appearance and user-given names. setupControl wires high-contrast changes and, when analytics
 * are available, seeds the on-call and LE quality state from event history before subscribing to
 * live events. The event handlers only update per-address dictionaries, and nothing reaches the
 * screen until the next scan reads them. dataupdate starts scan_bt_devices, which lists paired
 * classic devices first and then LE devices, merges LE earbuds into the classic entry sharing
 * their container, and rebuilds btcoll on the UI thread unless a rename is pending. Rename
 * callbacks save names to config and record the address so the following scan reapplies them.
 */
using AnalyticsDataAccess;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Networking.Proximity;
using Windows.Storage.Provider;

namespace Zalrevia
{
    /// <summary>
    /// Lists the paired Bluetooth devices.
    /// </summary>
    public partial class BluetoothControl : UserControl
    {
        /// <summary>
        /// Reference to UsageHelper.cs.
        /// </summary>
        private UsageHelper _usage;

        /// <summary>
        /// Last high-contrast state that setHighContrast applied; new BTItem rows are built with it
        /// and existing rows are switched to it.
        /// </summary>
        private bool _isHighContrast;
        private static HashSet<string> previousDeviceIds = new HashSet<string>();
        /// <summary>
        /// Count of entries added to globalBTinfoList in the current scan, classic and LE together;
        /// it bounds the loop that rebuilds btcoll.
        /// </summary>
        public int _number_of_devices;
        /// <summary>
        /// Guard set by dataupdate and cleared at the end of scan_bt_devices, so a second
        /// dataupdate call while an async scan is still running starts no new scan.
        /// </summary>
        private bool _isUpdated;
        /// <summary>
        /// True while a row's name is being edited; scans then skip rebuilding btcoll, and clicks
        /// outside any row cancel the edit.
        /// </summary>
        private bool _isEdited;
        public bool HasPendingEdit => _isEdited;
        private const string _strIntelActivityLogDB = @"%programdata%\ExampleVendor\Connectivity\ActivityLog\ActivityLog.db";

        public bool perfEventsEnabled;
        public Dictionary<ulong, string> NamedDevices = new Dictionary<ulong, string>();
        public Dictionary<ulong, string> OldNamedDevices = new Dictionary<ulong, string>();
        public static ObservableCollection<BTItem> temp_btcoll = new ObservableCollection<BTItem>();
        /// <summary>
        /// Collection bound as ItemsSource of BTStaticList in the constructor; it is only changed
        /// inside Dispatcher.Invoke so the ListView sees the changes on its own thread.
        /// </summary>
        public ObservableCollection<BTItem> btcoll = new ObservableCollection<BTItem>();
        public bool usageNeedsUpdate = true;
        /// <summary>
        /// Per-scan device records. Classic entries are always appended before any LE entry, so
        /// index i here matches index i of ClassicBTDevices, which the LE merge loop relies on.
        /// </summary>
        List<BTItem.BTInfo> globalBTinfoList = new List<BTItem.BTInfo>();
        /// <summary>
        /// Addresses of classic devices already added in this scan, so a device listed twice by the
        /// enumeration yields one entry.
        /// </summary>
        HashSet<ulong> setDeviceAddress = new HashSet<ulong>();
        BTItem btItem;
        /// <summary>
        /// Standard Bluetooth base-UUID forms of the GAP service (0x1800) and the Appearance
        /// characteristic (0x2A01).
        /// </summary>
        Guid _gapServiceUuid = new Guid("00001800-0000-1000-8000-00805f9b34fb");
        Guid _appearanceCharacteristicsUuid = new Guid("00002a01-0000-1000-8000-00805f9b34fb");

        Dictionary<int, bool> _threadRunning = new Dictionary<int, bool>();
        /// <summary>
        /// Applies culture-specific fonts, binds the list and hooks Loaded/Unloaded for the
        /// outside-click handling; data arrives only later, through setupControl and dataupdate.
        /// </summary>
        public BluetoothControl()
        {
                InitializeComponent();
                btItem = new BTItem();

                // The comparison ignores case, so "zh-cn" also matches; both font keys are
                // replaced so medium and regular text use the same Chinese font family.
                if (String.Compare(CultureInfo.CurrentUICulture.Name, "zh-CN", true) == 0)
                {
                    this.Resources["MediumFontFamily"] = this.Resources["ZHCNFontFamily"];
                    this.Resources["RegularFontFamily"] = this.Resources["ZHCNFontFamily"];

                }
                else if (String.Compare(CultureInfo.CurrentUICulture.Name, "zh-TW", true) == 0)
                {
                    this.Resources["MediumFontFamily"] = this.Resources["ZHTWFontFamily"];
                    this.Resources["RegularFontFamily"] = this.Resources["ZHTWFontFamily"];
                }

                // Binding is done once; later updates go through btcoll itself rather than
                // replacing ItemsSource.
                this.BTStaticList.Dispatcher.Invoke(() => {
                    this.BTStaticList.ItemsSource = btcoll;
                });

            // Subscribing here rather than in setupControl lets the window hook follow the
            // control's visual lifetime, attaching on each Loaded and detaching on each Unloaded.
            this.Loaded += BluetoothControl_Loaded;
            this.Unloaded += BluetoothControl_Unloaded;
          }


        /// <summary>
        /// Initialises the control.
        /// </summary>
        /// <param name="helper">The app helper.</param>
        /// <param name="usage">Helper for usage control to re-use.</param>
        internal void setupControl(UIHelper helper, UsageHelper usage)
        {
            // _helper must be set before setHighContrast and before any scan, since
            // scan_bt_devices calls it for LE appearance and battery reads.
            _helper = helper;
            _usage = usage;

            _helper.HighContrastChanged += _helper_HighContrastChanged;
            setHighContrast(_helper.isHighContrast());

            // History is loaded before the live subscription, so live events are applied on top of
            // the rebuilt starting state rather than being overwritten by it.
            if (AnalyticsHelper.analytics != null)
            {
                InitializeOnCallDevicesFromHistory();
                AnalyticsHelper.analytics.UpdatedIntelligenceEvents += AnalyticsDataAccess_UpdatedIntelligenceEvents;
            }
        }

        /// <summary>
        /// Rebuilds onCallDevices and leAudioQuality from stored events so state survives a
        /// restart. For each address it keeps only the newest provider 150 event of type 241 or 242
        /// and the newest provider 153 type 288 grade. Addresses whose newest event is type 241 are
        /// added; grades are kept only for those addresses. Any failure is logged and the method
        /// leaves whatever it had added so far.
        /// </summary>
        private void InitializeOnCallDevicesFromHistory()
        {
            try
            {
                var events = AnalyticsHelper.analytics.GetIntelligenceEvents(false);

                // Track the latest state for each device: timestamp + connected state
                var latestConnectionState = new Dictionary<string, (DateTime Time, bool IsConnected)>();
                // Grades are gathered for every address first and filtered against onCallDevices
                // afterwards, because the on-call set is only known once all events have been
                // scanned.
                var latestLeAudioQuality = new Dictionary<string, (DateTime Time, string Grade)>();

                foreach (var evt in events)
                {
                    // LE connection events (Provider 150)
                    if (evt.ProviderID == 150)
                    {
                        // EAV data is a JSON object of string keys and values; events without a
                        // BTAddress key are skipped.
                        var eav = JsonConvert.DeserializeObject<Dictionary<string, string>>(evt.EAVData);

                        if (evt.Type == 241 || evt.Type == 242)
                        {
                            if (!eav.TryGetValue("BTAddress", out var deviceAddress)) continue;

                            bool isConnect = evt.Type == 241;

                            // Only strictly newer events replace the stored one, so with equal
                            // timestamps the first event seen wins. Example: connect at 10:00 then
                            // disconnect at 10:05 leaves (10:05, false), and the address is not
                            // added.
                            if (!latestConnectionState.TryGetValue(deviceAddress, out var existing) || evt.Time > existing.Time)
                            {
                                latestConnectionState[deviceAddress] = (evt.Time, isConnect);
                            }
                        }
                    }
                    // LE audio quality (Provider 153, Type 288)
                    else if (evt.ProviderID == 153)
                    {
                        var eav = JsonConvert.DeserializeObject<Dictionary<string, string>>(evt.EAVData);
                        if (evt.Type == 288 &&
                            eav.TryGetValue("BTAddress", out var deviceAddress) &&
                            eav.TryGetValue("LeLinkQualityGrade", out var grade))
                        {
                            if (!latestLeAudioQuality.TryGetValue(deviceAddress, out var existing) || evt.Time > existing.Time)
                            {
                                latestLeAudioQuality[deviceAddress] = (evt.Time, grade);
                            }
                        }
                    }
                }

                // Only add devices whose latest event is a connect (IsConnect = true)
                foreach (var device in latestConnectionState)
                {
                    // Only a connect as the newest event counts; an address whose newest event is
                    // a disconnect is left out entirely.
                    if (device.Value.IsConnected)
                    {
                        onCallDevices.Add(device.Key);
                    }
                }

                // Populate audio quality for connected devices only
                foreach (var quality in latestLeAudioQuality)
                {
                    // Grades for addresses not on call are dropped, matching the live handler,
                    // which clears LE quality when an address leaves the call.
                    if (onCallDevices.Contains(quality.Key))
                    {
                        leAudioQuality[quality.Key] = quality.Value.Grade;
                    }
                }

                // Both counts are logged after filtering, so they reflect what the first scan will
                // show.
                UIUtils.StaticLogger.logger.SendInfo($"Initialized from history: {onCallDevices.Count} devices on call, {leAudioQuality.Count} with audio quality");
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendError($"Error initializing from history: {ex.Message}");
            }
        }

        /// <summary>
        /// Helper to change colours at runtime to work with HighContrast setting.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="bOn">HighContrast setting.</param>
        private void _helper_HighContrastChanged(object sender, bool bOn)
        {
            // The brushes are updated first, then each existing row is told the new state; rows
            // created later read _isHighContrast when the list is rebuilt.
            setHighContrast(bOn);
            foreach (var item in btcoll)
            {
                item.setHighContrast(_isHighContrast);
            }
        }

        /// <summary>
        /// Changes the colours for high contrast.
        /// </summary>
        /// <param name="isHighContrast">If high contrast or not.</param>
        private void setHighContrast(bool isHighContrast)
        {
            // Recolours in place: the shared SolidColorBrush resources have their Color changed,
            // so every element using them updates without rebinding. Some keys live in Application
            // resources and affect the whole app. On exception the error is logged and
            // _isHighContrast keeps its previous value.
            try
            {
                if (isHighContrast)
                {
                    ((SolidColorBrush)this.Resources["BTButtonBlueBrush"]).Color = SystemColors.ControlColor;
                    ((SolidColorBrush)this.Resources["BTButtonTextBrush"]).Color = SystemColors.ControlTextColor;
                    // Plain Color resources are replaced outright rather than mutated, since a
                    // Color is a value and cannot be changed in place.
                    this.Resources["BTMouseOverBackgroundColor"] = SystemColors.HighlightColor;
                    Application.Current.Resources["BTStaticBackgroundColor"] = SystemColors.ControlColor;
                    Application.Current.Resources["BTBorderBrushColor"] = SystemColors.ControlColor;
                    ((SolidColorBrush)this.Resources["BTLoadingIconBlue"]).Color = SystemColors.ControlColor;
                }
                else
                {
                    ((SolidColorBrush)this.Resources["BTButtonBlueBrush"]).Color = (Color)Application.Current.Resources["BTIntelBlueButton"];
                    ((SolidColorBrush)this.Resources["BTLoadingIconBlue"]).Color = (Color)Application.Current.Resources["SWButtonBlue"];
                    ((SolidColorBrush)this.Resources["BTButtonTextBrush"]).Color = (Color)Application.Current.Resources["BTButtonForeground"];
                    // The "_bckp" keys hold the normal colours, so turning high contrast off
                    // restores them after high-contrast mode overwrote the live keys.
                    this.Resources["BTMouseOverBackgroundColor"] = (Color)Application.Current.Resources["BTBackground"];
                    Application.Current.Resources["BTBorderBrushColor"] = (Color)Application.Current.Resources["BTBorderBrushColor_bckp"];
                    Application.Current.Resources["BTStaticBackgroundColor"] = (Color)Application.Current.Resources["BTStaticBackgroundColor_bckp"];
                }

                // Set only after all resources changed without error, so the rows are told the
                // state that was actually applied.
                _isHighContrast = isHighContrast;
            }
            catch (Exception exc)
            {
                UIUtils.StaticLogger.logger.SendError("PrioControl - exception changing colors for high contrast " + exc.Message);
            }
        }

        private void btnManageDevices_Click(object sender, RoutedEventArgs e)
        {
            // Opens the Bluetooth applet through the shell; the "control" command with
            // bthProps.cpl is resolved by Windows, so no path is needed.
            Process.Start(new ProcessStartInfo("control", "bthProps.cpl") { UseShellExecute = true });
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it and exceptions outside the per-device try
        /// blocks are not seen by the caller. It first lists paired classic devices and matches
        /// each to a registry record by address, then lists paired LE devices, reads their
        /// appearance and battery, and folds each LE entry into a classic entry with the same
        /// ContainerID. Finally it rebuilds btcoll, keeping the selection. dataupdate is the
        /// guarded entry point.
        /// </summary>
        public async void scan_bt_devices()
        {
            // All per-scan lists and the counter are reset, while the per-address dictionaries
            // (battery, quality, appearance, timeouts) persist across scans as caches.
            ClassicBTDevices.Clear();
            LEBTDevices.Clear();

            _number_of_devices = 0;
            setDeviceAddress.Clear();
            globalBTinfoList.Clear();

            //ADDED FOR CLASSIC BT
            DeviceInformationCollection pairedDevicesClassic = await DeviceInformation.FindAllAsync(BluetoothDevice.GetDeviceSelectorFromPairingState(true));

            // Registry records for classic devices, each holding address, container, class,
            // version strings and a driver number; the LE query below uses the same helper with
            // "LE".
            Dictionary<string, (ulong Address, string ContainerID, string DeviceClass, string Version, string VersionStr, int DriverNumber)> ClassicDeviceInfos = UIUtils.RegistryHelper.GetCompleteClassicDeviceInfo("Classic");

            foreach (DeviceInformation device in pairedDevicesClassic)
            {
                            try
                            {
                                var deviceClass = await BluetoothDevice.FromIdAsync(device.Id);
                                if (deviceClass != null)
                                {
                                    // Takes everything after the first hyphen of the device id and
                                    // compares it with the lowercase colon-separated form of each
                                    // registry address; a device with no matching record is
                                    // skipped.
                                    string deviceid = device.Id.Substring(device.Id.IndexOf('-') + 1);
                                    UIUtils.StaticLogger.logger.SendInfo("deviceID: " + deviceid);

                                    (ulong Address, string ContainerID, string DeviceClass, string Version, string VersionStr, int DriverNumber)? ClassicDeviceInfo = null;

                                    foreach (var item in ClassicDeviceInfos)
                                    {
                                        if (deviceid == ConvertAddressToColonSeparatedHex(item.Value.Address))
                                        {
                                            ClassicDeviceInfo = item.Value;
                                            break;
                                        }
                                    }

                                    if (ClassicDeviceInfo != null)
                                    {
                                        var containerStr = ClassicDeviceInfo.Value.Version;
                                        var deviceAddress = ClassicDeviceInfo.Value.Address;
                                        var containerID = ClassicDeviceInfo.Value.ContainerID;

                                        BTItem.BTInfo Info = new BTItem.BTInfo();
                                        Info.Address = deviceAddress;
                                        // Connection state comes from the enum's string name, so
                                        // only the exact "Connected" value counts as connected.
                                        Info.Connected = deviceClass.ConnectionStatus.ToString() == "Connected" ? true : false;

                                        UIUtils.StaticLogger.logger.SendInfo($"classOfDevice: {containerStr}, deviceAddress: {deviceAddress}, containerID: {containerID}, connected: {Info.Connected}");

                                        if (!(setDeviceAddress.Contains(deviceAddress)))
                                        {
                                            // A user name saved under "New_name_<address>_classic"
                                            // overrides the system name; the saved old name is
                                            // kept so it can be shown or restored.
                                            string new_name = UIUtils.ServiceHelper.GetConfigAttributeString("New_name_" + deviceAddress.ToString() + "_classic", "");

                                            if (new_name != "")
                                            {
                                                Info.BTName = new_name;
                                                Info.OldBTName = UIUtils.ServiceHelper.GetConfigAttributeString("Old_name_" + deviceAddress.ToString() + "_classic", "");
                                            }
                                            else
                                            {
                                                Info.BTName = device.Name;
                                                Info.OldBTName = null;
                                            }

                                            Info.classStr = containerStr;
                                            Info.ContainerID = containerID;
                                            Info.DriverNumber = ClassicDeviceInfo.Value.DriverNumber;

                                            Info.type = "classic";
                                            // updateType maps the class string to a device
                                            // category, whose string form is stored for the row.
                                            Info.deviceClass = btItem.updateType(Info.classStr).ToString();

                                            // Battery and quality cached from events are dropped
                                            // for disconnected devices, so a device seen again
                                            // later does not show stale values from before.
                                            if (!(Info.Connected))
                                            {
                                                classicBattery.Remove(Info.Address.ToString());
                                                classicAudioQuality.Remove(Info.Address.ToString());
                                            }

                                            // Classic quality is only kept while the address is in
                                            // onCallDevices; the address keys here are the decimal
                                            // string of the ulong, matching how the event data is
                                            // stored.
                                            if (!(onCallDevices.Contains(Info.Address.ToString())))
                                            {
                                                classicAudioQuality.Remove(Info.Address.ToString());
                                            }

                                            if (classicBattery.ContainsKey(Info.Address.ToString()))
                                            {
                                                Info.Battery = classicBattery[Info.Address.ToString()];
                                            }
                                            if (classicAudioQuality.ContainsKey(Info.Address.ToString()))
                                            {
                                                Info.AudioQuality = classicAudioQuality[Info.Address.ToString()];
                                            }

                            // Entries without a name are dropped and never reach ClassicBTDevices,
                            // which keeps index alignment with globalBTinfoList for the LE merge
                            // below.
                            if (!String.IsNullOrEmpty(Info.BTName))
                            {
                                                globalBTinfoList.Add(Info);
                                                setDeviceAddress.Add(deviceAddress);
                                                ClassicBTDevices.Add(Info.ContainerID);
                                                _number_of_devices++;
                                            }
                                        }
                                        // The BluetoothDevice is disposed once its details are
                                        // copied; everything later reads from Info.
                                        deviceClass?.Dispose();
                                    }
                                }
                            }

                            catch (Exception exc)
                            {
                                UIUtils.StaticLogger.logger.SendError("Exception while detecting BT classic devices: " + exc.Message);
                            }
            }

            // ---------------  LE device listing ---------------

            DeviceInformationCollection pairedDevices = await DeviceInformation.FindAllAsync(BluetoothLEDevice.GetDeviceSelectorFromPairingState(true));

            // LE records use the same tuple shape; for LE, VersionStr replaces Version as the
            // class string unless it equals "0".
            Dictionary<string, (ulong Address, string ContainerID, string DeviceClass, string Version, string VersionStr, int DriverNumber)> LEDeviceInfos = UIUtils.RegistryHelper.GetCompleteClassicDeviceInfo("LE");

            foreach (DeviceInformation device in pairedDevices)
            {
                            try
                            {
                                var deviceClass = await BluetoothLEDevice.FromIdAsync(device.Id);

                               // FromIdAsync can return null for a device that cannot be opened,
                               // in which case it is skipped without logging.
                               if (deviceClass == null)
                                {
                                    continue;
                                }

                                BTItem.BTInfo Info = new BTItem.BTInfo();

                                string deviceid = device.Id.Substring(device.Id.IndexOf('-') + 1);


                                (ulong Address, string ContainerID, string DeviceClass, string Version, string VersionStr, int DriverNumber)? LEDeviceInfo = null;

                                foreach (var item in LEDeviceInfos)
                                {
                                    if (deviceid == ConvertAddressToColonSeparatedHex(item.Value.Address))
                                    {
                                        LEDeviceInfo = item.Value;
                                        break;
                                    }
                                }

                                if (!LEDeviceInfo.HasValue)
                                {
                                    UIUtils.StaticLogger.logger.SendVerbose("No matching LE device found for deviceId: " + deviceid + ", device name: " + device.Name);
                                    continue;
                                }

                                    Info.Address = LEDeviceInfo.Value.Address;
                                    Info.ContainerID = LEDeviceInfo.Value.ContainerID;
                                    Info.Connected = deviceClass.ConnectionStatus.ToString() == "Connected" ? true : false;
                                    Info.DriverNumber = LEDeviceInfo.Value.DriverNumber;
                                    // Example: VersionStr "0" with Version "5.3" gives classStr
                                    // "5.3"; VersionStr "5.2" gives "5.2" whatever Version holds.
                                    Info.classStr = LEDeviceInfo.Value.VersionStr == "0" ? LEDeviceInfo.Value.Version : LEDeviceInfo.Value.VersionStr;

                                var deviceAddress = LEDeviceInfo.Value.Address;
                                var containerID = LEDeviceInfo.Value.ContainerID;

                                UIUtils.StaticLogger.logger.SendInfo($"classOfDevice: {Info.classStr}, deviceAddress: {deviceAddress}, containerID: {containerID}, connected: {Info.Connected}");

                                // LE renames use the "_LE" suffix, so a classic and an LE entry
                                // with the same address keep separate names.
                                string new_name = UIUtils.ServiceHelper.GetConfigAttributeString("New_name_" + deviceAddress.ToString() + "_LE", "");
                                if (new_name != "")
                                {
                                    Info.BTName = new_name;
                                    Info.OldBTName = UIUtils.ServiceHelper.GetConfigAttributeString("Old_name_" + deviceAddress.ToString() + "_LE", "");
                                }
                                else
                                {
                                    Info.BTName = device.Name;
                                    Info.OldBTName = null;
                                }


                                // LE quality is shown only when the device is both connected and
                                // on call; otherwise the cached grade is deleted so it cannot
                                // reappear later.
                                if (!Info.Connected || !(onCallDevices.Contains(Info.Address.ToString())))
                                {
                                    UIUtils.StaticLogger.logger.SendInfo($"Info.connected false for: {Info.Address} and onCallDevices does not have the address");            
                                    leAudioQuality.Remove(Info.Address.ToString());
                                }
                                else if (leAudioQuality.ContainsKey(Info.Address.ToString()))
                                {
                                    Info.AudioQuality = leAudioQuality[Info.Address.ToString()];
                                }

                                Info.type = "LE";
                                Info.deviceClass = btItem.updateType(Info.classStr).ToString();

                                // Appearance is read from the device only once per address and
                                // only while connected; after that the cached value is used even
                                // when disconnected. A device never seen connected has no
                                // appearance.
                                if (Info.Connected && !leAppearance.ContainsKey(Info.Address))
                                {
                                    UIUtils.StaticLogger.logger.SendInfo($"Address: {Info.Address} getting the appearance value.");

                                    Info.LeAppearance = await _helper.GetBluetoothLEAppearanceAsync(deviceClass);
                                    leAppearance[Info.Address] = Info.LeAppearance;
                                }
                                else if (leAppearance.ContainsKey(Info.Address))
                                {
                                    UIUtils.StaticLogger.logger.SendInfo($"Address: {Info.Address} getting the appearance value from saved info");

                                    Info.LeAppearance = leAppearance[Info.Address];
                                }

                                // Finds an entry already in the list with the same container,
                                // usually the classic entry of the same earbud set, so a
                                // disconnected LE side can still fill in its battery.
                                BTItem.BTInfo prevInfo = globalBTinfoList.FirstOrDefault(x => x.ContainerID == Info.ContainerID);

                                // A new address starts at 100 so the first connected scan reads
                                // the battery immediately.
                                if (!timeoutForBatteryLevel.TryGetValue(Info.Address, out int timeout))
                                {
                                    timeoutForBatteryLevel[Info.Address] = 100;
                                }

                                // Battery is refreshed when the LE device or its matching entry is
                                // connected. At 100 or more a fresh read is made and the counter
                                // reset to 0; below that the cached batteryLevel is used and the
                                // counter incremented. Example: read at scan 1 (counter 0), cache
                                // used on scans 2 to 101 (counter reaches 100), fresh read again
                                // at scan 102.
                                if (Info.Connected || (prevInfo != null && prevInfo.Connected))
                                {
                                    if (timeoutForBatteryLevel[Info.Address] >= 100)
                                    {
                                        if (Info.Connected)
                                        {
                                            Info.Battery = await _helper.GetBluetoothBatteryLevelAsync(deviceClass, Info.Address);
                                            batteryLevel[Info.Address] = Info.Battery;
                                            timeoutForBatteryLevel[Info.Address] = 0;
                                        }
                                        else if (prevInfo.Battery == null)
                                        {
                                            prevInfo.Battery = await _helper.GetBluetoothBatteryLevelAsync(deviceClass, Info.Address);
                                            batteryLevel[Info.Address] = prevInfo.Battery;
                                            timeoutForBatteryLevel[Info.Address] = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Below the threshold a read is still made when no cached
                                        // value exists for the address, so a gap in the cache
                                        // never leaves the field empty.
                                        if (Info.Connected)
                                        {
                                            if (!batteryLevel.TryGetValue(Info.Address, out var battery))
                                            {
                                                battery = await _helper.GetBluetoothBatteryLevelAsync(deviceClass, Info.Address);
                                                batteryLevel[Info.Address] = battery;
                                            }
                                            Info.Battery = battery;
                                        }
                                        else if (prevInfo.Battery == null)
                                        {
                                            if (!batteryLevel.TryGetValue(Info.Address, out var battery))
                                            {
                                                battery = await _helper.GetBluetoothBatteryLevelAsync(deviceClass, Info.Address);
                                                batteryLevel[Info.Address] = battery;
                                            }
                                            prevInfo.Battery = battery;
                                        }

                                        timeoutForBatteryLevel[Info.Address]++;
                                    }
                                }
                                else
                                {
                                    // Reset to 100 while neither side is connected, so the first
                                    // scan after reconnecting reads a fresh value.
                                    timeoutForBatteryLevel[Info.Address] = 100;
                                }

                                // Connection state of each LE address from this scan is recorded
                                // by address.
                                _lastConnectstatus[Info.Address] = Info.Connected;

                                // LE entries need both a name and a class string. Each
                                // ClassicBTDevices position equals the same index in
                                // globalBTinfoList, so counter addresses the classic entry
                                // directly. If the LE driver number is no larger than every
                                // classic entry of that container, the entry is marked as the
                                // right bud, otherwise the left. Example: classic driver 5, LE
                                // driver 3 marks right; LE driver 7 marks left.
                                if (!String.IsNullOrEmpty(Info.BTName) && Info.classStr != null)
                                {
                                    int counter = 0;

                                    foreach (var item in ClassicBTDevices)
                                    {
                                        if (item == Info.ContainerID)
                                        {
                                            if (globalBTinfoList.Where(x => x.ContainerID == item && x.type == "classic").All(x => Info.DriverNumber <= x.DriverNumber))
                                            {
                                                globalBTinfoList[counter].RightBud = true;
                                                globalBTinfoList[counter].connected_right = Info.Connected;

                                                // Per-bud battery is filled in only when the classic
                                                // entry has no battery of its own, so the classic
                                                // value takes precedence.
                                                if (globalBTinfoList[counter].ContainerID == item && string.IsNullOrEmpty(globalBTinfoList[counter].Battery))
                                                {
                                                    globalBTinfoList[counter].BatteryRight = Info.Battery;
                                                }

                                            }
                                            else
                                            {
                                                globalBTinfoList[counter].LeftBud = true;
                                                globalBTinfoList[counter].connected_left = Info.Connected;

                                                    if (globalBTinfoList[counter].ContainerID == item && string.IsNullOrEmpty(globalBTinfoList[counter].Battery))
                                                {
                                                    globalBTinfoList[counter].BatteryLeft = Info.Battery;
                                                }
                                            }



                                            // Quality from the LE side fills the entry only if the
                                            // classic side gave none; class string and appearance
                                            // are always taken from LE.
                                            if (globalBTinfoList[counter].AudioQuality == null)
                                            {
                                                globalBTinfoList[counter].AudioQuality = Info.AudioQuality;
                                            }

                                            globalBTinfoList[counter].classStr = Info.classStr;
                                            globalBTinfoList[counter].LeAppearance = Info.LeAppearance;
                                            // Marks this LE entry as merged; it stays in
                                            // globalBTinfoList but the rebuild loop leaves it out
                                            // of btcoll, so the pair appears as one row.
                                            Info.MasterDevice = "LEDevice";

                                        }
                                        counter++;
                                    }

                                    // Every named LE entry is added and counted, merged or not, so
                                    // _number_of_devices may exceed the number of rows shown.
                                    globalBTinfoList.Add(Info);
                                    _number_of_devices++;
                                }
                                    deviceClass?.Dispose();
                            }
                            catch (Exception exc)
                            {
                                UIUtils.StaticLogger.logger.SendError("Exception while detecting LE devices: " + exc.Message);
                            }
            }


                // The selection is captured by address before the rebuild, since new BTItem
                // objects replace the old ones; address 0 means nothing was selected.
                BTItem selectedItem = null;
                ulong selectedItemAddress = 0;
                BTItem restoredItem = null;

                if (BTStaticList.SelectedItem != null)
                {
                    selectedItem = BTStaticList.SelectedItem as BTItem;
                    selectedItemAddress = selectedItem.dev_address;
                }

            UIUtils.StaticLogger.logger.SendInfo($"isEdited: {_isEdited}");
            // When a name edit is in progress the rows are left untouched so the editor is not
            // destroyed; the scan data is then discarded, and _isUpdated is still cleared so the
            // next dataupdate scans again.
            if (!_isEdited)
            {
                    this.BTStaticList.Dispatcher.Invoke(() => {
                        btcoll.Clear();
                        for (int i = 0; i < _number_of_devices; i++)
                        {
                            // Addresses renamed or reset since the last scan are read again from
                            // config with the stored type suffix. A non-empty new name is applied;
                            // an empty one (after removal) restores the saved old name and clears
                            // OldBTName.
                            if (changedNames.ContainsKey(globalBTinfoList[i].Address.ToString()))
                            {

                                string new_name = UIUtils.ServiceHelper.GetConfigAttributeString("New_name_" + globalBTinfoList[i].Address.ToString() + "_" + changedNames[globalBTinfoList[i].Address.ToString()], "");

                                if (new_name != "")
                                {
                                    globalBTinfoList[i].BTName = new_name;
                                    globalBTinfoList[i].OldBTName = UIUtils.ServiceHelper.GetConfigAttributeString("Old_name_" + globalBTinfoList[i].Address.ToString() + "_" + changedNames[globalBTinfoList[i].Address.ToString()], "");
                                }
                                else
                                {
                                    globalBTinfoList[i].BTName = UIUtils.ServiceHelper.GetConfigAttributeString("Old_name_" + globalBTinfoList[i].Address.ToString() + "_" + changedNames[globalBTinfoList[i].Address.ToString()], "");
                                    globalBTinfoList[i].OldBTName = null;
                                }
                            }

                            var item = new BTItem(globalBTinfoList[i], nameEditClicked, nameEdited, nameRemoved, _isHighContrast);

                            // Only entries not merged into a classic row are shown. Each is
                            // inserted after all rows whose name sorts before it, ignoring case,
                            // giving an alphabetical list. Example: rows "Alpha", "Delta" and new
                            // "charlie" give insertAt 1.
                            if (globalBTinfoList[i].MasterDevice != "LEDevice")
                            {
                                int insertAt = btcoll.TakeWhile(x => string.Compare(x.info.BTName, item.info.BTName, StringComparison.InvariantCultureIgnoreCase) < 0).Count();

                                btcoll.Insert(insertAt, item);
                            }

                        }
                        // Cleared once applied; the names are now in globalBTinfoList, and later
                        // scans load them through the usual New_name lookup.
                        changedNames.Clear();

                        if (selectedItemAddress != 0)
                        {
                            // The first rebuilt row with the same device address takes the
                            // selection and is scrolled into view; if the device has gone, nothing
                            // is selected.
                            restoredItem = btcoll.FirstOrDefault(item => item.dev_address == selectedItemAddress);
                        }

                        if (restoredItem != null)
                        {
                            BTStaticList.SelectedItem = restoredItem;
                            BTStaticList.ScrollIntoView(restoredItem);
                        }

                        // The "no devices" message depends on the count of entries, including
                        // merged LE ones, not on btcoll.Count.
                        if (_number_of_devices > 0)
                        {
                            noDevicesInfo.Visibility = Visibility.Hidden;
                            BTStaticList.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            noDevicesInfo.Visibility = Visibility.Visible;
                            BTStaticList.Visibility = Visibility.Hidden;
                        }
                    });
                }

                _isUpdated = false;
        }

        /// <summary>
        /// Refreshes the text colour of every row on the UI thread without rebuilding the list.
        /// </summary>
        public void updateBTList()
        {
            this.BTStaticList.Dispatcher.Invoke(() => {
                foreach (var item in btcoll)
                {
                    item.changeTextColor();
                }
            });
        }

        /// <summary>
        /// Handles live analytics events. Events whose provider and type are not in providerIdPairs
        /// are skipped before their JSON is parsed. Matching events only update classicBattery,
        /// classicAudioQuality, leAudioQuality and onCallDevices; nothing is redrawn here, and the
        /// next scan reads these values. Any exception abandons the rest of the batch and logs one
        /// generic error.
        /// </summary>
        public void AnalyticsDataAccess_UpdatedIntelligenceEvents(Object sender, List<IIntelligenceEvents> e)
        {
            try
            {
                foreach (var intevent in e)
                {
                    int providerId = intevent.ProviderID;
                    int type = intevent.Type;

                    if (!providerIdPairs.TryGetValue(providerId, out List<int> typeList) || !typeList.Contains(type))
                    {
                        continue;
                    }

                    var record = JsonConvert.DeserializeObject<Dictionary<string, string>>(intevent.EAVData);

                    // Providers 154 (type 284) and 156 (type 286) both write classicBattery, from
                    // keys BatteryLevel and BatteryLife, so the later event in a batch wins.
                    if (providerId == 154 && type == 284)
                    {
                        if (record.TryGetValue("BTDeviceAddress", out string deviceAddress) &&
                            record.TryGetValue("BatteryLevel", out string batteryPercent))
                        {
                            if (!classicBattery.ContainsKey(deviceAddress))
                            {
                                classicBattery.Add(deviceAddress, batteryPercent);
                            }
                            else
                            {
                                classicBattery[deviceAddress] = batteryPercent;
                            }
                        }
                    }
                    // Provider 150 uses BTDeviceAddress for types 237/238, which drive classic
                    // quality, and BTAddress for types 241/242, which drive LE quality; each
                    // removal also drops the quality grade for that family.
                    if (providerId == 150 && (type == 237))
                    {
                        if (record.TryGetValue("BTDeviceAddress", out string deviceAddress))
                        {
                            onCallDevices.Add(deviceAddress);
                        }
                    }
                    if (providerId == 153 && type == 287)
                    {
                        if (record.TryGetValue("BTAddress", out string address) &&
                            record.TryGetValue("ClassicLinkQualityGrade", out string linkQuality))
                        {
                            if (!classicAudioQuality.ContainsKey(address))
                            {
                                classicAudioQuality.Add(address, linkQuality);
                            }
                            else
                            {
                                classicAudioQuality[address] = linkQuality;
                            }
                        }
                    }
                    if (providerId == 150 && (type == 238))
                    {
                        if (record.TryGetValue("BTDeviceAddress", out string address))
                        {
                            onCallDevices.Remove(address);
                            if (classicAudioQuality.ContainsKey(address))
                            {
                                classicAudioQuality.Remove(address);
                            }
                        }
                    }
                    if (providerId == 156 && type == 286)
                    {
                        if (record.TryGetValue("BTDeviceAddress", out string deviceAddress) &&
                            record.TryGetValue("BatteryLife", out string batteryPercent))
                        {
                            if (!classicBattery.ContainsKey(deviceAddress))
                            {
                                classicBattery.Add(deviceAddress, batteryPercent);
                            }
                            else
                            {
                                classicBattery[deviceAddress] = batteryPercent;
                            }
                        }
                    }
                    if (providerId == 150 && type == 241)
                    {
                        if (record.TryGetValue("BTAddress", out string address))
                        {
                            onCallDevices.Add(address);
                        }
                    }
                    if (providerId == 153 && type == 288)
                    {
                        if (record.TryGetValue("BTAddress", out string address) &&
                            record.TryGetValue("LeLinkQualityGrade", out string linkQuality))
                        {
                            if (!leAudioQuality.ContainsKey(address))
                            {
                                leAudioQuality.Add(address, linkQuality);
                            }
                            else
                            {
                                leAudioQuality[address] = linkQuality;
                            }
                        }
                    }
                    if (providerId == 150 && type == 242)
                    {
                        if (record.TryGetValue("BTAddress", out string address))
                        {
                            onCallDevices.Remove(address);
                            if (leAudioQuality.ContainsKey(address))
                            {
                                leAudioQuality.Remove(address);
                            }

                        }
                    }
                }
            }
            catch { UIUtils.StaticLogger.logger.SendError("Error - reading the database"); }
        }

        /// <summary>
        /// Entry point for periodic refreshes: a call made while a scan is still running is ignored
        /// rather than queued.
        /// </summary>
        public void dataupdate()
        {
            if (!_isUpdated)
            {
                _isUpdated = true;
                scan_bt_devices();
            }
        }

        /// <summary>
        /// Saves both names under keys ending in the device type ("classic" or "LE"), ends edit
        /// mode and re-sorts the rows by BTName. The address is recorded in changedNames so the
        /// next scan reads the name back from config. If the address is already recorded, the first
        /// type is kept.
        /// </summary>
        private void nameEdited(object sender, string new_name, string old_name, ulong address, string type)
        {
            UIUtils.ServiceHelper.SetConfigAttribute("New_name_" + address.ToString() + "_" + type, new_name);
            UIUtils.ServiceHelper.SetConfigAttribute("Old_name_" + address.ToString() + "_" + type, old_name);
            _isEdited = false;

            this.BTStaticList.Dispatcher.Invoke(() => {
                // Sorting through a list copy and re-adding keeps the same BTItem objects, so only
                // the order changes.
                var sortedList = btcoll.OrderBy(x => x.info.BTName).ToList();
                btcoll.Clear();
                foreach (var item in sortedList)
                {
                    btcoll.Add(item);
                }
            });
            if (!changedNames.ContainsKey(address.ToString()))
            {
                changedNames.Add(address.ToString(), type);
            }
        }

        /// <summary>
        /// Blanks the saved new name while keeping the old one, so the next scan's changedNames
        /// pass restores the old name as the display name.
        /// </summary>
        private void nameRemoved(object sender, ulong address, string type)
        {
            UIUtils.ServiceHelper.SetConfigAttribute("New_name_" + address.ToString() + "_" + type, "");
            _isEdited = false;

            this.BTStaticList.Dispatcher.Invoke(() => {
                var sortedList = btcoll.OrderBy(x => x.info.BTName).ToList();
                btcoll.Clear();
                foreach (var item in sortedList)
                {
                    btcoll.Add(item);
                }
            });
            if (!changedNames.ContainsKey(address.ToString()))
            {
                changedNames.Add(address.ToString(), type);
            }
        }

        /// <summary>
        /// Called by a row when editing starts; with esc true the edit was cancelled and the flag
        /// is cleared instead of set.
        /// </summary>
        private void nameEditClicked(object sender, bool esc = false)
        {
            if (esc)
            {
                _isEdited = false;
                return;
            }
            _isEdited = true;
        }

        /// <summary>
        /// Address string to type suffix of names changed since the last rebuild; emptied after
        /// each rebuild applies them.
        /// </summary>
        Dictionary<string, string> changedNames = new Dictionary<string, string>();
        /// <summary>
        /// Connection state of each LE address as of its last scan.
        /// </summary>
        Dictionary<ulong, bool> _lastConnectstatus = new Dictionary<ulong, bool>();
        /// <summary>
        /// Filter for live events: provider id to the event types handled for it; any pair not
        /// listed is ignored before parsing.
        /// </summary>
        Dictionary<int, List<int>> providerIdPairs = new Dictionary<int, List<int>>
        {
            { 154, new List<int> { 284 } },
            { 150, new List<int> { 237, 238, 241, 242 } },
            { 153, new List<int> { 287, 288 } },
            { 156, new List<int> { 286 } }
        };

        /// <summary>
        /// Battery text per address string, from events; entries are removed when a classic scan
        /// finds the device disconnected.
        /// </summary>
        Dictionary<string, string> classicBattery = new Dictionary<string, string>();
        Dictionary<string, string> classicAudioQuality = new Dictionary<string, string>();
        /// <summary>
        /// LE grade per address string, seeded from history and updated by events; it is cleared
        /// when the device disconnects or leaves the call.
        /// </summary>
        Dictionary<string, string> leAudioQuality = new Dictionary<string, string>();
        /// <summary>
        /// Container ids of classic entries in the order added, aligned index for index with the
        /// start of globalBTinfoList.
        /// </summary>
        List<string> ClassicBTDevices = new List<string>();
        List<string> LEBTDevices = new List<string>();

        /// <summary>
        /// Per-address scan counter for LE battery reads; a fresh read is made at 100 or more.
        /// </summary>
        Dictionary<ulong, int> timeoutForBatteryLevel = new Dictionary<ulong, int>();
        /// <summary>
        /// Last battery read per LE address, used between fresh reads.
        /// </summary>
        Dictionary<ulong, string> batteryLevel = new Dictionary<ulong, string>();
        /// <summary>
        /// Addresses as strings; entries are added and removed by events and seeded from history.
        /// </summary>
        List<string> onCallDevices = new List<string>();
        /// <summary>
        /// Appearance per LE address, read once while connected and kept for the life of the
        /// control.
        /// </summary>
        Dictionary<ulong, string> leAppearance = new Dictionary<ulong, string>();

        /// <summary>
        /// Formats a 48-bit address as six lowercase hex pairs joined by colons. Example:
        /// 0x001A7DDA7113 gives "001a7dda7113", then "00:1a:7d:da:71:13". The "x12" pad keeps
        /// leading zeros so the six two-character slices always exist.
        /// </summary>
        private static string ConvertAddressToColonSeparatedHex(ulong address)
        {
            string hexString = address.ToString("x12");

            return string.Join(":", Enumerable.Range(0, 6).Select(i => hexString.Substring(i * 2, 2)));
        }

        /// <summary>
        /// Rejects any pending container name edits in the Bluetooth list.
        /// </summary>
        public void RejectAllPendingEdits()
        {
            try
            {
                // Runs on the UI thread because rows are visual elements; each row undoes its own
                // text change, then edit mode ends so the next scan may rebuild the list.
                this.BTStaticList.Dispatcher.Invoke(() =>
                {
                    foreach (var item in btcoll)
                    {
                        item.rejectTextChange();
                    }
                    _isEdited = false;
                });
            }
            catch (Exception e)
            {
                // Failures are logged as warnings and the edit flag may stay set.
                UIUtils.StaticLogger.logger.SendWarn("RejectAllPendingEdits exception: " + e.Message);
            }
        }

        /// <summary>
        /// Window.GetWindow returns null when the control is not yet in a window, in which case no
        /// hook is added.
        /// </summary>
        private void BluetoothControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Attach to the top-level window's PreviewMouseDown to catch clicks outside any BTItem
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                // PreviewMouseDown tunnels from the window down, so this handler sees every click
                // before any child handles it.
                window.PreviewMouseDown += HostWindow_PreviewMouseDown;
            }
        }

        /// <summary>
        /// Detaches the same handler so an unloaded control stops receiving clicks from its former
        /// window.
        /// </summary>
        private void BluetoothControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.PreviewMouseDown -= HostWindow_PreviewMouseDown;
            }
        }

        private void HostWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Cheap exit when no edit is pending, since this runs for every click in the window.
            if (!_isEdited)
            {
                return;
            }

            // Check if click was on or inside a BTItem ListViewItem
            DependencyObject source = e.OriginalSource as DependencyObject;
            while (source != null)
            {
                if (source is BTItem)
                {
                    // Click was inside a BTItem
                    return;
                }
                // Walks up the visual tree from the clicked element; reaching a BTItem means the
                // click was in a row and the edit is kept, while reaching the root ends the loop.
                source = VisualTreeHelper.GetParent(source);
            }

            // Click was outside any BTItem — reject all pending edits
            RejectAllPendingEdits();
        }
    }
}
