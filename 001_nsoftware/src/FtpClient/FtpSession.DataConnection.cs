/*
 * Opens the data channel for a transfer and reads the control channel's replies.
 * OpenDataConnectionAsync resets dataConnection, copies the session's SSL settings onto it, and
 * then works in one of two ways. In passive mode it sends EPSV or PASV, parses the server's
 * address and port from lastReply and connects. In active mode it listens locally and announces
 * the address with EPRT or PORT. CheckReplyAsync and ReadMultiLineReplyAsync read the same
 * lastReply field, which must hold the latest server line before they are called.
 */
using FtpLogging;
using System;
using System.Threading.Tasks;
namespace FtpClient
{
	internal partial class FtpSession : ImapSessionBase
	{
		internal async Task OpenDataConnectionAsync()
		{
			dataConnection.SetHostOverride("");
			// Any earlier data connection is closed and polled until idle before Reset, so
			// settings are never applied to a connection that is still open.
			await dataConnection.DisconnectAsync(false, false);
			while (!dataConnection.IsIdle()) {
				await DoEventsAsync();
				await dataConnection.WaitAsync(PollInterval);
			}
			dataConnection.Reset();

			// With start mode 3 or clearDataChannel, none of the certificate or TLS settings below
			// are copied.
			if (GetSslStartMode() == 3 || clearDataChannel)
				dataConnection.SetSslStartMode(3);
			else
			{
				dataConnection.SetSslStartMode(2);
				dataConnection.SetSslCertStore(GetSslCertStore());
				dataConnection.SetSslCertStoreType(GetSslCertStoreType());
				dataConnection.SetSslCertStorePassword(GetSslCertStorePassword());
				dataConnection.SetSslCertSubject(GetSslCertSubject());
				dataConnection.SetSslCertEncoded(GetSslCertEncoded());
				dataConnection.SetSslAcceptServerCert(GetSslAcceptServerCert());
				dataConnection.SetSslProvider(GetSslProvider());
				dataConnection.AttachEventSource(this);
				// The session's security flags and algorithm list are forwarded as configuration
				// strings, and neither call is awaited.
				BackgroundTasks.Forget<string>(dataConnection.ConfigureAsync("SSLSecurityFlags=" + SendRawCommandAsync("SSLSecurityFlags").Result));
				BackgroundTasks.Forget<string>(dataConnection.ConfigureAsync("SSLAlgorithmList=" + SendRawCommandAsync("SSLAlgorithmList").Result));
				dataConnection.SetSslEnabledProtocols(GetSslEnabledProtocols());
				dataConnection.SetSslCipherStrength(GetSslCipherStrength());
				dataConnection.SetSslServerName(GetSslServerName());
				dataConnection.SetSslRevocationCheck(GetSslRevocationCheck());
				dataConnection.SetSslSessionCache(GetSslSessionCache());
				dataConnection.SetSslClientAuth(GetSslClientAuth());
				dataConnection.SetSslTrustedCerts(GetSslTrustedCerts());
				dataConnection.SetSslCustomValidation(GetSslCustomValidation());
			}
			dataConnection.SetBlocking(true);
			dataConnection.SetTimeout(GetTimeout());
			bool firstFlag = useExtendedPassive;
			bool secondFlag = useExtendedActive;
			// PASV and PORT can only carry four IPv4 octets, so IPv6 forces the extended EPSV/EPRT
			// forms in both modes.
			if (IsIPv6()) {
				firstFlag = secondFlag = true;
				dataConnection.SetIPv6(true);
			}

			if (!StringUtil.IsBlank(localHost))
				dataConnection.SetLocalHost(GetLocalHost());

			await dataConnection.PrepareAsync(Enabled, LastState);
			dataConnection.SetMaxTransferRate(maxTransferRate);
			dataConnection.SetFirewall(GetFirewall());

			try {
				if (passiveMode)
				{
					if (firstFlag)
						await SendDataCommandAsync("EPSV");
					else
						await SendDataCommandAsync("PASV");
					// Any 22x reply is accepted, which covers 227 for PASV and 229 for EPSV; other
					// replies only log a warning and leave the channel unconnected.
					if (lastReply[0] == '2' && lastReply[1] == '2')
					{
						if (securitySettings == null)
							dataConnection.SetSecuritySettings(null);
						else
						{
							try {
								// The data connection gets its own clone of the settings; if
								// cloning throws, the error is swallowed and no settings are
								// applied.
								dataConnection.SetSecuritySettings((SecuritySettings)securitySettings.Clone());
							} catch (Exception) {
							}
						}
						int openPos = lastReply.IndexOf("(", StringComparison.Ordinal) + 1;
						int closePos = lastReply.IndexOf(")", openPos, StringComparison.Ordinal);
						if (!firstFlag)
						{
							// For PASV without parentheses, parsing starts after the three-digit
							// code and space, and non-digits are trimmed from both ends of the
							// span.
							if (openPos == 0) openPos = 4;
							if (closePos == -1) closePos = lastReply.Length;
							while (openPos < lastReply.Length && !Char.IsDigit(lastReply[openPos]))
								openPos++;
							while (closePos > openPos && !Char.IsDigit(lastReply[closePos - 1]))
								closePos--;
						}
						string body = StringUtil.Substring(lastReply, openPos, closePos);
						int port_nr = 0;
						string data_ip = "";
						if (firstFlag) {
							// In a reply such as "(|||6446|)", index 3 holds the port; a non-empty
							// index 1 means index 2 carries an address, otherwise the control
							// connection's remote address is used.
							String[] sa = StringUtil.Split(body, "|", true, true);
							if (sa.Length < 4) {
								String msg = "FTP protocol error: invalid server response to EPSV command.";
								throw new OAuthException(ProtocolErrorCode, msg);
							}
							if (sa[1].Length > 0) {
								data_ip = sa[2];
							} else
								data_ip = GetRemoteAddress();
							try {
								port_nr = Int32.Parse(sa[3]);
							} catch (FormatException e) {
								String msg = "FTP protocol error: cannot parse port (" + OAuthException.GetMessage(e) + ").";
								throw new OAuthException(ProtocolErrorCode, msg);
							}
						} else {
							String[] ss = StringUtil.Tokenize(body, ",", true);
							if (ss.Length < 6) {
								String msg = "FTP protocol error: invalid server response to PASV command.";
								throw new OAuthException(ProtocolErrorCode, msg);
							}
							try {
								// Fields 4 and 5 are the high and low port bytes: for
								// "192,168,1,2,19,137", port_nr goes 0, then 19, then 19*256+137 =
								// 5001.
								for (int i = 0; i < 2; i++) {
									port_nr *= 256;
									port_nr += Int32.Parse(ss[4 + i]);
								}
							} catch (FormatException e) {
								String msg = "FTP protocol error: cannot parse port (" + OAuthException.GetMessage(e) + ").";
								throw new OAuthException(ProtocolErrorCode, msg);
							}
							if (useNatAddress)
								data_ip = ResolvePassiveAddress(GetRemoteAddress(), StringUtil.JoinRange(".", ss, 0, 4));
							else if (ignorePassiveAddress)
								data_ip = GetRemoteAddress();
							else
								data_ip = StringUtil.JoinRange(".", ss, 0, 4);
						}
						// If the server advertises this host's own local address while the control
						// peer is elsewhere, the connection is pointed at the control peer
						// instead.
						if (dataConnection.HasLocalHost() && UseLocalAddressFix() && data_ip.Equals(GetLocalAddress()) && !GetRemoteAddress().Equals(GetLocalAddress()))
							dataConnection.SetHostOverride(GetRemoteAddress());
						dataConnection.SetRemoteHost(data_ip);
						dataConnection.SetRemotePort(port_nr);
						NotifyDataPort(port_nr, null, false);
						// If connecting from the bound local interface fails, the local host is
						// cleared and one unbound retry follows; a second failure propagates.
						try {
							await dataConnection.ConnectAsync();
						} catch (OAuthException evt) {
							LogWarning(evt.Code(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
							dataConnection.SetLocalHost("");
							await dataConnection.ConnectAsync();
						}
						if (waitForReady)
							while (!dataConnection.IsReady())
								await DoEventsAsync();
					} else
						LogWarning(ProtocolErrorCode, "Unexpected server reply.");
				} else{
					await dataConnection.ListenAsync(true);
					string portSpec = dataPortSpec;
					// A preset dataPortSpec is sent unchanged; otherwise the spec is built from
					// the listening port.
					if (portSpec == null || portSpec.Length == 0) {
						int port = dataConnection.GetLocalPort();
						string address = StringUtil.IsBlank(advertisedAddress) ? dataConnection.GetLocalHost() : advertisedAddress;
						if (secondFlag) {
							int af = 1;
							if (IsIPv6()) {
								af = 2;
								int statePos = address.IndexOf("%", StringComparison.Ordinal);
								if (statePos > -1) {
									address = StringUtil.Substring(address, 0, statePos);
								}
							}
							portSpec = "|" + af.ToString() + "|" + address + "|" + port.ToString() + "|";
						} else {
							String[] octets = StringUtil.Tokenize(address, ".", true);
							portSpec = StringUtil.Join(",", octets) + "," + (port / 256) + "," + (port % 256);
						}
					}
					NotifyDataPort(0, portSpec, secondFlag);

					if (secondFlag)
						await SendCommandWithArgAsync("EPRT", portSpec);
					else
						await SendCommandWithArgAsync("PORT", portSpec);
				}
			} catch (Exception capturedException) {
				// Any failure in either mode aborts the data connection before the exception is
				// rethrown wrapped in OAuthException.
				await dataConnection.AbortAsync(0);
				throw new OAuthException(capturedException);
			}
		}

		/// <summary>
		/// Classifies lastReply by its first digit and returns true when the reply is final. A 1xx
		/// reply marks the transfer as started and returns expectFinalReply. A 4xx or 5xx reply
		/// drains and closes the data channel, then throws only if throwOnUnexpected is set and the
		/// three-digit code is not in ignoredReplyCodes.
		/// </summary>
		internal async Task<bool> CheckReplyAsync(bool expectFinalReply, bool throwOnUnexpected)
		{
			switch (lastReply[0])
			{
				case '1':
					dataConnection.MarkTransferStarted();
					return expectFinalReply;
				case '2':
				case '3':
					return true;
				case '4':
				case '5':
					while (dataConnection.HasPendingData())
						await dataConnection.DoEventsAsync();
					await dataConnection.DisconnectAsync(false, false);
					if (!dataConnection.IsReady())
						await dataConnection.AbortAsync(0);
					break;
				default:
					if (throwOnUnexpected)
						throw new OAuthException(ProtocolErrorCode, "Unexpected server response: " + lastReply);
					return true;
			}
			string code = StringUtil.Substring(lastReply, 0, 3);
			if (StringUtil.Contains(ignoredReplyCodes, code))
				throwOnUnexpected = false;
			if (throwOnUnexpected)
				throw new OAuthException(ProtocolErrorCode, "FTP protocol error: " + lastReply);
			return true;
		}

		internal async Task SetModeAsync(bool enabled)
		{
			await ApplyModeAsync(enabled, true);
		}

		internal async Task ReadMultiLineReplyAsync(bool isSecure, bool throwOnFailure)
		{
			// A zero in codeBuffer[0] means no multi-line reply is open; otherwise it holds the
			// closing prefix, for example "230 " after "230-Welcome".
			char[] codeBuffer = new char[5];
			bool isComplete = false;
			OAuthException lastError = null;
			while (!isComplete) {
				await ReadLineAsync();
				LogLine(1, lastReply);
				if (lastReply.Length == 0)
					continue;
				if (codeBuffer[0] == 0) {
					// Opening lines are stored only as a prefix; continuation lines are collected
					// into multiLineReply, and the line matching the prefix goes to
					// HandleReplyAsync.
					if (lastReply.Length > 3 && lastReply[3] == '-') {// begin multiline reply
						codeBuffer[0] = lastReply[0];
						codeBuffer[1] = lastReply[1];
						codeBuffer[2] = lastReply[2];
						codeBuffer[3] = ' ';
						codeBuffer[4] = '\0';
						multiLineReply = "";
						continue;
					}
				} else if (lastReply.Length < 3 || lastReply[0] != codeBuffer[0] || lastReply[1] != codeBuffer[1] || lastReply[2] != codeBuffer[2] ||
						(lastReply.Length > 3 && codeBuffer[3] != lastReply[3])) {// still in multiline reply
					multiLineReply += lastReply + "\r\n";
					continue;
				} else { // end multiline reply
					codeBuffer[0] = '\0';
				}
				try {
					// The loop repeats while HandleReplyAsync reports the reply is not final. An
					// exception ends the loop and is rethrown only when throwOnFailure is set.
					isComplete = await HandleReplyAsync(isSecure, throwOnFailure);
				} catch (OAuthException ex) {
					lastError = ex;
					isComplete = true;
				}
			}
			replyReceived = true;

			if (throwOnFailure && lastError != null)
				throw lastError;
		}

		internal async Task RunCommandAsync(string command)
		{
			await IssueCommandAsync(command, null, false, true);
		}

		internal async Task RunCommandAsync(string command, string argument)
		{
			await IssueCommandAsync(command, argument, false, true);
		}
	}
}
