/*
 * A WPF row control that shows one network or interface: its name, band, generation icon, profile
 * and security icons, and a score bar with a number. The constructor fills the row from an APInfo
 * through updateStats, which stores the data and then calls updateType. The owner later calls
 * NormalizeScore with the highest raw score in the list to turn raw_score into the shown score.
 * The owner may also mark the row as a group parent or child, which changes how the band label and
 * check icons appear. Rows report connect requests and expand/collapse toggles back through two
 * events, and passing null info makes the row a header.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using UIUtils;
using System.Globalization;
using System.Threading;
using Zalrevia.Strings;

namespace Zalrevia
{
    public partial class APItem : UserControl
    {
        /// <summary>
        /// Set by updateStats; setAsChild, updateType, ToString and the click handlers read it, so
        /// they need a row built from non-null info.
        /// </summary>
        public APInfo data;
        /// <summary>
        /// These group flags decide in updateStats whether the band label is rewritten: the label
        /// is only refreshed for ungrouped rows, children, or the current parent.
        /// </summary>
        public bool isPartOfGroup = false;
        public bool isChild = false;
        public bool isParent = false;
        private bool _isCurrentParent = false;
        /// <summary>
        /// Unscaled score from APInfo.dscore, or 0 for a hidden network; NormalizeScore scales it
        /// for display.
        /// </summary>
        private double raw_score;
        public bool bCollapsed = false;
        private bool isInterface;
        public bool isHeader;
        public bool isHiddenNetwork = false;
        /// <summary>
        /// Stored at the end of the constructor and read only by setAsChild, which the owner calls
        /// after construction.
        /// </summary>
        private bool _bShowBSSID = false;
        public ObservableCollection<APItem> childList = new ObservableCollection<APItem>();
        /// <summary>
        /// Starts true, so the first arrow click expands the group and tells listeners toCollapse =
        /// false.
        /// </summary>
        public bool bChildCollapsed = true;
        /// <summary>
        /// Localized generation name chosen by updateType and inserted as %3 in ToString.
        /// </summary>
        private string typeStr = "";
        private bool _isHotspotSSID = false;
        public bool IsHotspotSSID { get { return _isHotspotSSID; } }
        private bool _isHotspotDisabledItem = false;

        public event ConnectClicked connectClickedEvent;
        public event CollapseChange collapseChangedEvent;

        public delegate void ConnectClicked(object sender, APInfo apData);
        public delegate void CollapseChange(object sender, APInfo apData, bool toCollapse);

        /// <summary>
        /// Passing null info makes this a header row with no handlers attached.
        /// </summary>
        public APItem() : this(null, null, null)
        {
        }

        public APItem(APInfo info, ConnectClicked clickedhandler, CollapseChange collapseChangehandler, bool IsInterface = false, bool isHighContrast = false, bool bShowBSSID = false, bool isHSDisabledItem = false)
        {
            InitializeComponent();

            _isHotspotDisabledItem = isHSDisabledItem;

            if (info == null)
            {
                setAsHeader();
            }
            else
            {
                gridHeader.Visibility = Visibility.Hidden;
                gridNormal.Visibility = Visibility.Visible;
                // The row is marked hidden before the first updateStats call, so the label shows
                // the hidden-network text and a zero score from the start.
                if (info.SSID == "")
                {
                    isHiddenNetwork = true;
                }
                // isInterface is assigned only after this call, so this first pass sets icons
                // through the non-interface branch; interface icons appear on a later updateStats
                // call.
                updateStats(info);
                connectClickedEvent += clickedhandler;
                collapseChangedEvent += collapseChangehandler;
            }
            isInterface = IsInterface;
            if (isInterface)
            {
                btnConnect.IsEnabled = false;
                lblBand.Text = "";
                lblBand.Visibility = Visibility.Collapsed;
            }
            if (isHighContrast)
            {
                setHighContrast(isHighContrast);
            }
            _bShowBSSID = bShowBSSID;
        }

        /// <summary>
        /// Recolours the row's own brush resources in place, so every element bound to those
        /// brushes changes at once. With high contrast on, they take system colours; with it off,
        /// they take the app's palette.
        /// </summary>
        public void setHighContrast(bool isHighContrast)
        {
            // The row's score bar follows the same contrast change.
            score_bar._helper_HighContrastChanged(this, isHighContrast);
            // If any lookup or cast throws, the exception is logged and the remaining brush
            // changes and the score repaint are skipped.
            try
            {
                if (isHighContrast)
                {
                    ((SolidColorBrush)(Resources["APDarkGreyBrush"])).Color = SystemColors.WindowTextColor;
                    ((SolidColorBrush)(Resources["APBlueBrush"])).Color = SystemColors.WindowTextColor;
                    ((SolidColorBrush)(Resources["APGreenBrush"])).Color = SystemColors.ControlLightColor;
                    ((SolidColorBrush)(Resources["APGreyBrush"])).Color = SystemColors.GrayTextColor;
                    ((SolidColorBrush)(Resources["APNumbersBrush"])).Color = SystemColors.WindowColor;
                    ((SolidColorBrush)(Resources["APBlackEthernetBrush"])).Color = SystemColors.WindowTextColor;
                }
                else
                {
                    ((SolidColorBrush)(Resources["APDarkGreyBrush"])).Color = (Color)Application.Current.Resources["APAlmostBlack"];
                    ((SolidColorBrush)(Resources["APBlueBrush"])).Color = (Color)Application.Current.Resources["APBlue"];
                    ((SolidColorBrush)(Resources["APGreenBrush"])).Color = (Color)Application.Current.Resources["APGreen"];
                    ((SolidColorBrush)(Resources["APGreyBrush"])).Color = (Color)Application.Current.Resources["APGrey"];
                    ((SolidColorBrush)(Resources["APNumbersBrush"])).Color = (Color)Application.Current.Resources["APNumbers"];
                    ((SolidColorBrush)(Resources["APBlackEthernetBrush"])).Color = (Color)Application.Current.Resources["APAlmostBlack"];
                }
                // The -1 sentinel makes setScore reuse the score already held by score_bar, so the
                // bar and number are redrawn in the new colours without rescaling.
                setScore(-1);
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("APItem - exception changing colors for high contrast " + e.Message);
            }
        }

        /// <summary>
        /// Builds a description by filling %1 to %7 in a localized template. Networks use all seven
        /// placeholders, while interfaces use only name, score and type. The score is read from the
        /// displayed label, so it reflects the last setScore call.
        /// </summary>
        public override string ToString()
        {
            string toRet = "";

            if (isInterface == false)
            {
                toRet = StringDB.APItemAccessStr;
                toRet = toRet.Replace("%1", data.SSID);
                toRet = toRet.Replace("%2", ((Label)lblScore).Content.ToString());
                toRet = toRet.Replace("%3", typeStr);
                toRet = toRet.Replace("%4", data.isCurrent.ToString());
                toRet = toRet.Replace("%5", data.band);
                toRet = toRet.Replace("%6", icoSecure.IsVisible.ToString());
                toRet = toRet.Replace("%7", icoAuth.IsVisible.ToString());
            }
            else
            {
                toRet = StringDB.InterfaceItemAccessStr;
                toRet = toRet.Replace("%1", data.SSID);
                toRet = toRet.Replace("%2", ((Label)lblScore).Content.ToString());
                toRet = toRet.Replace("%3", typeStr);
            }

            return toRet;
        }

        /// <summary>
        /// A null argument leaves the row unchanged.
        /// </summary>
        internal void updateStats(APInfo ap)
        {
            if (ap == null)
            {
                return;
            }

            data = ap;
            // A hidden network always scores 0 and shows the localized hidden-network text with no
            // band.
            if (isHiddenNetwork)
            {
                raw_score = 0;
                lblSSID.Text = StringDB.HiddenNetwork;
                lblBand.Text = "";
                lblBand.Visibility = Visibility.Collapsed;
            }
            else
            {
                lblSSID.Text = ap.SSID;
                raw_score = ap.dscore;
                if (isPartOfGroup == false
                        || isChild == true
                        || _isCurrentParent == true)
                {
                    // An empty band keeps whatever text the label already had.
                    if (ap.band != "")
                    {
                        // A band list with a comma, for example "2.4,5", is shown as a single MLD
                        // label instead of a number.
                        if (ap.band.Contains(','))
                        {
                            // multi link device
                            lblBand.Text = StringDB.BandMLD;
                        }
                        else
                        {
                            try
                            {
                                // The band is parsed with invariant rules and shown in the user's
                                // culture, so "2.4" becomes "2,4" under a comma-decimal culture.
                                // If it does not parse, the label is hidden.
                                lblBand.Text = Convert.ToDouble(ap.band, CultureInfo.InvariantCulture).ToString(Thread.CurrentThread.CurrentCulture);
                            }
                            catch (Exception e)
                            {
                                lblBand.Text = "";
                                lblBand.Visibility = Visibility.Collapsed;
                                StaticLogger.logger.SendError("Exception parsing band to double [" + ap.band + "] " + e.Message);
                            }
                        }
                    }
                }
            }
            // data is assigned above before this call, which matters because the "ax" branch of
            // updateType reads data.band.
            updateType(ap.classStr);

            if (isInterface == true)
            {
                btnConnect.IsChecked = true;
                icoChecked.Visibility = Visibility.Visible;
                icoUnchecked.Visibility = Visibility.Collapsed;
                icoAuth.Visibility = Visibility.Hidden;
                icoSecure.Visibility = Visibility.Hidden;
            }
            else
            {
                // Child rows cannot be clicked and never show the unchecked icon; they show the
                // check only when they are the current network.
                if (isChild == true)
                {
                    btnConnect.IsEnabled = false;
                    icoUnchecked.Visibility = Visibility.Collapsed;
                    icoChecked.Visibility = (ap.isCurrent == true) ? Visibility.Visible : Visibility.Collapsed;
                }
                else
                {
                    icoChecked.Visibility = (ap.isCurrent == true) ? Visibility.Visible : Visibility.Collapsed;
                    icoUnchecked.Visibility = (ap.isCurrent == true) ? Visibility.Collapsed : Visibility.Visible;

                    btnConnect.IsChecked = (ap.isCurrent == true) ? true : false;
                }
                icoAuth.Visibility = (ap.hasProfile == true) ? Visibility.Visible : Visibility.Hidden;
                // The secure icon is shown for any security value other than "1".
                icoSecure.Visibility = (ap.security != "1") ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Marks this parent as holding the current network. The band label is shown only then, and
        /// BtnConnect_Click ignores clicks on it.
        /// </summary>
        public void setAsCurrentParent(bool isCurrentParent)
        {
            _isCurrentParent = isCurrentParent;

            icoChecked.Visibility = isCurrentParent ? Visibility.Visible : Visibility.Collapsed;
            icoUnchecked.Visibility = isCurrentParent ? Visibility.Collapsed : Visibility.Visible;
            lblBand.Visibility = isCurrentParent ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// All type icons are hidden first so exactly one is visible afterward. The checks run in a
        /// fixed order and the first substring that matches wins: "be", then "ax", "ac", "6",
        /// "243"/"244", and finally the Wi-Fi 4 default. For example, class "ax" with band "6"
        /// gives Wi-Fi 6E, and with band "5" it gives Wi-Fi 6.
        /// </summary>
        public void updateType(string type)
        {
            imgType4.Visibility = Visibility.Collapsed;
            imgType5.Visibility = Visibility.Collapsed;
            imgType6.Visibility = Visibility.Collapsed;
            imgType6e.Visibility = Visibility.Collapsed;
            imgType7.Visibility = Visibility.Collapsed;
            imgTypeEthernet.Visibility = Visibility.Collapsed;
            imgTypeWWAN.Visibility = Visibility.Collapsed;
            imgTypeHotspot.Visibility = Visibility.Collapsed;

            if (type.Contains("be"))
            {
                imgType7.Visibility = Visibility.Visible;
                typeStr = StringDB.wifi7;
            }
            else if (type.Contains("ax"))
            {
                // Any band string containing "6" counts, including a list such as "2.4,6".
                if (data.band.Contains("6"))
                {
                    imgType6e.Visibility = Visibility.Visible;
                    typeStr = StringDB.wifi6e;
                }
                else
                {
                    imgType6.Visibility = Visibility.Visible;
                    typeStr = StringDB.wifi6;
                }
            }
            else if (type.Contains("ac"))
            {
                imgType5.Visibility = Visibility.Visible;
                typeStr = StringDB.wifi5;
            }
            else if (type.Contains("6"))
            {
                imgTypeEthernet.Visibility = Visibility.Visible;
                typeStr = StringDB.Ethernet;
            }
            else if(type.Contains("243") || type.Contains("244"))
            {
                imgTypeWWAN.Visibility = Visibility.Visible;
                typeStr = StringDB.Cellular;
            }
            else
            {
                imgType4.Visibility = Visibility.Visible;
                typeStr = StringDB.wifi4;
            }
        }

        public void setAsHeader()
        {
            isHeader = true;
        }

        /// <summary>
        /// Hides or shows the whole row and records the state in bCollapsed.
        /// </summary>
        public void CollapseAP(bool bNeedToCollapse)
        {
            this.Visibility = (bNeedToCollapse == true) ? Visibility.Collapsed : Visibility.Visible;
            bCollapsed = bNeedToCollapse;
        }

        /// <summary>
        /// With normalization off, raw_score is shown unchanged. A raw_score of exactly -1 would
        /// then be read as setScore's sentinel.
        /// </summary>
        internal void NormalizeScore(double highest_score, bool toNormalize, bool usingDriverScores)
        {
            if (toNormalize == true)
            {
                double score = 0;

                if (usingDriverScores == true)
                {
                    score = getDriverScore(raw_score, highest_score);
                }
                else
                {
                    // Without driver scores the divisor is at least 66. For example, raw 33 with
                    // highest 50 gives 33/66*100 = 50, and raw 33 with highest 132 gives 25.
                    score = ((raw_score / Math.Max(66, highest_score)) * 100);
                }
                
                // Only the top is clamped; the last driver-score band can exceed 100 when
                // raw_score is above highest_score.
                if (score > 100)
                {
                    score = 100;
                }

                setScore(score);
            }
            else
            {
                setScore(raw_score);
            }
        }

        /// <summary>
        /// Maps the raw value piecewise into 0–100. Below 20000 it scales to 0–40 (10000 gives 20).
        /// Below 200000 the result is raw/200000*30+40 (100000 gives 55). Below 1000000 it is
        /// raw/1000000*25+70 (500000 gives 82.5). Below 2000000 it is raw/2000000*5+95 (1500000
        /// gives 98.75). Higher values are scaled against highest_score.
        /// </summary>
        private double getDriverScore(double raw_score, double highest_score)
        {
            string log = "DRIVER SCORE - raw = " + raw_score.ToString() + " highest = " + highest_score.ToString() + " ";
            double score = 0;
            if (raw_score < 20000)
            {
                // 0 > x >= 20,000
                score = ((raw_score / 20000) * 40);
                log += "(raw_score / 20000) * 40";
            }
            else if (raw_score < 200000)
            {
                // 20,000 > x >= 200,000
                score = ((raw_score / 200000) * 30) + 40;
                log += "((raw_score / 200000) * 30) + 40";
            }
            else if (raw_score < 1000000)
            {
                // 200,000 > x >= 1,000,000
                score = ((raw_score / 1000000) * 25) + 70;
                log += "((raw_score / 1000000) * 25) + 70";
            }
            else if (raw_score < 2000000)
            {
                // 1,000,000 > x >= 2,000,000
                score = ((raw_score / 2000000) * 5) + 95;
                log += "((raw_score / 2000000) * 5) + 95";
            }
            else
            {
                // highest_score is used only in this branch, so it sets the scale only for very
                // large raw values.
                score = ((raw_score / highest_score) * 5) + 95;
                log += "((raw_score / highest_score) * 5) + 95";
            }
            log += " = [" + score.ToString() + "]";
            return score;
        }

        /// <summary>
        /// The default -1 means "reuse the score stored in score_bar"; any other value is stored
        /// there first, so later repaints can recover it.
        /// </summary>
        private void setScore(double score = -1)
        {
            if (score == -1)
            {
                score = score_bar.getLocalScore();
            }
            else
            {
                score_bar.setLocalScore(score);
            }
            
            score_bar.SetScore(score);
            // The number is truncated, not rounded: 82.5 is shown as 82.
            lblScore.Content = (int)score;

            // Scores below 3 show the number in the unselected foreground colour.
            if (score < 3)
            {
                ((SolidColorBrush)(Resources["APScoreBrush"])).Color = (Color)(Application.Current.Resources["HTForeground_UnSelected"]);
            }
            else
            {
                ((SolidColorBrush)(Resources["APScoreBrush"])).Color = (Color)(Application.Current.Resources["APNumbers"]);
            }

            // Bar colour thresholds: 70 and above is green, 40 to 69.x is yellow, and lower is
            // orange.
            if (score >= 70)
            {
                score_bar.SetForeground(Application.Current.Resources["Good_GreenBrush"] as SolidColorBrush);
            }
            else if (score >= 40)
            {
                score_bar.SetForeground(Application.Current.Resources["Fair_YellowBrush"] as SolidColorBrush);
            }
            else
            {
                score_bar.SetForeground(Application.Current.Resources["Poor_OrangeBrush"] as SolidColorBrush);
            }

            ((SolidColorBrush)(Application.Current.Resources["GrayBackgroundBar"])).Color = (Color)(Application.Current.Resources["GrayBackgroundBarColor"]);
            // GrayBackgroundBar lives in application resources, so the colour reset above applies
            // to every row's bar background, not just this one.
            string key = "GrayBackgroundBar";
            SolidColorBrush background = Application.Current.Resources[key] as SolidColorBrush;
            score_bar.SetBackground(background);
        }

        /// <summary>
        /// A parent hides its band label and shows the expand arrow; unsetAsParent reverses both
        /// flags and both visibilities.
        /// </summary>
        public void setAsParent()
        {
            lblBand.Visibility = Visibility.Collapsed;
            btnSSIDArrow.Visibility = Visibility.Visible;
            isPartOfGroup = true;
            isParent = true;
        }

        public void unsetAsParent()
        {
            lblBand.Visibility = Visibility.Visible;
            btnSSIDArrow.Visibility = Visibility.Collapsed;
            isPartOfGroup = false;
            isParent = false;
        }

        /// <summary>
        /// Indents the row under its parent and turns off the connect button. When BSSIDs are
        /// enabled, "aa-bb-cc-dd-ee-ff" is shown as "MAC: AA:BB:CC:DD:EE:FF".
        /// </summary>
        public void setAsChild()
        {
            btnConnect.Margin = new Thickness(20, 0, 0, 0);
            panelSSID.Margin = new Thickness(20, 0, 0, 0);
            if (_bShowBSSID == true)
            {
                lblMAC.Text = "MAC: " + data.BSSID.Replace('-', ':').ToUpper();
            }
            lblMAC.Visibility = _bShowBSSID ? Visibility.Visible : Visibility.Collapsed;
            isPartOfGroup = true;
            isChild = true;
            btnConnect.IsEnabled = false;
            icoUnchecked.Visibility = Visibility.Collapsed;
            icoChecked.Visibility = (data.isCurrent == true) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Only sets the flag read through IsHotspotSSID; a log entry is written only when it is
        /// set to true.
        /// </summary>
        public void SetAsHotspotSSID(bool isHotspot)
        {
            _isHotspotSSID = isHotspot;
            if (_isHotspotSSID == true)
            {
                StaticLogger.logger.SendInfo("Found active hotspot network");
            }
        }

        /******************************** EVENT HANDLERS **************************************/
        private void BtnSSIDArrow_Click(object sender, RoutedEventArgs e)
        {
            // The automation name describes the action the next click will take, so a collapsed
            // group reads "expand".
            bChildCollapsed = !bChildCollapsed;
            if (bChildCollapsed == true)
            {
                AutomationProperties.SetName(btnSSIDArrow, StringDB.ExpandOnly);
            }
            else
            {
                AutomationProperties.SetName(btnSSIDArrow, StringDB.CollapseOnly);
            }
            // Listeners get the new state, where true means the children should now be hidden.
            this.collapseChangedEvent?.Invoke(this, this.data, this.bChildCollapsed);
        }

        private void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            // Clicks on the parent that holds the current network are ignored, and no row raises a
            // connect request for a network that is already current.
            if ((isParent == false) || (_isCurrentParent == false))
            {
                if (!data.isCurrent)
                {
                    this.connectClickedEvent?.Invoke(this, this.data);
                }
            }
        }

        private void PanelSSID_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}
