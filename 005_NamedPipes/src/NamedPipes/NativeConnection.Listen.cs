using System;
using System.Threading.Tasks;
using Configuration;

namespace NamedPipes {
  // The listening half of NativeConnection: one pipe instance waiting for a client.
  internal partial class NativeConnection {
    private const uint PipeAccessDuplex = 3u;
    private const uint UnlimitedInstances = 255u;

    // Creates the pipe instance and waits for a client with an overlapped ConnectNamedPipe;
    // OnCompletion runs when one connects.
    public void Listen() {
      lock (SyncRoot) {
        PipeHandle = CreateNamedPipe(BuildPipePath(), PipeAccessDuplex | (uint)FileAttributes.Overlapped, NoFlags, UnlimitedInstances,
          (uint)GetOutBufferSize(), (uint)GetInBufferSize(), 0u, IntPtr.Zero);
        if (PipeHandle == IntPtr.Zero || PipeHandle.ToInt64() == -1L) {
          PipeHandle = IntPtr.Zero;
          throw CreateError(ErrorPipeConnect, "Failed to create named pipe", GetLastError());
        }
        ChannelHandles[0] = PipeHandle;
        eventHandle = CreateEvent(IntPtr.Zero, true, false, null);
        if (eventHandle == IntPtr.Zero) {
          throw CreateError(ErrorEventCreate, "Failed to create event", GetLastError());
        }
        InitOverlapped(ref overlappedBuffer, eventHandle);
        if (ConnectNamedPipe(PipeHandle, overlappedBuffer) == 0) {
          uint error = GetLastError();
          if (error == ErrorPipeConnected) {
            SetEvent(eventHandle);
          } else if (error != ErrorIoPending) {
            throw CreateError(ErrorPipeConnect, "Failed to listen on named pipe", error);
          }
        }
        if (!RegisterWaitForSingleObject(out spareHandle, eventHandle, CompletionCallback, (IntPtr)StateHandle, InfiniteTimeout, WaitFlagsDefault)) {
          throw CreateError(ErrorRegisterWait, "Error invoking function RegisterWaitForSingleObject", GetLastError());
        }
      }
    }

    // A failed connect closes the instance, so ResetState leaves PipeHandle zero.
    private void ProcessCompletion() {
      uint transferred;
      if (PipeHandle != IntPtr.Zero && !GetOverlappedResult(PipeHandle, overlappedBuffer, out transferred, false)) {
        uint error = GetLastError();
        if (error != ErrorPipeConnected) {
          CloseHandle(PipeHandle);
          PipeHandle = IntPtr.Zero;
          ChannelHandles[0] = IntPtr.Zero;
          RaiseError(ErrorPipeConnect, "Failed to accept connection, " + "Error code: " + error + ".");
        }
      }
    }

    // The connect wait is done: its registration and event are released.
    private void ResetState() {
      if (spareHandle != IntPtr.Zero) {
        UnregisterWait(spareHandle);
        spareHandle = IntPtr.Zero;
      }
      if (eventHandle != IntPtr.Zero) {
        CloseHandle(eventHandle);
        eventHandle = IntPtr.Zero;
      }
    }

    // Closes the instance once; true when a client was connected on it.
    private bool ReleasePipe() {
      lock (SyncRoot) {
        if (PipeHandle == IntPtr.Zero) {
          return false;
        }
        ResetState();
        UnregisterReadWait(0);
        DisconnectNamedPipe(PipeHandle);
        CloseHandle(PipeHandle);
        PipeHandle = IntPtr.Zero;
        ChannelHandles[0] = IntPtr.Zero;
        bool wasConnected = Connected;
        Connected = false;
        return wasConnected;
      }
    }

    // Stops the instance while it still waits for a client.
    public void StopListening() {
      ReleasePipe();
    }

    // Closes the instance, reports the disconnect of a connected client and leaves the server's table.
    public async Task ShutdownAsync() {
      if (PipeHandle == IntPtr.Zero) {
        return;
      }
      if (ReleasePipe()) {
        FlushLineBuffer(0);
        OnDisconnected();
      }
      await server.RemoveConnectionAsync(remoteAddress);
    }

    // Lets the waits of the closing connection run out.
    private Task StopAsync() {
      return WaitRemainingAsync();
    }
  }
}
