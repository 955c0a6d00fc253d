using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace App.Transfers
{
  /// <summary>
  /// Switches the picker to another Windows account (LogonUser and impersonation, so that the
  /// user stores shown are that account's) and back. Windows only: elsewhere the logon call fails.
  /// </summary>
  class UserAccountManager
  {
    [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool LogonUser(string user, string domain, string password, int logonType, int logonProvider, out IntPtr token);

    [DllImport("kernel32.dll")]
    private static extern bool CloseHandle(IntPtr handle);

    private WindowsImpersonationContext context;

    /// <summary>Logs on as account ("domain\user" or "user") and impersonates it.</summary>
    public void LogOnAs(string account, string password)
    {
      RevertToSelf();
      int slash = account.IndexOf('\\');
      IntPtr token;
      if (!LogonUser(account.Substring(slash + 1), slash < 0 ? "." : account.Substring(0, slash), password, 2, 0, out token))
        throw new Win32Exception(Marshal.GetLastWin32Error());
      try {
        context = WindowsIdentity.Impersonate(token);
      }
      finally {
        CloseHandle(token);
      }
    }

    /// <summary>Returns to the process's own account.</summary>
    public void RevertToSelf()
    {
      if (context != null)
      {
        context.Undo();
        context = null;
      }
    }
  }
}
