/*
 * Runs the client side of a TLS 1.3-style key schedule after the key exchange has produced a
 * shared secret. It first builds an early secret from a resumption value or a zero-filled seed.
 * From that it builds a handshake secret that mixes in the shared secret. That yields client and
 * server handshake traffic secrets with their keys and IVs, a master secret and two finished keys.
 * Each intermediate value is passed to DeriveSecretAsync under a name, and when trustedCaPath is
 * non-empty the traffic secrets also go to _VMI. The results land on handshakeState, which is then
 * stored as, or handed to, securityParameters.
 */
using System;
using System.Threading.Tasks;
namespace TlsHandshake
{
	internal partial class ClientHandshake : HandshakeBase, ITlsConnection
	{
		/// <summary>
		/// Each derivation takes the output of an earlier one, so the steps must stay in this
		/// order.
		/// </summary>
		internal async Task DeriveHandshakeKeysAsync()
		{
			byte[] dhSecret = null;
			// Clears _yOe so a value left from an earlier run is not reused; below it is refilled
			// from resumption data or the seed.
			handshakeState._yOe = null;
			// _XfF runs before _tiJ is read; dhSecret is not used again until the handshake secret
			// is built.
			handshakeState._tlA._XfF();
			dhSecret = handshakeState._tlA._tiJ();
			await DeriveSecretAsync("dhSecret", dhSecret).ConfigureAwait(continueOnCapturedContext: false);
			handshakeState._kDd();
			CipherSuite header = handshakeState._fqf._PsG;
			// A new array is zero-filled and sized by _uQi(), e.g. 32 bytes if _uQi() returns 32.
			// It is the first DeriveKey input for the early secret, the second input for the
			// master secret, and the PSK when there is no resumption value.
			byte[] earlySecretSeed = new byte[header._uQi()];
			if (this.closeNotified)
			{
				// With closeNotified set, the PSK is expanded from clientWriteKey with label
				// "resumption" and serverWriteKey as context, _uQi() bytes long.
				handshakeState._yOe = CipherSuite.ExpandLabel(header._n6g(), this.clientWriteKey, StringUtil.EncodeLabel("resumption"), this.serverWriteKey, header._uQi(), TlsConstants._HCg);
			}
			else if (handshakeState._yOe == null)
			{
				handshakeState._yOe = earlySecretSeed;
			}
			await DeriveSecretAsync("PSK", handshakeState._yOe).ConfigureAwait(continueOnCapturedContext: false);
			byte[] earlySecret = CipherSuite.DeriveKey(header._n6g(), earlySecretSeed, handshakeState._yOe);
			if (this.trustedCaPath.Length > 0)
			{
				this._VMI("CLIENT_EARLY_TRAFFIC_SECRET", handshakeState._a5h, earlySecret);
			}
			await DeriveSecretAsync("Tls13_EarlySecret", earlySecret).ConfigureAwait(continueOnCapturedContext: false);
			// Early traffic keys are derived only when useTls13 is set; they are kept in _WEh and
			// _h7I, and the local secret reference is dropped afterwards.
			if (this.useTls13)
			{
				byte[] clientEarlyTrafficSecret = CipherSuite.ExtractSecret(header._n6g(), earlySecret, TlsConstants._tGI, CryptoProvider.ComputeHash(header._EtB(), this.keyExchangeContext._QKJ), TlsConstants._HCg);
				if (this.trustedCaPath.Length > 0)
				{
					this._VMI("CLIENT_EARLY_TRAFFIC_SECRET", handshakeState._a5h, clientEarlyTrafficSecret);
				}
				await DeriveSecretAsync("Tls13_ClientEarlyTrafficSecret", clientEarlyTrafficSecret).ConfigureAwait(continueOnCapturedContext: false);
				// Keys are _FUi() bytes long and IVs _DBc() bytes, here and for both handshake
				// directions below.
				handshakeState._WEh = CipherSuite.ExpandLabel(header._n6g(), clientEarlyTrafficSecret, StringUtil.EncodeLabel("key"), LicenseChecker.Empty, header._FUi(), TlsConstants._HCg);
				await DeriveSecretAsync("Tls13_ClientEarlyTrafficKey", handshakeState._WEh).ConfigureAwait(continueOnCapturedContext: false);
				handshakeState._h7I = CipherSuite.ExpandLabel(header._n6g(), clientEarlyTrafficSecret, StringUtil.EncodeLabel("iv"), LicenseChecker.Empty, header._DBc(), TlsConstants._HCg);
				await DeriveSecretAsync("Tls13_ClientEarlyTrafficIV", handshakeState._h7I).ConfigureAwait(continueOnCapturedContext: false);
				clientEarlyTrafficSecret = null;
			}
			// The hash of empty input is reused as context for both _1gH steps, on the early
			// secret and on the handshake secret.
			byte[] emptyHash = CryptoProvider.ComputeHash(header._EtB(), LicenseChecker.Empty);
			await DeriveSecretAsync("h0", emptyHash).ConfigureAwait(continueOnCapturedContext: false);
			byte[] keyBytes = earlySecret;
			// The initial assignment is replaced at once; the _1gH result becomes the first
			// DeriveKey input for the handshake secret.
			keyBytes = CipherSuite.ExtractSecret(header._n6g(), earlySecret, TlsConstants._1gH, emptyHash, TlsConstants._HCg);
			await DeriveSecretAsync("preHandshakeSecret", keyBytes).ConfigureAwait(continueOnCapturedContext: false);
			byte[] handshakeSecret = CipherSuite.DeriveKey(header._n6g(), keyBytes, dhSecret);
			await DeriveSecretAsync("Tls13_HandshakeSecret", handshakeSecret).ConfigureAwait(continueOnCapturedContext: false);
			if (this.compressionEnabled)
			{
				// The raw buffer is reported only when compressionEnabled is set.
				await DeriveSecretAsync("h2 bytes:", this.outputBuffer._9RC()).ConfigureAwait(continueOnCapturedContext: false);
			}
			// h2 is computed from the current outputBuffer contents and is the context for both
			// traffic secrets, so the buffer must already hold the messages it has to cover.
			byte[] cipherBytes = handshakeState._jDe(this.outputBuffer._9RC());
			await DeriveSecretAsync("h2", cipherBytes).ConfigureAwait(continueOnCapturedContext: false);
			// clientRandom and serverRandom hold the handshake traffic secrets; they differ only
			// by the label constant, _ofc or _PSG.
			this.clientRandom = CipherSuite.ExtractSecret(header._n6g(), handshakeSecret, TlsConstants._ofc, cipherBytes, TlsConstants._HCg);
			if (this.trustedCaPath.Length > 0)
			{
				this._VMI("CLIENT_HANDSHAKE_TRAFFIC_SECRET", handshakeState._a5h, this.clientRandom);
			}
			await DeriveSecretAsync("Tls13_ClientHandshakeTrafficSecret", this.clientRandom).ConfigureAwait(continueOnCapturedContext: false);
			this.serverRandom = CipherSuite.ExtractSecret(header._n6g(), handshakeSecret, TlsConstants._PSG, cipherBytes, TlsConstants._HCg);
			if (this.trustedCaPath.Length > 0)
			{
				this._VMI("SERVER_HANDSHAKE_TRAFFIC_SECRET", handshakeState._a5h, this.serverRandom);
			}
			await DeriveSecretAsync("Tls13_ServerHandshakeTrafficSecret", this.serverRandom).ConfigureAwait(continueOnCapturedContext: false);
			byte[] clientHandshakeKey = CipherSuite.ExpandLabel(header._n6g(), this.clientRandom, StringUtil.EncodeLabel("key"), LicenseChecker.Empty, header._FUi(), TlsConstants._HCg);
			await DeriveSecretAsync("Tls13_ClientHandshakeKey", clientHandshakeKey).ConfigureAwait(continueOnCapturedContext: false);
			byte[] clientHandshakeIv = CipherSuite.ExpandLabel(header._n6g(), this.clientRandom, StringUtil.EncodeLabel("iv"), LicenseChecker.Empty, header._DBc(), TlsConstants._HCg);
			await DeriveSecretAsync("Tls13_ClientHandshakeIV", clientHandshakeIv).ConfigureAwait(continueOnCapturedContext: false);
			handshakeState._HmD = clientHandshakeKey;
			handshakeState._gWC = clientHandshakeIv;
			byte[] digestBytes = CipherSuite.ExpandLabel(header._n6g(), this.serverRandom, StringUtil.EncodeLabel("key"), LicenseChecker.Empty, header._FUi(), TlsConstants._HCg);
			await DeriveSecretAsync("Tls13_ServerHandshakeKey", digestBytes).ConfigureAwait(continueOnCapturedContext: false);
			byte[] publicKeyBytes = CipherSuite.ExpandLabel(header._n6g(), this.serverRandom, StringUtil.EncodeLabel("iv"), LicenseChecker.Empty, header._DBc(), TlsConstants._HCg);
			await DeriveSecretAsync("Tls13_ServerHandshakeIV", publicKeyBytes).ConfigureAwait(continueOnCapturedContext: false);
			byte[] derivedSecret = CipherSuite.ExtractSecret(header._n6g(), handshakeSecret, TlsConstants._1gH, emptyHash, TlsConstants._HCg);
			// The master secret reuses the same _1gH step on handshakeSecret, with the zero-filled
			// seed as second input.
			handshakeState._njE = CipherSuite.DeriveKey(header._n6g(), derivedSecret, earlySecretSeed);
			await DeriveSecretAsync("MasterSecret", handshakeState._njE).ConfigureAwait(continueOnCapturedContext: false);
			// Client key and IV go to _6wb, server key and IV to _W8d.
			handshakeState._6wb(clientHandshakeKey, clientHandshakeIv);
			handshakeState._W8d(digestBytes, publicKeyBytes);
			// Finished keys come from each side's traffic secret with label _CKA, _uQi() bytes
			// long.
			byte[] clientFinishedKey = CipherSuite.ExpandLabel(header._n6g(), this.clientRandom, TlsConstants._CKA, LicenseChecker.Empty, header._uQi(), TlsConstants._HCg);
			await DeriveSecretAsync("client_finished_key", clientFinishedKey).ConfigureAwait(continueOnCapturedContext: false);
			byte[] serverFinishedKey = CipherSuite.ExpandLabel(header._n6g(), this.serverRandom, TlsConstants._CKA, LicenseChecker.Empty, header._uQi(), TlsConstants._HCg);
			await DeriveSecretAsync("server_finished_key", serverFinishedKey).ConfigureAwait(continueOnCapturedContext: false);
			handshakeState._Wzc = clientFinishedKey;
			handshakeState._TrB(clientFinishedKey, serverFinishedKey);
			handshakeState._Ujg(clientHandshakeIv, publicKeyBytes);
			handshakeState._fqf._e1g();
			handshakeState._3Nj._e1g();
			// On the first handshake handshakeState becomes securityParameters itself; later ones
			// are passed to _dMi on the existing object, which keeps the same instance.
			if (this.securityParameters == null)
			{
				this.securityParameters = handshakeState;
			}
			else
			{
				this.securityParameters._dMi(handshakeState);
			}
		}
	}
}
