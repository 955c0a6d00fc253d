/*
 * Handles the later steps of a TLS handshake on one connection: sending a key-exchange payload to
 * one of three handlers, recovering an RSA-encrypted pre-master secret, checking the peer's
 * Finished message, answering a renegotiation request, and recording the negotiated parameters
 * when the handshake completes. The methods share the handshakeState, securityParameters,
 * connectionState and outputBuffer fields, and each reports progress as descriptive text passed to
 * NotifyCloseAsync.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
	internal partial class ClientHandshake : HandshakeBase, ITlsConnection
	{
		private async Task ProcessClientKeyExchangeAsync(ByteBuffer2 payload, int index)
		{
			// SendTextAsync is skipped only when connectionState is 8 or 4, and every other state
			// calls it.
			if (connectionState != 8 && connectionState != 4)
				await SendTextAsync("ClientKeyExchange").ConfigureAwait(false);

			int keyExchange = handshakeState._fqf._PsG._4iE();
			// Both ranges are inclusive. A value of 1 or 2 goes to the RSA path, 11 through 15
			// goes to ProcessRecordAsync, and anything else, including 0, goes to
			// WriteHeaderAsync.
			if (keyExchange >= 1 && keyExchange <= 2)
			{
				await ReadFrameAsync(payload, index).ConfigureAwait(false);
			}
			else if (keyExchange >= 11 && keyExchange <= 15)
			{
				await ProcessRecordAsync(payload).ConfigureAwait(false);
			}
			else
			{
				await WriteHeaderAsync(payload, index).ConfigureAwait(false);
			}
		}

		private async Task ReadFrameAsync(ByteBuffer2 cipher, int slot)
		{
			await NotifyCloseAsync("ClientKeyExchange message with rsa encrypted pre-master-secret received").ConfigureAwait(false);

			int length = slot;
			// When _TNC() is true, the length is read from the buffer itself and the slot argument
			// is ignored.
			if (handshakeState._TNC())
				length = cipher._RgJ();
			byte[] encrypted = cipher._dLf(length);

			byte[] preMasterSecret = null;
			// Any decryption exception is swallowed and leaves preMasterSecret null, so it falls
			// into the same replacement path as a wrong version.
			try
			{
				preMasterSecret = handshakeState._dIj(encrypted);
			}
			catch (Exception)
			{
			}

			byte major = (byte)(handshakeState._tTH >> 8);
			byte minor = (byte)(handshakeState._tTH & 255);
			// The first two bytes must match the high and low bytes of _tTH. For example, 771
			// (0x0303) requires 3 and 3. On any mismatch the handshake continues with a random
			// secret instead of failing here, so a bad ciphertext does not end the handshake at
			// this point.
			if (preMasterSecret == null || preMasterSecret.Length < 2 || preMasterSecret[0] != major || preMasterSecret[1] != minor)
			{
				preMasterSecret = CryptoProvider.GenerateRandomBytes(SignatureMask);
				await NotifyCloseAsync("Failed to decrypt Client RSA pre-master-secret, generating new random one").ConfigureAwait(false);
			}

			await _zuB(preMasterSecret).ConfigureAwait(false);
			_W5i(preMasterSecret);
		}

		private async Task CompleteHandshakeAsync()
		{
			string message = "Negotiated SSL parameters:";
			message += " Protocol: ";
			string version = "";
			// The codes map to names as written here, for example 771 to "TLS1.2". Unknown codes
			// give an empty name, which is also what SSLNegotiatedVersion receives.
			switch (securityParameters._4fG)
			{
				case 768:
					version = "SSL3";
					break;
				case 769:
					version = "TLS1";
					break;
				case 770:
					version = "TLS1.1";
					break;
				case 771:
					version = "TLS1.2";
					break;
				case 772:
					version = "TLS1.3";
					break;
				default:
					version = "";
					break;
			}
			message += version;

			CipherSuite suite = securityParameters._fqf._PsG;
			// Strength is _FUi() times 8, so a value of 16 is reported as 128.
			message = message + " Cipher: " + suite._HYi() + " Cipher strength: " + (suite._FUi() * 8).ToString();
			if (!suite._nBh())
			{
				message = message + " Hash: " + suite._EtB();
				message = message + " Hash Strength: " + StringUtil._vld(suite._uQi(), 4);
			}

			string keyExchange = "";
			if (sessionResumed)
				keyExchange = TlsConstants._VZF(securityParameters._tlA._OQI());
			else
				keyExchange = suite._CBc();

			message = message + " Key exchange: " + keyExchange + " Key exchange strength: " + securityParameters._jNg().ToString();
			if (sessionResumed)
			{
				// A scheme value of 0 is shown as "None" rather than being passed to
				// TlsConstants._cmd.
				message = message + " Local Signature scheme: " + (securityParameters._omJ == 0 ? "None" : TlsConstants._cmd(securityParameters._omJ));
				message = message + " Remote Signature scheme: " + (securityParameters._Tki == 0 ? "None" : TlsConstants._cmd(securityParameters._Tki));
			}
			else
			{
				message = message + " Local Signature scheme: " + (pskIdentity.Length == 0 ? "None" : pskIdentity);
				message = message + " Remote Signature scheme: " + (ocspResponse.Length == 0 ? "None" : ocspResponse);
			}

			NetworkHelpers.SyncSet(extensionsTable, "SSLNegotiatedVersion", version);
			NetworkHelpers.SyncSet(extensionsTable, "SSLNegotiatedCipher", suite._HYi());
			NetworkHelpers.SyncSet(extensionsTable, "SSLNegotiatedCipherSuite", suite._Rge());
			NetworkHelpers.SyncSet(extensionsTable, "SSLNegotiatedKeySize", (suite._FUi() * 8).ToString());
			NetworkHelpers.SyncSet(extensionsTable, "SSLNegotiatedKeyExchange", keyExchange);
			NetworkHelpers.SyncSet(extensionsTable, "SSLNegotiatedKeyExchangeSize", securityParameters._jNg().ToString());

			if (sessionResumed)
			{
				try
				{
					// The hash is taken from outputBuffer here because outputBuffer is set to null
					// further down. This step must stay before that assignment.
					byte[] hash = securityParameters._jDe(outputBuffer._9RC());
					securityParameters._9EF = CipherSuite.ExtractSecret(securityParameters._fqf._PsG._n6g(), securityParameters._njE, TlsConstants._Vke, hash, TlsConstants._HCg);
				}
				catch (Exception ex)
				{
					// Any failure during secret extraction is rethrown wrapped in a MailException.
					throw new MailException(ex);
				}
				if (applicationHandler == null)
					applicationHandler = new ChangeCipherSpecMessage(LicenseChecker.Empty, LicenseChecker.Empty);
			}

			await NotifyCloseAsync(message).ConfigureAwait(false);

			outputBuffer = null;
			connectionState = ConnectedState;
			securityParameters._hvd = false;

			// There are three exits. Error 293 is raised when _ZHg is set and closeNotified is
			// false. Otherwise a pending rehandshake clears handshakeDone and returns. Otherwise
			// HandleErrorAsync is called with null.
			if (featureFlags._ZHg && !closeNotified)
			{
				await HandleErrorAsync(new MailException(293, "TLS session is not resumed")).ConfigureAwait(false);
				return;
			}

			if (handshakeDone)
			{
				handshakeDone = false;
				await NotifyCloseAsync("Rehandshake done").ConfigureAwait(false);
				return;
			}

			await HandleErrorAsync(null).ConfigureAwait(false);
		}

		private async Task VerifyFinishedAsync(ByteBuffer2 cipher, int sequence)
		{
			if (hasExtensionData)
				await ReadResponseAsync().ConfigureAwait(false);

			if (connectionState != 8)
				await SendTextAsync("Finished").ConfigureAwait(false);

			// The first sequence bytes of the buffer are taken as the peer's verify data.
			byte[] theirVerify = cipher._dLf(sequence);
			await DeriveSecretAsync("theirVerify", theirVerify).ConfigureAwait(false);

			byte[] label = securityParameters._WWi(false);
			await DeriveSecretAsync("label", label).ConfigureAwait(false);

			byte[] ourVerify = await _YyG(securityParameters, label, false).ConfigureAwait(false);
			await DeriveSecretAsync("ourVerify", ourVerify).ConfigureAwait(false);

			// On a mismatch, ScheduleAsync(2, 40) runs before the exception is thrown, so it still
			// happens even though the method then fails.
			if (!StringUtil._RHJ(ourVerify, theirVerify))
			{
				await ScheduleAsync(2, 40).ConfigureAwait(false);
				throw new MailException(ErrorInternal, "Could not verify the Finished message received");
			}

			// The verified bytes are stored in serverWriteIv or in clientWriteIv depending on
			// IsStrictChecking, and never in both.
			if (IsStrictChecking())
				serverWriteIv = theirVerify;
			else
				clientWriteIv = theirVerify;

			await NotifyCloseAsync("Finished message received and verified successfully").ConfigureAwait(false);
		}

		private async Task ProcessHelloRequestAsync()
		{
			await NotifyCloseAsync("HelloRequest message received; server wants to renegotiate connection").ConfigureAwait(false);
			// The request is ignored unless the connection has already reached ConnectedState.
			if (connectionState != ConnectedState)
				return;

			if (!IsAllowResumption())
			{
				await NotifyCloseAsync("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.").ConfigureAwait(false);
				// The method returns after ScheduleAsync(1, 100) and does not call ShutdownAsync.
				await ScheduleAsync(1, 100).ConfigureAwait(false);
				return;
			}

			await ShutdownAsync().ConfigureAwait(false);
		}
	}
}
