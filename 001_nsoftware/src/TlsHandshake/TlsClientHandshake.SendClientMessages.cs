/*
 * Builds and sends the outgoing handshake messages of a TLS/SSL handshake: the client hello in
 * SSLv2 or current form, client key exchange, certificate verify and change cipher spec, plus the
 * server key exchange used in the server role. Most messages are started with
 * BeginHandshakeMessage and handed to SendHandshakeMessage, and all methods share the instance
 * state Context, HandshakeMessages and HandshakeState. The hello methods reset that state, so they
 * must run before the key exchange methods. ProcessServerFlight picks a key exchange sender and
 * then finishes key derivation, while SendChangeCipherSpec switches the outgoing record writer and
 * cipher state.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
internal partial class TlsClientHandshake : IAsyncStream {
		/// <summary>
		/// Does nothing when no client certificate is set. Otherwise it signs a digest of the
		/// accumulated handshake messages and writes the signature with a two-byte length prefix.
		/// </summary>
		private async Task SendCertificateVerify() {
			if (ClientCertificate != null) {
				var message = BeginHandshakeMessage(15);
				byte[] handshakeMessages = GetHandshakeMessages();
				LogBytes("Calc certificate verify, hsMessages:", handshakeMessages);

				byte[] toVerify = null;

				// Picks the signed content in one of three ways: TLS 1.3 content built with the
				// transcript hash, a scheme-specific hash, or, for older versions, a combined
				// MD5/SHA1 hash when GetKeyAlgorithm returns 1 and plain SHA1 otherwise.
				if (Context.IsTls13())
					toVerify = BuildSignatureContent(null, Context.TranscriptHash, handshakeMessages);
				else if (Context.UsesSignatureScheme())
					toVerify = Context.HashForSignature(handshakeMessages, true);
				else
					toVerify = Context.Certificate.GetKeyAlgorithm() == 1 ? Context.ComputeMd5Sha1(handshakeMessages) : HmacFactory.CreateHash("SHA1").ComputeHash(handshakeMessages);

				LogBytes("Calc certificate verify, toVerify:", toVerify);

				byte[] signature = Context.Sign(toVerify);

				LogBytes("Calc certificate verify, signature:", signature);

				// A non-RSA key always gets "sha1-dsa". An RSA key gets "sha256-rsa" when
				// HashAlgorithm is 1, "sha384-rsa" when it is 2, and "sha1-rsa" otherwise.
				if (Context.UsesSignatureAlgorithms()) {
					bool isRsa = Context.Certificate.GetKeyAlgorithm() == 1;
					string hashName = "sha1";
					if (isRsa && Context.HashAlgorithm == 1)
						hashName = "sha256";
					if (isRsa && Context.HashAlgorithm == 2)
						hashName = "sha384";
					message.WriteBytes(EncodeSignatureAlgorithms(hashName + (isRsa ? "-rsa" : "-dsa")));
				} else if (Context.UsesSignatureScheme())
					message.WriteUInt16(Context.SignatureScheme);

				message.WriteUInt16(signature.Length);
				message.WriteBytes(signature);
				await SendHandshakeMessage(message);
			}
		}

		private async Task SendChangeCipherSpec() {
			var message = new HandshakeReader();
			message.WriteByte(1);
			// The change cipher spec record is sent before the writer is replaced, so it still
			// goes out under the old write state.
			await SendAlertMessage(ChangeCipherSpecType, Context.RecordVersion, message);
			// When deferred, the new writer is parked on PendingStream instead of being installed
			// right away, and an existing WriteContext is kept.
			if (DeferWriteContext) {
				PendingRecordWriter = Context.CreateRecordWriter();
				PendingRecordWriter.Attach(PendingStream);
			} else
				SetRecordWriter(Context.CreateRecordWriter());

			if (!DeferWriteContext || WriteContext == null)
				WriteContext = Context;

			WriteContext.CipherState = Context.CipherState;
			WriteContext.CipherState.Activate();
			Log("ChangeCipherSpec message sent. Switching write context");
		}

		private async Task SendConditionalMessage() {
			if (IsCertificateRequested() && !UsesTls13())
				await SendClientCertificateMessages();
			else
				await SendFinishedMessage();
		}

		private async Task ProcessServerFlight() {
			// After any key exchange message has been sent, CompleteKeyExchange runs on the same
			// context.
			switch (Context.CipherState.PrfParameters.GetKeyExchange()) {
			case 1:
			case 2:
				await SendDhClientKeyExchange();
				break;
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
				await SendEcdhClientKeyExchange();
				break;
			default:
				await SendRsaClientKeyExchange();
				break;
			}

			CompleteKeyExchange(Context);
		}

		private async Task SendWithLock() {
			// Double-checked: the unlocked test skips the lock on the common path, and the retest
			// under SendLock ensures the control record is sent only once when several callers
			// race.
			if (HandshakeState != ChangeCipherSpecType) {
				await SendLock.WaitAsync();
				try {
					if (HandshakeState != ChangeCipherSpecType) {
						await SendControlRecord(1, 0);
						HandshakeState = ChangeCipherSpecType;
					}
				} finally { SendLock.Release(); }
			}
		}

		private async Task SendSslv2ClientHello() {
			// Starts a fresh handshake: it drops any pending session and restarts the message
			// transcript and context.
			HandshakeState = 0;
			PendingSession = null;
			HandshakeMessages = new HandshakeReader();
			Context = CreateContext();
			var message = new HandshakeReader();
			// Placeholder for the two-byte record header, which is patched once the final length
			// is known.
			message.WriteUInt16(0);
			message.WriteMessageType(1); // SSLv2 ClientHello

			Context.ProtocolVersion = SelectProtocolVersion();
			message.WriteVersion(Context.ProtocolVersion);

			Log(DescribeProtocol()); // Protocol

			int[] cipherSuites = CipherSuiteNames.GetCipherSuites(CipherSuitesSetting, Context.ProtocolVersion, CipherStrength, CipherOptions, ByteArrays.None);
			byte[] sessionId = Context.SessionId;

			if (sessionId == null)
				sessionId = ByteArrays.Empty;

			// Each SSLv2 cipher entry takes three bytes, so 10 suites give a field length of 30.
			// The challenge length is fixed at 16.
			message.WriteUInt16(cipherSuites.Length * 3);
			message.WriteUInt16(sessionId.Length);
			message.WriteUInt16(16);

			for (int index = 0; index < cipherSuites.Length; index++)
				message.WriteUInt24(cipherSuites[index]);

			Log(DescribeCipherSuites(cipherSuites)); // CipherSuites (SSLv2 format)
			message.WriteBytes(sessionId); // SessionID

			// Zeroing the first 16 bytes and sending bytes 16 to 31 as the challenge leaves
			// ClientRandom equal to the challenge with 16 leading zero bytes.
			for (int position = 0; position < 16; position++)
				Context.ClientRandom[position] = 0;

			message.WriteRange(Context.ClientRandom, 16, 16); // Challenge

			int recordLength = message.GetLength() - 2;
			// Sets the high bit of the SSLv2 two-byte header. For example, a body of 40 bytes
			// becomes 32768 | 40 = 32808.
			recordLength = (recordLength & 32767) | 32768;
			message.SetUInt16(0, recordLength);

			// The transcript gets the message without its two-byte record header.
			HandshakeMessages.WriteRange(message.GetBuffer(), 2, message.GetLength() - 2);

			await SendRecord(message);
			Log("ClientHello (SSL2) message sent");
		}

		private async Task SendClientHello() {
			HandshakeState = 0;
			PendingSession = null;
			// The transcript and context are kept only on a TLS 1.3 retry after a
			// HelloRetryRequest, so the second hello extends the first transcript.
			if (HandshakeMessages == null || !UsesTls13() || (Context != null && !Context.HelloRetryRequestReceived)) {
				HandshakeMessages = new HandshakeReader();
				Context = CreateContext();
			}

			Context.ProtocolVersion = SelectProtocolVersion();
			// RecordVersion follows the protocol version unless a certificate chain is being sent
			// or this is a retry.
			if (!SendCertificateChain && !Context.HelloRetryRequestReceived)
				Context.RecordVersion = Context.ProtocolVersion;

			// For TLS 1.3 the suite list is chosen with the fixed version value 772 instead of the
			// context's protocol version.
			CipherSuiteList = CipherSuiteNames.GetCipherSuites(CipherSuitesSetting, UsesTls13() ? 772 : Context.ProtocolVersion, CipherStrength, CipherOptions, ByteArrays.None);
			Log(DescribeProtocol()); // Protocol
			Log(DescribeCipherSuites(CipherSuiteList));

			var message = BuildClientHello();
			if (VerboseLogging == true)
				LogBytes("ClientHello", message.ToArray());
			await SendHandshakeMessage(message);
			Log("ClientHello message sent");
		}

		private async Task SendDhClientKeyExchange() {
			Context.KeyAgreement.ValidateKeySize();

			byte[] publicKey = Context.KeyAgreement.GetPaddedPublicKey();

			HandshakeReader message = BeginHandshakeMessage(16);
			// An odd-length padded key loses its first byte. For example, 129 bytes are sent as
			// 128 with a length of 128.
			if ((publicKey.Length & 1) != 0) {
				message.WriteUInt16(publicKey.Length - 1);
				message.WriteRange(publicKey, 1, publicKey.Length - 1);
			} else {
				message.WriteUInt16(publicKey.Length);
				message.WriteBytes(publicKey);
			}

			await SendHandshakeMessage(message);
			Log("ClientKeyExchange message with Diffie-Hellman public key sent");

			byte[] sharedSecret = Context.KeyAgreement.GetSharedSecret();
			// The master secret is derived from the shared secret with leading zeros stripped,
			// while the unstripped value is what gets stored.
			DeriveMasterSecret(CipherSuitePolicy.StripLeadingZeros(sharedSecret));
			StorePremasterSecret(sharedSecret);
		}

		private async Task SendEcdhClientKeyExchange() {
			Context.KeyAgreement.ValidateKeySize();

			byte[] publicKey = Context.KeyAgreement.ExportPublicKey();
			int keyLength = publicKey.Length;
			var message = BeginHandshakeMessage(16);
			message.WriteByte(keyLength);
			message.WriteBytes(publicKey);
			await SendHandshakeMessage(message);
			Log("ClientKeyExchange message with Elliptic Curve Diffie-Hellman public key sent");

			byte[] sharedSecret = Context.KeyAgreement.GetSharedSecret();
			// Unlike the DH path, the ECDH shared secret is used unstripped for both derivation
			// and storage.
			DeriveMasterSecret(sharedSecret);
			StorePremasterSecret(sharedSecret);
		}

		private async Task SendServerKeyExchangeDh() {
			var message = BeginHandshakeMessage(ServerKeyExchangeType);

			DiffieHellman keyAgreement = DiffieHellman.CreateResponder();
			keyAgreement.Initialize(Context.SecurityParameters.PrfParameters.IsExportable(), DhKeySize, false);
			byte[] prime = CipherSuitePolicy.StripLeadingZeros(keyAgreement.GetPrimeBytes());
			byte[] generator = keyAgreement.GetGeneratorBytes();
			byte[] publicKey = CipherSuitePolicy.StripLeadingZeros(keyAgreement.ExportPublicKey());
			// The capacity covers the three values plus their three two-byte length prefixes.
			HandshakeReader parameters = new HandshakeReader(prime.Length + generator.Length + publicKey.Length + 6);
			parameters.WriteUInt16(prime.Length);
			parameters.WriteBytes(prime);
			parameters.WriteUInt16(generator.Length);
			parameters.WriteBytes(generator);
			parameters.WriteUInt16(publicKey.Length);
			parameters.WriteBytes(publicKey);
			// The same serialized bytes are both sent and signed, so the signature covers exactly
			// what the peer receives.
			byte[] serverParameters = parameters.ToArray();
			message.WriteBytes(serverParameters);

			if (!Context.SecurityParameters.PrfParameters.IsAnonymous()) {
				bool isRsa = Context.SecurityParameters.PrfParameters.IsRsa();
				// The default digest is MD5SHA1 for RSA and SHA1 otherwise. With signature
				// algorithms only RSA can move to SHA256 or SHA384, and DSA stays on SHA1.
				string digestName = isRsa ? "MD5SHA1" : "SHA1";
				if (Context.UsesSignatureAlgorithms()) {
					string hashName = "sha1";
					digestName = "SHA1";
					if (isRsa && Context.HashAlgorithm == 1) {
						hashName = "sha256";
						digestName = "SHA256";
					}
					if (isRsa && Context.HashAlgorithm == 2) {
						hashName = "sha384";
						digestName = "SHA384";
					}
					message.WriteBytes(EncodeSignatureAlgorithms(hashName + (isRsa ? "-rsa" : "-dsa")));
				}

				byte[] signature = SignServerParameters(serverParameters, digestName);
				message.WriteUInt16(signature.Length);
				message.WriteBytes(signature);
			}

			// The responder key agreement is stored on the context so the peer's later key
			// exchange can be processed against it.
			Context.KeyAgreement = keyAgreement;
			await SendHandshakeMessage(message);
			Log("ServerKeyExchange message with Diffie-Hellman keys sent");
		}

		private async Task SendServerKeyExchangeEcdh() {
			var message = BeginHandshakeMessage(ServerKeyExchangeType);

			var keyAgreement = (EcdhKeyAgreement)Context.KeyAgreement;
			keyAgreement.GenerateKeyPair();
			byte[] publicKey = keyAgreement.ExportPublicKey();

			HandshakeReader parameters = new HandshakeReader();
			// The parameters are the constant byte 3, a two-byte curve id and a public key with a
			// one-byte length prefix.
			parameters.WriteByte(3);
			parameters.WriteUInt16(keyAgreement.GetCurveId());
			parameters.WriteByte(publicKey.Length);
			parameters.WriteBytes(publicKey);
			byte[] serverParameters = parameters.ToArray();
			message.WriteBytes(serverParameters);

			if (!Context.SecurityParameters.PrfParameters.IsAnonymous()) {
				// Key exchange 11 signs with SHA1 and signature byte 3. Every other kind uses
				// MD5SHA1 and signature byte 1.
				string digestName = Context.SecurityParameters.PrfParameters.GetKeyExchange() == 11 ? "SHA1" : "MD5SHA1";
				if (Context.UsesSignatureAlgorithms()) {
					int hashId;
					// HashAlgorithm 1 maps to hash byte 4 with sha256, 2 maps to byte 5 with
					// sha384, and any other value maps to byte 2 with sha1.
					if (Context.HashAlgorithm == 1) {
						hashId = 4;
						digestName = "sha256";
					} else if (Context.HashAlgorithm == 2) {
						hashId = 5;
						digestName = "sha384";
					} else {
						hashId = 2;
						digestName = "sha1";
					}

					int signatureId;

					if (Context.SecurityParameters.PrfParameters.GetKeyExchange() == 11)
						signatureId = 3;
					else
						signatureId = 1;

					message.WriteByte(hashId);
					message.WriteByte(signatureId);
				}

				byte[] signature = SignServerParameters(serverParameters, digestName);
				message.WriteUInt16(signature.Length);
				message.WriteBytes(signature);
			}

			await SendHandshakeMessage(message);
			Log("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
		}
	}
}
