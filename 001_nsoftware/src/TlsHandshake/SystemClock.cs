using System;
using System.Runtime.InteropServices;

namespace TlsHandshake {
	// Absent system-clock setter of the async NetClock engine, written from its caller: sets the local
	// time through kernel32 (Windows only; the caller checks LicenseChecker.IsEnabled first).
	internal static class SystemClock {
		[StructLayout(LayoutKind.Sequential)]
		private struct SYSTEMTIME {
			public ushort Year, Month, DayOfWeek, Day, Hour, Minute, Second, Milliseconds;
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool SetLocalTime(ref SYSTEMTIME time);

		public static void SetTime(DateTime t) {
			SYSTEMTIME st = new SYSTEMTIME { Year = (ushort)t.Year, Month = (ushort)t.Month, DayOfWeek = (ushort)t.DayOfWeek, Day = (ushort)t.Day, Hour = (ushort)t.Hour, Minute = (ushort)t.Minute, Second = (ushort)t.Second, Milliseconds = (ushort)t.Millisecond };
			if (!SetLocalTime(ref st)) throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
		}
	}
}
