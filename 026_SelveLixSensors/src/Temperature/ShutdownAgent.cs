using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// Shuts the computer down once an alarm has lasted the configured minutes, telling the
    /// shutdown notifier first. The shutdown is a Windows call (advapi32/user32).
    /// </summary>
    public class ShutdownAgent
    {
        private const int SE_PRIVILEGE_ENABLED = 2;
        private const int TOKEN_ADJUST_PRIVILEGES = 0x20;
        private const int TOKEN_QUERY = 0x8;
        private const int EWX_FORCE = 4;

        private readonly int _minutes;
        private readonly ShutdownNotifier _notifier;
        private bool _shuttingDown;

        public ShutdownAgent(int minutes, ShutdownNotifier notifier)
        {
            _minutes = minutes;
            _notifier = notifier;
        }

        public void Monitor_TemperatureRead(object sender, DeviceEventArgs ea)
        {
            TemperatureData data = (ea as TemperatureReadEventArgs).Data;

            if (_shuttingDown || !data.Alarm.On || data.Alarm.MinutesElapsed < _minutes) return;

            _shuttingDown = true;
            _notifier.Monitor_TemperatureNotify(this, new TemperatureNotificationEventArgs { Type = "ShuttingDown", Data = data });
            try
            {
                ExitWindows(RestartOptions.ShutDown, true);
            }
            catch (Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
        }

        private static void ExitWindows(RestartOptions how, bool force)
        {
            IntPtr token;
            TOKEN_PRIVILEGES privileges = new TOKEN_PRIVILEGES { PrivilegeCount = 1, Privileges = new LUID_AND_ATTRIBUTES { Attributes = SE_PRIVILEGE_ENABLED } };
            OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token);
            LookupPrivilegeValue(null, "SeShutdownPrivilege", out privileges.Privileges.pLuid);
            AdjustTokenPrivileges(token, false, ref privileges, 0, IntPtr.Zero, IntPtr.Zero);
            ExitWindowsEx((int)how | (force ? EWX_FORCE : 0), 0);
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TOKEN_PRIVILEGES
        {
            public int PrivilegeCount;
            public LUID_AND_ATTRIBUTES Privileges;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int OpenProcessToken(IntPtr processHandle, int desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int LookupPrivilegeValue(string systemName, string name, out LUID luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAll, ref TOKEN_PRIVILEGES newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int ExitWindowsEx(int flags, int reserved);
    }
}
