/*
 * Wraps a single SQLite connection that is opened once in the constructor. Every use goes through
 * one lock, and raw SQL text is run either as a non-query or as a row-by-row read. Failures are
 * logged through StaticLogger rather than thrown, so they surface as 0 rows, an empty list, or
 * IsReady returning false. Callers should check IsReady after construction. Dispose (or the
 * finalizer) first closes the connection through Cleanup, and only an explicit Dispose then
 * disposes it and sets it to null.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;

namespace MibeDor
{
    public class SQLiteDBUtils : IDisposable
    {
        private bool _bDisposed = false;
        private bool _bCleanedUp = false;
        private SqliteConnection _sqlConnection;
        /// <summary>
        /// The file name replaces {0} as given. The read-only variant appends Mode=ReadOnly.
        /// </summary>
        private const string _strDBConnectionString = "Data Source={0}";
        private const string _strDBConnectionStringReadOnly = "Data Source={0};Mode=ReadOnly";
        private readonly object _oLockSQLConnection = new object();

        /// <summary>
        /// If Open throws, _sqlConnection stays non-null but closed. IsReady then returns false,
        /// and later queries fail and are logged rather than reporting a NULL connection.
        /// </summary>
        public SQLiteDBUtils(string strDBFileName, bool bReadOnly = false)
        {
            try
            {
                string strConnectionString = _strDBConnectionString;
                if (bReadOnly)
                {
                    strConnectionString = _strDBConnectionStringReadOnly;
                }
                lock (_oLockSQLConnection)
                {
                    _sqlConnection = new SqliteConnection(string.Format(strConnectionString, strDBFileName));
                    _sqlConnection.Open();
                }
                StaticLogger.logger.SendInfo("SQLiteDBUtils open connection SUCCESS");
            }
            catch (SqliteException sqlEx)
            {
                StaticLogger.logger.SendError(string.Format("SQLiteDBUtils FAILED with SqliteException -> {0} - {1}",
                    sqlEx.SqliteErrorCode, sqlEx.Message));
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError(string.Format("SQLiteDBUtils FAILED with exception -> {0}", ex));
            }
        }

        /// <summary>
        /// Returns true only when the connection exists and its state is Open.
        /// </summary>
        public bool IsReady()
        {
            bool bReady = false;
            lock (_oLockSQLConnection)
            {
                if (_sqlConnection != null && _sqlConnection.State == ConnectionState.Open)
                {
                    bReady = true;
                }
            }
            return bReady;
        }

        /// <summary>
        /// The finalizer passes false, so the connection is closed through Cleanup but not disposed
        /// or set to null.
        /// </summary>
        ~SQLiteDBUtils()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _bDisposed makes repeated calls no-ops. On the explicit path, the connection is set to
        /// null after disposal, so later Execute calls log a NULL-connection error.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!_bDisposed)
            {
                Cleanup();
                if (bDisposing)
                {
                    lock (_oLockSQLConnection)
                    {
                        if (_sqlConnection != null)
                        {
                            _sqlConnection.Dispose();
                            _sqlConnection = null;
                        }
                    }
                }
                _bDisposed = true;
            }
        }

        /// <summary>
        /// _bCleanedUp ensures Close is attempted only once. A failure during Close is logged, and
        /// the flag is still set.
        /// </summary>
        private void Cleanup()
        {
            if (!_bCleanedUp)
            {
                lock (_oLockSQLConnection)
                {
                    if (_sqlConnection != null)
                    {
                        try
                        {
                            _sqlConnection.Close();
                        }
                        catch (SqliteException sqlEx)
                        {
                            StaticLogger.logger.SendError(string.Format("SQLiteDBUtils::Cleanup FAILED with SqliteException -> {0} - {1}",
                             sqlEx.SqliteErrorCode, sqlEx.Message));
                        }
                        catch (Exception ex)
                        {
                            StaticLogger.logger.SendError(string.Format("SQLiteDBUtils::Cleanup FAILED with exception -> {0}", ex));
                        }
                    }
                }
                _bCleanedUp = true;
            }
        }

        /// <summary>
        /// strSQL runs exactly as given, with no parameters. The result is ExecuteNonQuery's count
        /// of affected rows, and 0 on any failure, which looks the same as a statement that changed
        /// nothing.
        /// </summary>
        public int ExecuteInsert(string strSQL)
        {
            int iRowsAdded = 0;
            try
            {
                lock (_oLockSQLConnection)
                {
                    if (_sqlConnection != null)
                    {
                        using (SqliteCommand command = _sqlConnection.CreateCommand())
                        {
                            command.CommandText = strSQL;
                            iRowsAdded = command.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        StaticLogger.logger.SendError("SQLiteDBUtils::ExecuteInsert _sqlConnection is NULL");
                    }
                }
            }
            catch (SqliteException sqlEx)
            {
                StaticLogger.logger.SendError(string.Format("SQLiteDBUtils::ExecuteInsert FAILED with SqliteException -> {0} - {1}",
                    sqlEx.SqliteErrorCode, sqlEx.Message));
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError(string.Format("SQLiteDBUtils::ExecuteInsert FAILED with exception -> {0}", ex));
            }
            return iRowsAdded;
        }

        /// <summary>
        /// Each row becomes a SortedList keyed by column name, so columns come back sorted by name
        /// rather than in SELECT order, and NULL columns hold DBNull.Value. Duplicate column names,
        /// such as two columns both named id, make Add throw. That exception is logged, and the
        /// rows read before it are still returned.
        /// </summary>
        public List<SortedList<string,object>> ExecuteQuery(string strSQL)
        {
            var listQueryResults = new List<SortedList<string, object>>();
            try
            {
                lock (_oLockSQLConnection)
                {
                    if (_sqlConnection != null)
                    {
                        using (SqliteCommand command = _sqlConnection.CreateCommand())
                        {
                            command.CommandText = strSQL;
                            // The reader and command are disposed before the lock is released, so
                            // no other caller can use the connection while a read is open.
                            using (SqliteDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var row = new SortedList<string, object>();
                                    for (int i = 0; i < reader.FieldCount; i++)
                                    {
                                        row.Add(reader.GetName(i), reader.GetValue(i));
                                    }
                                    listQueryResults.Add(row);
                                }
                            }
                        }
                    }
                    else
                    {
                        StaticLogger.logger.SendError("SQLiteDBUtils::ExecuteQuery _sqlConnection is NULL");
                    }
                }
            }
            catch (SqliteException sqlEx)
            {
                StaticLogger.logger.SendError(string.Format("SQLiteDBUtils::ExecuteQuery FAILED with SqliteException -> {0} - {1}",
                    sqlEx.SqliteErrorCode, sqlEx.Message));
            }
            catch (Exception ex)
            {
                StaticLogger.logger.SendError(string.Format("SQLiteDBUtils::ExecuteQuery FAILED with exception -> {0}", ex));
            }
            return listQueryResults;
        }
    }
}
