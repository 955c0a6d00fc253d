/*
 * Runs an HTTP proxy CONNECT handshake and then passes session data through as records. The
 * Send/Connect/Digest methods build CONNECT requests and send them through OnHandshakeDataAsync.
 * They set pendingStep so that ProcessProxyResponseAsync can read the proxy's reply as a step
 * machine: status line, headers, body by length or by chunks, a digest-authenticated resend, then
 * a final status check. A 2xx status hands the session to NegotiateCipherAsync.
 * ReadFirewallResponseAsync keeps the first reply line in rawAddress and later checks it to accept
 * or reject the tunnel.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Records {
	internal partial class ChatSession : ClientBase, IClient {
	/// <summary>
	/// Writes the whole array as one record from offset 0, with the same 65536 argument that
	/// ProcessFragmentAsync uses.
	/// </summary>
	public override async Task ProcessIncomingAsync(byte[] data, int timeout) {
	 await WriteRecordAsync(data, 0, data.Length, timeout, 65536);
}

	public async Task ProcessFragmentAsync(byte[] buffer, int offset, int length, int timeout) {
		await WriteRecordAsync(buffer, offset, length, timeout, 65536);
	}

	/// <summary>
	/// Until rawAddress is set, the first chunk goes into options and the line up to options.p() is
	/// kept. After that, an empty first chunk or one starting with byte 13 triggers the check of
	/// that kept line.
	/// </summary>
	public async Task ReadFirewallResponseAsync(byte[] data, bool isFirst) {
		int dataLength = data.Length;
		if (rawAddress == null) {
			if (isFirst) {
				options.g(data, 0, data.Length);
				int headerEnd = options.p();
				// When the byte just before headerEnd is 13, both headerEnd and dataLength drop by
				// one. For example, a 20-byte chunk then reports only 19 bytes below.
				if (options.A(headerEnd - 1) == 13) {
					headerEnd--;
					dataLength--;
				}
				rawAddress = options.V(0, headerEnd);
			}
			else {
				// Later chunks that arrive before the line is captured are only appended through
				// options.Q.
				options.Q(data);
			}
		}
		else if (isFirst && (data.Length == 0 || data[0] == 13)) {
			// The byte at index 9 of the kept line decides the outcome: 50 starts cipher
			// negotiation, 52 or 53 throws. Any exception here, including one from
			// NegotiateCipherAsync, becomes TlsException 118 carrying the line text.
			try {
				if (rawAddress[9] == 50) {
					await NegotiateCipherAsync();
				}
				else if (rawAddress[9] == 52 || rawAddress[9] == 53) {
					throw new TlsException(118, "Firewall error. " + TextHelper.TM(rawAddress, ayy) + ".");
				}
			}
			catch (Exception) {
				throw new TlsException(118, "Firewall error. " + TextHelper.TM(rawAddress, ayy) + ".");
			}
		}
		// Data is passed on as it is unless it was shortened above, in which case only its first
		// dataLength bytes are passed.
		if (dataLength == data.Length) {
			OnDataSent(data);
		}
		else {
			OnDataSent(TextHelper.M(data, 0, dataLength));
		}
	}

	/// <summary>
	/// Stores the mode and, while ayx is false, issues a zero-length buffered write.
	/// </summary>
	public async Task InitStreamAsync(int mode) {
		ayv = mode;
		if (!ayx) {
			await WriteBufferedAsync(EmptyArrays.ContentLength, 0, 0, false);
		}
	}

	public async Task EnsureConnectedAsync(int timeout) {
		await SetTimeoutAsync(timeout);
		if (!ayx) {
			await WriteBufferedAsync(EmptyArrays.ContentLength, 0, 0, false);
		}
	}

        /// <summary>
        /// Adds a Basic Proxy-Authorization header only when authInfo.d() is non-empty. Unlike the
        /// other builders, it leaves pendingStep unchanged and ends by sending
        /// EmptyArrays.UntilClose.
        /// </summary>
        private async Task SendConnectRequestAsync() {
            string request = "CONNECT " + serverName + ":" + targetPort.ToString() + " HTTP/1.0\r\n";
            string proxyAuth = authInfo.d();
            if (proxyAuth.Length > 0) {
                request = request + "Proxy-Authorization: Basic " + proxyAuth + "\r\n";
            }
            request += BuildUserAgentHeader();
            await OnHandshakeDataAsync(TextHelper.ToBytes(request.ToString()));
            if (awc.Length > 0) await OnHandshakeDataAsync(awc);
            await OnHandshakeDataAsync(EmptyArrays.UntilClose);
        }

	private async Task DigestRetryAsync() {
		string token;
		// The token comes from GenerateAuthToken with an empty final argument, and the request
		// reuses the scheme name returned by GetAuthScheme.
		token = GenerateAuthToken(GetAuthScheme(), authInfo.U(), authInfo.V(), GetTargetHost(), "");
		W(2, j(), "Info");

		string request = "CONNECT " + serverName + ":" + targetPort.ToString() + " HTTP/1.0\r\n" +
			"Proxy-Authorization: " + GetAuthScheme() + " " + token + "\r\n" +
			"Proxy-Connection: Keep-Alive\r\n" +
			BuildUserAgentHeader() + "\r\n";
		await OnHandshakeDataAsync(TextHelper.ToBytes(request.ToString()));
		if (awc.Length > 0) await OnHandshakeDataAsync(awc);
		// Step 1 makes the next reply be read as a status line.
		pendingStep = 1;
	}

	private async Task ConnectWithHostAsync() {
		string request = "CONNECT " + serverName + ":" + targetPort.ToString() + " HTTP/1.0\r\n" + 
			"Host: " + serverName + ":" + targetPort.ToString() + "\r\n" +
			"Content-Length: 0\r\n" +
			"Proxy-Connection: Keep-Alive\r\n" +
			"Pragma: no-cache\r\n" +
			BuildUserAgentHeader() + "\r\n";
		await OnHandshakeDataAsync(TextHelper.ToBytes(request.ToString()));
		if (awc.Length > 0) await OnHandshakeDataAsync(awc);
		pendingStep = 1;
	}

	/// <summary>
	/// Input is parsed only when skipAuth is true or state.s() returns false. Each call handles at
	/// most one step of the machine.
	/// </summary>
	private async Task ProcessProxyResponseAsync(byte[] buffer, bool skipAuth) {
		lineReader.Q(buffer);
		if (skipAuth || !((ConnectionBase)state).s()) {
			string statusLine = "";
			int spaceIndex = 0;
			int secondSpaceIndex = 0;
			string statusCode = "";
			string reasonPhrase = "";
			switch (pendingStep) {
				case 1:
					statusLine = lineReader.K();
					// A status line with only one space gives secondSpaceIndex -1. int.Parse
					// throws on a code that is not numeric.
					spaceIndex = statusLine.IndexOf(" ", StringComparison.Ordinal);
					secondSpaceIndex = statusLine.IndexOf(" ", spaceIndex + 1, StringComparison.Ordinal);
					statusCode = TextHelper.K(statusLine, spaceIndex + 1, secondSpaceIndex);
					reasonPhrase = TextHelper.Tp(statusLine, secondSpaceIndex + 1);
					int statusNumber = int.Parse(statusCode.Trim());
					// 401 and 407 move on to header reading. Any 2xx applies awd and awe to state
					// and negotiates the cipher. Every other code runs NegotiateNtlmAsync, reports
					// the failure and throws 118.
					if (statusNumber == 401 || statusNumber == 407 || statusCode[0] == '2') {
						lineReader.M();
						if (statusCode[0] == '2') {
							pendingStep = 6;
							state.X(awd);
							state.T(awe);
							await NegotiateCipherAsync();
						}
						else {
							pendingStep = 2;
						}
					}
					else {
						await NegotiateNtlmAsync(false, false);
						ReportFailure(118, statusLine);
						string errorMessage = "Firewall error while attempting digest authentication. Expected 401 or 407 but got: " + statusNumber.ToString() + " " + reasonPhrase;
						throw new TlsException(118, errorMessage);
					}
					break;
				case 2:
					statusLine = lineReader.K();
					// A blank line ends the headers: chunked bodies go to step 7 and others to
					// step 3. The blank line still passes through the header checks below.
					if (statusLine.Length == 0) {
						if (isChunked) {
							pendingStep = 7;
							break;
						}
						pendingStep = 3;
						state.X(false);
						state.T(EmptyArrays.ContentLength);
					}
					string headerName = HeaderParser.n(statusLine);
					string headerValue = HeaderParser.s(statusLine);
					// Content-Length clears isChunked, so the later of the two framing headers
					// decides how the body is read.
					if (TextHelper.TF(headerName, "Content-Length")) {
						contentLength = int.Parse(headerValue.Trim());
						bytesRead = 0;
						isChunked = false;
					}
					else if (TextHelper.TF(headerName, "Proxy-Authenticate")) {
						// The match ignores case, so a value such as "Digest realm=..." is handed
						// to awf.
						if (headerValue.ToLower(CultureInfo.InvariantCulture).Trim().StartsWith("digest",StringComparison.Ordinal)) {
							awf.d(headerValue);
						}
					}
					else if (TextHelper.TF(headerName, "Transfer-Encoding")) {
						if (headerValue.Length > 0) {
							if (TextHelper.TF(headerValue, "Chunked")) { 
								isChunked = true;
							}
						}
					}
					break;
				case 7:
					try {
						// Chunk sizes are read as hex, so "1a" gives 26. A size of 0 ends the body
						// and moves to the digest resend.
						contentLength = int.Parse(lineReader.K().Trim(), NumberStyles.HexNumber);
						bytesRead = 0;
						if (contentLength == 0) {
							state.X(false);
							state.T(EmptyArrays.ContentLength);
							pendingStep = 4;
						}
						else {
							pendingStep = 3;
						}
					} catch (Exception ex) {
						throw new TlsException(118, "Failed to parse trunked length: " + TlsException.K(ex));
					}
					break;
				case 3:
					// Example with a 10-byte chunk: a 6-byte buffer gives 6, below 10, so
					// bytesRead becomes 8. A following 4-byte buffer gives 12, which sends the
					// machine back to step 7. A non-chunked body that is complete falls into step
					// 4 in the same call.
					bytesRead = bytesRead + buffer.Length;
					if (!isChunked && bytesRead < contentLength) { break; }
					if (isChunked) {
						if (bytesRead < contentLength) {
							bytesRead = bytesRead + 2;
							break;
						}
						else {
							pendingStep = 7;
							break;
						}
					}
					else {
						pendingStep = 4;
					}
					goto case 4;
				case 4:
					// authInfo.F() is used when TextHelper.NN returns false for it. Otherwise the
					// target host and port are used.
					string host = !TextHelper.NN(authInfo.F()) ? authInfo.F() : (GetTargetHost() + ":" + GetTargetPort().ToString());
					awf.B(authInfo.U(), authInfo.V());
					awf.Y("CONNECT", host, EmptyArrays.ContentLength);
					string proxyAuthValue = awf.l();
					string request = "CONNECT " + GetTargetHost() + ":" + GetTargetPort().ToString() + " HTTP/1.0\r\n" +
						"Content-Length: 0\r\n" +
						"Proxy-Connection: Keep-Alive\r\n" +
						"Pragma: no-cache\r\n" +
						"Proxy-Authorization: " + proxyAuthValue + "\r\n" + BuildUserAgentHeader() + "\r\n";
					await OnHandshakeDataAsync(TextHelper.ToBytes(request));
					pendingStep = 5;
					break;
				case 5:
					statusLine = lineReader.K();
					spaceIndex = statusLine.IndexOf(" ", StringComparison.Ordinal);
					secondSpaceIndex = statusLine.IndexOf(" ", spaceIndex + 1, StringComparison.Ordinal);
					statusCode = TextHelper.K(statusLine, spaceIndex + 1, secondSpaceIndex);
					reasonPhrase = TextHelper.Tp(statusLine, secondSpaceIndex + 1);
					// Only the first character of the code is checked, so any 2xx status is
					// accepted.
					if (statusCode[0] != '2') {
						await NegotiateNtlmAsync(false, false);
						ReportFailure(118, options.K());
						string errorText = "Firewall error after digest authentication. Expected a status code beginning with 2 but got: " + statusCode + " " + reasonPhrase;
						throw new TlsException(118, errorText);
					}
					lineReader.M();
					pendingStep = 6;
					state.X(awd);
					state.T(awe);
					await NegotiateCipherAsync();
					break;
				case 6:
					break;
			}
			// Runs after every step, so success paths call lineReader.M twice.
			lineReader.M();
		}
	}

	/// <summary>
	/// Every handshake request is sent through this method to state.i.
	/// </summary>
	private async Task OnHandshakeDataAsync(byte[] data) {
		await state.i(data);
	}
	}
}
