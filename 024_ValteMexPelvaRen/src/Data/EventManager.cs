/*
 * Keeps one process-wide event manager that passes event writes, queries and diagnostic reports to
 * a shared EventDbManager once Init has given it a database folder. The static constructor creates
 * the first instance and points the trace log at the application base folder when no other file
 * was chosen. It also hooks AppDomain events so unhandled exceptions are logged and process exit
 * disposes the instance and flushes the log. Until Init succeeds, Query marks the request as
 * skipped, WriteEvent drops messages and the report returns an error text. Dispose releases the
 * database manager and clears both static fields, so the next Instance call builds a fresh,
 * uninitialized manager.
 */
namespace ValteMex.PelvaRen.Data
{
    using System;
    using System.Collections.Generic;
    using System.Security.Permissions;
    using System.Text;

    using Common;
    using WebAccess.Shared;

    /// <summary>
    /// EventManager is the central object where methods are implemented that manage the Syslog Event source.
    /// </summary>
    /// <remarks>EventManager ties up all the Event handling objects.  Events are written and queried via this class.
    /// </remarks>
    public class EventManager : DisposableBase, IEventManager
    {
        static EventManager()
        {
            _instance = new EventManager();

            if ((LogProxy.TraceFileName == null) || // server did not explicitly set a trace filename
                (LogProxy.TraceFileName == LogProxy.DefaultTraceFileName)) // server explicitly set to log to default file
            {
                try
                {
                    // The trace file goes next to the application's binaries; if building that
                    // path throws, the exception is logged and the earlier trace file name stays.
                    LogProxy.TraceFileName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EventManager.log");
                }
                catch (Exception ex)
                {
                    LogProxy.Logger.Write(null, ex, LogType.Error);
                }
            }

            AppDomain.CurrentDomain.UnhandledException += (sender, ex) =>
            {
                LogProxy.Logger.Write(AppDomain.CurrentDomain, string.Format(Resources.Err_AppDomainUnhandledEx, ex.ExceptionObject, (ex.ExceptionObject as Exception)?.Message, ex.IsTerminating? "Yes" : "No"), LogType.Error);
                // When the runtime is ending the process, automatic flushing is turned off and the
                // buffer is written once, so the error just logged reaches the file.
                if (ex.IsTerminating)
                {
                    LogProxy.Logger.AutoFlush = false;
                    LogProxy.Logger.Flush();
                }
            };

            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                // _instance is null once Dispose has run, so this handler does not dispose a
                // second time.
                if (_instance != null)
                    _instance.Dispose();
                LogProxy.Logger.AutoFlush = false;
                LogProxy.Logger.Flush();
            };
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // _eventDbManager is static, so disposing any instance closes the database for
                // every caller.
                if (disposing && _eventDbManager != null)
                    _eventDbManager.Dispose();
            }
            catch (Exception ex)
            {
                LogProxy.Logger.Write(null, ex, LogType.Error);
            }
            finally
            {
                // Clearing both fields in finally makes IsInitialized false even when the
                // database's Dispose throws.
                _instance = null;
                _eventDbManager = null;
            }

            GC.Collect();
            LogProxy.Logger.Write(this, "EventManager: disposed.", LogType.Verbose);
            LogProxy.Logger.AutoFlush = false;
            LogProxy.Logger.Flush();
        }

        public static EventManager Instance
        {
            get
            {
                // A null here means Dispose has run; the new instance starts uninitialized because
                // _eventDbManager was cleared as well.
                if (_instance == null)
                {
                    _instance = new EventManager();
                }
                return _instance;
            }
        }

        internal string DbFolder
        {
            get
            {
                // An empty string means no database is open.
                return (_eventDbManager != null) ? _eventDbManager.Db.Folder as string : string.Empty;
            }
        }

        internal bool IsInitialized { get{ return _eventDbManager != null; } }

        /// <summary>
        /// Method to customize the default 5 mins timeout
        /// </summary>
        /// <returns></returns>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            // A null lease keeps the remoted object alive as long as its application domain
            // exists.
            return null; //do not set the lease time
        }

        public int Init(IDictionary<string, object> args)
        {
            // A later Init after success is ignored and still returns 0, so the first folder stays
            // in use.
            if (!IsInitialized)
            {
                if((args == null) || (!args.ContainsKey("DbFolder")))
                {
                    // Before initialization DbFolder is always empty, so a missing DbFolder key
                    // ends in ArgumentException.
                    if (this.DbFolder == string.Empty)
                        throw new ArgumentException(Resources.Err_DbFolderPathEmpty);
                }
                LogProxy.Logger.Write(this, string.Format("EventManager.Init(): DbFolder: {0}", args["DbFolder"]), LogType.Verbose);
                _eventDbManager = EventDbManager.Create(args["DbFolder"] as string);
            }

            return 0;
        }

        public IDictionary<string, object> Query(IDictionary<string, object> args)
        {
            if (!IsInitialized)
            {
                // The caller's own dictionary comes back with Status added, e.g. {Filter: x}
                // returns as {Filter: x, Status: Skipped}.
                args["Status"] = "Skipped";
                return args;
            }

            // The database manager gets args itself, and the same dictionary object is returned to
            // the caller.
            _eventDbManager.Query(args);
            return args;
        }

        public void WriteEvent(IDictionary<string, object> message)
        {
            if (!IsInitialized)
                return;

            _eventDbManager.WriteEvent(message);
        }

        public event EventHandler Notify;

        public string GetDiagnosticReport()
        {
            if (IsInitialized)
            {
                StringBuilder sb = new StringBuilder();
                // The report opens with a title line and a separator, followed by the database's
                // basic diagnostic text.
                sb.AppendLine(Resources.Report_EventMgrTopLine + "\r\n" + Resources.Report_Separator);
                _eventDbManager.GetDiagnosticInfo(ref sb, DiagnosticInfoLevel.Basic);
                return sb.ToString();
            }

            return Resources.Err_EventMgrNotInitialized;
        }

        private static EventManager _instance;
        private static EventDbManager _eventDbManager;
    }
}
