using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace nsoftware.Sys.Internal.Public {
/// <summary>
/// The macOS CoreFoundation calls TcpClientControl makes (absent here; declarations as the calls
/// need them): whether CoreFoundation is there, and the system proxy for a URL's scheme from
/// CFNetworkCopySystemProxySettings.
/// </summary>
internal sealed class CFLib
{
	private const string CoreFoundation = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
	private const string CFNetwork = "/System/Library/Frameworks/CFNetwork.framework/CFNetwork";
	private const uint Utf8Encoding = 0x08000100;
	private const int NumberIntType = 9;

	public static bool IsCFAvailable()
	{
		return Environment.OSVersion.Platform == PlatformID.Unix && File.Exists(CoreFoundation);
	}

	/// <summary>
	/// The proxy of the URL's scheme (https, http or socks) when it is enabled; host and port are
	/// left as they are otherwise.
	/// </summary>
	public static void GetMacProxy(string url, ref string proxyHost, ref int proxyPort)
	{
		string prefix;
		if (url.StartsWith("https:", StringComparison.OrdinalIgnoreCase)) prefix = "HTTPS";
		else if (url.StartsWith("http:", StringComparison.OrdinalIgnoreCase)) prefix = "HTTP";
		else if (url.StartsWith("socks:", StringComparison.OrdinalIgnoreCase)) prefix = "SOCKS";
		else return;
		IntPtr settings = CFNetworkCopySystemProxySettings();
		if (settings == IntPtr.Zero) return;
		try {
			if (GetInt(settings, prefix + "Enable") != 1) return;
			string host = GetString(settings, prefix + "Proxy");
			int port = GetInt(settings, prefix + "Port");
			if (host != null && host.Length > 0 && port > 0) {
				proxyHost = host;
				proxyPort = port;
			}
		} finally {
			CFRelease(settings);
		}
	}

	private static IntPtr GetValue(IntPtr dictionary, string key)
	{
		IntPtr cfKey = CFStringCreateWithCString(IntPtr.Zero, key, Utf8Encoding);
		try {
			return CFDictionaryGetValue(dictionary, cfKey);
		} finally {
			CFRelease(cfKey);
		}
	}

	private static int GetInt(IntPtr dictionary, string key)
	{
		IntPtr number = GetValue(dictionary, key);
		int value = 0;
		if (number == IntPtr.Zero || !CFNumberGetValue(number, NumberIntType, ref value)) return -1;
		return value;
	}

	private static string GetString(IntPtr dictionary, string key)
	{
		IntPtr text = GetValue(dictionary, key);
		if (text == IntPtr.Zero) return null;
		StringBuilder buffer = new StringBuilder(1024);
		return CFStringGetCString(text, buffer, buffer.Capacity, Utf8Encoding) ? buffer.ToString() : null;
	}

	[DllImport(CFNetwork)]
	private static extern IntPtr CFNetworkCopySystemProxySettings();

	[DllImport(CoreFoundation)]
	private static extern IntPtr CFDictionaryGetValue(IntPtr dictionary, IntPtr key);

	[DllImport(CoreFoundation)]
	private static extern IntPtr CFStringCreateWithCString(IntPtr allocator, string text, uint encoding);

	[DllImport(CoreFoundation)]
	[return: MarshalAs(UnmanagedType.I1)]
	private static extern bool CFStringGetCString(IntPtr text, StringBuilder buffer, int bufferSize, uint encoding);

	[DllImport(CoreFoundation)]
	[return: MarshalAs(UnmanagedType.I1)]
	private static extern bool CFNumberGetValue(IntPtr number, int type, ref int value);

	[DllImport(CoreFoundation)]
	private static extern void CFRelease(IntPtr handle);
}
}
