using System;
using System.Runtime.InteropServices;

namespace AeadCipher {
	// The channel half of PipeTransport: overlapped reads, waits and handle release.
	internal partial class PipeTransport {
		protected void FreeWriteBuffer() {
			lock (SyncRoot) {
				if (WriteBuffer != IntPtr.Zero) {
					Marshal.FreeHGlobal(WriteBuffer);
					WriteBuffer = IntPtr.Zero;
				}
			}
		}
		protected internal void UnregisterWriteWait() {
			lock (SyncRoot) {
				if (WaitRegistration != IntPtr.Zero) {
					UnregisterWait(WaitRegistration);
					WaitRegistration = IntPtr.Zero;
				}
			}
		}
		protected internal void UnregisterReadWait(int channel) {
			lock (SyncRoot) {
				if (WaitHandles != null && WaitHandles[channel] != IntPtr.Zero) {
					UnregisterWait(WaitHandles[channel]);
					WaitHandles[channel] = IntPtr.Zero;
				}
			}
		}
		// Drops bytes of the channel that were read but not yet handled.
		protected void CancelRead(int channel) {
			lock (SyncRoot) {
				BytesRead[channel] = 0u;
				ReadPositions[channel] = 0;
			}
		}
		/// <summary>
		/// Starts one overlapped read on the channel and registers a one-shot wait on its event;
		/// OnReadSignaled then completes it through CompleteRead. A read that fails at once signals
		/// the event, so CompleteRead sees the error.
		/// </summary>
		protected void BeginRead(int channel) {
			lock (SyncRoot) {
				if (ChannelHandles[channel] == IntPtr.Zero || WaitHandles[channel] != IntPtr.Zero) {
					return;
				}
				int size = (InBufferSize == 0 ? DefaultInBufferSize : InBufferSize);
				if (ReadBuffers[channel] == null || ReadBuffers[channel].Length != size) {
					ReadBuffers[channel] = new byte[size];
					if (ReadPointers[channel] != IntPtr.Zero) {
						Marshal.FreeHGlobal(ReadPointers[channel]);
					}
					ReadPointers[channel] = Marshal.AllocHGlobal(size);
				}
				InitOverlapped(ref OverlappedBuffers[channel], EventHandles[channel]);
				uint read;
				if (!ReadFile(ChannelHandles[channel], ReadPointers[channel], (uint)size, out read, OverlappedBuffers[channel])) {
					if (GetLastError() != ErrorIoPending) {
						SetEvent(EventHandles[channel]);
					}
				}
				uint timeout = (TimeoutValue > 0 ? (uint)(TimeoutValue * TimeoutUnit) : InfiniteWait);
				if (!RegisterWaitForSingleObject(out WaitHandles[channel], EventHandles[channel], ReadCallback, (IntPtr)GcHandles[channel], timeout, WaitExecuteOnce)) {
					throw CreateError(ErrorWaitRegister, "Error invoking function RegisterWaitForSingleObject", GetLastError());
				}
			}
		}
		protected void CloseChannel(int channel) {
			lock (SyncRoot) {
				if (ChannelHandles[channel] != IntPtr.Zero && ChannelHandles[channel] != PipeHandle) {
					CloseHandle(ChannelHandles[channel]);
				}
				ChannelHandles[channel] = IntPtr.Zero;
				if (EventHandles[channel] != IntPtr.Zero) {
					CloseHandle(EventHandles[channel]);
					EventHandles[channel] = IntPtr.Zero;
				}
				if (ReadPointers[channel] != IntPtr.Zero) {
					Marshal.FreeHGlobal(ReadPointers[channel]);
					ReadPointers[channel] = IntPtr.Zero;
				}
			}
		}
		protected void ClosePipe() {
			lock (SyncRoot) {
				if (PipeHandle != IntPtr.Zero) {
					CloseHandle(PipeHandle);
					PipeHandle = IntPtr.Zero;
				}
				if (EventHandle != IntPtr.Zero) {
					CloseHandle(EventHandle);
					EventHandle = IntPtr.Zero;
				}
			}
		}
	}
}
