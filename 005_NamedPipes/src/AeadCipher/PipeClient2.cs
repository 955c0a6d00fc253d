/*
 * Connects to an existing named pipe as a client, passes transport callbacks on to the container
 * when it implements IErrorNotifier, and offers a blocking ReadResponse that collects one line.
 * ConnectPipe checks that the pipe exists, opens it for overlapped I/O with access chosen by
 * ReadMode, and stores the handle as both the pipe handle and channel 0 before marking the object
 * connected. DeliverChunk feeds ReadResponse: it appends chunks to a line buffer only while
 * mResponse is null, and a chunk flagged EOL fills mResponse, which ends the waiting loop.
 * Disconnect and Interrupt call WaitRemaining and FlushAllChannels, then OnReset, which closes the
 * handle and raises the disconnected event.
 */
using System;
using Transport.Streams;

namespace AeadCipher {
internal class PipeClient2 : PipeTransport, IErrorNotifier {

  /// <summary>
  /// Stays null when the container does not implement IErrorNotifier; then every Fire and On method
  /// here does nothing.
  /// </summary>
  private IErrorNotifier mEvent;

  /// <summary>
  /// Holds "" outside ReadResponse and null while a response is awaited; DeliverChunk buffers data
  /// only in the null state.
  /// </summary>
  private string mResponse = "";
  private LineBuffer mResponseBuffer = new LineBuffer();

  /*******************
   * Public methods *
   ******************/

  //Constructor
  public PipeClient2(object container, object tObject) : base(container, tObject) {
    if (!PlatformSupport.IsSupported()) {
      throw new Exception("The PipeClient component is not available on this operating system.");
    }
    if (container is IErrorNotifier) {
      mEvent = (IErrorNotifier)container;
    }

    // initialize properties
    SetTimeout(60);
    SetChannelCount(1);
  }

  public void SetSingleLineMode(bool active) {
    // Turning single-line mode on also turns reading off first; turning it off leaves reading as
    // it was.
    if (active) {
      SetReadingEnabled(false);
    }
    SetLineMode(active);
  }

  public override void OnInterruptRequest(bool disposing) {
    if (disposing && !IsDisposed) {
      CloseChannel();
    }
    base.OnInterruptRequest(disposing);
  }

  /**************************
   * Pipeclient event calls *
   **************************/

  public void FireError(int errorCode, string description) {
    if (mEvent != null) {
      mEvent.FireError(errorCode, description);
    }
  }

  // handle connection setup/accept completion
  public override void OnConnected() {
    if (mEvent != null) {
      mEvent.FireConnected();
    }
  }

  /// <summary>
  /// Each explicit interface member calls the matching overridable On method, so callers holding
  /// this object as IErrorNotifier reach the container by the same path.
  /// </summary>
  void IErrorNotifier.FireConnected() {
    OnConnected();
  }

  // collect a pending response, then hand the data on
  public override void DeliverChunk(int channel, byte[] text, bool EOL) {
    // Every chunk still reaches OnDataReceived, buffered or not; for example, chunks "ab" and then
    // "c" with EOL set mResponse to "abc", clear the buffer and stop reading.
    if (IsConnected() && mResponse == null) {
      mResponseBuffer.Append(text);
      if (EOL) {
        mResponse = mResponseBuffer.GetText();
        mResponseBuffer.Clear();
        SetReadingEnabled(false);
      }
    }
    OnDataReceived(text, EOL);
  }

  // handle data reception
  public override void OnDataReceived(byte[] text, bool EOL) {
    if (mEvent != null) {
      mEvent.FireDataIn(text, EOL);
    }
  }

  void IErrorNotifier.FireDataIn(byte[] text, bool EOL) {
    OnDataReceived(text, EOL);
  }

  // handle connection breakdown
  public override void OnDisconnected() {
    if (mEvent != null) {
      mEvent.FireDisconnected();
    }
  }

  void IErrorNotifier.FireDisconnected() {
    OnDisconnected();
  }

  public override void OnTransferComplete() {
    if (mEvent != null) {
      mEvent.FireReadyToSend();
    }
  }

  void IErrorNotifier.FireReadyToSend() {
    OnTransferComplete();
  }

  /******************************
   * Method Implementation *
   ******************************/

  // connect
  public void ConnectPipe() {
    if (IsConnected()) {
      throw new ServiceException(ErrorAlreadyConnected, "Named pipe is already connected.");
    }
    string name = GetFullPipePath();
    // If no pipe instance is found, ErrorPipeNotFound is thrown with the system error code.
    if (!PipeTransport.WaitNamedPipe(name, 0u)) {
      throw CreateError(ErrorPipeNotFound, "Named pipe does not exist", PipeTransport.GetLastError());
    }
    PipeTransport.FileAccessRights access = PipeTransport.FileAccessRights.GenericRead | PipeTransport.FileAccessRights.GenericWrite;
    // ReadMode 1 opens the pipe write-only and 2 read-only; any other value, including 0, opens it
    // read-write.
    if (ReadMode == 1) {
      access = PipeTransport.FileAccessRights.GenericWrite;
    } else if (ReadMode == 2) {
      access = PipeTransport.FileAccessRights.GenericRead;
    }
    IntPtr ptr = PipeTransport.CreateFile(name, access, PipeTransport.FileShareMode.None,
      IntPtr.Zero, PipeTransport.CreationDisposition.OpenExisting, PipeTransport.FileAttributeFlags.Overlapped, IntPtr.Zero);
    // Both a zero handle and -1 (the invalid-handle value) count as failure.
    if (ptr == IntPtr.Zero || ptr.ToInt64() == -1L) {
      throw CreateError(ErrorConnectFailed, "Failed to connect to the named pipe", PipeTransport.GetLastError());
    }

    // The same handle is the control handle and the single data channel set up by
    // SetChannelCount(1).
    PipeHandle = ptr;
    ChannelHandles[0] = ptr;

    MarkConnected();
  }

  // disconnect
  public override void Disconnect() {
    WaitRemaining();
    FlushAllChannels();
    WaitRemaining();
    OnReset();
  }

  public override void Interrupt() {
    WaitRemaining();
    FlushAllChannels();
    WaitRemaining();
    OnReset();
    // Runs the same steps as Disconnect, then also the base Interrupt.
    base.Interrupt();
  }

  public void SetReceiveStream(ChunkStream stream) {
    OutputStream = stream;
    WaitRemaining();
  }

  public void SetSendStream(ChunkStream stream) {
    AttachStream(stream, CloseStreamAfterTransfer);
  }

  // wait for incoming data
  public string ReadResponse() {
    if (!IsConnected()) {
      throw new ServiceException(ErrorNotConnected, "Action impossible while not connected.");
    }

    // clear response and start async wait
    mResponse = null;
    mResponseBuffer.Clear();
    SetReadingEnabled(true);

    // wait indefinitely for the response
    while (mResponse == null) {
      // if the connection somehow closes while we are waiting
      // raise an exception
      if (!IsConnected()) {
        // A failure recorded by the transport in PendingException is thrown in place of the
        // generic closed error.
        throw PendingException == null ? new ServiceException(ErrorConnectionClosed, "Connection closed.") : PendingException;
      }
      // There is no timeout; the loop ends only when a line arrives or the connection drops.
      WaitRemaining();
    }

    return mResponse;
  }

  // write
  public void SendText(string text) {
    SendBytes(BufferHelper.ToBytes(text, GetEncoding()));
  }

  // write
  public void SendBytes2(byte[] dataBytes) {
    SendBytes(dataBytes);
  }

  // write
  public void SendBuffer(byte[] dataBytes, int offset, int count) {
    SendRange(dataBytes, offset, count);
  }

  // handle disconnects
  protected internal override void OnReset() {
    // The handle is closed and Connected cleared under SyncRoot; the disconnected event is raised
    // after the lock is released.
    lock (SyncRoot) {
      CloseChannel();
      Connected = false;
    }
    OnDisconnected();
  }

  /*****************************
   * Protected members & hooks *
   *****************************/

  // close channel resources
  private void CloseChannel() {
    lock (SyncRoot) {
      PipeTransport.CloseHandle(PipeHandle);
      PipeHandle = IntPtr.Zero;
      ChannelHandles[0] = IntPtr.Zero;
    }
  }

  // get sets
  protected internal override string ApplySetting(PropertyReader setting) {
    // A get returns the current value as text and a set returns ""; PipeDirection sets ReadMode,
    // which ConnectPipe reads, so it must be set before connecting.
    if (setting.Matches("MaxLineLength")) {
      if (setting.IsGet()) {
        return GetMaxLineLength().ToString();
      }
      SetMaxLineLength(setting.GetInt());
      return "";
    }
    if (setting.Matches("PipeDirection")) {
      if (setting.IsGet()) {
        return ReadMode.ToString();
      }
      ReadMode = setting.GetInt();
      return "";
    }
    return base.ApplySetting(setting);
  }

}

}
