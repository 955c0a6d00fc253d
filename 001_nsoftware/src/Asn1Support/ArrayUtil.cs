using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Asn1Support {
	// Absent runtime helper, written from its callers: array copies, clocks and stream readers.
	internal static class ArrayUtil {
		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		static readonly Stopwatch Ticks = Stopwatch.StartNew();

		public static void Copy(Array src, int srcOffset, Array dst, int dstOffset, int length) { Array.Copy(src, srcOffset, dst, dstOffset, length); }
		public static void ArrayCopy(Array src, int srcOffset, Array dst, int dstOffset, int length) { Array.Copy(src, srcOffset, dst, dstOffset, length); }
		public static void _V1e(Array src, int srcOffset, Array dst, int dstOffset, int length) { Array.Copy(src, srcOffset, dst, dstOffset, length); }

		// Wall clock, milliseconds since 1970-01-01 UTC.
		public static long CurrentTimeMillis() { return (long)(DateTime.UtcNow - Epoch).TotalMilliseconds; }
		public static long NowMillis() { return CurrentTimeMillis(); }
		public static long _Ykc() { return CurrentTimeMillis(); }
		// Monotonic milliseconds, for deadlines.
		public static long GetTickCount() { return Ticks.ElapsedMilliseconds; }

		public static StreamReader CreateStreamReader(Stream stream, Encoding encoding) { return new StreamReader(stream, encoding, false); }
	}
}
