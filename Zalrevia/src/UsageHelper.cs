/*
 * Builds per-application and per-category network usage summaries over a day window and a week
 * window, and turns them into observable lists of display items plus per-category traffic totals.
 * GetAppList reads stored usage records from the analytics layer, then getActiveApps adds the
 * processes running now; both accumulate into fullapplist and catlist. updateInternalList
 * refreshes and sorts that data, and UpdateAppLists or GetMore build AppItem collections from the
 * sorted list. A static name-to-description dictionary is shared by every instance and supplies
 * fallback display names. Two helpers compare hex-encoded hardware addresses bit by bit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ZaldeLio;
using AnalyticsDataAccess;
using System.IO;
using UIUtils;

namespace Zalrevia
{
    partial class UsageHelper
    {
        /// <summary>
        /// Static, so every UsageHelper instance reads and writes the same map from an application
        /// name to its description; an entry is only added when the name is absent and the
        /// description is non-empty.
        /// </summary>
        public static Dictionary<string, string> GlobalFriendlyDict = new Dictionary<string, string>();
        /// <summary>
        /// One entry per executable file name, compared case-insensitively; GetAppList rebuilds it
        /// on each call and updateInternalList then reorders it by usage.
        /// </summary>
        public List<AppData> fullapplist;
        /// <summary>
        /// Holds separate entries for the day window and the week window, told apart by IsDay, so
        /// the same category string can appear twice.
        /// </summary>
        public List<CategoryData> catlist;
        /// <summary>
        /// These three collections are cleared and refilled by UpdateAppLists and GetMore; after a
        /// refill, each holds at least one item, a placeholder when nothing qualifies.
        /// </summary>
        public ObservableCollection<AppItem> topAllColl;
        public ObservableCollection<AppItem> topBoostColl;
        public ObservableCollection<AppItem> top15Coll;
        public TrafficByCategoryData trafficByCat;
        public AppItem header;
        /// <summary>
        /// Kept so that items created later, not only those existing when the flag changes, get the
        /// current contrast setting.
        /// </summary>
        private bool _isHighContrast;
        /// <summary>
        /// Starts at DateTime.MinValue and is only changed through JsonCreatedDateTime.
        /// </summary>
        private DateTime jsonNowDate;

        /// <summary>
        /// Only allocates empty containers; no usage data exists until GetAppList runs, directly or
        /// through updateInternalList.
        /// </summary>
        public UsageHelper(UIHelper helper)
        {
            fullapplist = new List<AppData>();
            catlist = new List<CategoryData>();
            topAllColl = new ObservableCollection<AppItem>();
            topBoostColl = new ObservableCollection<AppItem>();
            top15Coll = new ObservableCollection<AppItem>();
            header = new AppItem();
            jsonNowDate = DateTime.MinValue;
            _helper = helper;
        }

        public DateTime JsonCreatedDateTime { get { return jsonNowDate; } set { jsonNowDate = value; } }

        /// <summary>
        /// Stores the flag for later item creation and pushes it to every item already in the three
        /// display collections.
        /// </summary>
        public void highContrastChanged(bool isHighContrast)
        {
            _isHighContrast = isHighContrast;

            foreach (AppItem item in topAllColl)
            {
                item.setHighContrast(isHighContrast);
            }
            foreach (AppItem item in topBoostColl)
            {
                item.setHighContrast(isHighContrast);
            }
            foreach (AppItem item in top15Coll)
            {
                item.setHighContrast(isHighContrast);
            }
        }

        /// <summary>
        /// Fills fullapplist and catlist from the analytics records and then from live processes.
        /// On any exception the method logs the message and returns, which can leave the lists
        /// partly filled. If the analytics object is null, it returns before clearing, so the
        /// previous contents stay.
        /// </summary>
        public void GetAppList()
        {
            AppData tmpAppData = null;
            List<CategoryData> tmpCat = new List<CategoryData>();
            DateTime now = DateTime.Now.ToUniversalTime();
            TimeSpan day = new TimeSpan(24, 0, 0);
            TimeSpan week = new TimeSpan(7, 0, 0, 0);
            // The stored value is either "0" or JSON holding a "Ticks" entry that records when
            // data usage was enabled; it is used to shorten the windows to the time usage has
            // actually been recorded.
            string dataEnabled = ServiceHelper.GetConfigAttributeString("DataUsageEnableTime", "0");
            if (dataEnabled != "0")
            {
                var dict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, Int64>>(dataEnabled);
                if (dict.ContainsKey("Ticks"))
                {
                    var enabledDateTime = new DateTime(dict["Ticks"]);
                    var usageTimeDiff = now - enabledDateTime;
                    // Example: enabled 3 hours ago gives day = week = 3h; enabled 3 days ago keeps
                    // day at 24h and sets week to 3 days. If more than a week has passed, the
                    // setting is reset to "0" and both windows keep their full length.
                    if (usageTimeDiff > week)
                    {
                        ServiceHelper.SetConfigAttribute("DataUsageEnableTime", "0");
                    }
                    else
                    {
                        if (usageTimeDiff < day)
                        {
                            day = usageTimeDiff;
                        }
                        week = usageTimeDiff;
                    }
                }

            }
            try
            {
                // The null check comes before the lists are cleared, so a missing analytics object
                // leaves earlier results in place.
                if (AnalyticsHelper.analytics == null)
                {
                    StaticLogger.logger.SendError("analyticshelper is null!");
                    return;
                }

                string tmpName = "";
                string tmpCatName = "";
                List<IAppDomainStatistics> appDomainStatistics = AnalyticsHelper.analytics
                    .GetAppDomainStatistics(false);
                // Add to the description lookup dictionary
                foreach (var app in appDomainStatistics)
                {
                    // The dictionary is filled in a separate pass before the main loop, so a
                    // record without a description can still borrow one supplied by any other
                    // record in the same batch.
                    if (!GlobalFriendlyDict.ContainsKey(app.Name) && !string.IsNullOrEmpty(app.Description))
                    {
                        AddToGlobalDictionary(app.Name, app.Description);
                    }
                }

                // Both lists are rebuilt from scratch on each call; totals would double if they
                // were kept.
                fullapplist.Clear();
                catlist.Clear();

                foreach (var appDomainStat in appDomainStatistics)
                {
                    // Records are keyed by file name only, so the same executable reported under
                    // different paths merges into one entry and its times add up.
                    tmpName = Path.GetFileName(appDomainStat.Name);
                    tmpAppData = fullapplist.FirstOrDefault(x => x.Name.Equals(tmpName, StringComparison.CurrentCultureIgnoreCase));
                    if (tmpAppData == null)
                    {
                        tmpAppData = new AppData(tmpName, appDomainStat.Description, appDomainStat.Category);
                        fullapplist.Add(tmpAppData);
                    }
                    else
                    {
                        // A repeat record for a known application only updates its category; its
                        // times still accumulate below.
                        tmpAppData.updateCategory(appDomainStat.Category);
                    }
                    tmpCatName = appDomainStat.Category;
                    // The category snapshot has to be taken per record, after earlier records may
                    // have added entries to catlist, or a category would be inserted twice.
                    tmpCat = catlist.Where(x => x.CategoryStr.Equals(tmpCatName, StringComparison.CurrentCultureIgnoreCase)).ToList();
                    tmpAppData.friendlyname = appDomainStat.Description;

                    // Display-name fallback order: the record's own description, then the shared
                    // dictionary, then the file name itself.
                    if (string.IsNullOrEmpty(tmpAppData.friendlyname) && !string.IsNullOrEmpty(tmpAppData.Name))
                    {
                        tmpAppData.friendlyname = GlobalFriendlyDict.ContainsKey(tmpAppData.Name)
                                                ? GlobalFriendlyDict[tmpAppData.Name] : tmpAppData.Name;
                    }

                    // Determine difference between application usage time start/end and our day range
                    TimeSpan start = now - appDomainStat.TimeStart;
                    TimeSpan end = now - appDomainStat.TimeEnd;

                    // end and start are how long ago the record ended and began. Example: a 24h
                    // window and a record from 30h ago to 2h ago gives end = 2h < 24h and start =
                    // 30h, so only the part inside the window, TimeEnd - (now - 24h) = 22h, is
                    // added.
                    if (end < day)
                    {
                        // Determine if recorded usage begins prior to our day range
                        if (start < day)
                        {
                            // No, add all usage time
                            tmpAppData.TotalTimeDay += (appDomainStat.TimeEnd - appDomainStat.TimeStart);
                        }
                        else
                        {
                            // Yes, add the minimum day to end times - we're not able to store usage prior to our day range
                            tmpAppData.TotalTimeDay += (appDomainStat.TimeEnd - (now - day));
                        }
                        // Include usage in Category breakdown
                        updatecatlist(tmpCatName, ServiceHelper.BitsPerSecondToMegaBitsPerSecond(appDomainStat.BandwidthDown), tmpCat, true);
                    }
                    // Same clipping as the day case, against the week window; a record can count
                    // toward both windows.
                    if (end < week)
                    {
                        // Determine if recorded usage begins prior to our week range
                        if (start < week)
                        {
                            // No, add all usage time
                            tmpAppData.TotalTimeWeek += (appDomainStat.TimeEnd - appDomainStat.TimeStart);
                        }
                        else
                        {
                            // Yes, add the minimum week to end times - we're not able to store usage prior to our week range
                            tmpAppData.TotalTimeWeek += (appDomainStat.TimeEnd - (now - week));
                        }
                        // Include usage in Category breakdown
                        updatecatlist(tmpCatName, ServiceHelper.BitsPerSecondToMegaBitsPerSecond(appDomainStat.BandwidthDown), tmpCat, false);
                    }
                }

                // Update list with active applications
                getActiveApps(now, day, week);

                // Overlapping records and live processes can add up to more than the window
                // length, so each total is capped at the window; for example, two 15h records
                // within a 24h day are cut to 24h.
                foreach (var app in fullapplist)
                {
                    if (app.TotalTimeDay > day)
                    {
                        app.TotalTimeDay = day;
                    }
                    if (app.TotalTimeWeek > week)
                    {
                        app.TotalTimeWeek = week;
                    }
                }
            }
            catch (Exception e)
            {
                StaticLogger.logger.SendError("Caught exception in Get App List " + e.Message);
            }
        }

        /// <summary>
        /// Adds processes reported as running by the UI helper into the same lists, creating
        /// entries for applications that have no stored records. Time counts from first connection
        /// up to now. Bandwidth counts at the process's current downstream rate and goes into a
        /// window only if the process connected inside that window.
        /// </summary>
        private void getActiveApps(DateTime now, TimeSpan day, TimeSpan week)
        {
            string tmpName = "";
            AppData tmpAppData = null;
            List<CategoryData> tmpCat = new List<CategoryData>();
            string tmpCatName = "";
            foreach(var app in _helper.getProcessList(true))
            {
                tmpName = Path.GetFileName(app.Name);
                tmpAppData = fullapplist.FirstOrDefault(x => x.Name.Equals(tmpName, StringComparison.CurrentCultureIgnoreCase));
                tmpCatName = app.Category;
                tmpCat = catlist.Where(x => x.CategoryStr.Equals(tmpCatName, StringComparison.CurrentCultureIgnoreCase)).ToList();
                if (tmpAppData == null)
                {
                    tmpAppData = new AppData(tmpName, app.Description, app.Category);
                    fullapplist.Add(tmpAppData);
                }
                tmpAppData.friendlyname = app.Description;

                if (string.IsNullOrEmpty(tmpAppData.friendlyname) && !string.IsNullOrEmpty(tmpAppData.Name))
                {
                    tmpAppData.friendlyname = GlobalFriendlyDict.ContainsKey(tmpAppData.Name)
                                            ? GlobalFriendlyDict[tmpAppData.Name] : tmpAppData.Name;
                }

                // Determine difference between application usage time start/end and our day range
                TimeSpan start = now - app.TimeFirstConnected;

                // Inside the window, the live duration is added to the stored records; for
                // example, a process connected 2h ago adds 2h.
                if (start < day)
                {
                    tmpAppData.TotalTimeDay += (now - app.TimeFirstConnected);
                }
                else
                {
                    // A process connected before the window began covered the whole window, so the
                    // total is set, not added, to the window length.
                    tmpAppData.TotalTimeDay = day;
                }
                if (start < week)
                {
                    tmpAppData.TotalTimeWeek += (now - app.TimeFirstConnected);
                }
                else
                {
                    tmpAppData.TotalTimeWeek = week;
                }
                // Unlike the time totals, category bandwidth is recorded only for processes that
                // connected inside the window.
                if (start < day)
                {
                    updatecatlist(tmpCatName, ServiceHelper.BitsPerSecondToMegaBitsPerSecond(app.BandwidthDown.Bandwidth), tmpCat, true);
                }
                if (start < week)
                {
                    updatecatlist(tmpCatName, ServiceHelper.BitsPerSecondToMegaBitsPerSecond(app.BandwidthDown.Bandwidth), tmpCat, false);
                }
            }
        }

        // All below fields are derived from fullapplist
        // | Top All Apps (Get Top 5) | Top Boosted Apps (Get Top 3) | Get More/Top15Coll (Get Top 15) |
        private List<AppData> updateInternalList(bool isDaySelected)
        {
            // Each call re-reads all usage data, so sorting always works on fresh totals.
            GetAppList();
            List<AppData> tmpApplist = null;

            // Sort by highest usage
            if (isDaySelected)
            {
                tmpApplist = new List<AppData>(fullapplist.OrderByDescending(x => x.TotalTimeDay.TotalSeconds));
            }
            else
            {
                tmpApplist = new List<AppData>(fullapplist.OrderByDescending(x => x.TotalTimeWeek.TotalSeconds));
            }

            // Rebuilding fullapplist in sorted order is what the callers depend on: their Take(n)
            // calls pick the highest-usage entries.
            fullapplist.Clear();
            foreach(var app in tmpApplist)
            {
                // Apps with no name cause a black bar in the UI
                if ((!string.IsNullOrEmpty(app.friendlyname)) || !string.IsNullOrEmpty(app.Name))
                {
                    fullapplist.Add(app);
                }
                else
                {
                    StaticLogger.logger.SendInfo("Dropping app with no name or friendly name");
                }
            }

            // The returned list still contains the entries dropped above; the callers use the
            // reordered fullapplist.
            return tmpApplist;
        }

        /// <summary>
        /// Refreshes data, then fills three lists: up to 5 overall, up to 3 from the category the
        /// given mode boosts, and up to 15 overall. Afterwards it sets per-category traffic totals
        /// for the selected window. ModeToBoostedCat must contain the mode, or the dictionary
        /// lookup throws.
        /// </summary>
        public void UpdateAppLists(UIUtils.ServiceHelper.ModeID mode, bool isDaySelected)
        {
            updateInternalList(isDaySelected);
            AppItem item = null;
            List<string> namelist = new List<string>();

            topAllColl.Clear();
            topBoostColl.Clear();
            // add top 5 regardless of Category
            bool isFirst = true;

            // Entries with any day or week time qualify, whichever window is selected. Take(5)
            // runs before the duplicate friendly-name check, so repeated names leave fewer than
            // five items.
            foreach (var app in fullapplist.Where(x => x.TotalTimeDay.TotalSeconds > 0 || x.TotalTimeWeek.TotalSeconds > 0).Take(5))
            {
                if (!namelist.Contains(app.friendlyname))
                {
                    item = new AppItem(app, isFirst, false, _isHighContrast);
                    // Flips after each added item, so items get alternating values starting with
                    // true.
                    isFirst = !isFirst;
                    item.UpdateLabels(isDaySelected);
                    topAllColl.Add(item);
                    namelist.Add(app.friendlyname);
                }
            }

            // A null-data placeholder is added, so the bound list never shows empty.
            if (topAllColl.Count == 0)
            {
                topAllColl.Add(new AppItem(null, isFirst, true, _isHighContrast));
            }

            List<string> boostList = new List<string>();

            // add top 3 based on the current Mode (A-Boost)
            isFirst = true;
            // Keeps only entries whose category ID matches the one boosted for the current mode,
            // still ordered by usage.
            foreach (AppData app in fullapplist.Where(x => x.categoryID == UIUtils.ServiceHelper.ModeToBoostedCat[mode] && (x.TotalTimeDay.TotalSeconds > 0 || x.TotalTimeWeek.TotalSeconds > 0)).Take(3))
            {
                if (!boostList.Contains(app.friendlyname))
                {
                    item = new AppItem(app, isFirst, false, _isHighContrast);
                    isFirst = !isFirst;
                    item.UpdateLabels(isDaySelected);
                    topBoostColl.Add(item);
                    StaticLogger.logger.SendVerbose("Friendly name : " + app.friendlyname);
                    boostList.Add(app.friendlyname);
                }
            }
            if (topBoostColl.Count == 0)
            {
                topBoostColl.Add(new AppItem(null, isFirst, true, _isHighContrast));
            }
            // Get top 15 regardless of Category
            List<string> getmorelist = new List<string>();
            top15Coll.Clear();
            isFirst = true;
            foreach (var app in fullapplist.Where(x => x.TotalTimeDay.TotalSeconds > 0 || x.TotalTimeWeek.TotalSeconds > 0).Take(15))
            {
                if (!getmorelist.Contains(app.friendlyname))
                {
                    item = new AppItem(app, isFirst, false, _isHighContrast);
                    isFirst = !isFirst;
                    item.UpdateLabels(isDaySelected);
                    top15Coll.Add(item);
                    getmorelist.Add(app.friendlyname);
                }
            }
            if (top15Coll.Count == 0)
            {
                top15Coll.Add(new AppItem(null, isFirst, true, _isHighContrast));
            }
            // Each GetUsageMB call rebuilds the category dictionary from catlist for the chosen
            // window.
            double aiMB = GetUsageMB(ServiceHelper.CategoryID.AI, isDaySelected);
            double voiceMB = GetUsageMB(ServiceHelper.CategoryID.REALTIME, isDaySelected);
            double streamingMB = GetUsageMB(ServiceHelper.CategoryID.STREAMING, isDaySelected);
            double gamingMB = GetUsageMB(ServiceHelper.CategoryID.GAMES, isDaySelected);
            // Downloads and web downloads are shown as one figure.
            double downloadMB = GetUsageMB(ServiceHelper.CategoryID.DOWNLOAD, isDaySelected) + GetUsageMB(ServiceHelper.CategoryID.WEBDOWNLOAD, isDaySelected);
            // Productivity mode boosts the Default category (ServiceHelper.ModeToBoostedCat).
            double productivityMB = GetUsageMB(ServiceHelper.CategoryID.DEFAULT, isDaySelected);
            trafficByCat = new TrafficByCategoryData(voiceMB, gamingMB, streamingMB, productivityMB, downloadMB, aiMB);
        }

        /// <summary>
        /// Refreshes data and rebuilds only the 15-item list, in the same way as the last list in
        /// UpdateAppLists.
        /// </summary>
        public void GetMore(bool isDaySelected)
        {
            updateInternalList(isDaySelected);
            // Get top 15 regardless of Category
            List<string> getmorelist = new List<string>();
            AppItem item = null;
            top15Coll.Clear();
            bool isFirst = true;
            foreach (var app in fullapplist.Where(x => x.TotalTimeDay.TotalSeconds > 0 || x.TotalTimeWeek.TotalSeconds > 0).Take(15))
            {
                if (!getmorelist.Contains(app.friendlyname))
                {
                    item = new AppItem(app, isFirst, false, _isHighContrast);
                    isFirst = !isFirst;
                    item.UpdateLabels(isDaySelected);
                    top15Coll.Add(item);
                    getmorelist.Add(app.friendlyname);
                }
            }
            if (top15Coll.Count == 0)
            {
                top15Coll.Add(new AppItem(null, isFirst, true, _isHighContrast));
            }
        }

        public void ClearLists()
        {
            topAllColl.Clear();
            topBoostColl.Clear();
            top15Coll.Clear();
        }

        /// <summary>
        /// Matches an entry by substring of its category string and by window, then adds the
        /// converted bandwidth to it; otherwise it appends a new entry to catlist. tmpCat is the
        /// caller's snapshot, so entries added here are not visible to it.
        /// </summary>
        private void updatecatlist(string catName, decimal bandWidth, List<CategoryData> tmpCat, bool isDay)
        {
            CategoryData tmpCatObject = tmpCat.FirstOrDefault(i => i.CategoryStr.Contains(catName) && i.IsDay == isDay);
            if (tmpCatObject == null)
            {
                catlist.Add(new CategoryData(catName, isDay, (double)bandWidth));
            }
            else
            {
                tmpCatObject.DownloadMB += (double)bandWidth;
            }
        }

        /// Private function to create a list of categories
        private Dictionary<int, double> ProcessCategoryList(bool isDay)
        {
            // Maps each category string of the chosen window to its CategoryID by position in
            // ServiceHelper.categoryStrs and sums the values per ID. Unrecognised strings are
            // logged and counted under DEFAULT, which feeds the productivity figure.
            Dictionary<int, double> dict = new Dictionary<int, double>();
            foreach (var cat in catlist.Where(i => i.IsDay == isDay))
            {
                ServiceHelper.CategoryID cid;
                if (ServiceHelper.categoryStrs.Contains(cat.CategoryStr))
                {
                    // This cast relies on categoryStrs being ordered exactly like the CategoryID
                    // values.
                    cid = (ServiceHelper.CategoryID)ServiceHelper.categoryStrs.IndexOf(cat.CategoryStr);
                }
                else
                {
                    StaticLogger.logger.SendInfo("Got funky Category -- " + cat.CategoryStr);
                    cid = ServiceHelper.CategoryID.DEFAULT;
                }

                int catId = (int)cid;

                if (dict.ContainsKey(catId))
                {
                    dict[catId] += cat.DownloadMB;
                }
                else
                {
                    dict.Add(catId, cat.DownloadMB);
                }
            }
            return dict;
        }

        /// <summary>
        /// Missing categories return 0, so callers can add figures without checks.
        /// </summary>
        private double GetUsageMB(ServiceHelper.CategoryID catID, bool isDaySelected)
        {
            Dictionary<int, double> catList = ProcessCategoryList(isDaySelected);
            if (catList.ContainsKey((int)catID))
            {
                return catList[(int)catID];
            }
            return 0;
        }

        /// <summary>
        /// Return if 2 MAC addresses differ by 1 bit (XOR can be used also).
        /// </summary>
        /// <param name="address1">First MAC Address.</param>
        /// <param name="address2">Second MAC Address.</param>
        public bool AddressesDifferByOneBit(string address1, string address2)
        {
            // convert to bytearrays ...
            Byte[] bytes1 = this.ParseAddressToBytes(address1);
            // bytes2 must be at least as long as bytes1, since the loop indexes both with the
            // length of bytes1.
            Byte[] bytes2 = this.ParseAddressToBytes(address2);

            // Counts differing bits across all bytes and stops early once it passes 1.
            int count = 0;

            // compare all bytes
            for (int i = 0; i < bytes1.Length; i++)
            {
                Byte xorOne = (Byte)(bytes1[i] ^ bytes2[i]);

                while (xorOne != 0)
                {
                    // Clearing the lowest set bit each pass counts set bits; for example, 0x06
                    // takes two passes, giving 2.
                    xorOne &= (byte)(xorOne - 1);
                    count++;
                }

                // A second differing bit anywhere is enough to return false, so later bytes are
                // skipped.
                if (count > 1)
                {
                    return false;
                }
            }

            // Identical addresses, with 0 differing bits, also return true. Example: "0A" against
            // "0B" XORs to 0x01, one bit, which gives true.
            return (count == 1 || count == 0);
        }

        /// <summary>
        /// Pareses a MAC address (12 hex digits without dashes/colons) to 6 byte[] array
        /// </summary>
        /// <param name="address">MAC Address to parse.</param>
        public Byte[] ParseAddressToBytes(string address)
        {
            // Expects an even number of hex digits; each pair becomes one byte, so "1A2B" gives {
            // 0x1A, 0x2B }.
            byte[] bytes = new byte[address.Length / 2];

            for (int i = 0; i < address.Length; i += 2)
            {
                // Convert.ToByte with base 16 throws FormatException on a pair that is not hex.
                bytes[i / 2] = Convert.ToByte(address.Substring(i, 2), 16);
            }

            return bytes;
        }

        /// <summary>
        /// Uses indexer assignment, so an existing key is overwritten instead of throwing.
        /// </summary>
        public void AddToGlobalDictionary(string key, string frname)
        {
            GlobalFriendlyDict[key] = frname;
        }
    }
}
