/*
 * Implements client-side handshake steps: the binder for a resumed session's ClientHello, protocol
 * version choice, Finished verify data, and moving record bytes in and out. Incoming bytes are
 * joined with any held-back input under writeLock and passed to HandleRecordAsync. Outgoing data
 * waits until FinishHandshakeAsync has set handshakeDone, unless the connection is closing and
 * handshakeMessage exists. Both paths run HandleExceptionAsync before rethrowing and surface every
 * failure as a MailException.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	internal partial class ClientHandshake : HandshakeBase, ITlsConnection {
		/// <summary>
		/// Builds the binder from the resumption secret and nonce. It makes a PSK, then an early
		/// secret from a zero salt of hash length, then a binder base key and its finished key. The
		/// result is an HMAC under that finished key over the hash of the truncated ClientHello.
		/// </summary>
		private async Task<byte[]> CalcPskBinderAsync(byte[] clientHello, byte[] resumptionSecret, byte[] nonce, CipherSuite cipher) {
			await DeriveSecretAsync("CalcPSKBinder ClientHello", clientHello).ConfigureAwait(false);
			await DeriveSecretAsync("CalcPSKBinder Cipher", StringUtil.EncodeLabel(cipher.GetName())).ConfigureAwait(false);
			await DeriveSecretAsync("CalcPSKBinder ResumptionSecret", resumptionSecret).ConfigureAwait(false);
			await DeriveSecretAsync("CalcPSKBinder Nonce", nonce).ConfigureAwait(false);
			// Drops the trailing 3 + hash-length bytes. With a 32-byte hash and a 512-byte hello,
			// only the first 477 bytes are hashed.
			ByteBuffer2 truncatedHello = new ByteBuffer2(clientHello, 0, clientHello.Length - (3 + cipher.GetHashLength()));
			byte[] psk = CipherSuite.ExpandLabel(cipher.GetHashId(), resumptionSecret, TlsConstants.ResumptionLabel, nonce, cipher.GetHashLength(), TlsConstants.LabelPrefix);
			byte[] earlySecret = CipherSuite.DeriveKey(cipher.GetHashId(), new byte[cipher.GetHashLength()], psk);
			byte[] binderBaseKey = CipherSuite.ExtractSecret(cipher.GetHashId(), earlySecret, TlsConstants.ResBinderLabel, CryptoProvider.ComputeHash(cipher.GetHashName(), LicenseChecker.Empty), TlsConstants.LabelPrefix);
			byte[] binderKey = CryptoProvider.ComputeHash(cipher.GetHashName(), truncatedHello.ToArray());
			byte[] finishedKey = CipherSuite.ExpandLabel(cipher.GetHashId(), binderBaseKey, TlsConstants.FinishedLabel, LicenseChecker.Empty, cipher.GetHashLength(), TlsConstants.LabelPrefix);
			var evt = new CryptoProvider();
			evt.SetHmacAlgorithm(CipherSuite.GetHashState(cipher.GetHashId()), finishedKey);
			evt.AppendHmacData(binderKey, true);
			return evt.FinalizeHmac();
		}

		/// <summary>
		/// Walks from the highest version code down and picks the first enabled one that the
		/// client's version reaches. For example, if the client sends 771 and only
		/// HasKeyExchangeFlag is set, the result is 770.
		/// </summary>
		private async Task<short> NegotiateSslVersionAsync(short clientVersion) {
			// Versions below KeyExchangeMask fail at once, without the ScheduleAsync call made on
			// the later failure path.
			if (clientVersion < KeyExchangeMask) {
				throw new MailException(ErrorProtocolVersion, "SSL 2.0 not supported");
			} else if ((HasCipherFlag() || HasAeadFlag()) && clientVersion >= 771) {
				return 771;
			} else if (HasKeyExchangeFlag() && clientVersion >= 770) {
				return 770;
			} else if (HasHashFlag() && clientVersion >= 769) {
				return 769;
			} else if (HasSignatureFlag() && clientVersion >= KeyExchangeMask) {
				return KeyExchangeMask;
			}
			await ScheduleAsync(2, 40).ConfigureAwait(false);
			throw new MailException(ErrorUnrecognizedSsl, "Client wants " + VersionName(clientVersion) + " protocol, but the lowest enabled protocol is " + VersionName(GetLowestEnabledVersion()));
		}

		/// <summary>
		/// Takes the client's supported versions in the order the client lists them and returns the
		/// first one that is enabled. When skipTls13 is set, 772 is never chosen.
		/// </summary>
		private async Task<short> NegotiateSslVersionAsync(ClientHello hello, bool skipTls13 = false) {
			if (hello.LegacyVersion < KeyExchangeMask) {
				throw new MailException(ErrorProtocolVersion, "SSL 2.0 not supported");
			}
			int[] versions = hello.GetSupportedVersions();
			String versionNames = "";
			for (var i = 0; i < versions.Length; i++) {
				var version = versions[i];
				if (!skipTls13 && version == 772 && HasAeadFlag()
					|| version == 771 && HasCipherFlag()
					|| version == 770 && HasKeyExchangeFlag()
					|| version == 769 && HasHashFlag()
					|| version == KeyExchangeMask && HasSignatureFlag()) {
					return (short)version;
				}
				// Rejected versions build a comma-separated list of names for the error message.
				if (versionNames.Length > 0) {
					versionNames += ",";
				}
				versionNames += VersionName((short)version);
			}
			await ScheduleAsync(2, 40).ConfigureAwait(false);
			throw new MailException(ErrorUnrecognizedSsl, "Negotiate SSL version failed: client wants " + versionNames);
		}

		/// <summary>
		/// Chooses the Finished computation from the state. SSL3 uses ComputeBinder with the
		/// sender. TLS 1.3 uses an HMAC over the message hash with this side's traffic cipher. Any
		/// other version uses the PRF of the pending cipher, or of the current cipher when no
		/// pending one is set.
		/// </summary>
		private async Task<byte[]> CalcMasterSecretHashAsync(HandshakeState state, byte[] sender, bool isServer) {
			byte[] masterSecret = state.MasterSecret;
			byte[] messages = GetBufferBytes();
			await DeriveSecretAsync("masterSecret", masterSecret).ConfigureAwait(false);
			await DeriveSecretAsync("data for hsMessages", messages).ConfigureAwait(false);
			if (state.IsSsl3()) {
				return ComputeBinder(sender, masterSecret, messages);
			} else if (state.IsTls13()) {
				byte[] hash = state.HashMessages(messages);
				await DeriveSecretAsync("hash", hash).ConfigureAwait(false);
				CipherSuite cipher = state.GetTrafficCipher(isServer);
				await DeriveSecretAsync("cipher hmac base key", cipher.GetBaseKey()).ConfigureAwait(false);
				return cipher.ComputeHmac(hash);
			} else {
				byte[] hash = state.HashMessages(messages);
				return securityParameters.ComputeFinished(masterSecret, sender, hash, (state.PendingParameters.Cipher ?? state.CurrentParameters.Cipher).GetPrfAlgorithm());
			}
		}

		/// <summary>
		/// An empty chunk returns before the lock is taken or any record is handled.
		/// </summary>
		private async Task StoreMessageAsync(byte[] buffer, int offset, int count) {
			if (count == 0) {
				return;
			}
			ByteBuffer2 record = null;
			// The buffer is sized exactly for the held-back input plus the new bytes, with the
			// held-back input placed first.
			lock (writeLock) {
				int pendingLength = (leftoverInput != null) ? leftoverInput.Length : 0;
				record = new ByteBuffer2(pendingLength + count);
				if (pendingLength > 0) {
					record.Append(leftoverInput);
				}
				record.Append(buffer, offset, count);
			}
			Exception error = null;
			try {
				await HandleRecordAsync(record).ConfigureAwait(false);
			} catch (Exception ex) {
				error = ex;
			}
			// HandleExceptionAsync runs before the rethrow. A MailException is rethrown unchanged;
			// any other exception is wrapped in a new MailException.
			if (error != null) {
				await HandleExceptionAsync(error).ConfigureAwait(false);
				if (error is MailException) {
					throw (MailException)error;
				}
				throw new MailException(error);
			}
			// Once processing is done, a connection that has reached ClosingState flushes its
			// pending handshake output.
			if (connectionState == ClosingState && handshakeMessage != null) {
				handshakeMessage.Flush(true);
			}
		}

		private async Task SendMessageAsync(byte[] buffer, int offset, int count, int contentType) {
			// While closing, data goes straight to handshakeMessage and skips the handshake wait.
			if (connectionState == ClosingState && handshakeMessage != null) {
				await handshakeMessage.WriteAsync(buffer, offset, count, contentType, count).ConfigureAwait(false);
				return;
			}
			// The loop stops when the connection is no longer open, so sending can still be
			// attempted before the handshake has completed.
			while (IsConnectionOpen() && !handshakeDone) {
				await FinishHandshakeAsync().ConfigureAwait(false);
			}
			try {
				await SendRecordAsync(buffer, offset, count, contentType).ConfigureAwait(false);
			} catch (Exception ex) {
				await HandleExceptionAsync(ex).ConfigureAwait(false);
				if (ex is MailException) {
					throw;
				}
				throw new MailException(ex);
			}
		}

		private async Task LogStringAsync(String text) {
			// Text is passed on, prefixed with "==", only when compressionEnabled is true.
			if (compressionEnabled) {
				await NotifyCloseAsync("==" + text).ConfigureAwait(false);
			}
		}

	} // class ClientHandshake
} // TlsHandshake
