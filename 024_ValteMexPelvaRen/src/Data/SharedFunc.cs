using System;
using System.Data;
using System.Configuration;
using System.Data.SQLite;
using System.Diagnostics;
using ValteMex.PelvaRen.Common;

namespace ValteMex.PelvaRen.Data {
    /// <summary>
    /// Shared Functions.
    /// </summary>
    static class Shared {

        /// <summary>
        /// EventLog table name.
        /// </summary>
        internal const string SyslogTableName = "PelvaRenEvent";

        /// <summary>
        /// Trace switch for logging events.
        /// </summary>
        internal static BooleanSwitch TraceLogging = new BooleanSwitch("EventManagerLoggingTraceSwitch",
            "Switch to enable detailed trace of EventDbManager syslog messages logging.", "0");

        /// <summary>
        /// Trace switch for queries.
        /// </summary>
        internal static BooleanSwitch TraceQueries = new BooleanSwitch("EventManagerQueryTraceSwitch",
            "Switch to enable detailed trace of queries sent to EventDbManager.", "0");

        /// <summary>
        /// Clean the count cache on startup.
        /// </summary>
        internal static BooleanSwitch CleanEventCountCache = new BooleanSwitch("CleanEventCountCacheOnStartupSwitch",
            "Switch to enable detailed trace of queries sent to EventDbManager.", "0");

        /// <summary>
        /// Trace format for a query.
        /// </summary>
        internal const string TraceQueryFormat = "{0,-3}{1,-8}{2,-15}{3}";

        /// <summary>
        /// Logs a SQLite exception and it's message.
        /// </summary>
        /// <param name="sender">The object that owns the log call</param>
        /// <param name="ex">The SQLite exception to log</param>
        /// <param name="message">A message to pre-pend to the exceptions message when logging</param>
        internal static void LogSqliteException(object sender, SQLiteException ex, string message) {
            // Only the exception's Message is logged, prefixed by the caller's text, so the stack
            // trace is not written. Callers should end their prefix with a separator, because the
            // two strings are joined with no space between them.
            string exMessage = ex.Message;
            LogProxy.Logger.Write(sender, message + exMessage, LogType.Error);
        }

        /// <summary>
        /// Removes the "SELECT&lt;*|table.column&gt;, ..." from a SQL statement
        /// leaving what is expected to always be a constant we can use as the 
        /// key in the event count cache.
        /// </summary>
        /// <param name="sql">SQL statement used to retrieve the count.</param>
        /// <returns>A constant to be used as the cache key, or the SQL statement unmodified if for any reason we can't make a cache key from it.</returns>
        internal static string Sql2CacheKey(string sql) {
            // The SQL may contain the name of the table as "table_name.column_name" therefore
            // we can't just rule out "." 
            int fromIndex = sql.IndexOf("FROM ", StringComparison.OrdinalIgnoreCase);
            // With no "FROM " in the text there is nothing stable to cut at. The whole SQL is then
            // logged as a warning and used as the key as it is, so such queries still cache, but
            // only under their exact text.
            if (fromIndex < 0) {
                LogProxy.Logger.Write(null, string.Format(Resources.Warning_CacheKey, sql), LogType.Warning);
                return sql;
            }
            // Everything before the first "FROM " is dropped, so "SELECT t.a, t.b FROM T WHERE
            // x=1" and "SELECT * FROM T WHERE x=1" both give the key "FROM T WHERE x=1". An index
            // of 0 already starts at FROM, so that SQL is returned unchanged. The search ignores
            // case and expects a trailing space, so "FROM\n" is not found.
            return 0 != fromIndex ? sql.Substring(fromIndex) : sql;
        }

        /// <summary>
        /// Reads the columns as an empty DataTable.
        /// </summary>
        /// <param name="sql">The select SQL statement columns are return from</param>
        /// <param name="tableName">The name of the table</param>
        /// <returns>An empty DataTable with columns defined according to &apos;sql&apos;</returns>
        internal static DataTable GetEmptyTable(string sql, string tableName) {
            DataTable dt = new DataTable(tableName);
            try {
                // The column schema is always taken from the connection of the first database in
                // EventDbManager. The manager must be initialized and hold at least one database
                // before this is called.
                using (SQLiteCommand cmd = new SQLiteCommand(sql, EventDbManager.Instance.Db[0].DbFile.Connection)) {
                    // SchemaOnly returns column names and types without reading any rows, so the
                    // cost does not grow with the size of the table.
                    using (SQLiteDataReader rdr = cmd.ExecuteReader(CommandBehavior.SchemaOnly)) {
                        for (int i = 0; i < rdr.FieldCount; i++) {
                            dt.Columns.Add(rdr.GetName(i), rdr.GetFieldType(i));
                        }
                    }
                }
                return dt;
            }
            catch (Exception e) {
                LogProxy.Logger.Write(null, string.Format(Resources.Err_GetEmptyDataTable,tableName,e), LogType.Error);
                // The failure is logged and then rethrown with its original stack. Callers never
                // get a partly built table.
                throw;
            }
        }

        /// <summary>
        /// Returns an integer value from the app.config, or a default if not found.
        /// </summary>
        /// <param name="key">Key of the entry in the app.config</param>
        /// <param name="defaultValue">Default value if the key is not found or has an invalid value</param>
        /// <param name="minValue">The lowest value allowed.</param>
        /// <param name="maxValue">The highest value allowed.</param>
        /// <returns>The integer value of the key or default value</returns>
        internal static int ReadConfigSetting(string key, int defaultValue, int minValue, int maxValue) {
            // A missing key falls back to the default without an attempt to parse it.
            if (null == ConfigurationSettings.AppSettings.Get(key)) {
                return defaultValue;
            }
            if (!int.TryParse(ConfigurationSettings.AppSettings.Get(key), out int val)) {
                return defaultValue;
            }
            // Both bounds are inclusive, and an out-of-range value is replaced by the default
            // rather than clamped. For example, with min 1, max 10 and default 5, "0" and "11"
            // both give 5, while "10" gives 10.
            return val < minValue || val > maxValue ? defaultValue : val;
        }
    }

    /// <summary>
    /// Intervals and associated values.
    /// </summary>
    static class Intervals {

        /// <summary>
        /// Raised when QueryTimeout changes.
        /// </summary>
        internal static EventHandler QueryTimeoutChanged;

        /// <summary>
        /// Default query timeout.
        /// </summary>
        private static int _queryTimeout = 290000;

        /// <summary>
        /// Gets or sets the query timeout.
        /// </summary>
        internal static int QueryTimeout {
            get => _queryTimeout;
            set {
                // Setting the same value again returns early, so QueryTimeoutChanged fires only on
                // a real change.
                if (value == _queryTimeout) {
                    return;
                }
                _queryTimeout = value;
                // Handlers receive a null sender because the class is static. They run on the
                // thread that set the value, after the new value is stored.
                QueryTimeoutChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Interval in minutes for running maintenance checks.
        /// </summary>
        internal static double Maintenance = 120.0;

        /// <summary>
        /// Time in milliseconds between maintenance checks.
        /// </summary>
        internal static double MaintenanceTimer = 120000.0;

        /// <summary>
        /// Interval in milliseconds between attempts to flush the cache.
        /// </summary>
        internal static double CacheFlush = 500.0;

        /// <summary>
        /// Query time in milliseconds that determines the multi threaded treshold.
        /// </summary>
        internal static double InternalQueryTimeConstrain = 5.0;

        /// <summary>
        /// Time in Milliseconds to wait for an internal process to terminate, after a Dispose Request.
        /// </summary>
        internal static int WaitDisposedTimeout = 3 * 1000; // 3 seconds should suffice
    }
}
