using System.Windows;
using System.Windows.Controls;

namespace Zalrevia
{
    /// <summary>
    /// The settings tab: the prioritization and usage-data switches. The window that hosts it acts
    /// on the two events.
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        public delegate void X_EnabledChangedHandler(object sender, bool enabled, bool isUserClick);
        public event X_EnabledChangedHandler PrioEnabledChanged;
        public event X_EnabledChangedHandler UsageDetailsEnabledChanged;

        private UIHelper _helper;
        private bool _initDone = false;
        // Set while the code, not the user, changes a box.
        private bool _settingFromCode = false;

        public SettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both switches serve the ICM window and the main window alike, so isICMWindow changes nothing here.
        /// </summary>
        public void setupControl(UIHelper helper, bool isICMWindow)
        {
            _helper = helper;
        }

        public void SetInitDone()
        {
            _initDone = true;
        }

        public void UpdatePrioritization(bool enableBWC)
        {
            _settingFromCode = true;
            ckbxEnablePrio.IsChecked = enableBWC;
            _settingFromCode = false;
        }

        /// <summary>
        /// Follows a prioritization state changed outside the app.
        /// </summary>
        public void dataUpdate()
        {
            if (_helper == null || !_initDone)
                return;
            bool enableBWC = _helper.isBWCEnabled();
            if (ckbxEnablePrio.IsChecked != enableBWC)
                UpdatePrioritization(enableBWC);
        }

        private void CkbxEnablePrio_Changed(object sender, RoutedEventArgs e)
        {
            PrioEnabledChanged?.Invoke(this, ckbxEnablePrio.IsChecked == true, !_settingFromCode);
        }

        private void CkbxEnableUsage_Changed(object sender, RoutedEventArgs e)
        {
            UsageDetailsEnabledChanged?.Invoke(this, ckbxEnableUsage.IsChecked == true, !_settingFromCode);
        }
    }
}
