/*
 * Represents one client connection on a named pipe server and forwards its events to the owning
 * server, tagged with the remote peer's address. A single static callback handles pipe I/O
 * completions for all connections: it recovers the connection from a handle pointer, applies the
 * server's cultures and processes the completion under the connection's lock. When the
 * completion's flag and the timeout setting allow it, the callback signals the event, resets state
 * and reconnects. The constructor allocates an unmanaged overlapped buffer, which Dispose frees.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Configuration;

namespace NamedPipes {
  internal partial class NativeConnection : NamedPipeChannel
    , ICloneable {
  #region Private Fields

    private const UInt32 ErrorIoPending = 997;
    private const UInt32 ErrorPipeNotConnected = 233;
    private const UInt32 ErrorEaListInconsistent = 255;
    private PipeServer2 server;
    private String remoteAddress;

    /// <summary>
    /// Registers OnCompletion once per process as the shared completion callback of
    /// NamedPipeChannel.
    /// </summary>
    static NativeConnection() {
      NamedPipeChannel.CompletionCallback = new WaitCompletionCallback(OnCompletion);
    }

  #endregion
  #region Public Methods

    /// <summary>
    /// Copies the owner's defaults (timeout, line length, line mode, pipe name, terminator) so each
    /// connection starts with the server's settings.
    /// </summary>
    public NativeConnection(PipeServer2 owner, String remotePeerAddress)
      : base(null, new Object()) {
      server = owner;
      remoteAddress = remotePeerAddress;

      this.SetTimeout(owner.GetDefaultTimeout());
      this.SetMaxLineLength(owner.GetDefaultMaxLineLength());
      this.SetLineMode(owner.IsDefaultSingleLineMode());
      this.SetPipeName(owner.GetPipeName());
      this.SetTerminator(owner.GetDefaultEOL());
      SetIgnoreTimeoutParam(owner.IsIgnoreTimeoutParam());
      SetChannelCount(1);
      overlappedBuffer = Marshal.AllocHGlobal(NamedPipeChannel.OverlappedSize);
    }

    /// <summary>
    /// Starts shutdown and stop as tracked tasks without awaiting them, then frees the overlapped
    /// buffer; the IsDisposed check keeps the buffer from being freed twice.
    /// </summary>
    public override void Dispose(bool disposing) {
      if (disposing && !IsDisposed) {
        TaskTracker.Track(ShutdownAsync());
        TaskTracker.Track(StopAsync());

        Marshal.FreeHGlobal(overlappedBuffer);
        overlappedBuffer = IntPtr.Zero;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// This and the event overrides below do nothing when there is no owning server.
    /// </summary>
    public void RaiseError(Int32 errorCode, String description) {
      if (server != null) {
        server.FireError(remoteAddress, errorCode, description);
      }
    }

    public override void OnConnected() {
      if (server != null) {
        server.FireConnected(remoteAddress);
      }
    }

    public override void OnDataReceived(byte[] buffer, bool addrinfo) {
      if (server != null) {
        server.FireDataIn(remoteAddress, buffer, addrinfo);
      }
    }

    public override void OnDisconnected() {
      if (server != null) {
        server.FireDisconnected(remoteAddress);
      }
    }

    public override void OnTransferComplete() {
      if (server != null) {
        server.FireReadyToSend(remoteAddress);
      }
    }

    public async override Task OnDisconnectingAsync() {
      await ShutdownAsync(); 
    }

    /// <summary>
    /// Shuts the connection down before the base close runs.
    /// </summary>
    public async override Task CloseAsync() {
      await ShutdownAsync();
      await BaseCloseAsync();
    }

    public async Task SendAsync(Packet rqst) {
      await AttachStreamAsync(rqst, server.CloseStreamAfterTransfer);
    }

    public String GetName() {
      return remoteAddress;
    }

    /// <summary>
    /// Starts the shutdown as a tracked task instead of awaiting it.
    /// </summary>
    protected internal override void OnDisconnected2() {
      TaskTracker.Track(ShutdownAsync());
    }

  #endregion
  #region Private Methods
  /// <summary>
  /// Any failure to recover the connection from the handle, including a null pointer, leaves
  /// connection null, so the completion is ignored.
  /// </summary>
  static private void OnCompletion(IntPtr tempConnection, byte Datagram) {
    NativeConnection connection = null;

    // tempConnection is generally a pointer to a GCHandle, but it can also be NULL

    try {
      GCHandle gch = (GCHandle)tempConnection;
      EntryLocator c = (EntryLocator)gch.Target;
      if (c != null)
        connection = (NativeConnection)(object)c.Source;
    }
    catch (Exception) {
      connection = null;
    }

    if ((connection != null) && (connection.server != null)) {
      try {
        // Culture errors are swallowed so that a bad culture name cannot stop the completion from
        // being processed.
        if (!StringHelper.IsNullOrEmpty(connection.server.GetUICultureName()))
          Thread.CurrentThread.CurrentUICulture = new CultureInfo(connection.server.GetUICultureName());
        if (!StringHelper.IsNullOrEmpty(connection.server.GetCultureName()))
          Thread.CurrentThread.CurrentCulture = new CultureInfo(connection.server.GetCultureName());
      }
      catch { }

      try {
        lock (connection.SyncRoot) {
          connection.ProcessCompletion();
        }
      }
      catch (ObjectDisposedException) {
        // clean up in progress
      }

      // Equivalent to IsIgnoreTimeoutParam() || Datagram == 0; for example, with the flag false
      // and Datagram 1 the reset is skipped, while Datagram 0 always resets.
      if (!(!connection.IsIgnoreTimeoutParam() && (Datagram != 0))) {
        try {
          lock (connection.SyncRoot) {
            NamedPipeChannel.SetEvent(connection.eventHandle);

            connection.ResetState();

            // A zero pipe handle means the pipe has been closed, so no reconnect is attempted.
            if (connection.PipeHandle == IntPtr.Zero)
              return;
          }

          // Reconnects outside the lock, after the state has been reset.
          connection.ConnectInternal();
        }
        catch (ObjectDisposedException) {
          // clean up in progress
        }
      }
    }
  }

    public object Clone() {
      throw new MailException(ErrorNotSupported, "Clone is not supported by Connection.");
    }

    /// <summary>
    /// Lets CloseAsync call the base implementation rather than its own override.
    /// </summary>
    [System.Diagnostics.DebuggerHiddenAttribute()]
    private Task BaseCloseAsync() {
      return base.CloseAsync();
    }

    private IntPtr overlappedBuffer = IntPtr.Zero;
    private IntPtr eventHandle = IntPtr.Zero;
    private IntPtr spareHandle = IntPtr.Zero;
  #endregion
  }
  }
