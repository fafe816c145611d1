/*
 * Exposes the MachineData row as a typed read-only object; GetMachineData builds one from the
 * first row of the table. Each property looks up and converts its column by name on every access
 * and returns the type's default when the column is missing or cannot be converted.
 */
using System.Collections.Generic;

namespace AnalyticsDataAccess
{
    /// <summary>
    /// Public view of the machine record; unlike the log tables it is read whole each time and not
    /// tracked by ID.
    /// </summary>
    public interface IMachineData : IBaseDBRow
    {
        string GUID { get; }
        string Country { get; }
        string SystemModel { get; }
        string SystemManufacturer { get; }

        int RivetWired { get; }
        int RivetWireless { get; }
        double DBVersion { get; }
    }

    #region MachineData
    internal class MachineDataRow : SqliteDBRow, IMachineData
    {
        internal MachineDataRow(SortedList<string, object> row) : base(row) { }

        public long ID { get { return this.IDKey; } }
        public string GUID { get { return this.GetColumnByName<string>(COLUMN_GUID); } }
        public string Country { get { return this.GetColumnByName<string>(COLUMN_COUNTRY); } }
        public string SystemModel { get { return this.GetColumnByName<string>(COLUMN_SYSTEMMODEL); } }
        public string SystemManufacturer { get { return this.GetColumnByName<string>(COLUMN_SYSTEMMANUFACTURER); } }
        public int RivetWired { get { return this.GetColumnByName<int>(COLUMN_RIVETWIRED); } }
        public int RivetWireless { get { return this.GetColumnByName<int>(COLUMN_RIVETWIRELESS); } }
        /// <summary>
        /// Converted with Convert.ChangeType, so a version stored as an integer or as numeric text
        /// also reads as a double, while text that cannot be parsed gives 0.
        /// </summary>
        public double DBVersion { get { return this.GetColumnByName<double>(COLUMN_DBVERSION); } }

        private const string COLUMN_GUID = "GUID";
        private const string COLUMN_COUNTRY = "Country";
        private const string COLUMN_SYSTEMMODEL = "SystemModel";
        private const string COLUMN_SYSTEMMANUFACTURER = "SystemManufacturer";
        private const string COLUMN_RIVETWIRED = "RivetWired";
        private const string COLUMN_RIVETWIRELESS = "RivetWireless";
        private const string COLUMN_DBVERSION = "DBVersion";
    }
    #endregion
}
