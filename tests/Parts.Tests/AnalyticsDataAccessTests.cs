/*
 * Builds an activity-log SQLite file by hand and reads it through AnalyticsDataAccess, checking
 * machine data, intelligence events and app/domain statistics. Reads of events and statistics
 * return only rows newer than those the same instance already returned, so the order of calls
 * matters. Columns that are missing or hold values of the wrong kind come back as defaults instead
 * of failing the read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using Xunit;
using ADA = AnalyticsDataAccess;

namespace Parts.Tests
{
    public class AnalyticsDataAccessTests
    {
        /// <summary>
        /// Values are bound by position as $p0, $p1 and so on, so the SQL must use those names.
        /// </summary>
        private static void Exec(SqliteConnection connection, string sql, params object[] values)
        {
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("$p" + i, values[i]);
                }
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Seven positional values in the table's column order: ID, Time, ProviderID, Type,
        /// Category, EventToClear, EAVData.
        /// </summary>
        private const string InsertEvent = "INSERT INTO L_IntelligenceEvents VALUES ($p0, $p1, $p2, $p3, $p4, $p5, $p6)";

        [Fact]
        public void ReadsRowsThenOnlyNewerOnes_MissingOrBadColumnsReadAsDefault()
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory("ada").FullName, "ActivityLog.db");
            // This connection stays open while AnalyticsDataAccess reads the same file, so rows
            // inserted through it later show up on the next read.
            using (var db = new SqliteConnection("Data Source=" + path + ";Pooling=False"))
            {
                db.Open();
                Exec(db, "CREATE TABLE MachineData (ID INTEGER PRIMARY KEY, GUID TEXT, Country TEXT, SystemModel TEXT, SystemManufacturer TEXT, RivetWired INTEGER, RivetWireless INTEGER, DBVersion REAL)");
                Exec(db, "CREATE TABLE L_IntelligenceEvents (ID INTEGER PRIMARY KEY, Time TEXT, ProviderID INTEGER, Type INTEGER, Category INTEGER, EventToClear INTEGER, EAVData TEXT)");
                // No BSSID column; BandwidthUp does not fit an int.
                Exec(db, "CREATE TABLE L_AppDomainStatistics (ID INTEGER PRIMARY KEY, Name TEXT, Category TEXT, TimeEnd TEXT, BandwidthUp INTEGER, BandwidthDown INTEGER)");
                Exec(db, "INSERT INTO MachineData VALUES ($p0, $p1, $p2, $p3, $p4, $p5, $p6, $p7)", 1, "guid-1", "US", "Model", "Maker", 1, 0, 2.5);
                Exec(db, InsertEvent, 1, "2026-12-13 10:05:00", 201, 401, 0, 0, "{\"gatewayMAC\":\"00:11:22:33:44:55\"}");
                // Row 2 has an unparsable time and text in the integer Category column; the read
                // gives DateTime.MinValue and 0 for them.
                Exec(db, InsertEvent, 2, "not a time", 201, 38, "abc", 1, "{}");
                // 3000000000 exceeds int.MaxValue (2147483647), so BandwidthUp reads as 0 while
                // BandwidthDown keeps 5000.
                Exec(db, "INSERT INTO L_AppDomainStatistics VALUES ($p0, $p1, $p2, $p3, $p4, $p5)", 7, "game.exe", "Games", "2026-12-13 09:00:00", 3000000000L, 5000);

                using (var access = new ADA.AnalyticsDataAccess(path))
                {
                    ADA.IMachineData machine = access.GetMachineData();
                    Assert.Equal(("guid-1", "Maker", 1, 2.5), (machine.GUID, machine.SystemManufacturer, machine.RivetWired, machine.DBVersion));

                    List<ADA.IIntelligenceEvents> events = access.GetIntelligenceEvents();
                    Assert.Equal(2, events.Count);
                    Assert.Equal(new DateTime(2026, 12, 13, 10, 5, 0), events[0].Time);
                    Assert.Equal((201, 401, "{\"gatewayMAC\":\"00:11:22:33:44:55\"}"), (events[0].ProviderID, events[0].Type, events[0].EAVData));
                    Assert.Equal((DateTime.MinValue, 0, 1), (events[1].Time, events[1].Category, events[1].EventToClear));
                    // A second call with nothing new returns an empty list, because the instance
                    // remembers the rows it has already returned.
                    Assert.Empty(access.GetIntelligenceEvents());

                    Exec(db, InsertEvent, 3, "2026-12-13 11:00:00", 0, 1, 2, 0, "{}");
                    Assert.Equal(new long[] { 3 }, access.GetIntelligenceEvents().ConvertAll(e => e.ID));
                    // Passing false reads every row, three here, regardless of what was returned
                    // before.
                    Assert.Equal(3, access.GetIntelligenceEvents(false).Count);

                    ADA.IAppDomainStatistics app = Assert.Single(access.GetAppDomainStatistics());
                    Assert.Equal((7L, "game.exe", "Games", new DateTime(2026, 12, 13, 9, 0, 0)), (app.ID, app.Name, app.Category, app.TimeEnd));
                    // The table has no BSSID or Score column, so these read as null and 0.
                    Assert.Equal((0, 5000, null, 0), (app.BandwidthUp, app.BandwidthDown, app.BSSID, app.Score));
                    Assert.Empty(access.GetAppDomainStatistics());
                }
            }
        }
    }
}
