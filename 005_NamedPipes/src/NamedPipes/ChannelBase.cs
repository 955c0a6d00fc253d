using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace NamedPipes {
  // Root of the async pipe engines: lock object, disposal, pending error, timeout, charset, thread
  // culture, cancellation of the current call, the waits the engines poll with and the Config chain.
  internal class ChannelBase {
    protected internal const int ErrorNotSupported = 426;
    // GENERIC_WRITE, the client end's access of an inbound pipe
    protected internal const int GenericWrite = 0x40000000;

    protected internal object SyncRoot;
    protected internal bool Disposed;
    // error recorded for the waiting call to throw
    protected internal MailException PendingError;
    // the timeout (Timeout property) and its unit in milliseconds
    protected internal int TimeoutValue;
    protected internal int TimeoutMultiplier = 1000;
    // options of a listening server: whether a pipe instance is armed, and the connection limit (0: none)
    protected internal ListenOptions ListenSettings = new ListenOptions();
    private long startTicks;
    private CancellationToken cancellationToken = CancellationToken.None;
    private string charset = "";
    private string culture = "";
    private string uiCulture = "";

    internal ChannelBase(object syncRoot) {
      SyncRoot = syncRoot ?? new object();
    }

    protected internal object SyncLock { get { return SyncRoot; } }
    protected internal bool IsDisposed { get { return Disposed; } }
    protected internal bool AlreadyDisposed { get { return Disposed; } }

    public object GetSyncRoot() { return SyncRoot; }
    public void SetSyncRoot(object a) { SyncRoot = a; }
    public void SetProductName(string a) { }
    public void SetBuildNumber(string a) { }
    public void SetProduct(string a) { SetProductName(a); }
    public void SetBuild(string a) { SetBuildNumber(a); }

    public int GetTimeout() { return TimeoutValue; }
    public void SetTimeout(int a) { TimeoutValue = a; }
    public void SetTimeoutValue(int a) { SetTimeout(a); }

    public string GetCharset() { return charset; }
    public string GetCodePage() { return charset; }
    public string GetTextCharset() { return charset; }
    protected internal Encoding TextEncoder { get { return StringHelper.GetEncoding(charset); } }
    public string GetCulture() { return culture; }
    public string GetUICulture() { return uiCulture; }
    public string GetCultureName() { return culture; }
    public string GetUICultureName() { return uiCulture; }

    // length of a string, 0 for null
    public int LengthOf(string a) { return a == null ? 0 : a.Length; }

    public void SetCancellationToken(CancellationToken a) { cancellationToken = a; }
    // records an error (e.g. from an event handler) for the waiting call to throw
    public void ReportError(MailException e) { PendingError = e; }

    // restarts the timeout of an operation and drops an old error
    internal void RestartTimeout() {
      lock (SyncRoot) {
        startTicks = TimeoutValue == 0 ? 0L : DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        PendingError = null;
      }
    }

    // Throws the recorded error once, or the cancellation of the current call.
    private void ThrowPending() {
      MailException e = PendingError;
      if (e != null) {
        PendingError = null;
        throw e;
      }
      if (cancellationToken.IsCancellationRequested) {
        throw new TaskCanceledException();
      }
    }

    // One slice of a wait (at most 20 ms); a negative wait means the deadline has passed.
    internal virtual async Task WaitAsync(int timeout) {
      if (timeout < 0) {
        throw new MailException(201, "Timeout.");
      }
      ThrowPending();
      if (timeout > 0) {
        await Task.Delay(timeout > 20 ? 20 : timeout);
      }
      ThrowPending();
    }

    public Task DoEventsAsync() { return WaitAsync(50); }

    // Waits toward the deadline of the running operation (100 ms slices when none runs).
    public Task WaitRemainingAsync() {
      long now = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
      return WaitAsync(startTicks == 0L ? 100 : (int)(startTicks + (long)TimeoutValue * TimeoutMultiplier - now));
    }

    // Interrupt: a waiting call ends with error 114.
    private Task InterruptAsync() {
      lock (SyncRoot) {
        PendingError = new MailException(114, "Interrupted.");
      }
      return Task.CompletedTask;
    }
    public virtual Task DisconnectAsync() { return InterruptAsync(); }
    public virtual Task CloseAsync() { return InterruptAsync(); }
    public virtual Task RunAsync() { return InterruptAsync(); }

    // Setup hooks of a listening server; the pipe server keeps no state for them.
    internal void _ApA(string setting) { }
    internal void _EtA() { }
    internal void _ZtA() { }

    public async Task<string> ConfigAsync(string setting) {
      PipeCommand r = new PipeCommand(setting);
      string result = await GetConfigAsync(r);
      if (result == null) {
        throw new MailException(ErrorNotSupported, "Unknown configuration setting: " + r.GetName() + ".");
      }
      return result;
    }

    // Each level answers the names it knows; null for the rest.
    protected internal virtual async Task<string> GetConfigAsync(PipeCommand a) {
      if (a.IsName("Charset")) {
        if (a.IsQuery()) return charset;
        charset = a.GetValue();
        return "";
      }
      if (a.IsName("ThreadCulture")) {
        if (a.IsQuery()) return culture;
        culture = a.GetValue();
        return "";
      }
      if (a.IsName("ThreadUICulture")) {
        if (a.IsQuery()) return uiCulture;
        uiCulture = a.GetValue();
        return "";
      }
      if (a.IsName("TimeoutInMilliseconds")) {
        if (a.IsQuery()) return (TimeoutMultiplier == 1).ToString();
        TimeoutMultiplier = a.GetBool() ? 1 : 1000;
        return "";
      }
      return null;
    }

    public void Dispose() { Dispose(true); }

    public virtual void Dispose(bool disposing) {
      if (disposing && !Disposed) {
        InterruptAsync();
        Disposed = true;
      }
    }
  }

  internal class ListenOptions {
    public bool ArmPipeInstance = true;
    public int MaxConnections;
  }

  // Setting the server queries once it listens. Its text is not in the code, so it stays unset and no
  // level of the Config chain answers the query.
  internal class _QW {
    internal class _3UB {
      internal static readonly string _xbB;
    }
  }
}
