using System;

namespace CertificateTools {
// The system proxy lookup ProxyConfiguration calls (Windows only): the current user's Internet settings,
// resolved for the URL through WinHTTP when they ask for auto-detection or an auto-config script. Returns
// the proxy ("" for a direct connection); the bypass list goes into the buffer.
internal partial class WinHttpNative {
	public static string _t5C(string url, TextBuffer bypass) {
		IeProxyConfig config = new IeProxyConfig();
		if (!WinHttpGetIEProxyConfigForCurrentUser(ref config)) {
			return "";
		}
		string proxy = config.Proxy ?? "";
		string proxyBypass = config.ProxyBypass ?? "";
		if (config.AutoDetect || !string.IsNullOrEmpty(config.AutoConfigUrl)) {
			IntPtr session = WinHttpOpen("", AccessTypeNoProxy, null, null, 0);
			if (session != IntPtr.Zero) {
				try {
					AutoProxyOptions options = new AutoProxyOptions();
					options.AutoLogonIfChallenged = true;
					if (!string.IsNullOrEmpty(config.AutoConfigUrl)) {
						options.Flags = AutoProxyConfigUrl;
						options.AutoConfigUrl = config.AutoConfigUrl;
					} else {
						options.Flags = AutoProxyAutoDetect;
						options.AutoDetectFlags = AutoDetectTypeDhcp | AutoDetectTypeDnsA;
					}
					ProxyInfo info;
					if (WinHttpGetProxyForUrl(session, url, ref options, out info)) {
						proxy = info.AccessType == AccessTypeNamedProxy ? (info.Proxy ?? "") : "";
						proxyBypass = info.ProxyBypass ?? "";
					}
				} finally {
					WinHttpCloseHandle(session);
				}
			}
		}
		if (bypass != null) {
			bypass.Append(proxyBypass);
		}
		lastProxy = proxy;
		return proxy;
	}
}
}
