/*
 * Handles the client-certificate part of a handshake as the receiving side. It parses a
 * Certificate message in one of two layouts, checks the CertificateVerify signature over the
 * buffered handshake bytes, and turns a Diffie-Hellman ClientKeyExchange into a master secret. The
 * handlers share handshakeState: the certificate handlers set PeerCertificate and sometimes
 * KeyAgreement, and the later handlers read them. connectionState records progress: 4 after a
 * certificate (in strict legacy mode only when no certificate is present does it stay unchanged)
 * and 8 after a verified signature. Each handler calls SendTextAsync with its message name when
 * the state is not the expected one, then carries on processing.
 */
using System;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
	internal partial class ClientHandshake : HandshakeBase, ITlsConnection
	{
		/// <summary>
		/// Parses the certificate list from the reader's whole buffer, starting at the reader's
		/// current position. The first entry becomes the peer certificate, and the full list goes
		/// to VerifyPeerCertificateAsync as the chain.
		/// </summary>
		private async Task ProcessCertificateAsync(ByteBuffer2 reader)
		{
			await NotifyCloseAsync("Certificate message received").ConfigureAwait(continueOnCapturedContext: false);
			if (!(connectionState == 3 || connectionState == ReadingState))
			{
				await SendTextAsync("Certificate").ConfigureAwait(continueOnCapturedContext: false);
			}
			// Parse receives the start offset inside a one-element array.
			int[] offsets = new int[1] { reader.GetPosition() };
			CertificateMessage certificateMessage = new CertificateMessage(true);
			certificateMessage.Parse(reader.GetBuffer(), offsets);
			// An empty list leaves PeerCertificate as it already was, so the null checks below see
			// that earlier value.
			if (certificateMessage.CertificateList.Count > 0)
			{
				handshakeState.PeerCertificate = new Certificate2((byte[])certificateMessage.CertificateList[0]);
			}
			// Throws only when there is no certificate, strictChecking is false and serverMode is
			// true; any other combination falls through.
			if (handshakeState.PeerCertificate == null && !strictChecking && serverMode)
			{
				throw new MailException(ErrorUnrecognizedSsl, "Client did not send any certificates and SSLAuthenticateClients is true");
			}
			// Without a certificate, the state still becomes 4 and verification and key setup are
			// skipped, so a following CertificateVerify passes its state check.
			if (handshakeState.PeerCertificate == null)
			{
				connectionState = 4;
				return;
			}
			await VerifyPeerCertificateAsync(handshakeState.PeerCertificate, certificateMessage.CertificateList).ConfigureAwait(continueOnCapturedContext: false);
			// For key-exchange kinds 13 and 14, builds a KeyAgreement whose local key pair is the
			// EC key taken from the peer certificate, and stores it for the later key exchange.
			if (handshakeState.CipherSuite.KeyExchange.GetKind() == 13 || handshakeState.CipherSuite.KeyExchange.GetKind() == 14)
			{
				KeyAgreement keyAgreement = KeyAgreement.CreateGroup();
				EcdhKeyExchange ecdh = (EcdhKeyExchange)(object)keyAgreement;
				AlgorithmParameters keyPair = (AlgorithmParameters)CertificateHelper.ExtractEcKey(handshakeState.PeerCertificate);
				ecdh.SetLocalKeyPair(keyPair);
				handshakeState.KeyAgreement = keyAgreement;
			}
			connectionState = 4;
			// ocspResponse is overwritten with the certificate's signature algorithm.
			ocspResponse = handshakeState.PeerCertificate.GetSignatureAlgorithm();
		}

		/// <summary>
		/// Reads the list by hand: a 24-bit total length, then for each entry a 24-bit length
		/// followed by its bytes. For example, with a total of 10 and one 7-byte entry, j goes 3
		/// then 10 and the loop ends. An empty entry adds only 3 to j. Without secure
		/// renegotiation, the loop stops after the first non-empty certificate.
		/// </summary>
		private async Task ProcessLegacyCertificateAsync(ByteBuffer2 reader)
		{
			await NotifyCloseAsync("Certificate message received").ConfigureAwait(continueOnCapturedContext: false);
			// The expected state depends on the mode: 1 when strictChecking is set, 3 otherwise.
			if ((strictChecking && connectionState != 1) || (!strictChecking && connectionState != 3))
			{
				await SendTextAsync("Certificate").ConfigureAwait(continueOnCapturedContext: false);
			}
			ObjectList certificates = new ObjectList();
			int totalLength = reader.ReadUInt24();
			int j = 0;
			int i;
			byte[] item;
			while (j < totalLength)
			{
				i = reader.ReadUInt24();
				j += 3;
				if (i > 0)
				{
					item = reader.ReadBytes(i);
					certificates.Add(item);
					j += i;
					if (!IsSecureRenegotiation())
					{
						break;
					}
				}
			}
			if (certificates.Count > 0)
			{
				handshakeState.PeerCertificate = new Certificate2((byte[])certificates[0]);
			}
			if (handshakeState.PeerCertificate == null && !strictChecking && serverMode)
			{
				throw new MailException(ErrorUnrecognizedSsl, "Client did not send any certificates and SSLAuthenticateClients is true");
			}
			if (handshakeState.PeerCertificate == null)
			{
				// In strict mode the state is left unchanged when no certificate was found.
				if (!strictChecking)
				{
					connectionState = 4;
				}
				return;
			}
			await VerifyPeerCertificateAsync(handshakeState.PeerCertificate, certificates).ConfigureAwait(continueOnCapturedContext: false);
			if (handshakeState.CipherSuite.KeyExchange.GetKind() == 13 || handshakeState.CipherSuite.KeyExchange.GetKind() == 14)
			{
				KeyAgreement keyAgreement = KeyAgreement.CreateGroup();
				EcdhKeyExchange ecdh = (EcdhKeyExchange)(object)keyAgreement;
				AlgorithmParameters keyPair = (AlgorithmParameters)CertificateHelper.ExtractEcKey(handshakeState.PeerCertificate);
				ecdh.SetLocalKeyPair(keyPair);
				handshakeState.KeyAgreement = keyAgreement;
			}
			if (!strictChecking)
			{
				connectionState = 4;
			}
			ocspResponse = handshakeState.PeerCertificate.GetSignatureAlgorithm();
		}

		private async Task ProcessCertificateVerifyAsync(ByteBuffer2 reader)
		{
			await NotifyCloseAsync("CertificateVerify message received").ConfigureAwait(continueOnCapturedContext: false);
			if (connectionState != 4)
			{
				await SendTextAsync("CertificateVerify").ConfigureAwait(continueOnCapturedContext: false);
			}
			int[] offsets = new int[1] { reader.GetPosition() };
			PreSharedKeyIdentity verifyMessage = new PreSharedKeyIdentity(true);
			verifyMessage.Parse(reader.GetBuffer(), offsets);
			handshakeState.SignatureScheme = verifyMessage.ObfuscatedTicketAge;
			// Scheme logging happens only when compressionEnabled is set.
			if (compressionEnabled)
			{
				await LogInfoAsync("CertificateVerify SignatureScheme:" + TlsConstants.SignatureSchemeName(verifyMessage.ObfuscatedTicketAge)).ConfigureAwait(continueOnCapturedContext: false);
			}
			byte[] signature = verifyMessage.Identity;
			await LogBytesAsync("signature", signature).ConfigureAwait(continueOnCapturedContext: false);
			byte[] handshakeBytes = GetBufferBytes();
			await LogBytesAsync("data for h2 : hsMessages", handshakeBytes).ConfigureAwait(continueOnCapturedContext: false);
			byte[] toVerify = handshakeState.BuildVerifyContent(handshakeBytes, false);
			await LogBytesAsync("toVerify", toVerify).ConfigureAwait(continueOnCapturedContext: false);
			string shType = TlsConstants.HashNameForScheme(handshakeState.SignatureScheme);
			bool padding = handshakeState.UsesPssPadding(handshakeState.SignatureScheme);
			// On failure the state stays unchanged and the exception ends the handshake.
			if (!handshakeState.VerifySignature(toVerify, signature, shType, padding))
			{
				await NotifyCloseAsync("Could not validate client certificate verify message").ConfigureAwait(continueOnCapturedContext: false);
				throw new MailException(ErrorUnrecognizedSsl, "Could not verify certificate verify signature");
			}
			ocspResponse = DescribeSignature(handshakeState.PeerCertificate, shType, false);
			connectionState = 8;
		}

		/// <summary>
		/// The 16-bit scheme field is read only when UsesSignatureAlgorithms is true. The signature
		/// is 16-bit length-prefixed. The raw handshake bytes are verified without PSS.
		/// </summary>
		private async Task ProcessLegacyCertificateVerifyAsync(ByteBuffer2 reader)
		{
			await NotifyCloseAsync("CertificateVerify message received").ConfigureAwait(continueOnCapturedContext: false);
			if (connectionState != 4)
			{
				await SendTextAsync("CertificateVerify").ConfigureAwait(continueOnCapturedContext: false);
			}
			string sHAType = "";
			if (handshakeState.UsesSignatureAlgorithms())
			{
				int scheme = reader.ReadUInt16();
				sHAType = SignatureSchemeHashName(scheme);
				if (compressionEnabled)
				{
					await LogInfoAsync("CertificateVerify SignatureScheme:" + TlsConstants.SignatureSchemeName(scheme)).ConfigureAwait(continueOnCapturedContext: false);
				}
			}
			byte[] signature = reader.ReadBytes(reader.ReadUInt16());
			await LogBytesAsync("signature", signature).ConfigureAwait(continueOnCapturedContext: false);
			byte[] handshakeBytes = GetBufferBytes();
			await LogBytesAsync("data for h2 : hsMessages", handshakeBytes).ConfigureAwait(continueOnCapturedContext: false);
			bool blOldMD5 = handshakeState.PeerCertificate.GetKeyAlgorithm() == 1;
			// With no scheme, the hash is MD5SHA1 for key algorithm 1 and SHA1 otherwise. For key
			// algorithm 1, PrfHash 1 gives SHA256 and PrfHash 2 gives SHA384; for example, PrfHash
			// 2 yields SHA384.
			if (sHAType.Length == 0)
			{
				string defaultHash = (blOldMD5 ? "MD5SHA1" : "SHA1");
				sHAType = defaultHash;
				if (blOldMD5 && handshakeState.PrfHash == 1)
				{
					sHAType = "SHA256";
				}
				if (blOldMD5 && handshakeState.PrfHash == 2)
				{
					sHAType = "SHA384";
				}
			}
			if (!handshakeState.VerifySignature(handshakeBytes, signature, sHAType, false))
			{
				await NotifyCloseAsync("Could not validate client certificate verify message").ConfigureAwait(continueOnCapturedContext: false);
				throw new MailException(ErrorUnrecognizedSsl, "Could not verify certificate verify signature");
			}
			ocspResponse = DescribeSignature(handshakeState.PeerCertificate, sHAType, false);
			connectionState = 8;
		}

		/// <summary>
		/// Relies on handshakeState.KeyAgreement already being set. The public key is 16-bit
		/// length-prefixed.
		/// </summary>
		private async Task ProcessDhClientKeyExchangeAsync(ByteBuffer2 reader)
		{
			await NotifyCloseAsync("ClientKeyExchange with client's diffie-hellman public key received").ConfigureAwait(continueOnCapturedContext: false);
			byte[] publicKeyBytes = reader.ReadBytes(reader.ReadUInt16());
			if (publicKeyBytes.Length != 0)
			{
				handshakeState.KeyAgreement.SetPeerPublicKey(publicKeyBytes);
			}
			else
			{
				// An empty key always throws, with a different error depending on whether a peer
				// certificate exists.
				if (handshakeState.PeerCertificate == null)
				{
					throw new MailException(ErrorUnrecognizedSsl, "Client has no certificate and didn't provide DH keys");
				}
				throw new MailException(ErrorProtocolVersion, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
			}
			// The shared secret is traced in hex and then passed to DeriveMasterSecret.
			byte[] secret = handshakeState.KeyAgreement.GetSecret();
			await TraceAsync(HandshakeState.ToHexString(secret)).ConfigureAwait(continueOnCapturedContext: false);
			DeriveMasterSecret(secret);
		}
	}
}
