/*
 * Builds a throwaway activity-log SQLite database, points the analytics layer at it and checks the
 * notices UIHelper derives from it. It also checks two pieces of UI data arithmetic: the usage
 * graph's axis and app category lookup. ActivityLog writes the rows. The first test passes that
 * file to AnalyticsHelper.InitFakeAnalytics, drives UIHelper.checkForDBEvents with a window start,
 * reads GetNotifications, and calls AnalyticsHelper.Cleanup in finally. The other two tests build
 * TrafficByCategoryData and AppData directly and need no database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using UIUtils;
using Xunit;
using Zalrevia;

namespace ICPS.Tests
{
    public class AppTests
    {
        /// <summary>
        /// Each call makes its own temporary directory, so every test gets a fresh file. Rows are
        /// inserted in argument order and take IDs 1, 2, 3 and so on from the INTEGER PRIMARY KEY,
        /// with Category and EventToClear fixed at 0. The returned path is what the code under test
        /// opens.
        /// </summary>
        private static string ActivityLog(params (string time, int provider, int type, string eav)[] events)
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory("icps").FullName, "ActivityLog.db");
            // Pooling=False means disposing this connection really closes the file, so no pooled
            // handle from the setup stays open while the code under test reads it.
            using (var db = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
            {
                db.Open();
                using (var create = db.CreateCommand())
                {
                    create.CommandText = "CREATE TABLE L_IntelligenceEvents (ID INTEGER PRIMARY KEY, Time TEXT, ProviderID INTEGER, Type INTEGER, Category INTEGER, EventToClear INTEGER, EAVData TEXT)";
                    create.ExecuteNonQuery();
                }
                foreach (var e in events)
                {
                    using (var insert = db.CreateCommand())
                    {
                        insert.CommandText = "INSERT INTO L_IntelligenceEvents (Time, ProviderID, Type, Category, EventToClear, EAVData) VALUES ($t, $p, $y, 0, 0, $e)";
                        insert.Parameters.AddWithValue("$t", e.time);
                        insert.Parameters.AddWithValue("$p", e.provider);
                        insert.Parameters.AddWithValue("$y", e.type);
                        insert.Parameters.AddWithValue("$e", e.eav);
                        insert.ExecuteNonQuery();
                    }
                }
            }
            return path;
        }

        [Fact]
        public void ActivityLogEventsBecomeCountedNotices_AndALaterWindowClearsThem()
        {
            // Core: two downloads and one real-time audio detection in the window, one download
            // before it. Frontend: one voice better-AP event and a roam to another network.
            string path = ActivityLog(
                ("2026-12-13 08:00:00", 201, 13, "{}"),
                ("2026-12-13 10:00:00", 201, 13, "{}"),
                ("2026-12-13 10:30:00", 201, 13, "{}"),
                ("2026-12-13 10:45:00", 201, 12, "{}"),
                ("2026-12-13 10:50:00", 205, 10, "{\"RTAudioDetected\":\"1\"}"),
                ("2026-12-13 10:55:00", 205, 411, "{\"gatewayMAC\":\"00:11:22:33:44:55\"}"));
            AnalyticsHelper.InitFakeAnalytics(new AnalyticsDataAccess.AnalyticsDataAccess(path));
            // The finally block undoes InitFakeAnalytics even when an assertion fails.
            try
            {
                var helper = new UIHelper(null);
                // The window starts at 09:00, so the 08:00 download falls outside it and only two
                // of the three downloads count; the call is expected to return true for this
                // window.
                Assert.True(helper.checkForDBEvents(new DateTime(2026, 12, 13, 9, 0, 0)));
                // ToDictionary would throw on a repeated type, so GetNotifications must give one
                // entry per kind of notice, with repeated events folded into numOccurances.
                Dictionary<NotificationType, NotificationInfo> notices = helper.GetNotifications().ToDictionary(n => n.type);
                Assert.Equal(2, notices[NotificationType.DL_DETECTED].numOccurances);
                Assert.Equal(Zalrevia.Strings.StringDB.IEDownloadDetected, notices[NotificationType.DL_DETECTED].notificationStr);
                Assert.Equal(1, notices[NotificationType.PRIO1_DETECTED].numOccurances);
                Assert.Equal(1, notices[NotificationType.IE_BETTERAP_VOICE].numOccurances);
                Assert.Equal(4, notices.Count);
                Assert.Contains(NotificationType.DIFF_SSID, notices.Keys);

                // Nothing after noon: each detection is withdrawn; the roam stays until its gateway clears.
                helper.checkForDBEvents(new DateTime(2026, 12, 13, 12, 0, 0));
                Assert.Equal(new[] { NotificationType.DIFF_SSID }, helper.GetNotifications().Select(n => n.type));
            }
            finally
            {
                AnalyticsHelper.Cleanup();
            }
        }

        [Fact]
        public void UsageGraphAxisCoversTheAIBar()
        {
            // 347 MB of AI traffic against 10 MB of calls: the axis rounds up to 400, so no bar passes 100 %.
            var graph = new TrafficByCategoryData(10, 0, 0, 0, 0, 347);
            // The larger category, 347, sets the axis: the test expects 400, and an AI share of
            // 87, which is 347 / 400 = 86.75 rounded.
            Assert.Equal(400, graph.MaxYAxis);
            Assert.Equal(87, graph.AIPercentage);
        }

        [Fact]
        public void AppCategoriesFollowTheServiceNames_UnknownOnesAreNone()
        {
            // The category name maps to a CategoryID. A name that isn't known yields NONE rather
            // than an error, and the debug string then shows "None" after the process name.
            var app = new AppData("game.exe", "Game", ServiceHelper.STR_CATEGORY_GAMES);
            Assert.Equal(ServiceHelper.CategoryID.GAMES, app.categoryID);
            app.updateCategory(ServiceHelper.STR_CATEGORY_WEBDOWNLOADS);
            Assert.Equal(ServiceHelper.CategoryID.WEBDOWNLOAD, app.categoryID);
            app.updateCategory("Not a category");
            Assert.Equal(ServiceHelper.CategoryID.NONE, app.categoryID);
            Assert.StartsWith("game.exe None DAY", app.getDebugString());
        }
    }
}
