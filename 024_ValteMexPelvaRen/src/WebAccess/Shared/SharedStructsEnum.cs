using System;

namespace ValteMex.PelvaRen.WebAccess.Shared {
    /// <summary>
    /// Constants.
    /// </summary>
    public static class Definitions {
        /// <summary>
        /// SUCCESS.
        /// </summary>
        public const string StatusSuccess = "Success";
        /// <summary>
        /// FAILED.
        /// </summary>
        public const string StatusFailed = "Failed";
        /// <summary>
        /// SKIPPED.
        /// </summary>
        public const string StatusSkipped = "Skipped";

        /// <summary>
        /// Gets or sets the EventManager service proxy name.
        /// </summary>
        public static readonly string EventManagerServiceProxyName = "ValteMex.PelvaRen.WebAccess.EventManagerProxy.rem";
        /// <summary>
        /// Gets or sets the EventManager service IPC proxy name.
        /// </summary>
        public static readonly string EventManagerServiceProxyIpcPortName = "ValteMex.PelvaRen.WebAccess.EventManagerServerProxy.ipc";
    }

    /// <summary>
    /// Event database size and retention settings.
    /// </summary>
    [Serializable]
    public class EventDbParam {
        /// <summary>
        /// The default of 64 files multiplied by the default file size gives the default total in
        /// _userSetSize, so the three defaults agree with one another.
        /// </summary>
        private int _maxFiles = 64;
        /// <summary>
        /// 67108864 bytes is 64 MiB per database file.
        /// </summary>
        private long _maxFileSize = 67108864L;
        /// <summary>
        /// 4294967296 bytes is 4 GiB, which is exactly 64 files times 64 MiB. It is the largest
        /// value the MaxUserSetSize setter would accept with the default limits.
        /// </summary>
        private long _userSetSize = 4294967296L;

        /// <summary>
        /// Gets or sets the maximum number of database files.
        /// </summary>
        public int MaxFiles {
            get { return _maxFiles; }
            // Changing MaxFiles does not re-check a MaxUserSetSize that was already stored. The
            // stored total can then exceed MaxFiles * MaxFileSize until MaxUserSetSize is set
            // again.
            set { _maxFiles = value; }
        }

        /// <summary>
        /// Gets or sets the maximum size of a database file.
        /// </summary>
        public long MaxFileSize {
            get { return _maxFileSize; }
            // Changing MaxFileSize does not re-check the stored MaxUserSetSize either. Set both
            // limits before MaxUserSetSize when applying settings, for example after
            // deserialization.
            set { _maxFileSize = value; }
        }

        /// <summary>
        /// Gets or sets the user defined maximum total size,
        /// limited to the range from zero to MaxFiles * MaxFileSize.
        /// </summary>
        public long MaxUserSetSize {
            // The getter returns the value as stored. It was clamped only against the limits that
            // were in effect when it was set.
            get { return _userSetSize; }
            set {
                // A negative total is stored as 0 rather than rejected.
                if (value < 0L) {
                    value = 0L;
                }
                // The product is computed in long because _maxFileSize is long, so 64 * 67108864
                // gives 4294967296 without int overflow. The bound uses the MaxFiles and
                // MaxFileSize values current at the moment of the call.
                if (value > _maxFiles * _maxFileSize) {
                    value = _maxFiles * _maxFileSize;
                }
                // Values above the limit are reduced to the limit rather than rejected. For
                // example, 10 GiB with the defaults is stored as 4 GiB.
                _userSetSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the user defined data retention.
        /// </summary>
        public int MaxUserSetDataRetention { get; set; }
    }

    /// <summary>
    /// Query Types. These are chosen via
    /// the Query[QueryKey.QueryType] key.
    /// </summary>
    public enum EventDbQueryType {
        /// <summary>
        /// No query type given.
        /// </summary>
        None = 0,
        /// <summary>
        /// Performs a database query.
        /// </summary>
        Query = 1,
        /// <summary>
        /// Gets all events.
        /// </summary>
        GetEvents,
        /// <summary>
        /// Performs a count on a query.
        /// </summary>
        EventCount,
        /// <summary>
        /// Performs a TestFilter test.
        /// </summary>
        TestFilter,
        /// <summary>
        /// Performs a search.
        /// </summary>
        Search,
    }

    /// <summary>
    /// Standard queries.
    /// </summary>
    public static class QueryKey {
        /// <summary>
        /// Event database ID to use for database queries.
        /// </summary>
        /// <remarks>
        /// If this key is set, and the QueryType requires a SQL
        /// (using another database) an exceptions is raised.
        /// Or -1 to allow all databases.
        /// This has been implemented because there may be potential
        /// issues with resolving properties (type casting issues)
        /// between custom Query hash keys and the xml file that
        /// defines the bindings.
        /// </remarks>
        public const string EventDbId = "EventDbId";
        /// <summary>
        /// The SQL of a query.
        /// </summary>
        public const string Sql = "Sql";
        /// <summary>
        /// The query type (required).
        /// </summary>
        /// <remarks>
        /// The query type determines various operations
        /// on a query.
        /// </remarks>
        public const string QueryType = "QueryType";
        /// <summary>
        /// Event name to query.
        /// </summary>
        public const string EventName = "EventName";
        /// <summary>
        /// A hash of the QueryKey values.
        /// </summary>
        public const string EventId = "EventId";
        /// <summary>
        /// RecordOffset to start result.
        /// </summary>
        public const string RecordOffset = "RecordOffset";
        /// <summary>
        /// Number of records to return.
        /// </summary>
        public const string RecordsToReturn = "RecordsToReturn";
        /// <summary>
        /// A set of columns to search.
        /// </summary>
        public const string SearchTerm = "SearchTerm";
        /// <summary>
        /// Search direction.
        /// </summary>
        public const string SearchDirection = "SearchDirection";
        /// <summary>
        /// Set of columns and types.
        /// </summary>
        public const string ColumnList = "ColumnList";
        /// <summary>
        /// Indicates if multi-threading should be used.
        /// </summary>
        /// <remarks>
        /// This only has effect if we're searching
        /// all of the event db sets.
        /// </remarks>
        public const string MultiThreaded = "MultiThreaded";
        /// <summary>
        /// Resulting table.
        /// </summary>
        public const string ResultTable = "ResultTable";
        /// <summary>
        /// Number of records found (count).
        /// </summary>
        public const string RecordsFound = "RecordsFound";
        /// <summary>
        /// List of errors from query that occured.
        /// </summary>
        public const string Errors = "Errrors";
        /// <summary>
        /// Time to perform the query.
        /// </summary>
        public const string QueryTime = "QueryTime";
        /// <summary>
        /// Result status.
        /// </summary>
        /// <remarks>
        /// True means the query was successful, False means it failed.
        /// Unexpected behavior will throw an exception.
        /// </remarks>
        public const string Status = "Status";
        /// <summary>
        /// Completion event.
        /// </summary>
        /// <remarks>
        /// Hooked if the query initiater would like to be notified when it's done.
        /// </remarks>
        public const string OnDone = "OnDone";
        /// <summary>
        /// Sub table.
        /// </summary>
        /// <remarks>
        /// Table referenced by multi-thread processors to consolidate.
        /// </remarks>
        public const string ResultSubTable = "ResultSubTable";
        /// <summary>
        /// Wait Handle for parallel thread.
        /// </summary>
        public const string WaitHandle = "WaitHandle";
        /// <summary>
        /// Sync object.
        /// </summary>
        public const string SyncObj = "SyncObj";
        /// <summary>
        /// Query DbFile.
        /// </summary>
        public const string QueryDbFiles = "QueryDbFiles";
        /// <summary>
        /// Query processors.
        /// </summary>
        public const string QueryThreads = "QueryThreads";
        /// <summary>
        /// Internal Query Time Constrain value.
        /// </summary>
        public const string QueryTimeConstrain = "QueryTimeConstrain";
    }

    /// <summary>
    /// Hash Keys for Write.
    /// </summary>
    public static class EventKey {
        /// <summary>
        /// Database Id of the source event database.
        /// </summary>
        public const string EventDbId = "EventDbId";

        /// <summary>
        /// EventType.
        /// </summary>
        public const string EventType = "EventType";
        
        /// <summary>
        /// EventParameter1.
        /// </summary>
        public const string Parameter1 = "Parameter1";
        /// <summary>
        /// EventParameter2.
        /// </summary>
        public const string Parameter2 = "Parameter2";
        /// <summary>
        /// EventParameter3.
        /// </summary>
        public const string Parameter3 = "Parameter3";
        /// <summary>
        /// EventParameter4.
        /// </summary>
        public const string Parameter4 = "Parameter4";
        /// <summary>
        /// EventParameter5.
        /// </summary>
        public const string Parameter5 = "Parameter5";
        /// <summary>
        /// EventParameter6.
        /// </summary>
        public const string Parameter6 = "Parameter6";
    }

    /// <summary>
    /// Contains counters indicating what is cached and what is written.
    /// </summary>
    [Serializable]
    public struct EventDbCounters {
        /// <summary>
        /// Max between CachedMax and WriteMax.
        /// </summary>
        public int MaxCache;
        /// <summary>
        /// Current number of cached records in the CachedEvents queue.
        /// </summary>
        public long Cached;
        /// <summary>
        /// Cache Skipped due to contention or wait timeout.
        /// </summary>
        public long CacheSkipped;
        /// <summary>
        /// Insert from queue or cache successful.
        /// </summary>
        public long InsertSuccess;
        /// <summary>
        /// Insert from queue or cache failure.
        /// </summary>
        public long InsertFail;
    }

    /// <summary>
    /// Hash Keys for initialization.
    /// </summary>
    public static class InitKey {
        /// <summary>
        /// Event database processor table settings.
        /// </summary>
        /// <remarks>
        /// This is a reference to an IDictionary object.
        /// </remarks>
        public const string Params = "Params";
        /// <summary>
        /// Database folder.
        /// </summary>
        public const string DbFolder = "DbFolder";
    }

    /// <summary>
    /// Event manager interface.
    /// </summary>
    public interface IEventManager {
        /// <summary>
        /// Initializes EventDbManager
        /// </summary>
        /// <param name="args">Hash entry (IDictionary) of InitKey.DbFolder, InitKey.Params...</param>
        /// <remarks>
        /// Create the default db file if there are none
        /// and loads existing data base files.
        /// </remarks>
        int Init(System.Collections.Generic.IDictionary<string, System.Object> args);
        /// <summary>
        /// Queries the underlying system.
        /// </summary>
        /// <param name="args">Hash entry (IDictionary) of QueryKeys.</param>
        System.Collections.Generic.IDictionary<string, System.Object> Query(System.Collections.Generic.IDictionary<string, System.Object> args);
        /// <summary>
        /// Writes an event to the database.
        /// </summary>
        /// <param name="msg">Hash entry (IDictionary) of EventKeys.</param>
        /// <remarks>
        /// Write to DB file is delayed until we have the file selected.
        /// </remarks>
        void WriteEvent(System.Collections.Generic.IDictionary<string, System.Object> msg);
        /// <summary>
        /// Returns status and performance diagnostic report string.
        /// </summary>
        string GetDiagnosticReport();
        /// <summary>
        /// Raised when diagnostic data is available.
        /// </summary>
        event System.EventHandler Notify;
    }
}
