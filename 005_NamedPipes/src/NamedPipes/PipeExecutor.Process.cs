using System;

namespace NamedPipes {
	partial class PipeExecutor {
		public bool IsProcessRunning() {
			uint code;
			return _processInfo.ProcessHandle != IntPtr.Zero && GetExitCodeProcess(_processInfo.ProcessHandle, out code) && code == _stillActive;
		}

		// Closes the process handle and the child ends of the three pipes.
		private void CloseChildHandles() {
			lock (SyncRoot) {
				IntPtr[] handles = { _processInfo.ProcessHandle, _processInfo.ThreadHandle, _stdinRead, _stdoutWrite, _stderrWrite };
				foreach (IntPtr h in handles) {
					if (h != IntPtr.Zero) {
						CloseHandle(h);
					}
				}
				_processInfo.ProcessHandle = IntPtr.Zero;
				_processInfo.ThreadHandle = IntPtr.Zero;
				_stdinRead = _stdoutWrite = _stderrWrite = IntPtr.Zero;
			}
		}
	}
}
