/*
 * Handles handshake Certificate and CertificateVerify messages, in a form parsed by message
 * classes and a legacy form read field by field, updating the shared session and
 * `_handshakeState`. The Certificate handlers make the first certificate the peer certificate,
 * validate the whole list, and for key exchange algorithm ids 13 or 14 store a group built from
 * that certificate's public key parameters in the session. They can set state 4, which both
 * CertificateVerify handlers require before checking a signature over the accumulated handshake
 * messages and setting state 8. `StartSessionAsync` forwards to the owner's `ConnectAsync` only
 * when the owner is a `SessionBase`.
 */
using System;
using System.Threading.Tasks;


namespace FtpClient {
    internal partial class ClientHandshake : ISocketClient {
        /// <summary>
        /// When `_owner` is null or is not a `SessionBase`, the method completes without doing
        /// anything.
        /// </summary>
        private async System.Threading.Tasks.Task StartSessionAsync(string subject, string detail, string[] items) {
            if (_owner != null && _owner is SessionBase) {
                await ((SessionBase)_owner).ConnectAsync(subject, detail, items);
            }
            return;
        }

        private async System.Threading.Tasks.Task HandleCertificateAsync(ByteBuffer2 reader) {
            LogMessage("Certificate message received");
            // Accepts state 3 or `StateClientCertificateExpected`; any other state is reported
            // through `UnexpectedMessageAsync`.
            if (_handshakeState != 3 && _handshakeState != StateClientCertificateExpected) {
                await UnexpectedMessageAsync("Certificate");
            }
            // The offset sits in a one-element array, which lets `Parse` update the read position
            // in place.
            int[] offset = new int[1]{reader.GetOffset(),};
            CertificateMessage message = new CertificateMessage(true);
            message.Parse(reader.GetBuffer(), offset);
            // Only the first certificate becomes `PeerCertificate`, while all of them go to
            // validation; with an empty list the previous `PeerCertificate` value is left as it
            // was.
            if (message.Certificates.Count > 0) {
                _session.PeerCertificate = new StoredCertificate((byte[])message.Certificates[0]);
            }
            // Only the server side (`!_isClient`) with client authentication turned on treats a
            // missing certificate as fatal.
            if (_session.PeerCertificate == null && (!_isClient) && (_authenticateClients)) {
                throw new OAuthException(HandshakeErrorCode,"Client did not send any certificates and SSLAuthenticateClients is true");
            }
            await ValidateCertificateAsync(_session.PeerCertificate, message.Certificates);
            // For ids 13 or 14 the key exchange object takes its parameters from the peer
            // certificate's public key, so a certificate must be present by this point.
            if ((_session.CipherSuite.KeyExchangeAlgorithm.GetAlgorithmId() == 13) || (_session.CipherSuite.KeyExchangeAlgorithm.GetAlgorithmId() == 14)) {
                SupportedGroup group = SupportedGroup.Create();
                EcParameters parameters = (EcParameters)(object)group;
                EcdsaParams publicKeyParameters = (EcdsaParams)CertificateHelper.GetPublicKeyParameters(_session.PeerCertificate);
                parameters.SetParameters(publicKeyParameters);
                _session.KeyExchange = group;
            }
            // Unlike the legacy handler, this sets state 4 for both client and server.
            _handshakeState = 4;
            if (_session.PeerCertificate != null) {
                _handshakeResult = _session.PeerCertificate.GetPublicKeyValue();
            }
        }

        private async System.Threading.Tasks.Task HandleLegacyCertificateAsync(ByteBuffer2 reader) {
            LogMessage("Certificate message received");
            // A client must be in state 1 and a server in state 3; any other combination is
            // reported as unexpected.
            if (!((!_isClient || _handshakeState == 1) && (_isClient || _handshakeState == 3))) {
                await UnexpectedMessageAsync("Certificate");
            }
            FtpLogging.ObjectList certificates = new FtpLogging.ObjectList();
            // The list is a 24-bit total length followed by entries, each with its own 3-byte
            // length prefix. `consumed` counts prefixes and bodies, so a total of 261 holding one
            // 258-byte entry ends the loop after 3 + 258.
            int totalLength = reader.ReadUInt24();
            int consumed = 0;
            while (consumed < totalLength) {
                int entryLength = reader.ReadUInt24();
                consumed += 3;
                // A zero-length entry adds only its 3-byte prefix to `consumed` and is not stored.
                if (entryLength > 0) {
                    byte[] entry = reader.ReadBytes(entryLength);
                    certificates.Add(entry);
                    consumed += entryLength;
                    // When `CanContinue` returns false, the loop stops and any remaining entries
                    // are left unread.
                    if (!CanContinue()) {
                        break;
                    }
                }
            }
            if (certificates.Count > 0) {
                _session.PeerCertificate = new StoredCertificate((byte[])certificates[0]);
            }
            if (_session.PeerCertificate == null && (!_isClient) && (_authenticateClients)) {
                throw new OAuthException(HandshakeErrorCode,"Client did not send any certificates and SSLAuthenticateClients is true");
            }
            await ValidateCertificateAsync(_session.PeerCertificate, certificates);
            if ((_session.CipherSuite.KeyExchangeAlgorithm.GetAlgorithmId() == 13) || (_session.CipherSuite.KeyExchangeAlgorithm.GetAlgorithmId() == 14)) {
                SupportedGroup group = SupportedGroup.Create();
                EcParameters parameters = (EcParameters)(object)group;
                EcdsaParams publicKeyParameters = (EcdsaParams)CertificateHelper.GetPublicKeyParameters(_session.PeerCertificate);
                parameters.SetParameters(publicKeyParameters);
                _session.KeyExchange = group;
            }
            // Only the server moves on to state 4; a client keeps its current state.
            if (!_isClient) {
                _handshakeState = 4;
            }
            if (_session.PeerCertificate != null) {
                _handshakeResult = _session.PeerCertificate.GetPublicKeyValue();
            }
        }

        private async System.Threading.Tasks.Task HandleCertificateVerifyAsync(ByteBuffer2 reader) {
            LogMessage("CertificateVerify message received");
            // State 4 is set only by the Certificate handlers, so a CertificateVerify is expected
            // only after a Certificate.
            if (_handshakeState != 4) {
                await UnexpectedMessageAsync("CertificateVerify");
            }
            CertificateVerifyMessage message = new CertificateVerifyMessage(true);
            int[] offset = new int[1]{reader.GetOffset(),};
            message.Parse(reader.GetBuffer(),offset);
            _session.SignatureScheme = message.SignatureScheme;
            if (_verboseLogging) {
                LogDebug("CertificateVerify SignatureScheme:" + TlsConstants.GetSignatureSchemeName(message.SignatureScheme));
            }
            byte[] signature = message.Signature;
            LogBytes("signature",signature);
            byte[] handshakeMessages = GetHandshakeMessages();
            LogBytes("data for h2 : hsMessages", handshakeMessages);
            // The signature is checked against data built from the handshake transcript by
            // `BuildVerifyData`, not against the raw messages.
            byte[] toVerify = _session.BuildVerifyData(handshakeMessages, false);
            LogBytes("toVerify",toVerify);
            string hashName = TlsConstants.GetHashAlgorithmName(_session.SignatureScheme);
            bool isPss = _session.IsPssScheme(_session.SignatureScheme);
            if (!_session.VerifySignature(toVerify,signature,hashName,isPss)) {
                LogMessage("Could not validate client certificate verify message");
                throw new OAuthException(HandshakeErrorCode, "Could not verify certificate verify signature");
            }
            _handshakeResult = ComputeVerifyResult(_session.PeerCertificate,hashName,false);
            _handshakeState = 8;
        }

        private async System.Threading.Tasks.Task HandleLegacyCertificateVerifyAsync(ByteBuffer2 reader) {
            LogMessage("CertificateVerify message received");
            if (_handshakeState != 4) {
                await UnexpectedMessageAsync("CertificateVerify");
            }
            string hashName = "";
            // The two-byte scheme field is read only when the session uses signature algorithms;
            // otherwise `hashName` stays empty and the fallback below picks it.
            if (_session.UsesSignatureAlgorithms()) {
                int scheme = reader.ReadUInt16();
                hashName = GetHashName(scheme);
                if (_verboseLogging) {
                    LogDebug("CertificateVerify SignatureScheme:" + TlsConstants.GetSignatureSchemeName(scheme));
                }
            }
            // The signature carries a 16-bit length prefix.
            byte[] signature = reader.ReadBytes(reader.ReadUInt16());
            LogBytes("signature", signature);
            byte[] handshakeMessages = GetHandshakeMessages();
            LogBytes("data for h2 : hsMessages", handshakeMessages);
            bool isRsa = _session.PeerCertificate.GetKeyAlgorithmId() == 1;
            // Fallback: an RSA key (algorithm id 1) gives "MD5SHA1", any other key "SHA1". An RSA
            // key with `PrfHashId` 1 or 2 gives "SHA256" or "SHA384" instead.
            if (hashName.Length == 0) {
                hashName = isRsa? "MD5SHA1" : "SHA1";
                if (isRsa && (_session.PrfHashId == 1)) {
                    hashName = "SHA256";
                }
                if (isRsa && (_session.PrfHashId == 2)) {
                    hashName = "SHA384";
                }
            }
            // The legacy path passes the raw handshake messages to `VerifySignature`, without the
            // PSS option.
            if (!_session.VerifySignature(handshakeMessages,signature,hashName,false)) {
                LogMessage("Could not validate client certificate verify message");
                throw new OAuthException(HandshakeErrorCode, "Could not verify certificate verify signature");
            }
            // After successful verification `_handshakeResult` is replaced and state 8 marks the
            // CertificateVerify step as completed.
            _handshakeResult = ComputeVerifyResult(_session.PeerCertificate,hashName,false);
            _handshakeState = 8;
        }
    }
}
