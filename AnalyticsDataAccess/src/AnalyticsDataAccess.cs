/*
 * Reads rows from a local SQLite database through SQLiteDBUtils and, while anyone is subscribed to
 * its update events, runs a background worker that waits on a named global event signalled when
 * the database changes. Each signal becomes a progress report, whose handler queries both log
 * tables for rows with an ID above the last one seen and raises the matching event with only the
 * new rows. A per-table last-ID map is shared by the public getters and that handler, so every
 * read that returns rows moves the starting point of the next one. Disposal sets a close event and
 * cancels the worker before it releases the wait handles and the database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Tracing;
using System.Security.AccessControl;
using System.Threading;
using MibeDor;



namespace AnalyticsDataAccess
{
    #region Analytics Data Access

    /// <summary>
    /// Contract for callers: a one-row machine record, incremental reads of two log tables, and
    /// push events that deliver the same incremental rows as they arrive.
    /// </summary>
    public interface IAnalyticsDataAccess : IDisposable
    {
        IMachineData GetMachineData();
        List<IAppDomainStatistics> GetAppDomainStatistics(bool bStartFromLastEvent = true);
        List<IIntelligenceEvents> GetIntelligenceEvents(bool bStartFromLastEvent = true);
        event EventHandler<List<IAppDomainStatistics>> UpdatedAppDomainStatistics;
        event EventHandler<List<IIntelligenceEvents>> UpdatedIntelligenceEvents;
    }


    public class AnalyticsDataAccess : IAnalyticsDataAccess
    {
        /// <summary>
        /// Turns one query row, keyed by column name, into a typed row object; GetTTableData uses
        /// it to build its result list.
        /// </summary>
        public delegate T CreateInterfaceFromDBRow<T>(SortedList<string, object> row);


        #region Private Members

        private const string TABLENAME_MachineData = "MachineData";
        private const string TABLENAME_AppDomainStatistics = "L_AppDomainStatistics";
        private const string TABLENAME_IntelligenceEvents = "L_IntelligenceEvents";
        /// <summary>
        /// Milliseconds (15 seconds) between attempts to open the database-updated event while it
        /// does not exist yet.
        /// </summary>
        private const int SLEEP_POLLING_TIME_WAIT_FOR_SERVICE = 15000;

        private bool _bDisposed = false; // to detect redundant calls
        private SQLiteDBUtils _sqliteDBUtils;
        /// <summary>
        /// Highest ID already returned per table, kept as text because it is spliced straight into
        /// the query; "0" means start from the first row.
        /// </summary>
        private Dictionary<string, string> _DictionaryTableNameToIDLastEvent = new Dictionary<string, string>
        {
            { TABLENAME_MachineData, "0" },
            { TABLENAME_AppDomainStatistics, "0" },
            { TABLENAME_IntelligenceEvents, "0" }
        };

        private const string COLUMN_ID = "ID";
        private const string QUERY_MachineDataTable = "Select * from MachineData";
        private const string QUERY_AppDomainStatisticsDataTable = "Select * from L_AppDomainStatistics";
        private const string QUERY_IntelligenceEventsDataTable = "Select * from L_IntelligenceEvents";
        /// <summary>
        /// Opened lazily by OpenDBUpdatedEvent; stays null until the named event exists.
        /// </summary>
        private EventWaitHandle _eventDBUpdated;
        private KillerBackgroundWorker _backgroundWorker = new KillerBackgroundWorker();
        /// <summary>
        /// Manual reset, so once set it stays signalled and every later WaitAny in the worker
        /// returns at once instead of blocking.
        /// </summary>
        private EventWaitHandle _eventClose = new EventWaitHandle(false, EventResetMode.ManualReset);
        /// <summary>
        /// Backing delegates for the custom event accessors; null means no subscribers, which is
        /// what the remove accessors test.
        /// </summary>
        private EventHandler<List<IAppDomainStatistics>> eventHandlerUpdatedAppDomainStatistics;
        private EventHandler<List<IIntelligenceEvents>> eventHandlerUpdatedIIntelligenceEvents;

        #endregion

        #region Public Members

        /// <summary>
        /// Opens the database and wires the worker but starts nothing; polling begins with the
        /// first event subscription. A failed connection is only logged, not thrown, so the
        /// instance is still built.
        /// </summary>
        public AnalyticsDataAccess(string strDBFileName)
        {
            _sqliteDBUtils = new SQLiteDBUtils(strDBFileName, true);

            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            _backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);

            if (_sqliteDBUtils.IsReady())
            {
				ADAStaticLogger.logger.SendInfo("AnalyticsDataAccess init SUCCESS");
            }
            else
            {
				ADAStaticLogger.logger.SendError("AnalyticsDataAccess init FAILED to open DB connection");
            }
        }

        /// <summary>
        /// Tries once to open the named global event with just Synchronize rights, which is enough
        /// to wait on it. Returns false when the event does not exist yet; once it is opened, later
        /// calls return true without reopening.
        /// </summary>
        private bool OpenDBUpdatedEvent()
        {
            bool bResult = true;
            if (_eventDBUpdated == null)
            {
                bResult = EventWaitHandleAcl.TryOpenExisting("Global\\IntelRNDBUpdated", EventWaitHandleRights.Synchronize, out _eventDBUpdated);
            }
            return bResult;
        }
        // destructor
        ~AnalyticsDataAccess()
        {
            // Finalizer path: signals the worker to stop but leaves the managed database object
            // alone.
            Dispose(false);
        }

        public void Dispose()
        {
            // Cleanup sets the close event first, so the worker is told to stop before the
            // handles go.
            Dispose(true);

            // Runs on every Dispose call, while the guarded part runs once; the null checks keep a
            // second call from disposing the handles twice.
            if (_eventDBUpdated != null)
            {
                _eventDBUpdated.Dispose();
                _eventDBUpdated = null;
            }
            if (_eventClose != null)
            {
                _eventClose.Dispose();
                _eventClose = null;
            }

            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// _bDisposed makes this body run once; only the explicit Dispose path (bDisposing true)
        /// releases and nulls the database, after which the getters return an empty list or null.
        /// </summary>
        private void Dispose(bool bDisposing)
        {
            if (!_bDisposed)
            {
                Cleanup();

                if (bDisposing)
                {
                    _sqliteDBUtils.Dispose();
                    _sqliteDBUtils = null;
                }
                _bDisposed = true;
            }
        }

        private void Cleanup()
        {
            if (_eventClose != null)
            {
                _eventClose.Set();
            }

            StoptMonitoring();
        }

        /// <summary>
        /// Appends " where ID &gt; n" using the stored last ID; for example, after a call that
        /// returned IDs 1 to 5 the next query is "Select * from L_AppDomainStatistics where ID &gt;
        /// 5". The ID of the last row in the result becomes the new position, even when
        /// bStartFromLastEvent is false and the whole table was read. An empty result leaves the
        /// position unchanged, and a disposed instance returns an empty list.
        /// </summary>
        private List<T> GetTTableData<T>(string strTableQuery, string strTableName, CreateInterfaceFromDBRow<T> createInterfaceFromDBRow, bool bStartFromLastEvent = true) where T : IBaseDBRow
        {
            List<T> result = new List<T>();

            if (_sqliteDBUtils != null)
            {
                string strFilterQuery = strTableQuery;
                if (bStartFromLastEvent)
                {
                    string strIDLastEvent = "0";
                    if (!_DictionaryTableNameToIDLastEvent.TryGetValue(strTableName, out strIDLastEvent))
                    {
                        strIDLastEvent = "0";
                    }

                    strFilterQuery += (" where ID > " + strIDLastEvent);
                }
                List<SortedList<string, object>> queryResult = _sqliteDBUtils.ExecuteQuery(strFilterQuery);
                if (queryResult.Count > 0)
                {
                    result = queryResult.ConvertAll(x => createInterfaceFromDBRow(x));
                }
                if (result.Count > 0)
                {
                    // The position comes from the final row in the order the query returned them.
                    var latestEvent = result[result.Count - 1];
                    if (latestEvent != null)
                    {
                        _DictionaryTableNameToIDLastEvent[strTableName] = latestEvent.ID.ToString();
                    }
                }
            }

            return result;
        }

        private IAppDomainStatistics CreateAppDomainStatisticsFromDBRow(SortedList<string, object> row)
        {
            return new AppDomainStatisticsRow(row);
        }

        private IIntelligenceEvents CreateIntelligenceEventFromDBRow(SortedList<string, object> row)
        {
            return new IntelligenceEventsRow(row);
        }

        /// <summary>
        /// Returns the first MachineData row, or null when the table is empty or the instance is
        /// disposed; it does not touch the last-ID map.
        /// </summary>
        public IMachineData GetMachineData()
        {
            IMachineData retVal = null;
            if (_sqliteDBUtils != null)
            {
                List<SortedList<string, object>> queryResult = _sqliteDBUtils.ExecuteQuery(QUERY_MachineDataTable);
                if (queryResult.Count > 0)
                {
                    retVal = new MachineDataRow(queryResult[0]);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Shares the stored position with the update handler, so rows returned here are not
        /// delivered again by UpdatedAppDomainStatistics, and the reverse.
        /// </summary>
        public List<IAppDomainStatistics> GetAppDomainStatistics(bool bStartFromLastEvent = true)
        {
            return GetTTableData<IAppDomainStatistics>(QUERY_AppDomainStatisticsDataTable, TABLENAME_AppDomainStatistics, CreateAppDomainStatisticsFromDBRow, bStartFromLastEvent);
        }

        public List<IIntelligenceEvents> GetIntelligenceEvents(bool bStartFromLastEvent = true)
        {
            return GetTTableData<IIntelligenceEvents>(QUERY_IntelligenceEventsDataTable, TABLENAME_IntelligenceEvents, CreateIntelligenceEventFromDBRow, bStartFromLastEvent);
        }

        /// <summary>
        /// Starts the poller at most once; later subscribers reuse the running worker. A worker
        /// that is still stopping after a cancel is queued to start again when it completes.
        /// </summary>
        private void StartMonitoring()
        {
            if (!_backgroundWorker.IsBusy || _backgroundWorker.CancellationPending)
            {
                _backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Only requests cancellation; the worker notices it at the top of its loops, after WaitAny
        /// returns or the 15-second sleep ends.
        /// </summary>
        private void StoptMonitoring()
        {
            _backgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Subscribing starts the shared worker if it is not running; removing the last handler of
        /// this event cancels it, without checking whether UpdatedIntelligenceEvents still has
        /// handlers.
        /// </summary>
        public event EventHandler<List<IAppDomainStatistics>> UpdatedAppDomainStatistics
        {
            add
            {
                this.eventHandlerUpdatedAppDomainStatistics += value;
                StartMonitoring();
            }
            remove
            {
                this.eventHandlerUpdatedAppDomainStatistics -= value;
                if (this.eventHandlerUpdatedAppDomainStatistics == null)
                {
                    StoptMonitoring();
                }
            }
        }
        /// <summary>
        /// Same start and stop rules as UpdatedAppDomainStatistics, acting on the same single
        /// worker.
        /// </summary>
        public event EventHandler<List<IIntelligenceEvents>> UpdatedIntelligenceEvents
        {
            add
            {
                this.eventHandlerUpdatedIIntelligenceEvents += value;
                StartMonitoring();
            }
            remove
            {
                this.eventHandlerUpdatedIIntelligenceEvents -= value;
                if (this.eventHandlerUpdatedIIntelligenceEvents == null)
                {
                    StoptMonitoring();
                }

            }
        }

        /// <summary>
        /// Runs on the worker thread in two phases: first it retries opening the named event every
        /// 15 seconds until the event exists or cancellation is requested, then it blocks on that
        /// event and the close event. Index 0 means the database was updated and is passed on as a
        /// progress report; index 1 means close, and the loop exits once cancellation is seen.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            KillerBackgroundWorker worker = sender as KillerBackgroundWorker;
            if (worker != null)
            {
                //Wait for DB sqlite open before polling with DB notify event
                while (!worker.CancellationPending && _eventDBUpdated == null)
                {
                    OpenDBUpdatedEvent();

                    if (_eventDBUpdated == null)
                    {
                        Thread.Sleep(SLEEP_POLLING_TIME_WAIT_FOR_SERVICE);
                    }
                }

                while (!worker.CancellationPending)
                {
                    try
                    {
                       // Exceptions from the wait, for example once the handles have been
                       // disposed, are swallowed and the loop re-checks cancellation.
                       int index = WaitHandle.WaitAny(new WaitHandle[]{_eventDBUpdated, _eventClose});
                        if (index == 0)
                        {
                            worker.ReportProgress(0);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Runs for each ReportProgress; it reads both tables even when only one event has
        /// subscribers, so both positions advance, and it raises each event only when that table
        /// has new rows and the event has at least one handler.
        /// </summary>
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            List<IAppDomainStatistics> listAppDomainStatistics = GetAppDomainStatistics();
            if (listAppDomainStatistics.Count > 0)
            {
                if (eventHandlerUpdatedAppDomainStatistics != null)
                {
                    eventHandlerUpdatedAppDomainStatistics(this, listAppDomainStatistics);
                }
            }

            List<IIntelligenceEvents> listIntelligenceEvents = GetIntelligenceEvents();
            if (listIntelligenceEvents.Count > 0)
            {
                if (eventHandlerUpdatedIIntelligenceEvents != null)
                {
                    eventHandlerUpdatedIIntelligenceEvents(this, listIntelligenceEvents);
                }
            }
        }
 
        #endregion
    }

    #endregion
}
