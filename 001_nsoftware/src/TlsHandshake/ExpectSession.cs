/*
 * Manages session timers, short waits, interruption and a set of configuration options, and
 * records the session's traffic as an expect-style script that goes to a file, to an in-memory
 * buffer, or to both. Configuration keys reach the fields through ProcessOptionAsync, and any key
 * this layer does not know is passed to the base class. RecordActivity and RecordBufferActivity
 * store start ticks, StartAsync turns them into a remaining wait, and DelayAsync waits in short
 * slices. Recorded traffic flows from SendBytes through EscapeData into WriteRecord, and nothing
 * is recorded unless StartRecording has opened a file or a Recorder buffer exists. Several of
 * these methods lock SyncObject.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

#pragma warning disable 1574

namespace TlsHandshake {
  /// <summary>
  /// Base class that records session transcripts and manages timeouts.
  /// </summary>
  internal class ExpectSession : LicenseChecker {
    /// <summary>
    ///   Maintains a cache of the type name used in the debug log.
    /// </summary>
    private string moduleName;

    /// <summary>
    ///   The default constructor for the base class.
    /// </summary>
    internal ExpectSession(object container) : base(container) {
      // The outer catch swallows a MailException thrown by the fallback call, so construction
      // never fails because of GUI detection.
      try {
        try {
          // A current SynchronizationContext is taken as a sign that a GUI is present. If this
          // call throws, the code falls through to DefaultGuiAvailable, which is true.
          SetGuiAvailable(System.Threading.SynchronizationContext.Current != null);
          return;
        } catch (Exception) { }
        SetGuiAvailable(DefaultGuiAvailable);
      } catch (MailException) { }
    }

    /// <summary>
    ///   Sets UseMasterThread.
    /// </summary>
    protected internal void SetUseMasterThread(bool value) => useMasterThread = value;

    /// <summary>
    ///   Gets UseMasterThread.
    /// </summary>
    protected internal bool GetUseMasterThread() => useMasterThread;

    internal const int StateClosed = 0;

    internal const int StateOpen = 1;

    internal const int StateRunning = 2;

    internal const int LevelNone = 0, LevelError = 1, LevelWarn = 2, LevelInfo = 3;

    /// <summary>
    ///   Sets SynchronizeEvents.
    /// </summary>
    protected internal void SetSynchronizeEvents(bool value) => SynchronizeEvents = value;

    /// <summary>
    ///   Gets SynchronizeEvents.
    /// </summary>
    protected internal bool GetSynchronizeEvents() => SynchronizeEvents;

    /// <summary>
    ///   Returns the internal logging level.
    /// </summary>
    public virtual int GetLogLevel() => logLevel;

    /// <summary>
    ///   Sets the internal logging level.
    /// </summary>
    public virtual void SetLogLevel(int value) => logLevel = value;

    /// <summary>
    ///  The current thread.
    /// </summary>
    internal System.Threading.Thread GetWorkerThread() => WorkerThread;

    /// <summary>
    ///   Gets the thread culture.
    /// </summary>
    public string GetThreadCulture() => threadCulture;

    /// <summary>
    ///   Sets the thread culture.
    /// </summary>
    public void SetThreadCulture(string value) => threadCulture = value;

    /// <summary>
    ///   Gets the thread UI culture.
    /// </summary>
    public string GetThreadUiCulture() => threadUiCulture;

    /// <summary>
    ///   Sets the thread UI culture.
    /// </summary>
    public void SetThreadUiCulture(string value) => threadUiCulture = value;

    /// <summary>
    ///  Searches the configuration table for known configuration settings at this layer.
    /// </summary>
    protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry) {
      // Each branch works both ways. A flag entry returns the current value as a string, and any
      // other entry stores the new value and falls through to return "".
      if (entry.KeyEquals("AbsoluteTimeout")) { if (entry.IsFlag()) return GetAbsoluteTimeout().ToString() ?? ""; else SetAbsoluteTimeout(entry.GetBool()); }
      else if (entry.KeyEquals("UseMasterThread")) { if (entry.IsFlag()) return GetUseMasterThread().ToString() ?? ""; else SetUseMasterThread(entry.GetBool()); }
      else if (entry.KeyEquals("SynchronizeEvents")) { if (entry.IsFlag()) return GetSynchronizeEvents().ToString() ?? ""; else SetSynchronizeEvents(entry.GetBool()); }
      else if (entry.KeyEquals("TimeoutInMilliseconds")) { if (entry.IsFlag()) return (TimeoutInMilliseconds == 1).ToString() ?? ""; else TimeoutInMilliseconds = entry.GetBool() ? 1 : 1000; }
      else if (entry.KeyEquals("GuiAvailable")) { if (entry.IsFlag()) return GetGuiAvailable().ToString() ?? ""; else SetGuiAvailable(entry.GetBool()); }
      else if (entry.KeyEquals("RecordToFile")) { if (entry.IsFlag()) return GetRecordToFile(); else SetRecordToFile(entry.GetRawValue()); }
      else if (entry.KeyEquals("RecordToString")) { if (entry.IsFlag()) return Recorder == null ? "" : StringUtil.GetString(Recorder.ToArray()); else if (StringUtil.EqualsIgnoreCase(entry.GetValue(), "on")) Recorder = new ByteBuffer(); else Recorder = null; }
      else if (entry.KeyEquals("UseCustomAWTEventQueue")) { if (entry.IsFlag()) return GetUseCustomEventQueue().ToString() ?? ""; else SetUseCustomEventQueue(entry.GetBool()); }
      else if (entry.KeyEquals("ThreadCulture")) { if (entry.IsFlag()) return GetThreadCulture(); else SetThreadCulture(entry.GetRawValue()); }
      else if (entry.KeyEquals("ThreadUICulture")) { if (entry.IsFlag()) return GetThreadUiCulture(); else SetThreadUiCulture(entry.GetRawValue()); }
      else if (entry.KeyEquals("UseDaemonThreads")) { if (entry.IsFlag()) return UseDaemonThreads.ToString() ?? ""; else UseDaemonThreads = entry.GetBool(); }
      else if (entry.KeyEquals("LogLevel")) { if (entry.IsFlag()) return GetLogLevel().ToString() ?? ""; else SetLogLevel(entry.GetInt()); }
      else return await base.ProcessOptionAsync(entry).ConfigureAwait(false);
      return "";
    }

    /// <summary>
    ///   Writes a message to the debug log under the module name.
    /// </summary>
    [System.Diagnostics.ConditionalAttribute("DEBUG")]
    public void LogDebug(string message) {
      // The type name is cached on first use, and GetType gives the runtime subclass name. Because
      // of the Conditional attribute, calls to this method are dropped unless DEBUG is defined.
      if (moduleName == null) moduleName = GetType().Name;
      Logger2.Write(moduleName, message);
    }

    /// <summary>
    /// The semaphore starts at 0 with a maximum of 1. A single ReleaseWaiter wakes a waiting
    /// DelayAsync, and a second release before anyone waits throws SemaphoreFullException, which
    /// ReleaseWaiter swallows.
    /// </summary>
    protected System.Threading.SemaphoreSlim WaitSignal = new System.Threading.SemaphoreSlim(0, 1);
    protected internal bool UseDaemonThreads = true;
    protected internal ChangeTag Session2;
    protected internal System.Threading.Thread WorkerThread;
    protected internal bool SynchronizeEvents;
    private bool guiAvailable;
    private Common.FileWriteAdapter recordFile;
    protected internal ByteBuffer Recorder;
    internal void ReleaseSyncEvents() {
    }
    internal void AttachThread(Thread thread) {
    }
    internal virtual void OnStarting() {
    }
    public virtual async Task StartAsync() {
      // The wait is the time left before LastActivityTicks plus Timeout times
      // TimeoutInMilliseconds. For example, with Timeout 5, the unit 1000, activity recorded at
      // 10000 and the clock at 12000, the wait is 3000. A zero LastActivityTicks means no
      // deadline, and the wait is a fixed 100. Once the deadline has passed the value is negative,
      // and DelayAsync throws error 201.
      int waitTime = (LastActivityTicks == 0) ? 100 : (int) (LastActivityTicks + (Timeout * TimeoutInMilliseconds) - Common.Clock.GetTicks());
      await DelayAsync(waitTime).ConfigureAwait(false);
    }
    public override async Task StopAsync() {
      // The code yields for 1 ms unless a GUI is available and OnceInvoker has completed, and then
      // it polls for 50.
      if (!(guiAvailable && Common.OnceInvoker.IsCompleted)) await Task.Delay(1).ConfigureAwait(false);
      await DelayAsync(50).ConfigureAwait(false);
    }
    internal void ReleaseWaiter() {
      // If the semaphore is already at its maximum, a waiter is already going to be released, so
      // the exception is ignored.
      try { WaitSignal.Release(); } catch (SemaphoreFullException) { /* Async Pump already ready for events */ }
    }
    internal virtual async Task DelayAsync(int milliseconds) {
      // A negative wait is how callers report a deadline that has passed, and it ends in error
      // 201.
      if (milliseconds < 0) throw new MailException(201, "Timeout.");
      CheckReady();
      // When a GUI is available and OnceInvoker has completed, its work is run here before the
      // wait.
      if (guiAvailable && Common.OnceInvoker.IsCompleted) Common.OnceInvoker.RunOnce();
      if (milliseconds > 0) {
        if (SynchronizationContext.Current != null) {
          // Any request over 20 ms waits only 1 ms in a single call. For example, 50 becomes 1
          // while 15 stays 15.
          await NetworkHelpers.DelayAsync(SyncObject, milliseconds > 20 ? 1 : milliseconds).ConfigureAwait(false);
        } else {
          // Prevent deadlocks on single-threaded context by setting the eventSignal object instead.
          await NetworkHelpers.ChainTask(SyncObject, WaitSignal.WaitAsync(milliseconds > 20 ? 1 : milliseconds)).ConfigureAwait(false);
        }
      }
      // CheckReady is called again after the wait, so it also runs on whatever state the wait left
      // behind.
      CheckReady();
    }

    /// <summary>
    /// This does the same negative check and CheckReady call as DelayAsync, but without waiting.
    /// </summary>
    internal virtual void CheckTimeout(int milliseconds) {
      if (milliseconds < 0) throw new MailException(201, "Timeout.");
      CheckReady();
    }

    protected virtual void OnTimeoutChanged(int value) {
    }

    /// <summary>
    /// When this is true, OnTimeoutUpdated does not restart the message timer, so the deadline
    /// keeps counting from its original start.
    /// </summary>
    protected internal bool AbsoluteTimeout;
    protected internal int Timeout; // In seconds
    /// <summary>
    /// Zero means no deadline is running. RecordActivity stores zero whenever Timeout is zero.
    /// </summary>
    protected internal long LastActivityTicks;
    protected internal int TimeoutInMilliseconds = 1000; // In milliseconds
    protected internal int BufferTimeout; // In seconds
    protected internal long LastBufferTicks;
    private Common.ObjectList pendingObjects = new Common.ObjectList();
    private bool useMasterThread = true;
    private bool useCustomEventQueue = true;
    private string recordFileName = "";
    private string threadCulture = "";
    private string threadUiCulture = "";
    private int logLevel = 1;
    internal static string[] RoleNames = new string[] { "CLIENT", "SERVER", "INFO" };

    /// <summary>
    /// The idle timer is restarted before OnTimeoutChanged is called, so overrides of
    /// OnTimeoutChanged see the fresh LastBufferTicks.
    /// </summary>
    public void SetBufferTimeout(int value) {
      BufferTimeout = value;
      RecordBufferActivity();
      OnTimeoutChanged(value);
    }

    public int GetBufferTimeout() => BufferTimeout;

    /// <summary>
    ///   Sets UseCustomAWTEventQueue.
    /// </summary>
    public void SetUseCustomEventQueue(bool value) => useCustomEventQueue = value;

    /// <summary>
    ///   Returns if UseCustomAWTEventQueue is set.
    /// </summary>
    public bool GetUseCustomEventQueue() => useCustomEventQueue;

    /// <summary>
    ///   Reset the session timers and the last error.
    /// </summary>
    internal virtual void ResetSession() {
      // The lock keeps the timer reset and the clearing of LastError together for other code that
      // locks SyncObject.
      lock (SyncObject) {
        if (SynchronizeEvents) ReleaseSyncEvents();
        RecordActivity();
        LastError = null;
      }
    }

    /// <summary>
    ///   Reset the message timer.
    /// </summary>
    internal virtual void RecordActivity() {
      // The idle timer is reset first, so message activity always counts as buffer activity too.
      RecordBufferActivity();
      LastActivityTicks = Timeout == 0 ? (long) 0 : Common.Clock.GetTicks();
    }

    /// <summary>
    ///   Reset the idle timer.
    /// </summary>
    internal virtual void RecordBufferActivity() {
      // As with LastActivityTicks, zero here means the idle timeout is off.
      LastBufferTicks = BufferTimeout == 0 ? (long) 0 : Common.Clock.GetTicks();
    }

    /// <summary>
    ///  Interrupts the current operation.
    /// </summary>
    public virtual async Task InterruptAsync() {
      await InterruptInternalAsync().ConfigureAwait(false);
    }

    internal virtual async Task InterruptInternalAsync() {
      // Nothing in this method awaits, so it runs synchronously. It sets error 301 and resets the
      // handle on SyncObject under the lock.
      lock (SyncObject) {
        SetError(new MailException(301, "Interrupted."));
        NetworkHelpers.ResetHandle(SyncObject);
      }
    }

    private static bool DefaultGuiAvailable = true;

    private object ProbeGui() {
      return null;
    }

    private static bool guiProbeDone = false;
    private static object guiProbe = null;
    private object GetGuiProbe() {
      try {
        if (!guiProbeDone) {
          // The flag is set before probing, so a probe that throws is not tried again. The result
          // is kept in static fields shared by all instances.
          guiProbeDone = true;
          guiProbe = ProbeGui();
        }
        return guiProbe;
      } catch {
        return null;
      }
    }

    /// <summary>
    ///   Entry point for those overriding GuiAvailable.
    /// </summary>
    public override void OnGuiAvailable(bool value) {
      // Only a true value on an object that has not been disposed interrupts, and it blocks until
      // InterruptInternalAsync has finished.
      if (value && !IsDisposed) Common.SyncExtensions.WaitSync(InterruptInternalAsync());
    }

    /// <summary>
    ///   Entry point for those overriding GuiAvailable.
    /// </summary>
    public override void SetGuiAvailable(bool value) {
      lock (SyncObject) {
        guiAvailable = value;
        // A true request stays true only when the probe returns null. ProbeGui as shown always
        // returns null, so true is kept.
        if (value) guiAvailable = GetGuiProbe() == null;
      }
    }

    /// <summary>
    ///   Entry point for those overriding GuiAvailable.
    /// </summary>
    public override bool GetGuiAvailable() {
      return guiAvailable;
    }

    /// <summary>
    ///   Resets the timers after the timeout was updated.
    /// </summary>
    public virtual void OnTimeoutUpdated(int value) {
      RecordBufferActivity();
      // The idle timer always restarts. The message timer restarts only for a relative timeout
      // that is already running, so an absolute timeout or a zero LastActivityTicks is left
      // unchanged.
      if (!AbsoluteTimeout && LastActivityTicks != 0) {
        RecordActivity();
      }
    }

    /// <summary>
    ///   Sets AbsoluteTimeout.
    /// </summary>
    public virtual void SetAbsoluteTimeout(bool value) {
      AbsoluteTimeout = value;
    }

    /// <summary>
    ///   Gets AbsoluteTimeout.
    /// </summary>
    public virtual bool GetAbsoluteTimeout() {
      return AbsoluteTimeout;
    }

    /// <summary>
    ///   Waits briefly while processing events.
    /// </summary>
    public virtual async Task PollAsync() {
      await DelayAsync(50).ConfigureAwait(false);
    }

    /// <summary>
    ///   Sets the timeout value.
    /// </summary>
    public virtual void SetTimeout8(int value) {
      lock (SyncObject) {
        // The cap keeps Timeout times 1000 inside an int: 2147483 × 1000 = 2,147,483,000, which is
        // below 2,147,483,647.
        if (value > 2147483) value = 2147483;
        Timeout = value;

        // The handle is reset after the new value is stored, under the same lock.
        NetworkHelpers.ResetHandle(SyncObject);
      }
    }

    /// <summary>
    ///   Returns the timeout value.
    /// </summary>
    public virtual int GetTimeout() => Timeout;

    internal void StartRecording() {
      // Any file that is already open is closed first. An empty recordFileName opens no file, and
      // an IOException while opening becomes ErrorFileOpen.
      StopRecording();
      if (recordFileName.Length > 0) {
        try {
          recordFile = new Common.FileWriteAdapter(recordFileName, true, System.IO.FileShare.ReadWrite);
        } catch (System.IO.IOException) {
          throw new MailException(ErrorFileOpen, "Error opening file specified by RecordToFile.");
        }
      }
      // Only an existing buffer is cleared here. The buffer itself is created through the
      // RecordToString option.
      if (Recorder != null) Recorder.ResetBuffer();
    }

    internal void StopRecording() {
      if (recordFile != null) {
        // Errors on close are ignored, and the field is cleared in every case so WriteRecord stops
        // writing to the file.
        try { recordFile.Close(); } catch (System.IO.IOException) { } finally { recordFile = null; }
      }
    }

    internal void WriteRecord(byte[] data) {
      if (recordFile != null) {
        // The same bytes go to both sinks when both exist. A file write failure becomes
        // ErrorFileWrite before the buffer is appended to, so the buffer misses that chunk.
        try { recordFile.WriteBuffer(data); } catch (System.IO.IOException) { throw new MailException(ErrorFileWrite, "Error writing recorded data to file."); }
      }
      if (Recorder != null) Recorder.AppendBytes(data);
    }

    /// <summary>
    ///   Sets the file name to which data will be recorded.
    /// </summary>
    public void SetRecordToFile(string value) => recordFileName = value;

    /// <summary>
    ///   Gets the file name to which data will be recorded.
    /// </summary>
    public string GetRecordToFile() => recordFileName;

    internal void SendData(int dataDirection, byte[] data) => SendBytes(dataDirection, data, 0, data.Length);

    internal void SendBytes(int dataDirection, byte[] data, int startPosition, int numBytes) {
      // When there is no sink, or the count is zero, nothing is sliced, checked or written.
      if (recordFile != null || Recorder != null) {
        if (numBytes > 0) {
          // The slice is taken only for a partial range, so the escaping and text check see
          // exactly the sent bytes.
          if (startPosition != 0 || numBytes != data.Length) data = StringUtil.Slice(data, startPosition, numBytes);

          bool binaryData = !IsTextData(data);
          // Direction 0 is recorded as an expect -exact line and direction 1 as a send line. Any
          // other direction writes nothing.
          switch (dataDirection) {
            case 0:
              WriteRecord(StringUtil.ToBytes("\r\nexpect -exact \""));
              EscapeData(data, binaryData);
              WriteRecord(StringUtil.ToBytes("\"\r\n"));
              break;
            case 1:
              // Text is written with -nonewline so its own CR/LF pairs pass through unchanged.
              // Binary data uses -binary, and every control byte is escaped.
              WriteRecord(binaryData ? StringUtil.ToBytes("\r\nsend -binary \"") : StringUtil.ToBytes("\r\nsend -nonewline \""));
              EscapeData(data, binaryData);
              WriteRecord(StringUtil.ToBytes("\"\r\n"));
              break;
          }
        }
      }
    }

    internal void EscapeData(byte[] data, bool binaryData) {
      byte[] single = new byte[1];
      for (int index = 0; index < data.Length; index++) {
        char ch = (char) data[index];
        // Bytes below 32 or above 122 become a backslash and three octal digits. For example, 200
        // gives 3, 1 and 0, which is written as \310. In text data, CR and LF are written raw
        // instead.
        if (ch < 32 || ch > 122) {
          if (!binaryData && (ch == 13 || ch == 10)) {
            single[0] = data[index];
            WriteRecord(single);
          } else {
            int z = data[index];
            string octal = "\\" + ((z >> 6) & 7) + ((z >> 3) & 7) + (z & 7);
            WriteRecord(StringUtil.ToBytes(octal));
          }
        } else {
          // In-range bytes are copied as they are, and a backslash goes in front when the byte is
          // one of the listed characters.
          if (ch == '\\' || ch == '$' || ch == '\"' || ch == '{' || ch == '}' || ch == '[' || ch == ']') WriteRecord(StringUtil.ToBytes("\\"));
          single[0] = data[index];
          WriteRecord(single);
        }
      }
    }

    private bool IsTextData(byte[] data) {
      for (int i = 0; i < data.Length; i++) {
        // Data counts as text only if every LF comes right after a CR. For example, "a\r\nb" is
        // text, while "a\nb" or a trailing "\r" is binary. An empty array is text.
        if (data[i] == '\r') {
          if (i + 1 < data.Length && data[i + 1] == '\n') {
            i++;
          } else {
            return false;
          }
        } else if (data[i] == '\n') {
          return false;
        }
      }
      return true;
    }
  }
}
