/*
 * Builds, sends and checks the messages of the handshake: client hellos (SSL2-framed, legacy and
 * TLS 1.3), both ServerHello forms, the client's second flight, the peer's Finished, and the final
 * logging of the negotiated parameters. They share state on the partial class: Transcript collects
 * handshake bytes, PendingContext holds the parameters being negotiated, ActiveSecurityContext
 * holds the ones in effect, and RecordVersion records how far the handshake has come. Each hello
 * sender resets RecordVersion and PendingPlainText first. NegotiatedParametersLogger must run
 * while Transcript still holds the full handshake, because it derives a secret from it and then
 * discards it.
 */
namespace Records
{
    using System;
    using System.CodeDom.Compiler;
    using System.Runtime.ExceptionServices;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    internal sealed partial class ClientHandshake : IRecordChannel
    {
        #region Methods

        async Task Ssl2ClientHelloSender()
        {
            // Every hello sender starts with these two resets, so a hello also restarts an earlier
            // handshake on the same object.
            RecordVersion = 0;
            PendingPlainText = null;

            Transcript = new ByteBuffer();
            PendingContext = CreateRecordContext();

            ByteBuffer hello = new ByteBuffer();

            // A placeholder for the two-byte record header, which is filled in once the body
            // length is known.
            hello.WriteUInt16(0);
            hello.WriteByte(1);

            PendingContext.OfferedVersion = GetHighestVersion();

            hello.WriteVersion(PendingContext.OfferedVersion);

            LogInfo(DescribeSettings());

            int[] cipherSuites = CipherSuite.GetSupportedIds(CipherSuiteSetting, PendingContext.OfferedVersion, RestrictSuites, SuiteOptions, EmptyArrays.DefaultFlag);
            byte[] sessionId = PendingContext.SessionId;

            // With no session to resume, an empty ID is written and its declared length is zero.
            if (sessionId == null) sessionId = EmptyArrays.Bytes;

            // Each suite takes three bytes in this format, so ten suites declare a length of 30.
            hello.WriteUInt16(cipherSuites.Length * 3);
            hello.WriteUInt16(sessionId.Length);
            hello.WriteUInt16(16);

            int suiteIndex;
            for (suiteIndex = 0; suiteIndex < cipherSuites.Length; ++suiteIndex)
            {
                hello.WriteUInt24(cipherSuites[suiteIndex]);
            }
            LogInfo(DescribeCipherSuites(cipherSuites));

            hello.Write(sessionId);

            for (int padIndex = 0; padIndex < 16; ++padIndex) PendingContext.Challenge[padIndex] = 0;
            // Writes 16 challenge bytes, which matches the challenge length of 16 declared above.
            hello.WriteRange(PendingContext.Challenge, 16, 16);

            int recordLength = hello.GetLength() - 2;
            // Sets the top bit of the header and keeps the length in the low 15 bits. For example,
            // a 55-byte body gives 55 | 32768 = 32823.
            recordLength = (recordLength & 32767) | 32768;
            hello.SetUInt16(0, recordLength);

            // The transcript gets the message without its two-byte header, so later hashes cover
            // only the hello body.
            Transcript.WriteRange(hello.GetBuffer(), 2, hello.GetLength() - 2);

            await SendSsl2Record(hello);

            LogInfo("ClientHello (SSL2) message sent");
        }

        async Task ClientHelloSender()
        {
            RecordVersion = 0;
            PendingPlainText = null;

            Transcript = new ByteBuffer();
            PendingContext = CreateRecordContext();

            PendingContext.OfferedVersion = GetHighestVersion();
            // The offered version is also made the working version until a server reply changes
            // it.
            PendingContext.Version = PendingContext.OfferedVersion;

            OfferedSuites = CipherSuite.GetSupportedIds(CipherSuiteSetting, PendingContext.OfferedVersion, RestrictSuites, SuiteOptions, EmptyArrays.DefaultFlag);

            LogInfo(DescribeSettings());
            LogInfo(DescribeCipherSuites(OfferedSuites));

            ByteBuffer hello = BuildClientHello();
            if (IsDebugEnabled) LogBytes("ClientHello", hello.ToArray());
            await SendHandshakeRecord(hello);

            LogInfo("ClientHello message sent");
        }

        async Task Tls13ClientHelloSender()
        {
            RecordVersion = 0;
            PendingPlainText = null;

            // On a retry the existing transcript and context are kept, so both hellos end up in
            // one transcript. Otherwise both are rebuilt.
            if (Transcript == null || (PendingContext != null && !PendingContext.IsRetry))
            {
                Transcript = new ByteBuffer();
                PendingContext = CreateRecordContext();
            }

            PendingContext.OfferedVersion = GetHighestVersion();
            if (!IsMultiplexedRecords && !PendingContext.IsRetry) PendingContext.Version = PendingContext.OfferedVersion;

            // Suites are always chosen for protocol value 772, whatever version is offered.
            OfferedSuites = CipherSuite.GetSupportedIds(CipherSuiteSetting, 772, RestrictSuites, SuiteOptions, EmptyArrays.DefaultFlag);

            LogInfo(DescribeSettings());
            LogInfo(DescribeCipherSuites(OfferedSuites));

            // Key shares from an earlier attempt are dropped, so the new hello carries only
            // freshly generated ones.
            KeyShareSecrets.Clear();
            KeyShareGroups.Clear();
            // A pre-shared key is offered only when ticket resumption is on and the stored ticket
            // is both non-empty and valid.
            if (IsTicketResumptionEnabled() && SessionTicket.GetTicket().Length > 0 && SessionTicket.IsValid()) AddPreSharedKey();

            ByteBuffer hello = BuildTls13ClientHello();
            if (IsDebugEnabled) LogBytes("ClientHello", hello.ToArray());
            await SendHandshakeRecord(hello);

            LogInfo("ClientHello message sent");
        }

        async Task ChangeCipherHandler()
        {
            // Compatibility mode uses its own path only without PSK. Any PSK handshake goes to the
            // PSK path, and everything else to the legacy one.
            if (IsCompatibilityMode() && !IsPskMode())
            {
                await HandleCompatibilityChangeCipher();
            }
            else if (IsPskMode())
            {
                await HandlePskChangeCipher();
            }
            else
            {
                await HandleLegacyChangeCipher();
            }
        }

        async Task ServerHelloWriter(HelloParameters parameters)
        {
            ByteBuffer message;
            ServerHelloMessage hello;
            HelloExtension cipherSuiteEntry, versionEntry, extensionEntry;

            // start ServerHello message with legacy version, random, session id and cipher suite
            message = CreateTicketBuffer(2);
            hello = new ServerHelloMessage();
            // The fixed legacy field is 771, which the version switch below names TLS1.2. The real
            // version goes in the supported-version extension added further down.
            hello.LegacyVersion = 771;
            hello.Random = parameters.ServerRandom;
            hello.SessionId = parameters.SessionId;
            hello.CipherSuiteId = parameters.Cipher.Suite.GetSuiteId();

            // add key share
            cipherSuiteEntry = new HelloExtension();
            // Despite its name, this entry carries the key share: the group ID and the public key
            // that the client combines with its own share.
            cipherSuiteEntry.SetKeyShare(parameters.KeyShare.GetGroupId(), parameters.KeyShare.GetPublicKey());
            hello.Extensions.Add(cipherSuiteEntry);

            // add supported version
            versionEntry = new HelloExtension();
            versionEntry.SetSupportedVersion(parameters.Version);
            hello.Extensions.Add(versionEntry);

            // A negative value means no PSK identity was chosen, so the extension is left out.
            if (SelectedPskIdentity >= 0)
            {
                extensionEntry = new HelloExtension();
                extensionEntry.SetSelectedIdentity(SelectedPskIdentity);
                hello.Extensions.Add(extensionEntry);
            }

            // The hello is serialised as a whole only after all extensions are added, so
            // extensions added after this point would not be sent.
            message.Write(hello.ToBytes());

            await SendHandshakeRecord(message);

            if (IsDebugEnabled) LogBytes("ServerHello", message.ToArray());

            LogInfo("ServerHello message sent");
        }

        async Task ServerHelloSender(HelloParameters parameters)
        {
            // setup ServerHello message
            ByteBuffer message = CreateTicketBuffer(2);

            // start ServerHello message with required version and random
            message.WriteVersion(parameters.Version);
            message.Write(parameters.ServerRandom);

            // write SID
            message.WriteUInt8(parameters.SessionId.Length);
            message.Write(parameters.SessionId);

            // put selected cipher suite in message
            int cipherSuite = parameters.Cipher.Suite.GetSuiteId();
            // The suite ID is kept in a local because the EC check below tests the same value.
            message.WriteUInt16(cipherSuite);

            ByteBuffer extensions = new ByteBuffer();

            // put selected compression algo in message
            message.WriteUInt8(parameters.Cipher.GetCompressionMethod());

            // start extensions
            if (CipherSuite.IsEccSuite(cipherSuite))
            {
                // add EC point format list
                ByteBuffer signatureList = new ByteBuffer();
                for (int index = 0; index < EcPointFormats.Length; ++index) signatureList.WriteUInt8(EcPointFormats[index]);

                // put EC format extension in outer list
                SendExtensionMessage(extensions, 11, signatureList.ToArray(), 1);
            }

            if (SecureRenegotiation)
            {
                // renegotiation_info is zero length because it's the first time on a new connection
                if (ClientVerifyData.Length == 0) SendExtensionMessage(extensions, 65281, EmptyArrays.Bytes, 1);
                else SendExtensionMessage(extensions, 65281, TextHelper.Concat(ClientVerifyData, ServerVerifyData), 1);
            }

            if (OfferExtendedMasterSecret)
            {
                // add extended master secret as an empty extension
                extensions.Write(new byte[] { 0, 23, 0, 0 });
            }

            // add extensions if any
            int extensionsLength = extensions.GetLength();
            // When no extension was added, the block and its length prefix are both left out, so
            // the hello ends after the compression method.
            if (extensionsLength > 0)
            {
                // add total size of extensions
                message.WriteUInt16(extensionsLength);

                // add bytes for the two-byte ID and length fields already written in an extension
                message.Write(extensions.ToArray());
            }

            await SendHandshakeRecord(message);

            if (IsDebugEnabled) LogBytes("ServerHello", message.ToArray());
            LogInfo("ServerHello message sent");
        }

        async Task NegotiatedParametersLogger()
        {
            // Builds a single log line and also stores the same values as connection properties.
            string logText = "Negotiated SSL parameters:";

            logText += " Protocol: ";
            string versionName = "";
            switch (ActiveSecurityContext.Version)
            {
                case 768:
                    versionName = "SSL3";
                    break;
                case 769:
                    versionName = "TLS1";
                    break;
                case 770:
                    versionName = "TLS1.1";
                    break;
                case 771:
                    versionName = "TLS1.2";
                    break;
                case 772:
                    versionName = "TLS1.3";
                    break;
                default:
                    // Unknown version values produce an empty name, and that empty string is also
                    // stored as SSLNegotiatedVersion.
                    versionName = "";
                    break;
            }

            logText += versionName;

            CipherSuite cipherInfo = ActiveSecurityContext.Cipher.Suite;
            // Key size is multiplied by eight to turn bytes into bits, so a 16-byte key is
            // reported as 128.
            logText += " Cipher: " + cipherInfo.GetCipherName() + " Cipher strength: " + Convert.ToString(cipherInfo.GetKeySize() * 8);
            // Hash details are logged only for non-AEAD suites, which use a separate MAC.
            if (!cipherInfo.IsAeadCipher())
            {
                logText += " Hash: " + cipherInfo.GetHashName();
                logText += " Hash Strength: " + TextHelper.FormatNumber(cipherInfo.GetMacLength(), 4);
            }

            string keyExchangeName = "";
            // With multiplexed records the key exchange is named after the key-share group.
            // Otherwise the suite's own key-exchange name is used.
            if (IsMultiplexedRecords) keyExchangeName = ChainResultCodes.GetGroupName(ActiveSecurityContext.KeyShare.GetGroupId());
            else keyExchangeName = cipherInfo.GetKeyExchangeName();
            logText += " Key exchange: " + keyExchangeName + " Key exchange strength: " + ActiveSecurityContext.GetKeyExchangeStrength();

            if (IsMultiplexedRecords)
            {
                logText += " Local Signature scheme: " + (ActiveSecurityContext.LocalSignatureScheme == 0 ? "None" : ChainResultCodes.GetSignatureSchemeName(ActiveSecurityContext.LocalSignatureScheme));
                logText += " Remote Signature scheme: " + (ActiveSecurityContext.RemoteSignatureScheme == 0 ? "None" : ChainResultCodes.GetSignatureSchemeName(ActiveSecurityContext.RemoteSignatureScheme));
            }
            else
            {
                logText += " Local Signature scheme: " + (LocalSignatureName.Length == 0 ? "None" : LocalSignatureName);
                logText += " Remote Signature scheme: " + (RemoteSignatureName.Length == 0 ? "None" : RemoteSignatureName);
            }

            AddressResolver.SetProperty(ConnectionProperties, "SSLNegotiatedVersion", versionName);
            AddressResolver.SetProperty(ConnectionProperties, "SSLNegotiatedCipher", cipherInfo.GetCipherName());
            AddressResolver.SetProperty(ConnectionProperties, "SSLNegotiatedCipherSuite", cipherInfo.GetSuiteName());
            AddressResolver.SetProperty(ConnectionProperties, "SSLNegotiatedKeySize", Convert.ToString(cipherInfo.GetKeySize() * 8) ?? "");
            AddressResolver.SetProperty(ConnectionProperties, "SSLNegotiatedKeyExchange", keyExchangeName);
            AddressResolver.SetProperty(ConnectionProperties, "SSLNegotiatedKeyExchangeSize", ActiveSecurityContext.GetKeyExchangeStrength().ToString() ?? "");

            if (IsMultiplexedRecords)
            {
                byte[] decryptedSecret;

                try
                {
                    // Hashes the whole transcript and runs the PRF over it with the suite's hash,
                    // which is why this must happen before Transcript is cleared below.
                    decryptedSecret = ActiveSecurityContext.HashTranscript(Transcript.ToArray());
                    ActiveSecurityContext.DerivedSecret = CipherSuite.ComputePrf(ActiveSecurityContext.Cipher.Suite.GetHashId(), ActiveSecurityContext.MasterSecret, ChainResultCodes.PrfLabel, decryptedSecret, ChainResultCodes.PrfContext);
                    decryptedSecret = null;
                }
                catch (Exception wrappedException)
                {
                    // Any failure while deriving the secret reaches the caller as a TlsException
                    // that wraps the original.
                    throw new TlsException(wrappedException);
                }

                // Ensures a credentials object exists, with empty ticket data, when none was
                // stored.
                if (SessionTicket == null) SessionTicket = new TlsCredentials(EmptyArrays.Bytes, EmptyArrays.Bytes);
            }

            LogInfo(logText);

            //delete the packet factory after the keys are derived
            Transcript = null;
            RecordVersion = 10;

            ActiveSecurityContext.IsRetry = false;

            // A resumed session without the extended master secret ends negotiation with an error
            // instead of success.
            if (ServerNameIndication.IsResumed)
            {
                if (!UseExtendedMasterSecret)
                {
                    await CompleteNegotiation(new TlsException(293, "TLS session is not resumed"));
                    return;
                }
            }

            // A renegotiation returns here without calling CompleteNegotiation, and the flag is
            // cleared for the next handshake.
            if (IsRenegotiating)
            {
                // this connection is renegotiated
                IsRenegotiating = false;
                LogInfo("Rehandshake done");
                return;
            }

            await CompleteNegotiation(null);
        }

        async Task CompleteHandshake()
        {
            LogInfo("ServerHelloDone message received");
            RecordVersion = 8;

            // Runs before anything is sent, so whatever it records is available to the sends that
            // follow.
            ProcessServerHelloDone();

            Exception caughtException = null;
            try
            {
                // The client certificate goes before the key exchange, and its proof of ownership
                // after it. Both are sent only when the server asked for a certificate.
                if (PendingContext.CertificateRequested)
                {
                    await SendCertificate();
                }

                await SendKeyExchange();

                if (PendingContext.CertificateRequested)
                {
                    await SendCertificateVerify();
                }

                await SendChangeCipher();

                // send verify packet and flush
                await SendFinishedMessage(PendingContext);
            }
            catch (Exception ex)
            {
                // Send failures are held back, so the peer's Finished is still read before the
                // error is raised.
                caughtException = ex;
            }

            // wait for peer finished and verify
            await ReceiveFinished();

            // Rethrows the held exception and keeps its original stack trace.
            if (caughtException != null) ExceptionDispatchInfo.Capture(caughtException).Throw();
        }

        async Task UnexpectedMessageHandler(string message)
        {
            // The alert is sent before the log entry and the throw, so this handler never returns
            // normally.
            await SendAlert(2, 10);
            LogInfo("Unexpected " + message + " message received from peer. Aborting.");
            throw new TlsException(276, message);
        }

        async Task ClientKeyExchangeSender(ByteBuffer message, int variant)
        {
            // Unless RecordVersion shows the expected stage (8 or 4), the message is routed
            // through SendChangeCipherSpec with its name.
            if (!(RecordVersion == 8 || RecordVersion == 4))
            {
                await SendChangeCipherSpec("ClientKeyExchange");
            }

            // Key-exchange IDs 1 and 2 go to the RSA handler and 11 through 15 to the ECDH
            // handler. Any other ID falls through to the DH handler.
            switch (PendingContext.Cipher.Suite.GetKeyExchange())
            {
                case 1:
                case 2:
                    ProcessRsaKeyExchange(message, variant);
                    break;
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                    ProcessEcdhKeyExchange(message);
                    break;
                default:
                    ProcessDhKeyExchange(message, variant);
                    break;
            }
        }

        async Task FinishedVerifier(ByteBuffer transcript, int handshakeCounter)
        {
            // Any pending completion, such as the client's own flight, is run before the peer's
            // Finished is checked.
            if (HasPendingCompletion) await CompleteHandshake();

            if (RecordVersion != 8)
            {
                await SendChangeCipherSpec("Finished");
            }

            // The next handshakeCounter bytes of the message are taken as the peer's verify data.
            byte[] theirVerifyData = transcript.ReadBytes(handshakeCounter);
            LogBytes("theirVerify", theirVerifyData);

            byte[] labelBytes = ActiveSecurityContext.GetFinishedLabel(false);
            LogBytes("label", labelBytes);
            // Our expected value is computed over the active context with the peer's label, chosen
            // by passing false.
            byte[] ourVerifyData = this.ComputeVerifyData(ActiveSecurityContext, labelBytes, false);
            LogBytes("ourVerify", ourVerifyData);

            // On a mismatch a fatal alert is sent, and nothing is stored in the verify-data
            // fields.
            if (TextHelper.BytesEqual(ourVerifyData, theirVerifyData) == false)
            {
                await SendAlert(2, 40);
                throw new TlsException(286, "Could not verify the Finished message received");
            }

            // The peer's verify data is kept on the side it belongs to. ServerHelloSender later
            // uses both values for the renegotiation extension.
            if (IsClientSide())
            {
                ServerVerifyData = theirVerifyData;
            }
            else
            {
                ClientVerifyData = theirVerifyData;
            }

            LogInfo("Finished message received and verified successfully");
        }
        #endregion
    }
}
