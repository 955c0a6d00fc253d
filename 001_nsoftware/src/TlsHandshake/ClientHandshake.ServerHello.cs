/*
 * Client side of the handshake after the server's hello. ProcessServerHelloAsync reads the
 * negotiated version, random, session id, cipher suite and compression into the shared
 * handshakeState, and takes the resumed-session path when the application handler recognises the
 * session id. ProcessServerKeyExchangeAsync dispatches on the suite's key exchange type, and
 * ProcessRsaServerKeyExchangeAsync handles a signed RSA key. ProcessServerHelloDoneAsync sends the
 * client's reply messages. SelectPskAsync parses a pre-shared key extension and returns the first
 * ticket whose binder matches. connectionState links these steps: ServerHello sets it to 1, which
 * ServerKeyExchange checks.
 */
using System;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

using Common;

namespace TlsHandshake
{
    internal partial class ClientHandshake : HandshakeBase, ITlsConnection {

        /// <summary>
        /// remaining starts as the message body length and is reduced by each field consumed; only
        /// bytes still left after the fixed fields are parsed as options.
        /// </summary>
        private async Task ProcessServerHelloAsync(ByteBuffer2 reader, int remaining) {
            short version = 0;

            await NotifyCloseAsync("ServerHello message received").ConfigureAwait(false);

            // connectionState is 0 before any ServerHello, so a second ServerHello takes this
            // branch.
            if (connectionState != 0)
                await SendTextAsync("ServerHello").ConfigureAwait(false);

            version = reader.ReadInt16();
            if (!IsVersionEnabled(version))
                throw new MailException(ErrorUnrecognizedSsl, $"Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
            remaining -= 2;

            handshakeState.ServerRandom = reader.ReadBytes(WritingState);

            await DeriveSecretAsync("ServerRandom", handshakeState.ServerRandom).ConfigureAwait(false);
            remaining -= WritingState;

            handshakeState.Version = version;

            byte[] sessionId = reader.ReadBytes(reader.ReadByte());
            // The one-byte length prefix counts too, so a 32-byte session id consumes 33 bytes.
            remaining -= (sessionId.Length + 1);

            // ReadInt16 is signed, so the mask makes the suite unsigned: 0xC02F reads as -16337
            // and becomes 49199.
            int cipherSuite = reader.ReadInt16() & 0xFFFF;
            byte compression = reader.ReadByte();
            remaining -= 3;
            handshakeState.SessionId = sessionId;

            // Read and write pending states get the same suite and compression before
            // InitCipherSpecs builds the specs from them.
            handshakeState.PendingRead.SetCipherSuite(cipherSuite); handshakeState.PendingRead.SetCompression(compression);
            handshakeState.PendingWrite.SetCipherSuite(cipherSuite); handshakeState.PendingWrite.SetCompression(compression);

            handshakeState.InitCipherSpecs();

            if (remaining > 0) {
                cipherSuite = reader.ReadInt16();
                ParseOptions(reader, cipherSuite);
            }

            await NotifyCloseAsync(DescribeVersion(handshakeState.Version)).ConfigureAwait(false);

            await NotifyCloseAsync("Selected " + handshakeState.PendingRead.Suite + " cipher suite").ConfigureAwait(false);

            // closeNotified is cleared here and set again only on the resume path.
            connectionState = 1;
            closeNotified = false;
            // Resumption needs a handler, a non-empty session id, and the handler's LookupSession
            // to accept it.
            if (applicationHandler != null && sessionId.Length > 0 && applicationHandler.LookupSession(sessionId))
            {
                connectionState = 8;
                await RestoreSessionAsync(handshakeState).ConfigureAwait(false);

                // log to NSS keylog file?
                if (trustedCaPath.Length > 0 && handshakeState.Version != 0x0304)
                {
                    WriteKeyLog("CLIENT_RANDOM", handshakeState.ClientRandom, handshakeState.MasterSecret);
                }

                // The first resumed state is adopted by reference; later ones are copied into the
                // existing object.
                if (securityParameters == null)
                    securityParameters = handshakeState;
                else
                    securityParameters.CopyFrom(handshakeState);
                closeNotified = true;

                await NotifyCloseAsync("Resuming previous SSL session.").ConfigureAwait(false);
            }
        }

        private async Task ProcessServerHelloDoneAsync() {
            await NotifyCloseAsync("ServerHelloDone message received").ConfigureAwait(false);

            connectionState = 8;

            InitFragmentBuffer();

            Exception error = null;

            // The finally block runs ProcessClientFinishedAsync even when a send fails; on failure
            // the inner catch first passes the error to HandleExceptionAsync and then rethrows it.
            try {
                try {
                    // ClearBufferAsync and SendCertificateVerifyAsync bracket the key exchange
                    // only when the server asked for a client certificate.
                    if (handshakeState.ClientCertificateRequested)
                        await ClearBufferAsync().ConfigureAwait(false);

                    await SendClientKeyExchangeAsync().ConfigureAwait(false);

                    if (handshakeState.ClientCertificateRequested)
                        await SendCertificateVerifyAsync().ConfigureAwait(false);

                    await ResumeAsync().ConfigureAwait(false);

                    await UpdateStateAsync(handshakeState).ConfigureAwait(false);
                } catch (Exception ex) {
                    error = ex;

                    await HandleExceptionAsync(error).ConfigureAwait(false);

                    throw error;
                }
            } finally {
                await ProcessClientFinishedAsync().ConfigureAwait(false);
            }
        }

        private async Task ProcessRsaServerKeyExchangeAsync(ByteBuffer2 reader)
        {
            RSAParameters rsaParameters = new RSAParameters();

            // The signed range covers both length-prefixed fields; after them the reader is
            // positioned at the signature that VerifySignatureAsync reads.
            int start = reader.GetPosition();

            rsaParameters.Modulus = reader.ReadBytes(reader.ReadInt16());
            rsaParameters.Exponent = reader.ReadBytes(reader.ReadInt16());

            int end = reader.GetPosition();

            byte[] signedData = reader.Slice(start, end - start);

            await VerifySignatureAsync(signedData, reader, "MD5SHA1", false).ConfigureAwait(false);

            // The RSA key is stored only after the verify call returns.
            handshakeState.SetServerRsaKey(rsaParameters);

            // The hash of the new server key is kept in ocspResponse.
            ocspResponse = ComputeServerKeyHash(handshakeState.ServerKey, "MD5SHA1", false);
        }

        internal async Task ProcessServerKeyExchangeAsync(ByteBuffer2 keyExchange, int length)
        {
            await NotifyCloseAsync("ServerKeyExchange message received").ConfigureAwait(false);

            // After ServerHello, connectionState is 1, so this call is skipped in the normal
            // order.
            if (connectionState != 1)
                await SendTextAsync("ServerKeyExchange").ConfigureAwait(false);

            // Each key exchange type code goes to one handler; any code not listed falls to
            // AcknowledgeAsync.
            switch (handshakeState.PendingRead.Suite.KeyExchangeType()) {
                case 2:
                    await ReceiveAsync(keyExchange).ConfigureAwait(false);
                    break;

                case 11:
                case 12:
                case 15:
                    await ForwardAsync(keyExchange, length).ConfigureAwait(false);
                    break;

                case 1:
                case 13:
                case 14:
                    await SendTextAsync("ServerKeyExchange").ConfigureAwait(false);
                    break;

                default:
                    await AcknowledgeAsync(keyExchange, length).ConfigureAwait(false);
                    break;
            }
        }

        /// <summary>
        /// selectedIndex is a one-element array used as an output slot: it gets the matching
        /// identity's index, or -1 when none matches.
        /// </summary>
        private async Task<SessionTicketKey> SelectPskAsync(byte[] extensionData, byte[] psk, int[] selectedIndex)
        {
            try {
                ObjectList identities = new ObjectList();
                ObjectList ticketAges = new ObjectList();
                ObjectList binders = new ObjectList();
                ByteBuffer2 buffer = new ByteBuffer2(extensionData);

                // Identities are prefixed by a 2-byte total; each entry is a 2-byte length, the
                // bytes and a 4-byte age, so a 100-byte identity uses 106.
                int remaining = buffer.ReadInt16();
                while (remaining > 0) {
                    int identityLength = buffer.ReadInt16();
                    identities.Add(buffer.ReadBytes(identityLength));
                    ticketAges.Add(buffer.ReadInt32());
                    remaining -= 2 + identityLength + 4;
                }

                // Binders use a 2-byte total and 1-byte lengths per entry.
                remaining = buffer.ReadInt16();
                while (remaining > 0) {
                    int binderLength = buffer.ReadByte();
                    binders.Add(buffer.ReadBytes(binderLength));
                    remaining -= 1 + binderLength;
                }

                // Identities and binders are paired by position, so their counts must agree.
                if (identities.Count != binders.Count)
                    throw new MailException(ErrorUnrecognizedSsl, "Invalid Pre-Shared Key extension");

                for (int index = 0; index < identities.Count; index++) {
                    SessionTicketKey ticket = new SessionTicketKey();
                    try {
                        // A ticket that fails to decrypt is skipped instead of ending the search.
                        ticket.Decrypt((byte[])identities[index]);
                    } catch (Exception) {
                        continue;
                    }

                    // A ticket is rejected once StringUtil.UnixTime() is more than 604800 past its
                    // CreationTime.
                    if (StringUtil.UnixTime() - ticket.CreationTime > 604800L)
                        continue;

                    // A temporary TLS 1.3 state is built only to resolve the ticket's cipher suite
                    // for binder calculation.
                    HandshakeState state = new HandshakeState() { Version = 0x0304 };
                    state.PendingRead.SetCipherSuite(ticket.CipherSuite);
                    state.InitCipherSpecs();
                    CipherSuite suite = state.PendingRead.Suite;

                    byte[] binder = await CalculateBinderAsync(psk, suite, ticket.CertificateBytes, new byte[0]).ConfigureAwait(false);
                    // The first identity whose computed binder matches byte for byte wins; later
                    // ones are not checked.
                    if (StringUtil.BytesEqual(binder, (byte[])binders[index])) {
                        selectedIndex[0] = index;
                        return ticket;
                    }
                }
            } catch (Exception ex) {
                // Every failure inside the parse, including the count mismatch above, is rethrown
                // wrapped in a new MailException.
                throw new MailException(ex);
            }

            selectedIndex[0] = -1;
            return null;
        }
    }
}
