// Stands in for the process side of kernel32 CreateProcess/GetExitCodeProcess under Mono: the native
// stand-in (kernel32.c) calls it, so the runtime itself starts the child on the given std handles and
// Process.GetProcessById(...).Exited and ExitCode work for it as they do on Windows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace Kernel32Native {
  public static class ProcessStarter {
    private static readonly Dictionary<int, Process> started = new Dictionary<int, Process>();

    // Runs commandLine under /bin/sh with the three descriptors as stdin/stdout/stderr; returns the pid.
    public static int Start(string commandLine, string directory, IntPtr stdin, IntPtr stdout, IntPtr stderr) {
      ProcessStartInfo psi = new ProcessStartInfo("/bin/sh", "-c '" + commandLine.Replace("'", "'\\''") + "'") { UseShellExecute = false };
      if (directory != null) psi.WorkingDirectory = directory;
      Type infoType = typeof(Process).GetNestedType("ProcInfo", BindingFlags.NonPublic);
      object[] args = { psi, stdin, stdout, stderr, Activator.CreateInstance(infoType) };
      if (!(bool)typeof(Process).GetMethod("CreateProcess_internal", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args)) return -1;
      int pid = (int)infoType.GetField("pid").GetValue(args[4]);
      lock (started) started[pid] = Process.GetProcessById(pid);
      return pid;
    }

    // 259 (STILL_ACTIVE) while the process runs.
    public static int ExitCode(int pid) {
      Process p;
      lock (started) p = started[pid];
      return p.HasExited ? p.ExitCode : 259;
    }
  }
}
