/*
 * Decides whether to follow an HTTP redirect, and sets the connection target and proxy before a
 * request is logged. FollowRedirectAsync takes the redirect location from contentType and picks a
 * follow policy by proxyPort. SendFlagsAsync can then stop the redirect; otherwise the method
 * navigates, finishes, and returns true. SendRequestAsync checks host and scheme, may resolve an
 * auto-detected proxy, and applies bypass rules to both Proxy and proxySettings. It then picks the
 * remote host, port and IP version value and writes one log line; both methods work through shared
 * connection fields.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal partial class HttpConnection : TransferSession
	{
		#region Connection Establishment
		/// <summary>
		/// Index is the remaining redirect allowance: at zero or below, a too-many-redirects error
		/// is raised instead of following.
		/// </summary>
		private async Task<bool> FollowRedirectAsync(int Index)
		{
			// With no location there is nothing to follow; a failed status parse leaves status
			// empty, which skips the error check.
			if (contentType.Length == 0)
			{
				string status = "";
				try
				{
					status = ParseStatusLine(ResponseText);
				}catch(Exception)
				{
				}
				// Reported only for 3xx other than 304 and 305, when proxyPort is nonzero and
				// redirectCount is 1, 2, 3 or 7; e.g. "302" with redirectCount 2 reports, "304"
				// never does.
				if (proxyPort != 0 && (redirectCount == 1 || redirectCount == 3 || redirectCount == 2 || redirectCount == 7) && status.StartsWith("3", StringComparison.Ordinal) && !status.Equals("304") && !status.Equals("305"))
				{
					// A null error is raised before the real one, as in the other error path.
					OnError(null);
					OnError(new MailException(ErrorKeepAliveNotAllowed, "HTTP protocol error. Expected header 'redirectlocation' was not found."));
				}
				return false;
			}
			bool follow = false;
			
			// Policy 1 always follows, 2 follows only when the location's scheme equals the
			// current one, and any other value never follows.
			switch (proxyPort)
			{
				case 1:
					follow = true;
					break;
				case 2:
					// One-element arrays serve as output slots for ParseUrlParts, seeded with
					// current values; only the scheme is compared afterwards.
					string[] urlScheme = new string[] { userInfo };
					string[] urlHost = new string[] { hostName };
					int[] urlPort = new int[] { port };
					string[] urlPath = new string[] { pathText };
					string[] urlCharset = new string[] { charset };
					string[] urlAgent = new string[] { userAgentValue };
					ParseUrlParts(contentType, urlScheme, urlHost, urlPath, urlCharset, urlAgent, urlPort, true);
					follow = StringUtil.AreEqual(userInfo, urlScheme[0]);
					break;
				default:
					follow = false;
					break;
			}
			if (follow)
			{
				if (Index > 0)
				{
					// The flag starts true; the redirect proceeds only if it is still true after
					// SendFlagsAsync.
					bool[] flags = new bool[] { true };

					await SendFlagsAsync(contentType, flags, GetRetryDelay()).ConfigureAwait(false);

					if (flags[0])
					{
						OnError(null);
						await NavigateToAsync(contentType, true).ConfigureAwait(false);
						await FinishAsync().ConfigureAwait(false);
						return true;
					}
				}
				else
				{
					OnError(null);
					OnError(new MailException(ErrorTooManyRedirects, "There were too many redirects."));
				}
			}
			return false;
		}


		private async Task SendRequestAsync(string method)
		{
			if (hostName.Length == 0)
				throw new MailException(ErrorConnectionClosed, "No server specified in URL.");
			if ((StringUtil.AreEqual(GetProductName(), "GardeLia") || !StringUtil.AreEqual(userInfo, HttpScheme)) && !StringUtil.AreEqual(userInfo, HttpsScheme))
				throw new MailException(ErrorTimeout, "Specified URLScheme (" + userInfo + ") is invalid.");

			string requestLog = "Sending Request: " + method + " (HTTP " + httpVersion + ") to " + GetCurrentUrl();
			string proxyLog = "";
			string proxyHeader = "";

			if (proxySettings.IsSecure() || Proxy.GetAutoDetect()) {
			if (keepAliveDefault) {
			var buffer = new TextBuffer();
			proxyHeader = ProxySettings.ResolveProxyUrl(proxyHost, buffer);
			string[] proxyLines = StringUtil.Split(buffer.GetText(), "\r\n");
			for (int lineIndex = 0; lineIndex < proxyLines.Length; lineIndex++)
				await LogInfoAsync(proxyLines[lineIndex], InfoSection);

			if (proxyHeader.Length > 0) {
			string[] parts = StringUtil.Split(proxyHeader, ";");
			// The port is the text after the last colon of the first ';' entry; e.g. "PROXY
			// h:8080;DIRECT" gives host "h", port 8080, type 1.
			int colonIndex = parts[0].LastIndexOf(":", StringComparison.Ordinal);
			this.Proxy.SetPort(Int32.Parse(parts[0].Substring(colonIndex + 1)));

			if (parts[0].StartsWith("https://", StringComparison.Ordinal)) {
			int prefixLength = "https://".Length;
			this.Proxy.SetHost(parts[0].Substring(prefixLength, colonIndex - prefixLength));
			this.Proxy.SetFirewallType(1);
			} else if (parts[0].StartsWith("PROXY ", StringComparison.Ordinal)) {
			int prefixLength = "PROXY ".Length;
			this.Proxy.SetHost(parts[0].Substring(prefixLength, colonIndex - prefixLength));
			this.Proxy.SetFirewallType(1);
			} else if (parts[0].StartsWith("SOCKS ", StringComparison.Ordinal)) {
			int prefixLength = "SOCKS ".Length;
			this.Proxy.SetHost(parts[0].Substring(prefixLength, colonIndex - prefixLength));
			this.Proxy.SetFirewallType(3);
			} else {
			// Without a known prefix, everything before the colon is the host and SOCKS-style type
			// 3 is used.
			this.Proxy.SetHost(parts[0].Substring(0, colonIndex));
			this.Proxy.SetFirewallType(3);
			}

			this.Proxy.SetAutoDetect(true);
			}

			proxyLines = null;
			}

			// The else binds to the inner if: a bypassed host resets the firewall type to 0 and
			// clears the configured proxy host.
			if (proxyHeader.Length == 0 && proxySettings.IsSecure())
			if (!ProxySettings.IsBypassed(hostName, port, userInfo))
				SetProxyScheme(userInfo);
			else
				{
				if (Proxy != null)
					Proxy.SetFirewallType(0);

				if ((proxySettings.GetHost().Length > 0))
				proxySettings.SetHost("");
				}
			}

			// Computed once, this drives enabling of both proxy objects and every later routing
			// choice.
			var bypassed = ProxySettings.MatchesBypassList(GetLastError(), hostName, port, userInfo);

			if (Proxy != null)
				Proxy.SetEnabled(!bypassed);

			if (proxySettings != null)
				proxySettings.SetEnabled(!bypassed);

			// Except in mode 3, the socket connects to the proxy itself rather than the origin
			// server.
			if (proxySettings.GetHost().Length > 0 && proxySettings.GetEffectiveMode(StringUtil.AreEqual(userInfo, HttpsScheme)) != 3 && !bypassed) {
			Proxy.SetFirewallType(0);
			SetRemoteHost(proxySettings.GetHost());
			SetRemotePort(proxySettings.GetPort());
			proxyLog = " via proxy server '" + proxySettings.GetHost() + ":" + proxySettings.GetPort() + "' with credentials '" + proxySettings.GetUserName() + "\\" + MaskCredentials(proxySettings.GetPassword()) + "' (" + proxySettings.GetCurrentSchemeName() + ")";
			} else {
			SetRemoteHost(hostName);
			SetRemotePort(port);
			}

			if (!StringUtil.IsNullOrEmpty(serverName))
			Proxy.SetServerName(serverName);

			// http maps to 3 and https to 1; a configured proxy mode can override this below.
			if (StringUtil.AreEqual(userInfo, HttpScheme))
			SetIpVersion(3);
			else if (StringUtil.AreEqual(userInfo, HttpsScheme))
			SetIpVersion(1);
			else
			throw new MailException(ErrorTimeout, "Specified URLScheme is invalid.");

			if (proxySettings.GetHost().Length > 0 && !bypassed) {
			switch (proxySettings.GetEffectiveMode(StringUtil.AreEqual(userInfo, HttpsScheme))) {
			case 1:
			SetIpVersion(1);
			break;
			case 2:
			SetIpVersion(3);
			break;
			case 3:
			// Mode 3 tunnels through Proxy, with its type chosen by auth scheme; unlisted schemes
			// leave the type unchanged.
			switch (proxySettings.GetAuthScheme()) {
			case 0:
			case 3:
			Proxy.SetFirewallType(1);
			break;
			case 1:
			Proxy.SetFirewallType(8);
			Proxy.SetRemoteHostName(GetHost());
			break;
			case 4:
			Proxy.SetFirewallType(4);
			break;
			case 5:
			Proxy.SetFirewallType(5);
			break;
			}

			Proxy.SetHost(proxySettings.GetHost());
			Proxy.SetPort(proxySettings.GetPort());
			Proxy.SetUser(proxySettings.GetUserName());
			Proxy.SetPassword(proxySettings.GetPassword());
			break;
			}
			}

			// Replaces any earlier proxyLog so the line reflects the tunnel proxy actually used.
			if (Proxy.GetFirewallType() != 0 && !bypassed) {
			proxyLog = " via proxy server '" + Proxy.GetHost() + ":" + Proxy.GetPort() + "' with credentials '" + Proxy.GetUser() + "\\" + MaskCredentials(Proxy.GetPassword()) + "' (" + proxySettings.GetCurrentSchemeName() + ")";
			}

			await this.WriteLineAsync(requestLog + proxyLog).ConfigureAwait(false);
		}
		#endregion
	}
}
