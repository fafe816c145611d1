/*
 * Lets the user pick which connected network interface carries each kind of traffic (voice/video,
 * gaming, video production, downloads) through a grid of radio buttons with one column per
 * interface. setupControl hooks high-contrast colours, decides whether the gaming row is hidden,
 * builds the button lists and then calls populateWindow. populateWindow reads the stored mapping
 * from the helper, labels the columns and checks the button that matches each stored priority. The
 * Checked handlers record which interface type each mode now uses. BtnApply_Click turns the
 * checked buttons back into a priority list, reports old and new choices for telemetry and hands
 * the list to the helper, with _prioInfoList linking column numbers to interfaces in both
 * directions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using MibeNo;
using ZaldeLio;
using UIUtils;

namespace Zalrevia
{
    public partial class ConnectionManager : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// One list per traffic mode, each holding that mode's button for columns 1 to 4 in order,
        /// so a checked button's position in its list is its column number minus one. The lists are
        /// static, so every instance shares them; setupBoxLists clears and refills them.
        /// </summary>
        static List<RadioButton> listBoxesGaming = new List<RadioButton>();
        static List<RadioButton> listBoxesVoice = new List<RadioButton>();
        static List<RadioButton> listBoxesStreaming = new List<RadioButton>();
        static List<RadioButton> listBoxesProd = new List<RadioButton>();
        static List<RadioButton> listBoxesDL = new List<RadioButton>();
        /// <summary>
        /// Ordered by priority number, so position 0 gives priority 1. Prod and DL each appear
        /// twice, so Apply emits priorities 3 and 4 for the Prod interface and 5 and 6 for the DL
        /// interface. This matches the per-column lists built in setupBoxLists.
        /// </summary>
        static List<List<RadioButton>> listOfAllLists = new List<List<RadioButton>> { listBoxesVoice, listBoxesGaming, listBoxesProd, listBoxesProd, listBoxesDL, listBoxesDL };

        /// <summary>
        /// Set true once Apply has sent the mapping; nothing in this class sets it back.
        /// </summary>
        public bool ApplyClicked = false;
        /// <summary>
        /// True when HideGames reported true; it makes the gaming slot in every list reuse the
        /// voice buttons.
        /// </summary>
        bool _vpro = false;
        /// <summary>
        /// Interface type chosen for each mode, stored as the int value of its type enum. It stays
        /// -1 until a Checked handler runs, and is -1 whenever getInterface returns -1.
        /// </summary>
        int _VoiceInterface = -1;
        int _GameInterface = -1;
        int _ProdInterface = -1;
        int _DLInterface = -1;

        /// <summary>
        /// Value each mode held before its latest Checked handler ran; it is only read for the
        /// telemetry calls in Apply.
        /// </summary>
        int _VoiceInterfaceOld = -1;
        int _GameInterfaceOld = -1;
        int _ProdInterfaceOld = -1;
        int _DLInterfaceOld = -1;

        /// <summary>
        /// Set when a mapping lookup in populateWindow or a button lookup in Apply throws. Both
        /// loops reset it at their start and skip all remaining iterations once it is set. While it
        /// is set, getInterface returns -1.
        /// </summary>
        public bool _ExceptionCaught = false;

        int[] _Interface = new int[] { -1, -1, -1, -1 };
        /// <summary>
        /// Holds the mapping read from the helper until Apply clears it and reuses it as the
        /// outgoing list.
        /// </summary>
        List<IMultiInterfacePriority> _prioList = null;
        /// <summary>
        /// Connected interfaces in column order; each entry's index field is its 1-based column
        /// number.
        /// </summary>
        List<InterfacePrioInfo> _prioInfoList = new List<InterfacePrioInfo>();

        /// <summary>
        /// Per-column lists indexed by priority minus one: Voice, Gaming (Voice when _vpro), Prod,
        /// Prod, DL, DL.
        /// </summary>
        List<RadioButton> listBoxes1 = new List<RadioButton>();
        List<RadioButton> listBoxes2 = new List<RadioButton>();
        List<RadioButton> listBoxes3 = new List<RadioButton>();
        List<RadioButton> listBoxes4 = new List<RadioButton>();
         
        public ConnectionManager()
        {
            InitializeComponent();
            // Case-insensitive match on the UI culture name; zh-CN and zh-TW swap both font
            // resources to a script-specific family.
            if (String.Compare(CultureInfo.CurrentUICulture.Name, "zh-CN", true) == 0)
            {
                Resources["MediumFontFamily"] = Resources["ZHCNFontFamily"];
                Resources["RegularFontFamily"] = Resources["ZHCNFontFamily"];
            }

            if (String.Compare(CultureInfo.CurrentUICulture.Name, "zh-TW", true) == 0)
            {
                Resources["MediumFontFamily"] = Resources["ZHTWFontFamily"];
                Resources["RegularFontFamily"] = Resources["ZHTWFontFamily"];
            }
            // Mirrors the whole control for right-to-left UI languages.
            FlowDirection = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
        }

        /// <summary>
        /// The order matters. _vpro must be settled by HideGames before setupBoxLists builds the
        /// lists from it. populateWindow must come last, because loadPrioSetting indexes those
        /// lists.
        /// </summary>
        public void setupControl(UIHelper helper)
        {
            _helper = helper;
            _helper.HighContrastChanged += _helper_HighContrastChanged;
            setHighContrast(_helper.isHighContrast());
            int retCode = 0;
            // retCode is checked on its own below, so a nonzero code is logged whether or not the
            // gaming row was hidden.
            if (_helper.HideGames(out retCode) == true)
            {
                _vpro = true;
                rowGaming.Height = new GridLength(0);
                btnGaming1.Visibility = System.Windows.Visibility.Collapsed;
                btnGaming2.Visibility = System.Windows.Visibility.Collapsed;
                btnGaming3.Visibility = System.Windows.Visibility.Collapsed;
                btnGaming4.Visibility = System.Windows.Visibility.Collapsed;
                panelGaming.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (retCode != 0)
            {
                StaticLogger.logger.SendVerbose("Error getting DisplayGames");
            }
            setupBoxLists();

            populateWindow();
        }

        private void _helper_HighContrastChanged(object sender, Boolean isHighContrast)
        {
            setHighContrast(isHighContrast);
        }

        /// <summary>
        /// Recolours the control's resource brushes in place, so elements drawn with them change
        /// without being rebuilt. High contrast uses system colours, and every status colour
        /// becomes the window text colour.
        /// </summary>
        private void setHighContrast(Boolean isHighContrast)
        {
            if (isHighContrast)
            {
                ((SolidColorBrush)Resources["CMCircleBlueBrush"]).Color = SystemColors.ControlTextColor;
                ((SolidColorBrush)Resources["CMButtonBlueBrush"]).Color = SystemColors.ControlColor;
                ((SolidColorBrush)Resources["CMButtonTextBrush"]).Color = SystemColors.ControlTextColor;
                ((SolidColorBrush)Resources["CMGreenBrush"]).Color = SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["CMYellowBrush"]).Color = SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["CMRedBrush"]).Color = SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["CMBlueBrush"]).Color = SystemColors.WindowTextColor;
                ((SolidColorBrush)Resources["CMPurpleBrush"]).Color = SystemColors.WindowTextColor;
            }
            else
            {
                ((SolidColorBrush)Resources["CMCircleBlueBrush"]).Color = (Color)Application.Current.Resources["CMIntelBlue"];
                ((SolidColorBrush)Resources["CMButtonBlueBrush"]).Color = (Color)Application.Current.Resources["MWIntelBlueButton"];
                ((SolidColorBrush)Resources["CMButtonTextBrush"]).Color = (Color)Application.Current.Resources["CMWhite"];
                ((SolidColorBrush)Resources["CMGreenBrush"]).Color = (Color)Application.Current.Resources["AppGreen"];
                ((SolidColorBrush)Resources["CMYellowBrush"]).Color = (Color)Application.Current.Resources["AppYellow"];
                ((SolidColorBrush)Resources["CMRedBrush"]).Color = (Color)Application.Current.Resources["AppRed"];
                ((SolidColorBrush)Resources["CMBlueBrush"]).Color = (Color)Application.Current.Resources["AppBlue"];
                ((SolidColorBrush)Resources["CMPurpleBrush"]).Color = (Color)Application.Current.Resources["AppPurple"];
            }
        }

        /// <summary>
        /// Rebuilds all column and mode lists from the named buttons; it must run after _vpro is
        /// known and before any priority is loaded or applied.
        /// </summary>
        void setupBoxLists()
        {
            listBoxes1.Clear();
            listBoxes2.Clear();
            listBoxes3.Clear();
            listBoxes4.Clear();

            listBoxesGaming.Clear();
            listBoxesVoice.Clear();
            listBoxesStreaming.Clear();
            listBoxesProd.Clear();
            listBoxesDL.Clear();

            // listbox1
            listBoxes1.Add(btnVoice1);
            // With _vpro set, priority 2 in this column points back at the voice button, so a
            // stored priority 2 checks the voice button instead.
            if (!_vpro) listBoxes1.Add(btnGaming1);
            else listBoxes1.Add(btnVoice1);
            // Priorities 3 and 4 both land on the Prod button, and 5 and 6 both land on DL, so
            // loadPrioSetting checks the same button for either number of a pair.
            listBoxes1.Add(btnProd1);
            listBoxes1.Add(btnProd1);
            listBoxes1.Add(btnDL1);
            listBoxes1.Add(btnDL1);

            // listbox2
            listBoxes2.Add(btnVoice2);
            if (!_vpro) listBoxes2.Add(btnGaming2);
            else listBoxes2.Add(btnVoice2);            
            listBoxes2.Add(btnProd2);
            listBoxes2.Add(btnProd2);
            listBoxes2.Add(btnDL2);
            listBoxes2.Add(btnDL2);

            // listbox3
            listBoxes3.Add(btnVoice3);
            if (!_vpro) listBoxes3.Add(btnGaming3);
            else listBoxes3.Add(btnVoice3);            
            listBoxes3.Add(btnProd3);
            listBoxes3.Add(btnProd3);
            listBoxes3.Add(btnDL3);
            listBoxes3.Add(btnDL3);

            // listbox4
            listBoxes4.Add(btnVoice4);
            if (!_vpro) listBoxes4.Add(btnGaming4);
            else listBoxes4.Add(btnVoice4);            
            listBoxes4.Add(btnProd4);
            listBoxes4.Add(btnProd4);
            listBoxes4.Add(btnDL4);
            listBoxes4.Add(btnDL4);

            if (!_vpro)
            {
                listBoxesGaming.Add(btnGaming1);
                listBoxesGaming.Add(btnGaming2);
                listBoxesGaming.Add(btnGaming3);
                listBoxesGaming.Add(btnGaming4);
            }
            else
            {
                // In _vpro mode the gaming list holds the voice buttons, so Apply gives priority 2
                // to the same column as priority 1.
                listBoxesGaming.Add(btnVoice1);
                listBoxesGaming.Add(btnVoice2);
                listBoxesGaming.Add(btnVoice3);
                listBoxesGaming.Add(btnVoice4);
            }

            listBoxesVoice.Add(btnVoice1);
            listBoxesVoice.Add(btnVoice2);
            listBoxesVoice.Add(btnVoice3);
            listBoxesVoice.Add(btnVoice4);

            listBoxesProd.Add(btnProd1);
            listBoxesProd.Add(btnProd2);
            listBoxesProd.Add(btnProd3);
            listBoxesProd.Add(btnProd4);

            listBoxesDL.Add(btnDL1);
            listBoxesDL.Add(btnDL2);
            listBoxesDL.Add(btnDL3);
            listBoxesDL.Add(btnDL4);
        }

        /// <summary>
        /// Rebuilds _prioInfoList from the connected interfaces, then checks buttons from the
        /// stored mapping. Any exception outside the per-mapping try is only logged and leaves the
        /// window partly filled.
        /// </summary>
        public void populateWindow()
        {
            int ret = 0;
            try
            {
                _prioList = _helper.getMultiInterfaceMapping(out ret);

                _prioInfoList.Clear();
                var intCount = _helper.numOfConnectedInterfaces();

                // Only columns 3 and 4 are shown or hidden here; columns 1 and 2 always keep their
                // layout. For example, intCount 3 shows column 3 and collapses column 4.
                Col4.Width = intCount >= 4 ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
                Interface4.Visibility = intCount >= 4 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                btnVoice4.Visibility = intCount >= 4 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                btnGaming4.Visibility = intCount >= 4 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                btnProd4.Visibility = intCount >= 4 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                btnDL4.Visibility = intCount >= 4 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                Col3.Width = intCount >= 3 ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
                Interface3.Visibility = intCount >= 3 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                btnVoice3.Visibility = intCount >= 3 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                btnGaming3.Visibility = intCount >= 3 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                btnProd3.Visibility = intCount >= 3 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                btnDL3.Visibility = intCount >= 3 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

                // With no mapping from the helper, no columns are labelled and no buttons are
                // checked; only the accessible names are refreshed.
                if (_prioList != null)
                {
                    StaticLogger.logger.SendVerbose("found " + _prioList.Count.ToString() + " mappings in multiinterfaceMapping");
                    // Column number for the next added interface; it advances only when an
                    // interface is actually added.
                    int index = 1;
                    IList<INetworkInterfaceInfo> ifaceList = _helper.getInterfaceList();
                    // adding connected ifaces
                    foreach (INetworkInterfaceInfo iface in ifaceList)
                    {
                        if (iface.Connected == true)
                        {
                            // skip cell if not using wwan failover 
                            if (iface.NetworkInterfaceType.InterfaceType == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE && _helper.getWWANFailover() == 0)
                            {
                                StaticLogger.logger.SendInfo("Skipping WWAN because it's set to 'never' " + iface.Name + " " + iface.MACAddress + " " + iface.NetworkInterfaceType.InterfaceType.ToString());
                                continue;
                            }

                            //ignoring interfaces which are not connected

                            StaticLogger.logger.SendVerbose("Add Connected interface to PrioInfoList - " + iface.Name + " " + iface.NetworkInterfaceType.InterfaceType.ToString() + " " + iface.MACAddress + " at index " + index.ToString());
                            _prioInfoList.Add(new InterfacePrioInfo(iface, index));
                            loadColumnName(iface.NetworkInterfaceType.InterfaceType, index);
                            index++;
                        }
                        // index 2 or less means at most one column has been filled, so the title
                        // is hidden. The test runs on every pass, so the last pass decides, and an
                        // empty interface list leaves the title as it was.
                        if (index <= 2)
                        {
                            ConMgrTitleGrid.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            ConMgrTitleGrid.Visibility = System.Windows.Visibility.Visible;
                        }
                    }

                    // Reset before the mapping loop; after the first failure, the remaining
                    // mappings are skipped.
                    _ExceptionCaught = false;

                    foreach (IMultiInterfacePriority prio in _prioList)
                    {
                        if (!_ExceptionCaught)
                        { 
                            try
                            {
                                InterfacePrioInfo tmpinfo = null;
                                // Mappings are matched to columns by MAC address; one with no
                                // matching column is ignored, and if several columns share a MAC
                                // the first wins.
                                if (_prioInfoList.Where(x => x.iinfo.MACAddress == prio.MACAddress).Count() > 0)
                                {
                                    tmpinfo = _prioInfoList.Where(x => x.iinfo.MACAddress == prio.MACAddress).First();
                                    // For example, PriorityNumber 3 for column 2 checks
                                    // listBoxes2[2], which is btnProd2.
                                    loadPrioSetting(prio.PriorityNumber, tmpinfo.index);
                                }
                            }
                        
                            catch(Exception e)
                            {
                                _ExceptionCaught = true;
                                StaticLogger.logger.SendInfo(string.Format("Exception {0} has been caught", e));
                                StaticLogger.logger.SendInfo(string.Format("PrioInfoList : {0}", _prioInfoList));
                                StaticLogger.logger.SendInfo("prio.MACAddress : " + prio.MACAddress);
                            }
                        }
                    }
                }
                // Runs after the column labels are set, because the names embed the label text.
                SetAccessibleNames();
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendInfo(string.Format("Exception {0} has been caught", e));
            }
        }

        /// <summary>
        /// Sets the header text of the column given by index to a localized name for the interface
        /// type.
        /// </summary>
        void loadColumnName(NetworkInterfaceType_Type type, int index)
        {
            string tmpname = "";
            // The flag tests run in order, so a type holding both a _2 flag and its plain form
            // gets the _2 name. A type matching none leaves the label empty.
            if ((type & NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED_2) == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED_2)
            {
                tmpname = Strings.StringDB.Ethernet2;
            }
            else if ((type & NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED) == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED)
            {
                tmpname = Strings.StringDB.Ethernet;
            }
            else if ((type & NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_2) == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_2)
            {
                tmpname = Strings.StringDB.Wireless2;
            }
            else if ((type & NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS) == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS)
            {
                tmpname = Strings.StringDB.Wireless;
            }
            else if ((type & NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE) == NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE)
            {
                tmpname = Strings.StringDB.Cellular;
            }

            // An index outside 1 to 4 changes no label.
            switch (index)
            {
                case 1:
                    Interface1.Text = tmpname;
                    break;
                case 2:
                    Interface2.Text = tmpname;
                    break;
                case 3:
                    Interface3.Text = tmpname;
                    break;
                case 4:
                    Interface4.Text = tmpname;
                    break;
            }
        }

        /// <summary>
        /// Checks the button for priority prio in the column given by index; an index outside 1 to
        /// 4 does nothing.
        /// </summary>
        void loadPrioSetting(int prio, int index)
        {
            // The warning does not return. Indexing at prio - 1 then throws for such a value, and
            // populateWindow's per-mapping catch handles it.
            if (prio < 1 || prio > 6)
            {
                StaticLogger.logger.SendWarn("invalid prio given = " + prio.ToString());
            }
            switch (index)
            {
                case 1:
                    listBoxes1[prio - 1].IsChecked = true;
                    break;
                case 2:
                    listBoxes2[prio - 1].IsChecked = true;
                    break;
                case 3:
                    listBoxes3[prio - 1].IsChecked = true;
                    break;
                case 4:
                    listBoxes4[prio - 1].IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Builds screen-reader names from the Use and For strings, each column's label text and
        /// the mode name. Hidden columns still get names from whatever their labels hold.
        /// </summary>
        private void SetAccessibleNames()
        {
            btnVoice1.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface1.Text + Strings.StringDB.For + " " + Strings.StringDB.VoiceVideo);
            btnVoice2.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface2.Text + Strings.StringDB.For + " " + Strings.StringDB.VoiceVideo);
            btnVoice3.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface3.Text + Strings.StringDB.For + " " + Strings.StringDB.VoiceVideo);
            btnVoice4.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface4.Text + Strings.StringDB.For + " " + Strings.StringDB.VoiceVideo);
            
            btnGaming1.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface1.Text + Strings.StringDB.For + " " + Strings.StringDB.Gaming);
            btnGaming2.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface2.Text + Strings.StringDB.For + " " + Strings.StringDB.Gaming);
            btnGaming3.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface3.Text + Strings.StringDB.For + " " + Strings.StringDB.Gaming);
            btnGaming4.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface4.Text + Strings.StringDB.For + " " + Strings.StringDB.Gaming);

            btnProd1.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface1.Text + Strings.StringDB.For + " " + Strings.StringDB.VideoProdAI);
            btnProd2.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface2.Text + Strings.StringDB.For + " " + Strings.StringDB.VideoProdAI);
            btnProd3.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface3.Text + Strings.StringDB.For + " " + Strings.StringDB.VideoProdAI);
            btnProd4.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface4.Text + Strings.StringDB.For + " " + Strings.StringDB.VideoProdAI);

            btnDL1.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface1.Text + Strings.StringDB.For + " " + Strings.StringDB.Downloads);
            btnDL2.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface2.Text + Strings.StringDB.For + " " + Strings.StringDB.Downloads);
            btnDL3.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface3.Text + Strings.StringDB.For + " " + Strings.StringDB.Downloads);
            btnDL4.SetValue(AutomationProperties.NameProperty, Strings.StringDB.Use + " " + Interface4.Text + Strings.StringDB.For + " " + Strings.StringDB.Downloads);
        }

        /// <summary>
        /// Before this runs, populateWindow must have filled _prioInfoList. This rebuilds _prioList
        /// from the checked buttons and sends it to the service.
        /// </summary>
        private void BtnApply_Click(object sender, RoutedEventArgs e)
        {
            // The mapping read in populateWindow is dropped here; the outgoing list is built
            // fresh.
            if (_prioList == null) _prioList = new List<IMultiInterfacePriority>();
            _prioList.Clear();
            // Priority number for the current entry of listOfAllLists, starting at 1 and advancing
            // once per list handled without error.
            int index = 1; 

            _ExceptionCaught = false;

            foreach (List<RadioButton> listBoxes in listOfAllLists)
            {
                RadioButton tmpRb = null;
                InterfacePrioInfo tmpInfo = null;
                int tmpIndex = -1;

                if (!_ExceptionCaught)
                {
                    try
                    {
                        // Only the first checked button in a mode list counts. With none checked,
                        // no entry is added, but index still advances, so that priority number is
                        // left out.
                        if (listBoxes.Where(x => x.IsChecked.GetValueOrDefault()).Count() > 0)
                        {
                            tmpRb = listBoxes.Where(x => x.IsChecked.GetValueOrDefault()).First();
                            // The button's position equals column minus one, which is also its
                            // position in _prioInfoList. For example, with btnDL3 checked,
                            // tmpIndex is 2, and the third connected interface gets priorities 5
                            // and 6.
                            tmpIndex = listBoxes.IndexOf(tmpRb);
                        if (tmpIndex > -1)
                        {
                                StaticLogger.logger.SendVerbose("rb name " + tmpRb.Name + " index " + tmpIndex.ToString());
                            // A checked button in a column with no connected interface adds
                            // nothing.
                            if (tmpIndex >= 0 && tmpIndex < _prioInfoList.Count())
                            {
                                tmpInfo = _prioInfoList[tmpIndex];
                                    _prioList.Add(_helper.CreateMultiInterfacePriority(index, tmpInfo.iinfo.NetworkInterfaceType.InterfaceType, tmpInfo.iinfo.MACAddress));
                                }
                            }
                    }

                    // Sits inside the try; once a list throws, _ExceptionCaught makes every later
                    // list skip, so no later priority is numbered.
                    index++;
                    }

                    catch(Exception ex)
                    {
                        // Later lists are skipped, and whatever entries were already built are
                        // still sent below.
                        _ExceptionCaught = true;
                        StaticLogger.logger.SendError(string.Format("ERROR BtnApply_Click acmGrid - Exception {0} has been caught", ex));
                    }
                }

            }
            // Add Tracking for Change Priority Settings (conn mgr)
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData((int)ICPSUX.UserExperienceData.SourceLocation.ACM,
                    (int)ICPSUX.UserExperienceData.Event.Modified,
                    (int)ICPSUX.UserExperienceData.EventQualifier.ModeDL,
                    _DLInterfaceOld,
                    _DLInterface);
            // Add Tracking for Change Priority Settings (conn mgr)
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData((int)ICPSUX.UserExperienceData.SourceLocation.ACM,
                    (int)ICPSUX.UserExperienceData.Event.Modified,
                    (int)ICPSUX.UserExperienceData.EventQualifier.ModeGaming,
                    _GameInterfaceOld,
                    _GameInterface);
            // Add Tracking for Change Priority Settings (conn mgr)
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData((int)ICPSUX.UserExperienceData.SourceLocation.ACM,
                    (int)ICPSUX.UserExperienceData.Event.Modified,
                    (int)ICPSUX.UserExperienceData.EventQualifier.ModeProd,
                    _ProdInterfaceOld,
                    _ProdInterface);
            // Add Tracking for Change Priority Settings (conn mgr)
            ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData((int)ICPSUX.UserExperienceData.SourceLocation.ACM,
                    (int)ICPSUX.UserExperienceData.Event.Modified,
                    (int)ICPSUX.UserExperienceData.EventQualifier.ModeVoice,
                    _VoiceInterfaceOld,
                    _VoiceInterface);
            // The four telemetry calls above report each mode's previous and current interface
            // type as recorded by the Checked handlers, with -1 where none was recorded. The
            // rebuilt list then goes to the helper even when it is empty or partial.
            _helper.setMultiInterfaceMapping(_prioList);
            ApplyClicked = true;
        }

        /// <summary>
        /// Every Checked handler indexes _prioInfoList by its column, and does nothing for a column
        /// that populateWindow did not fill.
        /// </summary>
        private void BtnVoice1_Checked(object sender, RoutedEventArgs e)
        {
            // Column 1 maps to _prioInfoList[0]; the current choice moves into the Old field
            // before being replaced, so telemetry can report both.
            if (_prioInfoList.Count < 1) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[0];
            _VoiceInterfaceOld = _VoiceInterface;
            _VoiceInterface = getInterface(tmpInfo);            
        }

        private void BtnVoice2_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 2) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[1];
            _VoiceInterfaceOld = _VoiceInterface;
            _VoiceInterface = getInterface(tmpInfo);
        }

        private void BtnVoice3_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 3) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[2];
            _VoiceInterfaceOld = _VoiceInterface;
            _VoiceInterface = getInterface(tmpInfo);
        }

        private void BtnVoice4_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 4) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[3];
            _VoiceInterfaceOld = _VoiceInterface;
            _VoiceInterface = getInterface(tmpInfo);
        }

        /// <summary>
        /// The gaming handlers follow the voice pattern, keeping the previous value and storing the
        /// interface type of column N from _prioInfoList[N - 1].
        /// </summary>
        private void BtnGaming1_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 1) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[0];
            _GameInterfaceOld = _GameInterface;
            _GameInterface = getInterface(tmpInfo);
        }

        private void BtnGaming2_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 2) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[1];
            _GameInterfaceOld = _GameInterface;
            _GameInterface = getInterface(tmpInfo);
        }

        private void BtnGaming3_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 3) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[2];
            _GameInterfaceOld = _GameInterface;
            _GameInterface = getInterface(tmpInfo);
        }

        private void BtnGaming4_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 4) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[3];
            _GameInterfaceOld = _GameInterface;
            _GameInterface = getInterface(tmpInfo);
        }

        /// <summary>
        /// The production handlers keep _ProdInterfaceOld and _ProdInterface the same way, one
        /// handler per column.
        /// </summary>
        private void BtnProd1_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 1) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[0];
            _ProdInterfaceOld = _ProdInterface;
            _ProdInterface = getInterface(tmpInfo);
        }

        private void BtnProd2_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 2) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[1];
            _ProdInterfaceOld = _ProdInterface;
            _ProdInterface = getInterface(tmpInfo);
        }

        private void BtnProd3_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 3) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[2];
            _ProdInterfaceOld = _ProdInterface;
            _ProdInterface = getInterface(tmpInfo);
        }

        private void BtnProd4_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 4) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[3];
            _ProdInterfaceOld = _ProdInterface;
            _ProdInterface = getInterface(tmpInfo);
        }

        /// <summary>
        /// The download handlers keep _DLInterfaceOld and _DLInterface the same way, one handler
        /// per column.
        /// </summary>
        private void BtnDL1_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 1) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[0];
            _DLInterfaceOld = _DLInterface;
            _DLInterface = getInterface(tmpInfo);
        }

        private void BtnDL2_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 2) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[1];
            _DLInterfaceOld = _DLInterface;
            _DLInterface = getInterface(tmpInfo);
        }

        private void BtnDL3_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 3) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[2];
            _DLInterfaceOld = _DLInterface;
            _DLInterface = getInterface(tmpInfo);
        }

        private void BtnDL4_Checked(object sender, RoutedEventArgs e)
        {
            if (_prioInfoList.Count < 4) return;
            InterfacePrioInfo tmpInfo = _prioInfoList[3];
            _DLInterfaceOld = _DLInterface;
            _DLInterface = getInterface(tmpInfo);
        }

        /// <summary>
        /// Returns the interface type of the given entry as an int. It returns -1 while
        /// _ExceptionCaught is set by either loop, so the telemetry then reports -1 for the mode.
        /// </summary>
        int getInterface(InterfacePrioInfo tmpInfo)
        {
            if (!_ExceptionCaught) return (int)tmpInfo.iinfo.NetworkInterfaceType.InterfaceType;
            return -1;
        }
    }
}
