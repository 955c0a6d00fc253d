/*
 * Wraps a client connection to an existing named pipe, opening it with a native file handle whose
 * read and write access follows ReadMode. Channel callbacks flow through the On* overrides to an
 * optional IErrorEvents sink taken from the constructor. ReadResponseAsync arms a line capture and
 * polls until NotifyDataReceived completes a line or the connection drops. Disconnecting waits on
 * WaitRemainingAsync both before and after ResetChannels, then closes the handle under SyncLock.
 */
using System;
using Metadata;
using Configuration;
using System.Threading.Tasks;

namespace NamedPipes
{
  internal class NamedPipeClient : NamedPipeChannel, IErrorEvents
  {
    /// <summary>
    /// Set only when the constructor's first argument implements IErrorEvents; while it stays null,
    /// every notification method does nothing.
    /// </summary>
    private IErrorEvents _eventSink;
    /// <summary>
    /// Null means a read is waiting for a line, and non-null holds the finished line. Starting as
    /// an empty string keeps incoming data from being buffered before any read begins.
    /// </summary>
    private string _pendingLine = "";
    private ByteBuilder _lineBuilder = new ByteBuilder();
    public NamedPipeClient(object a, object b) : base(a, b)
    {
      // Construction throws when PlatformCheck._KEb returns false.
      if (!PlatformCheck._KEb())
      {
        throw new Exception("The PipeClient component is not available on this operating system.");
      }
      if (a is IErrorEvents)
      {
        _eventSink = (IErrorEvents)a;
      }
      // One channel is configured, so ChannelHandles[0] is the only slot this class writes.
      SetTimeoutValue(60);
      SetChannelCount(1);
    }
    public void SetSingleLineMode(bool a)
    {
      // Turning line mode on also calls SetEnabled(false) before SetLineMode; turning it off
      // leaves the enabled state unchanged.
      if (a)
      {
        SetEnabled(false);
      }
      SetLineMode(a);
    }
    public override void Dispose(bool a)
    {
      // The handle is closed only when disposing and AlreadyDisposed is false.
      if (a && !AlreadyDisposed)
      {
        ClosePipeHandle();
      }
      base.Dispose(a);
    }
    public void FireError(int errorCode, string description)
    {
      if (_eventSink != null)
      {
        _eventSink.FireError(errorCode, description);
      }
    }
    public override void OnConnected()
    {
      if (_eventSink != null)
      {
        _eventSink.FireConnected();
      }
    }
    void IErrorEvents.FireConnected()
    {
      OnConnected();
    }
    public override void NotifyDataReceived(int a, byte[] b, bool c)
    {
      // Bytes are collected only while a read is pending. When c marks the end of a line, the
      // buffer becomes _pendingLine, which ends the ReadResponseAsync loop. Every chunk is passed
      // to OnDataReceived whether or not it was buffered.
      if (IsConnected() && _pendingLine == null)
      {
        _lineBuilder.SetOrAppend(b);
        if (c)
        {
          _pendingLine = _lineBuilder.ToDefaultString();
          _lineBuilder.ResetBuffer();
          SetEnabled(false);
        }
      }
      OnDataReceived(b, c);
    }
    public override void OnDataReceived(byte[] text, bool EOL)
    {
      if (_eventSink != null)
      {
        _eventSink.FireDataIn(text, EOL);
      }
    }
    void IErrorEvents.FireDataIn(byte[] text, bool EOL)
    {
      OnDataReceived(text, EOL);
    }
    public override void OnDisconnected()
    {
      if (_eventSink != null)
      {
        _eventSink.FireDisconnected();
      }
    }
    void IErrorEvents.FireDisconnected()
    {
      OnDisconnected();
    }
    public override void OnTransferComplete()
    {
      if (_eventSink != null)
      {
        _eventSink.FireReadyToSend();
      }
    }
    void IErrorEvents.FireReadyToSend()
    {
      OnTransferComplete();
    }
    public async Task ConnectAsync()
    {
      if (IsConnected())
      {
        throw new MailException(415, "Named pipe is already connected.");
      }
      string a = BuildPipePath();
      if (!NamedPipeChannel.WaitNamedPipe(a, 0u))
      {
        throw CreateError(414, "Named pipe does not exist", NamedPipeChannel.GetLastError());
      }
      NamedPipeChannel.NativeFileAccess b = NamedPipeChannel.NativeFileAccess.GenericRead | NamedPipeChannel.NativeFileAccess.GenericWrite;
      // ReadMode 1 opens the pipe write-only, 2 opens it read-only, and any other value opens it
      // for both.
      if (ReadMode == 1)
      {
        b = NamedPipeChannel.NativeFileAccess.GenericWrite;
      }
      else if (ReadMode == 2)
      {
        b = NamedPipeChannel.NativeFileAccess.GenericRead;
      }
      System.IntPtr c = NamedPipeChannel.CreateFile(a, b, NamedPipeChannel.PipeAccess.None, IntPtr.Zero, NamedPipeChannel.CreationDisposition.OpenExisting, NamedPipeChannel.FileAttributes.Overlapped, IntPtr.Zero);
      // A handle of -1 is the Win32 invalid-handle value, so both it and zero count as a failed
      // connection.
      if (c == IntPtr.Zero || c.ToInt64() == -1L)
      {
        throw CreateError(416, "Failed to connect to the named pipe", NamedPipeChannel.GetLastError());
      }
      // The handle is kept in both places, and ClosePipeHandle clears both together.
      PipeHandle = c;
      ChannelHandles[0] = c;
      ConnectInternal();
    }
    public override async Task OnDisconnectingAsync()
    {
      await WaitRemainingAsync();
      ResetChannels();
      await WaitRemainingAsync();
      // OnDisconnected2 closes the handle and clears Connected only after the pending work has
      // been awaited twice.
      OnDisconnected2();
    }
    public override async Task DisconnectAsync()
    {
      await WaitRemainingAsync();
      ResetChannels();
      await WaitRemainingAsync();
      OnDisconnected2();
      await base.DisconnectAsync();
    }
    public async Task SetReceiveStreamAsync(Packet a)
    {
      ReceiveSink = a;
      await WaitRemainingAsync();
    }
    public async Task SetSendStreamAsync(Packet a)
    {
      await AttachStreamAsync(a, CloseStreamAfterTransfer);
    }
    public async Task<string> ReadResponseAsync()
    {
      if (!IsConnected())
      {
        throw new MailException(417, "Action impossible while not connected.");
      }
      // The capture state is reset before SetEnabled(true) so that the next line to complete
      // becomes the result.
      _pendingLine = null;
      _lineBuilder.ResetBuffer();
      SetEnabled(true);
      // Polls until a full line arrives; if the connection drops, the stored PendingError is thrown when
      // set, otherwise error 405.
      while (_pendingLine == null)
      {
        if (!IsConnected())
        {
          if (PendingError == null)
          {
            throw new MailException(405, "Connection closed.");
          }
          else
          {
            throw PendingError;
          }
        }
        await WaitRemainingAsync();
      }
      return _pendingLine;
    }
    public async Task SendTextAsync(string a)
    {
      // The string is encoded with GetTextCharset before it is sent.
      await SendAsync(ByteHelper.EncodeText(a, GetTextCharset()));
    }
    public async Task SendBytesAsync(byte[] a)
    {
      await SendAsync(a);
    }
    public async Task SendBytesAsync(byte[] a, int b, int c)
    {
      await SendBufferAsync(a, b, c);
    }
    protected internal override void OnDisconnected2()
    {
      lock (SyncLock)
      {
        // The handle and the Connected flag change together under SyncLock, while OnDisconnected
        // is raised after the lock is released.
        ClosePipeHandle();
        Connected = false;
      }
      OnDisconnected();
    }
    private void ClosePipeHandle()
    {
      lock (SyncLock)
      {
        NamedPipeChannel.CloseHandle(PipeHandle);
        PipeHandle = IntPtr.Zero;
        ChannelHandles[0] = IntPtr.Zero;
      }
    }
    protected internal override async Task<string> GetConfigAsync(PipeCommand a)
    {
      int b;
      if (a.HasName("MaxLineLength"))
      {
        // With IsLookup true the value is returned as text; otherwise the new value from GetIntValue is
        // applied and an empty string returned.
        if (a.IsLookup())
        {
          b = GetMaxLineLength();
          // For example, a MaxLineLength lookup returns the current length as text, such as
          // "2048".
          return b.ToString() ?? "";
        }
        SetMaxLineLength(a.GetIntValue());
        return "";
      }
      if (a.HasName("PipeDirection"))
      {
        if (a.IsLookup())
        {
          return ReadMode.ToString() ?? "";
        }
        // ConnectAsync reads ReadMode only when it opens the pipe, so a new direction applies to
        // later connections.
        ReadMode = a.GetIntValue();
        return "";
      }
      // Names other than these two are passed to the base class.
      return await base.GetConfigAsync(a);
    }
  }
}
