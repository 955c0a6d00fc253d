using System.Collections.Generic;
using System.Data;

namespace ValteMex.PelvaRen.Data {
    /// <summary>
    /// Query Arguments as used by the db manager.
    /// </summary>
    /// <remarks>
    /// This type deliberately hard-wired, so we can pass around arguments
    /// efficiently and communicate settings and results without necessarily
    /// needing to perform lookups onto a specific dictionary key.
    /// In this way, both the EventDbManager and the Web Access layer
    /// are aware of what query arguments mean and the performance of type
    /// specific conversions is not dependent on possible lookup failures.
    /// </remarks>
    internal struct QueryArgs {
        /// <summary>
        /// SQL to execute.
        /// </summary>
        /// <remarks>
        /// It's expected that the SQL has some provided column list.
        /// </remarks>
        public string Sql;

        /// <summary>
        /// Cache key for event count.
        /// </summary>
        /// <remarks>
        /// If this is not empty, rather than perform the query
        /// an event count is performed (unless it's empty then the event types are enumerated).
        /// </remarks>
        public string CacheKey;

        /// <summary>
        /// Event name.
        /// </summary>
        /// <remarks>
        /// This is used if the client specifies Events as the result type
        /// and no SQL is provided. (Empty EventName enumerates the event types).
        /// </remarks>
        public string EventName;

        /// <summary>
        /// Offset into the result data.
        /// </summary>
        /// <remarks>
        /// This is the entity where we should start returning our data from.
        /// </remarks>
        public long Offset;

        /// <summary>
        /// Number of rows to fetch.
        /// </summary>
        /// <remarks>
        /// Used as a query terminator, where we stop fetching data. It's also
        /// used to predict terminators by the multi-thread query processor that
        /// records may be returned.
        /// </remarks>
        public long PageSize;

        /// <summary>
        /// Search Term.
        /// </summary>
        /// <remarks>
        /// Search Term SQL like clause. If this is not empty and ColumnList
        /// is not empty then these columns are added to the WHERE clause as
        /// column LIKE "%SearchTerm%" OR ...
        /// </remarks>
        public string SearchTerm;

        /// <summary>
        /// Number of records found.
        /// </summary>
        public long RecordsFound;

        /// <summary>
        /// DataTable consolidation.
        /// </summary>
        /// <remarks>
        /// A table object to insert results into.
        /// Used by multiple thread db query processor.
        /// </remarks>
        public DataTable Table;

        /// <summary>
        /// Input values.
        /// </summary>
        public object[] Values;

        /// <summary>
        /// Column indexes into Table of columns to search.
        /// </summary>
        public int[] SearchColumnIndexes;

        /// <summary>
        /// A full query object.
        /// </summary>
        /// <remarks>
        /// This is expected to have all arguments if it's set as this
        /// needs to be able to deep copy the object from the calling
        /// thread to a separate processing thread.
        /// </remarks>
        public IDictionary<string, object> FullQueryObj;

        /// <summary>
        /// Status of the EventDbManager Query.
        /// </summary>
        /// <remarks>
        /// True if the query has been completed, false otherwise.
        /// </remarks>
        public bool Completed;

        /// <summary>
        /// Set as comma delimited list of filenames.
        /// </summary>
        /// <remarks>
        /// Output of EventDbManager query of files skipped due to error while reading the data.
        /// </remarks>
        public string SkippedFiles;

        /// <summary>
        /// Query ID that owns a parallel thread.
        /// </summary>
        public int QueryProcessorId;
    }
}
