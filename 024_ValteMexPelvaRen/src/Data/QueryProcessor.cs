/*
 * Runs SELECT queries against a set of event DB files, one query at a time per processor instance.
 * A 100 ms timer takes the head of the shared queue under a lock on that queue, records the start
 * time and hands the query dictionary to the first worker thread, where ProcessQuery dispatches it
 * by its QueryType. Every path ends in QueryCompleted, which strips transient keys, marks the
 * processor idle and sets the wait handle that WaitQueryProcessed blocks on. A query dictionary
 * must first pass through PreparQueryObject, which adds WaitHandle, SyncObj, Errrors and Status.
 * GetEvents and Search then queue a multithreaded EventCount for files without a cached count, and
 * a query running past QueryTimeout is abandoned and the worker threads are recreated.
 */
namespace ValteMex.PelvaRen.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Linq;
    using System.Threading;
    using System.Timers;

    using ValteMex.PelvaRen.Common;
    using ValteMex.PelvaRen.WebAccess.Shared;

    /// <summary>
    /// Event log DB file processor.
    /// </summary>
    internal class QueryProcessor : DisposableBase
    {
        /// <summary>
        /// Sets the properties before the timer is enabled, because the first tick can fire on
        /// another thread as soon as Enabled is true.
        /// </summary>
        internal QueryProcessor(int id, EventDbManager manager, List<IDictionary<string, object>> queue)
        {
            this.Id = id;
            this.Manager = manager;
            this.QueryQueue = queue;
            // One worker per hardware thread. Only _threads[0] runs the top-level dispatch; the
            // others take work only from a multithreaded EventCount.
            this._threads = new IgThread[IgThread.NumberOfHwThreads];

            for (int i = 0; i < _threads.Length; i++)
            {
                // Names come out as "Id.ThreadN". For example, processor 2 gets "2.Thread0",
                // "2.Thread1", and so on. HandleQueryTimeout uses the same pattern when it
                // recreates threads.
                _threads[i] = new IgThread { Name = string.Format("{0}.Thread{1}", id, i) };
            }

            // The delegate is built once, so every tick hands the same instance to BeginInvoke.
            _processQuery = new Action<IDictionary<string, object>>(ProcessQuery);

            _processQueryQueueTimer = new System.Timers.Timer();
            // The polling period is 100 ms, and each tick starts at most one query.
            _processQueryQueueTimer.Interval = 100D;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so ProcessQueryQueue
            // never runs on the thread that built the processor.
            _processQueryQueueTimer.Elapsed += new ElapsedEventHandler((Object sender, ElapsedEventArgs e) =>
            {
                ProcessQueryQueue();
            });

            _processQueryQueueTimer.Enabled = true;
        }

        /// <summary>
        /// Cleanup used managed and unmanaged resources.
        /// </summary>
        /// <param name="disposing">True if called from IDisposable.Dispose, false otherwise.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed cleanup happens here. The timer is disabled before the threads are
            // disposed so no tick can dispatch onto a thread that is being torn down.
            if (disposing)
            {
                try
                {
                    _processQueryQueueTimer.Enabled= false;

                    for (int i = 0; i < _threads.Length; i++)
                    {
                        try
                        {
                            _threads[i].Dispose();
                        }
                        catch (Exception ex)
                        {
                            // Each thread failure is logged inside the loop so the remaining
                            // threads are still disposed.
                            LogProxy.Logger.Write(this, string.Format(Resources.Err_DisposingQueryProcessorThread, _threads[i].Name, ex), LogType.Error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    //We're logging and swalloing exception here because we don't won't process exit to be delayed by cleanup code.
                    LogProxy.Logger.Write(this, ex, LogType.Error);
                }
            }
        }

        #region Properties

        internal int Id { get; set; }

        /// <summary>
        /// This list instance also serves as the lock for _currentQueryObj and _lastQueryStartTime.
        /// Every read or write of those fields must hold it.
        /// </summary>
        internal List<IDictionary<string, object>> QueryQueue { get; set; }

        internal EventDbManager Manager { get; set; }

        /// <summary>
        /// True from the moment a query is dequeued until QueryCompleted clears it, including while
        /// EventCount workers are still running.
        /// </summary>
        internal bool IsBusy
        {
            get
            {
                lock (QueryQueue)
                {
                    return _currentQueryObj != null;
                }
            }
        }

        /// <summary>
        /// Elapsed time of the running query, in the same units as HighResTime.GetTime, which the
        /// timeout check treats as seconds. Returns 0 when idle.
        /// </summary>
        internal double CurrentQueryExeTime
        {
            get
            {
                lock (QueryQueue)
                {
                    if (_currentQueryObj == null)
                        return 0D;

                    return HighResTime.GetTime() - _lastQueryStartTime;
                }
            }
        }

        #endregion

        #region Query processing

        /// <summary>
        /// Used by timer to process query queue.
        /// </summary>
        private void ProcessQueryQueue()
        {
            // The timer is stopped for the whole tick so ticks cannot overlap. The finally block
            // restarts it even after the early returns inside the lock.
            _processQueryQueueTimer.Enabled = false;
            try
            {
                lock (QueryQueue)
                {
                    #region if
                    // Only one query runs at a time. While one is current, the tick only checks
                    // for a timeout. For example, a QueryTimeout of 30000 gives a 30 s limit: at
                    // 29 s the tick yields, and at 31 s it abandons the query.
                    if (_currentQueryObj != null)
                    {
                        //If current query object is open more than QueryTimeout - yield
                        if ((HighResTime.GetTime() - _lastQueryStartTime) < Intervals.QueryTimeout / 1000D)
                            return;
                        else
                        {
                            // This runs while the queue lock is held. QueryCompleted takes the
                            // same lock again, which works because Monitor locks are reentrant.
                            HandleQueryTimeout();
                            return;
                        }
                    }
                    #endregion

                    //Queue is empty - yield
                    if (QueryQueue.Count == 0)
                        return;

                    // The queue is first in, first out: the head is taken and removed under the
                    // same lock that guards the add side.
                    _currentQueryObj = QueryQueue[0];
                    QueryQueue.RemoveAt(0);
                    // The start time is set under the lock so the timeout check and
                    // CurrentQueryExeTime never see a new query paired with an old timestamp.
                    _lastQueryStartTime = HighResTime.GetTime(); //We'll start processing in a second.
                }


                //Call the Proccess method to startup...
                _threads[0].BeginInvoke(_processQuery, new object[] { _currentQueryObj });
            }
            catch (Exception ex)
            {
                // Failures are only logged. The finally block still re-enables the timer so
                // polling continues.
                LogProxy.Logger.Write(this, ex, LogType.Error);
            }
            finally
            {
                _processQueryQueueTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Processes an event DB query.
        /// </summary>
        /// <param name="queryObj">Object which defines the query.</param>
        private void ProcessQuery(IDictionary<string, object> queryObj)
        {
            // QueryTime holds a start timestamp until PostProcessQueryObject replaces it with the
            // elapsed duration. With a Dictionary, Add throws if the key is already present.
            queryObj.Add("QueryTime", HighResTime.GetTime());

            Manager.Wait();

            // QueryType must be present and be an EventDbQueryType. An exception here escapes
            // ProcessQuery before any handler runs, so the query stays current until the timer's
            // timeout path completes it.
            EventDbQueryType qt = (EventDbQueryType)queryObj["QueryType"];
            if (Shared.TraceQueries.Enabled)
            {
                LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "Query:", "Sql:", queryObj["Sql"]), LogType.Verbose);
                LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Type:", Enum.GetName(typeof(EventDbQueryType), qt)), LogType.Verbose);
            }

            // Each handler below is responsible for calling QueryCompleted itself, except
            // TestFilter and unknown types, which are completed here.
            switch (qt)
            {
                case EventDbQueryType.Query:
                    ExeGeneralQuery(queryObj);
                    break;
                // Returns as soon as the workers are dispatched. Completion comes later from
                // GetEventCountDone, on the last worker to finish.
                case EventDbQueryType.EventCount:
                    GetEventCount(queryObj);
                    break;
                case EventDbQueryType.GetEvents:
                    GetEvents(queryObj);
                    break;
                case EventDbQueryType.Search:
                    Search(queryObj);
                    break;
                case EventDbQueryType.TestFilter:
                    TestFilter(queryObj);
                    QueryCompleted(queryObj);
                    break;
                // Unknown types, including None, complete immediately and keep the Status set by
                // PreparQueryObject.
                default:
                    QueryCompleted(queryObj);
                    break;
            }
        }
        /// <summary>
        /// To be called when query has been completed. 
        /// </summary>
        /// <param name="queryObj">Query object.</param>
        private void QueryCompleted(IDictionary<string, object> queryObj)
        {
            //Performs query cleanup.
            QueryProcessor.PostProcessQueryObject(this, queryObj);

            // The order matters. Cleanup runs before the processor is marked idle, so the next
            // tick cannot dequeue until cleanup is done. The signal comes last, so a waiter always
            // sees the stripped object with QueryTime already converted to a duration.
            lock (QueryQueue)
            {
                _currentQueryObj = null;
            }

            //Notifies that query request has been processed.
            QueryProcessor.SignalQueryObj(this, queryObj);
        }


        /// <summary>
        /// Handles query timeout issues.
        /// </summary>
        private void HandleQueryTimeout()
        {
            try
            {
                // Reached only from ProcessQueryQueue while the queue lock is held and
                // _currentQueryObj is not null.
                LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Timeout", "!Query execution timeout!"), LogType.Warning);
                EventDbQueryType qt = EventDbQueryType.None;
                if (_currentQueryObj.ContainsKey("QueryType"))
                    qt = (EventDbQueryType)_currentQueryObj["QueryType"];
                if (Shared.TraceQueries.Enabled)
                    LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Timeout", "Recreating query threads"), LogType.Verbose);

                //Re-create threads in case of query timeout
                for (int i = 0; i < _threads.Length; i++)
                {
                    try
                    {
                        // The replacement is stored before the old thread is disposed, so the slot
                        // never holds a disposed thread that a later BeginInvoke could reach.
                        var t = _threads[i];
                        _threads[i] = new IgThread { Name = string.Format("{0}.Thread{1}", Id, i) };
                        t.Dispose();
                    }
                    catch (Exception ex)
                    {
                        LogProxy.Logger.Write(this, "Error while trying to dispose query processor thread. Details: " + ex, LogType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                LogProxy.Logger.Write(this, ex, LogType.Error);
            }
            finally
            {
                // Completing the abandoned query releases its waiter with whatever Status it
                // already has and makes the processor idle for the next tick.
                QueryCompleted(_currentQueryObj);
            }
        }

        /// <summary>
        /// Executes the query.
        /// </summary>
        /// <param name="queryObj">Reference to the query object.</param>
        private void ExeGeneralQuery(IDictionary<string, object> queryObj)
        {
            try
            {
                foreach (EventDbEntry entry in Manager.Db)
                {
                }
            }
            catch (SQLiteException ex)
            {
                // SQLite errors are recorded under SyncObj and logged with the SQL text. Any other
                // exception is only logged, not added to Errrors.
                lock (queryObj["SyncObj"])
                {
                    ((List<Exception>)queryObj["Errrors"]).Add(ex);
                }

                Shared.LogSqliteException(this, ex, string.Format(Resources.Err_QueryError, queryObj["Sql"], string.Empty));
            }
            catch (Exception ex)
            {
                LogProxy.Logger.Write(this, string.Format(Resources.Err_Unexpected, ex), LogType.Error);
            }
            finally
            {
                // Always completes the query. Status is not changed on this path.
                QueryCompleted(queryObj);
            }
        }

        /// <summary>
        /// Gets the event count. If multithreaded option is used - querry will run on all threads.
        /// </summary>
        /// <param name="queryObj">Query object.</param>
        private void GetEventCount(IDictionary<string, object> queryObj)
        {
            //Build db file list
            List<EventDbFile> queryDbFiles;
            // If the caller supplied no file list, every file is included in reverse Db order. For
            // example, a Db of 3 entries gives [Db[2], Db[1], Db[0]].
            if (!queryObj.ContainsKey("QueryDbFiles") || !(queryObj["QueryDbFiles"] is List<EventDbFile>))
            {
                int defCount = Manager.Db.Count;
                queryDbFiles = new List<EventDbFile>(defCount);
                for (int i = defCount - 1; i >= 0; i--)
                {
                    queryDbFiles.Add(Manager.Db[i].DbFile);
                }

                queryObj["QueryDbFiles"] = queryDbFiles;
            }

            //Prepare parameters
            queryObj["OnDone"] = new Action<IDictionary<string, object>>(GetEventCountDone);
            // The result is a one-row, one-column Int64 table that starts at 0, so the row exists
            // before any worker runs.
            DataTable t = new DataTable((string)queryObj["EventName"]);
            t.Columns.Add("EventCount", typeof(Int64));
            t.Rows.Add(new object[] { 0L });
            queryObj["ResultTable"] = t;

            //Allocate free thread(s) and start processing
            List<Thread> queryThreads = new List<Thread>();
            // Each worker's BaseThread is added here. GetEventCountDone removes the calling
            // thread, and an empty list means every worker is finished.
            queryObj.Add("QueryThreads", queryThreads);
            bool multiThreading = queryObj.ContainsKey("MultiThreaded") && (bool)queryObj["MultiThreaded"];
            var list = (List<EventDbFile>)queryObj["QueryDbFiles"];
            int listCnt = list.Count;
            // The worker count is min(threads, files). For example, with 8 workers and 3 files, 3
            // start when multithreaded and 1 starts otherwise. With 0 files, no worker starts and
            // nothing here completes the query.
            int noOfThreadsToUse = multiThreading ? _threads.Length : 1;
            EventDbFile[] dbs = new EventDbFile[(noOfThreadsToUse > listCnt) ? listCnt : noOfThreadsToUse];
            for (int i = 0; i < dbs.Length; i++)
            {
                // The assigned files are removed from the front of the shared list, so the files
                // beyond the first dbs.Length stay in QueryDbFiles.
                dbs[i] = list[0];
                list.RemoveAt(0);
                queryThreads.Add(_threads[i].BaseThread);
            }
            //Last worker thread signals the end. And has to be signaled first to avoid race condition.
            for (int i = dbs.Length - 1; i >= 0; i--)
            {
                // Every worker receives the same dictionary, so they share ResultTable, the
                // remaining QueryDbFiles and Errrors.
                _threads[i].BeginInvoke(new Action<IDictionary<string, object>>(dbs[i].GetEventCount), new object[] { queryObj });
            }
        }

        /// <summary>
        /// EventCount query has finished.
        /// </summary>
        /// <param name="queryObj">Query object.</param>
        private void GetEventCountDone(IDictionary<string, object> queryObj)
        {
            // The calling worker is removed from the pending list under SyncObj. Every call except
            // the one that empties the list returns early. For example, with 3 workers, the first
            // two return and the third completes the query.
            lock (queryObj["SyncObj"])
            {
                List<Thread> threads = queryObj["QueryThreads"] as List<Thread>;
                threads.Remove(Thread.CurrentThread);
                if (threads.Count > 0)
                {
                    if (Shared.TraceQueries.Enabled)
                        LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Status", "Not all threads have completed yet"), LogType.Verbose);
                    return;
                }
            }

            if (Shared.TraceQueries.Enabled)
            {
                DataTable t = (DataTable)queryObj["ResultTable"];
                LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Total count", t.Rows[0][0]), LogType.Verbose);
            }

            // Success is set only when no worker recorded an error. Otherwise the Status stays
            // "Failed" from preparation.
            if (((List<Exception>)queryObj["Errrors"]).Count == 0)
                queryObj["Status"] = "Success";

            QueryCompleted(queryObj);
        }

        /// <summary>
        /// Gets a page of events.
        /// </summary>
        /// <param name="queryObj">Query object.</param>
        private void GetEvents(IDictionary<string, object> queryObj)
        {
            try
            {
                #region Init query args

                // Both keys are required. If either is missing, the ArgumentException is caught
                // below, logged, and the query is completed with Status "Failed".
                if (!queryObj.ContainsKey("RecordOffset") || !queryObj.ContainsKey("RecordsToReturn"))
                    throw new ArgumentException("RecordOffset or RecordsToReturn");


                // Overwrites any caller value, so this path always reports single-threaded.
                queryObj["MultiThreaded"] = false;

                QueryArgs args = new QueryArgs
                {
                    QueryProcessorId = this.Id,
                    Sql = (string)queryObj["Sql"],
                };

                // The cache key is computed before ORDER BY is appended. This keeps it equal to
                // the key that QueueDefferedEventCountQuery later derives from the unmodified Sql.
                args.CacheKey = Shared.Sql2CacheKey(args.Sql);
                args.Sql += " ORDER BY EID DESC";
                args.EventName = (string)queryObj["EventName"];
                args.Offset = Convert.ToInt64(queryObj["RecordOffset"]);
                args.PageSize = Convert.ToInt64(queryObj["RecordsToReturn"]);
                args.Table = Shared.GetEmptyTable(args.Sql, args.EventName);
                // One reusable value buffer, sized to the result table's column count.
                args.Values = new object[args.Table.Columns.Count];
                args.SkippedFiles = string.Empty;
                args.FullQueryObj = queryObj;

                if (Shared.TraceQueries.Enabled)
                {
                    LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Offset:", args.Offset), LogType.Verbose);
                    LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Page size:", args.PageSize), LogType.Verbose);
                }

                queryObj["ResultTable"] = args.Table;
                queryObj["RecordsFound"] = 0;
                // Status is preset to "Failed" so any exception before the loop finishes leaves it
                // that way.
                queryObj["Status"] = "Failed";
                #endregion

                EventDbFile eventDb = null;
                // Files are visited in Db order. Because args is passed by ref, the offset and the
                // running counts carry from one file to the next, and the loop stops at the first
                // file that reports Completed.
                for (int i = 0; i < Manager.Db.Count; i++)
                {
                    eventDb = Manager.Db[i].DbFile;
                    eventDb.GetEvents(ref args);
                    if (args.Completed)
                        break;
                }

                // Success is set even when no file reported Completed, for example when the offset
                // lies past every file.
                queryObj["RecordsFound"] = args.RecordsFound;
                queryObj["Status"] = "Success";

                if (Shared.TraceQueries.Enabled && eventDb != null)
                {
                    LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Skipped", args.SkippedFiles), LogType.Verbose);
                    LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", eventDb.FileName, "EventsFound: " + args.RecordsFound), LogType.Verbose);
                }
            }
            catch (SQLiteException ex)
            {
                ((List<Exception>)queryObj["Errrors"]).Add(ex);

                Shared.LogSqliteException(this, ex, string.Format(Resources.Err_QueryError, queryObj["Sql"], string.Empty));
            }
            catch (Exception ex)
            {
                LogProxy.Logger.Write(this, string.Format(Resources.Err_Unexpected, ex), LogType.Error);
            }
            finally
            {
                // The waiter is released first. The 50 ms pause and the deferred count queuing
                // then run on this worker after the caller already has its result, and they run
                // even when the query failed.
                QueryCompleted(queryObj);

                //Some tiem is required for db session to cool-off
                Thread.Sleep(50);
                QueueDefferedEventCountQuery(queryObj);


            }
        }


        /// <summary>
        /// Executes substring search.
        /// </summary>
        /// <param name="queryObj">Query object.</param>
        private void Search(IDictionary<string, object> queryObj)
        {
            try
            {
                #region Init query args

                // SearchDirection is not checked here. With a Dictionary, an absent key throws
                // KeyNotFoundException at the switch, which the general catch logs.
                if (!queryObj.ContainsKey("RecordOffset") ||
                    !queryObj.ContainsKey("SearchTerm") ||
                    !queryObj.ContainsKey("ColumnList"))
                    throw new ArgumentException("Offset or SearchTerm or ColumnList");

                queryObj["MultiThreaded"] = false;

                bool direction;
                // A null or non-string value, or "Forward", selects forward. Any other string,
                // such as "Backward", selects backward.
                switch (queryObj["SearchDirection"] as string)
                {
                    case null:
                    case "Forward":
                        direction = true;
                        break;
                    default:
                        direction = false;
                        break;
                }

                QueryArgs args = new QueryArgs
                {
                    QueryProcessorId = this.Id,
                    Sql = (string)queryObj["Sql"],
                };

                args.CacheKey = Shared.Sql2CacheKey(args.Sql);
                args.Sql += " ORDER BY EID DESC";
                args.EventName = (string)queryObj["EventName"];
                args.Offset = Convert.ToInt64(queryObj["RecordOffset"]);
                args.SearchTerm = (string)queryObj["SearchTerm"];
                args.Table = Shared.GetEmptyTable(args.Sql, args.EventName);
                args.Values = new object[args.Table.Columns.Count];
                args.SkippedFiles = string.Empty;
                args.FullQueryObj = queryObj;
                // ColumnList must be a string[]. Any other type is treated as null, which gives no
                // indexes. The search still runs after the warning is logged.
                args.SearchColumnIndexes = GetSearchColumnIndexes(queryObj["ColumnList"] as string[], args.Table);

                if (args.SearchColumnIndexes == null)
                {
                    LogProxy.Logger.Write(this, Resources.Warning_SearchColumnListIsEmpty, LogType.Warning);
                }

                if (Shared.TraceQueries.Enabled)
                {
                    LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Offset:", args.Offset), LogType.Verbose);
                    LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Direction:", (direction) ? "Forward" : "Backward"), LogType.Verbose);
                    LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Search term:", args.SearchTerm), LogType.Verbose);
                }
                #endregion

                EventDbFile eventDb = null;
                if (direction)
                {
                    #region Forward search
                    // Forward search walks files in Db order, like GetEvents, and stops at the
                    // first file that reports Completed.
                    for (int i = 0; i < Manager.Db.Count; i++)
                    {
                        eventDb = Manager.Db[i].DbFile;
                        eventDb.SearchForward(ref args);
                        if (args.Completed)
                            break;
                    }
                    #endregion
                }
                else
                {
                    #region Backward search

                    EventDb edb = Manager.Db;
                    // Called first because the loops below read each file's CacheEntry under this
                    // key and assume every file has one.
                    edb.GetEventCount(args.CacheKey);

                    int i = 0;
                    // Sums the cached counts until the running total reaches Offset. For example,
                    // with counts 100, 50, 80 and Offset 120, the loop stops at i=1 with a total
                    // of 150.
                    for (; i < edb.Count; i++)
                    {
                        args.RecordsFound += ((EventDbFile.CacheEntry)edb[i].DbFile.Cache[args.CacheKey]).Count;
                        if (args.RecordsFound >= args.Offset)
                            break;
                    }

                    // If Offset exceeds the sum of every count, the loop ends at Count, so the
                    // search starts from the last file.
                    if (i == edb.Count)
                        i--;

                    // The walk goes back from file i. Each step subtracts that file's count to get
                    // the number of records before it. In the example, file 1 gets 150-50=100 and
                    // file 0 gets 100-100=0, and that value is passed in RecordsFound.
                    long offset = args.RecordsFound;

                    for (; i >= 0; i--)
                    {
                        eventDb = edb[i].DbFile;
                        offset -= ((EventDbFile.CacheEntry)eventDb.Cache[args.CacheKey]).Count;
                        args.RecordsFound = offset;
                        eventDb.SearchBackward(ref args);
                        if (args.Completed)
                            break;
                    }
                    #endregion
                }

                // Unlike GetEvents, Search reports success only when a file reported Completed.
                if (args.Completed)
                {
                    queryObj["Status"] = "Success";
                }

                queryObj["RecordsFound"] = args.RecordsFound;

                if (Shared.TraceQueries.Enabled && eventDb != null)
                {
                    if (direction)
                        LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Skipped", args.SkippedFiles), LogType.Verbose);
                    else
                        LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Started at", eventDb.FileName), LogType.Verbose);
                }
            }
            catch (SQLiteException ex)
            {
                ((List<Exception>)queryObj["Errrors"]).Add(ex);

                Shared.LogSqliteException(this, ex, string.Format(Resources.Err_QueryError, queryObj["Sql"], string.Empty));
            }
            catch (Exception ex)
            {
                LogProxy.Logger.Write(this, string.Format(Resources.Err_Unexpected, ex), LogType.Error);
            }
            finally
            {
                QueryCompleted(queryObj);

                //Some tiem is required for db session to cool-off
                Thread.Sleep(50);
                QueueDefferedEventCountQuery(queryObj);
            }
        }

        /// <summary>
        /// Runs the SQL against the first file's connection only. Success means the reader opened,
        /// and no rows are read. The caller completes the query. An empty Db fails at index 0, and
        /// that failure is recorded in Errrors.
        /// </summary>
        private void TestFilter(IDictionary<string, object> queryObj)
        {
            string sql = (string)queryObj["Sql"];
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql, Manager.Db[0].DbFile.Connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        queryObj["Status"] = "Success";
                    }
                }
            }
            catch (Exception ex)
            {
                ((List<Exception>)queryObj["Errrors"]).Add(ex);
            }
        }

        /// <summary>
        /// Queues deffered event count if is required.
        /// </summary>
        /// <param name="queryObj">Query object.</param>
        private void QueueDefferedEventCountQuery(IDictionary<string, object> queryObj)
        {
            try
            {
                // Derived from the unmodified Sql, so it matches the keys that GetEvents and
                // Search cache under.
                string cacheKey = Shared.Sql2CacheKey((string)queryObj["Sql"]);
                List<EventDbFile> queryDbFiles;
                Dictionary<string, object> parameters;

                // The files that have no cached count for this key are collected under
                // MaintenanceLock. If every file is already cached, nothing is queued.
                lock (Manager.Db.MaintenanceLock)
                {
                    queryDbFiles = new List<EventDbFile>();
                    foreach (EventDbEntry entry in Manager.Db)
                    {
                        if (entry.DbFile.Cache[cacheKey] == null)
                        {
                            queryDbFiles.Add(entry.DbFile);
                        }
                    }

                    if (queryDbFiles.Count < 1)
                    {
                        return;
                    }

                    // A new, separate query limited to the uncached files, run multithreaded under
                    // the internal time constraint. Only these keys are set here; no WaitHandle is
                    // added.
                    parameters = new Dictionary<string, object>
                    {
                        { "Sql", queryObj["Sql"] },
                        { "QueryType", EventDbQueryType.EventCount },
                        { "EventName", queryObj["EventName"] },
                        { "MultiThreaded", true },
                        { "QueryDbFiles", queryDbFiles },
                        { "QueryTimeConstrain", Intervals.InternalQueryTimeConstrain }
                    };
                    if (Shared.TraceQueries.Enabled)
                    {
                        string logMsg = String.Empty;
                        foreach (EventDbFile file in queryDbFiles)
                        {
                            logMsg += file.FileName + ",";
                        }
                        LogProxy.Logger.Write(this, string.Format("{0,-3}{1,-8}{2,-15}{3}", Id, "", "Post", "Queuing deffered event counting for " + logMsg), LogType.Verbose);
                    }
                }
                
                // Dispatched after the lock is released, and without waiting for the result.
                Manager.QueryDelegate.BeginInvoke(parameters, null, null);
            }
            catch (Exception ex)
            {
                LogProxy.Logger.Write(this, ex, LogType.Error);
            }
        }
        #endregion

        #region Post processing

        /// <summary>
        /// Performs query object preparation for Query method.
        /// </summary>
        /// <param name="sender">Query objct sender.</param>
        /// <param name="queryObj">Query object which requires preparation.</param>
        internal static void PreparQueryObject(object sender, IDictionary<string, object> queryObj)
        {
            try
            {
                #region if
                string sql = queryObj["Sql"] as string;
                // Leading whitespace and case are ignored. For example, "  select * from t"
                // passes, while "UPDATE ..." or an empty Sql throws.
                if (string.IsNullOrEmpty(sql) || !sql.Trim().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException(Resources.Err_InputArg_SQL);
                #endregion

                // Add throws if a key already exists, so preparing the same object twice takes the
                // failure path below.
                queryObj.Add("WaitHandle", new ManualResetEvent(false));
                queryObj.Add("SyncObj", new object());

                queryObj["Status"] = "Failed";
                queryObj.Add("Errrors", new List<Exception>());


                if (!queryObj.ContainsKey("EventName"))
                {
                    queryObj.Add("EventName", "PelvaRenEvent");
                }


            }
            catch (Exception ex)
            {
                // On failure the query is finished right away without being queued. It gets Status
                // "Failed", the error and a QueryTime stamp so post-processing can compute a
                // duration. Its waiter is then signalled; if the WaitHandle was never added,
                // SignalQueryObj just returns.
                LogProxy.Logger.Write(sender, ex, LogType.Error);
                queryObj["Status"] = "Failed";
                if (!queryObj.ContainsKey("Errrors"))
                    queryObj["Errrors"] = new List<Exception>();
                ((List<Exception>)queryObj["Errrors"]).Add(ex);
                if (!queryObj.ContainsKey("QueryTime"))
                    queryObj["QueryTime"] = HighResTime.GetTime();
                PostProcessQueryObject(sender, queryObj);
                SignalQueryObj(sender, queryObj);
            }
        }

        /// <summary>
        /// Removes a few obsolete fields from query object.
        /// </summary>
        /// <param name="queryObj">Query object.</param>
        internal static void PostProcessQueryObject(object sender, IDictionary<string, object> queryObj)
        {
            // Used only to label trace lines: the processor Id, or empty for any other sender.
            string threadId = (sender is QueryProcessor) ? ((QueryProcessor)sender).Id.ToString() : string.Empty;
            //Don't need those anymore. Remove them to save memory.
            queryObj.Remove("SyncObj");
            queryObj.Remove("OnDone");
            queryObj.Remove("QueryTimeConstrain");
            queryObj.Remove("QueryDbFiles");
            queryObj.Remove("QueryThreads");

            //Remove the error list if there were no errors.
            if (((List<Exception>)queryObj["Errrors"]).Count == 0)
                queryObj.Remove("Errrors");

            // Errrors and QueryTime must already exist. QueryTime is converted from a start stamp
            // into elapsed time, so this must run exactly once per query.
            queryObj["QueryTime"] = HighResTime.GetTime() - (double)queryObj["QueryTime"];
            if (Shared.TraceQueries.Enabled)
            {
                LogProxy.Logger.Write(sender, string.Format("{0,-3}{1,-8}{2,-15}{3}", threadId, "", "Time:", string.Format("{0:0.000000} s",
                    queryObj["QueryTime"])), LogType.Verbose);
                LogProxy.Logger.Write(sender, string.Format("{0,-3}{1,-8}{2,-15}{3}", threadId, "", "Completed", ""), LogType.Verbose);
            }
        }

        /// <summary>
        /// Wait until query is processed.
        /// Method may throw ArgumentNullException and NullReferenceException.
        /// </summary>
        /// <param name="queryObj">Query object.</param>
        internal static void WaitQueryProcessed(IDictionary<string, object> queryObj)
        {
            // Waits at most QueryTimeout milliseconds and gives no result on timeout. Once
            // SignalQueryObj has removed the handle, this returns immediately.
            if (queryObj.ContainsKey("WaitHandle"))
                ((ManualResetEvent)queryObj["WaitHandle"]).WaitOne(Intervals.QueryTimeout, false);
        }

        /// <summary>
        /// To be called when query has been completed. Asumes processing is already done.
        /// </summary>
        /// <param name="sender">Sender of the query object.</param>
        /// <param name="queryObj">Query object.</param>
        internal static void SignalQueryObj(object sender, IDictionary<string, object> queryObj)
        {
            // An already signalled object has no WaitHandle, so repeated calls do nothing.
            if (queryObj == null || !queryObj.ContainsKey("WaitHandle"))
                return;

            try
            {
                ManualResetEvent wh = queryObj["WaitHandle"] as ManualResetEvent;
                // The key is nulled before Set and removed in the finally block, so the dictionary
                // drops the handle whether Set succeeds or throws.
                queryObj["WaitHandle"] = null;

                //wh should never be null, but I got a report from the field that it happens.

                if (wh != null)
                    wh.Set();
            }
            catch (Exception ex)
            {
                LogProxy.Logger.Write(sender, string.Format(Resources.Err_DisposingQueryProcessorQueueEntry, ex), LogType.Error);
            }
            finally
            {
                queryObj.Remove("WaitHandle");
            }
        }

        /// <summary>
        /// Gets column indexes to search in.
        /// </summary>
        /// <param name="columns">Column names to search for.</param>
        /// <param name="dt">Data table.</param>
        /// <returns>Array of column indexes or null if no column names match.</returns>
        private static int[] GetSearchColumnIndexes(string[] columns, DataTable dt)
        {
            // A null or empty list gives null, the same result as a list with no matches.
            if (columns == null || columns.Length == 0)
                return null;

            List<int> searchColumnsList = new List<int>();

            // Indexes follow table column order, not ColumnList order, and each column is added at
            // most once. For example, columns [EID, Msg, Src] with the list ["src", "msg", "msg"]
            // give [1, 2].
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                foreach (string c in columns)
                {
                    if (dt.Columns[i].ColumnName.Equals(c, StringComparison.OrdinalIgnoreCase))
                    {
                        searchColumnsList.Add(i);
                        break;
                    }
                }
            }

            int[] searchColumns = searchColumnsList.ToArray();
            
            return (searchColumns.Length == 0) ? null : searchColumns;
        }
        #endregion

        #region Cross thread links

        /// <summary>
        /// Slots are replaced with new threads by HandleQueryTimeout, so a reference taken from
        /// this array can later point to a disposed thread.
        /// </summary>
        private readonly IgThread[] _threads;

        /// <summary>
        /// Guarded by the QueryQueue lock. A non-null value means the processor is busy.
        /// </summary>
        private IDictionary<string, object> _currentQueryObj;
        private double _lastQueryStartTime;
        private readonly System.Timers.Timer _processQueryQueueTimer;

        private readonly Action<IDictionary<string, object>> _processQuery;
        #endregion
    }
}
