using System;
using System.Runtime.InteropServices;

namespace NamedPipes {
	// The channel half of NamedPipeChannel: overlapped reads, waits and handle release.
	internal partial class NamedPipeChannel {
		/// <summary>
		/// Starts one overlapped read on the channel and registers a one-shot wait on its event;
		/// OnReadComplete then completes it through CompleteRead. A read that fails at once signals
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
					FreeReadBuffer(channel);
					ReadPointers[channel] = Marshal.AllocHGlobal(size);
				}
				InitOverlapped(ref OverlappedPtrs[channel], ReadEvents[channel]);
				uint read;
				if (!ReadFile(ChannelHandles[channel], ReadPointers[channel], (uint) size, out read, OverlappedPtrs[channel])) {
					if (GetLastError() != ErrorIoPending) {
						SetEvent(ReadEvents[channel]);
					}
				}
				if (!RegisterWaitForSingleObject(out WaitHandles[channel], ReadEvents[channel], ReadCallback, (IntPtr) StateHandles[channel], InfiniteTimeout, WaitFlagsDefault)) {
					throw CreateError(ErrorRegisterWait, "Error invoking function RegisterWaitForSingleObject", GetLastError());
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

		protected internal void UnregisterSendWait() {
			lock (SyncRoot) {
				if (WaitHandle != IntPtr.Zero) {
					UnregisterWait(WaitHandle);
					WaitHandle = IntPtr.Zero;
				}
			}
		}

		protected void FreeSendBuffer() {
			lock (SyncRoot) {
				if (BufferPointer != IntPtr.Zero) {
					Marshal.FreeHGlobal(BufferPointer);
					BufferPointer = IntPtr.Zero;
				}
			}
		}

		protected void FreeReadBuffer(int channel) {
			lock (SyncRoot) {
				if (ReadPointers[channel] != IntPtr.Zero) {
					Marshal.FreeHGlobal(ReadPointers[channel]);
					ReadPointers[channel] = IntPtr.Zero;
				}
			}
		}

		// Closes the channel's handle (unless it is the pipe handle itself) and its read event.
		protected void CloseChannel(int channel) {
			lock (SyncRoot) {
				if (ChannelHandles[channel] != IntPtr.Zero && ChannelHandles[channel] != PipeHandle) {
					CloseHandle(ChannelHandles[channel]);
				}
				ChannelHandles[channel] = IntPtr.Zero;
				if (ReadEvents[channel] != IntPtr.Zero) {
					CloseHandle(ReadEvents[channel]);
					ReadEvents[channel] = IntPtr.Zero;
				}
			}
		}

		protected void ClosePipeHandle() {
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
