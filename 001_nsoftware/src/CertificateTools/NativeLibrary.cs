using System;
using System.Runtime.InteropServices;

namespace CertificateTools {
	/// <summary>
	/// Absent loader of a native library by path (the PKCS#11 module), written from its caller:
	/// LoadLibrary/GetProcAddress/FreeLibrary on Windows, dlopen/dlsym/dlclose elsewhere.
	/// </summary>
	internal static class NativeLibrary {
		private const int RtldNow = 2;

		public static IntPtr Load(string fileName)
		{
			IntPtr handle;
			if (ByteConstants.IsWindows()) {
				handle = Kernel32.LoadLibrary(fileName);
			} else {
				try {
					handle = Dl.dlopen(fileName, RtldNow);
				} catch (DllNotFoundException) {
					// glibc 2.34 and later keep the dl calls in libc itself.
					handle = LibC.dlopen(fileName, RtldNow);
				}
			}
			if (handle == IntPtr.Zero) {
				throw new NativeException(202, "Cannot load library (" + fileName + ").");
			}
			return handle;
		}

		// IntPtr.Zero when the library has no such export.
		public static IntPtr GetExport(IntPtr handle, string name)
		{
			if (ByteConstants.IsWindows()) {
				return Kernel32.GetProcAddress(handle, name);
			}
			try {
				return Dl.dlsym(handle, name);
			} catch (DllNotFoundException) {
				return LibC.dlsym(handle, name);
			}
		}

		public static void Free(IntPtr handle)
		{
			if (handle == IntPtr.Zero) {
				return;
			}
			if (ByteConstants.IsWindows()) {
				Kernel32.FreeLibrary(handle);
				return;
			}
			try {
				Dl.dlclose(handle);
			} catch (DllNotFoundException) {
				LibC.dlclose(handle);
			}
		}

		private static class Kernel32 {
			[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
			internal static extern IntPtr LoadLibrary(string fileName);
			[DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
			internal static extern IntPtr GetProcAddress(IntPtr module, string name);
			[DllImport("kernel32.dll")]
			internal static extern bool FreeLibrary(IntPtr module);
		}

		private static class Dl {
			[DllImport("libdl.so.2")]
			internal static extern IntPtr dlopen(string fileName, int flags);
			[DllImport("libdl.so.2")]
			internal static extern IntPtr dlsym(IntPtr handle, string name);
			[DllImport("libdl.so.2")]
			internal static extern int dlclose(IntPtr handle);
		}

		private static class LibC {
			[DllImport("libc")]
			internal static extern IntPtr dlopen(string fileName, int flags);
			[DllImport("libc")]
			internal static extern IntPtr dlsym(IntPtr handle, string name);
			[DllImport("libc")]
			internal static extern int dlclose(IntPtr handle);
		}
	}
}
