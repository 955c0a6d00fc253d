using System;
using System.Net;

namespace FtpClient {
	/// <summary>What a proxy lookup is for (the caller's request; no options are read from it).</summary>
	internal sealed partial class ProxyRequest {
		private System.Text.StringBuilder text = new System.Text.StringBuilder();

		public void T(string part) {
			text.Append(part);
		}

		public void d(string value) {
			text.Length = 0;
			text.Append(value);
		}

		/// <summary>Decodes the %XX escapes of the text (a URL part).</summary>
		public void w() {
			string decoded = Uri.UnescapeDataString(text.ToString());
			text.Length = 0;
			text.Append(decoded);
		}

		public string j() {
			return text.ToString();
		}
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
