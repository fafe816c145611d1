using UIUtils;

namespace Zalrevia
{
    // The fields that these partial classes assign and read but that no part of them declares.

    partial class APTable { private UIHelper _helper; }
    partial class StaticTable { private UIHelper _helper; }
    partial class ConnectionManager { private UIHelper _helper; }
    partial class HelpPage { private UIHelper _helper; }
    partial class HelpTextControl { private UIHelper _helper; }
    partial class RecControl { private UIHelper _helper; }
    partial class RecItem { private UIHelper _helper; }
    partial class RecTable { private UIHelper _helper; }
    partial class SettingsWindow { private UIHelper _helper; }
    partial class UsageDetails { private UIHelper _helper; }
    partial class UsageHelper { private UIHelper _helper; }
    partial class VerticalBar { private UIHelper _helper; }
    partial class BluetoothControl { private UIHelper _helper; }
    partial class ICMWindow { private UIHelper _helper; }

    partial class PrioritizationControl
    {
        public delegate void PrioModeChangedHandler(object sender, ServiceHelper.ModeID mode);

        private UIHelper _helper;
        /// <summary>The mode last activated on this control; ICMWindow re-activates it when usage data is enabled.</summary>
        internal ServiceHelper.ModeID _currentMode;
    }

    static partial class ToastHelper
    {
        /// <summary>The helper of the window that set up the toasts; the toast buttons act through it.</summary>
        internal static UIHelper helper;
    }

    partial class AppData
    {
        public ServiceHelper.CategoryID categoryID;
    }
}
