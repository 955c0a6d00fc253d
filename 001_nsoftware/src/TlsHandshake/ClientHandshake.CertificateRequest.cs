/*
 * Parses incoming handshake messages and records what they decide in the shared handshakeState: an
 * SSL2-format ClientHello, TLS 1.3 and pre-1.3 CertificateRequest messages, and a Diffie-Hellman
 * ServerKeyExchange. Each method reads its fields in wire order from a ByteBuffer2, so the reads
 * must keep that sequence. Only the SSL2 path creates handshakeState; the other methods use the
 * one already there, including its pending cipher suite and negotiated version. Progress and
 * details are reported through NotifyCloseAsync as each message is processed.
 */
using System;
using Common;

namespace TlsHandshake {
    internal partial class ClientHandshake : HandshakeBase, ITlsConnection {
        private async System.Threading.Tasks.Task ProcessSsl2ClientHelloAsync(ByteBuffer2 Reader) {
            await NotifyCloseAsync("ClientHello (SSL2) message received").ConfigureAwait(continueOnCapturedContext: false);
            short version = Reader.ReadInt16();
            // Any version below KeyExchangeMask is rejected, so only an SSL2-format hello that
            // carries a newer protocol version goes on.
            if (version < KeyExchangeMask) {
                throw new MailException(ErrorProtocolVersion, "SSL2 not supported");
            }
            // The state object must exist before the client and negotiated versions are stored on
            // it.
            handshakeState = await CreateHandshakeStateAsync().ConfigureAwait(continueOnCapturedContext: false);
            handshakeState.ClientVersion = version;
            version = await ChooseServerVersionAsync(version).ConfigureAwait(continueOnCapturedContext: false);
            handshakeState.NegotiatedVersion = version;
            // SSL2 cipher specs are three bytes each, so the byte length divided by 3 gives the
            // count; for example 9 bytes gives 3 suites, each read below with ReadInt24.
            int cipherCount = Reader.ReadInt16() / 3;
            int sessionIdLength = Reader.ReadInt16();
            int challengeLength = Reader.ReadInt16();
            int[] cipherSuites = new int[cipherCount];
            for (int i = 0; i < cipherCount; i++) {
                cipherSuites[i] = Reader.ReadInt24();
            }
            await NotifyCloseAsync(DescribeCipherSuites(cipherSuites)).ConfigureAwait(continueOnCapturedContext: false);
            CipherSuite selectedCipher = CipherSuite.Select(cipherSuites, keyProvider, null, wildcardHostPattern, serverMode, allowLegacyVersion, false, version);
            if (selectedCipher == null) {
                await ScheduleAsync(2, 40).ConfigureAwait(continueOnCapturedContext: false);
                throw new MailException(ErrorProtocolVersion, "Could not agree on a cipher suite");
            }
            await NotifyCloseAsync(FormatProtocolVersion(version)).ConfigureAwait(continueOnCapturedContext: false);
            await NotifyCloseAsync("Selected Cipher Suite: " + selectedCipher?.ToString()).ConfigureAwait(continueOnCapturedContext: false);
            // The client's session id is read only to move the reader past it; a freshly generated
            // id takes its place.
            byte[] sessionId = Reader.ReadBytes(sessionIdLength);
            sessionId = GenerateSessionId();
            byte[] challenge = Reader.ReadBytes(challengeLength);
            // The challenge is read before its length is checked, so a short challenge fails only
            // after the reader has already passed it.
            if (challengeLength < 16) {
                throw new MailException(ErrorProtocolVersion, "SSL2 ClientHello challenge too short");
            }
            // The challenge is fitted to WritingState bytes: a shorter one is right-aligned with
            // leading zero bytes, and a longer one keeps only its last WritingState bytes. For
            // example, a 16-byte challenge with a target of N bytes is copied to offset N-16.
            if (challengeLength < WritingState) {
                byte[] padded = new byte[WritingState];
                Array.Copy(challenge, 0, padded, padded.Length - challengeLength, challengeLength);
                challenge = padded;
            } else if (challengeLength > WritingState) {
                byte[] truncated = new byte[WritingState];
                Array.Copy(challenge, challenge.Length - truncated.Length, truncated, 0, truncated.Length);
                challenge = truncated;
            }
            handshakeState.SessionId = sessionId;
            handshakeState.ClientRandom = challenge;
            // Both pending directions get the chosen suite and start at sequence number 0 before
            // PrepareKeys derives key material from this state.
            handshakeState.PendingRead.SetCipherSuite(selectedCipher);
            handshakeState.PendingWrite.SetCipherSuite(selectedCipher);
            handshakeState.PendingRead.SetSequenceNumber(0);
            handshakeState.PendingWrite.SetSequenceNumber(0);
            handshakeState.PrepareKeys();
            await AuthenticateAsync(null).ConfigureAwait(continueOnCapturedContext: false);
        }

        private async System.Threading.Tasks.Task ProcessTls13CertificateRequestAsync(ByteBuffer2 Reader) {
            await NotifyCloseAsync("CertificateRequest message received").ConfigureAwait(continueOnCapturedContext: false);
            // When connectionState is not ReadingState, the message name is passed to
            // SendTextAsync before parsing continues.
            if (connectionState != ReadingState) {
                await SendTextAsync("CertificateRequest").ConfigureAwait(continueOnCapturedContext: false);
            }
            CertificateRequest extensionWriter = new CertificateRequest();
            // The reader's current position is wrapped in a one-element array, the form Parse
            // takes for its offset into the raw buffer.
            int[] array = new int[1] { Reader.GetPosition() };
            extensionWriter.Parse(Reader.GetBuffer(), array);
            handshakeState.CertificateRequestContext = extensionWriter.RequestContext;
            bool signatureSelected = false;
            // Zero means no scheme chosen; it stays zero if no offered scheme matches one that
            // keyProvider and signatureSchemes allow.
            handshakeState.ClientSignatureScheme = 0;
            ObjectList supportedSchemes = FilterSupportedOptions(keyProvider, signatureSchemes);
            for (int extensionIndex = 0; extensionIndex < extensionWriter.Extensions.Size(); extensionIndex++) {
                // Only extension 13 (signature_algorithms) and 50 (signature_algorithms_cert) take
                // part in choosing a scheme; any other type is reported and skipped.
                if (extensionWriter.Extensions.ItemAt(extensionIndex).Type != 13 && extensionWriter.Extensions.ItemAt(extensionIndex).Type != 50) {
                    await NotifyCloseAsync("Unknown extension \"" + extensionWriter.Extensions.ItemAt(extensionIndex).Type + "\" in the CertificateRequest, ignore it.").ConfigureAwait(continueOnCapturedContext: false);
                    continue;
                }
                ObjectList offeredSchemes = extensionWriter.Extensions.ItemAt(extensionIndex).ParseUShortList();
                int selectedScheme = 0;
                int schemeIndex = 0;
                // The first scheme in the server's list that is also supported wins, so the
                // server's order decides.
                while (schemeIndex < offeredSchemes.Count) {
                    int scheme = (int)offeredSchemes[schemeIndex];
                    for (int j = 0; j < supportedSchemes.Count; j++) {
                        if (scheme == (int)supportedSchemes[j]) {
                            selectedScheme = scheme;
                            break;
                        }
                    }
                    if (selectedScheme > 0) {
                        break;
                    }
                    schemeIndex++;
                }
                if (selectedScheme <= 0) {
                    continue;
                }
                // A match from extension 50 sets signatureSelected and takes priority. If 13 comes
                // first, its choice is overwritten here; if 13 comes later, it is ignored.
                if (extensionWriter.Extensions.ItemAt(extensionIndex).Type == 50) {
                    if (compressionEnabled) {
                        await LogDebugAsync("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG_CERT):" + TlsConstants.GetSignatureSchemeName(selectedScheme)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    signatureSelected = true;
                    handshakeState.ClientSignatureScheme = selectedScheme;
                    continue;
                }
                if (!signatureSelected) {
                    if (compressionEnabled) {
                        await LogDebugAsync("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG):" + TlsConstants.GetSignatureSchemeName(selectedScheme)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    handshakeState.ClientSignatureScheme = selectedScheme;
                }
            }
            // After parsing, connectionState is set to 3 and the request is flagged so a client
            // certificate is sent later.
            connectionState = 3;
            handshakeState.CertificateRequested = true;
        }

        private async System.Threading.Tasks.Task ProcessCertificateRequestAsync(ByteBuffer2 Reader) {
            await NotifyCloseAsync("CertificateRequest message received").ConfigureAwait(continueOnCapturedContext: false);
            if (connectionState != 1) {
                await SendTextAsync("CertificateRequest").ConfigureAwait(continueOnCapturedContext: false);
            }
            // Only the low 16 bits of the value read are used as the count of certificate types.
            int typeCount = Reader.ReadInt() & 0xFFFF;
            int[] certificateTypes = new int[typeCount];
            for (int i = 0; i < typeCount; i++) {
                certificateTypes[i] = Reader.ReadInt();
            }
            int namesLength = Reader.ReadInt16();
            // The distinguished-name list is skipped over by reading namesLength bytes and
            // discarding them.
            Reader.ReadBytes(namesLength);
            handshakeState.CertificateRequested = true;
        }

        public async System.Threading.Tasks.Task ProcessServerDhKeyExchangeAsync(ByteBuffer2 Reader) {
            KeyAgreement keyParams = KeyAgreement.CreateDirect();
            int start = Reader.GetPosition();
            // Prime, generator and server public key each come with a 16-bit length prefix and are
            // read in that fixed order.
            keyParams.SetPrime(Reader.ReadBytes(Reader.ReadInt16()));
            keyParams.SetGenerator(Reader.ReadBytes(Reader.ReadInt16()));
            keyParams.SetPeerPublicKey(Reader.ReadBytes(Reader.ReadInt16()));
            // The prime's size in bits is its byte length times 8; for example a 96-byte prime is
            // 768 bits and is refused unless allowLegacyVersion is set.
            if (!allowLegacyVersion && keyParams.GetPrime().Length * 8 < 1024) {
                await ScheduleAsync(2, 47).ConfigureAwait(continueOnCapturedContext: false);
                throw new MailException(ErrorInternal, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
            }
            int length = Reader.GetPosition() - start;
            // These raw bytes, from the start of the prime to the end of the public key, are the
            // parameters the server's signature covers.
            byte[] signedParams = Reader.CopyRange(start, length);
            // Anonymous suites carry no signature, so verification and the certificate-status
            // lookup are skipped and only the key parameters are kept.
            if (!handshakeState.PendingRead.Suite.IsAnonymous()) {
                bool useSha2Hash = false;
                // Before TLS 1.2 the hash follows the suite: MD5SHA1 for RSA-signed suites, SHA1
                // otherwise.
                string hashName = ((!handshakeState.PendingRead.Suite.IsRsaSigned()) ? "SHA1" : "MD5SHA1");
                // From TLS 1.2 a two-byte signature algorithm comes before the signature. An RSA
                // suite defaults to SHA256, or SHA384 when PrfHashAlgorithm is 2, and a known
                // algorithm value then overrides the default.
                if (handshakeState.IsTls12OrLater()) {
                    int signatureAlgorithm = Reader.ReadInt16();
                    if (handshakeState.PendingRead.Suite.IsRsaSigned()) {
                        hashName = "SHA256";
                        if (handshakeState.PrfHashAlgorithm == 2) {
                            hashName = "SHA384";
                        }
                    }
                    // In the two-byte values the high byte selects the hash; for example 1025 is
                    // 0x0401, which maps to SHA256.
                    if (signatureAlgorithm == 513 || signatureAlgorithm == 514) {
                        hashName = "SHA1";
                    } else if (signatureAlgorithm == 770) {
                        hashName = "SHA224";
                    } else if (signatureAlgorithm == 1025 || signatureAlgorithm == 1026) {
                        hashName = "SHA256";
                    } else if (signatureAlgorithm == 1281 || signatureAlgorithm == 1282) {
                        hashName = "SHA384";
                    } else if (signatureAlgorithm == 1537 || signatureAlgorithm == 1538) {
                        hashName = "SHA512";
                    } else if (signatureAlgorithm == 2052 || signatureAlgorithm == 2057) {
                        hashName = "SHA256";
                        useSha2Hash = true;
                    } else if (signatureAlgorithm == 2053 || signatureAlgorithm == 2058) {
                        hashName = "SHA384";
                        useSha2Hash = true;
                    } else if (signatureAlgorithm == 2054 || signatureAlgorithm == 2059) {
                        hashName = "SHA512";
                        useSha2Hash = true;
                    } else {
                        // An unrecognized value is only reported, and the default hash chosen
                        // above is kept.
                        await NotifyCloseAsync("onServerDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil.ToHex(signatureAlgorithm)).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
                await VerifyKeyExchangeSignatureAsync(signedParams, Reader, hashName, useSha2Hash).ConfigureAwait(continueOnCapturedContext: false);
                // The certificate status lookup uses the same hash name and flag as the signature
                // check.
                ocspResponse = GetCertificateStatus(handshakeState.ServerCertificates, hashName, useSha2Hash);
            }
            // The key parameters are stored only after the signature step has completed, or right
            // away for anonymous suites.
            handshakeState.KeyExchange = keyParams;
        }
    }
}
