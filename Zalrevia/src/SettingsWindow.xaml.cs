/*
 * Runs the settings dialog. The constructor applies fonts for Chinese cultures and the text
 * direction, follows high-contrast changes from the UIHelper, and loads the current option values
 * into the checkboxes. The three dependent checkboxes are enabled only while ckbxEnableAPSelection
 * is checked and the "EnableUserChanges" config value allows edits. Settings are written back only
 * when the window is closed through Xout_Click. The two reset buttons write defaults immediately.
 * The public isApplyClicked and isResetClicked flags record what happened, for whoever holds the
 * window to read after it closes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Globalization;

using System.Windows.Controls;
using Microsoft.Toolkit.Uwp.Notifications;


using Windows.ApplicationModel;
using Windows.ApplicationModel.Background;
using MibeDor;

namespace Zalrevia
{
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Set only in Xout_Click, and only while user changes are allowed. It is set even when
        /// saving a setting threw.
        /// </summary>
        public bool isApplyClicked = false;
        /// <summary>
        /// Either reset button sets this before doing any work, so it stays true even if the reset
        /// fails partway.
        /// </summary>
        public bool isResetClicked = false;
        
        /// <summary>
        /// Starts true, so the first handleUserChangesStatus call changes the UI only when the
        /// config value reads false. It also decides whether the dependent checkboxes can be
        /// enabled and whether closing saves anything.
        /// </summary>
        private bool _isUserChangesEnabled = true;
        /// <summary>
        /// When true, the option grid is hidden and no option value is loaded.
        /// </summary>
        private bool _isICM = false;

        public SettingsWindow(UIHelper uihelper, bool isICMWindow = false)
        {
            // The font resources below come from the XAML, so they can only be replaced after
            // InitializeComponent has created them.
            InitializeComponent();
            // The compare is case-insensitive, so "ZH-cn" also matches. Both the medium and
            // regular font keys then point at the same Chinese font resource.
            if (String.Compare(CultureInfo.CurrentUICulture.Name, "zh-CN", true) == 0) { 
                Resources["MediumFontFamily"] = Resources["ZHCNFontFamily"];
                Resources["RegularFontFamily"] = Resources["ZHCNFontFamily"];
            }
            if (String.Compare(CultureInfo.CurrentUICulture.Name, "zh-TW", true) == 0)
            {
                Resources["MediumFontFamily"] = Resources["ZHTWFontFamily"];
                Resources["RegularFontFamily"] = Resources["ZHTWFontFamily"];
            }
            
            _helper = uihelper;
         
            // With no helper, the constructor stops here. There is no high-contrast subscription,
            // the checkboxes keep their XAML values and the version label stays unset.
            if (_helper == null)
            {
                return;
            }
            _isICM = isICMWindow;

            // The handler keeps the brushes in step if the system high-contrast state changes
            // while the window is open. The following check applies the state that holds at
            // construction.
            _helper.HighContrastChanged += new UIHelper.HighContrastHandler(Helper_HighContrastChanged);
            if (_helper.isHighContrast())
                setHighContrast(true);

            // This must run before the checkboxes are loaded. If it disables them, the else branch
            // below sets IsEnabled to _isUserChangesEnabled, which is then false, so they stay
            // disabled.
            handleUserChangesStatus();

            FlowDirection = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            if (!_isICM)
            {
                this.ckbxEnableAPSelection.IsChecked = _helper.getKAPSServiceEnabled();
                this.ckbxAutoSwitchAP.IsChecked = _helper.kaps.getAutoConnect();
                // isToastEnabled returns a number, and only the value 1 counts as checked.
                this.ckbxEnableToastBetterAP.IsChecked = UIUtils.ServiceHelper.isToastEnabled() == 1;
                this.ckbxIgnoreVPN.IsChecked = _helper.kaps.getIgnoreVPN();
                // IsChecked is a nullable bool, so both false and null disable the dependents
                // here, whatever the user-change permission is.
                if (this.ckbxEnableAPSelection.IsChecked != true)
                {
                    this.ckbxAutoSwitchAP.IsEnabled = false;
                    this.ckbxEnableToastBetterAP.IsEnabled = false;
                    this.ckbxIgnoreVPN.IsEnabled = false;
                }
                else
                {
                    this.ckbxAutoSwitchAP.IsEnabled = _isUserChangesEnabled;
                    this.ckbxEnableToastBetterAP.IsEnabled = _isUserChangesEnabled;
                    this.ckbxIgnoreVPN.IsEnabled = _isUserChangesEnabled;
                }
            }
            else
            {
                this.gridAPSelection.Visibility = Visibility.Hidden;
            }
            // Shows the running assembly's version as four dotted parts.
            this.lblVersion.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Reads "EnableUserChanges" with a default of true and compares it against the cached
        /// field. The UI is touched only when the value differs. The true branch only hides the
        /// warning; it does not re-enable any control.
        /// </summary>
        void handleUserChangesStatus()
        {
            bool tmpChangesEnabled = UIUtils.ServiceHelper.GetConfigAttributeBool("EnableUserChanges", true);
            if (tmpChangesEnabled != _isUserChangesEnabled)
            {
                UIUtils.StaticLogger.logger.SendInfo("EnableUserChanges has changed to " + tmpChangesEnabled + ", changing UI accordingly");
                // Dispatcher.Invoke runs the changes synchronously on the grid's UI thread. A call
                // from the constructor is already on that thread.
                gridStatusWarning.Dispatcher.Invoke(() => {
                    if (tmpChangesEnabled)
                    {
                        gridStatusWarning.Visibility = Visibility.Hidden;
                    } else
                    {
                        gridStatusWarning.Visibility = Visibility.Visible;
                        ckbxEnableAPSelection.IsEnabled = false;
                        ckbxAutoSwitchAP.IsEnabled = false;
                        ckbxIgnoreVPN.IsEnabled = false;
                        ckbxEnableToastBetterAP.IsEnabled = false;
                        btnResetAll.IsEnabled = false;
                    }
                });

                // Cached after the UI update, so later calls react only to a new change.
                _isUserChangesEnabled = tmpChangesEnabled;
            }
        }

        private void Helper_HighContrastChanged(object sender, bool bOn)
        {
            setHighContrast(bOn);
        }
        /// <summary>
        /// Saves the four checkbox values only when user changes are allowed and the window is not
        /// in ICM mode. GetValueOrDefault turns an indeterminate (null) box into false. The setters
        /// run in order, and an exception in one skips the ones after it before being logged.
        /// </summary>
        private void Xout_Click(object sender, RoutedEventArgs e)
        {
            if (_isUserChangesEnabled)
            {
                if (!_isICM)
                {
                    try
                    {
                        _helper.setKAPSServiceEnabled(ckbxEnableAPSelection.IsChecked.GetValueOrDefault());
                        _helper.kaps.setIgnoreVPN(ckbxIgnoreVPN.IsChecked.GetValueOrDefault());
                        _helper.kaps.setAutoConnect(ckbxAutoSwitchAP.IsChecked.GetValueOrDefault());
                        UIUtils.ServiceHelper.SetToastEnabled(ckbxEnableToastBetterAP.IsChecked.GetValueOrDefault());
                    }
                    catch (Exception ex)
                    {
                        UIUtils.StaticLogger.logger.SendError("Exception saving settings - " + ex.Message);
                    }
                }
                // Outside the try, so this flag is set even when a setter threw.
                isApplyClicked = true;
            }
            // The telemetry call runs whether or not anything was saved.
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(5, 3, 97);
            try
            {
                // An exception from Close is logged as a warning instead of escaping the click
                // handler.
                this.Close();
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Clears the "HiddenRecs" config value to an empty string. It then shows a modal
        /// 150-by-250 confirmation. ShowDialog blocks, so the telemetry call runs only after the
        /// popup is dismissed. A failure at any step is logged and skips the rest.
        /// </summary>
        private void BtnRecReset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isResetClicked = true;
                UIUtils.ServiceHelper.SetConfigAttribute("HiddenRecs", "");
                PopUpWindow messageWindow = new PopUpWindow(Strings.StringDB.resetSuccessful, this)
                {
                    Height = 150,
                    Width = 250,
                };
                messageWindow.ShowDialog();
                ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(5, 3, 39);
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }
        }

        private void BtnResetAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isResetClicked = true;
                // Order matters. The helper defaults are restored and the service is enabled
                // before the kaps defaults, and only then are the stored values read back into the
                // checkboxes.
                _helper.ResetDefaultSettings();
                _helper.setKAPSServiceEnabled(true);
                _helper.kaps.ResetServiceDefaults();
                // Setting IsChecked to a new value raises that checkbox's Checked or Unchecked
                // event, so the handlers below also fire during a reset.
                this.ckbxAutoSwitchAP.IsChecked = _helper.kaps.getAutoConnect();
                this.ckbxEnableToastBetterAP.IsChecked = UIUtils.ServiceHelper.isToastEnabled() == 1;
                this.ckbxIgnoreVPN.IsChecked = _helper.kaps.getIgnoreVPN();
                // Set last. Its Checked or Unchecked handler then sets the enabled state of the
                // three boxes loaded just above.
                this.ckbxEnableAPSelection.IsChecked = _helper.kaps.isKAPSEnabled();

                PopUpWindow messageWindow = new PopUpWindow(Strings.StringDB.resetSuccessful, this)
                {
                    Height = 150,
                    Width = 250,
                };
                messageWindow.ShowDialog();
                ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(5, 3, 38);
            }
            catch (Exception ex)
            {
                UIUtils.StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Enables the dependent boxes only if user changes are allowed. With changes locked,
        /// checking this box leaves them disabled.
        /// </summary>
        private void CkbxEnableAPSelection_Checked(object sender, RoutedEventArgs e)
        {
            this.ckbxAutoSwitchAP.IsEnabled = _isUserChangesEnabled;
            this.ckbxEnableToastBetterAP.IsEnabled = _isUserChangesEnabled;
            this.ckbxIgnoreVPN.IsEnabled = _isUserChangesEnabled;
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(5, 7, 36);
        }
        /// <summary>
        /// Disables the dependents unconditionally, whatever the permission.
        /// </summary>
        private void CkbxEnableAPSelection_Unchecked(object sender, RoutedEventArgs e)
        {
            this.ckbxAutoSwitchAP.IsEnabled = false;
            this.ckbxEnableToastBetterAP.IsEnabled = false;
            this.ckbxIgnoreVPN.IsEnabled = false;
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(5, 7, 37);
        }

        /// <summary>
        /// Changes the Color of existing brushes in the window's resources in place, so every
        /// element using those brushes repaints without being re-bound. Each key must hold an
        /// unfrozen SolidColorBrush. A missing key makes the cast yield null, and the Color
        /// assignment then throws.
        /// </summary>
        public void setHighContrast(bool isHighContrast)
        {
            // High contrast maps each brush to a system color. Otherwise, each brush is restored
            // from an application-level Color resource, except the warning foreground, which takes
            // the system window-text color in that mode too.
            if (isHighContrast)
            { 
                ((SolidColorBrush)Resources["SWButtonBlueBrush"]).Color = SystemColors.ControlColor;
                ((SolidColorBrush)Resources["SWButtonTextBrush"]).Color = SystemColors.ControlTextColor;
                ((SolidColorBrush)Resources["SWAll94sGreyIconBrush"]).Color = SystemColors.GrayTextColor;
                ((SolidColorBrush)Resources["SWDarkGreenBrush"]).Color = SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["SWDisabledGreyBrush"]).Color = SystemColors.GrayTextColor;
                ((SolidColorBrush)Resources["SWBlackBrush"]).Color = SystemColors.ControlTextColor;
                ((SolidColorBrush)Resources["SWWarningBackgroundBrush"]).Color = SystemColors.HighlightColor;
                ((SolidColorBrush)Resources["SWWarningForegroundBrush"]).Color = SystemColors.HighlightTextColor;
            }
            else
            {
                ((SolidColorBrush)Resources["SWButtonBlueBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["SWIntelBlue"];
                ((SolidColorBrush)Resources["SWButtonTextBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["SWWhite"];
                ((SolidColorBrush)Resources["SWAll94sGreyIconBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["SWAll94sGrey"];
                ((SolidColorBrush)Resources["SWDarkGreenBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["SWDark_Green"];
                ((SolidColorBrush)Resources["SWDisabledGreyBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["SWDisabledGrey"];
                ((SolidColorBrush)Resources["SWBlackBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["SWBlack"];
                ((SolidColorBrush)Resources["SWWarningBackgroundBrush"]).Color = (System.Windows.Media.Color)Application.Current.Resources["SWWarningBackground"];
                ((SolidColorBrush)Resources["SWWarningForegroundBrush"]).Color = SystemColors.WindowTextColor;
            }
        }

        /// <summary>
        /// These six handlers only send telemetry, with a different code for each box and state.
        /// The values themselves are saved on close in Xout_Click.
        /// </summary>
        private void CkbxEnableToastBetterAP_Checked(object sender, RoutedEventArgs e)
        {
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(5, 7, 40);
        }

        private void CkbxEnableToastBetterAP_Unchecked(object sender, RoutedEventArgs e)
        {
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(5, 7, 41);
        }

        private void CkbxAutoSwitchAP_Checked(object sender, RoutedEventArgs e)
        {
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(5, 7, 42);
        }

        private void CkbxAutoSwitchAP_Unchecked(object sender, RoutedEventArgs e)
        {
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(5, 7, 43);
        }

        private void CkbxIgnoreVPN_Checked(object sender, RoutedEventArgs e)
        {
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(5, 7, 44);
        }

        private void CkbxIgnoreVPN_Unchecked(object sender, RoutedEventArgs e)
        {
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(5, 7, 45);
        }
    }
}
