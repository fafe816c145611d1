/*
 * Lets the user pick automatic bandwidth testing or enter fixed download and upload limits, and
 * saves the choice through the UIHelper passed to the constructor. The constructor loads the
 * current limits and the auto flag, then locks the controls if the config does not allow user
 * changes. The button handler validates the input, writes only what differs from the values loaded
 * at open, and then closes the window. High contrast colors follow the helper's
 * HighContrastChanged event for as long as the window exists.
 */
using System;
using System.Windows;
using UIUtils;
using System.Globalization;
using System.Windows.Media;

namespace Zalrevia
{
    public partial class HelpPage : Window
    {
        /// <summary>
        /// Default limit in megabits per second, applied to both directions whenever the window is
        /// saved with auto bandwidth checked.
        /// </summary>
        private int DEFAULT_BANDWIDTH = 15000;
        /// <summary>
        /// Auto bandwidth state as read when the window opened, so that saving writes the setting
        /// only if the user changed it.
        /// </summary>
        private bool isAutoBWOn;
        /// <summary>
        /// Starts as true to match the unlocked XAML state, so the first check changes the UI only
        /// when the config turns user changes off.
        /// </summary>
        private bool _isUserChangesEnabled = true;

        public HelpPage(UIHelper helper)
        {
            InitializeComponent();
            this.FlowDirection = System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            _helper = helper;

            // The helper reports limits in bits per second and the text boxes show megabits per
            // second with two decimals, so a value of 15 Mbps appears as "15.00".
            Int64 downloadBandwidth, uploadBandwidth;
            _helper.GetBWLimits(out downloadBandwidth, out uploadBandwidth);
            // Subscribing before applying the current state means later high contrast changes are
            // followed as well as the one read now.
            _helper.HighContrastChanged += _helper_HighContrastChanged;
            setHighContrast(_helper.isHighContrast());

            txtboxDown.Text = ServiceHelper.BitsPerSecondToMegaBitsPerSecond(downloadBandwidth).ToString("0.00");
            txtboxUp.Text = ServiceHelper.BitsPerSecondToMegaBitsPerSecond(uploadBandwidth).ToString("0.00");
            isAutoBWOn = _helper.isDynamicBWTestingEnabled();
            ckbxAutoBandwidth.IsChecked = isAutoBWOn;
            handleUserChangesStatus();
        }

        private void handleUserChangesStatus()
        {
            // The config attribute defaults to true when absent, which leaves the controls
            // unlocked.
            bool tmpChangesEnabled = ServiceHelper.GetConfigAttributeBool("EnableUserChanges", true);
            if (tmpChangesEnabled != _isUserChangesEnabled)
            {
                StaticLogger.logger.SendInfo("EnableUserChanges has changed to " + tmpChangesEnabled + ", changing UI accordingly");
                // UI changes go through the dispatcher so they run on the UI thread.
                gridStatusWarning.Dispatcher.Invoke(() =>
                {
                    if (tmpChangesEnabled)
                    {
                        gridStatusWarning.Visibility = Visibility.Collapsed;
                        ckbxAutoBandwidth.IsEnabled = true;
                        txtboxDown.IsEnabled = ckbxAutoBandwidth.IsChecked.GetValueOrDefault();
                        txtboxUp.IsEnabled = ckbxAutoBandwidth.IsChecked.GetValueOrDefault();
                    }
                    else
                    {
                        // Locked mode shows the warning and disables every input, and Button_Click
                        // then closes the window without saving.
                        gridStatusWarning.Visibility = Visibility.Visible;
                        ckbxAutoBandwidth.IsEnabled = false;
                        txtboxDown.IsEnabled = false;
                        txtboxUp.IsEnabled = false;
                    }
                });
                _isUserChangesEnabled = tmpChangesEnabled;
            }
        }

        /// <summary>
        /// Auto mode measures bandwidth itself, so the manual fields are disabled and only a
        /// telemetry event is recorded here; the setting itself is saved in Button_Click.
        /// </summary>
        private void CkbxAutoBandwidth_Checked(object sender, RoutedEventArgs e)
        {
            txtboxDown.IsEnabled = false;
            txtboxUp.IsEnabled = false;

            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(
            (int)ICPSUX.Product.ICPS,
            (int)ICPSUX.ActiveModules.Help,
            (int)ICPSUX.UIFeature.Enable_dynamic_bandwidth);
        }

        private void CkbxAutoBandwidth_Unchecked(object sender, RoutedEventArgs e)
        {
            // Manual fields become editable again only if the config allows user changes.
            txtboxDown.IsEnabled = _isUserChangesEnabled;
            txtboxUp.IsEnabled = _isUserChangesEnabled;

            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(
            (int)ICPSUX.Product.ICPS,
            (int)ICPSUX.ActiveModules.Help,
            (int)ICPSUX.UIFeature.Disable_dynamic_bandwidth);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With changes locked, the button acts as a plain close and nothing is written.
            if (!_isUserChangesEnabled)
            {
                try
                {
                    this.Close();
                }
                catch (Exception ex) {
                    StaticLogger.logger.SendWarn("Exception: " + ex.Message);
                }
                return;
            }

            txtblockError.Visibility = Visibility.Collapsed;
            // True only when the checkbox differs from its state at open, for example opened off
            // and now checked.
            if ((isAutoBWOn && (ckbxAutoBandwidth.IsChecked == false)) || (!isAutoBWOn && (ckbxAutoBandwidth.IsChecked == true)))
                _helper.setDynamicBWTestingEnabled(ckbxAutoBandwidth.IsChecked.GetValueOrDefault());

            if (ckbxAutoBandwidth.IsChecked == false)
            {
                // downlink needs an initial value because the second TryParse runs only if the
                // first one succeeds.
                decimal downlink = 0;
                decimal uplink;

                bool ok = decimal.TryParse(txtboxUp.Text, out uplink);
                if (ok)
                {
                    ok = decimal.TryParse(txtboxDown.Text, out downlink);
                }

                if (ok)
                {
                    try
                    {
                        // The converted values are discarded here; the calls only test that each
                        // input converts, and any exception marks the input invalid.
                        ServiceHelper.MegaBitsPerSecondToBitsPerSecond(uplink);
                        ServiceHelper.MegaBitsPerSecondToBitsPerSecond(downlink);
                    }
                    catch
                    {
                        ok = false;
                    }
                }
                // Values below 1 Mbps are rejected, so "0.5" parses but still shows the error, and
                // returning leaves the window open for correction.
                if (!ok || (uplink < 1) || (downlink < 1))
                {
                    txtblockError.Visibility = Visibility.Visible;
                    return;
                }
                else
                {
                    txtblockError.Visibility = Visibility.Collapsed;
                    _helper.SetBWLimits(ServiceHelper.MegaBitsPerSecondToBitsPerSecond(downlink), ServiceHelper.MegaBitsPerSecondToBitsPerSecond(uplink));
                }

            }
            else
            {
                // In auto mode the manual fields are ignored and both limits are reset to
                // DEFAULT_BANDWIDTH.
                _helper.SetBWLimits(ServiceHelper.MegaBitsPerSecondToBitsPerSecond(DEFAULT_BANDWIDTH), ServiceHelper.MegaBitsPerSecondToBitsPerSecond(DEFAULT_BANDWIDTH));
            }

            // The close telemetry event is recorded only on a successful save, never on a
            // validation error.
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(
            (int)ICPSUX.Product.ICPS,
            (int)ICPSUX.ActiveModules.Help,
            (int)ICPSUX.UIFeature.Close_Help_page);

            try { 
                this.Close();
            }
            catch (Exception ex) {
                StaticLogger.logger.SendWarn("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Changes the colors according to the given High contrast status.
        /// </summary>
        /// <param name="isHighContrast"> If the user HC mode is enabled</param>
        public void setHighContrast(bool isHighContrast)
        {
            // Each named brush in the window resources is changed in place, so controls bound to
            // it pick up the new color without being rebuilt.
            try
            {
                if (isHighContrast == true)
                {
                    ((SolidColorBrush)this.Resources["HPDarkGreenBrush"]).Color = SystemColors.WindowTextColor;
                    ((SolidColorBrush)this.Resources["HPDisabledGreyBrush"]).Color = SystemColors.GrayTextColor;
                    ((SolidColorBrush)this.Resources["HPButtonBlueBrush"]).Color = SystemColors.ControlColor;
                    ((SolidColorBrush)this.Resources["HPButtonTextBrush"]).Color = SystemColors.ControlTextColor;
                    ((SolidColorBrush)this.Resources["HPWarningBackgroundBrush"]).Color = SystemColors.HighlightColor;
                    ((SolidColorBrush)this.Resources["HPWarningForegroundBrush"]).Color = SystemColors.HighlightTextColor;
                }
                else
                {
                    ((SolidColorBrush)this.Resources["HPDarkGreenBrush"]).Color = (Color)Application.Current.Resources["HPDark_Green"];
                    ((SolidColorBrush)this.Resources["HPDisabledGreyBrush"]).Color = (Color)Application.Current.Resources["HPDisabledGrey"];
                    ((SolidColorBrush)this.Resources["HPButtonBlueBrush"]).Color = (Color)Application.Current.Resources["HPIntelBlue"];
                    ((SolidColorBrush)this.Resources["HPButtonTextBrush"]).Color = (Color)Application.Current.Resources["HPWhite"];
                    ((SolidColorBrush)this.Resources["HPWarningBackgroundBrush"]).Color = (Color)Application.Current.Resources["HPWarningBackground"];
                    ((SolidColorBrush)this.Resources["HPWarningForegroundBrush"]).Color = SystemColors.WindowTextColor;
                }
            }
            catch (Exception e)
            {
                // A missing resource key or a failed cast is logged here rather than thrown, so
                // any brushes set before the failure keep their new colors.
                StaticLogger.logger.SendError("HelperPage - exception changing colors for high contrast " + e.Message);
            }
        }

        private void _helper_HighContrastChanged(object sender, bool isHighContrast)
        {
            // Reapplies the whole palette each time the helper raises the event.
            setHighContrast(isHighContrast);
        }
    }
}
