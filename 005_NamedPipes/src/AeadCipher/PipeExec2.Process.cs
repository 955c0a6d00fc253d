using System;

namespace AeadCipher {
internal partial class PipeExec2 {
  public bool IsRunning() {
    uint code;
    return mProcessInfo.ProcessHandle != IntPtr.Zero && GetExitCodeProcess(mProcessInfo.ProcessHandle, out code) && code == StillActive;
  }

  // Closes the process handle and the child ends of the three pipes.
  private void CloseProcessHandles() {
    lock (SyncRoot) {
      IntPtr[] handles = { mProcessInfo.ProcessHandle, mProcessInfo.ThreadHandle, mStdinChild, mStdoutChild, mStderrChild };
      foreach (IntPtr h in handles) {
        if (h != IntPtr.Zero) {
          CloseHandle(h);
        }
      }
      mProcessInfo.ProcessHandle = IntPtr.Zero;
      mProcessInfo.ThreadHandle = IntPtr.Zero;
      mStdinChild = mStdoutChild = mStderrChild = IntPtr.Zero;
    }
  }
}
}
