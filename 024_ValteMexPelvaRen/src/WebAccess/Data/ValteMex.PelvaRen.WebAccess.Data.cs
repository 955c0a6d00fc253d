/*
 * Hosts a COM-visible logger that turns a typed event plus six string parameters into a keyed
 * dictionary and passes it to an event manager, whose database folder comes from the path given to
 * Start. It also relays error-level trace messages back to COM clients through its Error event.
 * The logger hooks its WriteToLog handler into the LogProxy singleton, which caches every Write
 * and drains the cache on a timer to the trace file and to each subscribed LogWriter.
 * DisposableBase gives a once-only Dispose with a Disposed notification, used by IgThread and by
 * DbFile. IgThread runs queued delegates one at a time on a background worker, and DbFile opens or
 * creates a SQLite file whenever its Path is assigned. Start must succeed before Enqueue or
 * GetDiagnosticReport do anything; until then they are silently skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Timers;
using System.Data.SQLite;
using ValteMex.PelvaRen.Common;
using ValteMex.PelvaRen.Data;

namespace ValteMex.PelvaRen.WebAccess.Data
{
    // \WebAccess\ValteMex.PelvaRen.WebAccess.Data\Logger.cs

    [ComVisible(true)]
    [Guid("F2FF404B-7905-44f2-8959-762C301CB6A7")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("ValteMex.PelvaRen.WebAccess.Data.Logger")]
    [ComSourceInterfaces(typeof(ILoggerEvents))]
    public class Logger : MarshalByRefObject, ILogger
    {
        /// <summary>
        /// Non-null exactly while the logger counts as started: Start assigns it, a failed Start
        /// resets it, and Stop always clears it in its finally block.
        /// </summary>
        [ComVisible(false)]
        private Shared.IEventManager _manager;

        /// <summary>
        /// Raised only from WriteToLog, and only for entries whose severity carries the Error or
        /// Critical flag.
        /// </summary>
        public event LogMethod Error;
        public event LogMethod Status;

        public bool Started { get { return _manager != null; } }

        /// <summary>
        /// Builds a fresh EventManager on each call and passes only the folder of the given path
        /// under the key "DbFolder"; for example, a path of C:\data\web.db passes C:\data.
        /// </summary>
        public void Start(string webAccessDbPath)
        {
            try
            {
                _manager = new EventManager();
                _manager.Init(new Dictionary<string, object>
                {
                    {"DbFolder", Path.GetDirectoryName(webAccessDbPath)}
                });
                // This info line goes into LogProxy's cache, so it reaches the trace file and any
                // handlers on the next timer flush, not at once.
                LogProxy.Logger.Write(this, Resources.Info_EventMgrStarted, LogType.Info);
                // Removing before adding leaves exactly one WriteToLog subscription however often
                // Start is called, because removing a handler that is not attached has no effect.
                LogProxy.Logger.LogWriter -= WriteToLog;
                LogProxy.Logger.LogWriter += WriteToLog;
            }
            catch (Exception e)
            {
                // Resetting here makes Started report false, so later Enqueue and
                // GetDiagnosticReport calls fall through to their not-running paths.
                _manager = null;
                LogProxy.Logger.Write(this, Resources.Err_EventMgrFailedToStart + "\r\n" + e, LogType.Error);
            }
        }

        public void Stop()
        {
            try
            {
                // Only this not-running branch unhooks WriteToLog from LogProxy; in the running
                // branch the subscription stays in place.
                if (_manager == null)
                {
                    LogProxy.Logger.LogWriter -= WriteToLog;
                    LogProxy.Logger.Write(this, Resources.Err_EventMgrNotRunning, LogType.Error);
                }
                else
                {
                    LogProxy.Logger.Write(this, Resources.Info_EventMgrStopped, LogType.Info);
                    // Disposes the EventManager.Instance object rather than calling through the
                    // _manager reference.
                    EventManager.Instance.Dispose();
                }
            }
            catch (Exception e)
            {
                LogProxy.Logger.Write(this, Resources.Err_EventMgrFailedToStop + "\r\n" + e, LogType.Error);
            }
            finally
            {
                // Runs whether or not the dispose above threw, so Started is false after every
                // Stop.
                _manager = null;
            }
        }

        /// <summary>
        /// Drops the event silently when not started. Any exception from WriteEvent is logged
        /// through LogProxy and not rethrown, so COM callers never see it.
        /// </summary>
        public void Enqueue(EventType eventType, string parameter1, string parameter2, string parameter3, string parameter4, string parameter5, string parameter6)
        {
            if (Started)
            {
                try
                {
                    // The event type travels as its enum member name; Enum.GetName returns null
                    // for a value that is not a defined member, so "EventType" would then map to
                    // null.
                    var args = new Dictionary<string, object>
                               {
                                   {"EventType", Enum.GetName(eventType.GetType(), eventType)},
                                   {"Parameter1", parameter1},
                                   {"Parameter2", parameter2},
                                   {"Parameter3", parameter3},
                                   {"Parameter4", parameter4},
                                   {"Parameter5", parameter5},
                                   {"Parameter6", parameter6}
                               };
                    _manager.WriteEvent(args);
                }
                catch (Exception e)
                {
                    LogProxy.Logger.Write(this, Resources.Err_EventMgrFaildToQueueEvent + "\r\n" + e, LogType.Error);
                }
            }
        }

        /// <summary>
        /// Always returns true, even when the logger is not started or the write failed, because
        /// Enqueue reports nothing back.
        /// </summary>
        public bool ExImmediate(EventType eventType, string parameter1, string parameter2, string parameter3, string parameter4, string parameter5, string parameter6)
        {
            Enqueue(eventType, parameter1, parameter2, parameter3, parameter4, parameter5, parameter6);
            return true;
        }

        /// <summary>
        /// The caller gets the not-running text both when the logger was never started and when the
        /// manager throws while building the report.
        /// </summary>
        public string GetDiagnosticReport()
        {
            if (Started)
            {
                try
                {
                    return _manager.GetDiagnosticReport();
                }
                catch (Exception e)
                {
                    LogProxy.Logger.Write(this, Resources.Err_EventMgrFailedGetReport + "\r\n" + e, LogType.Error);
                }
            }

            return Resources.Err_EventMgrNotRunning;
        }

        /// <summary>
        /// Method is required for tracing. This method receives all trace prints from LogProxy.Logger.
        /// </summary>
        /// <param name="source">Log source object.</param>
        /// <param name="message">Log message string or exception.</param>
        /// <param name="severity">Log severity.</param>
        [ComVisible(false)]
        public void WriteToLog(object source, object message, LogType severity)
        {
            // Only propagate events that are at the state of `error` or `critical`
            if ((severity & (LogType.Critical | LogType.Error)) != 0
                && Error != null)
            {
                // The source received here is whatever LogProxy.ExecuteWrite passes, which is the
                // cached timestamp and not the object that called Write. The message may be an
                // exception, which string concatenation turns into its ToString text.
                Error(source, "WebAccess.Data: " + message);
            }
        }

        /// <summary>
        /// Returning null gives the remoting lease no expiry, so the object stays reachable across
        /// application domains for as long as it is referenced.
        /// </summary>
        [ComVisible(false)]
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }


    // \WebAccess\ValteMex.PelvaRen.WebAccess.Data\Resources.Designer.cs

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        /// <summary>
        /// Created lazily by the ResourceManager property on first access and reused afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Left null unless Culture is set, in which case ResourceManager uses the current UI
        /// culture for every lookup.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must match the embedded resource name in this assembly, or
                    // each GetString lookup fails with MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValteMex.PelvaRen.WebAccess.Data.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Setting this changes the culture used by every string property below, because each one
        /// passes resourceCulture to GetString.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Each string property performs a fresh lookup on every read; ResourceManager.GetString
        /// returns null when the key is absent for the resolved culture chain.
        /// </summary>
        internal static string Err_EventMgrFaildToQueueEvent
        {
            get
            {
                return ResourceManager.GetString("Err_EventMgrFaildToQueueEvent", resourceCulture);
            }
        }

        internal static string Err_EventMgrFailedGetReport
        {
            get
            {
                return ResourceManager.GetString("Err_EventMgrFailedGetReport", resourceCulture);
            }
        }

        internal static string Err_EventMgrFailedToStart
        {
            get
            {
                return ResourceManager.GetString("Err_EventMgrFailedToStart", resourceCulture);
            }
        }

        internal static string Err_EventMgrFailedToStop
        {
            get
            {
                return ResourceManager.GetString("Err_EventMgrFailedToStop", resourceCulture);
            }
        }

        internal static string Err_EventMgrNotRunning
        {
            get
            {
                return ResourceManager.GetString("Err_EventMgrNotRunning", resourceCulture);
            }
        }

        internal static string Info_EventMgrStarted
        {
            get
            {
                return ResourceManager.GetString("Info_EventMgrStarted", resourceCulture);
            }
        }

        internal static string Info_EventMgrStopped
        {
            get
            {
                return ResourceManager.GetString("Info_EventMgrStopped", resourceCulture);
            }
        }

        internal static string Report_ProxyTopLine
        {
            get
            {
                return ResourceManager.GetString("Report_ProxyTopLine", resourceCulture);
            }
        }

        internal static string Report_Separator
        {
            get
            {
                return ResourceManager.GetString("Report_Separator", resourceCulture);
            }
        }
    }
}

namespace ValteMex.PelvaRen.Common
{
    // \Shared\ValteMex.PelvaRen.Common\DisposableBase.cs

    [DebuggerStepThrough]
    public abstract class DisposableBase : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// disposing is true when called from the public Dispose and false when called from the
        /// finalizer, where other managed objects may already have been finalized.
        /// </summary>
        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// Kept as an int rather than a bool so Interlocked.CompareExchange can flip it from 0 to 1
        /// atomically.
        /// </summary>
        private int _disposed;

        /// <summary>
        /// Runs only when Dispose never completed, because a successful Dispose calls
        /// GC.SuppressFinalize.
        /// </summary>
        ~DisposableBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Indicates whether this instance has been disposed.
        /// </summary>
        /// <remarks>'true' if this instance has been disposed, otherwise 'false'.</remarks>
        public bool IsDisposed { get { return _disposed == 1; } }

        /// <summary>
        /// Releases all resources held by the current instance.
        /// </summary>
        public void Dispose()
        {
            // Only the first caller, even among concurrent callers, moves the flag from 0 to 1, so
            // later calls do nothing. Disposed handlers run before Dispose(true), so they see
            // IsDisposed already true but the resources not yet released.
            if (Interlocked.CompareExchange(ref _disposed, 1, 0) == 0)
            {
                RaiseDisposedEvent();
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Called whe the instance is disposed
        /// </summary>
        public EventHandler Disposed;

        /// <summary>
        /// Calls each subscriber separately through the invocation list, so one handler that throws
        /// does not stop the rest.
        /// </summary>
        private void RaiseDisposedEvent()
        {
            if (Disposed == null) return;

            foreach (EventHandler del in Disposed.GetInvocationList())
            {
                try
                {
                    del.Invoke(this, EventArgs.Empty);
                }
                catch
                {
                    // One handler should not stop calling others,
                    // so ignore any exceptions from the handlers.
                }
            }
        }
    }


    // \Packaging - Obsolete\Shared\ValteMex.PelvaRen.Common\ExtendableEventArgs.cs

    [Serializable]
    [DebuggerStepThrough]
    public class ExtendableEventArgs : EventArgs
    {
        /// <summary>
        /// Null is allowed; RemoveNotSerializable then returns without doing anything.
        /// </summary>
        public IDictionary<string, Object> Args { get; set; }

        public ExtendableEventArgs()
        {
        }
        public ExtendableEventArgs(IDictionary<string, Object> args)
        {
            Args = args;
        }

        /// <summary>
        /// Removes entries whose value's runtime type is not marked serializable; null values are
        /// kept because their type cannot be checked. Matches are gathered into a second dictionary
        /// first, because removing from Args while enumerating it would throw.
        /// </summary>
        public void RemoveNotSerializable()
        {
            if (Args == null)
            {
                return;
            }

            IDictionary<string, Object> toBeDeleted = null;
            foreach (var pair in Args)
            {
                // For example, a string value is kept, while a value whose class lacks the
                // Serializable attribute is collected for removal.
                if (pair.Value != null && !pair.Value.GetType().IsSerializable)
                {
                    if (toBeDeleted == null)
                    {
                        toBeDeleted = new Dictionary<string, Object>();
                    }
                    toBeDeleted.Add(pair);
                }
            }

            if (toBeDeleted != null)
            {
                foreach (var pair in toBeDeleted)
                {
                    // Uses the key-value-pair Remove from ICollection, which removes an entry only
                    // when both its key and its value still match.
                    Args.Remove(pair);
                }
            }
        }
    }


    // \Packaging - Obsolete\Shared\ValteMex.PelvaRen.Common\HighResTime.cs

    [DebuggerStepThrough]
    public static class HighResTime
    {
        /// <summary>
        /// False when QueryPerformanceFrequency fails; GetTime then returns 0 and Now falls back to
        /// DateTime.Now.
        /// </summary>
        private static readonly Boolean HighResAvailable;
        private static readonly Double BaseFrequency;
        private static readonly Double StartupTime;
        /// <summary>
        /// Together with _refTicks, a pair of readings taken at the same moment: wall-clock
        /// DateTime ticks and the performance counter value.
        /// </summary>
        private static Int64 _refDateTime;
        private static Int64 _refTicks;
        /// <summary>
        /// Converts performance-counter ticks into 100-nanosecond DateTime ticks; stays 1.0 when no
        /// counter is available.
        /// </summary>
        private static Double _factor = 1.0;

        [DllImport("kernel32")]
        [SuppressUnmanagedCodeSecurity]
        private static extern Boolean QueryPerformanceFrequency(out Int64 beepType);

        [DllImport("kernel32")]
        [SuppressUnmanagedCodeSecurity]
        private static extern Boolean QueryPerformanceCounter(out Int64 beepType);

        /// <summary>
        /// Worked example: a counter frequency of 10,000,000 Hz gives a factor of 1e7 / 1e7 = 1.0,
        /// while 3,000,000 Hz gives about 3.33 DateTime ticks per counter tick.
        /// </summary>
        static HighResTime()
        {
            if (QueryPerformanceFrequency(out var temp))
            {
                BaseFrequency = temp;
                _factor = 1e7 / BaseFrequency;
                HighResAvailable = true;
            }

            SyncDateTime();
            // StartupTime is still 0 during this call, so GetTime returns the raw counter seconds,
            // which then become the offset; every later GetTime counts seconds from class
            // initialisation.
            StartupTime = GetTime();
        }

        /// <summary>
        /// Updates date/time reference.
        /// </summary>
        /// <remarks>
        /// Call this method if any external changes to date/time have been made.
        /// </remarks>
        public static void SyncDateTime()
        {
            // Now extrapolates from this pair, so if the wall clock is adjusted later, Now keeps
            // the old offset until this method runs again.
            QueryPerformanceCounter(out _refTicks);
            _refDateTime = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Gets the time in seconds as floating point value with at lesat microsecond accuracy.
        /// </summary>
        /// <returns>
        /// Time if <see cref="QueryPerformanceCounter"/> was successful,
        /// <see langword="0"/> otherwise.
        /// </returns>
        public static Double GetTime()
        {
            if (!HighResAvailable)
            {
                return 0.0;
            }

            QueryPerformanceCounter(out var temp);
            // Example: a counter reading of 50,000,000 at 10,000,000 Hz is 5.0 seconds, minus the
            // startup offset.
            return ((Double)temp / BaseFrequency) - StartupTime;
        }

        /// <summary>
        /// Returns a <see cref="DateTime"/> instance set to the current date and time of the computer
        /// on which the code is running.
        /// </summary>
        public static DateTime Now
        {
            get
            {
                if (!HighResAvailable)
                {
                    return DateTime.Now;
                }
                else
                {
                    QueryPerformanceCounter(out var temp);
                    // Example: with a factor of 1.0 and 2,000,000 counter ticks since the last
                    // sync, the result is the reference time plus 2,000,000 DateTime ticks, which
                    // is 0.2 seconds. The DateTime(long) constructor gives a value of Unspecified
                    // kind.
                    return new DateTime(_refDateTime + (Int64)(_factor * (temp - _refTicks)));
                }
            }
        }
    }


    // \Packaging - Obsolete\Shared\ValteMex.PelvaRen.Common\IgThread.cs

    [DebuggerStepThrough]
    internal class InvokeEntry : IAsyncResult
    {
        /// <summary>
        /// The delegate that ProcessEntry runs; Args is passed to it in one of three ways,
        /// depending on the delegate type.
        /// </summary>
        internal Delegate Method;
        internal Object[] Args;
        /// <summary>
        /// True only for entries that Invoke runs inline on the calling thread; BeginInvoke leaves
        /// it false even when it runs the entry inline.
        /// </summary>
        internal Boolean Synchronous;
        /// <summary>
        /// Filled only by the DynamicInvoke branch of ProcessEntry; the EventHandler and
        /// WaitCallback branches leave it null.
        /// </summary>
        internal Object RetVal;
        /// <summary>
        /// Holds the exception that ProcessEntry caught, and is rethrown once by EndInvoke or
        /// Invoke.
        /// </summary>
        internal Exception Ex;

        /// <summary>
        /// Guards _isCompleted and the lazy creation of _resetEvent together, so a waiter that asks
        /// for the handle after completion still finds it signalled.
        /// </summary>
        internal object SyncLock = new Object();
        private Boolean _isCompleted;
        private ManualResetEvent _resetEvent;

        internal AsyncCallback Callback;
        internal object State;

        ~InvokeEntry()
        {
            if (_resetEvent != null)
            {
                _resetEvent.Close();
            }
        }

        /// <summary>
        /// Sets the flag and signals the wait handle if one exists, under the same lock that
        /// AsyncWaitHandle takes, so completion and handle creation cannot miss each other.
        /// </summary>
        internal void Complete()
        {
            lock (SyncLock)
            {
                _isCompleted = true;
                if (_resetEvent != null)
                {
                    _resetEvent.Set();
                }
            }
        }

        #region IAsyncResult Members

        public object AsyncState
        {
            get
            {
                return State;
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                // Double-checked creation: the handle is built only when someone waits, and it is
                // set at once if the entry already finished, so a late waiter never blocks.
                if (_resetEvent == null)
                {
                    lock (SyncLock)
                    {
                        if (_resetEvent == null)
                        {
                            _resetEvent = new ManualResetEvent(false);
                            if (_isCompleted)
                            {
                                _resetEvent.Set();
                            }
                        }
                    }
                }

                return _resetEvent;
            }
        }

        public Boolean CompletedSynchronously
        {
            get
            {
                // Only Invoke's inline path sets Synchronous, so it alone reports true here.
                return _isCompleted && Synchronous;
            }
        }

        public Boolean IsCompleted
        {
            get
            {
                return _isCompleted;
            }
        }

        #endregion
    }


    /// <summary>
    /// A thread implementation, which implements ISynchronizeInvoke API.
    /// </summary>
    [DebuggerStepThrough]
    public class IgThread : DisposableBase, ISynchronizeInvoke
    {
        /// <summary>
        /// The single worker thread that runs every queued entry; it is also the thread that
        /// InvokeRequired compares against.
        /// </summary>
        private readonly Thread _baseThread;
        private Boolean _aborted;
        private readonly object _lock = new Object();
        private Queue<InvokeEntry> _que = new Queue<InvokeEntry>();
        /// <summary>
        /// Set whenever work is queued, and reset by the worker only after it finds the queue
        /// empty, so it stays signalled while entries remain.
        /// </summary>
        private ManualResetEvent _threadTrigger = new ManualResetEvent(false);
        /// <summary>
        /// Signalled while the worker is idle; Wait blocks on it.
        /// </summary>
        private ManualResetEvent _notBusy = new ManualResetEvent(true);

        #region Constructor

        /// <summary>
        /// The worker starts at once with the creating thread's cultures, and runs as a background
        /// thread so it does not keep the process alive.
        /// </summary>
        public IgThread()
        {
            _baseThread = new Thread(ThreadFxn);
            _baseThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            _baseThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            _baseThread.IsBackground = true;
            _baseThread.Start();
        }

        /// <summary>
        /// From a foreign thread the cleanup is queued behind the entries already waiting, so those
        /// run first; on the worker thread itself it runs directly. The finalizer path only drops
        /// the trigger reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (InvokeRequired)
                    {
                        BeginInvoke(new ThreadStart(CleanUp), null);
                    }
                    else
                    {
                        CleanUp();
                    }
                }
                else
                {
                    if (_threadTrigger != null)
                    {
                        _threadTrigger = null;


                    }
                }
            }
            catch (Exception e)
            {
                LogProxy.Logger.Write(this, e, LogType.Error);
            }
        }

        /// <summary>
        /// Pending entries are marked complete without running, so their Invoke and EndInvoke
        /// waiters get a null result and no exception. Setting _aborted makes the worker leave its
        /// loop after the entry that ran this cleanup.
        /// </summary>
        private void CleanUp()
        {
            try
            {
                _aborted = true;

                lock (_lock)
                {
                    foreach (var entry in _que)
                    {
                        entry.Complete();
                    }

                    _que.Clear();
                    _que = null;

                    if (_threadTrigger != null)
                    {
                        _threadTrigger.Close();
                        _threadTrigger = null;
                    }

                    // Releases any thread blocked in Wait, since the discarded entries will never
                    // clear the busy state themselves.
                    _notBusy.Set();
                }
            }
            catch (Exception e)
            {
                LogProxy.Logger.Write(this, e, LogType.Error);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a reference to the underlying <see cref="System.Threading.Thread"/> instance.
        /// </summary>
        public Thread BaseThread
        {
            get
            {
                return _baseThread;
            }
        }

        public string Name
        {
            get
            {
                return _baseThread.Name;
            }
            set
            {
                _baseThread.Name = value;
            }
        }

        #endregion

        #region Events

        public event EventHandler Started;
        public event EventHandler Terminated;

        #endregion

        #region Static utility functions

        /// <summary>
        /// Counts the set bits in the process affinity mask; for example, a mask of binary 1011
        /// gives 3. It returns 1 when the count is zero.
        /// </summary>
        public static int NumberOfHwThreads
        {
            get
            {
                using (Process curProc = Process.GetCurrentProcess())
                {
                    var mask = curProc.ProcessorAffinity.ToInt64();
                    long result = 0;

                    while (mask > 0)
                    {
                        result += mask & 1;
                        mask >>= 1;
                    }

                    return result != 0 ? (int)result : 1;
                }
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Blocks the calling thread until requests queue becomes empty and current request is processed.
        /// </summary>
        public void Wait()
        {
            // Returns once the worker has found its queue empty. If waiting throws, for example on
            // a disposed handle, the error is logged and a fresh signalled event replaces the old
            // one, so later waits return at once.
            try
            {
                _notBusy.WaitOne();
            }
            catch (Exception e)
            {
                LogProxy.Logger.Write(this, e, LogType.Error);
                _notBusy = new ManualResetEvent(true);
            }
        }

        #endregion

        #region ISynchronizeInvoke Members

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            return BeginInvoke(method, args, null, null);
        }

        /// <summary>
        /// Called from a foreign thread, this queues the entry and wakes the worker. Called on the
        /// worker itself, or after the worker has died, it runs the entry inline before returning,
        /// which avoids the worker waiting on itself. The returned entry is what EndInvoke expects.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BeginInvoke(Delegate method, object[] args, AsyncCallback callback,
                                        object state)
        {
            InvokeEntry f = new InvokeEntry
                                {
                                    Method = method,
                                    Args = args,
                                    Callback = callback,
                                    State = state
                                };
            if (InvokeRequired)
            {
                lock (_lock)
                {
                    _que.Enqueue(f);
                    _threadTrigger.Set();
                }
            }
            else
            {
                ProcessEntry(f);
            }

            return f;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public Object EndInvoke(IAsyncResult result)
        {
            // Only results produced by this class are accepted: null throws ArgumentNullException
            // and any other IAsyncResult throws ArgumentException.
            if (result == null) throw new ArgumentNullException();
            var entry = result as InvokeEntry;
            if (entry == null)
            {
                throw new ArgumentException();
            }

            // Entries run inline through BeginInvoke are already complete; their lazily created
            // handle starts signalled, so the loop ends on its first wait.
            if (!entry.Synchronous)
            {
                var h = entry.AsyncWaitHandle;
                Boolean signaled = false;
                while (!signaled)
                {
                    // Check every second whether the worker thread is still alive.
                    if (!_baseThread.IsAlive)
                    {
                        throw new System.ComponentModel.InvalidAsynchronousStateException();
                    }

                    signaled = h.WaitOne(1000, false);
                }
            }

            if (entry.Ex != null)
            {
                Exception ex = entry.Ex;
                // Clearing the exception before throwing means a second EndInvoke on the same
                // result returns RetVal instead of throwing again.
                entry.Ex = null;
                throw ex;
            }

            return entry.RetVal;
        }

        /// <summary>
        /// Acts as BeginInvoke followed by EndInvoke, except that an inline run is marked
        /// Synchronous, so it reports CompletedSynchronously.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public Object Invoke(Delegate method, object[] args)
        {
            InvokeEntry e;
            if (InvokeRequired)
            {
                e = new InvokeEntry { Method = method, Args = args, Synchronous = false };
                lock (_lock)
                {
                    _que.Enqueue(e);
                    _threadTrigger.Set();
                }


                WaitHandle h = e.AsyncWaitHandle;
                Boolean signaled = false;
                while (!signaled)
                {
                    // Check every second whether the worker thread is still alive.
                    if (!_baseThread.IsAlive)
                    {
                        throw new InvalidAsynchronousStateException(
                            "BaseThread has exited while waiting for Invoke() to complete.");
                    }

                    signaled = h.WaitOne(1000, false);
                }
            }
            else
            {
                e = new InvokeEntry { Method = method, Args = args, Synchronous = true };
                ProcessEntry(e);
            }

            if (e.Ex != null)
            {
                Exception ex = e.Ex;
                e.Ex = null;
                throw ex;
            }

            return e.RetVal;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public Boolean InvokeRequired
        {
            get
            {
                // False on the worker thread and also once the worker has exited, so after
                // shutdown every call runs inline on the caller's thread.
                return (Thread.CurrentThread != _baseThread && _baseThread != null && _baseThread.IsAlive);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Takes one entry per pass. The trigger stays set while entries remain, so the worker only
        /// blocks again after it finds the queue empty, resets the trigger and marks itself idle.
        /// Enqueueing also sets the trigger under _lock, so a wake-up cannot be lost between the
        /// emptiness check and the reset.
        /// </summary>
        private void ThreadFxn()
        {
            try
            {
                if (Started != null)
                {
                    // Raised on the worker thread itself.
                    Started(this, EventArgs.Empty);
                }

                InvokeEntry entry = null;
                while (true)
                {
                    _threadTrigger.WaitOne();
                    _notBusy.Reset(); // indicate that the thread is busy while handling the current event
                    lock (_lock)
                    {
                        if (_que.Count == 0)
                        {
                            entry = null;
                            _threadTrigger.Reset();
                            _notBusy.Set(); // we're done with all the requests so mark the thread as idle again
                        }
                        else
                        {
                            entry = _que.Dequeue();
                        }
                    }

                    if (entry != null)
                    {
                        ProcessEntry(entry);
                        // The flag is checked only after an entry has run; CleanUp sets it, so the
                        // loop ends right after the cleanup entry.
                        if (_aborted)
                        {
                            break;
                        }
                    }
                }

                if (Terminated != null)
                {
                    // Raised on the worker thread once the loop has ended, before Wait callers are
                    // released.
                    Terminated(this, EventArgs.Empty);
                }

                _notBusy.Set();
            }
            catch (Exception e)
            {
                // An exception that escapes the loop ends the worker. It is logged as a warning
                // with no source, and EndInvoke and Invoke callers then see
                // InvalidAsynchronousStateException on their next liveness check.
                LogProxy.Logger.Write(null, e, LogType.Warning);
            }
        }

        /// <summary>
        /// An EventHandler gets (null, Empty) for zero args, (args[0], Empty) for one, and
        /// (args[0], (EventArgs)args[1]) for two or more. A WaitCallback gets args[0], so it needs
        /// at least one arg. Anything else goes through DynamicInvoke, which wraps a thrown
        /// exception in TargetInvocationException. All exceptions are stored in Ex so the worker
        /// loop keeps running.
        /// </summary>
        private static void ProcessEntry(InvokeEntry entry)
        {
            try
            {
                if (entry.Method is EventHandler)
                {
                    if (entry.Args == null || entry.Args.Length < 1)
                    {
                        (entry.Method as EventHandler)(null, EventArgs.Empty);
                    }
                    else if (entry.Args.Length < 2)
                    {
                        (entry.Method as EventHandler)(entry.Args[0], EventArgs.Empty);
                    }
                    else
                    {
                        (entry.Method as EventHandler)(entry.Args[0], (EventArgs)entry.Args[1]);
                    }
                }
                else if (entry.Method is WaitCallback)
                {
                    (entry.Method as WaitCallback)(entry.Args[0]);
                }
                else
                {
                    entry.RetVal = entry.Method.DynamicInvoke(entry.Args);
                }
            }
            catch (Exception e)
            {
                entry.Ex = e;
            }

            // Completing before running the callback means a callback that calls EndInvoke returns
            // without blocking.
            entry.Complete();

            if (entry.Callback != null)
            {
                try
                {
                    // If the callback's target object itself implements ISynchronizeInvoke, the
                    // callback is marshalled through that target's BeginInvoke; otherwise it runs
                    // on the current thread. Either failure is only logged.
                    if (entry.Callback.Target != null && entry.Callback.Target is ISynchronizeInvoke)
                    {
                        ((ISynchronizeInvoke)entry.Callback.Target).BeginInvoke(entry.Callback, new object[] { entry });
                    }
                    else
                    {
                        entry.Callback(entry);
                    }
                }
                catch (Exception e)
                {
                    LogProxy.Logger.Write(entry.Callback.Target, e, LogType.Error);
                }
            }
        }
        #endregion
    }


    // \Shared\ValteMex.PelvaRen.Common\LogProxy.cs

    public class LogProxy : MarshalByRefObject, ILogProxy
    {
        /// <summary>
        /// Its level is read from the application configuration under this name, and it gates every
        /// trace line that Flush writes.
        /// </summary>
        private static readonly TraceSwitch KiwiTraceSwitch = new TraceSwitch("KiwiTraceSwitch", "Switch to enable trace output in PelvaRen.");
        /// <summary>
        /// Static, so the trace listener and file name are shared by the whole process, not owned
        /// by one instance.
        /// </summary>
        private static TextWriterTraceListener _traceWriter;
        private static string _traceFileName;
        private static string _defaultTraceFileName;
        /// <summary>
        /// Replaced with a new list on each flush; all access to it holds the _cacheTimer lock.
        /// </summary>
        private List<CacheEntry> _cache;
        /// <summary>
        /// Also serves as the lock object for _cache in Write and Flush.
        /// </summary>
        private readonly System.Timers.Timer _cacheTimer;

        /// <summary>
        /// The default trace file sits next to the executable; for example, C:\app\host.exe gives
        /// C:\app\host.trace.log. When MainModule is null, no trace file is set.
        /// </summary>
        private LogProxy()
        {
            var pm = Process.GetCurrentProcess().MainModule;
            if (pm != null)
            {
                var fname = pm.FileName;

                _defaultTraceFileName = Path.Combine(Path.GetDirectoryName(fname), Path.GetFileNameWithoutExtension(fname) + ".trace.log");
                TraceFileName = _defaultTraceFileName;
            }

            _cache = new List<CacheEntry>(100);

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so flushes run off the
            // callers' threads roughly once a second.
            _cacheTimer = new System.Timers.Timer(999);
            _cacheTimer.Elapsed += (sender, e) => Flush();
            _cacheTimer.Enabled = true;
        }

        /// <summary>
        /// Needed for trace output from within KEM.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Static fields initialise in declaration order, so the trace switch already exists when
        /// this constructor sets TraceFileName. During that call, Logger itself is still null.
        /// </summary>
        public static readonly LogProxy Logger = new LogProxy();

        public static string DefaultTraceFileName
        {
            get
            {
                return _defaultTraceFileName;
            }
        }

        public static string TraceFileName
        {
            get
            {
                return _traceFileName;
            }
            set
            {
                try
                {
                    // Reassigning the current file name, ignoring case, does nothing. A null value
                    // throws here, and the exception is caught and logged below.
                    if (value.Equals(_traceFileName, StringComparison.OrdinalIgnoreCase)) return;

                    if (_traceWriter != null)
                    {
                        try
                        {
                            Trace.Listeners.Remove(_traceWriter);
                            _traceWriter.Flush();
                            _traceWriter.Dispose();
                        }
                        catch (Exception exc)
                        {
                            Logger.Write(Logger, exc, LogType.Error);
                        }
                        finally
                        {
                            _traceWriter = null;
                            _traceFileName = null;
                        }
                    }

                    _traceWriter = new TextWriterTraceListener(value);
                    Trace.Listeners.Add(_traceWriter);
                    _traceFileName = value;

                    // Written directly through Trace, so this header bypasses the cache and the
                    // switch level.
                    Trace.WriteLine(DateTime.Now.ToString(CultureInfo.InvariantCulture) + " " + string.Format("Trace file set: {0}. Level: {1}", value, KiwiTraceSwitch.Level));
                }
                catch (Exception e)
                {
                    // Logger is null while the constructor's first TraceFileName assignment runs,
                    // so a failure at that point goes unlogged.
                    if (Logger != null)
                    {
                        Logger.Write(Logger, e, LogType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Turning this off stops the timer; entries then pile up in the cache until Flush is
        /// called explicitly.
        /// </summary>
        public bool AutoFlush
        {
            get
            {
                return _cacheTimer.Enabled;
            }
            set
            {
                _cacheTimer.Enabled = value;
            }
        }

        #region WriteEvent handling

        /// <summary>
        /// The source argument is not kept; only a high-resolution timestamp taken now, the message
        /// and the severity are cached for the next flush.
        /// </summary>
        public void Write(object source, object message, LogType severity)
        {
            var ce = new CacheEntry
            {
                TimeStamp = HighResTime.Now,
                Msg = message,
                Type = severity
            };

            lock (_cacheTimer)
            {
                _cache.Add(ce);
            }
        }

        private class CacheEntry
        {
            public DateTime TimeStamp;
            public object Msg;
            public LogType Type;
        }

        /// <summary>
        /// Handlers receive the cached timestamp as their first argument, and any handler that
        /// throws is removed by ExecuteWrite.
        /// </summary>
        public event WriteToLog LogWriter;

        /// <summary>
        /// The full list is swapped out under the lock and processed outside it, so a slow handler
        /// does not block Write callers. An empty cache returns early. Errors are written back into
        /// the new cache and appear on the next flush.
        /// </summary>
        public void Flush()
        {
            try
            {
                List<CacheEntry> temp;
                lock (_cacheTimer)
                {
                    if (_cache.Count == 0)
                    {
                        return;
                    }

                    temp = _cache;
                    _cache = new List<CacheEntry>(100);
                }

                foreach (var args in temp)
                {
                    // This check only skips the whole trace step; WriteTrace applies the per-level
                    // switch checks.
                    if (KiwiTraceSwitch.Level > TraceLevel.Off)
                    {
                        WriteTrace(args);
                    }

                    if (LogWriter != null)
                    {
                        ExecuteWrite(args);
                    }
                }

                if (_traceWriter != null)
                {
                    Trace.Flush();
                    _traceWriter.Flush();
                }
            }
            catch (Exception e)
            {
                Logger.Write(Logger, e, LogType.Error);
                return;
            }
        }

        private void ExecuteWrite(CacheEntry args)
        {
            // Each handler is called separately. One that throws is unsubscribed permanently, so a
            // failing Logger.WriteToLog stays unhooked until Logger.Start subscribes it again.
            foreach (WriteToLog eh in LogWriter.GetInvocationList())
            {
                try
                {
                    eh(args.TimeStamp, args.Msg, args.Type);
                }
                catch (Exception e)
                {
                    Trace.WriteLine("Log Writer unassigned on exception in it: " + e.Message);
                    LogWriter -= eh;
                }
            }
        }

        /// <summary>
        /// Only Error, Warning, Info and Verbose values produce a line; Critical and combined flag
        /// values match no case and are not traced.
        /// </summary>
        private static void WriteTrace(CacheEntry args)
        {
            // Gives six fractional-second digits and the UTC offset; the label and timestamp
            // columns below are left-aligned and padded to 10 and 34 characters.
            var timestamp = args.TimeStamp.ToString("yyyy/MM/dd HH:mm:ss.ffffffzzz");
            switch (args.Type)
            {
                case LogType.Error:
                    Trace.WriteLineIf(KiwiTraceSwitch.TraceError, String.Format("{0,-10}{1,-34}{2}", "Error:", timestamp, args.Msg));
                    return;
                case LogType.Warning:
                    Trace.WriteLineIf(KiwiTraceSwitch.TraceWarning, String.Format("{0,-10}{1,-34}{2}", "Warning:", timestamp, args.Msg));
                    return;
                case LogType.Info:
                    Trace.WriteLineIf(KiwiTraceSwitch.TraceInfo, String.Format("{0,-10}{1,-34}{2}", "Info:", timestamp, args.Msg));
                    return;
                case LogType.Verbose:
                    Trace.WriteLineIf(KiwiTraceSwitch.TraceVerbose, String.Format("{0,-10}{1,-34}{2}", "Verbose:", timestamp, args.Msg));
                    return;
            }
        }

        #endregion
    }
}

namespace ValteMex.PelvaRen.Data
{
    // \Shared\ValteMex.PelvaRen.Data\DbFile.cs

    public abstract class DbFile : DisposableBase, IDiagnosticInfo
    {
        private string _path;
        private string _fileName;
        private SQLiteConnection _connection;

        /// <summary>
        /// Called only for a freshly created file, with its connection already open, before
        /// OnDbConnectionOpen and before _path is updated.
        /// </summary>
        protected abstract void OnNewDbCreated(SQLiteConnection connection);
        /// <summary>
        /// Called after each successful open, on both the new-file and the existing-file paths,
        /// with _path already set to the new value.
        /// </summary>
        protected abstract void OnDbConnectionOpen(SQLiteConnection connection);

        /// <summary>
        /// Only the explicit Dispose path closes the connection. The field is cleared before
        /// disposing, so a second call finds nothing to close.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            try
            {
                if (_connection != null)
                {
                    var temp = _connection;
                    _connection = null;
                    temp.Dispose();
                }
            }
            catch (Exception e)
            {
                Common.LogProxy.Logger.Write(this, e, Common.LogType.Error);
            }
        }

        public string Path
        {
            get { return _path; }
            set
            {
                // Null and empty strings are both rejected with ArgumentNullException.
                if (String.IsNullOrEmpty(value))
                    throw new ArgumentNullException();

                // The existence test runs before the same-path test, so setting the current path
                // again after its file was deleted creates a new database.
                if (!File.Exists(value))
                {
                    // creating a new file for database.
                    var folderPath = System.IO.Path.GetDirectoryName(value);
                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }
                    // Creates an empty SQLite database file, which the open below then uses.
                    SQLiteConnection.CreateFile(value);

                    var connectionString = BuildConnectionString(value);
                    _connection = new SQLiteConnection(connectionString);
                    _connection.Open();

                    OnNewDbCreated(_connection);

                    _path = value;
                    OnDbConnectionOpen(_connection);
                }
                else if (!String.IsNullOrEmpty(_path) && _path.Equals(value, StringComparison.CurrentCultureIgnoreCase))
                {
                    // this has already been set
                    return;
                }
                else
                {
                    // loading already existing database.
                    _path = value;

                    // Only an open previous connection is closed before the new one replaces it.
                    if (_connection != null && _connection.State == ConnectionState.Open)
                        _connection.Close();

                    _connection = new SQLiteConnection(BuildConnectionString(_path));
                    _connection.Open();

                    OnDbConnectionOpen(_connection);
                }
            }
        }

        /// <summary>
        /// Derived once from _path on first read and then cached; for example, C:\db\events.db
        /// gives events.
        /// </summary>
        public string FileName
        {
            get
            {
                if (_fileName == null)
                {
                    // no need to synchronize
                    _fileName = System.IO.Path.GetFileNameWithoutExtension(_path);
                }

                return _fileName;
            }
        }

        /// <summary>
        /// Returns 0 when no path is set, or when reading the file length fails, in which case the
        /// error is logged.
        /// </summary>
        public Int64 Size
        {
            get
            {
                if (_path == null)
                {
                    return 0;
                }

                try
                {
                    var fi = new FileInfo(_path);
                    return fi.Length;
                }
                catch (Exception e)
                {
                    Common.LogProxy.Logger.Write(this, e, Common.LogType.Error);
                    return 0;
                }
            }
        }

        #region internals

        /// <summary>
        /// Null before Path is first set and after Dispose.
        /// </summary>
        internal SQLiteConnection Connection { get { return _connection; } }

        #endregion

        /// <summary>
        /// Example: C:\db\events.db becomes data source=C:\db\events.db; overriding it changes how
        /// both creation and reopening connect.
        /// </summary>
        protected virtual string BuildConnectionString(string path)
        {
            return "data source=" + path;
        }

        /// <summary>
        /// Appends the path and the current file size in bytes; the level argument is not used
        /// here.
        /// </summary>
        public virtual void GetDiagnosticInfo(ref StringBuilder sb, Common.DiagnosticInfoLevel level)
        {
            sb.AppendLine("Db File Path: " + _path);
            sb.AppendLine("Db File Size: " + Size);
        }
    }


    // \Shared\ValteMex.PelvaRen.Data\EventDbFile.cs

    internal class EventDbEntry
    {
        public Int64 MinEID;
        public Int64 MaxEID;
        /// <summary>
        /// Pairs the MinEID and MaxEID values with the EventDbFile they belong to.
        /// </summary>
        public EventDbFile DbFile;
    }
}
