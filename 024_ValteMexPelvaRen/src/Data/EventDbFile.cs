/*
 * Stores log events in one SQLite file's PelvaRenEvent table and answers counting, paging and
 * text-search requests over it. Each distinct filter has a cache entry holding a row count and the
 * highest EID that count covers, so later refreshes only count newer rows. The cache is loaded
 * from the EventCount table when a connection opens and written back by FlushEventCountCacheToDb.
 * Switching ReadOnly off opens a second connection with a prepared insert used by WriteMessage;
 * switching it on closes that connection and brings every cached count up to date. GetEventCount
 * chains across several files through a shared dictionary and adds each file's count to one result
 * cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Data.SQLite;
using System.Data;
using System.Collections;
using System.Threading;
using System.Globalization;
using ValteMex.PelvaRen.Common;

namespace ValteMex.PelvaRen.Data
{
    /// <summary>
    /// One event database file; the base class owns Connection, FileName and Size, and calls
    /// OnNewDbCreated and OnDbConnectionOpen on this class.
    /// </summary>
    public class EventDbFile : DbFile
    {

        /// <summary>
        /// Count is the number of rows matching one filter among rows with EID up to MaxEID; MaxEID
        /// is the point after which UpdateEventCountCache starts counting. Entries are changed in
        /// place, so readers that hold a reference see the new values.
        /// </summary>
        internal class CacheEntry
        {
            public long Count;
            public long MaxEID;
        }

        /// <summary>
        /// Prepared insert bound to its own connection; whether it is null is exactly what ReadOnly
        /// reports.
        /// </summary>
        SQLiteCommand _cmdInsertSyslogMsg = null;
        /// <summary>
        /// Keyed by filter cache key and guarded by lock(Cache) for reads and writes. It stays null
        /// until OnDbConnectionOpen runs, so the methods that lock it need an opened connection
        /// first.
        /// </summary>
        internal Hashtable Cache = null;

        /// <summary>
        /// Closes the writer connection as well as the command, because the ReadOnly setter opened
        /// that connection separately. Errors are logged rather than rethrown, the finally clears
        /// the field so ReadOnly reads true, and base.Dispose runs in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if(_cmdInsertSyslogMsg != null) { SQLiteConnection c = _cmdInsertSyslogMsg.Connection; _cmdInsertSyslogMsg.Dispose(); if (c != null) c.Close(); }
                    LogProxy.Logger.Write(this, string.Format(Resources.Info_EventDbFileClosed, FileName, Size), PelvaRen.Common.LogType.Verbose);
                }
                catch (Exception ex)
                {
                    LogProxy.Logger.Write(this, ex, PelvaRen.Common.LogType.Error);
                }
                finally
                {
                    _cmdInsertSyslogMsg = null;
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Each open replaces the cache with a new Hashtable before refilling it, so entries from
        /// an earlier connection never carry over.
        /// </summary>
        protected override void OnDbConnectionOpen(SQLiteConnection connection)
        {
            Cache = new Hashtable();
            FillEventCountCache(Cache, connection);
            LogProxy.Logger.Write(this, string.Format(Resources.Info_EventDbFileOpened, FileName, Size), PelvaRen.Common.LogType.Verbose);
        }
        /// <summary>
        /// Builds the schema for a brand-new file: the event table, the EID seed, and two indexes.
        /// Date and time are stored as TEXT, which is what Age parses and DeleteAgedData compares
        /// with datetime().
        /// </summary>
        protected override void OnNewDbCreated(SQLiteConnection connection)
        {
            using (SQLiteCommand cmd = new SQLiteCommand())
            {
                cmd.Connection = connection; 
                // AUTOINCREMENT makes SQLite keep a sqlite_sequence row and never reuse an EID,
                // which the incremental counts in UpdateEventCountCache depend on.
                string pkcol = "EID INTEGER PRIMARY KEY AUTOINCREMENT";

                // Create table, specify fields and attributes
                string query = string.Format("CREATE TABLE {0} ({1},{2},{3},{4},{5},{6},{7})",
                    "PelvaRenEvent", pkcol, "MsgDate TEXT", "MsgTime TEXT", "MsgFacility TEXT", "MsgLevel TEXT", "MsgHostname TEXT", "MsgText TEXT");

                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                // Perform autoincrement seeding
                cmd.CommandText = "INSERT INTO sqlite_sequence (name, seq) VALUES (@Name,@Seq)";
                // This must come after CREATE TABLE, since sqlite_sequence only exists once an
                // AUTOINCREMENT table does. With Seed 1000 the first inserted row gets EID 1001.
                cmd.Parameters.AddWithValue("@Name", "PelvaRenEvent");
                cmd.Parameters.AddWithValue("@Seq", Seed);
                cmd.Prepare();
                cmd.ExecuteNonQuery();

                // create query
                query = "CREATE INDEX PK_PelvaRenEvent ON PelvaRenEvent(EID)";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();

                query = "CREATE INDEX UU_DateTime ON PelvaRenEvent(MsgDate,MsgTime)";
                cmd.CommandText = query;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Read only by OnNewDbCreated, so it has to be set before a new file is created; it has no
        /// effect on existing files.
        /// </summary>
        public long Seed { get; set; }

        /// <summary>
        /// MIN over an empty table gives NULL, which arrives as DBNull, so an empty file returns
        /// -1.
        /// </summary>
        public long MinEID
        {
            get
            {
                long minEID = -1;
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT MIN(EID) FROM PelvaRenEvent", Connection))
                {
                    object obj = cmd.ExecuteScalar();
                    if(obj != DBNull.Value) minEID = (long)obj;
                }
                return minEID;
            }
        }
        /// <summary>
        /// Returns -1 for an empty table. Callers take it as a snapshot upper bound so a count and
        /// its MaxEID describe the same rows.
        /// </summary>
        public long MaxEID
        {
            get
            {
                long maxEID = -1;
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT MAX(EID) FROM PelvaRenEvent", Connection))
                {
                    object obj = cmd.ExecuteScalar();
                    if(obj != DBNull.Value) maxEID = (long)obj;
                }
                return maxEID;
            }
        }
        /// <summary>
        /// Whole days since the MsgDate of the newest row; for example a date 3 days and 12 hours
        /// back gives 3. Returns -1 when the table is empty, the row has no date, or DateTime.Parse
        /// (current culture) rejects the text.
        /// </summary>
        public int Age
        {
            get
            {
                long eid = MaxEID;
                if (eid < 1) return -1;

                string msgDate;
                using (SQLiteCommand cmd = new SQLiteCommand($"SELECT MsgDate FROM PelvaRenEvent WHERE EID={eid}", Connection))
                {
                    msgDate = cmd.ExecuteScalar() as string;
                }
                if(msgDate == null) return -1;

                try
                {
                    DateTime lastDate = DateTime.Parse(msgDate);
                    TimeSpan ts = DateTime.Now - lastDate;
                    return ts.Days;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public bool ReadOnly
        {
            get { return _cmdInsertSyslogMsg == null; }
            internal set
            {
                // Going read-only closes the separate writer connection, then brings every cached
                // count up to the final MaxEID. Afterwards GetEventCount and ShallSkipQuery stop
                // refreshing entries and use the counts as they stand.
                if (value)
                {
                    if (_cmdInsertSyslogMsg != null)
                    {
                        SQLiteConnection c = _cmdInsertSyslogMsg.Connection;
                        _cmdInsertSyslogMsg.Dispose();
                        _cmdInsertSyslogMsg = null;
                        c.Close();
                    }
                    LogProxy.Logger.Write(this, string.Format(Resources.Info_EventDbFileReadonly, FileName), PelvaRen.Common.LogType.Verbose);
                    if(Shared.TraceQueries.Enabled) LogProxy.Logger.Write(this, string.Format(Resources.Info_UpdatingEventCountCache, FileName), PelvaRen.Common.LogType.Verbose);
                    lock (Cache)
                    {
                        // Keys are copied first because UpdateEventCountCache reassigns Cache[key]
                        // during the loop. Its own lock(Cache) re-enters the lock already held
                        // here, because Monitor locks are reentrant.
                        string[] keys = new string[Cache.Count];
                        Cache.Keys.CopyTo(keys, 0);
                        foreach (string key in keys)
                        {
                            if (Shared.TraceQueries.Enabled) LogProxy.Logger.Write(this, "CacheKey: " + key, PelvaRen.Common.LogType.Verbose);
                            UpdateEventCountCache(key);
                        }
                    }
                }
                else if (_cmdInsertSyslogMsg == null)
                {
                    // Inserts use a new connection built from the same connection string, not
                    // Connection. This branch only runs when no command exists, so clearing
                    // ReadOnly twice does not open a second connection.
                    SQLiteConnection c = new SQLiteConnection(Connection.ConnectionString);
                    c.Open();

                    _cmdInsertSyslogMsg = new SQLiteCommand("INSERT INTO PelvaRenEvent (MsgDate, MsgTime, MsgFacility, MsgLevel, MsgHostname, MsgText) VALUES (@Date,@Time,@Facility,@Level,@Hostname,@Text)", c);
                    _cmdInsertSyslogMsg.Parameters.Add(new SQLiteParameter("@Date", System.Data.DbType.String, 10));
                    _cmdInsertSyslogMsg.Parameters.Add(new SQLiteParameter("@Time", System.Data.DbType.String, 8));
                    _cmdInsertSyslogMsg.Parameters.Add(new SQLiteParameter("@Facility", System.Data.DbType.String, 8));
                    _cmdInsertSyslogMsg.Parameters.Add(new SQLiteParameter("@Level", System.Data.DbType.String, 8));
                    _cmdInsertSyslogMsg.Parameters.Add(new SQLiteParameter("@Hostname", System.Data.DbType.String, 255));
                    _cmdInsertSyslogMsg.Parameters.Add(new SQLiteParameter("@Text", System.Data.DbType.String, 4000));
                    
                    // Prepared once, so WriteMessage only has to set parameter values and execute.
                    _cmdInsertSyslogMsg.Prepare();
                }
            }
        }

        /// <summary>
        /// One step of a multi-file count driven by queryObj. The step reads "Sql", adds this
        /// file's count to ResultTable's cell [0][0] under "SyncObj", and records failures in
        /// "Errrors". It then takes the next file from "QueryDbFiles" and runs it on the same
        /// thread; when the list is empty or time runs out, it calls "OnDone".
        /// </summary>
        internal void GetEventCount(IDictionary<string, object> queryObj)
        {
            string prefix = string.Empty;
            if (Shared.TraceQueries.Enabled)
            {
                string threadName = Thread.CurrentThread.Name;
                if (!string.IsNullOrEmpty(threadName))
                {
                    // Log prefix is the thread name's text before the first dot; a thread named
                    // "Q1.A" gives "Q1", and a name starting with a dot gives none.
                    int p = threadName.IndexOf(".");
                    if (p > 0) prefix = threadName.Substring(0, p);
                }
            }
            try
            {
                double time = HighResTime.GetTime();
                long count = 0;
                string cacheKey = Shared.Sql2CacheKey((string)queryObj["Sql"]);
                CacheEntry cacheEntry;
                // The cache is only locked for the lookup; the SQL below runs outside the lock so
                // other threads are not held up.
                lock (Cache)
                {
                    cacheEntry = Cache[cacheKey] as CacheEntry;
                }
                if (cacheEntry == null)
                {
                    // The snapshot is taken before counting and bounds the query with EID<=maxEID.
                    // If maxEID is 500, rows 501 and later inserted during the count are left for
                    // the next incremental refresh.
                    long maxEID = MaxEID;
                    // The key is placed right after "SELECT EID", so it must begin with the FROM
                    // clause; wrapping it as a subquery lets the key keep its own WHERE.
                    using (SQLiteCommand cmd = new SQLiteCommand($"SELECT COUNT(EID) FROM (SELECT EID {cacheKey}) WHERE EID<={maxEID}"))
                    {
                        cmd.Connection = this.Connection;
                        object obj = cmd.ExecuteScalar();
                        count = ((obj == null) || (obj == DBNull.Value)) ? 0 : System.Convert.ToInt64(obj);
                    }

                    lock (Cache)
                    {
                        Cache[cacheKey] = new CacheEntry { Count = count, MaxEID = maxEID };
                    }
                }
                else
                {
                    // A known entry is first caught up with rows added since its MaxEID, but only
                    // while writable; once read-only the setter has already finalised it.
                    if (!ReadOnly) UpdateEventCountCache(cacheKey);
                    lock (Cache)
                    {
                        count = ((CacheEntry)Cache[cacheKey]).Count;
                    }
                }
                if (Shared.TraceQueries.Enabled) LogProxy.Logger.Write(this, $"{prefix,-3}{"",-8}{FileName,-15}{Thread.CurrentThread.Name}: {count} : {HighResTime.GetTime() - time:0.000000}s", LogType.Verbose);

                // Several threads can add to the same cell, so the read-add-write happens under
                // SyncObj. The cell must already hold a boxed long for the cast to work.
                if (queryObj.ContainsKey("ResultTable"))
                {
                    Object syncObj = queryObj["SyncObj"];
                    lock (syncObj)
                    {
                        DataTable result = (DataTable)queryObj["ResultTable"];
                        result.Rows[0][0] = count + (long)result.Rows[0][0];
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is stored instead of thrown, so the chaining below still runs and
                // OnDone still fires for this chain.
                Object syncObj = queryObj["SyncObj"];
                lock (syncObj)
                {
                    List<Exception> errors = (List<Exception>)queryObj["Errrors"];
                    errors.Add(ex);
                }
                LogProxy.Logger.Write(this, string.Format(Resources.Err_Unexpected, ex), PelvaRen.Common.LogType.Error);
            }

            // QueryDbFiles works as a shared queue. Each call takes the first remaining file under
            // SyncObj and processes it by calling into it directly, so one thread keeps going
            // until the queue is empty.
            if (queryObj.ContainsKey("QueryDbFiles"))
            {
                EventDbFile dbFile = null;

                Object syncObj = queryObj["SyncObj"];
                lock (syncObj)
                {
                    List<EventDbFile> queryDbFiles = (List<EventDbFile>)queryObj["QueryDbFiles"];
                    if (queryDbFiles != null)
                    {
                        if (queryDbFiles.Count > 0)
                        {
                            dbFile = queryDbFiles[0];
                            queryDbFiles.RemoveAt(0);
                        }

                        if (queryObj.ContainsKey("QueryTimeConstrain"))
                        {
                            // Once the time since QueryTime exceeds the limit, the file just taken
                            // is dropped and the chain ends. For example, with QueryTime 10.0, a
                            // limit of 2.0 and a current time of 12.5, 2.5 > 2.0 stops it. The
                            // removed file is not put back.
                            double timeConstraint = (double)queryObj["QueryTimeConstrain"];
                            double queryStartTime = (double)queryObj["QueryTime"];
                            if ((HighResTime.GetTime() - queryStartTime) > timeConstraint)
                            {
                                dbFile = null;
                                if (Shared.TraceQueries.Enabled) LogProxy.Logger.Write(this, $"{prefix,-3}{"",-8}{Thread.CurrentThread.Name,-15}{"Stopping query on time constrain set"}: {timeConstraint:0.000000}s", LogType.Verbose);
                            }
                        }
                    }
                }

                if (dbFile != null)
                {
                    dbFile.GetEventCount(queryObj);
                    // The return means only the last call of a chain reaches OnDone. With several
                    // threads draining one list, OnDone runs once for each thread whose chain
                    // ends.
                    return;
                }
                if (Shared.TraceQueries.Enabled) LogProxy.Logger.Write(this, $"{prefix,-3}{"",-8}{Thread.CurrentThread.Name,-15}{"Thread completed its part of the query processing"}", LogType.Verbose);

                if (queryObj.ContainsKey("OnDone"))
                {
                    var onDone = queryObj["OnDone"] as Action<IDictionary<string, object>>;
                    if(onDone != null) onDone(queryObj);
                }
            }
        }

        /// <summary>
        /// Deletes rows dated before dAge by letting SQLite's datetime() compare MsgDate with the
        /// cutoff written as invariant yyyy-MM-dd. A MsgDate that datetime() cannot read yields
        /// NULL and is not deleted. Any failure is swallowed.
        /// </summary>
        internal void DeleteAgedData(DateTime dAge)
        {
            long maxEID = this.MaxEID;

            try
            {
                string queryString = "Delete  FROM PelvaRenEvent WHERE datetime(MsgDate)  < datetime('" + dAge.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "')";

                using (SQLiteCommand cmd = new SQLiteCommand(queryString, this.Connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills one page of results across files. args.RecordsFound is a running index over all
        /// files, and rows are kept from Offset+1 through Offset+PageSize. For example, with Offset
        /// 100, PageSize 50 and 80 found so far, 20 rows are skipped, then 50 are added; the next
        /// read makes 151 &gt; 150, which sets Completed.
        /// </summary>
        internal void GetEvents(ref QueryArgs args)
        {
            double time = HighResTime.GetTime();
            // The starting index is saved so the rows this file contributed can be worked out at
            // the end.
            long count = args.RecordsFound;

            if (ShallSkipQuery(args.CacheKey, args.Offset, ref args.RecordsFound))
            {
                args.SkippedFiles += FileName + ", ";
                return;
            }

            using (SQLiteCommand cmd = new SQLiteCommand(args.Sql, this.Connection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (args.RecordsFound < args.Offset)
                    {
                        if (!reader.Read()) break;
                        args.RecordsFound++;
                    }

                    long lastOffset = args.Offset + args.PageSize;

                    while (reader.Read())
                    {
                        if (++(args.RecordsFound) > lastOffset)
                        {
                            args.Completed = true;
                            // An early return leaves the cache untouched, since only part of the
                            // file was read and no full count is known.
                            return;
                        }

                        reader.GetValues(args.Values);

                        args.Table.Rows.Add(args.Values);
                    }
                }
            }

            // The reader ran to its end, so the difference is this file's full match count. It
            // replaces the cache entry so the next page can skip this file through ShallSkipQuery.
            long recordsFound = args.RecordsFound - count;
            lock(Cache)
            {
                Cache[args.CacheKey] = new CacheEntry { Count = recordsFound, MaxEID = MaxEID };
            }
            if(Shared.TraceQueries.Enabled) LogProxy.Logger.Write(this, $"{args.QueryProcessorId,-3}{"",-8}{FileName,-15}{"Records found"}: {recordsFound} : {HighResTime.GetTime() - time:0.000000}s", LogType.Verbose);
        }
        /// <summary>
        /// Finds the first row at or after Offset where any search column contains SearchTerm,
        /// ignoring case. On a match, RecordsFound equals the number of rows up to and including
        /// it, and Completed is set. Otherwise RecordsFound has moved past every row read, so the
        /// next file carries on the count. Search columns must hold strings for the cast.
        /// </summary>
        internal void SearchForward(ref QueryArgs args)
        {
            double time = HighResTime.GetTime();

            if (ShallSkipQuery(args.CacheKey, args.Offset, ref args.RecordsFound))
            {
                args.SkippedFiles += FileName + ", ";
                return;
            }

            using (SQLiteCommand cmd = new SQLiteCommand(args.Sql, this.Connection))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (args.RecordsFound < args.Offset)
                    {
                        if (!reader.Read()) break;
                        args.RecordsFound++;
                    }

                    while (reader.Read())
                    {
                        args.RecordsFound++;

                        reader.GetValues(args.Values);
                        foreach (int i in args.SearchColumnIndexes)
                        {
                            if (((string)reader[i]).IndexOf(args.SearchTerm, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                if (Shared.TraceQueries.Enabled)
                                {
                                    LogProxy.Logger.Write(this, $"{args.QueryProcessorId,-3}{"",-8}{FileName,-15}{"Search term has been found"}", LogType.Verbose);
                                    LogProxy.Logger.Write(this, $"{args.QueryProcessorId,-3}{"",-8}{FileName,-15}{"Event index: " + args.RecordsFound.ToString()}", LogType.Verbose);
                                }
                                args.Completed = true;
                                return;
                            }
                        }
                    }
                    if(Shared.TraceQueries.Enabled) LogProxy.Logger.Write(this, $"{args.QueryProcessorId,-3}{"",-8}{FileName,-15}{"Search term not found"}: Time spent: {HighResTime.GetTime() - time:0.000000}s", LogType.Verbose);
                }
            }
        }
        internal void SearchBackward(ref QueryArgs args)
        {
            double time = HighResTime.GetTime();

            // Required index to position after
            if ((Cache[args.CacheKey] as CacheEntry)?.Count == 0) return;

            // Finds the last match before Offset. If this file has matches at zero-based indexes 3
            // and 7 with Offset 10, idx ends at 7 and RecordsFound becomes 8, the same one-based
            // count SearchForward leaves. A later match overwrites an earlier one. The only skip
            // is a cached count of zero.
            using (SQLiteCommand cmd = new SQLiteCommand(args.Sql, this.Connection))
            {
                long idx = -1;
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    // Read() comes first in the condition, so one extra row is consumed once
                    // Offset is reached; that row is neither checked nor counted.
                    while (reader.Read() && (args.RecordsFound < args.Offset))
                    {
                        reader.GetValues(args.Values);
                        foreach (int i in args.SearchColumnIndexes)
                        {
                            if (((string)reader[i]).IndexOf(args.SearchTerm, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                if (Shared.TraceQueries.Enabled)
                                {
                                    LogProxy.Logger.Write(this, $"{args.QueryProcessorId,-3}{"",-8}{FileName,-15}{"Search term has been found"}", LogType.Verbose);
                                    LogProxy.Logger.Write(this, $"{args.QueryProcessorId,-3}{"",-8}{FileName,-15}{"Event index: " + args.RecordsFound.ToString()}", LogType.Verbose);
                                }
                                idx = args.RecordsFound;
                                args.Completed = true;
                            }
                        }
                        args.RecordsFound++;
                    }

                    if (idx >= 0)
                    {
                        args.RecordsFound = idx + 1;
                    }
                    else
                    {
                        if (Shared.TraceQueries.Enabled) LogProxy.Logger.Write(this, $"{args.QueryProcessorId,-3}{"",-8}{FileName,-15}{"Search term not found"}: Time spent: {HighResTime.GetTime() - time:0.000000}s", LogType.Verbose);
                    }
                }
            }
        }

        /// <summary>
        /// Loads persisted counts into the cache. A missing EventCount table, as in a new file, or
        /// any read failure leaves the cache empty with a warning, and entries are then rebuilt as
        /// queries run. The casts need the stored Count and MaxEID to come back as 64-bit integers.
        /// </summary>
        private void FillEventCountCache(Hashtable cache, SQLiteConnection connection)
        {
            string sql = "SELECT [Filter], [Count], [MaxEID] FROM EventCount";
            using (SQLiteCommand cmd = new SQLiteCommand(sql, connection))
            {
                try
                {
                    cache.Clear();
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            cache[reader[0]] = new CacheEntry { Count = (long)reader[1], MaxEID = (long)reader[2] };
                        }
                    }
                }
                catch (Exception)
                {
                    cache.Clear();
                    LogProxy.Logger.Write(this, string.Format(Resources.Warning_EventCountCacheNotDefined, FileName), PelvaRen.Common.LogType.Warning);
                }
            }
        }

        /// <summary>
        /// Rewrites the whole EventCount table in one transaction: drop it if present, recreate it,
        /// and insert every non-null entry. A missing connection, a null cache or an empty cache
        /// returns at once, which leaves any earlier table in place. SQLite errors roll back and
        /// are logged; other errors roll back and are rethrown.
        /// </summary>
        internal void FlushEventCountCacheToDb()
        {
            Hashtable cache = this.Cache;
            if(this.Connection == null || cache == null || cache.Count < 1) return;

            SQLiteTransaction transaction = this.Connection.BeginTransaction();
            using (SQLiteCommand cmd = new SQLiteCommand() { Connection = this.Connection, Transaction = transaction })
            {
                try
                {
                    bool eventCountExists = false;
                    cmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table' AND name='EventCount'";
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // The query selects only name, so this loop checks that single column
                            // of the first row.
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader[i].Equals("EventCount"))
                                {
                                    eventCountExists = true;
                                    break;
                                }
                            }
                        }

                    }
                    if (eventCountExists)
                    {
                        cmd.CommandText = "DROP TABLE EventCount";
                        cmd.ExecuteNonQuery();
                    }

                    // Create table, specify fields and attributes
                    cmd.CommandText = "CREATE TABLE EventCount (Filter NVARCHAR(4000), Count BIGINT, MaxEID BIGINT)";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "INSERT INTO EventCount ([Filter], [Count], [MaxEID]) values (@Filter, @Count, @MaxEID)";

                    // Source column names are given, but the loop below sets values by parameter
                    // position.
                    cmd.Parameters.Add("@Filter", System.Data.DbType.String, 4000, "Filter");
                    cmd.Parameters.Add("@Count", System.Data.DbType.Int64, 8, "Count");
                    cmd.Parameters.Add("@MaxEID", System.Data.DbType.Int64, 8, "MaxEID");
                    cmd.Prepare();

                    DictionaryEntry[] entries;
                    // The entries are copied under the lock so the inserts run without holding the
                    // cache.
                    lock (cache)
                    {
                        entries = new DictionaryEntry[cache.Count];
                        cache.CopyTo(entries, 0);
                    }
                    foreach (DictionaryEntry de in entries)
                    {
                        if (de.Value == null) continue;

                        cmd.Parameters[0].Value = de.Key;
                        cmd.Parameters[1].Value = ((CacheEntry)de.Value).Count;
                        cmd.Parameters[2].Value = ((CacheEntry)de.Value).MaxEID;
                        cmd.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
                catch (SQLiteException ex)
                {
                    transaction.Rollback();
                    Shared.LogSqliteException(this, ex, Resources.Err_EventCountCacheFlush);
                }
                catch (Exception)
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Decides whether a file can be skipped while paging. If writable, the entry is first
        /// refreshed. It returns true when the cached count is 0, or when all matches fall before
        /// offset, in which case it adds them to recordsFound. With recordsFound 40, count 50 and
        /// offset 100, 90 &lt; 100, so recordsFound becomes 90 and the file is skipped. An unknown
        /// key returns false, so the file is read.
        /// </summary>
        internal bool ShallSkipQuery(string cacheKey, long offset, ref long recordsFound)
        {
            if (!ReadOnly) UpdateEventCountCache(cacheKey);
            lock (Cache)
            {
                if (Cache[cacheKey] == null) return false;
                long cnt = ((CacheEntry)Cache[cacheKey]).Count;
                if (cnt == 0)
                {
                    return true;
                }
                else if (recordsFound + cnt < offset)
                {
                    recordsFound += cnt;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Adds to an existing entry the rows matching its filter that were inserted since its
        /// MaxEID, and does nothing for unknown keys. The SQL runs outside the lock. A SQLite error
        /// is logged and leaves the entry unchanged.
        /// </summary>
        private void UpdateEventCountCache(string cacheKey)
        {
            CacheEntry cacheEntry;
            lock (Cache)
            {
                cacheEntry = (CacheEntry)Cache[cacheKey];
                if (cacheEntry == null) return;
            }
            try
            {
                // This counts only rows added since the last count by adding an EID lower bound to
                // the cached filter. For example, with MaxEID 120, "FROM PelvaRenEvent WHERE
                // MsgLevel='x'" becomes "SELECT COUNT(EID) FROM PelvaRenEvent WHERE (EID>120)
                // AND (EID<=n) AND (MsgLevel='x')", where n is the newest EID read before counting.
                // This works only because AUTOINCREMENT EIDs never go down or get reused.
                long maxEID = MaxEID;
                string sql = $"SELECT COUNT(EID) {cacheKey}";
                // The search ignores case, so a lower-case "where " in the key is found too; any
                // match lies after the "SELECT COUNT(EID) " prefix, so a found position is always
                // above 0.
                int pos = sql.IndexOf("WHERE ", StringComparison.OrdinalIgnoreCase);
                if (pos > 0)
                {
                    // Only the filter's first "WHERE" is replaced, so the parentheses stay balanced.
                    sql = sql.Substring(0, pos) + string.Format("WHERE (EID>{0}) AND (EID<={1}) AND (", cacheEntry.MaxEID, maxEID) + sql.Substring(pos + 5) + ")";
                }
                else sql += string.Format(" WHERE EID>{0} AND EID<={1}", cacheEntry.MaxEID, maxEID);

                long addingAmount;
                using (SQLiteCommand cmd = new SQLiteCommand(sql, Connection))
                {
                    object obj = cmd.ExecuteScalar();
                    addingAmount = ((obj == null) || (obj == DBNull.Value)) ? 0 : System.Convert.ToInt64(obj);
                }
                cacheEntry.Count += addingAmount;
                // The high-water mark moves to the newest EID read before the count, so the next
                // refresh starts counting after it.
                cacheEntry.MaxEID = maxEID;
                lock (Cache)
                {
                    // The entry was already changed in place; storing it again under the lock
                    // keeps the write inside the same lock the readers use.
                    Cache[cacheKey] = cacheEntry;
                }
                if(Shared.TraceQueries.Enabled)
                {
                    string prefix = string.Empty;
                    string threadName = Thread.CurrentThread.Name;
                    if (!string.IsNullOrEmpty(threadName))
                    {
                        int p = threadName.IndexOf(".");
                        if (p > 0) prefix = threadName.Substring(0, p);
                    }
                    LogProxy.Logger.Write(this, $"{prefix,-3}{"",-8}{FileName,-15}" + "UpdateEventCountCache() - " + addingAmount.ToString(), LogType.Verbose);
                }
            }
            catch (SQLiteException ex)
            {
                Shared.LogSqliteException(this, ex, string.Format(Resources.Err_EventCountCacheUpdate, cacheKey));
            }
        }
        /// <summary>
        /// Inserts one event only when EventType is "PelvaRenEvent", the file is writable, there
        /// are at least seven entries and Connection is open. Anything else is ignored without an
        /// error. The open check is on Connection, while the insert runs on the command's own
        /// connection.
        /// </summary>
        public void WriteMessage(IDictionary<string, object> msgParams)
        {
            if (msgParams == null || msgParams.Count < 1)
            {
                return;
            }
            if (((string)msgParams["EventType"]) == "PelvaRenEvent" && _cmdInsertSyslogMsg != null && msgParams.Count >= 7 && this.Connection != null && Connection.State == ConnectionState.Open)
            {
                _cmdInsertSyslogMsg.Parameters[0].Value = msgParams["Parameter1"];   // Date
                _cmdInsertSyslogMsg.Parameters[1].Value = msgParams["Parameter2"];   // Time
                _cmdInsertSyslogMsg.Parameters[2].Value = msgParams["Parameter3"];   // Facility
                _cmdInsertSyslogMsg.Parameters[3].Value = msgParams["Parameter4"];   // Severity
                _cmdInsertSyslogMsg.Parameters[4].Value = msgParams["Parameter5"];   // Host Name
                _cmdInsertSyslogMsg.Parameters[5].Value = msgParams["Parameter6"];   // Message
                _cmdInsertSyslogMsg.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Each line that shows an EID or Age runs a query, so an open connection is needed. Size
        /// is shown in megabytes, so 5242880 bytes prints as "5.00 MB". An unknown Age prints as
        /// "-1 days ago".
        /// </summary>
        public override void GetDiagnosticInfo(ref StringBuilder sb, DiagnosticInfoLevel level)
        {
            sb.AppendLine(string.Format("  {0,-32}{1}", "EventDb File:", FileName + ".sqlite"));
            sb.AppendLine(string.Format("  {0,-32}{1} MB", "EventDb File Size:", (System.Convert.ToDouble(Size)/(1024.0*1024.0)).ToString("0.00")));
            sb.AppendLine(string.Format("  {0,-32}{1}", "Min EID:", this.MinEID));
            sb.AppendLine(string.Format("  {0,-32}{1}", "Max EID:", this.MaxEID));
            sb.AppendLine(string.Format("  {0,-32}{1} days ago", "Last event was written:", this.Age));
            sb.AppendLine(string.Format("  {0,-32}{1}", "Cache entries:", Cache.Count));
            sb.AppendLine();
        }
    }
}
