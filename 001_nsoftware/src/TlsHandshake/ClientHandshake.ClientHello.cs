/*
 * Handles a received ClientHello in the TLS handshake and chooses the parameters for the reply. It
 * first checks whether a handshake on a connected channel may proceed, then creates a new
 * handshakeState and picks the protocol version. It reads the hello fields from the reader in wire
 * order: random, session id, cipher suites, compression methods and extensions. The supported
 * groups, signature algorithms and renegotiation extensions set connection fields.
 * SendClientHelloAsync can then swap the certificate before a cipher suite, an optional ECDH group
 * and a session id are chosen. The cipher suite and compression go into both read and write states
 * before AuthenticateAsync runs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake
{
    internal partial class ClientHandshake : HandshakeBase, ITlsConnection
    {
        private async Task ProcessClientHelloAsync(ByteBuffer2 reader)
        {
            // On an established connection with resumption disallowed, ScheduleAsync(1, 100) is
            // called and the method returns without creating a new handshake state.
            if (connectionState == ConnectedState && !IsAllowResumption())
            {
                await NotifyCloseAsync("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.").ConfigureAwait(false);
                await ScheduleAsync(1, 100).ConfigureAwait(false);
                return;
            }
            else
                if (connectionState != ConnectedState && connectionState != 2)
            {
                // SendTextAsync("ClientHello") is skipped when connectionState is ConnectedState
                // or 2.
                await SendTextAsync("ClientHello").ConfigureAwait(false);
            }

            await NotifyCloseAsync(DescribeHandshake()).ConfigureAwait(false);
            HandshakeState newState = await CreateHandshakeStateAsync().ConfigureAwait(false);
            handshakeState = newState;
            ClientHello clientHello = new ClientHello();
            // ClientHello parses its own copy from the buffer, starting at the reader's position,
            // which is passed in a one-element array; the reader itself has not advanced.
            clientHello.ReadFrom(reader.GetBuffer(), new int[] { reader.GetPosition() }
        );
            // This moves the reader past the two-byte legacy version, which clientHello already
            // holds, so the random is read next.
            reader.ReadUInt16();
            handshakeState.ClientVersion = (short) clientHello.LegacyVersion;
            short protocolVersion = await SelectVersionAsync(clientHello, true).ConfigureAwait(false);
            // 771 is 0x0303 and 770 is 0x0302. For 771, or for 770 and below, the matching
            // sentinel overwrites the last bytes of ServerRandom. This must happen after the new
            // handshake state exists and before the random is sent.
            if (HasAeadFlag())
            {
                // sentinel stays null for versions above 771, so ServerRandom is left as it is.
                byte[] sentinel = null;
                if (protocolVersion == 771)
                {
                    sentinel = TlsConstants.DowngradeTls12;
                }
                else if (protocolVersion <= 770)
                {
                    sentinel = TlsConstants.DowngradeTls11;
                }

                if (sentinel != null)
                {
                    Array.Copy(sentinel, 0, handshakeState.ServerRandom, handshakeState.ServerRandom.Length - sentinel.Length, sentinel.Length);
                }

            }

            // sessionResumed must be false here, or the new session id below would not be
            // generated.
            sessionResumed = false;
            handshakeState.ProtocolVersion = protocolVersion;
            // WritingState gives the number of bytes read as the client random.
            handshakeState.ClientRandom = reader.ReadBytes(WritingState);
            // The session id has a one-byte length prefix; a zero length gives an empty array.
            byte[] sessionId = reader.ReadBytes(reader.ReadByte());
            // A non-null resumedSession keeps the client's session id and is later passed to
            // AuthenticateAsync.
            ChangeCipherSpecMessage resumedSession = FindSession(sessionId);
            if (resumedSession != null)
            {
                await NotifyCloseAsync("Resuming previous SSL session.").ConfigureAwait(false);
            }

            // The prefix counts bytes and each suite takes two, so a prefix of 6 gives 3 suites;
            // an odd count is rounded down.
            int cipherCount = (int) reader.ReadUInt16() / 2;
            int[] cipherSuites = new int[cipherCount];
            for (int i = 0; i < cipherCount; i++)
            {
                // The mask keeps each suite id in the range 0 to 65535.
                cipherSuites[i] = reader.ReadUInt16() & 0xFFFF;
            }

            await NotifyCloseAsync(FormatCipherList(cipherSuites)).ConfigureAwait(false);
            byte[] compressionMethods = reader.ReadBytes(reader.ReadByte());
            // The value stays -1 unless method 0 is in the list; the loop stops at the first 0.
            int compressionMethod = -1;
            for (int i = 0; i < compressionMethods.Length; i++)
            {
                if (compressionMethods[i] == 0)
                {
                    compressionMethod = compressionMethods[i];
                    break;
                }

            }

            // Only method 0 is accepted, so an empty list or one without 0 ends the handshake
            // here.
            if (compressionMethod != 0)
            {
                await ScheduleAsync(2, 40).ConfigureAwait(false);
                throw new MailException(ErrorProtocolVersion, "Could not agree on a compression method");
            }

            ObjectList extensionTypes = new ObjectList();
            ObjectList extensionData = new ObjectList();
            // A length of zero or less leaves both extension lists empty, so the loop below does
            // nothing.
            int extensionsLength = reader.ReadOptionalUInt16();
            if (extensionsLength > 0)
            {
                // ReadVectorBlock splits the block into parallel lists of types and data. If the
                // consumed length differs, SendAlertAsync(50, ...) is called and processing goes
                // on with whatever entries were read.
                if (ReadVectorBlock(reader, 2, 2, 2, extensionTypes, extensionData) != extensionsLength)
                {
                    await SendAlertAsync(50, "Invalid Extensions.").ConfigureAwait(false);
                }

            }

            ObjectList supportedGroups = new ObjectList();
            ObjectList signatureAlgorithms = new ObjectList();
            int extensionIndex = 0;
            // Extension types with no case here are skipped.
            for (; extensionIndex < extensionTypes.Count; extensionIndex++)
            {
                int extensionType = (int) extensionTypes[extensionIndex] & 0xFFFF;
                byte[] data = (byte[]) extensionData[extensionIndex];
                switch (extensionType) {
                    case 0xa:
                        ObjectList groupList = new ObjectList();
                        if (ReadVectorItems(new ByteBuffer2(data), 2, 2, groupList) != data.Length)
                        {
                            await SendAlertAsync(50, "Invalid EXT_SUPPORTED_GROUPS").ConfigureAwait(false);
                        }

                        // Only client groups that match a name in the comma-separated categoryIds
                        // are kept, in the client's order. Example: the client sends 29, 23 and
                        // only 23 matches, so supportedGroups is [23]. Its first entry is the
                        // group used later.
                        string[] groupNames = StringUtil.Split(categoryIds, ",", true, false);
                        for (int i = 0; i < groupList.Count; i++)
                        {
                            int group = (int) groupList[i];
                            for (int j = 0; j < groupNames.Length; j++)
                            {
                                if (TlsConstants.GetGroupId(groupNames[j]) == group)
                                {
                                    supportedGroups.Add(group);
                                    break;
                                }

                            }

                        }

                        break;
                    case 0xd:
                        if (ReadVectorItems(new ByteBuffer2(data), 2, 2, signatureAlgorithms) != data.Length)
                        {
                            await SendAlertAsync(50, "Invalid EXT_SIG_ALG").ConfigureAwait(false);
                        }

                        break;
                    case 0x17:
                        // The extension only has an effect when UseExtendedMasterSecret is set;
                        // otherwise it is ignored.
                        if (featureFlags.UseExtendedMasterSecret)
                        {
                            clientAuthRequested = true;
                        }

                        break;
                    case 0xff01:
                        ByteBuffer2 renegotiationInfo = new ByteBuffer2(data);
                        int infoLength = renegotiationInfo.ReadByte();
                        // The first byte of the extension gives the length of the verify data that
                        // follows.
                        switch (infoLength) {
                            // An empty value marks an initial handshake, so the stored verify data
                            // is reset to empty. On an established connection it is fatal.
                            case 0:
                                if (connectionState == ConnectedState)
                                {
                                    await ScheduleAsync(2, 40).ConfigureAwait(false);
                                    throw new MailException(ErrorInternal, "Invalid EXT_RENEGOTIATION_INFO");
                                }
                                clientWriteIv = serverWriteIv = LicenseChecker.Empty;
                                handshakeFinished = true;
                                break;
                            // A 12- or 36-byte value must match the stored clientWriteIv exactly,
                            // or the handshake fails.
                            case 12:
                            case 36:
                                if (!StringUtil.BytesEqual(renegotiationInfo.ReadBytes(infoLength), clientWriteIv))
                                {
                                    await ScheduleAsync(2, 47).ConfigureAwait(false);
                                    throw new MailException(ErrorInternal, "Invalid EXT_RENEGOTIATION_INFO");
                                }

                                // On a connected channel, a matching value marks the start of a
                                // rehandshake.
                                if (connectionState == ConnectedState)
                                {
                                    handshakeDone = true;
                                    await NotifyCloseAsync("Rehandshake start").ConfigureAwait(false);
                                }

                                handshakeFinished = true;
                                break;
                            // Any other length is fatal.
                            default:
                                await ScheduleAsync(2, 47).ConfigureAwait(false);
                                throw new MailException(ErrorInternal, "Invalid EXT_RENEGOTIATION_INFO");
                        }
                        break;
                }
            }

            string cipherNames = "";
            string signatureNames = "";
            for (int i = 0; i < cipherSuites.Length; i++)
            {
                // A suite value of 0xFF is handled like an empty renegotiation extension: it is
                // fatal on a connected channel and otherwise resets the stored values.
                if (cipherSuites[i] == 0xFF)
                {
                    if (connectionState == ConnectedState)
                    {
                        await ScheduleAsync(2, 40).ConfigureAwait(false);
                        throw new MailException(ErrorInternal, "Invalid renegotiation signalling value");
                    }
                    handshakeFinished = true;
                    serverWriteIv = clientWriteIv = LicenseChecker.Empty;
                }

                string cipherName = CipherSuite.GetName(cipherSuites[i]);
                // CipherSuite.GetName returns a name starting with "Unknown" for unrecognised ids.
                // Those are left out, so the string lists known suites separated by commas, such
                // as "A,B".
                if (!cipherName.StartsWith("Unknown", StringComparison.Ordinal))
                {
                    if (cipherNames.Length > 0)
                    {
                        cipherNames += ",";
                    }

                    cipherNames += cipherName;
                }

            }

            for (int i = 0; i < signatureAlgorithms.Count; i++)
            {
                string signatureName = TlsConstants.GetSignatureAlgorithmName((int) signatureAlgorithms[i]);
                // An unrecognised algorithm comes back as its decimal number, and the name check
                // drops it.
                if (!signatureName.Equals(((int) signatureAlgorithms[i]).ToString()))
                {
                    if (signatureNames.Length > 0)
                    {
                        signatureNames += ",";
                    }

                    signatureNames += signatureName;
                }

            }

            // Each one-element array holds the current certificate's values. SendClientHelloAsync
            // receives the arrays and may write new values into them.
            string certificateThumbprint = StringUtil.ToHex(keyProvider.GetData());
            int[] certificateKeyTypes = new int[] { keyProvider.GetStoreType() }
        ;
            string[] certificateNames = new string[] { certificateThumbprint }
        ;
            string[] certificateIssuers = new string[] { keyProvider.GetStoreName() }
        ;
            string[] certificateSubjects = new string[] { keyProvider.GetKeyName() }
        ;
            await SendClientHelloAsync(cipherNames, signatureNames, certificateKeyTypes, certificateNames, certificateIssuers, certificateSubjects).ConfigureAwait(false);
            // A new certificate is built only if all three strings are non-null and at least one
            // of the four values differs from the current keyProvider.
            if (certificateNames[0] != null && certificateIssuers[0] != null && certificateSubjects[0] != null && !(certificateKeyTypes[0] == keyProvider.GetStoreType() && certificateNames[0].Equals(certificateThumbprint) && certificateIssuers[0].Equals(keyProvider.GetStoreName()) && certificateSubjects[0].Equals(keyProvider.GetKeyName())))
            {
                keyProvider = new Certificate2(certificateKeyTypes[0], certificateNames[0], certificateIssuers[0], certificateSubjects[0]);
                handshakeState.Certificate = keyProvider;
                await NotifyCloseAsync("The certificate is changed in the event SSLConnectionRequest.").ConfigureAwait(false);
            }

            // A null result means no suite fits the client list, certificate, groups and version.
            CipherSuite selectedCipherSuite = CipherSuite.Select(cipherSuites, keyProvider, supportedGroups, wildcardHostPattern, serverMode, allowLegacyVersion, false, protocolVersion);
            if (selectedCipherSuite == null)
            {
                await ScheduleAsync(2, 40).ConfigureAwait(false);
                throw new MailException(ErrorProtocolVersion, "Could not agree on a cipher suite");
            }

            await NotifyCloseAsync(FormatVersion(protocolVersion)).ConfigureAwait(false);
            await NotifyCloseAsync("Selected Cipher Suite: " + selectedCipherSuite?.ToString()).ConfigureAwait(false);
            if (selectedCipherSuite.UsesEcc())
            {
                int groupId;
                // Fixed ECDH takes its curve from the certificate's EC key. Otherwise the first
                // mutually supported group is used, and an empty list is fatal.
                if (selectedCipherSuite.IsFixedEcdh())
                {
                    groupId = EcdhKeyExchange.MapToCurveAlgorithm(((AlgorithmParameters) CertificateHelper.ExtractEcKey(keyProvider)).CurveId);
                }
                else
                {
                    if (supportedGroups.Count == 0)
                    {
                        await ScheduleAsync(2, 40).ConfigureAwait(false);
                        throw new MailException(ErrorProtocolVersion, "Could not agree on a group");
                    }

                    groupId = (int) supportedGroups[0];
                }

                await NotifyCloseAsync("Selected Group: " + TlsConstants.GetGroupName(groupId)).ConfigureAwait(false);
                KeyAgreement keyAgreement = KeyAgreement.CreateGroup();
                ((EcdhKeyExchange) keyAgreement).SetNamedGroup(groupId, false);
                handshakeState.KeyExchange = keyAgreement;
            }

            // Only a full handshake gets a fresh id; a found session keeps the id the client sent.
            if (!sessionResumed && resumedSession == null)
            {
                sessionId = NewSessionId();
            }

            handshakeState.SessionId = sessionId;
            // The read and write states get the same suite and compression before Initialize is
            // called, and AuthenticateAsync runs after both are set.
            handshakeState.ReadState.SetCipherSuite(selectedCipherSuite);
            handshakeState.ReadState.SetCompressionMethod(compressionMethod);
            handshakeState.WriteState.SetCipherSuite(selectedCipherSuite);
            handshakeState.WriteState.SetCompressionMethod(compressionMethod);
            handshakeState.Initialize();
            await AuthenticateAsync(resumedSession).ConfigureAwait(false);
        }
    }
}
