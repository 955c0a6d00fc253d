using System;

namespace Common {
	// Absent clock of the asynchronous engines, written from its callers: milliseconds, as the
	// timeouts (seconds * 1000) are added to it.
	internal static class Clock {
		public static long GetTicks() { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond; }
		public static long GetTickCount() { return GetTicks(); }
		public static long _Ech() { return GetTicks(); }
		public static long NowMilliseconds() { return GetTicks(); }
		public static long CurrentMillis() { return GetTicks(); }
		public static long CurrentTicks() { return GetTicks(); }
		// Milliseconds since 1970 (UTC).
		public static long CurrentTimeMillis() { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds; }
	}
}
