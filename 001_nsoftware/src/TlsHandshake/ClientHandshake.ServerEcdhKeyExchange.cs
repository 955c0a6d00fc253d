/*
 * Handles two server handshake messages on the client side: the elliptic-curve key exchange
 * parameters and the ServerHello. ProcessServerEcdhKeyExchangeAsync reads the curve, group and
 * server public key, checks the signature over those bytes when the key exchange is not anonymous,
 * and stores the resulting key agreement in handshakeState. ProcessServerHelloAsync records the
 * negotiated version and server random, then either checks for a downgrade marker and reads the
 * rest of the block, or follows the newer-version path. On that path it validates the cipher
 * suite, reads the cookie, pre-shared-key and key-share extensions, and then either connects or
 * rewrites the buffered transcript for a HelloRetryRequest and reconnects.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal partial class ClientHandshake : HandshakeBase, ITlsConnection
    {
        private async Task ProcessServerEcdhKeyExchangeAsync(ByteBuffer2 reader)
        {
            KeyAgreement keyAgreement = KeyAgreement.CreateGroup();
            // The start offset is kept so the signed parameter bytes can be cut out later, once
            // the reader has moved past them.
            int offset = reader.Position();
            byte curveType = reader.ReadByte();
            if (curveType != 3)
                throw new MailException("Unsupported curve type: " + curveType.ToString());

            // Masking with 0xffff reads the two-byte group id as unsigned, so a short of -1
            // becomes 65535 and not a negative id.
            int groupId = reader.ReadShort() & 0xffff;
            await NotifyCloseAsync("Selected Group: " + TlsConstants.GetGroupName(groupId)).ConfigureAwait(false);

            // The length prefix is one byte, masked to stay unsigned: a prefix of 0x41 reads a
            // 65-byte public key.
            byte[] publicKey = reader.ReadBytes(reader.ReadByte() & 0xff);

            EcdhKeyExchange ecdh = (EcdhKeyExchange)keyAgreement;
            ecdh.SetNamedGroup(groupId, false);
            ecdh.SetPeerPublicKey(publicKey);

            // The range runs from the curve type byte through the end of the public key. It is
            // taken before the signature fields are read, because reading those moves the reader's
            // position.
            int paramLength = reader.Position() - offset;
            byte[] paramBytes = reader.GetRange(offset, paramLength);

            // Anonymous key exchanges carry no signature, so the whole verification block is
            // skipped for them.
            if (!handshakeState.ReadCipher.KeyExchange.IsAnonymous())
            {
                string hashAlgorithm;
                bool isPss = false;

                // These are the defaults for versions other than TLS 1.2: MD5SHA1 for RSA key
                // exchange and SHA1 otherwise. The TLS 1.2 branch below may replace them.
                if (handshakeState.ReadCipher.KeyExchange.IsRsa())
                    hashAlgorithm = "MD5SHA1";
                else
                    hashAlgorithm = "SHA1";

                if (handshakeState.IsTls12())
                {
                    // TLS 1.2 supports separate hash and signature algorithms
                    int hashId = reader.ReadByte();
                    // The two bytes are combined into one scheme value. For example, bytes 0x08
                    // and 0x04 give 0x0804. Hash id 8 matches none of the ids 1 to 6, so that
                    // value reaches the PSS checks and selects SHA256 with isPss set.
                    int scheme = hashId << 8 | reader.ReadByte();

                    // MD5 is rejected with an exception, while an unrecognised scheme at the end
                    // only raises a notification and keeps the default hash chosen above.
                    if (hashId == 1)
                        throw new MailException("Unsupported signature hash algorithm: MD5");
                    else if (hashId == 2)
                        hashAlgorithm = "SHA1";
                    else if (hashId == 3)
                        hashAlgorithm = "SHA224";
                    else if (hashId == 4)
                        hashAlgorithm = "SHA256";
                    else if (hashId == 5)
                        hashAlgorithm = "SHA384";
                    else if (hashId == 6)
                        hashAlgorithm = "SHA512";
                    else if (scheme == 0x0804 || // rsa_pss_rsae_sha256
                        scheme == 0x0809) // rsa_pss_pss_sha256
                    {
                        hashAlgorithm = "SHA256";
                        isPss = true;
                    }
                    else if (scheme == 0x0805 || // rsa_pss_rsae_sha384
                        scheme == 0x080A) // rsa_pss_pss_sha384
                    {
                        hashAlgorithm = "SHA384";
                        isPss = true;
                    }
                    else if (scheme == 0x0806 || // rsa_pss_rsae_sha512
                        scheme == 0x080B) // rsa_pss_pss_sha512
                    {
                        hashAlgorithm = "SHA512";
                        isPss = true;
                    }
                    else
                        await NotifyCloseAsync("onServerECDHKeyExchange: Unknown hash algorithm value 0x" + StringUtil.ToHex(scheme)).ConfigureAwait(false);
                }

                // Verification uses the parameter bytes captured above and reads the signature
                // itself from the reader, with the hash algorithm and PSS flag settled by now.
                await VerifyServerSignatureAsync(paramBytes, reader, hashAlgorithm, isPss).ConfigureAwait(false);

                ocspResponse = ComputeSignatureHash(handshakeState.HandshakeHash, hashAlgorithm, isPss);

                hashAlgorithm = null;
            }

            // The key agreement is stored only after parsing, and after verification when one is
            // required, has completed.
            handshakeState.SelectedKeyAgreement = keyAgreement;
        }

        private async Task ProcessServerHelloAsync(ByteBuffer2 reader, int messageLength)
        {
            int[] position;
            short cipherSuite;
            bool groupFound;
            byte compression;

            await NotifyCloseAsync("ServerHello message received").ConfigureAwait(false);

            if (connectionState != 0)
                await SendTextAsync("ServerHello").ConfigureAwait(false);

            ServerHello serverHello = new ServerHello();
            // The offset is passed as a one-element array, a form that lets Parse carry an updated
            // offset back.
            position = new int[1];
            position[0] = reader.Position();
            serverHello.Parse(reader.GetBuffer(), position);

            int version = serverHello.GetNegotiatedVersion();

            // A version that is not enabled on this client ends the handshake with an exception
            // before any state is changed.
            if (!IsVersionEnabled((short)version))
            {
                throw new MailException(ErrorUnrecognizedSsl, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
            }

            handshakeState.ServerRandom = serverHello.ServerRandom;

            await DeriveSecretAsync("ServerRandom", handshakeState.ServerRandom).ConfigureAwait(false);

            handshakeState.Version = (short)(version);
            // sessionResumed is true exactly when the negotiated version is TLS 1.3, and it
            // chooses which of the two paths below runs.
            sessionResumed = HandshakeState.IsTls13(version);

            if (!sessionResumed)
            {
                byte[] marker = null;
                string message = "";
                if (version == 771)
                {
                    marker = TlsConstants.Tls12DowngradeMarker;
                    message = "tls 1.2 downgrade attack detected.";
                }
                else
                {
                    marker = TlsConstants.Tls11DowngradeMarker;
                    message = "tls 1.1 downgrade attack detected.";
                }

                if (marker != null)
                {
                    // The marker is compared against the tail of the server random, walking
                    // backwards from its last byte. The alert is sent only when the loop reaches
                    // index 0, which means every byte matched, and any mismatch stops the loop at
                    // once.
                    int start = handshakeState.ServerRandom.Length - marker.Length;
                    for (int i = marker.Length - 1; i >= 0; i--)
                    {
                        if (marker[i] != handshakeState.ServerRandom[start + i])
                        {
                            break;
                        }
                        else
                        {
                            if (i == 0)
                            {
                                await SendAlertAsync(47, message).ConfigureAwait(false);
                            }
                        }
                    }
                }

                // This path does no extension handling; it reads the remaining block of
                // messageLength and returns.
                await ReadBlockAsync(reader, messageLength).ConfigureAwait(false);
                return;
            }

            bool isHelloRetryRequest = false;

            // Check for HelloRetryRequest
            if (StringUtil.ArraysEqual(handshakeState.ServerRandom, TlsConstants.HelloRetryRequestRandom))
            {
                // We can only receive a HelloRetryRequest reply to our first ClientHello message
                if (handshakeState.HelloRetryReceived)
                {
                    // if we've already received the first HelloRetryRequest message, then subsequent HelloRetryRequests are not allowed
                    await SendAlertAsync(ConnectedState, "HELLO_RETRY_REQUEST can only be sent once.").ConfigureAwait(false);
                }

                isHelloRetryRequest = true;
                handshakeState.HelloRetryReceived = true;
            }

            // Fatal alerts are required for the following protocol problems
            if (!IsVersionSupported(772))
            {
                await SendAlertAsync(70, "Invalid version.").ConfigureAwait(false);
            }

            await NotifyCloseAsync(DescribeVersion(772)).ConfigureAwait(false);

            handshakeState.SessionId = serverHello.SessionId;
            cipherSuite = (short)serverHello.SelectedCipherSuite;

            bool suiteOffered = false;
            // The selected suite must be one of the values in clientCertTypes; otherwise an alert
            // is sent.
            for (int i = 0; i < clientCertTypes.Length; i++)
            {
                if (cipherSuite == clientCertTypes[i])
                {
                    suiteOffered = true;
                    break;
                }
            }

            if (!suiteOffered)
            {
                await SendAlertAsync(47, "Cipher suite invalid.").ConfigureAwait(false);
            }

            await NotifyCloseAsync("Selected cipher suite: " + CipherSuite.GetName(cipherSuite)).ConfigureAwait(false);

            // Read and write ciphers receive the same suite and compression, so both directions
            // stay configured alike.
            handshakeState.ReadCipher.SetCipherSuite(cipherSuite);
            handshakeState.WriteCipher.SetCipherSuite(cipherSuite);

            compression = serverHello.CompressionMethod;
            handshakeState.ReadCipher.SetCompression(compression);
            handshakeState.WriteCipher.SetCompression(compression);

            // closeNotified starts false for every ServerHello and becomes true only when the
            // pre-shared-key extension reports identity 0. Any other identity triggers an alert.
            closeNotified = false;
            byte[] groupKey = null;

            if (serverHello.HasExtension(44))
            {
                handshakeState.Cookie = serverHello.GetCookie();
            }

            if (serverHello.HasExtension(41))
            {
                if (serverHello.GetPskIdentity() == 0)
                {
                    closeNotified = true;
                }
                else
                {
                    await SendAlertAsync(47, "Invalid EXT_PRE_SHARED_KEY.").ConfigureAwait(false);
                }
            }

            if (serverHello.HasExtension(51))
            {
                if (isHelloRetryRequest)
                {
                    groupFound = false;
                    int selectedGroupId = serverHello.GetKeyShareGroup();

                    // For a retry request, the group the server asks for must appear in the
                    // comma-separated AllNamedGroups list. It is stored in SelectedGroup for the
                    // next attempt.
                    string[] groups = StringUtil.Split(AllNamedGroups, ",", true, false);
                    for (int i = 0; i < groups.Length; i++)
                    {
                        if (selectedGroupId == TlsConstants.GetGroupId(groups[i]))
                        {
                            groupFound = true;
                            break;
                        }
                    }

                    if (!groupFound)
                    {
                        await SendAlertAsync(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + selectedGroupId.ToString()).ConfigureAwait(false);
                    }

                    handshakeState.SelectedGroup = selectedGroupId;
                }
                else
                {
                    // A key agreement already present at this point means a second server share
                    // arrived, which is answered with an alert.
                    if (handshakeState.SelectedKeyAgreement != null)
                    {
                        await SendAlertAsync(47, "The server sent more than one server_share entry.").ConfigureAwait(false);
                    }

                    KeyShareEntry keyShareEntry = serverHello.GetKeyShareEntry();

                    groupKey = keyShareEntry.KeyExchangeData;

                    await NotifyCloseAsync("Selected Group: " + TlsConstants.GetGroupName(keyShareEntry.Group)).ConfigureAwait(false);
                    await DeriveSecretAsync("group_key", keyShareEntry.KeyExchangeData).ConfigureAwait(false);

                    // The matching key agreement is found among the entries in sendSequence by
                    // comparing GetRequestedSize with the server's group. The first match wins.
                    for (int i = 0; i < sendSequence.Count; i++)
                    {
                        KeyAgreement candidate = (KeyAgreement)sendSequence[i];
                        if (candidate.GetRequestedSize() == keyShareEntry.Group)
                        {
                            handshakeState.SelectedKeyAgreement = candidate;
                            break;
                        }
                    }

                    if (handshakeState.SelectedKeyAgreement == null)
                    {
                        await SendAlertAsync(47, "No matching group found.").ConfigureAwait(false);
                    }
                }
            }

            if (!isHelloRetryRequest)
            {
                // Without a retry request, the server's key-share bytes become the peer public key
                // of the selected agreement before ConnectAsync runs.
                await DeriveSecretAsync("group_key", groupKey).ConfigureAwait(false);
                handshakeState.SelectedKeyAgreement.SetPeerPublicKey(groupKey);
                await ConnectAsync().ConfigureAwait(false);
            }

            if (isHelloRetryRequest)
            {
                handshakeState.SessionId = null;
                handshakeState.ResetTranscript();

                byte[] buffered = outputBuffer.ToArray();
                // The hello length is what remains in outputBuffer after removing the reader's
                // remaining bytes minus 5. For example, with 300 buffered bytes and 105 available,
                // helloLength is 300 - 100 = 200.
                int helloLength = buffered.Length - (reader.Available() - 4 - 1);

                // Only those leading hello bytes are hashed. The transcript was reset just before,
                // so the hash starts from a clean state.
                byte[] helloHash = handshakeState.HashTranscript(outputBuffer.GetRange(0, helloLength));

                // The buffer is rebuilt as a marker byte 254, two zero bytes, a one-byte hash
                // length and the hash, followed by the unhashed tail. With a 32-byte hash and a
                // 100-byte tail, that gives 1 + 2 + 1 + 32 + 100 = 136 bytes.
                outputBuffer.Clear();
                outputBuffer.WriteByte(254);

                outputBuffer.WriteBytes(new byte[2]);
                outputBuffer.WriteByte(helloHash.Length);
                outputBuffer.WriteBytes(helloHash);

                outputBuffer.WriteRange(buffered, helloLength, buffered.Length - helloLength);

                await ReconnectAsync().ConfigureAwait(false);
            }
            else
            {
                // Only a completed, non-retry ServerHello moves the connection into WaitingState;
                // a retry request reconnects instead.
                connectionState = WaitingState;
            }
        }
    }
}
