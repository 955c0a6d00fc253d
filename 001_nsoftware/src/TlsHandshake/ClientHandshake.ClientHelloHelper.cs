/*
 * Processes a received ClientHello on the TLS 1.3 path: it parses the message, negotiates the
 * version and the agreed groups, and passes any other version to ProcessChunkAsync. On the TLS 1.3
 * path it fills the shared handshakeState field (reused only after a HelloRetryRequest), checks
 * compression, reads the signature schemes, key shares and pre-shared key, and lets
 * SendClientHelloAsync swap the certificate. It then picks a signature scheme, a cipher suite and
 * a key share. With no usable share it stores a message_hash of the transcript and calls
 * ExchangeKeysAsync; otherwise it builds a KeyAgreement, sets up the hashes and calls
 * AuthenticateAsync.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Common;

namespace TlsHandshake
{
    internal partial class ClientHandshake : HandshakeBase, ITlsConnection
    {

        /// <summary>
        ///   Processes a received ClientHello.
        /// </summary>
        /// <remarks>
        ///   Negotiates the protocol version, checks the compression methods, looks up a session to resume and
        ///   a pre-shared key, and selects the signature scheme, the cipher suite and the key share group.
        ///   If the client did not send a usable key share, a HelloRetryRequest is started instead.
        /// </remarks>
        private async Task HandshakeHelperAsync(MessageReader reader, int resumePoint)
        {
            // Despite its name, this list collects the group ids that both sides support, in the
            // client's order.
            ObjectList clientVersion = new ObjectList();
            List<KeyShareEntry> extensions = new List<KeyShareEntry>();
            // Despite its name, this list receives the client's signature schemes from extension
            // 13.
            ObjectList serverVersion = new ObjectList();
            CipherSuite securityContext = null;
            // This local shadows the handshakeState field. Below, "this.handshakeState" means the
            // field and the bare name means this parsed ClientHello.
            ClientHello handshakeState = new ClientHello();
            // sessionResumed acts as the flag for staying on this method's TLS 1.3 path. It starts
            // true and is cleared when the version or the chosen suite rules that path out.
            sessionResumed = true;
            negotiatedVersionIndex = -1;
            cipherSuiteInfo = null;
            keyExchangeContext = handshakeState;
            // The copied range starts four bytes before the reader's position, so the stored bytes
            // begin before the message body.
            handshakeState.RawBytes = StringUtil.CopyRange(reader.ToArray(), reader.GetPosition() - 4, resumePoint + 4);
            // The position is passed in a one-element array, the same style this method uses for
            // values a call hands back.
            handshakeState.ReadFrom(reader.GetBuffer(), new int[] { reader.GetPosition() });
            short cipherSuite = await SelectVersionAsync(handshakeState, false).ConfigureAwait(false);

            if (HandshakeState.IsTls13Version(cipherSuite))
            {
                if (handshakeState.Extensions.Contains(ConnectedState))
                {
                    ObjectList peerGroups = handshakeState.Extensions.Get(ConnectedState).GetGroups();
                    string[] groupNames = StringUtil.Split(namedGroupsAll, ",", true, false);
                    // For each client group in the client's order, the first configured name in
                    // namedGroupsAll with the same id adds that group. When
                    // LicenseChecker.IsRestricted is set, only names in ClassicNamedGroups count.
                    // Example: if the client lists A then B and only B is configured, the list
                    // becomes [B].
                    for (int i = 0; i < peerGroups.Count; i++)
                    {
                        int group = (int)peerGroups[i];
                        for (int j = 0; j < groupNames.Length; j++)
                        {
                            if (!LicenseChecker.IsRestricted || ClassicNamedGroups.Contains(groupNames[j]))
                            {
                                if (TlsConstants.GetGroupId(groupNames[j]) == group)
                                {
                                    clientVersion.Add((object)group);
                                    break;
                                }
                            }
                        }
                    }
                }
                // The cipher suite is chosen with the agreed groups already known. A null result
                // keeps the TLS 1.3 path and fails further down with "Could not agree on a cipher
                // suite".
                securityContext = CipherSuite.Select(handshakeState.CipherSuites, keyProvider, clientVersion, wildcardHostPattern, serverMode, allowLegacyVersion, true, cipherSuite);
                if (securityContext != null && securityContext.GetVersion() != 772)
                    sessionResumed = false;
            }
            else
            {
                sessionResumed = false;
            }

            if (!sessionResumed)
            {
                // When cipherOptions equals AeadMask, no fallback is allowed, so a non-TLS 1.3
                // hello ends in a fatal exception after ScheduleAsync(2, 40).
                if (cipherOptions == AeadMask)
                {
                    await ScheduleAsync(2, 40).ConfigureAwait(false);
                    throw new MailException(ErrorProtocolVersion, "Could not agree on tls version. Only tls 1.3 is accepted.");
                }
                // All other versions are handled by ProcessChunkAsync, which gets the same reader
                // and length.
                await ProcessChunkAsync(reader, resumePoint).ConfigureAwait(false);
                return;
            }

            // On an already connected session where resumption is not allowed, the hello is
            // logged, ScheduleAsync(1, 100) is issued, and the method returns without parsing
            // further.
            if (connectionState == ConnectedState && !IsAllowResumption())
            {
                await NotifyCloseAsync("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.").ConfigureAwait(false);
                await ScheduleAsync(1, 100).ConfigureAwait(false);
                return;
            }

            if (connectionState != ConnectedState && connectionState != 2)
                await SendTextAsync("ClientHello").ConfigureAwait(false);
            await NotifyCloseAsync(DescribeClientHello()).ConfigureAwait(false);

            // The existing state is kept only after a HelloRetryRequest, so the second ClientHello
            // continues that exchange. Otherwise a fresh state replaces it.
            if (this.handshakeState == null || !this.handshakeState.HelloRetrySent)
                this.handshakeState = await CreateHandshakeStateAsync().ConfigureAwait(false);
            this.handshakeState.ClientVersion = (short)handshakeState.LegacyVersion;
            this.handshakeState.Version = cipherSuite;
            this.handshakeState.ClientRandom = handshakeState.ClientRandom;
            var sessionId = handshakeState.SessionId;
            // A null result means no earlier session matches the client's session id. The value
            // goes to AuthenticateAsync at the end either way.
            var recordLayer = FindSession(sessionId);
            if (recordLayer != null)
                await NotifyCloseAsync("Resuming previous SSL session.").ConfigureAwait(false);
            await NotifyCloseAsync(ClientHandshake.DescribeCipherSuites(handshakeState.CipherSuites)).ConfigureAwait(false);

            // The compression list must be exactly one entry with value 0. Anything else,
            // including an empty list, is fatal.
            if (!(handshakeState.CompressionMethods.Length == 1 && handshakeState.CompressionMethods[0] == 0))
            {
                await ScheduleAsync(2, 40).ConfigureAwait(false);
                throw new MailException(ErrorProtocolVersion, "Could not agree on a compression method");
            }

            if (handshakeState.Extensions.Contains(13))
                serverVersion = handshakeState.Extensions.Get(13).GetSignatureSchemes();
            if (handshakeState.Extensions.Contains(51))
                extensions = handshakeState.Extensions.Get(51).GetKeyShares();

            // Extension 41 carries the pre-shared key offer. SelectPskAsync writes the chosen
            // identity index into signatureAlgorithms[0], and -1 means none was accepted.
            if (handshakeState.Extensions.Contains(41))
            {
                byte[] pskClientHello = handshakeState.Extensions.Get(41).Data;
                byte[] extraData = reader.GetRange(5, resumePoint + 4);
                int[] signatureAlgorithms = new int[] { -1 };
                SessionTicketKey evt = await SelectPskAsync(pskClientHello, extraData, signatureAlgorithms).ConfigureAwait(false);
                cipherSuiteInfo = evt;
                clientWriteKey = cipherSuiteInfo == null ? LicenseChecker.Empty : cipherSuiteInfo.CertificateBytes;
                serverWriteKey = LicenseChecker.Empty;
                negotiatedVersionIndex = signatureAlgorithms[0];
                // closeNotified records that a pre-shared key index was chosen. useTls13 is set
                // only when that holds, the client also sent extension 42, and the selected entry
                // has positive Flags.
                closeNotified = negotiatedVersionIndex >= 0;
                useTls13 = closeNotified && handshakeState.Extensions.Contains(42) && cipherSuiteInfo.Flags > 0;
                signatureAlgorithms = null;
            }

            if (handshakeState.Extensions.Contains(23) && featureFlags.ExtendedMasterSecret)
                clientAuthRequested = true;

            string suiteNames = "";
            string schemeNames = "";
            // Builds a comma-joined list of recognised cipher suite names for
            // SendClientHelloAsync. Names starting with "Unknown" are left out.
            for (int i = 0; i < handshakeState.CipherSuites.Length; i++)
            {
                // Value 255 is a renegotiation-info marker, not a real suite. It sets
                // handshakeFinished and resets both IVs to LicenseChecker.Empty.
                if (handshakeState.CipherSuites[i] == 255)
                {
                    handshakeFinished = true;//Renegotiation Info - not a cipher suite
                    serverWriteIv = clientWriteIv = LicenseChecker.Empty;
                }
                string cs = CipherSuite.GetName(handshakeState.CipherSuites[i]);
                if (!cs.StartsWith("Unknown", StringComparison.Ordinal))
                {
                    if (suiteNames.Length > 0)
                        suiteNames += ",";
                    suiteNames += cs;
                }
            }

            for (int i = 0; i < serverVersion.Count; i++)
            {
                string schemeName = TlsConstants.GetSignatureSchemeName((int)serverVersion[i]);
                // A scheme name equal to its own decimal value marks an unrecognised scheme, and
                // such schemes are dropped. Example: a value 9999 named "9999" is skipped.
                if (!schemeName.Equals("" + (int)serverVersion[i]))
                {
                    if (schemeNames.Length > 0)
                        schemeNames += ",";
                    schemeNames += schemeName;
                }
            }

            // Each one-element array carries the current certificate details into
            // SendClientHelloAsync, which may overwrite them.
            string serverName = StringUtil.Encode(keyProvider.GetData());
            int[] cipherSuites = new int[] { keyProvider.GetStoreType() };
            string[] protocolNames = new string[] { serverName };
            string[] hostNames = new string[] { keyProvider.GetStoreName() };
            string[] alpnProtocols = new string[] { keyProvider.GetKeyName() };

            await SendClientHelloAsync(suiteNames, schemeNames, cipherSuites, protocolNames, hostNames, alpnProtocols).ConfigureAwait(false);
            // A new Certificate2 is built only if all returned slots are non-null and at least one
            // differs from the values passed in.
            if (protocolNames[0] != null && hostNames[0] != null && alpnProtocols[0] != null && !((cipherSuites[0] == keyProvider.GetStoreType()) && protocolNames[0].Equals(serverName) && hostNames[0].Equals(keyProvider.GetStoreName()) && alpnProtocols[0].Equals(keyProvider.GetKeyName())))
            {
                keyProvider = new Certificate2(cipherSuites[0], protocolNames[0], hostNames[0], alpnProtocols[0]);
                this.handshakeState.Certificate = keyProvider;
                await NotifyCloseAsync("The certificate is changed in the event SSLConnectionRequest.").ConfigureAwait(false);
            }

            int offset = 0;
            // The first client scheme, in the client's order, that also appears in the
            // certificate-filtered supported list sets both the peer and our scheme. offset stays
            // 0 if none matches.
            if (serverVersion.Count > 0)
            {
                ObjectList supported = FilterSupportedOptions(keyProvider, signatureSchemes);

                for (int i = 0; i < serverVersion.Count; i++)
                {
                    int sigScheme = (int)serverVersion[i];
                    for (int j = 0; j < supported.Count; j++)
                    {
                        if (sigScheme == (int)supported[j])
                        {
                            this.handshakeState.PeerSignatureScheme = sigScheme;
                            offset = sigScheme;
                            break;
                        }
                    }
                    if (offset != 0)
                    {
                        this.handshakeState.OurSignatureScheme = offset;
                        break;
                    }
                }
                if (compressionEnabled)
                {
                    await DebugLogAsync("Selected Tls13_PeerSignatureScheme:" + TlsConstants.GetSignatureSchemeName(this.handshakeState.PeerSignatureScheme)).ConfigureAwait(false);
                    await DebugLogAsync("Selected Tls13_OurSignatureScheme:" + TlsConstants.GetSignatureSchemeName(this.handshakeState.OurSignatureScheme)).ConfigureAwait(false);
                }
            }
            // SendAlertAsync(40) is called when no scheme matched, including when the client sent
            // none.
            if (offset == 0)
            {
                await SendAlertAsync(40, "Cannot find a matching signature scheme.").ConfigureAwait(false);
            }
            //Let the user know which cipher suite was chosen 
            if (securityContext == null)
            {
                await ScheduleAsync(2, 40).ConfigureAwait(false);
                throw new MailException(ErrorProtocolVersion, "Could not agree on a cipher suite");
            }
            else
            {
                await NotifyCloseAsync(DescribeVersion(cipherSuite)).ConfigureAwait(false);
                await NotifyCloseAsync("Selected Cipher Suite: " + securityContext.ToString()).ConfigureAwait(false);
            }

            byte[] randomBytes = null;
            int length = 0;
            // An empty agreed-group list is fatal even when the client sent key shares.
            if (clientVersion.Count == 0)
            {
                await ScheduleAsync(2, 40).ConfigureAwait(false);
                throw new MailException(ErrorProtocolVersion, "Could not agree on a group");
            }
            //Which one is chosen? One negotiated before!
            for (int i = 0; i < extensions.Count; i++)
            {
                KeyShareEntry entry = extensions[i];
                for (int j = 0; j < clientVersion.Count; j++)
                {
                    if ((int)clientVersion[j] == entry.Group)
                    {
                        randomBytes = entry.KeyExchangeData;
                        length = entry.Group;
                        break;
                    }
                }
                if (randomBytes != null) break;
            }
            await NotifyCloseAsync("Selected Group: " + TlsConstants.GetGroupName(length)).ConfigureAwait(false);
            if (randomBytes == null)
            {
                // With no usable share and no retry sent yet, the transcript so far is hashed.
                // outputBuffer is replaced by a message_hash record: type 254, two zero bytes, a
                // one-byte length and the hash. ExchangeKeysAsync then runs with the first agreed
                // group, and the method returns.
                if (clientVersion.Count > 0 && !this.handshakeState.HelloRetrySent)
                {
                    this.handshakeState.SessionId = sessionId;
                    this.handshakeState.TranscriptHash.SetCipherSuite(securityContext);
                    this.handshakeState.InitializeHashes();

                    byte[] messageHash = this.handshakeState.HashMessages(outputBuffer.GetBuffer());
                    outputBuffer.Clear();
                    outputBuffer.WriteByte(254);//message_hash
                    outputBuffer.WriteBytes(new byte[2]);
                    outputBuffer.WriteByte(messageHash.Length);
                    outputBuffer.WriteBytes(messageHash);
                    await ExchangeKeysAsync(this.handshakeState, securityContext.GetHashAlgorithm(), (int)clientVersion[0]).ConfigureAwait(false);
                    return;
                }
                // A missing share after a retry was already sent leads to alert 50.
                await SendAlertAsync(50, "Invalid key share for DHE group.").ConfigureAwait(false);
            }

            KeyAgreement keyExchange;
            // The group id picks the key agreement type. ECDH and hybrid groups also generate a
            // key pair here, ML-KEM groups only set the group, and any other group is set up
            // through ConfigureGroup.
            if (IsEcdhGroup(length))
            {
                keyExchange = KeyAgreement.CreateGroup();
                EcdhKeyExchange ecdh = (EcdhKeyExchange)keyExchange;
                ecdh.SetNamedGroup(length, true);
                ecdh.GeneratePeerKeyPair();
            }
            else if (IsMlKemGroup(length))
            {
                keyExchange = KeyAgreement.CreateStandard();
                ((MlKemKeyExchange)keyExchange).SetNamedGroup(length);
            }
            else if (IsHybridGroup(length))
            {
                keyExchange = KeyAgreement.CreateAlternate();
                HybridKeyExchange hybrid = (HybridKeyExchange)keyExchange;
                hybrid.SetNamedGroup(length);
                hybrid.GeneratePeerKeyPair();
            }
            else
            {
                keyExchange = KeyAgreement.CreateReversed();
                keyExchange.ConfigureGroup(false, length, true);
            }
            this.handshakeState.KeyExchange = keyExchange;

            // The client's share goes to DeriveSecretAsync before it is installed as the peer
            // public key.
            await DeriveSecretAsync("selectedKeyShare", randomBytes).ConfigureAwait(false);
            this.handshakeState.KeyExchange.SetPeerPublicKey(randomBytes);

            this.handshakeState.SessionId = sessionId;
            // Both the transcript and handshake hashes need the chosen suite's hash before
            // InitializeHashes. AuthenticateAsync gets the possibly null session found earlier.
            this.handshakeState.TranscriptHash.SetCipherSuite(securityContext);
            this.handshakeState.HandshakeHash.SetCipherSuite(securityContext);
            this.handshakeState.InitializeHashes();

            await AuthenticateAsync(recordLayer).ConfigureAwait(false);
        }
    }
}
