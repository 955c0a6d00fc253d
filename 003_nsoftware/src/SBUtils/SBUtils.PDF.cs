// SBUtils' members the PDF document (Pdf/*) calls, absent from the unit's files: written from those callers.
namespace SBUtils
{
	public partial class __Global
	{
		public static T[] EmptyArray<T>() { return new T[0]; }

		public static double Max(double A, double B) { return A > B ? A : B; }

		public static double Min(double A, double B) { return A < B ? A : B; }

		public static bool IsWindowsOS() { return System.Environment.OSVersion.Platform == System.PlatformID.Win32NT; }

		public static bool IsMacOS() { return System.Environment.OSVersion.Platform == System.PlatformID.MacOSX || System.IO.Directory.Exists("/System/Library/CoreServices"); }
	}
}
