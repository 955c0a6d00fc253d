using System;
using System.Net;

namespace FtpClient {
	/// <summary>What a proxy lookup is for (the caller's request; no options are read from it).</summary>
	internal sealed class ProxyRequest {
	}

	/// <summary>The system proxy for a URL, as "host:port", or "" when the URL goes direct.</summary>
	internal static class ProxyResolver {
		public static string GetProxySettings(string url, ProxyRequest request) {
			Uri target = new Uri(url);
			IWebProxy proxy = WebRequest.GetSystemWebProxy();
			if (proxy.IsBypassed(target)) return "";
			Uri via = proxy.GetProxy(target);
			return via == target ? "" : via.Host + ":" + via.Port;
		}
	}
}
