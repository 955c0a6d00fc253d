/*
 * Parses TLS handshake bytes that arrive in pieces and sends each whole message to its handler.
 * ProcessHandshakeData joins any bytes left over from the last call with the new data, then cuts
 * out complete messages for ProcessHandshakeMessage. Each message is added to the shared
 * HandshakeMessages transcript. The one SSL 2.0 record type it accepts is a ClientHello.
 * StartAsync sets up the transport and session state before any of this runs.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	internal partial class TlsClientHandshake : IAsyncStream {
		/// <summary>
		/// The message is read from its own reader, and bodyEnd covers the 4-byte header plus the
		/// body. For example, a 40-byte body gives bodyEnd 44.
		/// </summary>
		private async Task ProcessHandshakeMessage(HandshakeReader buffer) {
			int position = buffer.Position();
			byte messageType = buffer.ReadByte();
			int messageLength = buffer.ReadUInt24();
			int bodyEnd = messageLength + 4;
			switch (messageType) {
				case 0:
					await ProcessHelloRequest(buffer, messageLength);
					break;
				case 1:
					// The transcript is started again for a ClientHello unless this side sends a
					// certificate chain and a HelloRetryRequest was already received. In that case
					// the earlier messages stay in the transcript.
					if (!SendCertificateChain || Context == null || !Context.HelloRetryRequestReceived) {
						HandshakeMessages = new HandshakeReader();
					}
					AddToTranscript(messageType, buffer, position, bodyEnd);
					if (DebugLogging) {
						LogBytes("ClientHello", buffer.Slice(position, bodyEnd));
					}
					await ProcessClientHello(buffer, messageLength);
					break;
				case 2:
					if (DebugLogging) {
						LogBytes("ServerHello", buffer.Slice(position, bodyEnd));
					}
					AddToTranscript(messageType, buffer, position, bodyEnd);
					await ProcessServerHello(buffer, messageLength);
					break;
				case 6:
					if (DebugLogging) {
						LogBytes("Tls_1_3_HELLO_RETRY_REQUEST", buffer.Slice(position, bodyEnd));
					}
					AddToTranscript(messageType, buffer, position, bodyEnd);
					await ProcessHelloRetryRequest(buffer, messageLength);
					break;
				case 8:
					if (DebugLogging) {
						LogBytes("EncryptedExtensions", buffer.Slice(position, bodyEnd));
					}
					AddToTranscript(messageType, buffer, position, bodyEnd);
					// The parser returns how many bytes it read, and any mismatch with the
					// declared length sends alert 50. No exception is thrown here.
					if ((await ParseEncryptedExtensions(buffer)) != messageLength) {
						await SendAlert(50, "Invalid Encrypted Extensions length.");
					}
					break;
				case 11:
					if (DebugLogging) {
						LogBytes("CERTIFICATE", buffer.Slice(position, bodyEnd));
					}
					AddToTranscript(messageType, buffer, position, bodyEnd);
					await ProcessCertificate(buffer, messageLength);
					break;
				case 12:
					AddToTranscript(messageType, buffer, position, bodyEnd);
					await HandleServerKeyExchange(buffer, messageLength);
					break;
				case 13:
					AddToTranscript(messageType, buffer, position, bodyEnd);
					// SendCertificateChain picks which handler reads a CertificateRequest.
					if (SendCertificateChain) {
						await HandleCertificateRequestAsServer(buffer, messageLength);
					}
					else {
						await ProcessCertificateRequest(buffer, messageLength);
					}
					break;
				case 14:
					AddToTranscript(messageType, buffer, position, bodyEnd);
					await ProcessServerHelloDone(messageLength);
					break;
				case 15:
					if (DebugLogging) {
						LogBytes("CERTIFICATE_VERIFY", buffer.Slice(position, bodyEnd));
					}
					// CertificateVerify and Finished are added to the transcript only after they
					// are processed, so their checks run on the transcript without the message
					// itself.
					await ProcessCertificateVerify(buffer, messageLength);
					AddToTranscript(messageType, buffer, position, bodyEnd);
					break;
				case 16:
					AddToTranscript(messageType, buffer, position, bodyEnd);
					await ProcessClientKeyExchange(buffer, messageLength);
					// Session keys are derived only once the ClientKeyExchange has been processed
					// into Context.
					DeriveSessionKeys(Context);
					break;
				case 20:
					if (DebugLogging) {
						LogBytes("FINISHED", buffer.Slice(position, bodyEnd));
					}
					await ProcessFinished(buffer, messageLength);
					AddToTranscript(messageType, buffer, position, bodyEnd);
					// With SendCertificateChain set, a pending reply Finished is sent, with a
					// ticket flushed first if one is issued. Otherwise ChangeCipherSpec and
					// Finished are sent when resumption and renegotiation are both true or both
					// false. OnHandshakeComplete runs on every path.
					if (SendCertificateChain) {
						if (Context.FinishedPending) {
							SetFinishedPending(false);
							if (Context.IssueSessionTicket) {
								await SendNewSessionTicket();
								await FlushHandshakeRecords();
							}
							await SendFinished(Context);
						}
						CompleteHandshake(Context);
					}
					else if ((IsResumption && IsRenegotiation) || (!IsResumption && !IsRenegotiation)) {
						await SendChangeCipherSpec();
						await SendFinished(Context);
					}
					await OnHandshakeComplete();
					break;
				case 4:
					if (DebugLogging) {
						LogBytes("NEW_SESSION_TICKET", buffer.Slice(position, bodyEnd));
					}
					if (ParseNewSessionTicket(buffer) != messageLength) {
						await SendAlert(50, "Invalid NEW_SESSION_TICKET length.");
					}
					break;
				default:
					// Unknown types are only logged, with no alert.
					Log("Unexpected Handshake message: " + messageType.ToString());
					break;
			}
		}

		private async Task ProcessHandshakeData(byte[] data) {
			HandshakeReader buffer = null;
			int pendingLength = PendingHandshakeData != null ? PendingHandshakeData.Length : 0;
			buffer = new HandshakeReader(pendingLength + data.Length);
			if (pendingLength > 0) {
				buffer.Write(PendingHandshakeData);
			}
			buffer.Write(data);
			buffer.Reset();
			// The loop needs at least the 4-byte header, so a zero-length message is dispatched
			// too.
			while (buffer.Remaining() >= 4) {
				// This reads the 3-byte length after the type byte without moving the position.
				int messageLength = ByteArrayUtil.ToInt32(buffer.Slice(buffer.Position() + 1, 3), 0, 3);
				// If a message is incomplete, parsing stops. For example, with 10 bytes left and a
				// declared length of 8, 12 bytes are needed, so all 10 wait for the next call.
				if (buffer.Remaining() < messageLength + 4) {
					break;
				}
				HandshakeReader message = new HandshakeReader(buffer.ReadBytes(messageLength + 4));
				await ProcessHandshakeMessage(message);
			}
			// Any unparsed tail is kept here and put in front of the next data.
			PendingHandshakeData = buffer.ReadBytes(buffer.Remaining());
		}

		private async Task ProcessSslV2Record(HandshakeReader buffer) {
			buffer.Reset();
			// The top bit of the 2-byte SSL 2.0 header is masked off, which leaves a 15-bit
			// length.
			int length = buffer.ReadUInt16() & 0x7FFF;
			byte messageType = buffer.ReadByte();
			if (messageType == 1) {
				HandshakeMessages = new HandshakeReader();
				// The transcript starts at offset 2, just after the length header.
				AddToTranscript(messageType, buffer, 2, length);
				await ProcessSslV2ClientHello(buffer);
			}
			else {
				throw new HandshakeException(UnsupportedProtocolError, "SSL 2.0 not supported");
			}
		}

		private async Task StartAsync(IAsyncByteStream settings) {
			Transport = settings;
			try {
				// Earlier session state is cleared before a cached session may be loaded.
				PendingSession = Context = null;
				NegotiatedProtocol = "";
				if (IsResumption) {
					await LoadCachedSession();
				}
				else {
					HandshakeState = 2;
				}
			}
			catch (Exception failure) {
				// The failure is handled first, then wrapped and rethrown to the caller.
				await HandleHandshakeFailure(failure);
				throw new HandshakeException(failure);
			}
		}
	}
}
