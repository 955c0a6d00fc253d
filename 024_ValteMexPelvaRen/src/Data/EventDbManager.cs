/*
 * Buffers incoming event dictionaries in a bounded in-memory queue and writes them in batches to
 * the event database on a dedicated write thread, while periodic database maintenance runs on the
 * manager's own thread. A single instance is kept in a static field, replaced by Create and torn
 * down by Close or Dispose. Queries go into a shared list drained by five QueryProcessor workers,
 * and the caller blocks until its query object is signalled. Db.MaintenanceLock keeps writes and
 * maintenance apart, and maintenance is deferred while any query worker is busy.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;

using ValteMex.PelvaRen.Common;
using ValteMex.PelvaRen.WebAccess.Shared;

namespace ValteMex.PelvaRen.Data
{
  internal class EventDbManager : IgThread, IDiagnosticInfo
  {
    /// <summary>
    /// Current singleton; DoDispose clears it only if it still points to the instance being
    /// disposed.
    /// </summary>
    private static EventDbManager _instance;

    /// <summary>
    /// One-shot timer armed by Dispose; if DoDispose has not cleared it by the time it fires,
    /// DisposeFailedTimer forces disposal.
    /// </summary>
    private static System.Threading.Timer _disposeWatchdog;

    private EventDbCounters _counters;

    private System.Timers.Timer _writeCacheTimer;

    private ConcurrentQueue<IDictionary<String, object>> _writeCache;
    /// <summary>
    /// Once 131072 events are pending, WriteEvent drops new ones and counts them in CacheSkipped.
    /// </summary>
    private const int MaxWriteCache = 131072;
    private IgThread _writeThread;

    private System.Timers.Timer _maintenanceTimer;
    private System.Timers.Timer _maintenanceImmediateTimer;
    /// <summary>
    /// HighResTime of the last finished maintenance, compared against Intervals.Maintenance by both
    /// the flush and the maintenance handler.
    /// </summary>
    private double _lastMaintenanceTime;

    /// <summary>
    /// Pending query objects shared by all workers; every access locks the list itself.
    /// </summary>
    private readonly List<IDictionary<String, Object>> _queue;
    internal readonly Action<IDictionary<String, Object>> QueryDelegate;
    private readonly QueryProcessor[] _queryProcessorPool;

    internal readonly EventDb Db;

    private EventDbManager()
    {
      Name = "EventDbManager";
      BaseThread.Priority = ThreadPriority.Lowest;

      Db = new EventDb { Sync = this };
      _writeThread = new IgThread { Name = "WriteEventThread" };

      QueryDelegate = Query;
      _queue = new List<IDictionary<String, Object>>();
      // All five workers pull from the same _queue, and ShallSkipMaintenance checks every one of
      // them.
      _queryProcessorPool = new[] {
        new QueryProcessor(0, this, _queue),
        new QueryProcessor(1, this, _queue),
        new QueryProcessor(2, this, _queue),
        new QueryProcessor(3, this, _queue),
        new QueryProcessor(4, this, _queue)
      };

      EnsureTimersRun(this, EventArgs.Empty);
    }

    /// <summary>
    /// Creates each timer only when its field is null and re-enables the flush and periodic
    /// maintenance timers, which is how they restart after maintenance. The one-shot timer is
    /// created disabled.
    /// </summary>
    private void EnsureTimersRun(Object sender, EventArgs e)
    {
      if (_writeCacheTimer == null)
      {
        _writeCacheTimer = new System.Timers.Timer(Intervals.CacheFlush);
        _writeCacheTimer.Elapsed += WriteCachedEvents;
        _writeCacheTimer.Disposed += EnsureTimersRun;
        // Flushes run on the write thread, while maintenance below runs on this manager thread.
        _writeCacheTimer.SynchronizingObject = _writeThread;
      }

      if (!_writeCacheTimer.Enabled)
      {
        _writeCacheTimer.Enabled = true;
      }

      if (_maintenanceTimer == null)
      {
        _maintenanceTimer = new System.Timers.Timer(Intervals.MaintenanceTimer);
        _maintenanceTimer.Elapsed += DoDbMaintenanceOnTimer;
        _maintenanceTimer.Disposed += EnsureTimersRun;
        _maintenanceTimer.SynchronizingObject = this;
      }

      if (!_maintenanceTimer.Enabled)
      {
        _maintenanceTimer.Enabled = true;
      }

      if (_maintenanceImmediateTimer == null)
      {
        // One-shot, enabled by the flush handler when maintenance is overdue so maintenance starts
        // right after a flush.
        _maintenanceImmediateTimer = new System.Timers.Timer(1) { AutoReset = false, SynchronizingObject = this };
        _maintenanceImmediateTimer.Elapsed += DoDbMaintenanceOnTimer;
        _maintenanceImmediateTimer.Disposed += EnsureTimersRun;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Armed before the marshalled call so disposal still happens after
        // Intervals.WaitDisposedTimeout if the manager thread never runs DoDispose.
        _disposeWatchdog = new System.Threading.Timer(DisposeFailedTimer, null, Intervals.WaitDisposedTimeout,
          0);

        if (InvokeRequired)
        {
          Invoke(new ThreadStart(DoDispose), null);
          return;
        }

        DoDispose();
        return;
      }

      base.Dispose(false);
    }

    private void DoDispose()
    {
      try
      {
        if (_disposeWatchdog != null)
        {
          // Clearing the watchdog first tells DisposeFailedTimer that disposal has started.
          _disposeWatchdog.Change(Timeout.Infinite, Timeout.Infinite);
          _disposeWatchdog = null;
        }

        _writeCacheTimer.Enabled = false;
        // Unhooking before Dispose keeps the Disposed event from calling EnsureTimersRun on a
        // timer being torn down.
        _writeCacheTimer.Disposed -= EnsureTimersRun;
        _writeCacheTimer.Dispose();

        _maintenanceTimer.Enabled = false;
        _maintenanceTimer.Disposed -= EnsureTimersRun;
        _maintenanceTimer.Dispose();

        // Final flush after the timers stop but before the write thread is disposed, because
        // WriteCachedEvents marshals onto that thread.
        WriteCachedEvents();

        _maintenanceImmediateTimer.Enabled = false;
        _maintenanceImmediateTimer.Disposed -= EnsureTimersRun;
        _maintenanceImmediateTimer.Dispose();

        _writeThread.Dispose();

        foreach (var worker in _queryProcessorPool)
        {
          worker.Dispose();
        }

        // Waiting queries are marked Skipped and signalled so callers blocked in Query return.
        foreach (var queryObj in _queue)
        {
          queryObj["Status"] = "Skipped";
          QueryProcessor.SignalQueryObj(this, queryObj);
        }

        _queue.Clear();

        Db.Dispose();
      }
      catch (Exception e)
      {
        LogProxy.Logger.Write(this, Resources.Err_DbManagerDispose + "\r\n" + e, LogType.Error);
      }
      finally
      {
        if (_instance == this)
        {
          _instance = null;
        }
        // Nulling the flush timer makes WriteEvent and WriteCachedEvents return early from now on,
        // even if a step above threw.
        _writeCacheTimer = null;
        _maintenanceTimer = null;
        _maintenanceImmediateTimer = null;
        _writeThread = null;

        base.Dispose(true);
      }
    }

    /// <summary>
    /// A non-null watchdog means DoDispose has not run, so it is run here directly on the timer
    /// thread and the failure logged.
    /// </summary>
    private void DisposeFailedTimer(Object state)
    {
      if (_disposeWatchdog != null)
      {
        DoDispose();
        LogProxy.Logger.Write(null, Resources.Err_EventDbManagerDisposeFailed, LogType.Error);
      }
    }

    #region Instance

    internal static EventDbManager Instance
    {
      get
      {
        return _instance;
      }
    }

    /// <summary>
    /// Folder is set after construction, which has already started the timers.
    /// </summary>
    internal static EventDbManager Create(string dbFolder)
    {
      if (_instance != null)
      {
        _instance.Dispose();
      }

      _instance = new EventDbManager();
      _instance.Db.Folder = dbFolder;
      return _instance;
    }

    internal static void Close()
    {
      if (_instance == null)
      {
        return;
      }

      _instance.Dispose();
    }
    #endregion

    internal EventDbCounters Counters
    {
      get
      {
        return _counters;
      }
    }


    internal void WriteEvent(IDictionary<String, Object> msg)
    {
      if (_writeCacheTimer == null)
      {
        return; //All is done
      }

      // Locking on the flush timer makes the lazy queue creation and the size check act together.
      lock (_writeCacheTimer)
      {
        if (_writeCache == null)
        {
          _writeCache = new ConcurrentQueue<IDictionary<String, object>>();
        }

        if (_writeCache.Count >= MaxWriteCache)
        {
          // Logs on the first drop and then every hundredth, e.g. at skip counts 0, 100, 200.
          if (_counters.CacheSkipped%100 == 0)
          {
            LogProxy.Logger.Write(this, String.Format(Resources.Err_WriteCacheOversized, _writeCache.Count),
            LogType.Error);
          }

          _counters.CacheSkipped++;
          return;
        }

        _counters.Cached++;
        _writeCache.Enqueue(msg);
      }
    }

    private void WriteCachedEvents(Object sender, ElapsedEventArgs e)
    {
      if (_writeCacheTimer == null)
      {
        return;
      }

      // Disabled during the flush so ticks do not pile up. When maintenance is overdue the flush
      // timer stays off and the one-shot fires instead; DoDbMaintenanceOnTimer re-enables it via
      // EnsureTimersRun once maintenance has run.
      _writeCacheTimer.Enabled = false;

      WriteCachedEvents();

      if (HighResTime.GetTime() - _lastMaintenanceTime > Intervals.Maintenance)
      {
        _maintenanceImmediateTimer.Enabled = true;
      }
      else
      {
        _writeCacheTimer.Enabled = true;
      }
    }

    private void WriteCachedEvents()
    {
      // Calls from other threads, such as DoDispose, are marshalled onto the write thread and wait
      // there.
      if (_writeThread.InvokeRequired)
      {
        _writeThread.Invoke(new ThreadStart(WriteCachedEvents), null);
        return;
      }

      if (_writeCacheTimer == null)
      {
        return;
      }

      int i;
      lock (_writeCacheTimer)
      {
        if (_writeCache == null)
        {
          return;
        }

        i = _writeCache.Count;
        if (_counters.MaxCache < i)
        {
          _counters.MaxCache = i;
        }
      }

      if (Shared.TraceLogging.Enabled)
      {
        LogProxy.Logger.Write(this, string.Format(Resources.Info_WriteCacheCount, Db.WritableFile.FileName, i), LogType.Verbose);
      }

      try
      {
        bool sqlExceptionLogged = false;
        lock (Db.MaintenanceLock) // Do not write while maintenance running.
        {
          var destDb = Db.WritableFile;

          // No writable file ends the flush without dequeuing, leaving events queued.
          if (destDb == null)
          {
            return; //All is done
          }

          for (var j = 0;; ++j)
          {
            IDictionary<String, Object> queryObj;

            // j runs from 0 and breaks at 10001, so at most 10001 events are written per flush;
            // with 25000 queued, the rest wait for the next tick.
            if (j > 10000)
            {
              break;
            }

            if (!_writeCache.TryDequeue(out queryObj))
              break;

            try
            {
              destDb.WriteMessage(queryObj);
              _counters.InsertSuccess++;
            }
            catch (SQLiteException e)
            {
              _counters.InsertFail++;
              // Each failed insert is counted and its event dropped, but only the first SQLite
              // error of a batch is logged.
              if (!sqlExceptionLogged)
              {
                sqlExceptionLogged = true;
                Shared.LogSqliteException(this, e, Resources.Err_WriteEventSqlException);
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        _counters.InsertFail++;
        LogProxy.Logger.Write(this, String.Format(Resources.Err_Unexpected, e), LogType.Error);
      }
    }

    #region Query
    /// <summary>
    /// Prepares the query object, queues it for the workers and blocks until a worker signals it or
    /// disposal marks it Skipped.
    /// </summary>
    internal void Query(IDictionary<String, Object> queryObj)
    {
      QueryProcessor.PreparQueryObject(this, queryObj);
      // A query object that failed preparation is already completed and signalled.
      if (!queryObj.ContainsKey("WaitHandle"))
      {
        return;
      }

      lock (_queue)
      {
        _queue.Add(queryObj);
      }

      QueryProcessor.WaitQueryProcessed(queryObj);
    }
    #endregion

    #region DbMaintenance
    private void DoDbMaintenanceOnTimer(object sender, ElapsedEventArgs e)
    {
      // Both the periodic and the one-shot timer land here, so this check keeps maintenance from
      // running twice within Intervals.Maintenance.
      if (_maintenanceTimer == null
        || HighResTime.GetTime() - _lastMaintenanceTime < Intervals.Maintenance)
      {
        return;
      }

      if (Shared.TraceLogging.Enabled || Shared.TraceQueries.Enabled)
      {
        LogProxy.Logger.Write(this, "Maintenance timer event.", LogType.Verbose);
      }

      if (ShallSkipMaintenance())
      {
        if (Shared.TraceLogging.Enabled || Shared.TraceQueries.Enabled)
        {
          LogProxy.Logger.Write(this, "Maintenance skipped.", LogType.Verbose);
        }

        return;
      }

      // EnsureTimersRun in finally turns the timers back on even when maintenance throws, and the
      // time stamp makes the next interval count from the end of maintenance.
      _maintenanceTimer.Enabled = false;
      try
      {
        Db.DoMaintenance();
        LogProxy.Logger.Flush();
      }
      catch (Exception ex)
      {
        LogProxy.Logger.Write(this, ex, LogType.Error);
      }
      finally
      {
        EnsureTimersRun(this, EventArgs.Empty);
        _lastMaintenanceTime = HighResTime.GetTime();
      }
    }

    private bool ShallSkipMaintenance()
    {
      foreach (var worker in _queryProcessorPool)
      {
        if (worker.IsBusy)
        {
          return true;
        }
      }
      return false;
    }
    #endregion

    #region IDiagnosticInfo
    private delegate void DiagInfo(ref StringBuilder sb, DiagnosticInfoLevel level);

    /// <summary>
    /// The StringBuilder object travels in the argument array, so lines appended on the manager
    /// thread reach the caller.
    /// </summary>
    public virtual void GetDiagnosticInfo(ref StringBuilder sb, DiagnosticInfoLevel level)
    {
      if (InvokeRequired)
      {
        Invoke(new DiagInfo(GetDiagnosticInfo), new object[] { sb, level });
        return;
      }

      sb.AppendLine(String.Format("{0,-34}{1}", "Event Db Folder Path:", Db.Folder));
      // Byte counts are divided by 1048576 to show MB, e.g. 5242880 bytes prints as 5.00.
      sb.AppendLine(String.Format("{0,-34}{1} MB", "Max User Set Db Size:",
        (Convert.ToDouble(Db.Params.MaxUserSetSize)/1048576d).ToString("0.00")));
      sb.AppendLine(String.Format("{0,-34}{1} days", "Max User Set Data Retention Time:",
        Db.Params.MaxUserSetDataRetention));
      sb.AppendLine(String.Format("{0,-34}{1} MB", "Total Db Size:",
        (Convert.ToDouble(Db.Size)/1048576d).ToString("0.00")));
      sb.AppendLine(String.Format("{0,-34}{1}", "Input Event Count:", Counters.Cached));
      sb.AppendLine(String.Format("{0,-34}{1}", "Input Event Skip Count:", Counters.CacheSkipped));
      sb.AppendLine(String.Format("{0,-34}{1}", "Input Event Cache Max Count:", Counters.MaxCache));
      sb.AppendLine(String.Format("{0,-34}{1}", "Db Insert Success Count:", Counters.InsertSuccess));
      sb.AppendLine(String.Format("{0,-34}{1}", "Db Insert Fail Count:", Counters.InsertFail));
      sb.AppendLine(String.Format("{0,-34}{1}", "Available HW threads:", NumberOfHwThreads));
      sb.AppendLine(String.Format("{0,-34}{1}", "Query Processors", _queryProcessorPool.Length));
      sb.AppendLine(String.Format("{0,-34}{1} s", "Query Exe Timeout", Intervals.QueryTimeout / 1000));
      sb.AppendLine();

      // Each database file appends its own block after the summary.
      for (var i=0; i < Db.Count; ++i)
      {
        Db[i].DbFile.GetDiagnosticInfo(ref sb, level);
      }
    }

    #endregion

  }
}
