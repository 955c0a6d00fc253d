/*
 * Runs an XMPP client session asynchronously. Login steps through connecting, optional implicit
 * SSL, opening streams, optional STARTTLS, authentication, compression, resource binding, session
 * start, roster request and initial presence in that order. Outgoing buffers pass through a lock,
 * optional compression and a framer before reaching the transport. Each incoming stanza is parsed,
 * routed by element name, and checked against a pending request so that its errors either complete
 * that request or are raised as general errors.
 */
using System;
using System.Threading.Tasks;
namespace FtpClient {
	/// <summary>
	///   The XMPP control enables an application to interact with an XMPP gateway server in order to exchange instant messages with other entities that are on the XMPP network.
	///</summary>
	internal partial class XmppClient : ImapSessionBase, IFtpCommands
	{
		private async Task UnsubscribeAsync(string jabberId) {
			await SendXmlAsync("<presence to='" + FindContact(jabberId).JabberId + "' type='unsubscribe'/>");
		}

		private async Task SendStanzaAsync(int streamIndex, string payload) {
			await GetStream(streamIndex).WriteAsync(payload);
		}

		private async Task LoginAsync() {
			try {
				await ResetSessionAsync();
				_loginStep = 0;
				bool implicitSsl = GetSslStartMode() == 1 || GetSslStartMode() == 0 && !(GetRemotePort() == DefaultPort);
				Log(2, "Connecting to server.");
				// With state 1, FireConnectedAsync swallows the first successful connect and moves
				// to 2, so Connected is forwarded only on the next success (after SSL), which
				// moves the state to 3.
				_sslState = implicitSsl ? 1 : 0;
				await ConnectAsync(true, true);

				int sslMode = GetSslStartMode();
				if (sslMode == 1 || sslMode == 0 && GetRemotePort() != DefaultPort) {
					await StartSslAsync();
				}

				Log(2, "Opening XML streams.");
				await OpenStreamsAsync();

				sslMode = GetSslStartMode();
				// Mode 2, or mode 0 on DefaultPort, requires STARTTLS. If the server's features
				// did not offer it, login fails. Mode 3 takes neither SSL branch.
				if (sslMode == 2 || sslMode == 0 && GetRemotePort() == DefaultPort) {
					if (!_startTlsOffered) {
						throw new OAuthException(ErrorSslRequired, "User requires SSL, but the server does not support it.");
					}
					await StartTlsAsync();
				}

				await AuthenticateAsync();

				if (_compressionEnabled && _compressionMethods.Count > 0) {
					await NegotiateCompressionAsync();
				}

				if (_bindRequired) {
					Log(2, "Binding resource.");
					await BindResourceAsync();
				}

				if (_sessionRequired) {
					Log(2, "Initiating IM session.");
					await StartSessionAsync();
				}

				if (_requestRoster) {
					await RequestRosterAsync();
				}

				Log(2, "Setting status to 'available'.");
				await SendPresenceAsync(true);
				Log(2, "Login complete.");
			}
			finally {
				// Runs whether login completed or threw.
				FinishLogin();
			}
		}

		private async Task FireConnectedAsync(int statusCode, string resultText) {
			if (statusCode == 0) {
				// State 3 means success was already reported, so later successes are dropped.
				// Nonzero status codes skip the switch and are always forwarded.
				switch (_sslState) {
					case 0:
					case 2:
						_sslState = 3;
						break;
					case 1:
						_sslState = 2;
						return;
					case 3:
						return;
				}
			}
			if (_owner != null) {
				_owner.FireConnected(statusCode, resultText);
			}
		}

		private async Task SendPendingAsync(byte[] buffer) {
			// Serializes senders so compressing, framing and sending one buffer finish before the
			// next buffer starts.
			await _sendLock.WaitAsync();
			try {
				try {
					if (!IsConnected()) {
						// With no connection, the pending request completes without an error and
						// nothing is sent.
						CompletePending(null);
						return;
					}
					// Compression happens before framing, so the framer wraps the compressed
					// bytes.
					if (_compressor != null) {
						buffer = _compressor.Compress(buffer, 0, buffer.Length);
					}
					await _transport.SendAsync(_framer.Encode(buffer));
				}
				catch (OAuthException ex) {
					CompletePending(ex);
				}
			}
			finally {
				_sendLock.Release();
			}
		}

		private async Task DisconnectAsync(int reasonCode, string reasonText) {
			if (_compressor != null) {
				await _compressor.FinishAsync();
				_compressor = null;
			}
			if (_owner != null) {
				_owner.FireDisconnected(reasonCode, reasonText);
			}
		}

		private async Task FireReadyToSendAsync() {
			if (_owner != null) {
				_owner.FireReadyToSend();
			}
		}

		private async Task ProcessIncomingAsync(string identity) {
			_lastReceived = identity;
			Log(1, identity);
			await _parser.ParseAsync(identity, true);
			string elementName = _parser.GetElementName();
			string parentName = _parser.GetParentName();
			string namespaceUri = _parser.GetNamespace();
			bool shouldHandle = false;
			if (_awaitingResponse) {
				if (_expectedElements != null && _expectedElements.Length != 0 || _expectedNamespaces != null && _expectedNamespaces.Length != 0) {
					// Entries at the same index form a pair: for namespaces ["a"] and elements
					// ["b"], only element b in namespace a counts as the awaited response. Both
					// comparisons ignore case.
					for (int i = 0; i < _expectedNamespaces.Length && !shouldHandle; i++) {
						if (StringUtil.EqualsIgnoreCase(namespaceUri, _expectedNamespaces[i])) {
							shouldHandle = StringUtil.EqualsIgnoreCase(elementName, _expectedElements[i]);
						}
					}
				}
				else {
					// With no expected pairs, an iq counts as the response only if its id equals
					// _pendingId and its type is result. Any other root element counts.
					_parser.SelectPath("/");
					if (IsCurrentElement("iq")) {
						string id = _parser.GetAttribute("id");
						string type = _parser.GetAttribute("type");
						shouldHandle = StringUtil.EqualsIgnoreCase(id, _pendingId) && StringUtil.EqualsIgnoreCase(type, "result");
					}
					else {
						shouldHandle = true;
					}
				}
			}

			try {
				if (StringUtil.EqualsIgnoreCase(elementName, "stream:features")) {
					HandleStreamFeatures();
				}
				else if (StringUtil.EqualsIgnoreCase(elementName, "presence")) {
					await HandlePresenceAsync();
				}
				else if (StringUtil.EqualsIgnoreCase(elementName, "message")) {
					await HandleMessageAsync(identity);
				}
				else if (StringUtil.EqualsIgnoreCase(elementName, "iq")) {
					await HandleIqAsync();
				}
				else if (StringUtil.EqualsIgnoreCase(elementName, "stream:error")) {
					HandleStreamError(false);
				}
				else if (StringUtil.EqualsIgnoreCase(parentName, "stream:stream")) {
					string message = "XML data is invalid: encountered unknown root element tag \"" + _parser.GetElementName() + "\".";
					CompletePending(new OAuthException(ErrorInvalidXml, message));
				}
			}
			catch (OAuthException ex) {
				// Errors belonging to the awaited response complete that request. All other errors
				// are raised.
				if (shouldHandle) {
					CompletePending(ex);
				}
				else {
					RaiseError(ex);
				}
			}

			// Expectations are cleared only once the awaited response has arrived, so unrelated
			// stanzas leave them in place.
			if (_awaitingResponse & shouldHandle) {
				_expectedElements = _expectedNamespaces = null;
				_awaitingResponse = false;
			}
			// Receive state is reset after every stanza, whether or not it was handled.
			ArrayUtil.Reset(_receiveState);
		}

		private async Task InitializeAsync() {
			SetAgentName("IPWorks XMPP Agent");
			SetKeepAlive(true);
			SetTimeout(20);
			_logLevel = 2;
			SetLocalHost("");
			// Mode 3 on DefaultPort makes LoginAsync skip both implicit SSL and STARTTLS.
			SetSslStartMode(3);
			SetRemotePort(DefaultPort);
			await ResetSessionAsync();
		}
	}
}
