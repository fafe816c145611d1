/*
 * Gives every typed row its ID and a shared way to read a named column from the dictionary a query
 * produced without throwing.
 */
using System;
using System.Collections.Generic;


namespace AnalyticsDataAccess
{
    public interface IBaseDBRow
    {
        long ID { get; }
    }

    internal class SqliteDBRow
    {
        private const string COLUMN_ID = "ID";

        protected SortedList<string, object> _row;
        internal SqliteDBRow(SortedList<string, object> row) { _row = row; }

        /// <summary>
        /// The SortedList indexer throws for a missing key; that is caught, so a missing column and
        /// a null row both return null.
        /// </summary>
        protected object GetColumnByName(string strName)
        {
            object retval = null;
            if (_row != null)
            {
                try
                {
                    retval = _row[strName];
                }
                catch (Exception) { }
            }
            return retval;
        }
        /// <summary>
        /// For example, a stored long 42 read as int gives 42, while the text "abc" read as int
        /// fails conversion and gives 0.
        /// </summary>
        protected T GetColumnByName<T>(string strName)
        {
            T retval = default(T);
            object oColumn = GetColumnByName(strName);
            if (oColumn != null)
            {
                try
                {
                    retval = (T)Convert.ChangeType(oColumn, typeof(T));
                }
                catch (Exception) { }
            }
            return retval;
        }
        protected long IDKey { get { return this.GetColumnByName<long>(COLUMN_ID); } }

    }



}
