/*
 * Declares the WinHTTP interop used for proxy discovery. It covers the current user's proxy
 * settings, synchronous and asynchronous proxy lookup for a URL, and the structures those calls
 * exchange. The constants mirror WinHTTP access-type, auto-proxy, auto-detect and callback flag
 * values, while the ProxyMode values 0 to 4 belong to this class. initialized and lastProxy are
 * static, so every instance shares them.
 */
using System;
using System.Runtime.InteropServices;

namespace CertificateTools {
internal partial class WinHttpNative {
	private const uint AccessTypeDefaultProxy = 0u;
	private const uint AccessTypeNoProxy = 1u;
	private const uint AccessTypeNamedProxy = 3u;
	private const uint AccessTypeAutomaticProxy = 4u;
	private const uint AutoProxyAutoDetect = 1u;
	private const uint AutoProxyConfigUrl = 2u;
	private const uint AutoProxyHostKeepCase = 4u;
	private const uint AutoProxyHostLowercase = 8u;
	private const uint AutoProxyAllowAutoConfig = 256u;
	private const uint AutoProxyAllowStatic = 512u;
	private const uint AutoProxyAllowCm = 1024u;
	private const uint AutoProxyRunInProcess = 65536u;
	private const uint AutoProxyRunOutOfProcessOnly = 131072u;
	private const uint AutoProxyNoDirectAccess = 262144u;
	private const uint AutoProxyNoCacheClient = 524288u;
	private const uint AutoProxyNoCacheService = 1048576u;
	private const uint AutoDetectTypeDhcp = 1u;
	private const uint AutoDetectTypeDnsA = 2u;
	/// <summary>
	/// 2097152 is bit 21 and 16777216 is bit 24, so the two can be combined as notification flags
	/// for WinHttpSetStatusCallback.
	/// </summary>
	private const uint CallbackFlagRequestError = 2097152u;
	private const uint CallbackFlagGetProxyForUrlComplete = 16777216u;
	/// <summary>
	/// WinHttpCreateProxyResolver needs a session opened with this flag, since
	/// WinHttpGetProxyForUrlEx completes asynchronously.
	/// </summary>
	private const uint FlagAsync = 268435456u;
	private const int ProxyModeNone = 0;
	private const int ProxyModeNoProxy = 1;
	private const int ProxyModeNamedProxy = 2;
	private const int ProxyModeAutoDetect = 3;
	private const int ProxyModeAutoConfigUrl = 4;
	private static bool initialized = false;
	/// <summary>
	/// SetLastError on these imports lets the failure code be read with Marshal.GetLastWin32Error
	/// right after a call.
	/// </summary>
	[DllImport("winhttp.dll", EntryPoint = "WinHttpGetIEProxyConfigForCurrentUser", SetLastError = true)]
	private static extern bool WinHttpGetIEProxyConfigForCurrentUser(ref IeProxyConfig config);

	[DllImport("Winhttp.dll", EntryPoint = "WinHttpOpen", SetLastError = true)]
	private static extern IntPtr WinHttpOpen([MarshalAs(UnmanagedType.LPWStr)] string userAgent, uint accessType, [MarshalAs(UnmanagedType.LPWStr)] string proxyName, [MarshalAs(UnmanagedType.LPWStr)] string proxyBypass, uint flags);

	[DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyForUrl", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
	private static extern bool WinHttpGetProxyForUrl(IntPtr session, [MarshalAs(UnmanagedType.LPWStr)] string url, ref AutoProxyOptions options, out ProxyInfo proxyInfo);

	[DllImport("winhttp.dll", EntryPoint = "WinHttpCloseHandle", SetLastError = true)]
	private static extern bool WinHttpCloseHandle(IntPtr handle);

	[DllImport("winhttp.dll", EntryPoint = "WinHttpCreateProxyResolver", SetLastError = true)]
	private static extern uint WinHttpCreateProxyResolver(IntPtr session, ref IntPtr resolver);

	/// <summary>
	/// Returns a status at once. The proxy list is fetched later with WinHttpGetProxyResult, after
	/// the status callback reports completion, which CallbackFlagGetProxyForUrlComplete enables.
	/// </summary>
	[DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyForUrlEx", SetLastError = true)]
	private static extern uint WinHttpGetProxyForUrlEx(IntPtr resolver, [MarshalAs(UnmanagedType.LPWStr)] string url, ref AutoProxyOptions options, IntPtr context);

	[DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyResult", SetLastError = true)]
	private static extern uint WinHttpGetProxyResult(IntPtr resolver, out ProxyResult result);

	[DllImport("winhttp.dll", EntryPoint = "WinHttpSetStatusCallback", SetLastError = true)]
	private static extern IntPtr WinHttpSetStatusCallback(IntPtr handle, StatusCallback callback, uint notificationFlags, uint reserved);
	private static string lastProxy = "";
	/// <summary>
	/// A delegate passed to WinHttpSetStatusCallback must stay referenced for as long as WinHTTP
	/// may call it, or it can be garbage-collected.
	/// </summary>
	private delegate void StatusCallback(IntPtr handle, IntPtr context, uint internetStatus, IntPtr statusInformation, 
			uint statusInformationLength);

	/// <summary>
	/// Field order and types must match the native structure exactly, since it is marshalled by
	/// position. The strings are UTF-16.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	private struct IeProxyConfig {
		[MarshalAs(UnmanagedType.Bool)]
		public bool AutoDetect;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string AutoConfigUrl;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Proxy;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string ProxyBypass;
	} // IeProxyConfig

	[StructLayout(LayoutKind.Sequential)]
	private struct AutoProxyDetails {
		/// <summary>
		/// bool fields marshal as four-byte Win32 BOOL values by default, which matches the native
		/// layout.
		/// </summary>
		public bool UseAutoConfigUrl;
		public bool UseAutoDetect;
		public uint AutoDetectFlags;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string AutoConfigUrl;
		public uint Reserved;
	} // AutoProxyDetails

	/// <summary>
	/// Flags takes the AutoProxy constants and AutoDetectFlags takes the AutoDetectType ones. For
	/// example, AutoProxyAutoDetect with AutoDetectTypeDhcp | AutoDetectTypeDnsA, which is 3, asks
	/// for discovery through both DHCP and DNS.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	private struct AutoProxyOptions {
		public uint Flags;
		public uint AutoDetectFlags;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string AutoConfigUrl;
		public IntPtr Reserved1;
		public uint Reserved2;
		public bool AutoLogonIfChallenged;
	} // AutoProxyOptions

	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	private struct ProxyInfo {
		/// <summary>
		/// AccessType comes back as one of the AccessType constants, with Proxy and ProxyBypass as
		/// strings filled in by WinHTTP.
		/// </summary>
		public uint AccessType;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Proxy;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string ProxyBypass;
	} // ProxyInfo

	[StructLayout(LayoutKind.Sequential)]
	private struct ProxyResult {
		public uint ResultCode;
		public IntPtr ProxyHandle;
	} // ProxyResult
} // WinHttpNative
} // end of namespace CertificateTools
