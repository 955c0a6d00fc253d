/*
 * Buffers bytes received on a socket in a ring buffer and hands them to the owning session as
 * lines, delimiter-terminated records or raw chunks, while making sure only one async receive
 * completion is processed at a time. Socket completions arrive through OnReceiveCompleted, which
 * takes a task-based receive lock, records socket errors and appends bytes to ReceiveBuffer
 * through ProcessReceiveResultAsync. It then restarts RunMainLoopAsync, which cuts records out of
 * the buffer and passes them to OnDataReceivedAsync. While an ITlsConnection reader installed by
 * StartReaderAsync is active, received bytes and outgoing sends go to it instead, until
 * StopReaderAsync or ResetReader detaches it. Teardown runs through ConnectInternalAsync(false,
 * ...) and WaitForGenerationAsync, and the Generation counter lets async flows left over from an
 * earlier connection notice that it has changed and stop.
 */
namespace TlsHandshake {
using System;
using System.Collections;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using Common;

internal abstract partial class SocketConnectionBase : LicenseChecker, HandshakeMessage2 {
  public const int ErrorCode100 =          100;
  public const int ErrorCode101 =          101;
  public const int ErrorCode102 =          102;
  public const int AlreadyConnected =          104;
  public const int ErrorCode106 =          106;
  public const int WouldBlock =          135;
  public const int ErrorCode5001 =         5001;
  public const int ErrorCode5002 =         5002;
  private const int ErrorCode1000 =        1000;
  /// <summary>
  /// Connect fails with this code when a socket exists but is not yet connected; AlreadyConnected
  /// is used when it is connected.
  /// </summary>
  public const int AlreadyConnecting =         1105;
  public const int NotConnectedAction =         1117;
  public const int ErrorCode1119 =         1119;
  public const int RemoteDropped =         1120;
  public const int ErrorCode15 =          15;
  /// <summary>
  /// Length of the byte-rate sampling window; GetCurrentRate restarts the window once more than
  /// this many milliseconds have passed.
  /// </summary>
  public const long RateWindowMs = 60000L;
  /// <summary>
  /// Values of connectMode: ModeNormal makes the connect path keep pumping the session until the
  /// connection opens, and ModeDelimited returns right after OnOpenAsync.
  /// </summary>
  protected const int ModeNormal = 0;
  protected const int ModeDelimited = 1;
  /// <summary>
  /// Values of ShutdownState: IsReconnecting tests for StateOpen, and a zero-byte receive moves any
  /// state except StateClosed to StateDraining.
  /// </summary>
  protected const int StateClosed = 0;
  protected const int StateOpen = 1;
  protected const int StateDraining = 2;
  protected ProxyTunnel Session;
  protected volatile Socket ActiveSocket;
  protected Socket DetachedSocket;
  protected volatile bool SkipBlockingCheck;
  protected int LastReceivedLength;
  /// <summary>
  /// Ring buffer, sized to 65537 bytes in the constructor. One slot always stays empty, so
  /// ReadPosition == WritePosition means no unread data and never a full buffer.
  /// </summary>
  protected byte[] ReceiveBuffer;
  /// <summary>
  /// When set, the record readers copy into this array instead of allocating one and report the
  /// byte count through Session.sessionTimeout.
  /// </summary>
  protected byte[] ExternalBuffer;
  protected volatile int ReadPosition;
  /// <summary>
  /// Lies between ReadPosition and WritePosition and marks how far a line or delimiter search has
  /// got, so the next search resumes there; the main loop moves ReadPosition up to it once a record
  /// is taken.
  /// </summary>
  protected volatile int ScanPosition;
  protected volatile int WritePosition;
  protected volatile bool BlockingMode = true;
  protected int ShutdownState;
  protected volatile bool ReadingActive;
  protected volatile bool AutoReceive = true;
  protected volatile bool IgnoreSocketErrors;
  protected bool NoDelay = true;
  protected Thread ReadThread;
  protected MailException PendingError;
  /// <summary>
  /// Bumped by IncrementGeneration; async flows compare the value they captured with it to tell
  /// whether they belong to a connection that has since been replaced.
  /// </summary>
  protected volatile int Generation;
  protected volatile int CurrentSerial;
  /// <summary>
  /// Counts teardown flows in progress; incremented and decremented around the disconnect paths in
  /// ConnectInternalAsync and RunMainLoopAsync.
  /// </summary>
  protected int ActiveOperations;
  protected bool ReconnectRequested;
  protected bool ReconnectPending;
  protected bool KeepAliveEnabled;
  private int connectMode;
  private bool paused;
  private bool suspended;
  private bool autoAdjust;
  private int maxReadAhead;
  private int bufferSize = 2048;
  /// <summary>
  /// Holds the CR (13) or LF (10) that ended the last line read, or -1. The main loop uses it to
  /// skip the LF of a CR LF pair.
  /// </summary>
  private int lastLineTerminator = -1;
  private byte[] delimiter = LicenseChecker.Empty;
  protected long BytesInWindow;
  protected long TotalBytesRead;
  private long rateLimit;
  private long rateWindowStart;
  protected long RateSampleStart;
  protected volatile bool IsReading;
  private bool useDelayed;
  private bool stopWhenIdle;
  protected bool HasPendingRead;
  protected bool SkipReadTail;
  protected volatile ITlsConnection ActiveReader;
  protected byte[] ReadOverflowBuffer;
  private Hashtable savedState;
  private string logPrefix;
  private volatile bool waiting;
  /// <summary>
  /// Set only while WaitForReplyAsync is waiting; completing it through ReleaseWaiter ends that
  /// wait early.
  /// </summary>
  private volatile TaskCompletionSource<int> waitRelease;
  /// <summary>
  /// Receive lock held by one async flow at a time. A flow takes it by swapping its own
  /// TaskCompletionSource in for null, others await the task that holds it and retry, and the
  /// holder releases it by putting null back and completing its task.
  /// </summary>
  private volatile TaskCompletionSource<int> receiveLock;
  /// <summary>
  /// Per-async-flow record of the receive lock this flow holds, so WaitForReplyAsync can tell
  /// whether its caller is inside a receive completion.
  /// </summary>
  private readonly AsyncLocal<object> lockHolder = new AsyncLocal<object>();
  protected readonly AsyncLocal<object> CurrentSerialLocal = new AsyncLocal<object>();
  protected volatile TaskCompletionSource<int> ReadyCompletion;
  /// <summary>
  /// Released in the connect path's finally block when HoldsLock is set.
  /// </summary>
  protected SemaphoreSlim ReceiveGate = new SemaphoreSlim(1, 1);
  /// <summary>
  /// Guards the IsReading check in RunMainLoopAsync, so that only one main loop runs at a time.
  /// </summary>
  protected SemaphoreSlim SendGate = new SemaphoreSlim(1, 1);
  protected bool HoldsLock;
  public SocketConnectionBase(
    ProxyTunnel session,
    Socket socket,
    object owner
  ) : base(owner) {
  Session = session;
  if(session != null) {
    _XHj(session);
  }
  DetachedSocket = socket;
  // 65537 bytes gives 65536 usable bytes, because the ring keeps one slot empty.
  ReceiveBuffer = new byte[65537];
  }
  /// <summary>
  /// Conditional("DEBUG") removes calls to this method, argument evaluation included, from builds
  /// without the DEBUG symbol.
  /// </summary>
  [Conditional("DEBUG")]
  public void Log(
    string message) {
    if(logPrefix == null) {
      // The prefix is built once, from the session's type name and hash code, and cached.
      logPrefix = Session.GetType().Name + "[" + Session.GetHashCode().ToString() + "]";
    }
    Logger2._QBf(logPrefix, message);
  }
  public CancellationToken GetCancellationToken() {
    return _NRH();
  }
  /// <summary>
  /// Wakes a pending WaitForReplyAsync; returns without doing so when the session's _EmB check is
  /// true.
  /// </summary>
  protected void ScheduleWaitRelease() {
    ProxyTunnel session = Session;
    if(session != null && session._EmB()) {
      return;
    }
    FlowSuppression.RunTask(new Action(ReleaseWaiter));
  }
  private void ReleaseWaiter() {
    TaskCompletionSource<int> pending;
    if(((pending = waitRelease) != null) && !pending.Task.IsCompleted) {
      pending.TrySetResult(0);
    }
  }
  /// <summary>
  /// Lets a flow that holds the receive lock give it up for a short wait so other receive
  /// completions can run, then take it back. For any positive timeout the wait lasts at most a 1 ms
  /// delay and ends sooner if ReleaseWaiter completes waitRelease; the value of timeout is not used
  /// otherwise.
  /// </summary>
  public async Task WaitForReplyAsync(
    int timeout) {
    if(ActiveSocket == null) {
      return;
    }
    Session?._1Eh();
    TaskCompletionSource<int> pending;
    // A wait already in progress is allowed to finish before this one starts.
    if((pending = waitRelease) != null) {
      await pending.Task.ConfigureAwait(false);
    }
    _Fce();
    if(waiting) {
      return;
    }
    // The waiting flag is checked again under the lock, so that of two callers racing past the
    // first check only one goes on to wait.
    lock(_pMe) {
      Session?._1Eh();
      if(waiting) {
        return;
      }
      waiting = true;
    }
    ReadWaiterHolder holder = lockHolder.Value as ReadWaiterHolder;
    TaskCompletionSource<int> signal = holder != null ? holder.ReadWaiter : null;
    bool released = false;
    // The lock is released only when the calling flow is the current holder; a flow that does not
    // hold it just waits.
    if(signal != null && signal == receiveLock) {
      holder.ReadWaiter = null;
      // The CompareExchange clears receiveLock only if it still holds this flow's signal, and the
      // signal is then completed so a queued receive completion can take the lock.
      Interlocked.CompareExchange(ref receiveLock, null, signal);
      released = true;
      FlowSuppression.RunTask(delegate() {
        if(!signal.Task.IsCompleted) {
          signal.TrySetResult(1);
        }
      });
    }
    if(timeout > 0) {
      TaskCompletionSource<int> timeoutSource = new TaskCompletionSource<int>();
      waitRelease = timeoutSource;
      Task completed = await Task.WhenAny(
        Task.Delay(1),
        timeoutSource.Task).ConfigureAwait(false);
      waitRelease = null;
      FlowSuppression.RunTask(delegate() {
        if(completed != timeoutSource.Task
          && !timeoutSource.Task.IsCompleted) {
          timeoutSource.TrySetResult(0);
        }
      });
    }
    waiting = false;
    if(released) {
      // Taking the lock back is tried for at most two seconds, and stops early if the socket goes
      // away or this flow's serial has become stale, in which case the flow carries on without the
      // lock and holder.ReadWaiter stays null.
      DateTime deadline = DateTime.Now.AddSeconds(2.0d);
      for(; ; ) {
        TaskCompletionSource<int> mine = new TaskCompletionSource<int>();
        TaskCompletionSource<int> current = Interlocked.CompareExchange(
          ref receiveLock,
          mine,
          null);
        if(current == null) {
          // The new TaskCompletionSource is recorded as this flow's lock, so OnReceiveCompleted's
          // finally block releases it in place of the one given up above.
          holder.ReadWaiter = mine;
          break;
        }
        if((ActiveSocket == null) || IsCurrentSerialStale() || DateTime.Now >= deadline) {
          break;
        }
        await current.Task.ConfigureAwait(false);
      }
    }
    _Fce();
    Session?._1Eh();
  }
  /// <summary>
  /// A flow with no captured serial (outside a receive completion or main loop) is never stale;
  /// otherwise it is stale once Generation has moved past the value it captured.
  /// </summary>
  public bool IsCurrentSerialStale() {
    object value = CurrentSerialLocal.Value;
    return value != null && !((int)value == Generation);
  }
  public void IncrementGeneration() {
    Generation++;
  }
  /// <summary>
  /// Completion handler for a SocketAsyncEventArgs receive. It detaches itself, drops results from
  /// a socket that is no longer active, and processes the rest on a separate task under the receive
  /// lock.
  /// </summary>
  protected void OnReceiveCompleted(
    object sender,
    SocketAsyncEventArgs args) {
    args.Completed -= new
    EventHandler<SocketAsyncEventArgs>(
      OnReceiveCompleted);
    ScheduleWaitRelease();
    Socket userSocket = args.UserToken as Socket;
    if(userSocket != ActiveSocket) {
      args.Dispose();
      return;
    }
    // Result values are read before the task is queued, because that task disposes args as its
    // first step.
    int bytesTransferred = args.BytesTransferred;
    SocketError socketError = args.SocketError;
    FlowSuppression.RunTask(new Func<Task>(async delegate() {
      args.Dispose();
      ScheduleWaitRelease();
      // While StartReaderAsync is installing a reader, ReadyCompletion is set, and the completion
      // waits for it so the received bytes are routed to the new reader.
      TaskCompletionSource<int> ready = ReadyCompletion;
      if(ready != null) {
        await ready.Task.ConfigureAwait(false);
        ScheduleWaitRelease();
        if(userSocket != ActiveSocket) {
          return;
        }
      }
      TaskCompletionSource<int> mine;
      // Spins until this flow swaps its own TaskCompletionSource into receiveLock, awaiting the
      // current holder's task between tries and giving up if the socket is replaced meanwhile.
      for(; ; ) {
        mine = new TaskCompletionSource<int>();
        TaskCompletionSource<int> current = Interlocked.CompareExchange(
          ref receiveLock,
          mine,
          null);
        if(current == null) {
          break;
        }
        await current.Task.ConfigureAwait(false);
        ScheduleWaitRelease();
        if(userSocket != ActiveSocket) {
          return;
        }
      }
      ReadWaiterHolder holder = new ReadWaiterHolder();
      holder.ReadWaiter = mine;
      lockHolder.Value = holder;
      // The serial saved here is what IsCurrentSerialStale compares with Generation during this
      // completion.
      CurrentSerialLocal.Value = CurrentSerial;
      try {
        await HandleSocketResultAsync(bytesTransferred, socketError, userSocket).ConfigureAwait(
          false);
        ScheduleWaitRelease();
      } finally {
        lockHolder.Value = null;
        // holder.ReadWaiter may no longer be the lock taken above, since WaitForReplyAsync can
        // release it and store a newly taken one; whatever is recorded there is released, and only
        // if it is still the current lock.
        TaskCompletionSource<int> held = holder.ReadWaiter;
        holder.ReadWaiter = null;
        if((held != null) && (held == receiveLock)) {
          receiveLock = null;
          FlowSuppression.RunTask(delegate() {
            if(!held.Task.IsCompleted) {
              held.TrySetResult(0);
            }
          });
          ScheduleWaitRelease();
        }
      }
    }));
  }
  private async Task HandleSocketResultAsync(
    int bytesTransferred,
    SocketError socketError,
    Socket socket) {
    // Socket errors are recorded only when NoDelay is true. An abort or reset (OperationAborted,
    // NetworkReset, ConnectionAborted, ConnectionReset) becomes a pending error only when
    // IgnoreSocketErrors is set; any other error always does. The transferred byte count is
    // processed either way.
    if(socketError != SocketError.Success && GetNoDelay()) {
      SocketException error = new SocketException((int)socketError);
      if((socketError == SocketError.OperationAborted)
        || (socketError == SocketError.NetworkReset)
        || (socketError == SocketError.ConnectionAborted)
        || (socketError == SocketError.ConnectionReset)) {
        if(!IgnoreSocketErrors) {
          error = null;
        }
      }
      if((error != null) && (socket == ActiveSocket)) {
        PendingError = new MailException(error);
      }
    }
    await ProcessReceiveResultAsync(bytesTransferred, socket).ConfigureAwait(false);
  }
  public override void Dispose(
    bool disposing) {
    Session = null;
    DetachedSocket = null;
    base.Dispose(disposing);
  }
  public void AttachSocket(
    object socket) {
    // Runs the disconnect path synchronously before keeping the new socket as the detached one;
    // ActiveSocket stays null until SetSocket is called.
    SyncExtensions.WaitSync(ConnectInternalAsync(false, false));
    ActiveSocket = null;
    DetachedSocket = (Socket)socket;
  }
  public void SetSocket(
    object socket) {
    ActiveSocket = (Socket)socket;
  }
  public object GetSocket() {
    return ActiveSocket;
  }
  public bool IsDisconnected() {
    return ActiveSocket == null;
  }
  public bool IsAutoReceiving() {
    return AutoReceive;
  }
  /// <summary>
  /// Turning auto-receive on restarts the main loop at once, so data already buffered is delivered.
  /// </summary>
  public async Task ApplyAutoReceiveAsync(
    bool enabled) {
    AutoReceive = enabled;
    if(enabled) {
      await RestartMainLoopAsync().ConfigureAwait(false);
    }
  }
  public bool GetPaused() {
    return paused;
  }
  public void SetPaused(
    bool value) {
    paused = value;
  }
  public bool GetSuspended() {
    return suspended;
  }
  public void SetSuspended(
    bool value) {
    suspended = value;
  }
  public bool GetAutoAdjust() {
    return autoAdjust;
  }
  /// <summary>
  /// This setter and the delimiter, buffer-size and read-ahead setters restart the main loop
  /// synchronously when auto-receive is on, so buffered data is cut up again under the new
  /// settings.
  /// </summary>
  public void SetAutoAdjust(
    bool value) {
    autoAdjust = value;
    if(AutoReceive) {
      SyncExtensions.WaitSync(RestartMainLoopAsync());
    }
  }
  public byte[] GetDelimiter() {
    return delimiter;
  }
  public void SetDelimiter(
    byte[] value) {
    delimiter = value;
    if(AutoReceive) {
      SyncExtensions.WaitSync(RestartMainLoopAsync());
    }
  }
  public int GetBufferSize() {
    return bufferSize;
  }
  public void SetBufferSize(
    int value) {
    // The ring only grows: a request for value bytes allocates value + 1 so the empty slot is
    // kept, and a smaller value leaves the array as it is and only lowers bufferSize.
    if(value >= ReceiveBuffer.Length) {
      ReceiveBuffer = new byte[value + 0x1];
    }
    bufferSize = value;
    if(AutoReceive) {
      SyncExtensions.WaitSync(RestartMainLoopAsync());
    }
  }
  public int GetMaxReadAhead() {
    return maxReadAhead;
  }
  public void SetMaxReadAhead(
    int value) {
    maxReadAhead = value;
    if(AutoReceive) {
      SyncExtensions.WaitSync(RestartMainLoopAsync());
    }
  }
  public bool GetReconnectRequested() {
    return ReconnectRequested;
  }
  /// <summary>
  /// Any pending reconnect is cleared whenever the request flag is set, whichever value is given.
  /// </summary>
  public void SetReconnectRequested(
    bool value) {
    ReconnectPending = false;
    ReconnectRequested = value;
  }
  public bool GetKeepAlive() {
    return KeepAliveEnabled;
  }
  public void SetKeepAlive(
    bool value) {
    KeepAliveEnabled = value;
  }
  public int GetLastReceivedLength() {
    return LastReceivedLength;
  }
  public long GetRateLimit() {
    return rateLimit;
  }
  public void SetRateLimit(
    long value) {
    rateLimit = value;
  }
  public bool GetNoDelay() {
    return NoDelay;
  }
  public void SetNoDelay(
    bool value) {
    NoDelay = value;
  }
  /// <summary>
  /// While a reader is active its extension table is fetched again; otherwise the table saved when
  /// the last reader was detached is returned.
  /// </summary>
  public Hashtable GetSavedState() {
    if(ActiveReader != null) {
      savedState = ActiveReader.GetExtensionsTable();
    }
    return savedState;
  }
  /// <summary>
  /// Sets the record options without restarting the main loop, unlike the individual setters.
  /// </summary>
  public void Reconfigure(
    byte[] newDelimiter,
    int newBufferSize,
    bool autoReceive) {
    delimiter = newDelimiter;
    bufferSize = newBufferSize;
    AutoReceive = autoReceive;
  }
  /// <summary>
  /// Puts caller-supplied bytes into the ring as if they had been received. Only the contiguous
  /// free space after WritePosition is filled, so the returned count can be smaller than length:
  /// with a 10-byte ring, ReadPosition 3 and WritePosition 7, a request for 5 bytes copies 3.
  /// </summary>
  public async Task<int> ReadAsync(
    byte[] buffer,
    int offset,
    int length) {
    int count = Math.Min(length, GetFreeSpace());
    Array.Copy(buffer, offset, ReceiveBuffer, WritePosition, count);
    Session.SendBytes(1, buffer, offset, count);
    WritePosition = WrapIndex(WritePosition, count);
    await StartMainLoopAsync().ConfigureAwait(false);
    return count;
  }
  public Task StartMainLoopAsync() {
    return RunMainLoopAsync(false);
  }
  public Task RestartMainLoopAsync() {
    return RunMainLoopAsync(true);
  }
  /// <summary>
  /// Refuses to connect while any socket is active, and waits for the connection to open only when
  /// the session has a nonzero Timeout.
  /// </summary>
  public Task ConnectAsync(
    bool connect) {
    if(connect && (ActiveSocket != null)) {
      if(ActiveSocket.Connected) {
        throw new MailException(
            AlreadyConnected,
            "Already connected. If you want to reconnect, close the"
                + " current connection first.");
      } else {
        throw new MailException(
            AlreadyConnecting,
            "Already connecting. If you want to reconnect, close the"
                + " current connection first.");
      }
    }
    return ConnectInternalAsync(connect, Session.Timeout != 0);
  }
  /// <summary>
  /// With connect true this opens the connection; with connect false it tears the current one down,
  /// waits until it is gone and reports any error.
  /// </summary>
  public async Task ConnectInternalAsync(
    bool connect,
    bool waitForConnection) {
    if(connect) {
      HoldsLock = false;
      connectMode = waitForConnection ? ModeNormal : ModeDelimited;
      SkipBlockingCheck = false;
      try {
        try {
          await OnOpenAsync().ConfigureAwait(false);
          if(connectMode == ModeNormal) {
            // Normal mode pumps the session until ShutdownState becomes StateOpen, failing as soon
            // as both the socket and the reader are gone, with the recorded socket error if there
            // is one.
            while(!IsReconnecting()) {
              if((ActiveSocket == null) && (ActiveReader == null)) {
                if(PendingError == null) {
                  throw new MailException(
                      RemoteDropped,
                      "Connection dropped by remote host.");
                }
                Session._Fce();
                throw PendingError;
              }
              await Session.StartAsync().ConfigureAwait(false);
            }
          }
        } catch(MailException ex) {
          // The check is taken before WaitForPendingOperations runs, since that teardown can
          // change the state. A connection that was already draining with unread data reports its
          // pending error before the exception is rethrown.
          bool notify = (ShutdownState == StateDraining) && HasUnreadData();
          await WaitForPendingOperations().ConfigureAwait(false);
          if(notify) {
            await NotifyErrorAsync(PendingError).ConfigureAwait(false);
          }
          throw ex;
        }
      } finally {
        if(HoldsLock) {
          HoldsLock = false;
          ReceiveGate.Release();
        }
      }
      return;
    }
    // Nothing to tear down when no socket is active or the connection is already closed.
    if((ActiveSocket == null) || (ShutdownState == StateClosed)) {
      return;
    }
    int generation = Generation;
    Interlocked.Increment(ref ActiveOperations);
    try {
      MailException error = PendingError;
      await WaitForGenerationAsync(generation).ConfigureAwait(false);
      // An error that appeared while waiting is reported only if it is not 995 or 10052 to 10054,
      // the same abort and reset codes that HandleSocketResultAsync leaves out; in every case
      // PendingError ends up cleared.
      if((error == null) && (PendingError != null)) {
        int code = PendingError.GetErrorCode();
        if((code == 995) || ((code >= 10052) && (code <= 10054))) {
          PendingError = null;
        } else {
          error = PendingError;
        }
        PendingError = null;
      }
      // The error is reported only if no newer connection has started while waiting.
      if(generation == Generation) {
        await NotifyErrorAsync(error).ConfigureAwait(false);
      }
      // Polls in 1 ms waits until the socket is released or a new generation begins.
      while((ActiveSocket != null) && (generation == Generation)) {
        await WaitForReplyAsync(1).ConfigureAwait(false);
      }
    } finally {
      Interlocked.Decrement(ref ActiveOperations);
    }
  }
  public Task SendAsync(
    byte[] data) {
    return SendBytesAsync(data, 0x0, data.Length);
  }
  public async Task SendBytesAsync(
    byte[] data,
    int offset,
    int length) {
    if(ActiveSocket == null) {
      throw new MailException(
          NotConnectedAction,
          "Action impossible while not connected.");
    }
    await SendCoreAsync(data, offset, length, 1, BlockingMode).ConfigureAwait(false);
  }
  public Task SendTrackedAsync(
    byte[] data,
    int offset,
    int length,
    int flags) {
    return SendCoreAsync(data, offset, length, flags, true);
  }
  /// <summary>
  /// Sends through the active reader if there is one, or otherwise through the subclass's
  /// OnReceiveAsync, after an optional check that the socket can accept data.
  /// </summary>
  public async Task SendCoreAsync(
    byte[] data,
    int offset,
    int length,
    int flags,
    bool blocking) {
    LastReceivedLength = 0;
    // In non-blocking mode a zero-timeout Poll for write is made, and a poll that throws counts as
    // not writable. Failure resets the session and throws WouldBlock. SkipBlockingCheck skips this
    // check for one call only, since it is cleared right after.
    if(!SkipBlockingCheck && !blocking) {
      bool writable = false;
      try {
        Socket socket = ActiveSocket;
        writable = (socket != null) && socket.Poll(0, SelectMode.SelectWrite);
      } catch(Exception) {
      }
      if(!writable) {
        ResetSession();
        OnBlockingFailed();
        throw new MailException(WouldBlock, "Operation would block.");
      }
    }
    SkipBlockingCheck = false;
    Session.SendBytes(0, data, offset, length);
    ITlsConnection reader = ActiveReader;
    if(reader != null) {
      // In blocking mode a WouldBlock socket error from the reader is retried after pumping the
      // session once; in non-blocking mode, or for any other socket error, the exception
      // propagates.
      for(; ; ) {
        bool wouldBlock = false;
        try {
          await reader.WriteFragmentAsync(data, offset, length, flags).ConfigureAwait(false);
        } catch(SocketException ex) {
          if(!blocking || (ex.SocketErrorCode != SocketError.WouldBlock)) {
            throw;
          }
          wouldBlock = true;
        }
        if(!wouldBlock) {
          break;
        }
        await Session.StartAsync().ConfigureAwait(false);
      }
    } else {
      await OnReceiveAsync(data, offset, length, flags, blocking).ConfigureAwait(false);
    }
  }
  /// <summary>
  /// Copies count bytes starting at ReadPosition, in two pieces when they wrap. With a 10-byte
  /// ring, ReadPosition 8 and count 4, bytes 8 and 9 are copied first, then bytes 0 and 1.
  /// </summary>
  protected void CopyFromRing(
    byte[] target,
    int count) {
    if(WritePosition <= ReadPosition) {
      if(ReadPosition + count <= ReceiveBuffer.Length) {
        Array.Copy(ReceiveBuffer, ReadPosition, target, 0x0, count);
      } else {
        int firstPart = ReceiveBuffer.Length - ReadPosition;
        Array.Copy(ReceiveBuffer, ReadPosition, target, 0x0, firstPart);
        int secondPart = count - firstPart;
        Array.Copy(ReceiveBuffer, 0x0, target, firstPart, secondPart);
      }
    } else {
      Array.Copy(ReceiveBuffer, ReadPosition, target, 0x0, count);
    }
  }
  /// <summary>
  /// Searches from ScanPosition for the delimiter and returns the bytes before it, leaving
  /// ScanPosition just past the match and found set. With ReadPosition 0, data abXY and delimiter
  /// XY, the match is at 2, position ends at 4, and the length is 4 - 0 - 2 = 2 (ab).
  /// </summary>
  protected byte[] ReadUntilSequence(
    byte[] sequence,
    ref bool found) {
    int next = ScanPosition;
    int step = 0;
    int sequenceLength = sequence.Length;
    byte[] result = null;
    int limit = GetBufferSize();
    if(GetMaxReadAhead() > 0x0) {
      limit = Math.Min(GetMaxReadAhead(), limit);
    }
    // The first pass uses step 0 so the byte at ScanPosition is checked itself; the loop ends,
    // returning null, when fewer bytes than the delimiter length remain from the next position to
    // WritePosition.
    while((next = TryAdvance(ScanPosition, step, sequenceLength)) != -1) {
      ScanPosition = next;
      // When the scanned span reaches the limit (the buffer size, or the max read-ahead if
      // smaller) with no match, the first limit bytes are returned as an incomplete record and
      // found stays false.
      if((limit > 0x0) && (WrapIndex(ScanPosition, -ReadPosition) == limit)) {
        result = ExternalBuffer ?? new byte[limit];
        if(ExternalBuffer != null) {
          Session.sessionTimeout = limit;
        }
        CopyFromRing(result, limit);
        break;
      }
      int position = ScanPosition;
      int matched;
      for(matched = 0x0;
             (matched < sequenceLength) && (ReceiveBuffer[position] == sequence[matched]);
             position = WrapIndex(position, 0x1),
             ++matched) {
      }
      if(matched == sequenceLength) {
        int length = WrapIndex(position, -ReadPosition) - sequenceLength;
        result = ExternalBuffer ?? new byte[length];
        if(ExternalBuffer != null) {
          Session.sessionTimeout = length;
        }
        CopyFromRing(result, length);
        ScanPosition = position;
        found = true;
        break;
      }
      step = 1;
    }
    return result;
  }
  /// <summary>
  /// Returns the wrapped position + step, or -1 when fewer than required bytes lie between that
  /// position and WritePosition.
  /// </summary>
  protected int TryAdvance(
    int position,
    int step,
    int required) {
    int next = WrapIndex(position, step);
    if(WrapIndex(WritePosition, -next) < required) {
      return -0x1;
    } else {
      return next;
    }
  }
  /// <summary>
  /// Wraps only once, so |delta| must be smaller than the buffer length. With a 10-byte ring, (8,
  /// 5) gives 3 and (2, -5) gives 7; WrapIndex(WritePosition, -ReadPosition) is the number of
  /// unread bytes.
  /// </summary>
  protected int WrapIndex(
    int position,
    int delta) {
    int result = position + delta;
    if(result < 0) {
      result += ReceiveBuffer.Length;
    } else if(result >= ReceiveBuffer.Length) {
      result -= ReceiveBuffer.Length;
    }
    return result;
  }
  /// <summary>
  /// Returns the bytes before the first CR or LF at or after ScanPosition, without the terminator,
  /// or null if none has arrived. With ReadPosition 0 and data ab CR LF, the CR is at 2,
  /// ScanPosition becomes 3, and the length is 3 - 0 - 1 = 2. The LF is skipped later by the main
  /// loop through lastLineTerminator.
  /// </summary>
  protected byte[] ReadLine() {
    int next = ScanPosition;
    int step = 0;
    byte[] line = null;
    while((next = TryAdvance(ScanPosition, step, 1)) != -0x1) {
      step = 1;
      ScanPosition = next;
      int value = ReceiveBuffer[ScanPosition];
      if((value == 0xa) || (value == 0xd)) {
        ScanPosition = WrapIndex(ScanPosition, 0x1);
        int length = WrapIndex(ScanPosition, -ReadPosition) - 0x1;
        line = ExternalBuffer ?? new byte[length];
        if(ExternalBuffer != null) {
          Session.sessionTimeout = length;
        }
        CopyFromRing(line, length);
        lastLineTerminator = value;
        break;
      }
    }
    return line;
  }
  /// <summary>
  /// Returns exactly limit bytes once that many are buffered. With fewer, all unread bytes are
  /// returned when no delimiter is set, and null when one is set, so the delimiter search can keep
  /// waiting.
  /// </summary>
  protected byte[] ReadAvailable() {
    byte[] result;
    int limit = GetBufferSize();
    if(GetMaxReadAhead() > 0x0) {
      limit = Math.Min(GetMaxReadAhead(), limit);
    }
    if(WrapIndex(WritePosition, -ReadPosition) >= limit) {
      result = ExternalBuffer ?? new byte[limit];
      if(ExternalBuffer != null) {
        Session.sessionTimeout = limit;
      }
      CopyFromRing(result, limit);
      ScanPosition = WrapIndex(ReadPosition, limit);
      return result;
    } else if(delimiter.Length == 0) {
      int available = WrapIndex(WritePosition, -ReadPosition);
      result = ExternalBuffer ?? new byte[available];
      if(ExternalBuffer != null) {
        Session.sessionTimeout = available;
      }
      CopyFromRing(result, available);
      ScanPosition = WritePosition;
      return result;
    } else {
      return null;
    }
  }
  /// <summary>
  /// Returns the contiguous free run after WritePosition, not all free space. With a 10-byte ring:
  /// ReadPosition 3 and WritePosition 7 give 3; ReadPosition 0 and WritePosition 7 give 2, because
  /// the last slot must stay empty; WritePosition 2 and ReadPosition 5 give 2.
  /// </summary>
  protected int GetFreeSpace() {
    int free;
    if(WritePosition >= ReadPosition) {
      free = ReceiveBuffer.Length - WritePosition;
      if(ReadPosition == 0) {
        --free;
      }
    } else {
      free = ReadPosition - WritePosition - 0x1;
    }
    return free;
  }
  public bool HasUnreadData() {
    return ReadPosition != WritePosition;
  }
  protected bool IsReconnecting() {
    return ShutdownState == StateOpen;
  }
  protected Task WaitForPendingOperations() {
    return WaitForGenerationAsync(Generation);
  }
  /// <summary>
  /// Does nothing if the given generation has already passed. Otherwise it lets an active reader
  /// finish its handshake read (unless the connection is closed or draining), keeps its extension
  /// table, clears all reader state and calls OnReconnectAsync.
  /// </summary>
  protected async Task WaitForGenerationAsync(
    int generation) {
    if(generation != Generation) {
      return;
    }
    ITlsConnection reader;
    if((reader = ActiveReader) != null) {
      if((ShutdownState != StateClosed) && (ShutdownState != StateDraining)) {
        await reader.ReadHandshakeAsync().ConfigureAwait(false);
      }
      // The await above can let a newer connection begin, so the generation is checked again
      // before any shared state is cleared.
      if(generation != Generation) {
        return;
      }
      savedState = reader.GetExtensionsTable();
      ActiveReader = null;
      ReadOverflowBuffer = null;
      SkipReadTail = HasPendingRead = false;
    }
    await OnReconnectAsync(generation).ConfigureAwait(false);
  }
  protected async Task ShutdownAsync() {
    if(connectMode == ModeNormal) {
      ScheduleWaitRelease();
    }
    Session.OnTimeoutUpdated(0);
    await OnErrorAsync(null).ConfigureAwait(false);
    if(ActiveSocket != null) {
      await FlushSessionAsync().ConfigureAwait(false);
    }
  }
  protected async Task HandleErrorAsync(
    MailException error) {
    // The session's OnError hook runs only in normal mode, and only when the session's _1TB is
    // null.
    if((connectMode == ModeNormal) && (Session._1TB == null)) {
      Session.OnError(error);
    }
    await OnErrorAsync(error).ConfigureAwait(false);
    await NetworkHelpers.YieldAsync(_pMe).ConfigureAwait(false);
  }
  /// <summary>
  /// Pumps the session until the measured byte rate drops to the limit or below; with no limit
  /// (rate -1) it returns at once.
  /// </summary>
  protected async Task MonitorRateAsync() {
    long rate = GetCurrentRate();
    if(rate < 0L) {
      return;
    }
    while(rate > rateLimit) {
      await Session.StartAsync().ConfigureAwait(false);
      rate = GetCurrentRate();
    }
  }
  /// <summary>
  /// Appends count received bytes to the ring, or hands them to the active reader, then restarts
  /// the main loop. A zero count marks the remote end as closed by moving the connection to
  /// StateDraining.
  /// </summary>
  protected async Task ProcessReceiveResultAsync(
    int count,
    Socket socket) {
    if(socket != ActiveSocket) {
      return;
    }
    try {
      ITlsConnection reader;
      if(count > 0x0) {
        TotalBytesRead += count;
        if((reader = ActiveReader) != null) {
          // Bytes that arrive before the reader has read anything are taken from the ring at
          // ReadPosition; later bytes come from ReadOverflowBuffer. Either way count is zeroed so
          // the ring does not advance.
          if(HasPendingRead) {
            await reader.WriteAsync(ReceiveBuffer, ReadPosition, count).ConfigureAwait(false);
            HasPendingRead = false;
          } else {
            byte[] overflow = ReadOverflowBuffer;
            if(overflow != null) {
              await reader.WriteAsync(overflow, 0x0, count).ConfigureAwait(false);
            }
          }
          count = 0x0;
        }
        // After ResetReader, the next receive detaches the reader for good and copies any bytes
        // left in the overflow buffer into the ring at WritePosition.
        if(SkipReadTail) {
          if(ReadOverflowBuffer != null) {
            Array.Copy(ReadOverflowBuffer, 0x0, ReceiveBuffer, WritePosition, count);
          } else {
            count = 0x0;
          }
          SkipReadTail = false;
          ActiveReader = null;
          ReadOverflowBuffer = null;
        }
        if(ActiveReader == null) {
          Session.SendBytes(1, ReceiveBuffer, WritePosition, count);
        }
        WritePosition = WrapIndex(WritePosition, count);
        ReadingActive = true;
      } else {
        if(ShutdownState != StateClosed) {
          ShutdownState = StateDraining;
        }
      }
      await RestartMainLoopAsync().ConfigureAwait(false);
    } catch(Exception ex) {
      if(socket == ActiveSocket) {
        _szI(ex);
      }
    }
  }
  /// <summary>
  /// Main dispatch loop: cuts records out of the ring and delivers them until no full record
  /// remains, auto-receive is off or the socket changes. Afterwards it finishes a pending
  /// reconnect, a draining teardown, or starts data handling once the connection is open.
  /// </summary>
  private async Task RunMainLoopAsync(
    bool restart) {
    int serial = CurrentSerial;
    CurrentSerialLocal.Value = serial;
    if(restart && (ShutdownState == StateClosed)) {
      return;
    }
    // The IsReading flag is tested and set under SendGate so a second caller returns at once
    // instead of running a concurrent loop; that caller still wakes any waiter.
    await SendGate.WaitAsync(Session._NRH()).ConfigureAwait(false);
    if(IsReading) {
      SendGate.Release();
      ScheduleWaitRelease();
      return;
    }
    IsReading = true;
    SendGate.Release();
    try {
      Socket socket = ActiveSocket;
      while(socket == ActiveSocket) {
        if(lastLineTerminator != -1) {
          if(!HasUnreadData()) {
            break;
          }
          // The LF that follows a CR already used as a line end is skipped. TryAdvance with
          // required 0 never returns -1, so this simply moves ReadPosition and ScanPosition one
          // byte forward.
          if((lastLineTerminator == 13) && (ReceiveBuffer[ScanPosition] == 10)) {
            ReadPosition = ScanPosition = TryAdvance(ScanPosition, 1, 0);
          }
          lastLineTerminator = -1;
        }
        if(!AutoReceive) {
          break;
        }
        if(HasUnreadData()) {
          byte[] data;
          // The order is: line mode when auto-adjust is on, then the delimiter search, then raw
          // chunks. ReadPosition moves to ScanPosition only once a record has been returned.
          if(GetAutoAdjust() && ((data = ReadLine()) != null)) {
            ReadPosition = ScanPosition;
            Session.OnTimeoutUpdated(data == ExternalBuffer ? Session.sessionTimeout : data.Length);
            await OnDataReceivedAsync(data, true).ConfigureAwait(false);
            continue;
          }
          if(delimiter.Length != 0) {
            bool found = false;
            if((data = ReadUntilSequence(delimiter, ref found)) != null) {
              ReadPosition = ScanPosition;
              Session.OnTimeoutUpdated(data == ExternalBuffer ? Session.sessionTimeout : data.Length);
              await OnDataReceivedAsync(data, found).ConfigureAwait(false);
              continue;
            }
          }
          if((data = ReadAvailable()) != null) {
            ReadPosition = ScanPosition;
            Session.OnTimeoutUpdated(data == ExternalBuffer ? Session.sessionTimeout : data.Length);
            await OnDataReceivedAsync(data, false).ConfigureAwait(false);
            continue;
          }
        }
        // A restarted loop on a draining connection discards any remaining partial record.
        if(restart && (ShutdownState == StateDraining)) {
          ReadPosition = ScanPosition = WritePosition;
        }
        break;
      }
    } finally {
      IsReading = false;
      if(ReconnectRequested && ReconnectPending && !HasUnreadData()) {
        ReconnectPending = false;
        if(serial == Generation) {
          await ConnectInternalAsync(false, false).ConfigureAwait(false);
        }
      }
    }
    // Once a draining connection has delivered all its data, the current generation is torn down
    // and its pending error is reported, then cleared.
    if((serial == Generation) && restart && (ShutdownState == StateDraining) && !HasUnreadData()) {
      int generation = serial;
      Interlocked.Increment(ref ActiveOperations);
      try {
        await WaitForGenerationAsync(generation).ConfigureAwait(false);
        if(generation == Generation) {
          await NotifyErrorAsync(PendingError).ConfigureAwait(false);
        }
        PendingError = null;
      } finally {
        Interlocked.Decrement(ref ActiveOperations);
      }
    }
    if((serial == Generation) && restart && (ShutdownState == StateOpen)) {
      await OnDataStartAsync().ConfigureAwait(false);
      ScheduleWaitRelease();
    }
  }
  /// <summary>
  /// Returns bytes per second over the current window, -1 when no limit is set, and 0 when no time
  /// has passed yet. For example, 5000 bytes after 2500 ms gives 5000 / 2.5 = 2000. The window
  /// restarts after RateWindowMs.
  /// </summary>
  private long GetCurrentRate() {
    long now = Clock._Ech();
    if(now - RateSampleStart > RateWindowMs) {
      RateSampleStart = rateWindowStart = now;
      BytesInWindow = 0L;
    }
    if(rateLimit <= 0L) {
      return -1L;
    }
    if(now - rateWindowStart <= 0L) {
      return 0L;
    }
    if(BytesInWindow < 0L) {
      BytesInWindow = 0L;
    }
    return (long)(BytesInWindow / ((now - rateWindowStart) / 1000d));
  }
  /// <summary>
  /// The base versions of CanReconnect, OnOpenAsync, OnCloseAsync, OnDataStartAsync and
  /// OnReceiveAsync throw NotSupportedException, so a subclass must override any of them its
  /// connection uses.
  /// </summary>
  protected virtual bool CanReconnect() {
    throw new NotSupportedException();
  }
  protected virtual Task OnOpenAsync() {
    throw new NotSupportedException();
  }
  protected virtual Task OnCloseAsync() {
    throw new NotSupportedException();
  }
  protected virtual Task OnReconnectAsync(
    int generation) {
    return OnCloseAsync();
  }
  protected virtual void OnBlockingFailed() {
  }
  public virtual Task OnDataStartAsync() {
    throw new NotSupportedException();
  }
  public virtual Task OnReceiveAsync(
    byte[] data,
    int offset,
    int length,
    int flags,
    bool blocking) {
    throw new NotSupportedException();
  }
  public async virtual Task OnErrorAsync(
    MailException error) {
    await Session.HandleErrorAsync(error).ConfigureAwait(false);
  }
  public async virtual Task NotifyErrorAsync(
    MailException error) {
    if(Session != null) {
      await Session.FailAsync(error).ConfigureAwait(false);
    }
  }
  public async virtual Task OnDataReceivedAsync(
    byte[] data,
    bool complete) {
    await Session.ReceiveDataAsync(StringUtil._cQH(data), complete).ConfigureAwait(false);
  }
  public virtual void OnCleanup(
    MailException error) {}
  public virtual Task FlushSessionAsync() {
    return Session.ShutdownAsync3();
  }
  public virtual void ResetSession() {
    Session.ClearRenegotiation();
  }
  public virtual Task WriteOutboundAsync(
    int length,
    byte[] data) {
    return Session.ReceiveReplyAsync(length, data);
  }
  /// <summary>
  /// Same as ReadAsync, except that it restarts the main loop (which returns at once on a closed
  /// connection) instead of starting it.
  /// </summary>
  public async Task<int> ReadBufferedAsync(
    byte[] buffer,
    int offset,
    int length) {
    int count = Math.Min(length, GetFreeSpace());
    Array.Copy(buffer, offset, ReceiveBuffer, WritePosition, count);
    Session.SendBytes(1, buffer, offset, count);
    WritePosition = WrapIndex(WritePosition, count);
    await RestartMainLoopAsync().ConfigureAwait(false);
    return count;
  }
  public async Task ReadFromSocketAsync(
    byte[] data,
    int offset,
    int length,
    int flags,
    int receivedLength) {
    await OnReceiveAsync(data, offset, length, flags, true).ConfigureAwait(false);
    LastReceivedLength = receivedLength;
  }
  /// <summary>
  /// The returned task is not awaited, so this returns before the write completes.
  /// </summary>
  public void SendPending(
    byte[] data) {
    WriteOutboundAsync(LastReceivedLength, data);
  }
  public async Task OnEarlyCloseAsync(
    MailException error) {
  }
  public async Task OnNoOpAsync() {
  }
  /// <summary>
  /// Detaches the reader at once but keeps its extension table. SkipReadTail makes the next receive
  /// copy any leftover overflow bytes into the ring. With closing and delayed use set, the
  /// connection is moved to draining.
  /// </summary>
  public void ResetReader(
    bool closing) {
    SkipReadTail = true;
    HasPendingRead = false;
    if(ActiveReader != null) {
      savedState = ActiveReader.GetExtensionsTable();
    }
    ActiveReader = null;
    if(closing && useDelayed) {
      ShutdownState = StateDraining;
    }
  }
  public Task StopSessionAsync() {
    return Session.StartAsync();
  }
  public ITlsConnection GetActiveReader() {
    return ActiveReader;
  }
  public void SetUseDelayed(
    bool value) {
    useDelayed = value;
  }
  public bool GetUseDelayed() {
    return useDelayed;
  }
  public void SetStopWhenIdle(
    bool value) {
    stopWhenIdle = value;
  }
  public bool GetStopWhenIdle() {
    return stopWhenIdle;
  }
  /// <summary>
  /// Makes the socket blocking and installs the reader with a 20480-byte overflow buffer. Bytes go
  /// straight from the ring to the reader only if nothing had been read when it was installed.
  /// Completing ReadyCompletion afterwards releases receive completions that were held back during
  /// the handshake.
  /// </summary>
  public async Task StartReaderAsync(
    ITlsConnection reader) {
    ActiveSocket.Blocking = true;
    ReadOverflowBuffer = new byte[20480];
    HasPendingRead = !ReadingActive;
    SkipReadTail = false;
    ActiveReader = reader;
    ITlsConnection handshake = reader;
    if((handshake != null) && (Session != null)) {
      handshake.SetParentContext(Session);
    }
    await ActiveReader.SendHandshakeMessageAsync(this).ConfigureAwait(false);
    TaskCompletionSource<int> ready;
    if((ready = ReadyCompletion) != null) {
      FlowSuppression.RunTask(delegate() {
        ready.TrySetResult(0);
      });
      ReadyCompletion = null;
    }
    if(ReadingActive) {
      IsReading = false;
      await OnDataStartAsync().ConfigureAwait(false);
    }
  }
  /// <summary>
  /// With stopWhenIdle the reader is allowed to finish its handshake read; otherwise it is detached
  /// at once. In both cases the session is pumped until no reader remains, and then the socket's
  /// blocking mode is restored.
  /// </summary>
  public async Task StopReaderAsync() {
    if(ActiveReader != null) {
      if(stopWhenIdle) {
        await ActiveReader.ReadHandshakeAsync().ConfigureAwait(false);
      } else {
        savedState = ActiveReader.GetExtensionsTable();
        ActiveReader = null;
        SkipReadTail = true;
        HasPendingRead = false;
      }
    }
    while(ActiveReader != null) {
      await Session.StartAsync().ConfigureAwait(false);
    }
    if(ActiveSocket != null) {
      ActiveSocket.Blocking = BlockingMode;
    }
  }
  public bool GetReadingActive() {
    return ReadingActive;
  }
  public void SetReadingActive(
    bool value) {
    ReadingActive = value;
  }
  private sealed class ReadWaiterHolder {
    public TaskCompletionSource<int> ReadWaiter;
  }
}
}
