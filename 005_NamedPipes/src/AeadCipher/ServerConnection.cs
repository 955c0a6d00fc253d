/*
 * One server-side end of the pipe, owned by a PipeServer2 and known by its connection id, which
 * tags each event it reports to the owner. The constructor copies the timeout, line settings, pipe
 * name, terminator and timeout handling from the owner, and allocates an unmanaged block of
 * OverlappedSize bytes that is freed on disposal. A static callback, registered as
 * PipeTransport.CompletionCallback, runs when an overlapped wait ends. It finds the connection
 * through a GCHandle to a SlotRecord, applies the owner's culture settings and processes the
 * overlapped result. Unless the wait timed out, it accepts the pipe and marks the connection
 * connected.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Transport.Streams;

namespace AeadCipher {
internal partial class ServerConnection : PipeTransport, ICloneable {

  private const uint ErrorIoPending = 997u;
  private const uint ErrorPipeNotConnected = 233u;
  private const uint UnlimitedInstances = 255u;

  private PipeServer2 mConnectionService;
  private string ConnectionId;

  static ServerConnection() {
    // The static constructor stores one shared callback for all connections; each call finds its
    // connection from the state argument.
    PipeTransport.CompletionCallback = new PipeTransport.PipeWaitCallback(OnPipeWaitCompleted);
  }

  private IntPtr mOverlapped = IntPtr.Zero;
  private IntPtr mOverlappedEvent = IntPtr.Zero;
  private IntPtr mWaitHandle = IntPtr.Zero;

  public ServerConnection(PipeServer2 connectionService, string connectionId) : base(null, new object()) {
    mConnectionService = connectionService;
    ConnectionId = connectionId;

    // initialize properties
    SetTimeout(connectionService.GetDefaultTimeout());
    SetMaxLineLength(connectionService.GetLineLength());
    SetLineMode(connectionService.IsDefaultSingleLineMode());
    SetPipeName(connectionService.GetPipeName());
    SetTerminator(connectionService.GetDefaultEOL());
    SetIgnoreTimeout(connectionService.IsIgnoreTimeout());
    SetChannelCount(1);
    // Freed only on the dispose path of OnInterruptRequest.
    mOverlapped = Marshal.AllocHGlobal(PipeTransport.OverlappedSize);
  }

  public override void OnInterruptRequest(bool disposing) {
    if (disposing && !IsDisposed) {
      // The block is freed only after the channel has been released and WaitRemaining has
      // returned.
      ReleaseChannel();
      WaitRemaining();
      Marshal.FreeHGlobal(mOverlapped);
      mOverlapped = IntPtr.Zero;
    }
    base.OnInterruptRequest(disposing);
  }

  // Fire Methods
  public void RaiseError(int errorCode, string description) {
    if (mConnectionService != null) {
      mConnectionService.FireError(ConnectionId, errorCode, description);
    }
  }

  public override void OnConnected() {
    if (mConnectionService != null) {
      mConnectionService.FireConnected(ConnectionId);
    }
  }

  public override void OnDataReceived(byte[] text, bool EOL) {
    if (mConnectionService != null) {
      mConnectionService.FireDataIn(ConnectionId, text, EOL);
    }
  }

  public override void OnDisconnected() {
    if (mConnectionService != null) {
      mConnectionService.FireDisconnected(ConnectionId);
    }
  }

  public override void OnTransferComplete() {
    if (mConnectionService != null) {
      mConnectionService.FireReadyToSend(ConnectionId);
    }
  }

  /******************************
   * Method Implementation *
   ******************************/

  public override void Disconnect() {
    ReleaseChannel();
  }

  public override void Interrupt() {
    ReleaseChannel();
    base.Interrupt();
  }

  public void SendStream(ChunkStream stream) {
    AttachStream(stream, mConnectionService.CloseStreamAfterTransfer);
  }

  public string GetConnectionId() {
    return ConnectionId;
  }

  protected internal override void OnReset() {
    ReleaseChannel();
  }

  private static void OnPipeWaitCompleted(IntPtr state, byte timedOut) {
    ServerConnection connection = null;
    try {
      // If state cannot be turned into a SlotRecord holding a connection, the connection stays
      // null and the callback does nothing.
      GCHandle gcHandle = GCHandle.FromIntPtr(state);
      SlotRecord slot = (SlotRecord)gcHandle.Target;
      if (slot != null) {
        connection = (ServerConnection)slot.Value;
      }
    } catch (Exception) {
      connection = null;
    }
    if (connection != null && connection.mConnectionService != null) {
      try {
        try {
          // Failures while applying the owner's culture names are ignored, and the overlapped
          // result is still processed.
          if (!BufferHelper.IsEmpty(connection.mConnectionService.GetThreadUICulture())) {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(connection.mConnectionService.GetThreadUICulture());
          }
          if (!BufferHelper.IsEmpty(connection.mConnectionService.GetThreadCulture())) {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(connection.mConnectionService.GetThreadCulture());
          }
        } catch {
        }
        lock (connection.SyncRoot) {
          connection.ProcessOverlappedResult();
        }
      } catch (ObjectDisposedException) {
      }
      // timedOut 0 means the wait finished in time; with IgnoreTimeout set, a timed-out wait also
      // goes on to accept the pipe.
      if (connection.IsIgnoreTimeout() || timedOut == 0) {
        try {
          lock (connection.SyncRoot) {
            PipeTransport.SetEvent(connection.mOverlappedEvent);
            connection.AcceptPipe();
            // If AcceptPipe leaves no pipe handle, the connection is not marked connected;
            // MarkConnected itself runs outside the lock.
            if (connection.PipeHandle == IntPtr.Zero) {
              return;
            }
          }
          connection.MarkConnected();
        } catch (ObjectDisposedException) {
        }
      }
    }
  }

  public object Clone() {
    // Cloning always throws ErrorUnsupported.
    throw new ServiceException(ErrorUnsupported, "Clone is not supported by Connection.");
  }
}

}
