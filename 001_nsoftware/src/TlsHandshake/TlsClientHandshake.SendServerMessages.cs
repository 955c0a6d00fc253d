/*
 * Builds and sends the outgoing TLS handshake messages: EncryptedExtensions, ClientKeyExchange,
 * Finished, HelloRetryRequest, ServerHello, ServerKeyExchange and ServerHelloDone. Each Send
 * method starts a message with BeginHandshakeMessage, appends its fields and any length-prefixed
 * extensions block, then passes it to SendHandshakeMessage and logs it. SendRecord either routes a
 * message through the record layer or writes a raw record, depending on UseRecordLayer.
 * SendEncryptedRecord frames a record and encrypts it only when a write cipher is enabled.
 * Transcript bytes go into PendingTranscript while it exists, and otherwise into TranscriptHash.
 */
using System.Security.Cryptography;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace TlsHandshake {
	internal partial class TlsClientHandshake : IAsyncStream {

		/// <summary>
		/// The extensions block is written from a reader that nothing is written to, so only its
		/// reported length and contents follow the header.
		/// </summary>
		private async Task SendEncryptedExtensions() {
			HandshakeReader message = BeginHandshakeMessage(8);
			HandshakeReader extensions = new HandshakeReader();
			message.WriteUInt16(extensions.GetLength());
			message.Write(extensions.ToArray());
			await SendHandshakeMessage(message);
			Log("Encrypted Extensions message sent");
		}

		private async Task SendClientKeyExchange() {
			// The random secret's first two bytes are overwritten with the client version, high
			// byte first: 771 gives 3 and 3.
			byte[] preMasterSecret = HmacFactory.GetRandomBytes(PreMasterSecretLength);
			preMasterSecret[0] = (byte)(Context.ClientVersion >> 8);
			preMasterSecret[1] = (byte)(Context.ClientVersion & 255);
			PreparePreMasterSecret(preMasterSecret);
			HandshakeReader message = BeginHandshakeMessage(16);
			Context.EncryptPreMasterSecret(preMasterSecret, message);
			await SendHandshakeMessage(message);
			Log("ClientKeyExchange message with encrypted pre-master-secret sent");
			// The secret is applied only after the encrypted ClientKeyExchange has been sent, so a
			// failed send leaves it unapplied.
			ApplyPreMasterSecret(preMasterSecret);
		}

		private async Task SendFinished(CipherSuitePolicy context) {
			byte[] handshakeHash = context.GetHandshakeHash(true);
			HandshakeReader message = BeginHandshakeMessage(FinishedMessageType);
			// The verify data is kept in LocalVerifyData as well as being written into the
			// message, so it is available after this call.
			LocalVerifyData = ComputeVerifyData(context, handshakeHash, true);
			message.Write(LocalVerifyData);
			await SendHandshakeMessage(message);
			Log("Finished message sent");
		}

		private async Task SendHandshakeRecord(HandshakeReader message) {
			// The hash is updated and the raw bytes copied into HandshakeMessages before sending.
			// Record type 22 is the TLS handshake content type.
			UpdateHandshakeHash(message);
			HandshakeMessages.Write(message.GetBuffer());
			await SendRecord(22, Context.Version, message);
		}

		private async Task SendHelloRetryRequest(CipherSuitePolicy context, int cipherSuite, int keyShareGroup) {
			HandshakeReader message = BeginHandshakeMessage(2);
			// 771 is 0x0303. The random is the fixed HelloRetryRequestRandom value rather than a
			// fresh one.
			message.WriteUInt16(771);
			message.Write(ChainStatusCodes.HelloRetryRequestRandom);
			message.WriteByte(context.SessionId.Length);
			message.Write(context.SessionId);
			message.WriteUInt16(cipherSuite);
			message.WriteByte(context.SecurityParameters.GetCompressionMethod());
			HandshakeReader extensions = new HandshakeReader();
			// The key_share extension (51) carries only the 2-byte group, with no key. It is
			// followed by supported_versions (43) with a 2-byte body.
			extensions.WriteUInt16(51);
			extensions.WriteUInt16(2);
			extensions.WriteUInt16(keyShareGroup);
			extensions.WriteUInt16(43);
			extensions.WriteUInt16(2);
			extensions.WriteVersion(context.Version);
			message.WriteUInt16(extensions.GetLength());
			message.Write(extensions.ToArray());
			await SendHandshakeMessage(message);
			Log("HelloRetryRequest message sent");
			// The flag is set only after the send completes. If sending throws, it stays false.
			context.HelloRetryRequestSent = true;
		}

		private async Task SendRecord(byte recordType, short recordVersion, HandshakeReader message) {
			if (UseRecordLayer) {
				await SendThroughRecordLayer(message);
				if (TraceEnabled)
					TraceRecord(message, null, true);
			} else {
				await WriteRecord(recordType, recordVersion, message.GetBuffer(), 0, message.GetLength());
			}
		}

		private async Task SendEncryptedRecord(byte recordType, short recordVersion, byte[] data, int offset, int length) {
			// When SendCertificateChain is set, the caller's record version is replaced by 771.
			if (SendCertificateChain)
				recordVersion = 771;
			HandshakeReader record = BeginRecord(recordType, recordVersion);
			record.WriteUInt16(length);
			record.Write(data, offset, length);
			// Encryption happens only when a cipher exists and is enabled. Otherwise the record
			// goes out in plaintext through the record layer.
			if (WriteCipher != null && WriteCipher.IsEnabled()) {
				record.Finish();
				await EncryptAndSend(record);
			} else {
				await SendThroughRecordLayer(record);
				if (TraceEnabled)
					TraceRecord(record, null, true);
			}
		}

		private async Task UpdateTranscriptHash(HandshakeReader message) {
			byte[] buffer = message.GetBuffer();
			int length = message.GetLength();
			// PendingTranscript takes precedence. If both it and TranscriptHash are null, the
			// bytes are not recorded.
			if (PendingTranscript != null) {
				PendingTranscript.Write(buffer, 0, length);
			} else if (TranscriptHash != null) {
				await TranscriptHash.HashAsync(buffer, 0, length, 1, length);
			}
		}

		private async Task SendServerKeyExchange() {
			// A new RSA key is generated on each call. Modulus and exponent are trimmed and each
			// gets a 2-byte length prefix, hence the +4: a 128-byte modulus and a 3-byte exponent
			// give 135 bytes.
			RSAParameters rsaParameters = CipherSuitePolicy.GenerateRsaKey();
			byte[] modulus = CipherSuitePolicy.TrimLeadingZeros(rsaParameters.Modulus);
			byte[] exponent = CipherSuitePolicy.TrimLeadingZeros(rsaParameters.Exponent);
			Context.SetRsaParameters(rsaParameters);
			HandshakeReader parameters = new HandshakeReader(modulus.Length + exponent.Length + 4);
			parameters.WriteUInt16(modulus.Length);
			parameters.Write(modulus);
			parameters.WriteUInt16(exponent.Length);
			parameters.Write(exponent);
			byte[] serverParameters = parameters.ToArray();
			HandshakeReader message = BeginHandshakeMessage(ServerKeyExchangeMessageType);
			message.Write(serverParameters);
			bool isRsa = Context.SecurityParameters.CipherSuite.IsRsa();
			// Without signature algorithms, RSA signs with MD5SHA1 and other suites with SHA1.
			// With them, only RSA can move to SHA256 (index 1) or SHA384 (index 2). Non-RSA always
			// encodes "sha1-dsa".
			string hashName = isRsa ? "MD5SHA1" : "SHA1";
			if (Context.UsesSignatureAlgorithms()) {
				string hash = "sha1";
				hashName = "SHA1";
				if (isRsa && Context.SignatureHashIndex == 1) {
					hash = "sha256";
					hashName = "SHA256";
				}
				if (isRsa && Context.SignatureHashIndex == 2) {
					hash = "sha384";
					hashName = "SHA384";
				}
				message.Write(EncodeSignatureAlgorithms(hash + (isRsa ? "-rsa" : "-dsa")));
			}
			// Only the encoded modulus and exponent bytes are signed, not the algorithm field.
			byte[] signature = SignParameters(serverParameters, hashName);
			message.WriteUInt16(signature.Length);
			message.Write(signature);
			await SendHandshakeMessage(message);
			Log("ServerKeyExchange message with ephemeral RSA keys sent");
		}

		private async Task SendServerHello(CipherSuitePolicy context) {
			// For a TLS 1.3 version the legacy field gets 771. The real version is written into
			// the supported_versions extension only in the SendCertificateChain branch.
			bool legacyVersion = CipherSuitePolicy.IsTls13Version(context.Version);
			HandshakeReader message = BeginHandshakeMessage(2);
			if (legacyVersion)
				message.WriteUInt16(771);
			else
				message.WriteVersion(context.Version);
			message.Write(context.ServerRandom);
			message.WriteByte(context.SessionId.Length);
			message.Write(context.SessionId);
			int cipherSuite = context.SecurityParameters.CipherSuite.GetId();
			message.WriteUInt16(cipherSuite);
			HandshakeReader extensions = new HandshakeReader();
			// The key_share body is the group plus a length-prefixed public key. The same reader
			// is then cleared and reused for the version extension.
			if (SendCertificateChain) {
				message.WriteByte(context.SecurityParameters.GetCompressionMethod());
				extensions.WriteUInt16(51);
				HandshakeReader extension = new HandshakeReader();
				extension.WriteUInt16(context.KeyShare.GetGroup());
				byte[] publicKey = context.KeyShare.GetPublicKey();
				extension.WriteUInt16(publicKey.Length);
				extension.Write(publicKey);
				extensions.WriteUInt16(extension.GetLength());
				extensions.Write(extension.ToArray());
				extension.Clear();
				extension.WriteVersion(context.Version);
				extensions.WriteUInt16(43);
				extensions.WriteUInt16(extension.GetLength());
				extensions.Write(extension.ToArray());
			} else {
				message.WriteByte(context.SecurityParameters.GetCompressionMethod());
				// Elliptic-curve suites add extension 11 listing every entry of EcPointFormats.
				if (CipherSuiteNames.IsEllipticCurve(cipherSuite)) {
					HandshakeReader pointFormats = new HandshakeReader();
					for (int index = 0; index < EcPointFormats.Length; index++)
						pointFormats.WriteByte(EcPointFormats[index]);
					AddExtension(extensions, 11, pointFormats.ToArray(), 1);
				}
			}
			int extensionsLength = extensions.GetLength();
			// When no extension was written, the extensions length field is omitted entirely.
			if (extensionsLength > 0) {
				message.WriteUInt16(extensionsLength);
				message.Write(extensions.ToArray());
			}
			await SendHandshakeMessage(message);
			if (DumpMessages)
				DumpMessage("ServerHello", message.ToArray());
			Log("ServerHello message sent");
		}

		private async Task SendServerHelloDone() {
			// ServerHelloDone has an empty body: only the header from BeginHandshakeMessage.
			HandshakeReader message = BeginHandshakeMessage(14);
			await SendHandshakeMessage(message);
			Log("ServerHelloDone message sent");
		}
	}
}
