/*
 * Exposes one L_IntelligenceEvents row as a typed read-only object whose properties read and
 * convert their column from the stored row dictionary on each access. Missing or unconvertible
 * values come back as the type's default, such as 0 or DateTime.MinValue, instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace AnalyticsDataAccess
{
    /// <summary>
    /// Public shape of an event row as delivered by GetIntelligenceEvents and
    /// UpdatedIntelligenceEvents.
    /// </summary>
    public interface IIntelligenceEvents : IBaseDBRow
    {
        DateTime Time { get; }
        int ProviderID { get; }
        int Type { get; }
        int Category { get; }

        int EventToClear { get; }
        string EAVData { get; }
    }

    #region IIntelligenceEvents
    internal class IntelligenceEventsRow : SqliteDBRow, IIntelligenceEvents
    {
        internal IntelligenceEventsRow(SortedList<string, object> row) : base(row) { }

        /// <summary>
        /// The ID read here is what the incremental reads store as their last position for this
        /// table.
        /// </summary>
        public long ID { get { return this.IDKey; } }
        public DateTime Time { get { return this.GetColumnByName<DateTime>(COLUMN_TIME); } }
        public int ProviderID { get { return this.GetColumnByName<int>(COLUMN_PROVIDERID); } }
        public int Type { get { return this.GetColumnByName<int>(COLUMN_TYPE); } }
        public int Category { get { return this.GetColumnByName<int>(COLUMN_CATEGORY); } }
        public int EventToClear { get { return this.GetColumnByName<int>(COLUMN_EVENTTOCLEAR); } }
        public string EAVData { get { return this.GetColumnByName<string>(COLUMN_EAVDATA); } }

        private const string COLUMN_TIME = "Time";
        private const string COLUMN_PROVIDERID = "ProviderID";
        private const string COLUMN_TYPE = "Type";
        private const string COLUMN_CATEGORY = "Category";
        private const string COLUMN_EVENTTOCLEAR = "EventToClear";
        private const string COLUMN_EAVDATA = "EAVData";
    }
    #endregion
}
