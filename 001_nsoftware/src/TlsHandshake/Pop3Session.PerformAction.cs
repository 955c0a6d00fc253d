/*
 * Runs one POP3 action chosen by a numeric code. Code 0 interrupts; 1 authenticates with the
 * mechanism picked by Timeout2; 2 sends QUIT and disconnects; 3 retrieves a message with RETR or
 * TOP; 4 deletes; 5 sends RSET; 6 sends the text in serverName as a command; 7 and 8 send LIST and
 * UIDL; 9 only reads a response; 10 and 11 send LIST or UIDL for one message. While an action
 * runs, connectionState, set under syncLock, holds its code, and it is reset to 0 when the action
 * ends.
 */
namespace TlsHandshake {
	using Common;
	using System;
	using System.Threading.Tasks;
	
	internal partial class Pop3Session : TransferSession, IMailSession {
		
		private async Task PerformActionAsync(int code) {
			// Code 0 skips the busy check, so an interrupt can be issued while another action
			// still holds connectionState.
			if (code == 0) {
				await InterruptInternalAsync().ConfigureAwait(false);
				return;
			}
			// The check and the assignment share one lock, so two callers cannot both see 0 and
			// start actions at once.
			lock (syncLock) {
				if (connectionState != 0) {
					throw new MailException(ResponseCode174, "Busy performing current action.");
				}
				ResetSession();
				connectionState = code;
			}
			try {
				switch (code) {
					case 1: {
						string lastLine = userName;
						// When Timeout2 is 7, userName is empty and a token provider exists, a
						// refreshed access token becomes the value later passed to
						// bearer.BuildCredentials.
						if (Timeout2 == 7 && StringUtil.IsEmpty(lastLine) && contextHolder.HasTokenProvider()) {
							await contextHolder.RefreshTokenAsync(true).ConfigureAwait(false);
							lastLine = contextHolder.GetAccessToken();
						}
						if (!IsConnected3()) {
							await ReadAllAsync().ConfigureAwait(false);
						}
						switch (Timeout2) {
							case 0: {
								await SendAuthAsync("USER " + host).ConfigureAwait(false);
								await SendAuthAsync("PASS " + password).ConfigureAwait(false);
								break;
							}
							case 1: {
								await SendAuthAsync("AUTH CRAM-MD5").ConfigureAwait(false);
								// The challenge is the text after the first space, so "+ abc"
								// gives "abc"; with no space, IndexOf returns -1 and the start
								// index 0 keeps the whole text.
								string challenge = StringUtil.Substring(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1);
								byte[] response;
								response = BuildAuthResponse(StringUtil.DecodeBase64(challenge), host, password);
								await SendAuthAsync(StringUtil.EncodeBase64(response)).ConfigureAwait(false);
								break;
							}
							case 2: {
								await SendAuthAsync("AUTH NTLM").ConfigureAwait(false);
								// The first token is built with an empty challenge, and the second
								// with the challenge the server returned after that.
								await SendAuthAsync(GenerateNtlmToken("NTLM", host, password, GetRemoteHost(), "")).ConfigureAwait(false);
								await SendAuthAsync(GenerateNtlmToken("NTLM", host, password, GetRemoteHost(), StringUtil.Substring(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1))).ConfigureAwait(false);
								break;
							}
							case 3: {
								await SendAuthAsync("APOP " + host + " " + ComputeApopDigest()).ConfigureAwait(false);
								break;
							}
							case 4: {
								PlaibribeMexator plain = new PlaibribeMexator();
								plain.SetCipherType(1);
								await SendAuthAsync("AUTH PLAIN " + plain.BuildCredentials(host, password, userName)).ConfigureAwait(false);
								break;
							}
							case 5: {
								DigestAuthenticator2 digest = new DigestAuthenticator2();
								digest.SetCipherType(1);
								digest.SetDigestUri("pop/" + GetServerName3());
								await SendAuthAsync("AUTH DIGEST-MD5").ConfigureAwait(false);
								digest.ProcessChallenge(StringUtil.Substring(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1));
								string credentials;
								credentials = digest.BuildCredentials(host, password, userName);
								await SendAuthAsync(credentials.Replace("\r\n", "")).ConfigureAwait(false);
								// If the server still answers with a "+ " continuation, an empty
								// line is sent to finish the exchange.
								if (ResponseText.StartsWith("+ ", StringComparison.Ordinal)) {
									await SendAuthAsync("").ConfigureAwait(false);
								}
								break;
							}
							case 6: {
								string spn = GetErrorMessage();
								// When GetErrorMessage gives null or an empty string, the service
								// name falls back to "POP3/" plus the remote host.
								if (spn == null || spn.Length == 0) {
									spn = "POP3/" + GetRemoteHost();
								}
								await SendAuthAsync("AUTH GSSAPI").ConfigureAwait(false);
								await SendAuthAsync(GenerateNtlmToken("Kerberos", host, password, spn, "")).ConfigureAwait(false);
								await SendAuthAsync(BuildSignedToken(StringUtil.Substring(ResponseText, ResponseText.IndexOf(" ", StringComparison.Ordinal) + 1), host)).ConfigureAwait(false);
								break;
							}
							case 7: {
								BearerAuthenticator bearer = new BearerAuthenticator();
								bearer.SetCipherType(1);
								string command;
								command = "AUTH XOAUTH2";
								string credentials;
								credentials = bearer.BuildCredentials(host, password, lastLine);
								// "AUTH XOAUTH2" has 12 characters, so credentials of up to 241
								// characters give 12 + 241 + 2 = 255 and go on one line; longer
								// ones are sent only after a "+ " continuation.
								if (command.Length + credentials.Length + 2 <= 255) {
									await SendAuthAsync(command + " " + credentials).ConfigureAwait(false);
								} else {
									await SendAuthAsync(command).ConfigureAwait(false);
									if (ResponseText.StartsWith("+ ", StringComparison.Ordinal)) {
										await SendAuthAsync(credentials).ConfigureAwait(false);
									}
								}
								// A "+ " reply after the credentials holds a base64 error text.
								// The text is decoded into the exception message, and any
								// MailException from the closing empty line is ignored, so the
								// XOAUTH2 error is the one thrown.
								if (ResponseText.StartsWith("+ ", StringComparison.Ordinal)) {
									string message = StringUtil.Substring(ResponseText, 2);
									message = message.Trim();
									message = StringUtil.GetString(StringUtil.FromBase64(message));
									try {
										await SendAuthAsync("").ConfigureAwait(false);
									} catch (MailException) {
									}
									throw new MailException(ResponseCode171, "POP protocol error.  Invalid SASL XOAUTH2 credentials. " + message + ".");
								}
								break;
							}
						}
						await ReadResponseAsync3().ConfigureAwait(false);
						break;
					}
					case 2: {
						if (IsConnected3()) {
							try {
								await NotifyProgressAsync(2, "Forcing disconnection from POP server.", GetCancellationToken()).ConfigureAwait(false);
								// The finally block makes ConnectAsync(false) run even when QUIT
								// fails.
								await SendAuthAsync("QUIT").ConfigureAwait(false);
							} finally {
								await ConnectAsync(false).ConfigureAwait(false);
							}
						}
						break;
					}
					case 3: {
						// When isAuthenticated is false, an existing file at RemotePath stops the
						// retrieval. A headers-only request (maxRetries -1) skips this check.
						if (!isAuthenticated && RemotePath.Length > 0 && maxRetries != -1) {
							if (new LocalFile(RemotePath).Exists()) {
								throw new MailException(ResponseCode176, "LocalFile already exists and Overwrite is False.");
							}
						}
						recipients.Clear();
						string command;
						lock (syncLock) {
							ResetMessage();
							// For maxMessages 3: maxRetries -1 gives "TOP 3 0", 0 gives "RETR 3",
							// and 10 gives "TOP 3 10".
							switch (maxRetries) {
								case -1: {
									command = "TOP " + maxMessages.ToString() + " 0";
									break;
								}
								case 0: {
									command = "RETR " + maxMessages.ToString();
									break;
								}
								default: {
									command = "TOP " + maxMessages.ToString() + " " + maxRetries.ToString();
									break;
								}
							}
						}
						await SendAuthAsync(command).ConfigureAwait(false);
						// pendingCount is set before ReadMessageAsync reads the reply: 1 here, 3
						// for LIST and 4 for UIDL.
						pendingCount = 1;
						byteCount = 0;
						if (isSecure) {
							if (RemotePath.Length > 0 && maxRetries != -1) {
								try {
									await OpenOutputFileAsync(0).ConfigureAwait(false);
								} catch (MailException ex) {
									OnError(ex);
									await FireErrorAsync(ex).ConfigureAwait(false);
								}
							}
							await FlushAsync(1, GetCancellationToken()).ConfigureAwait(false);
						}
						await ReadMessageAsync().ConfigureAwait(false);
						ParseHeaders();
						break;
					}
					case 4: {
						await SendAuthAsync("DELE " + maxMessages.ToString()).ConfigureAwait(false);
						await ReadResponseAsync3().ConfigureAwait(false);
						break;
					}
					case 5: {
						await SendAuthAsync("RSET").ConfigureAwait(false);
						break;
					}
					case 6: {
						if (serverName.Length > 0) {
							await SendAuthAsync(serverName).ConfigureAwait(false);
						}
						break;
					}
					case 7: {
						await SendAuthAsync("LIST").ConfigureAwait(false);
						pendingCount = 3;
						await ReadMessageAsync().ConfigureAwait(false);
						break;
					}
					case 8: {
						await SendAuthAsync("UIDL").ConfigureAwait(false);
						pendingCount = 4;
						await ReadMessageAsync().ConfigureAwait(false);
						break;
					}
					case 9: {
						await ReadResponseAsync3().ConfigureAwait(false);
						break;
					}
					case 10: {
						await SendAuthAsync("LIST " + maxMessages.ToString()).ConfigureAwait(false);
						break;
					}
					case 11: {
						await SendAuthAsync("UIDL " + maxMessages.ToString()).ConfigureAwait(false);
						break;
					}
				}
			} finally {
				try {
					// CompleteAction runs whenever lastError is set. For error code 201, a call to
					// ConnectInternalAsync(false, true) is tried first, and its MailException is
					// ignored.
					if (lastError != null) {
						if (lastError.GetErrorCode() == 201) {
							try {
								await ConnectInternalAsync(false, true).ConfigureAwait(false);
							} catch (MailException) {
							}
						}
						CompleteAction();
					}
				} finally {
					// The inner finally always clears connectionState and calls OnStarting, even
					// when cleanup throws, so the next action is not rejected as busy.
					connectionState = 0;
					OnStarting();
				}
			}
		} // PerformActionAsync
		
	} // Pop3Session
	
}
