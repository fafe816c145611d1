using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;
using UIUtils;

namespace Zalrevia
{
    /// <summary>
    /// The declarations UIHelper.cs uses but does not hold: the fields of the older copies
    /// UIHelper.2.cs and UIHelper.3.cs (both kept out of the build), and the theme-change handler
    /// it subscribes, after UIHelper.2.cs's WindowsUIModeChanged.
    /// </summary>
    public partial class UIHelper
    {
        /// <summary>
        /// Raised when Windows changes its app colour mode while the saved skin follows the system.
        /// </summary>
        public event Action UIThemeAutoChanged;

        public KAPSHelper kaps;
        public bool currentlyAttemptingConnect = false;
        public bool bWiredConnected = false;
        public bool bWirelessConnected = false;
        public bool bIsIdle = false;

        private string _prevSuggestion = null;
        private string _prev_DIFF_SSID_Gateway = "";
        private bool _isHighContrast = false;
        private int _nEnableShowBSSID = -1;
        private AlririoLightEffect _alririoLightEffect;
        private List<string> _hiddenAPPopupBSSIDs;
        private NotificationInfo _noRecs;
        private bool _previousconnected = false;
        private bool _cancelThreadRequested = false;
        private Thread _listenerThread;
        private EventWaitHandle QuitHandle;

        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Only a skin that follows Windows changes with it; the colour mode is a General change.
            if (e.Category == UserPreferenceCategory.General && GetUISkinConfigAttribute((int)UIColorTheme.SystemColors) == (int)UIColorTheme.SystemColors)
            {
                UIThemeAutoChanged?.Invoke();
            }
        }
    }
}
