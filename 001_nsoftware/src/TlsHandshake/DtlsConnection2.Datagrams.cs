/*
 * Processes incoming DTLS datagrams and protects outgoing records for the connection.
 * ProcessDatagramAsync splits a datagram into records and routes each one by content type:
 * handshake and type-20 records are queued, alerts are decrypted and acted on, heartbeats go to
 * their handler, and anything else clears pending fragments and passes to
 * SendChangeCipherSpecAsync. EncodeRecordAsync encrypts a record with the write state's cipher,
 * using either the AEAD path or MAC, then padding, then encryption. SendDataAsync requires
 * messageSeq to be 2 and stamps each record with the current epoch and the next sequence number.
 * The command, reply and disconnect methods forward to tlsClient and do nothing when it is null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
	internal partial class DtlsConnection2 : ExpectSession, IAsyncSender {
		private async Task ProcessDatagramAsync(byte[] inputBytes) {
			deadlineTicks = Clock.GetTicks();
			try {
				// A parse error with code ErrorInvalidDatagram is caught below and only logged,
				// and records already handled stay handled.
				ObjectList parsedRecords = DtlsConnection2.ParseDatagrams(inputBytes);
				for (int recordIndex = 0; recordIndex < parsedRecords.Count; recordIndex++) {
					TlsRecord currentRecord = (TlsRecord)parsedRecords[recordIndex];
					// These records are queued without decryption, leaving them for the handshake
					// logic to consume.
					if (currentRecord.ContentType == ContentTypeHandshake || currentRecord.ContentType == 20) {
						handshakeMessages.Add(currentRecord);
						continue;
					}
					if (currentRecord.ContentType == ContentTypeAlert) {
						if (IsHandshaking()) {
							handshakeMessages.Add(currentRecord);
							continue;
						}
						Exception decryptError = null;
						try {
							currentRecord = await DecodeRecordAsync(currentRecord).ConfigureAwait(continueOnCapturedContext: false);
						}
						catch (Exception ex) {
							decryptError = ex;
						}
						// A failed decrypt stops processing of the whole datagram, so any records
						// after the alert are dropped.
						if (decryptError != null) {
							await LogAsync("Cannot decrypt received Alert: " + MailException.GetMessage(decryptError), "Info").ConfigureAwait(continueOnCapturedContext: false);
							return;
						}
						Alert alert = ParseAlert(currentRecord.Fragment);
						if (alert.IsCloseNotify()) {
							// Setting messageSeq to 0 before the callbacks means a repeated
							// close_notify is ignored instead of being handled twice.
							if (messageSeq != 0) {
								messageSeq = 0;
								await OnCloseNotifyAsync().ConfigureAwait(continueOnCapturedContext: false);
								await SendReply(0, "OK", GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
							}
							continue;
						}
						string alertDescription = alert.GetDescriptionName();
						// A fatal alert is reported through SendReply, then the throw ends the
						// loop.
						if (alert.IsFatal()) {
							await SendReply(ErrorCertificateInvalid, alertDescription, GetCancellationToken()).ConfigureAwait(continueOnCapturedContext: false);
							throw new MailException(new MailException(ErrorCertificateInvalid, "Received fatal alert: " + alertDescription));
						}
						await LogAsync("Warning Alert: " + alertDescription, "Info").ConfigureAwait(continueOnCapturedContext: false);
						continue;
					}
					if (currentRecord.ContentType == ContentTypeHeartbeat) {
						// Unlike alerts, an unusable heartbeat returns and discards the rest of
						// the datagram instead of skipping just one record.
						if (IsHandshaking()) {
							return;
						}
						ClearPendingFragments();
						if (!heartbeatEnabled) {
							return;
						}
						await HandleHeartbeatAsync(currentRecord).ConfigureAwait(continueOnCapturedContext: false);
						continue;
					}
					ClearPendingFragments();
					await SendChangeCipherSpecAsync(currentRecord).ConfigureAwait(continueOnCapturedContext: false);
				}
			}
			catch (MailException ex) when (ex.GetErrorCode() == ErrorInvalidDatagram) {
				await LogAsync(ex.GetErrorMessage(), "Info").ConfigureAwait(continueOnCapturedContext: false);
				// The raw datagram bytes are only dumped when readyToSend is set.
				if (readyToSend) {
					await LogBytesAsync("", inputBytes).ConfigureAwait(continueOnCapturedContext: false);
				}
			}
		}

		private async Task<byte[]> EncodeRecordAsync(TlsRecord record) {
			byte contentType = (byte)record.ContentType;
			ByteBuffer2 buffer = new ByteBuffer2();
			int blockSize = securityContext.WriteState.Cipher.GetBlockSize();
			byte[] data = record.Fragment;
			// The copy keeps the header fields, and its Fragment is replaced with the protected
			// bytes before serializing.
			TlsRecord recordCopy = new TlsRecord();
			recordCopy.ContentType = record.ContentType;
			recordCopy.Version = record.Version;
			recordCopy.Epoch = record.Epoch;
			recordCopy.SequenceNumber = record.SequenceNumber;
			// Writes 8 bytes, a 2-byte epoch followed by a 6-byte sequence number, which are
			// reused in the nonce, the additional data and the output prefix.
			ByteBuffer2 headerWriter = new ByteBuffer2();
			headerWriter.WriteUInt16(record.Epoch);
			headerWriter.WriteUInt48(record.SequenceNumber);
			if (securityContext.WriteState.Cipher.IsAead()) {
				byte[] ciphertext = null;
				ByteBuffer2 nonceWriter = new ByteBuffer2();
				ByteBuffer2 additionalDataWriter = new ByteBuffer2();
				// The nonce is the fixed IV followed by the 8 header bytes. The additional data is
				// those bytes plus the content type, version and plaintext length.
				nonceWriter.WriteBytes(securityContext.WriteState.GetFixedIv());
				nonceWriter.WriteBytes(headerWriter.ToArray());
				additionalDataWriter.WriteBytes(headerWriter.ToArray());
				additionalDataWriter.WriteByte(record.ContentType);
				additionalDataWriter.WriteUInt16(record.Version);
				additionalDataWriter.WriteUInt16(record.Fragment.Length);
				try {
					securityContext.WriteState.Cipher.Init(nonceWriter.ToArray(), additionalDataWriter.ToArray(), null);
					ciphertext = securityContext.WriteState.Cipher.Encrypt(data);
				}
				catch (Exception e) {
					throw new MailException(e);
				}
				if (readyToSend) {
					await LogBytesAsync("AEAD encrypt Nonce", nonceWriter.ToArray()).ConfigureAwait(continueOnCapturedContext: false);
					await LogBytesAsync("AEAD encrypt additional_data", additionalDataWriter.ToArray()).ConfigureAwait(continueOnCapturedContext: false);
				}
				await LogBytesAsync("AEAD encrypted data+tag", ciphertext).ConfigureAwait(continueOnCapturedContext: false);
				// The output fragment is the 8 header bytes as an explicit prefix, followed by
				// ciphertext and tag.
				recordCopy.Fragment = new byte[ciphertext.Length + 8];
				NetworkHelpers.CopyBytes(headerWriter.ToArray(), 0, recordCopy.Fragment, 0, 8);
				NetworkHelpers.CopyBytes(ciphertext, 0, recordCopy.Fragment, 8, ciphertext.Length);
				return recordCopy.Serialize();
			}
			// For block ciphers with an explicit IV, a random block-sized IV is placed in front of
			// the data and encrypted along with it.
			if (!securityContext.WriteState.Cipher.IsStreamCipher() && securityContext.UsesExplicitIv()) {
				byte[] iv = CryptoProvider.GenerateRandomBytes(blockSize);
				buffer.WriteBytes(iv);
			}
			buffer.WriteBytes(data);
			// The epoch fills the top 16 bits. For example, epoch 1 with sequence 5 gives
			// 0x0001000000000005.
			long sequence = (long)record.Epoch << 48 | record.SequenceNumber;
			AppendMac(data, buffer, sequence, contentType);
			if (!securityContext.WriteState.Cipher.IsStreamCipher()) {
				int length = buffer.GetLength();
				// With block 16 and length 37, (38 % 16) = 6, so padding is 10 and 11 bytes of
				// value 10 are added, giving 48. With length 31, padding would be 16, is reset to
				// 0, and only the length byte is added, giving 32.
				int padding = blockSize - (length + 1) % blockSize;
				if (padding == blockSize) {
					padding = 0;
				}
				for (int i = 0; i < padding; i++) {
					buffer.WriteByte(padding);
				}
				buffer.WriteByte(padding);
			}
			byte[] plaintext = buffer.ToArray();
			byte[] encrypted = null;
			try {
				encrypted = securityContext.WriteState.Cipher.Encrypt(plaintext);
			}
			catch (Exception msg) {
				throw new MailException(msg);
			}
			await LogBytesAsync("Encrypted", encrypted).ConfigureAwait(continueOnCapturedContext: false);
			recordCopy.Fragment = encrypted;
			return recordCopy.Serialize();
		}

		public async Task SendDataAsync(byte[] payload) {
			if (messageSeq != 2) {
				throw new MailException(202, "Cannot send application data before handshake is done");
			}
			// A null or empty payload is silently ignored, and the limit is 16384 bytes.
			if (payload != null && payload.Length != 0) {
				if (payload.Length > 16384) {
					throw new MailException(202, "Datagram is too large");
				}
				// The post-increment gives every application record a fresh sequence number within
				// the epoch.
				TlsRecord record = new TlsRecord(ContentTypeApplicationData, epoch, sequenceNumber++, payload);
				await SendRecordAsync(record, false).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		public async Task SendCommand(int level, string description, CancellationToken cancelToken) {
			if (tlsClient != null) {
				await tlsClient.SendCommand(level, description, cancelToken).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		public async Task SendReply(int level, string description, CancellationToken cancelToken) {
			if (tlsClient != null) {
				await tlsClient.SendReply(level, description, cancelToken).ConfigureAwait(continueOnCapturedContext: false);
			}
		}

		public async Task Disconnect(CancellationToken cancelToken) {
			if (tlsClient != null) {
				await tlsClient.Disconnect(cancelToken).ConfigureAwait(continueOnCapturedContext: false);
			}
		}
	}
}
