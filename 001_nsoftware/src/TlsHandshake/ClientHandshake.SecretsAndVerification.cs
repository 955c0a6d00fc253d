/*
 * Finishes the client side of a TLS 1.3-style handshake. DeriveSecretsAsync hashes the buffered
 * handshake messages, extracts the client, server and exporter secrets from the master secret, and
 * expands key and IV pairs into securityParameters. VerifyCertificateChainAsync joins the
 * certificate list into one PEM chain and validates it with CertificateHelper, retrying with an
 * OCSP response when revocation data is lacking, then passes the outcome to a verification
 * callback. VerifyKeyExchangeSignatureAsync checks a signature over both handshake randoms.
 * Failure paths call ScheduleAsync or NotifyCloseAsync before throwing MailException.
 */
using System;
using System.Threading.Tasks;
using System.Text;

namespace TlsHandshake {
	internal partial class ClientHandshake : HandshakeBase, ITlsConnection {
		private async Task DeriveSecretsAsync(bool isServer) {

			// Derive the application traffic secrets, keys and IVs.
			byte[] handshakeMessages;
			byte[] handshakeHash;
			CipherSuite cipherSuite;
			
			// The transcript hash, and so every secret derived below, depends on the buffer
			// contents at the moment of this call.
			handshakeMessages = GetBufferBytes();
			await DeriveSecretAsync("data for h4, hsMessages", handshakeMessages).ConfigureAwait(false);
			handshakeHash = securityParameters.HashMessages(handshakeMessages);
			await DeriveSecretAsync("h4", handshakeHash).ConfigureAwait(false);
			cipherSuite = securityParameters.GetCipherSuite(isServer);
			
			// preMasterSecret holds the client application traffic secret here, extracted from
			// MasterSecret with the client traffic label and the transcript hash. The client key
			// and IV below are expanded from it, so it must be set first.
			preMasterSecret = CipherSuite.ExtractSecret(cipherSuite.GetHash(), securityParameters.MasterSecret, TlsConstants.ClientApplicationTrafficLabel, handshakeHash, TlsConstants.LabelPrefix);
			// Key material is logged under the given label and ClientRandom only when
			// trustedCaPath is non-empty.
			if (trustedCaPath.Length > 0) LogKeyMaterial("CLIENT_TRAFFIC_SECRET_0", securityParameters.ClientRandom, preMasterSecret);
			await DeriveSecretAsync("context.Tls13_ClientTrafficSecret", preMasterSecret).ConfigureAwait(false);
			
			// sessionIdBytes likewise holds the server application traffic secret, which is the
			// source of the server key and IV.
			sessionIdBytes = CipherSuite.ExtractSecret(cipherSuite.GetHash(), securityParameters.MasterSecret, TlsConstants.ServerApplicationTrafficLabel, handshakeHash, TlsConstants.LabelPrefix);
			if (trustedCaPath.Length > 0) LogKeyMaterial("SERVER_TRAFFIC_SECRET_0", securityParameters.ClientRandom, sessionIdBytes);
			await DeriveSecretAsync("context.Tls13_ServerTrafficSecret", sessionIdBytes).ConfigureAwait(false);
			
			// The exporter secret is stored on securityParameters and is not expanded further in
			// this method.
			securityParameters.ExporterSecret = CipherSuite.ExtractSecret(cipherSuite.GetHash(), securityParameters.MasterSecret, TlsConstants.ExporterMasterLabel, handshakeHash, TlsConstants.LabelPrefix);
			if (trustedCaPath.Length > 0) LogKeyMaterial("EXPORTER_SECRET", securityParameters.ClientRandom, securityParameters.ExporterSecret);
			await DeriveSecretAsync("context.Tls13_ExportSecret", securityParameters.ExporterSecret).ConfigureAwait(false);
			
			// Each key is expanded with the label "key" and the suite's key length, and each IV
			// with "iv" and the suite's IV length, all using the suite's hash. The client pair
			// comes from preMasterSecret and the server pair from sessionIdBytes.
			securityParameters.ClientWriteKey = CipherSuite.ExpandLabel(cipherSuite.GetHash(), preMasterSecret, StringUtil.EncodeLabel("key"), LicenseChecker.Empty, cipherSuite.GetKeyLength(), TlsConstants.LabelPrefix);
			await DeriveSecretAsync("context.Tls13_ClientTrafficKey", securityParameters.ClientWriteKey).ConfigureAwait(false);
			
			securityParameters.ClientWriteIV = CipherSuite.ExpandLabel(cipherSuite.GetHash(), preMasterSecret, StringUtil.EncodeLabel("iv"), LicenseChecker.Empty, cipherSuite.GetIVLength(), TlsConstants.LabelPrefix);
			await DeriveSecretAsync("context.Tls13_ClientTrafficIV", securityParameters.ClientWriteIV).ConfigureAwait(false);
			
			securityParameters.ServerWriteKey = CipherSuite.ExpandLabel(cipherSuite.GetHash(), sessionIdBytes, StringUtil.EncodeLabel("key"), LicenseChecker.Empty, cipherSuite.GetKeyLength(), TlsConstants.LabelPrefix);
			await DeriveSecretAsync("context.Tls13_ServerTrafficKey", securityParameters.ServerWriteKey).ConfigureAwait(false);
			
			securityParameters.ServerWriteIV = CipherSuite.ExpandLabel(cipherSuite.GetHash(), sessionIdBytes, StringUtil.EncodeLabel("iv"), LicenseChecker.Empty, cipherSuite.GetIVLength(), TlsConstants.LabelPrefix);
			await DeriveSecretAsync("context.Tls13_ServerTrafficIV", securityParameters.ServerWriteIV).ConfigureAwait(false);
		}

		private async Task<bool> VerifyCertificateChainAsync(Common.ObjectList certificates, Certificate2 peerCertificate) {

			// Validate the certificate chain
			int i, revocationCheck;
			string pemChain;
			string[] warnings;
			string[] errors;
			uint result;
			
			// These are one-element arrays handed to the helpers; only index 0 is read afterwards.
			warnings = new string[1];
			errors = new string[1];
			
			pemChain = "";
			// Each certificate is PEM-encoded and followed by CRLF, so three certificates give
			// three CERTIFICATE blocks in list order.
			for (i = 0; i < certificates.Count; i++)
				pemChain += StringUtil.BytesToString(StringUtil.PemEncode(certificates[i] as byte[], "CERTIFICATE")) + "\r\n";

			revocationCheck = featureFlags.GetRevocationCheck();
			result = await CertificateHelper.ParseAsyncWithOptions(peerCertificate, pemChain, privateKeyPem, featureFlags.TrustOptions, sniHostName, protocolVersion, warnings, errors, revocationCheck, earlyDataAllowed, "").ConfigureAwait(false);

			// If the chain still needs a revocation status and the certificate names an OCSP responder,
			// fetch the OCSP response and verify the chain again with it.
			if (result == TlsConstants.StatusNoRevocationInfo) {
				Certificate2 lastCertificate;
				string ocspUrl;

				// The OCSP URL is taken from the last certificate in the list. With no URL or an
				// empty response, result keeps its first value.
				lastCertificate = new Certificate2(certificates[certificates.Count - 1] as byte[]);
				ocspUrl = lastCertificate.GetOcspUrl();
				if (!StringUtil.IsNullOrEmpty(ocspUrl)) {
					string ocspResponse;
					ocspResponse = await FetchOcspResponseAsync(lastCertificate, ocspUrl).ConfigureAwait(false);
					if (!StringUtil.IsNullOrEmpty(ocspResponse)) {
						string chainWithResponse;
						// The response is appended after the chain with an extra CRLF, and the
						// second check uses the same options as the first.
						chainWithResponse = pemChain + "\r\n" + ocspResponse;
						result = await CertificateHelper.ParseAsyncWithOptions(peerCertificate, chainWithResponse, privateKeyPem, featureFlags.TrustOptions, sniHostName, protocolVersion, warnings, errors, revocationCheck, earlyDataAllowed, "").ConfigureAwait(false);
					}
				}
			}

			// Under strictChecking, extra checks run only while result is still OK: the signature
			// algorithm check when domain checking is enabled, then the server name check when the
			// top bit of protocolVersion is clear. Either check can replace result.
			if (result == TlsConstants.StatusOk && strictChecking && handshakeState.IsDomainCheckEnabled()) result = CertificateHelper.ValidateSignatureAlgorithm(domainName, peerCertificate, errors);
			if (result == TlsConstants.StatusOk && strictChecking && (protocolVersion & 0x80000000L) == 0)
				 result = CertificateHelper.ValidateServerName(serverName, peerCertificate, errors);
			// The success notice is sent only when revocation checking was requested.
			if (revocationCheck != 0 && result == TlsConstants.StatusOk)
				await NotifyCloseAsync("OCSP/CRL check OK.").ConfigureAwait(false);


			// A warning is reported through ProcessMessageAsync but does not stop verification.
			if (!StringUtil.IsNullOrEmpty(warnings[0]))
				await ProcessMessageAsync(ErrorBadRecord, warnings[0]).ConfigureAwait(false);

			// A result of 280 skips the verification callbacks and aborts at once with the first
			// error text.
			if (result == 280) {
				await NotifyCloseAsync(errors[0]).ConfigureAwait(false);
				throw new MailException(ErrorBadRecord, errors[0]);
			}
			else {
				string side;
				string errorText;
				bool verified;
				
				side = (strictChecking) ? "Server" : "Client";
				// Any other non-OK result is reported but is not fatal by itself; the callback
				// below still receives result and the first error and decides the outcome.
				if (result != TlsConstants.StatusOk) {
					errorText = "Error verifying " + side + " certificate: " + StringUtil.ToHex(result, 4, true)+" " + errors[0];
					await NotifyCloseAsync(errorText).ConfigureAwait(false);
					await ProcessMessageAsync(ErrorBadRecord, errorText).ConfigureAwait(false);
				}
				else
					errorText = null;
				
				// strictChecking selects VerifySignatureAsync, otherwise VerifyCertificateAsync;
				// both receive the PEM chain as encoded bytes.
				if (strictChecking)
					verified = await VerifySignatureAsync(StringUtil.EncodeLabel(pemChain), peerCertificate, result, errors[0]).ConfigureAwait(false);
				else
					verified = await VerifyCertificateAsync(StringUtil.EncodeLabel(pemChain), peerCertificate, result, errors[0]).ConfigureAwait(false);
				if (verified)
					return true;
				// A false verdict aborts: ScheduleAsync runs, then a close notice naming the side,
				// then a MailException is thrown.
				await ScheduleAsync(2, 46).ConfigureAwait(false);
				await NotifyCloseAsync(side + " certificate verification failed. Aborting connection...").ConfigureAwait(false);
				throw new MailException(ErrorBadRecord, side + " certificate verification failed. Connection aborted.");

			}
		}

		// Verifies that the key exchange signature matches
		// the server's public key

		/// <summary>
		/// Verifies that the key exchange signature matches
		/// the server's public key
		/// </summary>

		private async Task VerifyKeyExchangeSignatureAsync(byte[] signature, ByteBuffer2 keyProvider, string hashName, bool isServerSignature) {

			// signedData joins the client random, the server random and the signature argument in
			// that order; parameters reads as many bytes as keyProvider.GetCount reports.
			byte[] signedData, parameters;

			signedData = TlsConstants.ConcatBytes(handshakeState.ClientRandom, handshakeState.ServerRandom, signature);
			parameters = keyProvider.GetBytes(keyProvider.GetCount());
			// On a mismatch, ScheduleAsync runs before the MailException carrying
			// ErrorUnrecognizedSsl.
			if (!handshakeState.VerifySignature(signedData, parameters, hashName, isServerSignature)) {
				await ScheduleAsync(1, 40).ConfigureAwait(false);
				throw new MailException(ErrorUnrecognizedSsl, "Failed to verify key exchange signature");
			}
		}

	}
}
