/*
 * Holds one shared analytics data-access object for the app and defines plain data holders for
 * per-app usage and per-category download figures. Init opens the store on the activity log
 * database, InitFakeAnalytics puts any supplied implementation in its place, and Cleanup releases
 * it. Callers reach the store through the public static field between those calls. AppData turns a
 * category string into a CategoryID, using ServiceHelper's category list as the string table.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AnalyticsDataAccess;
using System.Collections.Concurrent;
using UIUtils;
using static UIUtils.StaticLogger;




namespace Zalrevia
{
	public static class AnalyticsHelper
	{
		/// <summary>
		/// Stored with an environment variable placeholder; Init expands it at run time before
		/// opening the database.
		/// </summary>
		private static string _logDBFile = "%programdata%\\Intel\\Connectivity\\ActivityLog\\ActivityLog.db";

		public static IAnalyticsDataAccess analytics = null;

		public static void Init()
		{
			analytics = new AnalyticsDataAccess.AnalyticsDataAccess(Environment.ExpandEnvironmentVariables(_logDBFile));
		}
		// This function grab AnalyticsDataAccess to test.
		public static void InitFakeAnalytics(IAnalyticsDataAccess _analyticsDataAccess)
		{
			analytics = _analyticsDataAccess;
		}

		public static void Cleanup()
		{
			if (analytics != null)
			{
				// Setting the field to null after Dispose makes a second Cleanup a no-op and lets
				// Init create a fresh instance.
				analytics.Dispose();
				analytics = null;
			}
		}
	}

	public partial class AppData
	{
		public string Name, friendlyname;
		public string categoryStr = "";

		public TimeSpan TotalTimeDay, TotalTimeWeek;
		public AppData(string name, string frname, string Category)
			: this(name, frname, Category, TimeSpan.Zero, TimeSpan.Zero)
		{
		}
		public AppData(string name, string frname, string Category, TimeSpan day, TimeSpan week)
		{
			Name = name;
			friendlyname = frname;

			updateCategory(Category);

			TotalTimeDay = day;
			TotalTimeWeek = week;

		}

		public void updateCategory(string categoryString)
		{
			// The lookup is skipped when the string is unchanged, so repeated updates with the
			// same category do no work.
			if (categoryStr != categoryString)
			{
				if (ServiceHelper.categoryStrs.Contains(categoryString))
				{
					// The string's position in categoryStrs is cast to the enum, so that list must
					// stay in the same order as CategoryID's values.
					categoryID = (ServiceHelper.CategoryID)ServiceHelper.categoryStrs.IndexOf(categoryString);
				}
				else
				{
					logger.SendInfo("Got funky Category -- " + categoryString);
					// Unknown category strings map to NONE instead of throwing.
					categoryID = (ServiceHelper.CategoryID)(ServiceHelper.CategoryID.NONE);
				}
				categoryStr = categoryString;
			}
		}

		// could be useful as helper / debug function
		public string getDebugString()
		{
			return Name + " " + ServiceHelper.categoryStrs[(int)categoryID] +
				" DAY " + TotalTimeDay.Hours + " hrs " + TotalTimeDay.Minutes + " mins " + TotalTimeDay.Seconds + " secs " +
				" WEEK " + TotalTimeWeek.Hours + " hrs " + TotalTimeWeek.Minutes + " mins " + TotalTimeWeek.Seconds + " secs ";
		}
	}

	public class CategoryData
	{
        public string CategoryStr;
        public bool IsDay;
        public double DownloadMB;

        public CategoryData(string categoryStr, bool isDay, double downloadMB)
        {
            CategoryStr = categoryStr;
            IsDay = isDay;
            DownloadMB = downloadMB;
        }
    }
}
