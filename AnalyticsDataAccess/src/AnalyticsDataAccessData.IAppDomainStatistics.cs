/*
 * Exposes one L_AppDomainStatistics row as a typed read-only object. The row keeps the column
 * dictionary it was built from, and each property looks up its column by name on every access and
 * converts the value with Convert.ChangeType. A missing column or a value that cannot be converted
 * gives the type's default (null, 0 or DateTime.MinValue) rather than an exception, so callers
 * cannot tell an absent value from a real zero.
 */
using System;
using System.Collections.Generic;


namespace AnalyticsDataAccess
{
    /// <summary>
    /// Public view of an application-domain statistics row; ID comes from IBaseDBRow and is what
    /// the incremental reads use to track their position.
    /// </summary>
    public interface IAppDomainStatistics : IBaseDBRow
    {
        string Name { get; }
        string Path { get; }
        string Description { get; }
        string Category { get; }

        int Priority { get; }
        DateTime TimeStart { get; }
        DateTime TimeEnd { get; }
        int Duration { get; }
        int BandwidthUp { get; }
        int BandwidthDown { get; }

        int NetworkInterfaceType { get; }
        string MACAddress { get; }
        string NetworkName { get; }
        string BSSID { get; }
        int Score { get; }
        string CurrentProfile { get; }
        int Type { get; }
    }

    #region IAppDomainStatistics
    /// <summary>
    /// Nothing is parsed in the constructor, so a bad column only shows up as a default value when
    /// its property is read.
    /// </summary>
    internal class AppDomainStatisticsRow : SqliteDBRow, IAppDomainStatistics
    {
        internal AppDomainStatisticsRow(SortedList<string, object> row) : base(row) { }

        /// <summary>
        /// Satisfies IBaseDBRow.ID from the shared ID column; GetTTableData reads it from the last
        /// row to set the next query's lower bound.
        /// </summary>
        public long ID { get { return this.IDKey; } }
        public string Name { get { return this.GetColumnByName<string>(COLUMN_NAME); } }
        public string Path { get { return this.GetColumnByName<string>(COLUMN_PATH); } }
        public string Description { get { return this.GetColumnByName<string>(COLUMN_DESCRIPTION); } }
        public string Category { get { return this.GetColumnByName<string>(COLUMN_CATEGORY); } }

        public int Priority { get { return this.GetColumnByName<int>(COLUMN_PRIORITY); } }
        /// <summary>
        /// A value stored as text is parsed by Convert.ChangeType using the current culture; text
        /// that cannot be parsed yields DateTime.MinValue.
        /// </summary>
        public DateTime TimeStart { get { return this.GetColumnByName<DateTime>(COLUMN_TIMESTART); } }
        public DateTime TimeEnd { get { return this.GetColumnByName<DateTime>(COLUMN_TIMEEND); } }
        public int Duration { get { return this.GetColumnByName<int>(COLUMN_DURATION); } }
        public int BandwidthUp { get { return this.GetColumnByName<int>(COLUMN_BANDWIDTHUP); } }
        public int BandwidthDown { get { return this.GetColumnByName<int>(COLUMN_BANDWIDTHDOWN); } }
        public int NetworkInterfaceType { get { return this.GetColumnByName<int>(COLUMN_NETWORKINTERFACETYPE); } }
        public string MACAddress { get { return this.GetColumnByName<string>(COLUMN_MACADDRESS); } }
        public string NetworkName { get { return this.GetColumnByName<string>(COLUMN_NETWORKNAME); } }
        public string BSSID { get { return this.GetColumnByName<string>(COLUMN_BSSID); } }
        public int Score { get { return this.GetColumnByName<int>(COLUMN_SCORE); } }
        public string CurrentProfile { get { return this.GetColumnByName<string>(COLUMN_CURRENTPROFILE); } }
        public int Type { get { return this.GetColumnByName<int>(COLUMN_TYPE); } }

        /// <summary>
        /// Column names must match the keys of the row dictionary exactly; a mismatch silently
        /// gives default values instead of failing.
        /// </summary>
        private const string COLUMN_NAME = "Name";
        private const string COLUMN_PATH = "Path";
        private const string COLUMN_DESCRIPTION = "Description";
        private const string COLUMN_CATEGORY = "Category";

        private const string COLUMN_PRIORITY = "Priority";
        private const string COLUMN_TIMESTART = "TimeStart";
        private const string COLUMN_DURATION = "Duration";
        private const string COLUMN_TIMEEND = "TimeEnd";
        private const string COLUMN_BANDWIDTHUP = "BandwidthUp";
        private const string COLUMN_BANDWIDTHDOWN = "BandwidthDown";
        private const string COLUMN_NETWORKINTERFACETYPE = "NetworkInterfaceType";
        private const string COLUMN_MACADDRESS = "MACAddress";
        private const string COLUMN_NETWORKNAME = "NetworkName";
        private const string COLUMN_BSSID = "BSSID";
        private const string COLUMN_SCORE = "Score";
        private const string COLUMN_CURRENTPROFILE = "CurrentProfile";
        private const string COLUMN_TYPE = "Type";
    }
    #endregion
}
