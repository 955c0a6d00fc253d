using System;
using System.Threading.Tasks;

namespace TlsHandshake {

	partial class FtpSession : TransferSession {
		public async Task SetMaxRetriesAsync(int retries) {
				// The value is stored whether or not a connection exists; the status action is
				// sent only when connected.
				maxRetries = retries;
				if (IsConnected3()) {
					await SendStatusAsync(ActionSetCompressionLevel).ConfigureAwait(false);
				}
		}

		public async Task SetHostAsync(string host) {
				// The boolean result of TryParseUrlAsync is ignored, so for a string that is not
				// an ftp or ftps URL only the SendRawLine call takes effect.
				SendRawLine(host);
				await TryParseUrlAsync(host).ConfigureAwait(false);
		}

		public async Task ChangeDirectoryAsync2(string path) {
				if (activeActionCount != 0) throw new MailException(ReplyCode143, "Busy performing current action.");
				// A null path is stored as an empty string.
				if (path == null) {
					path = "";
				}
				fileName = path;
				if (IsConnected3()) {
					await SendStatusAsync(ActionChangeDirectory).ConfigureAwait(false);
				}
		}

		public async Task SetSecureDataChannelAsync(bool useSecure) {
			if (IsConnected3()) {
				int command = useSecure ? Phase20 : 21;
				await SendStatusAsync(command).ConfigureAwait(false);
			}
			// isCanceled records the flag even when nothing was sent.
			isCanceled = useSecure;
		}

		private async Task SetGracefulSslShutdownAsync(bool enabled) {
			isAuthenticated = enabled;
			if (enabled) {
				await _YZf("GracefullyShutDownSSL=true");
			}
		}

		/// <summary>
		/// Returns false for any other scheme, for malformed credentials or a malformed type
		/// suffix, or on any exception, such as int.Parse failing on a non-numeric port; no setting
		/// is changed in those cases.
		/// </summary>
		private async Task<bool> TryParseUrlAsync(string url) {
			bool secure = false;
			bool bracketedHost = false;
			string user = "", password = "";
			string host = "";
			int port = 21;
			string directory = "";
			string fileName = "";
			string transferType = "";
			int index;
			try {
				url = url.Trim();
				if (url.StartsWith("ftp://", StringComparison.Ordinal)) {
					url = url[6..];
					port = 21;
				}
				else if (url.StartsWith("ftps://", StringComparison.Ordinal)) {
					url = url[7..];
					secure = true;
					port = ImplicitFtpsPort;
				}
				else {
					return false;
				}

				if (url.Contains("@")) {
					index = url.IndexOf("@", StringComparison.Ordinal);
					string credentials = url[0..index];
					url = url[(index + 1)..].Trim();
					var parts = credentials.Split(':');
					// "bob:pw@host" gives user "bob" and password "pw"; "a:b:c@host" splits into
					// three parts and is rejected.
					if ((parts.Length != 2) && (parts.Length != 1)) return false;
					user = parts[0];
					password = (parts.Length > 1) ? parts[1] : "";
				}

				index = url.IndexOf("/", StringComparison.Ordinal);
				if (index < 0) index = url.Length;
				string hostPart = url[0..index];
				url = url[index..];
				index = hostPart.LastIndexOf(":", StringComparison.Ordinal);
				int bracketIndex = hostPart.LastIndexOf("]", StringComparison.Ordinal);
				// The colon must come after the last "]" so that colons inside a bracketed IPv6
				// address are not read as a port: "[::1]:990" gives host "::1" and port 990.
				if ((index > 0) && (index > bracketIndex)) {
					string portText = hostPart[(index + 1)..];
					hostPart = hostPart[0..index];
					port = int.Parse(portText);
				}

				hostPart = hostPart.Trim();
				if (hostPart.StartsWith("[", StringComparison.Ordinal) && hostPart.EndsWith("]", StringComparison.Ordinal)) {
					host = hostPart[1..(hostPart.Length - 1)];
					bracketedHost = true;
				}
				else host = hostPart;

				// ";type=I+x" becomes "i"; text after "+" is dropped and the rest is lowercased.
				if (url.Contains(";")) {
					index = url.LastIndexOf(";", StringComparison.Ordinal);
					transferType = url[(index + 1)..].Trim();
					url = url[0..index].Trim();
					if (transferType.StartsWith("type", StringComparison.Ordinal)) transferType = transferType[4..].Trim();
					else return false;
					if (transferType.StartsWith("=", StringComparison.Ordinal)) transferType = transferType[1..].Trim();
					else return false;

					index = transferType.IndexOf("+", StringComparison.Ordinal);
					if (index >= 0) transferType = transferType[0..index];

					transferType = transferType.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				}

				// "/pub/a.txt" gives directory "/pub" and file "a.txt", and "/a.txt" gives
				// directory "/"; with no slash, both stay empty.
				index = url.LastIndexOf("/", StringComparison.Ordinal);
				if (index == 0) {
					directory = "/";
					fileName = url[1..];
				}
				else if (index > 0) {
					directory = url[0..index];
					fileName = url[(index + 1)..];
				}
			}
			catch (Exception) {
				return false;
			}

			SetKeepAliveFlag(bracketedHost);
			SetIpv6Enabled(secure);
			// The user name and password are applied only when their decoded text is non-empty.
			if (!string.IsNullOrEmpty(DecodeText(user))) SetUserName(DecodeText(user));
			if (!string.IsNullOrEmpty(DecodeText(password))) SetPassword(DecodeText(password));
			SendRawLine(DecodeText(host));
			SetRemotePort(port);

			await ChangeDirectoryAsync2(DecodeText(directory)).ConfigureAwait(false);
			SetSystemType(DecodeText(fileName));
			// Mode 2 is set only for type "i"; other types leave the mode unchanged.
			if ((transferType).Equals("i")) {
				await SetTransferModeAsync(2).ConfigureAwait(false);
			}
			return true;
		}
	}
}
