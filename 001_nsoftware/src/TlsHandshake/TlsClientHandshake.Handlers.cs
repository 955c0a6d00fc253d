/*
 * Handles individual handshake messages for a TLS/SSL connection. Each handler reads one message
 * body from a HandshakeReader and updates the shared negotiation context and HandshakeState.
 * Handlers that receive a message in an unexpected state first call readHandshakeMessage before
 * parsing. Failures usually send an alert record and then throw a HandshakeException. onNegotiated
 * runs once the parameters are fixed: it records them, marks the connection established and sends
 * ChangeCipherSpec.
 */
#pragma warning disable 1591

using System;
using System.Threading.Tasks;
using Buffers;

namespace TlsHandshake {
    internal partial class TlsClientHandshake : IAsyncStream {
        /// <summary>
        /// Summarizes the agreed parameters into one log line and into the NegotiationInfo
        /// dictionary, then sends ChangeCipherSpec. HandshakeState is set to established before
        /// _sendChangeCipher runs.
        /// </summary>
        private async Task onNegotiated() {
        string logstr = "Negotiated SSL parameters:";

        logstr += " Protocol: ";        
        string protocol = "";
        // Maps the two-byte wire version to a display name, e.g. 0x0303 gives "TLS1.2". Any other
        // value leaves the name empty.
        switch (CurrentContext.ProtocolVersion) {
        case 0x0300:
            protocol = "SSL3";
            break;
        case 0x0301:
            protocol = "TLS1";
            break;
        case 0x0302:
            protocol = "TLS1.1";
            break;
        case 0x0303:
            protocol = "TLS1.2";
            break;
        case 0x0304:
            protocol = "TLS1.3";
            break;
        default:
            protocol = "";
            break;
        }
        logstr += protocol;

        CipherSuiteNames c = CurrentContext.ReadParameters.Cipher;
        logstr += " Cipher: " + c._GetName();
        // The key length is in bytes, so a 16-byte key is reported as strength 128.
        logstr += " Cipher strength: " + (c._GetKeyLength() * 8).ToString();

        // AEAD suites carry no separate MAC hash, so the hash name and length are logged only for
        // other suites.
        if (!c._isAead()) {
            logstr += " Hash: " + c._GetHashName();
            logstr += " Hash Strength: " + ByteArrayUtil.ToHexString(c._GetHashLength(), 4);
        }

        string key_exchange = "";
        // With a local certificate chain, the key exchange name comes from the key agreement's
        // requested key size; otherwise it comes from the cipher suite.
        if (SendCertificateChain) key_exchange = ChainStatusCodes.GetKeyExchangeName(CurrentContext.KeyAgreement.GetRequestedKeySize()); 
        else key_exchange = c._GetKeyExchangeName();     
        logstr += " Key exchange: " + key_exchange;
        logstr += " Key exchange strength: " + CurrentContext.GetKeyExchangeKeySize().ToString(); 
        
        if (SendCertificateChain) {
            // A scheme value of 0 means no scheme was chosen and is logged as "None".
            logstr += " Local Signature scheme: " 
                    + ((CurrentContext.LocalSignatureScheme == 0) ? "None" : ChainStatusCodes.ToSignatureSchemaName(CurrentContext.LocalSignatureScheme));
            logstr += " Remote Signature scheme: " 
                    + ((CurrentContext.RemoteSignatureScheme == 0) ? "None" : ChainStatusCodes.ToSignatureSchemaName(CurrentContext.RemoteSignatureScheme));
        }

        // These keys repeat the log line's values apart from the hash and signature details, so
        // callers can read results without parsing the log.
        DictionaryHelper.SetValue(NegotiationInfo, "SSLNegotiatedVersion", protocol);
        DictionaryHelper.SetValue(NegotiationInfo, "SSLNegotiatedCipher", c._GetName());
        DictionaryHelper.SetValue(NegotiationInfo, "SSLNegotiatedCipherSuite", c._GetSuiteName());
        DictionaryHelper.SetValue(NegotiationInfo, "SSLNegotiatedKeySize", (c._GetKeyLength() * 8).ToString());
        DictionaryHelper.SetValue(NegotiationInfo, "SSLNegotiatedKeyExchange", key_exchange);
        DictionaryHelper.SetValue(NegotiationInfo, "SSLNegotiatedKeyExchangeSize", CurrentContext.GetKeyExchangeKeySize().ToString());

        Log(logstr);        
        
        // We have selected the cipher suite, so don't need the list any more
        CipherSuiteList = null;        
        
        HandshakeState = StateEstablished;
        CurrentContext.TransitionReadState = false;

        await _sendChangeCipher(null);
        }

        /// <summary>
        /// Checks the server's Finished message by recomputing the verify data from the handshake
        /// transcript and comparing it byte for byte with the received bytes.
        /// </summary>
        private async Task onFinished(HandshakeReader msg, int length) {
            // Folds any deferred messages into the handshake hash first; otherwise the locally
            // computed verify data would not cover the whole transcript.
            if (PendingHashUpdate) {
                UpdateHandshakeHash();
            }

            // In any state other than 8 the message goes to readHandshakeMessage, and parsing
            // below continues only if that call returns.
            if (HandshakeState != 8) {
                await readHandshakeMessage("Finished");
            }

            byte[] s1 = msg.ReadBytes(length);        
    
            LogBytes("theirVerify", s1);
    
            // Digest our messages and compute values to compare to server's
            byte[] b = CurrentContext._GetMasterSecretLabel(false);
            LogBytes("label", b);
            byte[] s = _Prf(CurrentContext, b, false);
            
            LogBytes("ourVerify", s);
    
            // Verify the server's finished message.
            if (!ByteArrayUtil.arraysEqual(s, s1)) {
                // A mismatch sends a fatal handshake_failure alert (level 2, description 40)
                // before throwing, so the peer learns why the connection ends.
                await SendAlertRecord(2, 40);
                throw new HandshakeException(VerificationFailedError, "Could not verify the Finished message received");
            }
            Log("Finished message received and verified successfully");
        }

        private async Task onHelloRequest() {
            Log("HelloRequest message received; server wants to renegotiate connection");
    
            // A HelloRequest that arrives mid-handshake is ignored apart from the log entry.
            if (HandshakeState != StateEstablished) {
                return;
            }

            if (!_IsRenegotiationEnabled()) {
                Log("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
                // A warning-level (1) no_renegotiation alert (100) declines the request without
                // closing the connection.
                await SendAlertRecord(1, 100);
            } else {
                // Renegotiation starts over with a fresh ClientHello on the established
                // connection.
                await SendClientHello();
            }
        }

        /// <summary>
        /// Processes an SSL2-format ClientHello: validates its lengths, picks a cipher suite, turns
        /// the challenge into the 32-byte client random, fills a new Context and hands off to
        /// onClientHello_Common.
        /// </summary>
        internal async Task onClientHelloV2(HandshakeReader msg) {
            // only comes here in SSL2 mode
            Log("ClientHello (SSL2) message received");

            short selVer = msg.ReadInt16();
    
            if (selVer < MinProtocolVersion) {
                throw new HandshakeException(HandshakeFailureError, "SSL2 not supported");
            }

            // A new Context is created here. ClientVersion keeps the offered version, while
            // ProtocolVersion receives the version chosen by SelectProtocolVersion.
            Context = CreateContext();
            Context.ClientVersion = selVer;
            selVer = await SelectProtocolVersion(selVer);
            Context.ProtocolVersion = selVer;
                
            // SSL2 cipher specs are three bytes each, hence the division by 3 and the 24-bit reads
            // below.
            int numCiphers = msg.ReadInt16() / 3;
            int sidLen = msg.ReadInt16();
            int challengeLen = msg.ReadInt16();
            // Bounds check before allocating: negative lengths or a total above the remaining
            // bytes reject the message. For example, 4 ciphers (12 bytes), an empty session ID and
            // a 32-byte challenge need at least 44 remaining bytes.
            if (numCiphers < 0 || sidLen < 0 || challengeLen < 0
                || numCiphers * 3 + sidLen + challengeLen > msg.Remaining()) {
                throw new HandshakeException(HandshakeFailureError, "Malformed SSL2 ClientHello message");
            }
            int[] ciphers = new int[numCiphers];
            int i;
            for (i = 0;i < numCiphers;i++)
                ciphers[i] = msg.ReadInt24();
            Log(_FormatCipherList(ciphers));
    
            // Selection considers only EnabledCipherSuites under the configured groups, weak-key
            // policy and cipher options; a null result means no suite matched.
            CipherSuiteNames cipher = CipherSuiteNames.SelectCipherSuite(ciphers, ClientCertificate, null, SupportedGroups, EnabledCipherSuites, AllowWeakKeys, false, GetCipherOptions());

            if (cipher == null) {
                await SendAlertRecord(2, 40);
                throw new HandshakeException(HandshakeFailureError, "Could not agree on a cipher suite");
            }

            Log(_FormatCipher(selVer));
            Log("Selected Cipher Suite: " + cipher);
    
            // The offered session ID is read only to move past it, and a newly generated ID
            // replaces it.
            byte[] sid = msg.ReadBytes(sidLen);
            sid = _GenerateSessionID();

            byte[] challenge = msg.ReadBytes(challengeLen);
            challengeLen = challenge.Length;

            // the challenge is brought to 32 bytes to serve as the client random
            if (challengeLen < 16) {
                throw new HandshakeException(HandshakeFailureError, "SSL2 ClientHello challenge too short");
            }
            // A challenge of 16 to 31 bytes is right-aligned in a zeroed 32-byte buffer, so a
            // 16-byte challenge fills indices 16 to 31. Above 32 bytes only the last 32 are kept,
            // and exactly 32 is used as is.
            if (challengeLen >= 16 && challengeLen < 32) {
                byte[] challenge2 = new byte[32];
                Array.Copy(challenge,0,challenge2,(challenge2.Length - challengeLen), challengeLen);
                challenge = challenge2;
            } else if (challengeLen > 32) {
                byte[] challenge2 = new byte[32];
                Array.Copy(challenge,(challenge.Length - challenge2.Length),challenge2,0, challenge2.Length);
                challenge = challenge2;
            }

            Context.SessionID = sid;
            Context.ClientRandom = challenge;
            // Both directions get the selected suite with compression 0 before
            // _ComputeMasterSecret runs on this Context.
            Context.ReadParameters.SetCipher(cipher);
            Context.WriteParameters.SetCipher(cipher);
            Context.ReadParameters.SetCompression(0);
            Context.WriteParameters.SetCompression(0);

            Context._ComputeMasterSecret();

            await onClientHello_Common(null);
        }

        /// <summary>
        /// Pre-TLS 1.3 CertificateRequest: reads past the certificate type list and the certificate
        /// authorities, keeping only the fact that a client certificate was requested.
        /// </summary>
        private async Task onCertificateRequest(HandshakeReader msg) {
            Log("CertificateRequest message received");

            if (HandshakeState != 1) {
                await readHandshakeMessage("CertificateRequest");
            }

            // The type count is a single byte, so at most 255 types follow.
            int len = msg.ReadByte() & 0xFFFF;
            int[] certTypes = new int[len];
            for (int i = 0; i < len; i++) {
                certTypes[i] = msg.ReadByte();
            }
            int cert_auth_length = msg.ReadInt16();
            // Authority names are consumed to keep the reader aligned but are not stored.
            msg.ReadBytes(cert_auth_length);

            Context.ClientCertificateRequested = true;
        }

        /// <summary>
        /// TLS 1.3 CertificateRequest: stores the request context and picks the local signature
        /// scheme from extensions 13 and 50. The length variable tracks the unread bytes of the
        /// message body.
        /// </summary>
        private async Task onCertificateRequest13(HandshakeReader msg, int length) {
            Log("CertificateRequest message received");

            if (HandshakeState != StateServerCertificateVerified) {
                await readHandshakeMessage("CertificateRequest");
            }
            
            byte contextLen = msg.ReadByte();
            length--;
            Context.CertificateRequestContext = msg.ReadBytes(contextLen);
            length -= contextLen;

            // The extension block is copied into its own reader, while length still counts against
            // the whole message.
            HandshakeReader negotiatedExtensions = new HandshakeReader();
            int extensionLen = msg.ReadInt16();
            length -= 2;
            negotiatedExtensions.Append(msg.ReadBytes(extensionLen));
            // This check runs after the block is read; on failure it sends alert 40 and returns
            // without marking a certificate as requested.
            if (length < extensionLen) {
                await SendAlert(40, "Failed to parse the extensions of CertificateRequest.");
                return;
            }
            
            bool l_ = false;
            // Each pass removes a 4-byte header plus extlen data bytes from length, so one 8-byte
            // extension lowers it by 12.
            while(length > 0) {   
                
                int extnum = negotiatedExtensions.ReadInt16();
                length -= 2;
                
                int extlen = negotiatedExtensions.ReadInt16();
                length = length - 2 - extlen;
                if (extlen > negotiatedExtensions.Remaining()) {
                    await SendAlert(40, "Invalid extension: bad length.");
                    return;
                }
                switch (extnum) {
                    case 13:
                    case 50:
                        ObjectList supportedSignatureAlgorithms = new ObjectList();
                        // The server's scheme list is read into supportedSignatureAlgorithms
                        // before the l_ check, so a skipped extension 13 is still consumed from
                        // the reader.
                        ReadSupportedGroupsExtension(negotiatedExtensions, 2, 2, supportedSignatureAlgorithms);
                        // Local candidates are the schemes that are usable with ClientCertificate
                        // and also listed in ClientCertificateVerifySchemes.
                        ObjectList tmpSchemas = _intersectSignatureSchemesList(ClientCertificate, ClientCertificateVerifySchemes);

                        if (tmpSchemas.Count == 0) await SendAlert(40, "Invalid signature schemes: " + ClientCertificateVerifySchemes);
                        
                        int candidateSchema = 0;
                        // Walks the server's list in order and takes the first entry also found
                        // locally, so the server's order wins. For example, server [0x0804,
                        // 0x0403] with local [0x0403] yields 0x0403.
                        for (int i = 0; i < supportedSignatureAlgorithms.Count; i++) {
                            int supported_version = (int)supportedSignatureAlgorithms[i];                
                            for (int j = 0; j < tmpSchemas.Count; j++) {
                                if (supported_version == (int)tmpSchemas[j]) {
                                    candidateSchema = supported_version;
                                    break;
                                }                
                            }
                            if (candidateSchema > 0) break;
                        }
                        if (candidateSchema == 0) await SendAlert(109, "No matching signature scheme.");
                        
                        // prefer signature_algorithm_cert over signature_algorithm extension.
                        if (extnum == 50) {
                            // A choice from extension 50 sets l_, so a later extension 13 is
                            // skipped; if 13 comes first, 50 still overwrites its choice.
                            if (_isDebugging) _Debug("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG_CERT):" + ChainStatusCodes.ToSignatureSchemaName(candidateSchema));
                            
                            l_ = true;

                            Context.LocalSignatureScheme = candidateSchema;
                        } else { // SignatureAlgorithm extension
                            if (l_) {
                                // Moves on to the next extension in the while loop.
                                continue;
                            }
                            if (_isDebugging) _Debug("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG):" + ChainStatusCodes.ToSignatureSchemaName(candidateSchema));

                            Context.LocalSignatureScheme = candidateSchema;
                        }                        
                        break;
                    default:
                        // unknown extensions are simply ignored.
                        Log("Unknown extention \"" + extnum + "\" in the CertificateRequest, ignore it.");
                        negotiatedExtensions.ReadBytes(extlen);
                        break;
                }
            }
            HandshakeState = 3;
            Context.ClientCertificateRequested = true;
        }

        /// <summary>
        /// Parses a DHE ServerKeyExchange: reads the server's DH parameters, rejects short primes,
        /// verifies the signature over the parameter bytes for non-anonymous suites, then stores
        /// the DH object as the key agreement.
        /// </summary>
        private async Task onDiffieHellmanKeyExchange(HandshakeReader msg) {
            DiffieHellman edhke = DiffieHellman.CreateInitiator();
            // Marks where the parameters start, so the exact signed byte range can be cut out
            // after p, g and Ys are read.
            int epLength = msg.Position();
            
            // Each value carries a 2-byte length prefix.
            edhke.SetPrime(msg.ReadBytes(msg.ReadInt16()));                  // p
            edhke.SetGenerator(msg.ReadBytes(msg.ReadInt16()));              // g
            edhke.SetPeerPublicKeyBytes(msg.ReadBytes(msg.ReadInt16()));     // Ys

            // Strength is judged by the prime's byte length: 128 bytes (1024 bits) passes, while
            // 96 bytes (768 bits) sends a fatal illegal_parameter alert (47) and throws, unless
            // AllowWeakKeys is set.
            if (!AllowWeakKeys && edhke.GetPrimeBytes().Length*8 < 1024) {
                await SendAlertRecord(2, 47);
                throw new HandshakeException(VerificationFailedError, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
            }

            int sigLen = msg.Position() - epLength;
            // signedParams holds the raw p, g and Ys encoding, which is the range passed for
            // signature checking.
            byte[] signedParams = msg.GetRange(epLength, sigLen);
            
            if (!Context.ReadParameters.Cipher._IsAnonymous()) {
                bool usePss = false;
                // Before TLS 1.2 the hash is implied: MD5SHA1 for RSA suites and SHA1 for the
                // rest.
                string alg = Context.ReadParameters.Cipher._IsRsa() ? "MD5SHA1" : "SHA1";
                if (Context.IsTls12OrLater()) {
                    // TLS 1.2 and later send a 2-byte signature-and-hash identifier. RSA suites
                    // default to SHA256, or SHA384 when PrfHash is 2, and a recognised identifier
                    // overrides that default.
                    int defaultAlgorithmId = msg.ReadInt16();
                    if (Context.ReadParameters.Cipher._IsRsa()) {
                        alg = "SHA256";
                        if (Context.PrfHash == 2) alg = "SHA384";
                    }
                    // For identifiers 0x02xx to 0x06xx the high byte picks the hash: 2 SHA1, 3
                    // SHA224, 4 SHA256, 5 SHA384, 6 SHA512.
                    if (defaultAlgorithmId == 0x0201 || defaultAlgorithmId == 0x0202) {
                        alg = "SHA1";
                    } else if (defaultAlgorithmId == 0x0302) {
                        alg = "SHA224";
                    } else if (defaultAlgorithmId == 0x0401 || defaultAlgorithmId == 0x0402) {
                        alg = "SHA256";
                    } else if (defaultAlgorithmId == 0x0501 || defaultAlgorithmId == 0x0502) {
                        alg = "SHA384";
                    } else if (defaultAlgorithmId == 0x0601 || defaultAlgorithmId == 0x0602) {
                        alg = "SHA512";
                    } else if (defaultAlgorithmId == 0x0804 || defaultAlgorithmId == 0x0809)
                    {
                        // 0x0804 to 0x0806 and 0x0809 to 0x080B are RSA-PSS schemes, so usePss is
                        // set along with the hash.
                        alg = "SHA256";
                        usePss = true;
                    }
                    else if (defaultAlgorithmId == 0x0805 || defaultAlgorithmId == 0x080A)
                    {
                        alg = "SHA384";
                        usePss = true;
                    }
                    else if (defaultAlgorithmId == 0x0806 || defaultAlgorithmId == 0x080B)
                    {
                        alg = "SHA512";
                        usePss = true;
                    }
                    else {
                        // An unknown identifier keeps the default hash, and verification still
                        // goes ahead.
                        Log("onServerDHKeyExchange: Unknown hash algorithm value 0x" + ByteArrayUtil.ToHexString(defaultAlgorithmId));
                    }
                }
                
                await ProcessServerKeyExchange(signedParams, msg, alg, usePss);
            }
            // If ProcessServerKeyExchange throws, KeyAgreement is left unchanged.
            Context.KeyAgreement = edhke;
        }
    }
}
