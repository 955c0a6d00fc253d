/*
 * Derives TLS 1.3 handshake and application secrets, reads ClientKeyExchange messages for the RSA,
 * DH and ECDH exchanges, and builds the ClientHello with its extension block.
 * DeriveEarlyAndHandshakeSecrets fills pendingCipher and then moves it into activeCipher.
 * DeriveTrafficSecrets later reads activeCipher.MasterSecret and stores the application keys on
 * activeCipher, and ApplyFinalKeys installs those keys into new ciphers. BuildClientHelloMessage
 * calls BuildExtensions, which can refill negotiatedSuites, keyShareGroupIds and
 * clientHelloExtensions on each call. Derived secrets go to LogBytes, and also to
 * AppendKeyLogEntry under the client random when certificatePassword is non-empty.
 */
using System;
using Buffers;

namespace TlsHandshake
{
    internal partial class TlsClientHandshake : IAsyncStream
    {
        /// <summary>
        /// Derives the application traffic secrets from a transcript hash and
        /// activeCipher.MasterSecret, so it must run after DeriveEarlyAndHandshakeSecrets has set
        /// that master secret. The results are only stored on activeCipher (keys, IVs,
        /// ExporterSecret) and in clientTrafficSecret and preMasterSecret. ApplyFinalKeys is what
        /// puts them into use.
        /// </summary>
        void DeriveTrafficSecrets(bool useNext)
        {
            byte[] handshakeBytes = GetHandshakeBytes();
            LogBytes("data for h4, hsMessages", handshakeBytes);
            // h4 is the hash of GetHandshakeBytes() and is the context for all three secrets
            // derived below.
            byte[] handshakeHash = activeCipher.ComputeTranscriptHash(handshakeBytes);
            LogBytes("h4", handshakeHash);
            // useNext is passed to GetCipherSuite and picks the suite whose hash, key length and
            // IV length drive every derivation in this method.
            CipherSuiteNames suite = activeCipher.GetCipherSuite(useNext);
            clientTrafficSecret = CipherSuiteNames.DeriveSecret(suite.GetHashAlgorithm(), activeCipher.MasterSecret, ChainStatusCodes.ClientApplicationTrafficLabel, handshakeHash, ChainStatusCodes.LabelPrefix);
            // Key log entries are written only when certificatePassword is non-empty, and each one
            // is keyed by the client random.
            if (certificatePassword.Length > 0)
            {
                AppendKeyLogEntry("CLIENT_TRAFFIC_SECRET_0", activeCipher.ClientRandom, clientTrafficSecret);
            }
            LogBytes("context.Tls13_ClientTrafficSecret", clientTrafficSecret);
            // The server application traffic secret is kept in the preMasterSecret field, and the
            // server key and IV below are expanded from it.
            preMasterSecret = CipherSuiteNames.DeriveSecret(suite.GetHashAlgorithm(), activeCipher.MasterSecret, ChainStatusCodes.ServerApplicationTrafficLabel, handshakeHash, ChainStatusCodes.LabelPrefix);
            if (certificatePassword.Length > 0)
            {
                AppendKeyLogEntry("SERVER_TRAFFIC_SECRET_0", activeCipher.ClientRandom, preMasterSecret);
            }
            LogBytes("context.Tls13_ServerTrafficSecret", preMasterSecret);
            activeCipher.ExporterSecret = CipherSuiteNames.DeriveSecret(suite.GetHashAlgorithm(), activeCipher.MasterSecret, ChainStatusCodes.ExporterLabel, handshakeHash, ChainStatusCodes.LabelPrefix);
            if (certificatePassword.Length > 0)
            {
                AppendKeyLogEntry("EXPORTER_SECRET", activeCipher.ClientRandom, activeCipher.ExporterSecret);
            }
            LogBytes("context.Tls13_ExportSecret", activeCipher.ExporterSecret);
            // Each key and IV is an ExpandLabel of its traffic secret with the label "key" or
            // "iv", an empty context, and the suite's key or IV length. For a suite with a 16-byte
            // key and a 12-byte IV, each side gets 16 and 12 bytes.
            activeCipher.ClientWriteKey = CipherSuiteNames.ExpandLabel(suite.GetHashAlgorithm(), clientTrafficSecret, ByteArrayUtil.GetBytes("key"), ByteArrays.Empty, suite.GetKeyLength(), ChainStatusCodes.LabelPrefix);
            LogBytes("context.Tls13_ClientTrafficKey", activeCipher.ClientWriteKey);
            activeCipher.ClientWriteIv = CipherSuiteNames.ExpandLabel(suite.GetHashAlgorithm(), clientTrafficSecret, ByteArrayUtil.GetBytes("iv"), ByteArrays.Empty, suite.GetIvLength(), ChainStatusCodes.LabelPrefix);
            LogBytes("context.Tls13_ClientTrafficIV", activeCipher.ClientWriteIv);
            activeCipher.ServerWriteKey = CipherSuiteNames.ExpandLabel(suite.GetHashAlgorithm(), preMasterSecret, ByteArrayUtil.GetBytes("key"), ByteArrays.Empty, suite.GetKeyLength(), ChainStatusCodes.LabelPrefix);
            LogBytes("context.Tls13_ServerTrafficKey", activeCipher.ServerWriteKey);
            activeCipher.ServerWriteIv = CipherSuiteNames.ExpandLabel(suite.GetHashAlgorithm(), preMasterSecret, ByteArrayUtil.GetBytes("iv"), ByteArrays.Empty, suite.GetIvLength(), ChainStatusCodes.LabelPrefix);
            LogBytes("context.Tls13_ServerTrafficIV", activeCipher.ServerWriteIv);
        }

        /// <summary>
        /// Returns signature scheme codes, not group ids. It parses the comma-separated schemeNames
        /// and keeps only the codes that fit the certificate's key type, in configured order and
        /// with any duplicates. A null certificate leaves keyType at 0, and like any type other
        /// than 1, 3 or 4 this gives an empty list.
        /// </summary>
        static ObjectList BuildSupportedGroupIds(Certificate certificate, string schemeNames)
        {
            string[] names = ByteArrayUtil.Split(schemeNames, ",", true, false);
            int[] schemes = new int[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                schemes[i] = ChainStatusCodes.ParseSignatureScheme(names[i]);
            }
            ObjectList result = new ObjectList();
            int keyType = 0;
            if (certificate != null)
            {
                keyType = certificate.GetKeyType();
            }
            // Key type 1 keeps 0x401, 0x501, 0x601 and 0x804-0x806, whatever the key size.
            if (keyType == 1)
            {
                for (int i = 0; i < schemes.Length; i++)
                {
                    int scheme = schemes[i];
                    if (scheme == 0x401 || scheme == 0x501 || scheme == 0x601 || scheme == 0x804 || scheme == 0x805 || scheme == 0x806)
                    {
                        result.Add(scheme);
                    }
                }
                return result;
            }
            if (keyType == 3)
            {
                // Key type 3 keeps only the scheme tied to the certificate's curve id: 0 with
                // 0x403, 1 with 0x503, 2 with 0x603. For example, schemes [0x403, 0x804, 0x503]
                // with curveId 1 give [0x503].
                int curveId = ((CertificateConfig)ChainValidator.GetCurve(certificate)).CurveId;
                for (int i = 0; i < schemes.Length; i++)
                {
                    int scheme = schemes[i];
                    if (curveId == 0 && scheme == 0x403 || curveId == 1 && scheme == 0x503 || curveId == 2 && scheme == 0x603)
                    {
                        result.Add(scheme);
                    }
                }
                return result;
            }
            if (keyType == 4)
            {
                // Key type 4 reads the Edwards curve instead, where curve id 3 pairs with 0x807
                // and 4 with 0x808.
                int curveId = ((CertificateConfig)ChainValidator.GetEdwardsCurve(certificate)).CurveId;
                for (int i = 0; i < schemes.Length; i++)
                {
                    int scheme = schemes[i];
                    if (curveId == 3 && scheme == 0x807 || curveId == 4 && scheme == 0x808)
                    {
                        result.Add(scheme);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs the key schedule up to the handshake keys on pendingCipher: shared secret, early
        /// secret, handshake secret, both handshake traffic secrets, their keys and IVs, the
        /// finished keys and the master secret. The transcript hash is taken over handshakeBuffer
        /// as it stands, so it must already hold every message the handshake secrets should cover.
        /// </summary>
        void DeriveEarlyAndHandshakeSecrets()
        {
            pendingCipher.PreSharedKey = null;
            pendingCipher.KeyExchange.ComputeSharedSecret();
            // ComputeSharedSecret must run before GetPaddedSharedSecret, and both must come before
            // ReleaseKeyExchange is called.
            byte[] sharedSecret = pendingCipher.KeyExchange.GetPaddedSharedSecret();
            LogBytes("dhSecret", sharedSecret);
            pendingCipher.ReleaseKeyExchange();
            CipherSuiteNames suite = pendingCipher.ClientCipher.Suite;
            // zeroKey is a zero-filled array of hash length. It becomes the PSK when none is set
            // and is also the second input of the master secret extraction.
            byte[] zeroKey = new byte[suite.GetHashLength()];
            if (pendingCipher.PreSharedKey == null)
            {
                pendingCipher.PreSharedKey = zeroKey;
            }
            LogBytes("PSK", pendingCipher.PreSharedKey);
            byte[] earlySecret = CipherSuiteNames.Extract(suite.GetHashAlgorithm(), pendingCipher.PreSharedKey, zeroKey);
            if (certificatePassword.Length > 0)
            {
                AppendKeyLogEntry("CLIENT_EARLY_TRAFFIC_SECRET", pendingCipher.ClientRandom, earlySecret);
            }
            LogBytes("Tls13_EarlySecret", earlySecret);
            // The hash of empty input is the context for both Derived-label steps: the one before
            // the handshake secret and the one before the master secret.
            byte[] emptyHash = HmacFactory.CreateHash(suite.GetHashName()).ComputeHash(ByteArrays.Empty);
            LogBytes("h0", emptyHash);
            byte[] derivedSecret = CipherSuiteNames.DeriveSecret(suite.GetHashAlgorithm(), earlySecret, ChainStatusCodes.DerivedLabel, emptyHash, ChainStatusCodes.LabelPrefix);
            LogBytes("preHandshakeSecret", derivedSecret);
            byte[] handshakeSecret = CipherSuiteNames.Extract(suite.GetHashAlgorithm(), derivedSecret, sharedSecret);
            LogBytes("Tls13_HandshakeSecret", handshakeSecret);
            if (debugLogging)
            {
                LogBytes("h2 bytes:", handshakeBuffer.ToArray());
            }
            // Both handshake traffic secrets use this same h2 hash.
            byte[] handshakeHash = pendingCipher.ComputeTranscriptHash(handshakeBuffer.ToArray());
            LogBytes("h2", handshakeHash);
            clientHandshakeSecret = CipherSuiteNames.DeriveSecret(suite.GetHashAlgorithm(), handshakeSecret, ChainStatusCodes.ClientHandshakeTrafficLabel, handshakeHash, ChainStatusCodes.LabelPrefix);
            if (certificatePassword.Length > 0)
            {
                AppendKeyLogEntry("CLIENT_HANDSHAKE_TRAFFIC_SECRET", pendingCipher.ClientRandom, clientHandshakeSecret);
            }
            LogBytes("Tls13_ClientHandshakeTrafficSecret", clientHandshakeSecret);
            serverHandshakeSecret = CipherSuiteNames.DeriveSecret(suite.GetHashAlgorithm(), handshakeSecret, ChainStatusCodes.ServerHandshakeTrafficLabel, handshakeHash, ChainStatusCodes.LabelPrefix);
            if (certificatePassword.Length > 0)
            {
                AppendKeyLogEntry("SERVER_HANDSHAKE_TRAFFIC_SECRET", pendingCipher.ClientRandom, serverHandshakeSecret);
            }
            LogBytes("Tls13_ServerHandshakeTrafficSecret", serverHandshakeSecret);
            byte[] clientKey = CipherSuiteNames.ExpandLabel(suite.GetHashAlgorithm(), clientHandshakeSecret, ByteArrayUtil.GetBytes("key"), ByteArrays.Empty, suite.GetKeyLength(), ChainStatusCodes.LabelPrefix);
            LogBytes("Tls13_ClientHandshakeKey", clientKey);
            byte[] clientIv = CipherSuiteNames.ExpandLabel(suite.GetHashAlgorithm(), clientHandshakeSecret, ByteArrayUtil.GetBytes("iv"), ByteArrays.Empty, suite.GetIvLength(), ChainStatusCodes.LabelPrefix);
            LogBytes("Tls13_ClientHandshakeIV", clientIv);
            byte[] serverKey = CipherSuiteNames.ExpandLabel(suite.GetHashAlgorithm(), serverHandshakeSecret, ByteArrayUtil.GetBytes("key"), ByteArrays.Empty, suite.GetKeyLength(), ChainStatusCodes.LabelPrefix);
            LogBytes("Tls13_ServerHandshakeKey", serverKey);
            byte[] serverIv = CipherSuiteNames.ExpandLabel(suite.GetHashAlgorithm(), serverHandshakeSecret, ByteArrayUtil.GetBytes("iv"), ByteArrays.Empty, suite.GetIvLength(), ChainStatusCodes.LabelPrefix);
            LogBytes("Tls13_ServerHandshakeIV", serverIv);
            // The master secret repeats the Derived step on the handshake secret and then extracts
            // with zeroKey, so it depends only on the handshake secret and not on any later
            // transcript.
            byte[] derivedMaster = CipherSuiteNames.DeriveSecret(suite.GetHashAlgorithm(), handshakeSecret, ChainStatusCodes.DerivedLabel, emptyHash, ChainStatusCodes.LabelPrefix);
            pendingCipher.MasterSecret = CipherSuiteNames.Extract(suite.GetHashAlgorithm(), derivedMaster, zeroKey);
            LogBytes("MasterSecret", pendingCipher.MasterSecret);
            pendingCipher.SetClientKeys(clientKey, clientIv);
            pendingCipher.SetServerKeys(serverKey, serverIv);
            // Finished keys are hash length, expanded with FinishedLabel from each side's
            // handshake traffic secret.
            byte[] clientFinishedKey = CipherSuiteNames.ExpandLabel(suite.GetHashAlgorithm(), clientHandshakeSecret, ChainStatusCodes.FinishedLabel, ByteArrays.Empty, suite.GetHashLength(), ChainStatusCodes.LabelPrefix);
            LogBytes("client_finished_key", clientFinishedKey);
            byte[] serverFinishedKey = CipherSuiteNames.ExpandLabel(suite.GetHashAlgorithm(), serverHandshakeSecret, ChainStatusCodes.FinishedLabel, ByteArrays.Empty, suite.GetHashLength(), ChainStatusCodes.LabelPrefix);
            LogBytes("server_finished_key", serverFinishedKey);
            pendingCipher.SetFinishedKeys(clientFinishedKey, serverFinishedKey);
            pendingCipher.SetIvs(clientIv, serverIv);
            // Both directions restart their sequence numbers under the new handshake keys.
            pendingCipher.ClientCipher.ResetSequence();
            pendingCipher.ServerCipher.ResetSequence();

            // On the first run activeCipher becomes the same object as pendingCipher. On later
            // runs the pending values are copied into the existing activeCipher through CopyFrom.
            // DeriveTrafficSecrets then reads MasterSecret from activeCipher.
            if (activeCipher == null)
            {
                activeCipher = pendingCipher;
            }
            else
            {
                activeCipher.CopyFrom(pendingCipher);
            }
        }

        /// <summary>
        /// Walks an extension block of remaining bytes, where each extension is a 2-byte type, a
        /// 2-byte length and a body. Only type 16, application layer protocol negotiation, is
        /// parsed; every other body is skipped by its length.
        /// </summary>
        void ReadAlpnExtension(HandshakeReader reader, int remaining)
        {
            while (remaining > 0)
            {
                short type = reader.ReadInt16();
                int length = reader.ReadInt16();
                if (type == 16)
                {
                    int listLength = reader.ReadInt16();
                    while (listLength > 0)
                    {
                        int nameLength = reader.ReadByte();
                        if (negotiatedProtocols.Length > 0)
                        {
                            negotiatedProtocols += ",";
                        }
                        negotiatedProtocols = ByteArrayUtil.GetString(reader.ReadBytes(nameLength));
                        // Each list entry is a 1-byte length plus the name, so the list shrinks by
                        // nameLength + 1. For example, the 2-byte name h2 consumes 3 bytes.
                        listLength -= nameLength + 1;
                    }
                }
                else
                {
                    reader.ReadBytes(length);
                }
                // The 4 covers the type and length fields, so remaining reaches zero once the
                // block is fully consumed.
                remaining -= 4 + length;
            }
        }

        /// <summary>
        /// Peeks into a hello body starting at the session id. It skips the session id, the 2-byte
        /// cipher suite and the 1-byte compression method, then scans the extensions for type 43,
        /// supported_versions, and puts its first 2-byte value in version[0]. The finally block
        /// seeks back to start on every path, so the caller's position is unchanged. Any read
        /// failure returns false.
        /// </summary>
        bool TryReadSelectedVersion(HandshakeReader reader, int[] version)
        {
            int start = reader.GetPosition();
            try
            {
                reader.ReadBytes(reader.ReadByte());
                reader.ReadInt16();
                reader.ReadByte();
                if (reader.GetRemaining() > 2)
                {
                    // The 2-byte block length is turned into an absolute end position, which
                    // bounds the extension scan.
                    int end = reader.ReadInt16() + reader.GetPosition();
                    while (reader.GetPosition() < end)
                    {
                        short type = reader.ReadInt16();
                        int length = reader.ReadInt16();
                        if (type == 43)
                        {
                            version[0] = reader.ReadInt16();
                            return true;
                        }
                        reader.ReadBytes(length);
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                reader.Seek(start);
            }
        }

        /// <summary>
        /// Reads an RSA-encrypted pre-master secret. When UsesLengthPrefix() is false the whole
        /// message length is taken as the ciphertext length; otherwise a 2-byte length comes first.
        /// </summary>
        void ReadRsaClientKeyExchange(HandshakeReader reader, int length)
        {
            FireStatus("ClientKeyExchange message with rsa encrypted pre-master-secret received");
            int encryptedLength = length;
            if (pendingCipher.UsesLengthPrefix())
            {
                encryptedLength = reader.ReadInt16();
            }
            byte[] encrypted = reader.ReadBytes(encryptedLength);
            byte[] secret;
            try
            {
                // A decryption failure is not thrown. A random secret of CertFlagsMask48 bytes
                // takes its place, and the method goes on to DeriveMasterSecret.
                secret = pendingCipher.DecryptPreMasterSecret(encrypted);
            }
            catch (Exception)
            {
                secret = HmacFactory.RandomBytes(CertFlagsMask48);
            }
            // The secret's first two bytes must match the protocol version; for version 0x0303,
            // major and minor are both 3. A mismatch also swaps in a random secret.
            short major = (byte)(pendingCipher.ProtocolVersion >> 8);
            short minor = (byte)(pendingCipher.ProtocolVersion & 255);
            if (secret[0] != major || secret[1] != minor)
            {
                secret = HmacFactory.RandomBytes(CertFlagsMask48);
                FireStatus("Failed to decrypt Client RSA pre-master-secret, generating new random one");
            }
            DeriveMasterSecret(secret);
            // The secret is cleared only after DeriveMasterSecret has used it.
            ClearBytes(secret);
        }

        /// <summary>
        /// Reads the client's DH public key, which has a 2-byte length. An empty key throws:
        /// ErrorNoClientCertificate when there is no peer certificate, and
        /// ErrorUnsupportedCertificate otherwise.
        /// </summary>
        void ReadDhClientKeyExchange(HandshakeReader reader, int length)
        {
            FireStatus("ClientKeyExchange with client's diffie-hellman public key received");
            byte[] publicKey = reader.ReadBytes(reader.ReadInt16());
            if (publicKey.Length != 0)
            {
                pendingCipher.KeyExchange.SetPeerPublicKeyBytes(publicKey);
            }
            else
            {
                if (pendingCipher.PeerCertificate == null)
                {
                    throw new HandshakeException(ErrorNoClientCertificate, "Client has no certificate and didn't provide DH keys");
                }
                throw new HandshakeException(ErrorUnsupportedCertificate, "Certificates with Fixed Diffie-Hellman keys not supported at this time");
            }
            byte[] secret = pendingCipher.KeyExchange.GetSharedSecret();
            // Leading zero bytes are stripped before DeriveMasterSecret, while ClearBytes clears
            // the array exactly as GetSharedSecret returned it.
            DeriveMasterSecret(CipherSuitePolicy.StripLeadingZeros(secret));
            ClearBytes(secret);
        }

        /// <summary>
        /// Works like the DH case, but the public key has a 1-byte length, so it can be at most 255
        /// bytes.
        /// </summary>
        void ReadEcdhClientKeyExchange(HandshakeReader reader)
        {
            FireStatus("ClientKeyExchange with client's Elliptic Curve Diffie-Hellman public key received");
            int length = reader.ReadByte() & 255;
            byte[] publicKey = reader.ReadBytes(length);
            if (publicKey.Length != 0)
            {
                pendingCipher.KeyExchange.SetPeerPublicKeyBytes(publicKey);
            }
            else
            {
                if (pendingCipher.PeerCertificate == null)
                {
                    throw new HandshakeException(ErrorNoClientCertificate, "Client has no certificate and didn't provide ECDH keys");
                }
                throw new HandshakeException(ErrorUnsupportedCertificate, "Certificates with Fixed Elliptic Curve Diffie-Hellman keys not supported at this time");
            }
            // For key exchange types 13 and 14, the curve is taken from clientCertificate and set
            // on the key exchange before the shared secret is computed.
            if (pendingCipher.ClientCipher.Suite.GetKeyExchangeType() == 14 || pendingCipher.ClientCipher.Suite.GetKeyExchangeType() == 13)
            {
                CertificateConfig curve = (CertificateConfig)ChainValidator.GetCurve(clientCertificate);
                ((EcdhKeyAgreement)(object)pendingCipher.KeyExchange).SetCurve(curve);
            }
            byte[] secret = pendingCipher.KeyExchange.GetSharedSecret();
            DeriveMasterSecret(secret);
            ClearBytes(secret);
        }

        /// <summary>
        /// Builds the ClientHello body in wire order: version, client random, session id with a
        /// 1-byte length (0 when there is none), cipher suite list, compression list, then the
        /// extension block from BuildExtensions.
        /// </summary>
        HandshakeReader BuildClientHelloMessage()
        {
            // client hello
            HandshakeReader message = BuildRecord(1);
            message.WriteVersion(pendingCipher.ProtocolVersion);
            message.Write(pendingCipher.ClientRandom);
            if (pendingCipher.SessionId != null)
            {
                message.WriteByte(pendingCipher.SessionId.Length);
                message.Write(pendingCipher.SessionId);
            }
            else
            {
                message.WriteByte(0);
            }
            // The list length counts bytes, two per suite, so 5 suites give 10.
            message.WriteInt16(cipherSuiteIds.Length << 1);
            for (int i = 0; i < cipherSuiteIds.Length; i++)
            {
                message.WriteInt16(cipherSuiteIds[i]);
            }
            // Writes a compression list with one entry, method 0.
            message.WriteByte(1);
            message.WriteByte(0);
            HandshakeReader extensions = BuildExtensions();
            // The 2-byte extension length is always written, so an empty block produces just 0.
            message.WriteInt16(extensions.GetLength());
            if (extensions.GetLength() > 0)
            {
                message.Write(extensions.ToArray());
            }
            return message;
        }

        /// <summary>
        /// Writes one extension whose body is an inner list with a 1- or 2-byte length prefix, and
        /// the outer length counts that prefix. For a 4-byte body with lengthSize 1 it writes the
        /// type, then 5, then 4, then the 4 bytes.
        /// </summary>
        void WriteExtension(HandshakeReader target, int type, byte[] data, int lengthSize)
        {
            target.WriteInt16(type);
            target.WriteInt16(data.Length + lengthSize);
            if (lengthSize == 1)
            {
                target.WriteByte(data.Length);
            }
            else
            {
                target.WriteInt16(data.Length);
            }
            target.Write(data);
        }

        /// <summary>
        /// Builds the extension block. When the HasAlertFlags() branch runs, it clears and refills
        /// negotiatedSuites, keyShareGroupIds and clientHelloExtensions, so these always reflect
        /// the latest ClientHello.
        /// </summary>
        HandshakeReader BuildExtensions()
        {
            HandshakeReader extensions = new HandshakeReader();
            // This branch writes the TLS 1.3 extensions. 772 is always offered first, followed by
            // each older version whose flag is set, in descending order, and negotiatedSuites
            // records the same list.
            if (HasAlertFlags())
            {
                HandshakeReader versions = new HandshakeReader();
                negotiatedSuites.Clear();
                versions.WriteInt16(772);
                negotiatedSuites.Add(772);
                if (HasHandshakeFlags())
                {
                    versions.WriteInt16(771);
                    negotiatedSuites.Add(771);
                }
                if (HasProtocolFlags())
                {
                    versions.WriteInt16(770);
                    negotiatedSuites.Add(770);
                }
                if (HasSessionFlags())
                {
                    versions.WriteInt16(769);
                    negotiatedSuites.Add(769);
                }
                if (HasCertFlags())
                {
                    versions.WriteInt16(768);
                    negotiatedSuites.Add(768);
                }
                WriteExtension(extensions, 43, versions.ToArray(), 1);
                HandshakeReader groups = new HandshakeReader();
                HandshakeReader keyShares = new HandshakeReader();
                string[] groupNames = ByteArrayUtil.Split(activeTls13Groups, ",", true, false);
                clientHelloExtensions.Clear();
                keyShareGroupIds.Clear();
                for (int i = 0; i < groupNames.Length; i++)
                {
                    string groupName = groupNames[i];
                    int groupId = ChainStatusCodes.ParseNamedGroup(groupName);
                    keyShareGroupIds.Add(groupId);
                    groups.WriteInt16(groupId);
                    // A key share is made only for groups named in activeReducedGroups. After a
                    // HelloRetryRequest, it is made only for the group the server selected.
                    bool sendKeyShare = activeReducedGroups.Contains(groupName);
                    if (pendingCipher.HelloRetryRequested)
                    {
                        sendKeyShare = groupId == pendingCipher.SelectedGroup;
                    }
                    if (sendKeyShare)
                    {
                        DiffieHellman keyExchange;
                        // Named-curve groups get a managed ECDH key pair, while other groups go
                        // through CreateInitiator and Initialize.
                        if (IsNamedCurve(groupId))
                        {
                            keyExchange = DiffieHellman.CreateManaged();
                            EcdhKeyAgreement ecdh = (EcdhKeyAgreement)(object)keyExchange;
                            ecdh.SelectCurve(groupId, true);
                            ecdh.GenerateKeyPair();
                        }
                        else
                        {
                            keyExchange = DiffieHellman.CreateInitiator();
                            keyExchange.Initialize(false, groupId, true);
                        }
                        // clientHelloExtensions keeps each key exchange object in the same order
                        // its public key is written to the key share list.
                        clientHelloExtensions.Add(keyExchange);
                        keyShares.WriteInt16(groupId);
                        byte[] publicKey = keyExchange.GetPaddedPublicKey();
                        keyShares.WriteInt16(publicKey.Length);
                        keyShares.Write(publicKey);
                        LogBytes("send keyshare pbk", publicKey);
                        if (pendingCipher.HelloRetryRequested)
                        {
                            // After a retry the loop stops at the selected group, so any later
                            // groups are added neither to the groups list nor to keyShareGroupIds.
                            break;
                        }
                    }
                }
                // Extension 10 carries the groups and 51 the key shares, both with 2-byte inner
                // lengths.
                WriteExtension(extensions, 0x0A, groups.ToArray(), 2);
                WriteExtension(extensions, 51, keyShares.ToArray(), 2);
                // The server's cookie is echoed only on a retry that carried one.
                if (HasAlertFlags() && pendingCipher.HelloRetryRequested && pendingCipher.Cookie != null)
                {
                    WriteExtension(extensions, 44, pendingCipher.Cookie, 2);
                }
                HandshakeReader pskModes = new HandshakeReader();
                // Extension 45 is sent with the single mode 1.
                pskModes.WriteByte(1);
                WriteExtension(extensions, 45, pskModes.ToArray(), 1);
            }
            // The server name extension is written only when IsIpAddress(hostName) is true. For an
            // 11-byte name the fields are: extension length 16, list length 14, name type 0, name
            // length 11.
            if (IsIpAddress(hostName))
            {
                byte[] hostBytes = ByteArrayUtil.EncodeHostName(hostName);
                extensions.WriteInt16(0);
                extensions.WriteInt16(hostBytes.Length + 1 + 2 + 2);
                extensions.WriteInt16(hostBytes.Length + 1 + 2);
                extensions.WriteByte(0);
                extensions.WriteInt16(hostBytes.Length);
                extensions.Write(hostBytes);
            }
            // The TLS 1.3 branch sends extension 13 built from activeTls13Signatures. Otherwise,
            // groups, type 11 and signature algorithms come from the older settings.
            if (HasAlertFlags())
            {
                HandshakeReader schemes = new HandshakeReader();
                string[] schemeNames = ByteArrayUtil.Split(activeTls13Signatures, ",", true, false);
                for (int i = 0; i < schemeNames.Length; i++)
                {
                    schemes.WriteInt16(ChainStatusCodes.ParseSignatureScheme(schemeNames[i]));
                }
                WriteExtension(extensions, 13, schemes.ToArray(), 2);
            }
            else
            {
                // Extensions 10 and 11 are sent only when cipherSuiteIds contains ECC suites. Type
                // 11 carries the bytes of ReusableIntBuffer with a 1-byte length.
                if (CipherSuiteNames.HasEccSuites(cipherSuiteIds))
                {
                    HandshakeReader curves = new HandshakeReader();
                    string[] curveNames = ByteArrayUtil.Split(namedGroups, ",", true, false);
                    for (int i = 0; i < curveNames.Length; i++)
                    {
                        int curveId = ChainStatusCodes.ParseNamedGroup(curveNames[i]);
                        curves.WriteInt16(curveId);
                    }
                    WriteExtension(extensions, 0x0A, curves.ToArray(), 2);
                    curves.Clear();
                    for (int i = 0; i < ReusableIntBuffer.Length; i++)
                    {
                        curves.WriteByte(ReusableIntBuffer[i]);
                    }
                    WriteExtension(extensions, 11, curves.ToArray(), 1);
                }
                // Signature algorithms are added only when HasHandshakeFlags() is set and the
                // parsed list is non-empty. The outer length is the list length plus 2.
                if (HasHandshakeFlags() && !ByteArrayUtil.IsNullOrEmpty(signatureAlgorithmNames))
                {
                    byte[] algorithms = ParseSignatureAlgorithms(signatureAlgorithmNames);
                    if (algorithms.Length != 0)
                    {
                        extensions.WriteInt16(13);
                        extensions.WriteInt16(algorithms.Length + 2);
                        extensions.WriteInt16(algorithms.Length);
                        extensions.Write(algorithms);
                    }
                }
            }
            if (!ByteArrayUtil.IsNullOrEmpty(applicationProtocols))
            {
                string[] protocols = ByteArrayUtil.SplitList(applicationProtocols, ",");
                if (protocols.Length != 0)
                {
                    HandshakeReader protocolList = new HandshakeReader();
                    for (int i = 0; i < protocols.Length; i++)
                    {
                        // Names longer than 255 characters are skipped, because each entry carries
                        // a 1-byte length.
                        if (protocols[i].Length <= 255)
                        {
                            protocolList.AppendByte((byte)(protocols[i].Length & 255));
                            protocolList.Write(ByteArrayUtil.GetBytes(protocols[i]));
                        }
                    }
                    byte[] protocolBytes = protocolList.ToArray();
                    extensions.WriteInt16(16);
                    extensions.WriteInt16(protocolBytes.Length + 2);
                    extensions.WriteInt16(protocolBytes.Length);
                    extensions.Write(protocolBytes);
                }
            }
            // Extension 65281 is sent only outside the TLS 1.3 branch, with earlyData as its body
            // and a 1-byte length.
            if (renegotiationInfoEnabled && !HasAlertFlags())
            {
                WriteExtension(extensions, 65281, earlyData, 1);
            }
            if (extraExtensionEnabled && customExtensionData != null)
            {
                // Type 57 is written with customExtensionData as its whole body and no inner
                // length prefix.
                extensions.WriteInt16(57);
                extensions.WriteInt16(customExtensionData.Length);
                extensions.Write(customExtensionData);
            }
            // extraHandshakeData is appended raw, so it must already be framed as complete
            // extensions.
            if (extraHandshakeData != null && extraHandshakeData.Length != 0)
            {
                extensions.Write(extraHandshakeData);
            }
            return extensions;
        }

        /// <summary>
        /// Puts into use the application keys that DeriveTrafficSecrets stored: new cipher
        /// instances for both directions, their keys and IVs, and reset sequence numbers. It must
        /// therefore run after that derivation.
        /// </summary>
        void ApplyFinalKeys(CipherSuitePolicy cipher)
        {
            cipher.ClientCipher.SetCipher(cipher.ClientCipher.Suite.CreateCipher());
            cipher.ServerCipher.SetCipher(cipher.ServerCipher.Suite.CreateCipher());
            cipher.SetClientKeys(cipher.ClientWriteKey, cipher.ClientWriteIv);
            cipher.SetServerKeys(cipher.ServerWriteKey, cipher.ServerWriteIv);
            cipher.SetIvs(cipher.ClientWriteIv, cipher.ServerWriteIv);
            cipher.ClientCipher.ResetSequence();
            cipher.ServerCipher.ResetSequence();
        }
    }
}
