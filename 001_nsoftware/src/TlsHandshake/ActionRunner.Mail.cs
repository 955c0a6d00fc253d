using System;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The part of the SMTP engine its callers name but no shipped piece declares, written from the callers (the SMTP,
	// FileMailer and HTMLMailer components, ActionRunner.N.cs, MessageComposer, HtmlToMimeConverter) after the sync twin
	// CertificateTools.SmtpMailer: the public actions, the command writer that reads the reply, the message queue, and
	// the joins of the base's event hooks and of IMailSession (OAuthAuthenticator's forwards) to the engine's events.
	internal partial class ActionRunner {
		protected internal const string Crlf = "\r\n";

		// Recipient kinds (NamedTag rank), as the To/Cc/Bcc setters store them.
		protected internal static class RecipientType {
			public const int To = 0;
			public const int Cc = 1;
			public const int Bcc = 2;
		}

		// The message codec (the sync AuthConfig.TextEncoder): header folding and the body charset.
		protected internal MimeEncoding EncodingHelper = new MimeEncoding();

		// Queue "*": the message is queued into memory and returned as text; no command line is written there.
		private bool queueToMemory;

		// ---- actions (numbers as RunAction/DelayAsync4 takes them) ----
		public virtual async Task ConnectAsync() { ResetState(); }
		public virtual async Task SendMessageAsync() { await DelayAsync4(3).ConfigureAwait(false); }
		public async Task FlushAsync4() { await DelayAsync4(4).ConfigureAwait(false); }
		public async Task QuitAsync() { await DelayAsync4(7).ConfigureAwait(false); }
		public async Task ReconnectAsync() { await DelayAsync4(8).ConfigureAwait(false); }
		public async Task StartTlsAsync() { await DelayAsync4(9).ConfigureAwait(false); }

		public async Task SendRcptAsync(string command) {
			mailerName = command != null ? command : "";
			await DelayAsync4(10).ConfigureAwait(false);
		}

		public async Task SendHeloAsync(string address) {
			// VRFY: the recipient list holds only this address.
			recipientList.Clear();
			recipientList.Add(new NamedTag("", address, "", 0));
			await DelayAsync4(6).ConfigureAwait(false);
		}

		// The message stream replaces the message file.
		public async Task SendStreamAsync(Common.StreamAdapter stream) {
			await AttachSourceStreamAsync(stream).ConfigureAwait(false);
			if (SourceStream != null)
				LocalPath = "";
		}

		// ---- queue ----
		// Writes the message into a new file of the directory (renamed to .queued) and returns its path; "*" returns
		// the message text instead.
		public async Task<string> EncodeAsync(string directory) {
			queueToMemory = directory != null && directory.StartsWith("*", StringComparison.Ordinal);
			if (queueToMemory) {
				System.IO.MemoryStream buffer = new System.IO.MemoryStream();
				try {
					lock (syncRoot) {
						CloseConnection();
						connection = Common.StreamAdapter.Wrap(buffer);
					}
					await SendMessageAsync().ConfigureAwait(false);
				} finally {
					CloseConnection();
					queueToMemory = false;
				}
				return StringUtil.Decode(buffer.ToArray(), EncodingHelper.GetCharset());
			}
			string path = System.IO.Path.Combine(directory, Guid.NewGuid().ToString("N") + ".tmp");
			try {
				OpenConnection(path);
				await SendMessageAsync().ConfigureAwait(false);
			} finally {
				CloseConnection();
			}
			Common.LocalFile file = new Common.LocalFile(path);
			string baseName = StringUtil.Substring(path, 0, path.LastIndexOf(".", StringComparison.Ordinal));
			int attempt = 0;
			// "q/x.tmp" becomes "q/x.queued", else "q/x_0.queued", "q/x_1.queued" ...
			while (!file.RenameTo(new Common.LocalFile(baseName + ".queued")) && attempt < 10000) {
				baseName = StringUtil.Substring(path, 0, path.LastIndexOf(".", StringComparison.Ordinal)) + "_" + (attempt++).ToString();
			}
			return baseName + ".queued";
		}

		// Sends every queued file of the directory over one connection, which is closed at the end.
		public async Task ExpectReplyAsync(string directory) {
			if (!System.IO.Directory.Exists(directory)) {
				throw new MailException(202, "Could not find QueueDir \"" + directory + "\".");
			}
			string[] files = System.IO.Directory.GetFiles(directory, "*.queued");
			if (files.Length == 0) {
				return;
			}
			try {
				await NegotiateAsync().ConfigureAwait(false);
				for (int i = 0; i < files.Length; i++) {
					await SendQueuedFileAsync(directory, System.IO.Path.GetFileName(files[i])).ConfigureAwait(false);
				}
			} finally {
				await RetryAsync().ConfigureAwait(false);
				FinishOperation();
			}
		}

		// ---- commands ----
		internal Task WriteToStreamAsync(string line, Common.StreamAdapter stream) {
			return WriteMessageAsync(line, stream, false);
		}

		// A command line (null: none, only the reply is read). With a queue stream the line is written there and no reply
		// is read. Live, replies are read until one settles: 1xx reads on, 2xx with '-' in column four is a continued
		// reply, any other 2xx or 3xx ends the command, anything else throws.
		internal async Task WriteMessageAsync(string line, Common.StreamAdapter stream, bool isPassword) {
			if (line != null) {
				string trail = line;
				if (GetVerifyPeer()) {
					if (isPassword) trail = "********";
					else if (line.StartsWith("AUTH PLAIN ", StringComparison.Ordinal)) trail = "AUTH PLAIN ******";
					else if (line.StartsWith("AUTH NTLM ", StringComparison.Ordinal)) trail = "AUTH NTLM ******";
					else if (line.StartsWith("AUTH GSSAPI ", StringComparison.Ordinal)) trail = "AUTH GSSAPI ******";
					else if (line.StartsWith("AUTH XOAUTH2 ", StringComparison.Ordinal)) trail = "AUTH XOAUTH2 ******";
				}
				await NotifyProgressAsync(0, trail, GetCancellationToken()).ConfigureAwait(false);
			}
			if (stream != null) {
				if (queueToMemory) {
					return;
				}
				try {
					stream.WriteBuffer(StringUtil.GetBytes(line + Crlf));
				} catch (System.IO.IOException ex) {
					throw new MailException(304, ex.Message);
				}
				return;
			}
			await SendCommandAsync(line, null, Crlf).ConfigureAwait(false);
			while (true) {
				await NotifyProgressAsync(1, ResponseText, GetCancellationToken()).ConfigureAwait(false);
				int length = ResponseText.Length;
				switch (length > 0 ? ResponseText[0] : '\0') {
				case '1':
					break;
				case '2':
					if (length > 3) {
						// During EXPN each 2xx line raises Expand with the text after the code.
						if (state == 5) {
							await OnExpandAsync(StringUtil.Substring(ResponseText, 4)).ConfigureAwait(false);
						}
						if (ResponseText[3] == '-') {
							break;
						}
					}
					return;
				case '3':
					return;
				default:
					throw new MailException(ErrorSendFailed, "SMTP protocol error. " + ResponseText + ".");
				}
				await ReadResponseAsync().ConfigureAwait(false);
			}
		}

		// ---- the base's event hooks, joined to the engine's events ----
		public override Task RaiseErrorAsync(int code, string message, CancellationToken token) { return OnErrorAsync(code, message, token); }
		public override Task NotifyProgressAsync(int direction, string message, CancellationToken token) { return OnPiTrailAsync(direction, message, token); }
		public override Task FlushAsync(int direction, CancellationToken token) { return OnStartTransferAsync(direction, token); }
		public override Task WriteAtPositionAsync(int direction, long position, byte[] data, CancellationToken token) { return OnTransferAsync(data, direction, position, token); }
		public override Task CloseAsync(int direction, CancellationToken token) { return OnEndTransferAsync(direction, token); }
		public override Task ConnectThroughProxyAsync(string connectionEvent, int statusCode, string description, string extra, CancellationToken token) { return OnConnectionStatusAsync(connectionEvent, statusCode, description, token); }

		// IMailSession under the names OAuthAuthenticator calls (MailSessionInterfaces.cs): its error, log, browser and TLS events.
		Task IMailSession.FetchPartAsync(int code, string message, CancellationToken token) { return OnErrorAsync(code, message, token); }
		Task IMailSession.StoreFlagsAsync(int logLevel, string message, string logType, CancellationToken token) { return OnLogAsync(logLevel, message, logType, token); }
		Task IMailSession.CopyMessagesAsync(string[] names, string[] values, CancellationToken token) { return OnLaunchBrowserAsync(names, values, token); }
		Task IMailSession.SelectFolderAsync(string status, CancellationToken token) { return OnSslStatusAsync(status, token); }
		Task IMailSession.AppendMessageAsync(byte[] cert, string subject, string issuer, string status, bool[] accept, CancellationToken token) { return OnSslServerAuthenticationAsync(cert, subject, issuer, status, accept, token); }
	}
}
