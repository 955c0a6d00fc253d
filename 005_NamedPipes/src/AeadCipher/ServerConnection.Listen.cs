using System;

namespace AeadCipher {
// The listening half of ServerConnection: one pipe instance waiting for a client.
internal partial class ServerConnection {
  private const uint PipeAccessDuplex = 3u;

  // Creates the pipe instance and waits for a client with an overlapped ConnectNamedPipe;
  // OnPipeWaitCompleted runs when one connects.
  public void Listen() {
    lock (SyncRoot) {
      PipeHandle = CreateNamedPipe(GetFullPipePath(), PipeAccessDuplex | (uint)FileAttributeFlags.Overlapped, FlagNone, UnlimitedInstances,
        (uint)GetOutBufferSize(), (uint)GetInBufferSize(), 0u, IntPtr.Zero);
      if (PipeHandle == IntPtr.Zero || PipeHandle.ToInt64() == -1L) {
        PipeHandle = IntPtr.Zero;
        throw CreateError(ErrorCode403, "Failed to create named pipe", GetLastError());
      }
      ChannelHandles[0] = PipeHandle;
      mOverlappedEvent = CreateEvent(IntPtr.Zero, true, false, null);
      if (mOverlappedEvent == IntPtr.Zero) {
        throw CreateError(ErrorEventCreate, "Failed to create event", GetLastError());
      }
      InitOverlapped(ref mOverlapped, mOverlappedEvent);
      if (ConnectNamedPipe(PipeHandle, mOverlapped) == 0) {
        uint error = GetLastError();
        if (error == ErrorPipeAlreadyConnected) {
          SetEvent(mOverlappedEvent);
        } else if (error != ErrorIoPending) {
          throw CreateError(ErrorCode403, "Failed to listen on named pipe", error);
        }
      }
      if (!RegisterWaitForSingleObject(out mWaitHandle, mOverlappedEvent, CompletionCallback, (IntPtr)SelfHandle, InfiniteWait, WaitExecuteOnce)) {
        throw CreateError(ErrorWaitRegister, "Error invoking function RegisterWaitForSingleObject", GetLastError());
      }
    }
  }

  // A failed connect closes the instance, so AcceptPipe leaves PipeHandle zero.
  private void ProcessOverlappedResult() {
    uint transferred;
    if (PipeHandle != IntPtr.Zero && !GetOverlappedResult(PipeHandle, mOverlapped, out transferred, false)) {
      uint error = GetLastError();
      if (error != ErrorPipeAlreadyConnected) {
        CloseHandle(PipeHandle);
        PipeHandle = IntPtr.Zero;
        ChannelHandles[0] = IntPtr.Zero;
        RaiseError(ErrorCode403, "Failed to accept connection, " + "Error code: " + error + ".");
      }
    }
  }

  // The connect wait is done: its registration and event are released.
  private void AcceptPipe() {
    if (mWaitHandle != IntPtr.Zero) {
      UnregisterWait(mWaitHandle);
      mWaitHandle = IntPtr.Zero;
    }
    if (mOverlappedEvent != IntPtr.Zero) {
      CloseHandle(mOverlappedEvent);
      mOverlappedEvent = IntPtr.Zero;
    }
  }

  // Closes the instance once, reports the disconnect of a connected client and leaves the table.
  private void ReleaseChannel() {
    bool wasConnected;
    lock (SyncRoot) {
      if (PipeHandle == IntPtr.Zero) {
        return;
      }
      AcceptPipe();
      UnregisterReadWait(0);
      DisconnectNamedPipe(PipeHandle);
      CloseHandle(PipeHandle);
      PipeHandle = IntPtr.Zero;
      ChannelHandles[0] = IntPtr.Zero;
      wasConnected = Connected;
      Connected = false;
    }
    if (wasConnected) {
      FlushChannel(0);
      OnDisconnected();
    }
    mConnectionService.RemoveConnection(ConnectionId);
  }
}
}
