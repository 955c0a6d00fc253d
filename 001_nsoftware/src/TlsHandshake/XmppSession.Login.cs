#pragma warning disable CS0618
#pragma warning disable CS0419
#pragma warning disable CS0162
using System;
using System.Threading.Tasks;
using System.Threading;
namespace TlsHandshake
{
	internal partial class XmppSession : TransferSession, IRemoteCommands
	{
		#region Methods
		/// <summary>
		///   Connects and formally logs in, then notifies the server of the user's status.
		/// </summary>
		///
		/// <remarks>
		///   After a successful connection, XML is exchanged with the host to enable sending and receiving of XML packets.
		/// </remarks>
		public async System.Threading.Tasks.Task LoginEx()
		{
			try {
				await AuthenticateAsync().ConfigureAwait(false);
				sessionStage = 0;
				bool useAuthentication = GetConnectionMode() == 1 || (GetConnectionMode() == 0 && GetAuthState() != DefaultPort);

				await NotifyProgressAsync(2, "Connecting to server.", GetCancelToken()).ConfigureAwait(false);
				// With authentication, the first status-0 connected notification is swallowed and
				// only the second is forwarded. With 0, the first is forwarded at once.
				retryCount = useAuthentication ? 1 : 0;
				await OpenStreams(true, true).ConfigureAwait(false);

				if (GetConnectionMode() == 1 || (GetConnectionMode() == 0 && GetAuthState() != DefaultPort))
				{
					await SendAuth().ConfigureAwait(false);
				}

				await NotifyProgressAsync(2, "Opening XML streams.", GetCancelToken()).ConfigureAwait(false);
				await StartSessionAsync().ConfigureAwait(false);

				// For mode 0 this is the complement of the authentication test above, so each
				// login takes exactly one of the two branches. The TLS check runs only after the
				// session stream is started.
				if (GetConnectionMode() == 2 || (GetConnectionMode() == 0 && GetAuthState() == DefaultPort)) {
					if (tlsActive) {
						await RequestRosterAsync().ConfigureAwait(false);
					} else {
						throw new MailException(SslUnsupportedErrorCode, "User requires SSL, but the server does not support it.");
					}
				}

				await ReadSaslResponseAsync().ConfigureAwait(false);

				// Features are handled only when messages are queued and at least one compression
				// method is known.
				if (hasQueuedMessages && (compressionMethods.Count > 0))
					await HandleFeaturesAsync().ConfigureAwait(false);

				if (bindSupported)
				{
					await NotifyProgressAsync(2, "Binding resource.", GetCancelToken()).ConfigureAwait(false);
					await ReconnectAsync().ConfigureAwait(false);
				}

				if (sessionSupported)
				{
					await NotifyProgressAsync(2, "Initiating IM session.", GetCancelToken()).ConfigureAwait(false);
					await CloseStreamAsync().ConfigureAwait(false);
				}

				if (setAvailable)
					await ReceiveRosterAsync().ConfigureAwait(false);

				await NotifyProgressAsync(2, "Setting status to 'available'.", GetCancelToken()).ConfigureAwait(false);
				await SetSessionReady(true).ConfigureAwait(false);

				await NotifyProgressAsync(2, "Login complete.", GetCancelToken()).ConfigureAwait(false);
			} finally {
				// Runs whether login completes or any step throws.
				Cleanup();
			}
		}

		public async System.Threading.Tasks.Task SendToBuddyAsync(int count, string text) {
			await GetBuddy(count).SendRequestAsync(text).ConfigureAwait(false);
		}

		/// <summary>
		/// This method is asynchronous.  No user messages will be handled  until the method returns.
		/// </summary>
		public async System.Threading.Tasks.Task FireBuddyUpdateAsync(int buddyIndex) {
			// With no errorSink the notification is dropped.
			if (errorSink != null)
				await errorSink.FireBuddyUpdate(buddyIndex, GetCancelToken()).ConfigureAwait(false);
		}

		/// <summary>
		/// This method is asynchronous.  No user messages will be handled  until the method returns.
		/// </summary>
		public async System.Threading.Tasks.Task WriteTextAsync(string text) {
			bool lastWasSpace = false;
			// Seeded from the last character of proxyDigest, so whitespace is also collapsed
			// against text already written there.
			if (proxyDigest.Length > 0) {
				char lastChar = proxyDigest[proxyDigest.Length - 1];
				if (lastChar == ' ' || lastChar == '\n') {
					lastWasSpace = true;
				}
			}

			// digestOut gets markup with <, >, & and " escaped, while digestIn gets plain text. A
			// non-breaking space becomes &nbsp; out and a space in, and counts as whitespace.
			for (int i = 0; i < text.Length; i++) {
				char ch = text[i];
				switch (ch) {
					case '<':
						AppendCharIfNotNull(digestIn, '<');
						lastWasSpace = false;
						AppendIfNotNull(digestOut, "&lt;");
						continue;
					case '>':
						AppendCharIfNotNull(digestIn, '>');
						lastWasSpace = false;
						AppendIfNotNull(digestOut, "&gt;");
						continue;
					case '&':
						AppendCharIfNotNull(digestIn, '&');
						lastWasSpace = false;
						AppendIfNotNull(digestOut, "&amp;");
						continue;
					case '\xa0':
						AppendCharIfNotNull(digestIn, ' ');
						lastWasSpace = true;
						AppendIfNotNull(digestOut, "&nbsp;");
						continue;
					case '"':
						AppendCharIfNotNull(digestIn, '"');
						lastWasSpace = false;
						AppendIfNotNull(digestOut, "&quot;");
						continue;
					case '\t':
					case '\n':
					case '\r':
					case ' ':
						// digestOut keeps whitespace unchanged. Unless preserveWhitespace is set,
						// digestIn collapses each run to one space, so "a \t\nb" gives "a b".
						AppendCharIfNotNull(digestOut, ch);
						if (preserveWhitespace) {
							AppendCharIfNotNull(digestIn, ch);
						} else {
							if (lastWasSpace)
								continue;
							AppendCharIfNotNull(digestIn, ' ');
						}
						lastWasSpace = true;
						continue;
					default:
						AppendCharIfNotNull(digestIn, ch);
						lastWasSpace = false;
						AppendCharIfNotNull(digestOut, ch);
						break;
				}
			}
		}

		/// <summary>
		/// This method is asynchronous.  No user messages will be handled  until the method returns.
		/// </summary>
		public async System.Threading.Tasks.Task WriteCommentAsync(string comment) {
			AppendIfNotNull(digestOut, "<!--" + comment + "-->");
		}

		/// <summary>
		/// This method is asynchronous.  No user messages will be handled  until the method returns.
		/// </summary>
		public async System.Threading.Tasks.Task NotifyConnectedAsync(int statusCode, string description) {
			// Only status 0 goes through the retryCount states. 1 becomes 2 and is suppressed, 0
			// or 2 becomes 3 and is forwarded, and 3 suppresses every later one. Non-zero codes
			// are always forwarded.
			if (statusCode == 0) {
				switch (retryCount) {
					case 0:
					case 2:
						retryCount = 3;
						break;
					case 1:
						retryCount = 2;
						return;
					case 3:
						return;
				}
			}
			if (errorSink != null)
				await errorSink.FireConnected(statusCode, description, GetCancelToken()).ConfigureAwait(false);
		}

		/// <summary>
		/// This method is asynchronous.  No user messages will be handled  until the method returns.
		/// </summary>
		public async System.Threading.Tasks.Task NotifyConnectionStatusAsync(string connectionEvent, int statusCode, string description, System.Threading.CancellationToken cancellationToken) {
			if (errorSink != null)
				await errorSink.FireConnectionStatus(connectionEvent, statusCode, description, cancellationToken).ConfigureAwait(false);
		}
		#endregion
	}
}
#pragma warning restore CS0618
#pragma warning restore CS0419
#pragma warning restore CS0162
