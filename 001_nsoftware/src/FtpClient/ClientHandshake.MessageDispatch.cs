/*
 * Splits raw handshake bytes into framed messages and routes each one by its type byte, and also
 * sets up or rejects a handshake before messages arrive. StartHandshakeAsync clears the
 * per-handshake fields and starts the client or server side. ProcessInputAsync joins new bytes
 * with bytes left over from earlier calls and passes each complete message on through
 * SendMessageAsync. ProcessHandshakeMessageAsync reads a message header and calls one step per
 * type, mostly after passing the whole message to WriteKeyExchange. RejectLegacySslAsync always
 * ends by throwing an OAuthException.
 */
using System;
using System.Threading.Tasks;

namespace FtpClient {
    internal partial class ClientHandshake : ISocketClient
        {
            private async Task ProcessHandshakeMessageAsync(ByteBuffer2 buffer)
            {
                int start;
                byte messageType;
                int bodyLength;
                int length;
                int bytesRead;

                // The start position is read before the header fields, so start through
                // start+length covers the 4 header bytes plus the body. For example, a bodyLength
                // of 38 gives a length of 42.
                start = buffer._Fqg();
                messageType = buffer._J4F();
                bodyLength = buffer._zzd();
                length = bodyLength + 4;
            
                switch (messageType)
                {
                    // Type 0 is the only known type that is never passed to WriteKeyExchange.
                    case 0:
                        await ReadRecordAsync(buffer, bodyLength).ConfigureAwait(false);
                        break;
                    case 8:
                        if (DebugEnabled)
                            LogHexDump("EncryptedExtensions", buffer._dDH(start, length));
                        WriteKeyExchange(messageType, buffer, start, length);
                        bytesRead = await ReadHandshakeAsync(buffer).ConfigureAwait(false);
                        // A count that differs from the declared body length sends
                        // SendChangeCipherAsync with code 50 and stops processing this message.
                        if (bytesRead != bodyLength)
                        {
                            await SendChangeCipherAsync(50, "Invalid Encrypted Extensions length.").ConfigureAwait(false);
                            return;
                        }
                        break;
                    case 1:
                        FireStatus("ClientHello message received");
                        // handshakeBuffer is replaced unless all three hold: a session is
                        // resuming, currentContext is set, and its _7n flag is true.
                        if (!resumingSession || currentContext == null || !currentContext._7n)
                            handshakeBuffer = new ByteBuffer2();
                        WriteKeyExchange(messageType, buffer, start, length);
                        if (DebugEnabled)
                            LogHexDump("ClientHello", buffer._dDH(start, length));
                        // HasProtocolMask picks one of two parsers for this message, and both
                        // paths return right after.
                        if (HasProtocolMask())
                        {
                            await ProcessExtensionsAsync(buffer, bodyLength).ConfigureAwait(false);
                            return;
                        }
                        await ReadMessageAsync(buffer, bodyLength).ConfigureAwait(false);
                        return;
                    case 2:
                        if (DebugEnabled)
                            LogHexDump("ServerHello", buffer._dDH(start, length));
                        WriteKeyExchange(messageType, buffer, start, length);
                        if (HasProtocolMask())
                        {
                            await WriteKeyUpdateAsync(buffer, bodyLength).ConfigureAwait(false);
                            return;
                        }
                        await ReadServerHelloAsync(buffer, bodyLength).ConfigureAwait(false);
                        break;
                    case 4:
                        if (DebugEnabled)
                            LogHexDump("NEW_SESSION_TICKET", buffer._dDH(start, length));
                        // While resuming, this message is not passed to WriteKeyExchange, but its
                        // body is still checked against bodyLength.
                        if (!resumingSession)
                            WriteKeyExchange(messageType, buffer, start, length);
                        if (ProcessCertificateVerify(buffer, resumingSession) != bodyLength)
                        {
                            await SendChangeCipherAsync(50, "Invalid NEW_SESSION_TICKET length.").ConfigureAwait(false);
                            return;
                        }
                        break;
                    case 11:
                        if (DebugEnabled)
                            LogHexDump("CERTIFICATE", buffer._dDH(start, length));
                        WriteKeyExchange(messageType, buffer, start, length);
                        // currentContext must already be set here, because its _6pi value is read
                        // directly. If it is null, this case throws a NullReferenceException.
                        if (VersionPolicy._PKg(currentContext._6pi))
                        {
                            await ProcessServerHelloAsync(buffer, bodyLength).ConfigureAwait(false);
                            return;
                        }
                        await ProcessCertificateAsync(buffer, bodyLength).ConfigureAwait(false);
                        return;
                    case 12:
                        WriteKeyExchange(messageType, buffer, start, length);
                        await ProcessServerKeyExchangeAsync(buffer, bodyLength).ConfigureAwait(false);
                        return;
                    case 13:
                        WriteKeyExchange(messageType, buffer, start, length);
                        if (VersionPolicy._PKg(currentContext._6pi))
                        {
                            await ProcessFinishedMessageAsync(buffer, bodyLength).ConfigureAwait(false);
                            return;
                        }
                        await WriteClientFinishedAsync(buffer, bodyLength).ConfigureAwait(false);
                        break;
                    case 15:
                        if (DebugEnabled)
                            LogHexDump("CERTIFICATE_VERIFY", buffer._dDH(start, length));
                        // Unlike most cases, the message goes to WriteKeyExchange only after the
                        // processing call has finished, so keep this order.
                        if (VersionPolicy._PKg(currentContext._6pi))
                            await ProcessCertificateRequestAsync(buffer, bodyLength).ConfigureAwait(false);
                        else
                            await ProcessEncryptedExtensionsAsync(buffer, bodyLength).ConfigureAwait(false);
                        WriteKeyExchange(messageType, buffer, start, length);
                        break;
                    case 14:
                        WriteKeyExchange(messageType, buffer, start, length);
                        await SendAlertAsync(bodyLength).ConfigureAwait(false);
                        return;
                    case 16:
                        WriteKeyExchange(messageType, buffer, start, length);
                        await ReadServerFinishedAsync(buffer, bodyLength).ConfigureAwait(false);
                        // DeriveKeyBlock runs only after ReadServerFinishedAsync has completed for
                        // this message.
                        DeriveKeyBlock(currentContext);
                        return;
                    case 5:
                        if (DebugEnabled)
                            LogHexDump("EndOfEarlyData", buffer._dDH(start, length));
                        WriteKeyExchange(messageType, buffer, start, length);
                        await ProcessAlertAsync(buffer).ConfigureAwait(false);
                        return;
                    case 20:
                        if (DebugEnabled)
                            LogHexDump("FINISHED", buffer._dDH(start, length));
                        // As with type 15, the message is read before it reaches WriteKeyExchange.
                        await ReadCertificateChainAsync(buffer, bodyLength).ConfigureAwait(false);
                        WriteKeyExchange(messageType, buffer, start, length);
                        if (resumingSession)
                        {
                            // While resuming, traffic keys are derived and extra messages are sent
                            // only when _6zH is set. The _Dxh flag adds SendFinishedAsync and
                            // HandleHelloRetryAsync before the key exchange. ActivateKeys then
                            // runs on every resuming path.
                            if (currentContext._6zH)
                            {
                                DeriveTls13TrafficKeys(false);
                                if (currentContext._Dxh)
                                {
                                    await SendFinishedAsync().ConfigureAwait(false);
                                    await HandleHelloRetryAsync().ConfigureAwait(false);
                                }
                                await SendClientKeyExchangeAsync(currentContext).ConfigureAwait(false);
                            }
                            ActivateKeys(currentContext);
                        }
                        else if ((isClientSide && handshakeDone) || ((!isClientSide) && (!handshakeDone)))
                        {
                            await ReceiveApplicationDataAsync().ConfigureAwait(false);
                            await SendClientKeyExchangeAsync(currentContext).ConfigureAwait(false);
                        }
                        // SendClientHelloAsync runs on every path through this case. A resumed
                        // session without _6zH then also runs ProcessKeyExchangeAsync(true).
                        await SendClientHelloAsync().ConfigureAwait(false);
                        if (resumingSession && !currentContext._6zH)
                            await ProcessKeyExchangeAsync(true).ConfigureAwait(false);
                        return;
                    default:
                        // An unknown type only raises a status event. It does not fail the
                        // handshake.
                        FireStatus("Unexpected Handshake message: " + messageType);
                        break;
                }
            }

            private async Task ProcessInputAsync(byte[] input)
            {
                ByteBuffer2 records;

                // The lock covers only the merge of pending and new bytes. Message handling below
                // runs outside it, so awaits never happen while the lock is held.
                lock(stateLock) {
                    int pendingLength;
                    
                    pendingLength = (pendingInput != null) ? pendingInput.Length : 0;
                    // The buffer is sized for both parts. If no bytes are pending, only the new
                    // input is copied. A null input throws when its Length is read.
                    records = new ByteBuffer2(pendingLength + input.Length);
                    if (pendingLength > 0)
                        records._Ri(pendingInput);
                    records._Ri(input);
                }
                
                records._vfc();
                // A message needs at least the 4-byte header to be considered; anything shorter
                // stays pending.
                while (records._i9e() >= 4)
                {
                    // The three bytes after the type byte give the body size. For example, a value
                    // of 16 means the loop needs 20 available bytes before it cuts out a message.
                    Int32 messageLength = StringUtil._ykb(records._dDH(records._Fqg() + 1, 3), 0, 3);

                    // A partial message stops the loop. Its bytes stay in records and are saved
                    // below to be joined with the next input.
                    if (records._i9e() < (messageLength + 4))
                        break;
                    
                    // Each message is awaited in turn, so messages are handled in the order they
                    // arrived. For the loop to end, the count from _i9e must drop after each _8Oc
                    // call.
                    var message = new ByteBuffer2(records._8Oc(messageLength + 4));
                    await SendMessageAsync(message).ConfigureAwait(false);
                }
                
                lock(stateLock)
                    pendingInput = records._8Oc(records._i9e());
            }

            private async Task RejectLegacySslAsync(ByteBuffer2 buffer)
            {
                buffer._vfc();
                buffer._ccC();

                // Both branches throw. Only when _J4F returns 1 is a state built and an alert sent
                // first, so the peer is told before the exception ends the handshake.
                if (buffer._J4F() == 1)
                {
                    currentContext = CreateClientHelloState();
                    currentContext._6pi = buffer._ccC();
                    await SendAlertAsync(2, 40).ConfigureAwait(false);
                    throw new OAuthException(ErrorCodeHandshake, "SSL 3.0 and SSL 2.0 are not supported");
                }

                throw new OAuthException(ErrorCodeHandshake, "SSL 2.0 not supported");
            }

            private async Task StartHandshakeAsync(IAsyncTransport transport)
            {
                // exceptionSink is assigned before the try block, so it is already set if the
                // reset or the first send fails.
                exceptionSink = transport;

                try
                {
                    // Both contexts and the negotiated values are cleared at the start of every
                    // handshake, so nothing from an earlier connection carries over.
                    context = currentContext = null;
                    alpnProtocols = "";
                    extendedMasterSecret = false;
                    isServer = false;
                    crlFile = psk = "";

                    if (isClientSide)
                    {
                        // On the client side allowUnsafeLegacy follows enableClientAuth, and the
                        // first message is sent right away. The server side only sets
                        // connectionState to 2 and waits for input.
                        allowUnsafeLegacy = enableClientAuth;
                        await SendEndOfEarlyDataAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        allowUnsafeLegacy = false;
                        connectionState = 2;
                    }
                }
                catch (Exception error)
                {
                    // Every failure first goes to HandleExceptionAsync and is then rethrown,
                    // wrapped in an OAuthException with the original error inside.
                    await HandleExceptionAsync(error).ConfigureAwait(false);
                    throw new OAuthException(error);
                }
            }
        }

}
