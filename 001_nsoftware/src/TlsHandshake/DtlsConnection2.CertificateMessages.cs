/*
 * Turns DTLS handshake state into log text and outgoing handshake bodies for the client side:
 * record logging, fatal reports, the peer's heartbeat mode, a raw-public-key switch, and the
 * Certificate, CertificateRequest and CertificateVerify messages. The methods share connection
 * fields. CheckRawPublicKeyAsync sets closing, which BuildCertificateAsync reads as
 * SingleCertificate, so it has to run first. SetHeartbeatModeAsync writes sequenceCounter.
 * BuildCertificateVerifyAsync signs whatever handshakeBuffer holds when it is called, so it must
 * come after every earlier handshake message has been added.
 */
using System;
using System.Collections.Generic;

namespace TlsHandshake
{
	internal partial class DtlsConnection2 : ExpectSession, IAsyncSender
	{
		/// <summary>
		/// Logs a DTLS record with its content type and size.
		/// </summary>
		private async global::System.Threading.Tasks.Task LogRecordAsync(byte[] record, bool outgoing, byte[] decrypted)
		{
			// Logging is skipped only when peer verification is off and fewer than three flights
			// have passed; either condition alone turns it on.
			if (!verifyPeer && handshakeFlight < 3)
			{
				return;
			}
			TextBuffer message = new TextBuffer();
			TextBuffer description = new TextBuffer();
			// The first byte of a record selects the branch below; values not listed end in the
			// unknown-type text.
			int contentType = record[0];
			if (contentType == ContentTypeHandshake)
			{
				// The handshake type is read at the offset named by this constant, not from a
				// separate header parse.
				int handshakeType = record[ExtensionSignatureAlgorithms];
				switch (handshakeType)
				{
					case 1:
						description.Append("Handshake Protocol: Client Hello");
						break;
					case 2:
						description.Append("Handshake Protocol: Server Hello");
						break;
					case 3:
						description.Append("Handshake Protocol: Hello Verify Request");
						break;
					case 11:
						description.Append("Handshake Protocol: Certificate");
						break;
					case 12:
						description.Append("Handshake Protocol: Server Key Exchange");
						break;
					case 13:
						description.Append("Handshake Protocol: Certificate Request");
						break;
					case 15:
						description.Append("Handshake Protocol: Certificate Verify");
						break;
					case 14:
						description.Append("Handshake Protocol: Server Hello Done");
						break;
					case 16:
						description.Append("Handshake Protocol: Client Key Exchange");
						break;
					case 20:
						description.Append("Handshake Protocol: Finished");
						break;
					case 0:
						description.Append("Handshake Protocol: Hello Request");
						break;
					case 4:
						description.Append("Handshake Protocol: New Session Ticket");
						break;
					default:
						description.AppendFormat("Handshake Protocol: Unknown (%d)", handshakeType);
						break;
				}
			}
			else if (contentType == 20)
			{
				description.Append("ChangeCipherSpecProtocol: ChangeCipherSpec");
			}
			else if (contentType == ContentTypeAlert)
			{
				description.Append("Alert");
			}
			else if (contentType == ContentTypeApplicationData)
			{
				description.Append("Application Data Protocol: Application Data");
			}
			else if (contentType == ContentTypeHeartbeat)
			{
				int heartbeatType = record[ExtensionSignatureAlgorithms];
				switch (heartbeatType)
				{
					case 1:
						description.Append("Heartbeat Protocol: Heartbeat request");
						break;
					case 2:
						description.Append("Heartbeat Protocol: Heartbeat response");
						break;
					default:
						description.AppendFormat("Heartbeat Protocol: Unknown (%d)", heartbeatType);
						break;
				}
			}
			else
			{
				description.AppendFormat("Unknown SSL Content Type (%d)", contentType);
			}
			// The size shown is the decrypted length when decrypted bytes were supplied, otherwise
			// the raw record length; an empty decrypted array means no decryption.
			message.AppendFormat("[DTLS] %s %s (%d bytes)\r\n", outgoing ? "Outgoing" : "Incoming", description.GetText(), (decrypted.Length > 0) ? decrypted.Length : record.Length);
			if (decrypted.Length > 0)
			{
				// Decrypted bytes come first in the dump, followed by the raw record hex.
				message.AppendHex(decrypted);
				message.AppendFormatted("\r\n-----Decrypted (%d bytes)-----\r\n", record.Length);
			}
			message.AppendHex(record);
			await LogDataAsync(message.GetText(), "SSL").ConfigureAwait(false);
		}

		/// <summary>
		/// Reports a fatal condition with its reason and detail.
		/// </summary>
		private async global::System.Threading.Tasks.Task ReportFatalAsync(string reason, string detail)
		{
			await ReportAsync(2, reason, detail).ConfigureAwait(false);
		}

		/// <summary>
		/// Applies the heartbeat mode announced by the peer.
		/// </summary>
		private async global::System.Threading.Tasks.Task SetHeartbeatModeAsync(string mode)
		{
			// An empty mode string means the peer announced nothing, so nothing is logged or
			// changed.
			if (mode.Length == 0)
			{
				return;
			}
			await LogAsync("Peer KeepAlive Mode: " + mode, "Heartbeat").ConfigureAwait(false);
			if (heartbeatEnabled)
			{
				// A string that int.Parse rejects leaves this at 0, which the range check below
				// treats as illegal; "abc" fails just as "3" does.
				int heartbeatMode = 0;
				try
				{
					heartbeatMode = int.Parse(mode);
				}
				catch (Exception)
				{
				}
				if (heartbeatMode != 1 && heartbeatMode != 2)
				{
					// Only 1 and 2 are accepted; any other value waits on the retransmit step and
					// then aborts the handshake with an exception.
					await WaitForRetransmitAsync(2, 47).ConfigureAwait(false);
					throw new MailException("Heartbeat Mode illegal: " + heartbeatMode.ToString());
				}
				// The accepted mode is stored directly in sequenceCounter.
				sequenceCounter = heartbeatMode;
			}
		}

		/// <summary>
		/// Decides whether raw public keys are used instead of certificates.
		/// </summary>
		private async global::System.Threading.Tasks.Task CheckRawPublicKeyAsync(string sourceText, string sourceData)
		{
			// Both strings are parsed as byte lists, and a 2 in either one sets closing; the data
			// list is checked first, and the text list only if that found nothing.
			if (sessionOptions.UseRawPublicKey == true)
			{
				byte[] types = StringUtil.ParseBytes(sourceText);
				foreach (byte type in StringUtil.ParseBytes(sourceData))
				{
					if (type == 2)
					{
						// closing is only ever set to true here, never cleared, so an earlier true
						// value stays.
						closing = true;
						break;
					}
				}
				for (int i = 0; (i < types.Length) && (closing == false); i++)
				{
					if (types[i] == 2)
					{
						closing = true;
						break;
					}
				}
				if (closing)
				{
					await LogDetailAsync("Use Raw Public Key", "Info").ConfigureAwait(false);
				}
			}
		}

		/// <summary>
		/// Builds the ClientCertificate Message.
		/// </summary>
		private async global::System.Threading.Tasks.Task<byte[]> BuildCertificateAsync()
		{
			CertificateMessage2 message = new CertificateMessage2();
			// The raw-public-key flag from CheckRawPublicKeyAsync decides whether the message
			// carries a single certificate.
			message.SingleCertificate = closing;
			// With no client certificate an empty certificate list is still serialized; the log
			// line appears only when the peer both requested and required one.
			if (clientCertificate == null)
			{
				if ((pendingSecurityContext.ClientCertificateRequested == true) && (pendingSecurityContext.RequireClientCertificate == true))
				{
					await LogAsync("Client certificate is not specified.", "SSL").ConfigureAwait(false);
				}
			}
			else
			{
				Certificate2[] chain = null;
				try
				{
					Common.ObjectList trusted = new Common.ObjectList();
					// Certificates encoded in pskIdentity become extra anchors for chain building,
					// alongside those the chain builder already uses.
					if (!StringUtil.IsNullOrEmpty(pskIdentity))
					{
						CertificateCollection collection = new CertificateCollection();
						collection.LoadFromEncodedText(pskIdentity);
						Common.ObjectList certificates = collection.GetCertificates();
						for (int i = 0; i < certificates.Count; i++)
						{
							trusted.Add(new Certificate2(((CertificateData)certificates[i]).GetEncoded()));
						}
					}
					chain = clientCertificate.BuildChain(trusted);
					List<Certificate2> candidates = new List<Certificate2>();
					// Candidates for completing the chain are the entries from the listed CA
					// bundle paths followed by the pskIdentity certificates.
					List<Certificate2> systemCertificates = CertificateHelper.LoadSystemStoreEntries("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);
					for (int i = 0; i < systemCertificates.Count; i++)
					{
						candidates.Add(systemCertificates[i]);
					}
					for (int i = 0; i < trusted.Count; i++)
					{
						candidates.Add((Certificate2)trusted[i]);
					}
					List<Certificate2> chainList = new List<Certificate2>();
					for (int i = 0; i < chain.Length; i++)
					{
						chainList.Add(chain[i]);
					}
					// A chain that cannot be completed is reported but not fatal; the partial
					// chainList is still used.
					if (!CertificateHelper.TryCompleteChain(chainList, candidates))
					{
						await ReportErrorAsync(279, "Could not get certificate chain for our certificate").ConfigureAwait(false);
					}
					chain = chainList.ToArray();
				}
				catch (MailException)
				{
					await ReportErrorAsync(279, "Could not get certificate chain for our certificate").ConfigureAwait(false);
					// When chain building throws, the message falls back to the leaf certificate
					// alone.
					chain = new Certificate2[] { clientCertificate };
				}
				for (int i = 0; (chain != null) && (i < chain.Length); i++)
				{
					// For a chain of three, indices 0 and 1 are sent and 2 is skipped; a one-entry
					// chain still sends its single certificate because i > 0 fails.
					if ((i == (chain.Length - 1)) && (i > 0))
					{
						// The last certificate of a longer chain is not sent
						break;
					}
					byte[] encoded = chain[i].GetRawCertificate();
					// Certificates with no raw encoding are left out rather than sent as empty
					// entries.
					if ((encoded != null) && (encoded.Length > 0))
					{
						message.Certificates.Add(encoded);
					}
				}
			}
			if (clientCertificate != null)
			{
				await LogAsync("Certificate sent to peer", "SSL").ConfigureAwait(false);
			}
			return message.Serialize();
		}

		/// <summary>
		/// Builds the CertificateRequest Message.
		/// </summary>
		private async global::System.Threading.Tasks.Task<byte[]> BuildCertificateRequestAsync()
		{
			CertificateRequest2 request = new CertificateRequest2();
			// Two certificate types are offered, 1 and 64.
			request.CertificateTypes = new int[2];
			request.CertificateTypes[0] = 1;
			request.CertificateTypes[1] = 64;
			// Eleven entries are written below, so this constant must be at least 11 or the writes
			// throw IndexOutOfRangeException; a larger value leaves trailing zero entries.
			request.SignatureAlgorithms = new int[ExtensionEcPointFormats];
			request.SignatureAlgorithms[0] = 2052;
			request.SignatureAlgorithms[1] = 2053;
			request.SignatureAlgorithms[2] = 2054;
			request.SignatureAlgorithms[3] = 1025;
			request.SignatureAlgorithms[4] = 1281;
			request.SignatureAlgorithms[5] = 1537;
			request.SignatureAlgorithms[6] = 513;
			request.SignatureAlgorithms[7] = 1027;
			request.SignatureAlgorithms[8] = 1283;
			request.SignatureAlgorithms[9] = 1539;
			request.SignatureAlgorithms[10] = 515;
			TextBuffer log = new TextBuffer();
			byte[] result = request.Encode(log);
			// Encode writes diagnostics into the buffer, and they are logged only when there are
			// any.
			if (log.GetLength() > 0)
			{
				await LogDetailAsync(log.GetText(), "SSL").ConfigureAwait(false);
			}
			return result;
		}

		/// <summary>
		/// Builds the CertificateVerify Message.
		/// </summary>
		private async global::System.Threading.Tasks.Task<byte[]> BuildCertificateVerifyAsync()
		{
			int selectedAlgorithm = -1;
			int keyAlgorithm = clientCertificate.GetKeyAlgorithm(); // signature type of our certificate (same as public key type)
			// The peer's list order decides: the first entry that matches our key algorithm wins,
			// and keyAlgorithm values other than 1, 3 and 4 never match.
			foreach (int algorithm in pendingSecurityContext.PeerSignatureAlgorithms)
			{
				if (keyAlgorithm == 1)
				{
					// Key algorithm 1 accepts exactly the first seven codes offered in
					// BuildCertificateRequestAsync.
					if ((algorithm != 2052) && (algorithm != 2053) && (algorithm != 2054) && (algorithm != 1025) && (algorithm != 1281) && (algorithm != 1537) && (algorithm != 513))
					{
						continue;
					}
					selectedAlgorithm = algorithm;
					break;
				}
				if (keyAlgorithm == 3)
				{
					// Key algorithm 3 accepts the last four codes offered in the request.
					if ((algorithm != 1027) && (algorithm != 1283) && (algorithm != 1539) && (algorithm != 515))
					{
						continue;
					}
					selectedAlgorithm = algorithm;
					break;
				}
				if (keyAlgorithm == 4)
				{
					// For key algorithm 4 the curve id from the extracted key picks the single
					// acceptable code: curve 3 needs 2055 and curve 4 needs 2056.
					int curve = ((AlgorithmParameters)CertificateHelper.ExtractEdKey(clientCertificate)).CurveId;
					if ((curve == 3) && (algorithm == 2055))
					{
						selectedAlgorithm = algorithm;
						break;
					}
					if ((curve == 4) && (algorithm == 2056))
					{
						selectedAlgorithm = algorithm;
						break;
					}
				}
			}
			// No match ends the handshake: wait on retransmit, log, then throw error 276.
			if (selectedAlgorithm == -1)
			{
				await WaitForRetransmitAsync(2, 40).ConfigureAwait(false);
				await LogErrorAsync("No supported SignatureAndHashAlgorithms").ConfigureAwait(false);
				throw new MailException(276, "No supported SignatureAndHashAlgorithms");
			}
			ByteBuffer2 writer = new ByteBuffer2();
			byte[] signature = null;
			try
			{
				// The signature covers every handshake message buffered so far, hashed with the
				// algorithm's hash name.
				byte[] handshakeMessages = handshakeBuffer.ToArray();
				await LogBytesAsync("Calc certificate verify, hsMessages:", handshakeMessages).ConfigureAwait(false);
				string hashName = TlsConstants.GetHashAlgorithmName(selectedAlgorithm);
				// PSS padding is used only for codes 2052 to 2054; every other code is signed
				// without it.
				bool usePss = (selectedAlgorithm == 2052) || (selectedAlgorithm == 2053) || (selectedAlgorithm == 2054);
				signature = pendingSecurityContext.Sign(handshakeMessages, hashName, usePss);
				await LogBytesAsync("Calc certificate verify, signature:", signature).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// Any signing failure is rewrapped as a MailException so callers see one exception
				// type.
				throw new MailException(ex);
			}

			// 2 byte algorithm identifier + 2 byte signature len + sig len;
			writer.WriteUInt16(selectedAlgorithm);
			// For a 256-byte signature the result is 2 + 2 + 256 = 260 bytes.
			writer.WriteUInt16(signature.Length);
			writer.WriteBytes(signature);
			return writer.ToArray();
		}
	}
}
