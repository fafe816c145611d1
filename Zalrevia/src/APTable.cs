/*
 * Keeps two WPF-bindable views of scanned Wi-Fi access points. APTable groups incoming APInfo
 * records by SSID into SSIDItem groups holding BSSIDItem children, drops entries missing from the
 * latest scan, and applies the hide-non-profile and per-group collapse states. It then rebuilds
 * filteredColl in place as a flat list of parent rows, each followed by its child rows, ordered by
 * group score. Row callbacks flow back in: connect clicks go to the helper and telemetry, and
 * collapse toggles change group state and trigger another rebuild. StaticTable keeps a single flat
 * list keyed by BSSID with no grouping. Both recompute the highest raw score on each update and
 * normalize every row against it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows;
using Zalrevia.Strings;

namespace Zalrevia
{
    public partial class APTable
    {
        public Dictionary<string, APItem> BSSIDToAP = new Dictionary<string, APItem>();
        public Dictionary<string, SSIDItem> SSIDToContainer = new Dictionary<string, SSIDItem>();
        public ObservableCollection<SSIDItem> SSIDColl = new ObservableCollection<SSIDItem>();
        public ObservableCollection<APItem> filteredColl = new ObservableCollection<APItem>();
        public ObservableCollection<APItem> fullColl = new ObservableCollection<APItem>();
        private Dictionary<string, int> _BSSIDToUpdate = new Dictionary<string, int>();
        /// <summary>
        /// Largest dscore from the latest UpdateTable; rows are normalized against it, and rebuilds
        /// triggered between updates reuse the last value.
        /// </summary>
        private double _highestScore = 0;
        private bool _toNormalize = true;
        private bool _isDriverScoring = false;
        /// <summary>
        /// SSID of the connected network; the parent row with this SSID is flagged as current
        /// during each rebuild.
        /// </summary>
        private string _currSSID;
        /// <summary>
        /// These three hold the values from the previous connect click and are reported as the
        /// earlier value in the next click's telemetry.
        /// </summary>
        private string _band = "";
        private string _score = "";
        private string _highPhy = "";
        /// <summary>
        /// Last HideShowNonAuth choice, reapplied on every UpdateTable so new groups follow it.
        /// </summary>
        private bool _hideNonProfile;
        private SolidColorBrush evenbrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 241, 241, 241));
        private SolidColorBrush oddbrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 250, 250, 250));
        private bool _isHighContrast = false; 
        private bool _isTest = false;
        private bool _bShowBSSID;
        private APItem _pinnedItem;
        private bool shouldShowHSDisconnectedItem;
        /// <summary>
        /// Reads the normalization, driver-scoring, high-contrast and BSSID-display settings once
        /// from the helper; only high contrast is tracked afterward, through the subscribed event.
        /// </summary>
        public APTable(UIHelper helper)
        {
            _helper = helper;
            _toNormalize = !_helper.isNormalizingDisabled();
            _isDriverScoring = _helper.kaps.UsingDriverScoring();
            _helper.HighContrastChanged += _helper_HighContrastChanged;
            _isHighContrast = _helper.isHighContrast();

            _bShowBSSID = _helper.isApp_EnableShowHashedBSSID();
        }

        /// <summary>
        /// Constructor without a helper; setting _isTest is what lets updateFilteredColl still
        /// build rows when _helper is null.
        /// </summary>
        public APTable(bool isDriverScoring, bool toNormalizeScore)
        {
            _isDriverScoring = isDriverScoring;
            _toNormalize = true;
            _isTest = true;
        }

        /// <summary>
        /// Pushes the new contrast mode to rows already displayed; rows created later take
        /// _isHighContrast through their constructor.
        /// </summary>
        private void _helper_HighContrastChanged(object sender, bool bOn)
        {
            _isHighContrast = bOn;
            if (filteredColl != null)
            {
                foreach (var item in filteredColl)
                {
                    item.setHighContrast(_isHighContrast);
                }
            }
        }

        /// <summary>
        /// Merges one scan into the groups. Every child's updated flag is cleared first, and each
        /// incoming AP updates or creates its SSID group and BSSID child. CleanUpOldAPs then drops
        /// children whose flag stayed false, after which group visibility and the flat list are
        /// refreshed. A failure on one AP is logged and the remaining APs still merge.
        /// </summary>
        public void UpdateTable(List<UIUtils.APInfo> newinfos, string connectedSSID)
        {
            SSIDItem ssiditem = null;
            BSSIDItem bssiditem = null;
            _highestScore = 0;
            _currSSID = connectedSSID;
            // Clear the freshness marks so that anything not refreshed by this scan is pruned by
            // CleanUpOldAPs after the loop.
            foreach (var ssid in SSIDColl)
            {
                foreach (var bssid in ssid.childList)
                {
                    bssid.updated = false;
                }
            }
            foreach (var ap in newinfos)
            {
                ssiditem = null;
                try
                {
                    ssiditem = SSIDColl.FirstOrDefault(x => x.SSID == ap.SSID);
                    if (ssiditem != null)
                    {
                        bssiditem = ssiditem.childList.FirstOrDefault(y => y.data.BSSID == ap.BSSID);
                        // Group for the empty SSID: existing children are refreshed, but new
                        // BSSIDs are not added, and the continue skips the highest-score check, so
                        // these APs never raise _highestScore. The else branch below creates this
                        // group the first time an empty SSID appears.
                        if (ssiditem.SSID == "")
                        {
                            if (bssiditem != null) {
                                bssiditem.Update(ap);
                            } 
                            continue;
                        }

                        if (bssiditem != null){
                            bssiditem.Update(ap);
                        } else
                        {
                            bssiditem = new BSSIDItem(ap);
                            bssiditem.Update(ap);
                            ssiditem.childList.Add(bssiditem);
                            ssiditem.Update(ap);
                        }
                        ssiditem.Update(ap);
                        
                    }
                    else
                    {
                        // First sighting of this SSID: a new group with a single child.
                        ssiditem = new SSIDItem(ap);
                        bssiditem = new BSSIDItem(ap);
                        bssiditem.Update(ap);
                        ssiditem.childList.Add(bssiditem);
                        ssiditem.Update(ap);
                        SSIDColl.Add(ssiditem);
                    }

                    // Example: scores 40, 75 and 60 leave _highestScore at 75, the value every row
                    // is normalized against.
                    if (ap.dscore > _highestScore)
                    {
                        _highestScore = ap.dscore;
                    }

                } catch(Exception ex)
                {
                    UIUtils.StaticLogger.logger.SendError("Exception occurend in UpdateTable - " + ex.Message);
                }

            }
            // Order matters here. Stale children and empty groups are removed before visibility is
            // set and the flat list is rebuilt, so APs that vanished leave the display in the same
            // pass.
            CleanUpOldAPs();
            HideShowNonAuth(_hideNonProfile);
            updateFilteredColl();
        }

        /// <summary>
        /// Rebuilds filteredColl in place, so bound views see moves and inserts. index is the next
        /// display slot: each visible group, highest score first, puts its row at index, followed
        /// by its visible children when it has several BSSIDs and is expanded. Rows left at or
        /// beyond index are then removed. Example: group A (score 80, three expanded BSSIDs) and
        /// group B (score 60, one BSSID) fill slots 0 to 4, so index ends at 5.
        /// </summary>
        public void updateFilteredColl()
        {
            int index = 0;
            if (_helper != null || (_helper == null && _isTest))
            {
                // Groups hidden by HideShowNonAuth (isCollapsed) get no row here and are trimmed
                // at the end.
                foreach (SSIDItem ssiditem in SSIDColl.Where(x => !x.isCollapsed).OrderByDescending(y => y.score).ToList())
                {
                    APItem apitem = null;
                    try
                    {
                        // Rows are matched by SSID, so a group's row is reused across rebuilds
                        // even when it switches between single and parent form.
                        apitem = filteredColl.FirstOrDefault(x => x.data.SSID == ssiditem.SSID);

                        if (apitem != null)
                        {
                            apitem.bChildCollapsed = ssiditem.groupCollapsed;
                            // A single-BSSID group shows as one plain row carrying that BSSID's
                            // stats; a former parent is demoted.
                            if (ssiditem.childList.Count == 1)
                            {
                                apitem.updateStats(ssiditem.childList[0].data);
                                filteredColl.Move(filteredColl.IndexOf(apitem), index);
                                ++index;
                                if (apitem.isParent)
                                {
                                    apitem.unsetAsParent();
                                }
                            }
                            else if (ssiditem.childList.Count == 0)
                            {
                                // An empty group takes no slot; CleanUpOldAPs removes such groups
                                // before any rebuild that follows an update.
                                continue;
                            }
                            else
                            {
                                // Two or more BSSIDs: the row becomes a parent showing the group's
                                // aggregate data, and its children follow it when the group is
                                // expanded.
                                if (!apitem.isParent)
                                {
                                    apitem.setAsParent();
                                    apitem.updateStats(ssiditem.data);
                                    filteredColl.Move(filteredColl.IndexOf(apitem), index);
                                    ++index;
                                }
                                else
                                {
                                    apitem.updateStats(ssiditem.data);
                                    filteredColl.Move(filteredColl.IndexOf(apitem), index);
                                    ++index;
                                }
                                if (!ssiditem.groupCollapsed)
                                {
                                    // Children hidden one by one (isCollapsed) are skipped, for
                                    // example BSSIDs without a profile while hiding is on.
                                    foreach (BSSIDItem bssiditem in ssiditem.childList.Where(x => !x.isCollapsed))
                                    {
                                        APItem apchild = null;
                                        //Handle same case as above but check bssid as well for maximum specificity
                                        apchild = filteredColl.FirstOrDefault(x => x.data.BSSID == bssiditem.data.BSSID && x.isChild);
                                        if (apchild != null)
                                        {
                                            apchild.setAsChild();
                                            apchild.updateStats(bssiditem.data);
                                            filteredColl.Move(filteredColl.IndexOf(apchild), index);
                                            ++index;
                                        }
                                        else
                                        {
                                            apchild = new APItem(bssiditem.data, connectclick, collapseChanged, false, _isHighContrast, _bShowBSSID, false);
                                            apchild.setAsChild();
                                            filteredColl.Insert(index, apchild);
                                            ++index;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            //Add the collection in order, setting children if they exist
                            apitem = new APItem(ssiditem.data, connectclick, collapseChanged, false, _isHighContrast, _bShowBSSID, false);
                            apitem.bChildCollapsed = ssiditem.groupCollapsed;
                            if (ssiditem.childList.Count == 1)
                            {
                                filteredColl.Insert(index, apitem);
                                ++index;
                            }
                            else
                            {
                                apitem.setAsParent();
                                filteredColl.Insert(index, apitem);
                                ++index;
                                if (!ssiditem.groupCollapsed)
                                {
                                    foreach (var bssiditem in ssiditem.childList.Where(x => !x.isCollapsed))
                                    {
                                        var childitem = new APItem(bssiditem.data, connectclick, collapseChanged, false, _isHighContrast, _bShowBSSID, false);
                                        childitem.setAsChild();
                                        filteredColl.Insert(index, childitem);
                                        ++index;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        UIUtils.StaticLogger.logger.SendError("Exception in updateFilteredColl " + e.Message);
                    }
                }
            }
            // Normalization runs over every row on each rebuild, using the highest score from the
            // latest UpdateTable.
            foreach (var item in filteredColl)
            {
                item.NormalizeScore(_highestScore, _toNormalize, _isDriverScoring);
                // Parent rows are marked current only when the connected SSID is not empty.
                if (item.isParent && _currSSID != "")
                {
                    item.setAsCurrentParent(item.data.SSID == _currSSID);
                }
            }
            if(filteredColl.Count > index - 1)
            {
                // Everything from index onward was not placed in this pass, such as rows of groups
                // now hidden, removed or collapsed. The loop walks backward so each RemoveAt does
                // not shift rows still to be visited.
                for (int i = filteredColl.Count - 1; i >= index; --i)
                {
                    UIUtils.StaticLogger.logger.SendVerbose("Removing " + filteredColl[i].data.BSSID + " " + filteredColl[i].data.SSID + " isChild is " + filteredColl[i].isChild );
                    filteredColl.RemoveAt(i);
                }
            }
            

        }

        /// <summary>
        /// Sets visibility for networks without a profile and rebuilds the list. Groups without a
        /// profile are hidden or shown per tohide, while groups with one are always shown. Children
        /// without a profile are hidden when hiding. When showing, they take the group's collapsed
        /// state, so children of a collapsed group stay hidden. Children with a profile keep their
        /// current state.
        /// </summary>
        public void HideShowNonAuth(bool tohide)
        {
            _hideNonProfile = tohide;
            foreach (var ssiditem in SSIDColl)
            {
                if (!ssiditem.data.hasProfile)
                {
                    ssiditem.isCollapsed = tohide;
                } else
                {
                    ssiditem.isCollapsed = false;
                }
                foreach (var bssiditem in ssiditem.childList)
                {
                    if (!bssiditem.data.hasProfile)
                    {
                        if (!tohide)
                        {
                            bssiditem.isCollapsed = ssiditem.groupCollapsed;
                        }
                        else
                        {
                            bssiditem.isCollapsed = tohide;
                        }
                    }
                }

            }
            updateFilteredColl();
        }

        /// <summary>
        /// Verbose dump of the raw scan input with raw scores and link quality, for diagnostics.
        /// </summary>
        private void PrintAPInfos(List<UIUtils.APInfo> infos)
        {
            int index = 0;
            UIUtils.StaticLogger.logger.SendVerbose("==================KAPS APLIST==================");
            foreach (var ap in infos)
            {
                UIUtils.StaticLogger.logger.SendVerbose("KAPS AP - " + index.ToString() + " " + ap.SSID + " " + ap.BSSID + " " + ap.band + " raw score=" + ap.dscore.ToString() + " LQ=" + ap.lq.ToString());
                ++index;
            }
            UIUtils.StaticLogger.logger.SendVerbose("===============================================");
        }

        /// <summary>
        /// Verbose dump of fullColl and then filteredColl, showing each row's grouping, child
        /// status and child count.
        /// </summary>
        private void PrintAPColl()
        {
            int index = 0;
            UIUtils.StaticLogger.logger.SendVerbose("==================APLIST=======================");
            foreach (var ap in fullColl)
            {
                UIUtils.StaticLogger.logger.SendVerbose("AP - " + index.ToString() + " " + ap.data.SSID + " " + ap.data.BSSID + " " + (ap.isPartOfGroup ? "Grouped" : "Single") + " " + (ap.isChild ? "Child" : "NotChild") + " children=" + ap.childList.Count.ToString());
                ++index;
            }
            UIUtils.StaticLogger.logger.SendVerbose("===============================================");
            index = 0;
            UIUtils.StaticLogger.logger.SendVerbose("======Filtered====APLIST=======================");
            foreach (var ap in filteredColl)
            {
                UIUtils.StaticLogger.logger.SendVerbose("AP - " + index.ToString() + " " + ap.data.SSID + " " + ap.data.BSSID + " " + (ap.isPartOfGroup ? "Grouped" : "Single") + " " + (ap.isChild ? "Child" : "NotChild") + " children=" + ap.childList.Count.ToString());
                ++index;
            }
            UIUtils.StaticLogger.logger.SendVerbose("===============================================");
        }

        /// <summary>
        /// Connect callback handed to every APItem row. An empty SSID cannot be joined from the
        /// list, so a dialog is shown instead of connecting.
        /// </summary>
        private void connectclick(object sender, UIUtils.APInfo apData)
        {
            try
            {
                if (apData.SSID == "")
                {
                    var popup = new PopUpWindow(StringDB.UseAvailableNetworks, Application.Current.MainWindow, null);
                    popup.ShowDialog();
                }
                else
                {
                    _helper.ConnectToApInfo(apData);
                    var highphy = "";
                    // Maps the highest PHY to a generation label: AX becomes Wifi6, AC becomes
                    // Wifi5, and anything else becomes Wifi4.
                    switch (apData.highestPhy.ToString())
                    {
                        case "AX": highphy = "Wifi6"; break;
                        case "AC": highphy = "Wifi5"; break;
                        default: highphy = "Wifi4"; break;
                    }

                    // Each event pairs the previous connect's value with the new one; on the first
                    // connect the previous values are the fields' initial values.
                    ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(-1, 3, 48, _band, apData.band);
                    ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(-1, 3, 49, _score, apData.score);
                    ICPSUX.ETW_EventSourceUserExperienceData.Default.TrackUserExperienceData(-1, 3, 50, _highPhy, highphy);

                    // Saved so the next connect reports them as the previous values.
                    _band = apData.band;
                    _score = apData.score;
                    _highPhy = highphy;
                }
            } catch(Exception e)
            {
                UIUtils.StaticLogger.logger.SendWarn("Exception: " + e.Message);
            }

        }

        /// <summary>
        /// Collapse callback from a parent row. It applies the toggle to the group and to all of
        /// its children, then rebuilds the list. This overrides per-child hiding from
        /// HideShowNonAuth until the next UpdateTable reapplies it.
        /// </summary>
        private void collapseChanged(object sender, UIUtils.APInfo data, bool toCollapse)
        {
            var ssiditem = SSIDColl.FirstOrDefault(x => x.data.SSID == data.SSID);
            if (ssiditem != null)
            {
                ssiditem.groupCollapsed = toCollapse;
                foreach (var bssiditem in ssiditem.childList)
                {
                    bssiditem.isCollapsed = toCollapse;
                }
                updateFilteredColl();
            }
        }

        /// <summary>
        /// Iterates over snapshots of the group list and of each child list, because removing from
        /// a collection while enumerating it throws. Children not refreshed in the latest
        /// UpdateTable are removed, and a group left with no children is removed as well.
        /// </summary>
        public void CleanUpOldAPs()
        {
            foreach(var ssiditem in SSIDColl.ToList())
            {
                foreach(var bssiditem in ssiditem.childList.Where(x => !x.updated).ToList())
                {
                    UIUtils.StaticLogger.logger.SendVerbose("removing bssid " + bssiditem.data.BSSID + " " + bssiditem.data.SSID);
                    ssiditem.childList.Remove(bssiditem);
                }
                if (ssiditem.childList.Count <= 0)
                {
                    UIUtils.StaticLogger.logger.SendVerbose("removing ssid " + ssiditem.data.SSID);
                    SSIDColl.Remove(ssiditem);
                }
            }
        }

    }

    public partial class StaticTable
    {
        /// <summary>
        /// Flat list with one row per BSSID and no grouping; this is the collection StaticTable
        /// exposes.
        /// </summary>
        public ObservableCollection<APItem> fullColl = new ObservableCollection<APItem>();
        private SolidColorBrush evenbrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 241, 241, 241));
        private SolidColorBrush oddbrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 250, 250, 250));
        /// <summary>
        /// Per BSSID, whether it appeared in the current scan; entries still false after an update
        /// are pruned by CleanUpTable.
        /// </summary>
        private Dictionary<string, bool> _BSSIDToUpdate = new Dictionary<string, bool>();
        private double _highestscore = 0;
        private bool _toNormalize = true;
        private bool _isDriverScoring = false;

        private bool _isHighContrast = false;
        public StaticTable(UIHelper helper)
        {
            _helper = helper;
            _toNormalize = !_helper.isNormalizingDisabled();
            _helper.HighContrastChanged += _helper_HighContrastChanged;
            _isHighContrast = _helper.isHighContrast();
            _isDriverScoring = _helper.kaps.UsingDriverScoring();
        }
        /// <summary>
        /// Constructor without a helper: scoring and normalization come from the arguments, and
        /// high contrast stays off.
        /// </summary>
        public StaticTable(bool isDriverScoring, bool toNormalizeScore)
        {
            _isDriverScoring = isDriverScoring;
            _toNormalize = toNormalizeScore;
        }

        private void _helper_HighContrastChanged(object sender, bool bOn)
        {
            _isHighContrast = bOn;
            if (fullColl != null)
            {
                foreach (var item in fullColl)
                {
                    item.setHighContrast(_isHighContrast);
                }
            }
        }
        /// <summary>
        /// Marks every known BSSID as unseen. Each incoming AP then updates or adds its row, keyed
        /// by BSSID, and is marked seen, while the highest raw score is tracked. CleanUpTable drops
        /// rows missing from this scan, and the remaining rows are normalized against that score.
        /// An empty list removes every row.
        /// </summary>
        public void UpdateTable(List<UIUtils.APInfo> newinfos)
        {
            _highestscore = 0;
            // Keys are copied with ToList so values can be written while looping.
            foreach (var bssid in _BSSIDToUpdate.Keys.ToList())
            {
                _BSSIDToUpdate[bssid] = false;
            }
            foreach (UIUtils.APInfo ap in newinfos)
            {
                var apitem = fullColl.FirstOrDefault(x => x.data.BSSID == ap.BSSID);

                if (apitem == null)
                {
                    // Rows here get null callbacks, so they have no connect or collapse handling;
                    // the argument that APTable fills from _bShowBSSID is false here.
                    apitem = new APItem(ap, null, null, true, _isHighContrast, false, false);
                    fullColl.Add(apitem);
                }
                apitem.updateStats(ap);
                if (ap.dscore > _highestscore)
                {
                    _highestscore = ap.dscore;
                }
                if (!_BSSIDToUpdate.ContainsKey(ap.BSSID))
                {
                    _BSSIDToUpdate.Add(ap.BSSID, true);
                }
                else
                {
                    _BSSIDToUpdate[ap.BSSID] = true;
                }
            }
            CleanUpTable();
            foreach (APItem item in fullColl)
            {
                item.NormalizeScore(_highestscore, _toNormalize, _isDriverScoring);
            }


        }

        /// <summary>
        /// Removes the row and the tracking entry of every BSSID still marked false. The dictionary
        /// is copied first because entries are removed during the loop.
        /// </summary>
        public void CleanUpTable()
        {
            foreach (var bssid in new Dictionary<string, bool>(_BSSIDToUpdate).Where(x => !x.Value))
            {
                var apitem = fullColl.FirstOrDefault(x => x.data.BSSID == bssid.Key);
                if (apitem != null)
                {
                    fullColl.Remove(apitem);
                }
                _BSSIDToUpdate.Remove(bssid.Key);
            }
        }

    }
}
