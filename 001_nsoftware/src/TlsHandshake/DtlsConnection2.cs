/*
 * Drives one side of a DTLS-style handshake and record layer on top of ExpectSession. Most
 * operations are thin starters that pack their arguments into a struct state machine and hand it
 * to an AsyncTaskMethodBuilder. The synchronous helpers build the initial handshake state, encrypt
 * records, and sign or verify key-exchange parameters. State is shared through instance fields:
 * securityContext holds the current protections, pendingSecurityContext holds the randoms used for
 * signing and verification, and handshakeBuffer accumulates the messages that ComputeFinished
 * hashes. LogLine and LogHexDump return early unless readyToSend is set, and both funnel their
 * text into WriteLog.
 */
using System;

namespace TlsHandshake {
    using System.Threading.Tasks;
    using System.Threading;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    internal partial class DtlsConnection2 : ExpectSession, IAsyncSender {
        /// <summary>
        /// Starts the handshake-completion machine, which needs nothing beyond the connection
        /// itself; the returned Task tracks that machine's completion.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(HandshakeCompletionStateMachine))]
        private Task CompleteHandshake() {
            // default(struct) gives all fields zero or null, so every value the machine reads must
            // be assigned before Start; the same sequence repeats in every starter below.
            HandshakeCompletionStateMachine stateMachine = default(HandshakeCompletionStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            // -1 is the builder convention for "not yet suspended"; the machine's MoveNext reads
            // it to choose its entry point.
            stateMachine.State = -1;
            // Start runs MoveNext synchronously on the caller's thread up to the first incomplete
            // await. It takes the struct by ref, so the fields assigned above are what gets boxed
            // when the machine suspends.
            stateMachine.Builder.Start(ref stateMachine);
            // Task is read only after Start, so callers observe the completion of the machine that
            // was just started.
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// Starts the certificate-message machine with the raw message bytes stored in Data.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CertificateMessageStateMachine))]
        private Task ProcessCertificate(byte[] data) {
            CertificateMessageStateMachine stateMachine = default(CertificateMessageStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Data = data;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// Starts the heartbeat machine, which uses lowercase field names, so the same steps set
        /// builder, owner, record and state.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(HeartbeatStateMachine))]
        private Task ProcessHeartbeat(TlsRecord record) {
            HeartbeatStateMachine stateMachine = default(HeartbeatStateMachine);
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.record = record;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }
        /// <summary>
        /// Passes text as SourceText and data as SourceData to the raw public key machine.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(RawPublicKeyChecker))]
        private Task CheckRawPublicKey(string text, string data) {
            RawPublicKeyChecker stateMachine = default(RawPublicKeyChecker);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.SourceText = text;
            stateMachine.SourceData = data;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// Starts the shutdown machine, which takes no arguments, like CompleteHandshake.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ShutdownStateMachine))]
        private Task Shutdown() {
            ShutdownStateMachine stateMachine = default(ShutdownStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// Returns a fresh Alert filled in by Decode; any exception from Decode reaches the caller
        /// unwrapped.
        /// </summary>
        private Alert DecodeAlert(byte[] data) {
            Alert alert = new Alert();
            alert.Decode(data);
            return alert;
        }
        /// <summary>
        /// Values 1 and 2 of messageSeq are tested separately; any other value, including 0, makes
        /// both methods return false.
        /// </summary>
        public bool IsFirstSequence() {
            return messageSeq == 1;
        }
        public bool IsSecondSequence() {
            return messageSeq == 2;
        }
        /// <summary>
        /// Builds the starting state for a new handshake and prefers resumable session material
        /// when it is available.
        /// </summary>
        private HandshakeState CreateHandshakeState() {
            HandshakeState state = new HandshakeState();
            state.Active = isActive;
            // Version is fixed to -259 whatever securityContext.Version holds.
            state.Version = -259;
            state.Certificate = clientCertificate;
            // Without a securityContext, SessionId, SessionData and MasterSecret keep whatever
            // values HandshakeState's constructor leaves.
            if (securityContext != null) {
                state.SessionId = securityContext.SessionId;
                state.SessionData = securityContext.SessionData;
                state.MasterSecret = securityContext.MasterSecret;
            }
            // A stored handshakeState overrides the context values only when all four checks pass.
            // For example, a valid ticket for a different server name is ignored, and the
            // securityContext values stand.
            if (handshakeState != null && handshakeState.IsValid() && allowSessionTickets && handshakeState.MatchesServerName(serverNameIndication)) {
                state.SessionId = handshakeState.GetSessionId();
                state.MasterSecret = handshakeState.GetMasterSecret();
            }
            ByteBuffer2 random = new ByteBuffer2();
            // The time field holds whole seconds: a clock reading of 5,999 ms becomes 5 by integer
            // division. It is followed by 28 random bytes.
            random.PutTime(Common.Clock.CurrentTimeMillis() / 1000L);
            random.PutRandom(28);
            // Only one of the two randoms is set: isActive picks the client side, otherwise the
            // server side.
            if (isActive) {
                state.ClientRandom = random.ToArray();
            } else {
                state.ServerRandom = random.ToArray();
            }
            return state;
        }
        /// <summary>
        /// Treats the whole array as payload (offset 0, count data.Length) under the current write
        /// protection and appends the ciphertext after whatever output already holds.
        /// </summary>
        private void AppendEncrypted(byte[] data, ByteBuffer2 output, long sequence, byte contentType) {
            byte[] encrypted = EncryptRecord(securityContext.WriteProtection, data, 0, data.Length, sequence, contentType);
            output.Append(encrypted);
        }
        private byte[] EncryptRecord(RecordProtection protection, byte[] data, int offset, int count, long sequence, byte contentType) {
            // The cipher receives a header (64-bit sequence, content-type byte, version short,
            // length) followed by the payload. The capacity 13 + count, for example 113 for a
            // 100-byte payload, sizes the buffer for that layout up front.
            ByteBuffer2 buffer = new ByteBuffer2(13 + count);
            buffer.PutLong(sequence);
            buffer.PutByte(contentType);
            // Version is read from securityContext even when a different protection is passed in.
            buffer.PutShort(securityContext.Version);
            buffer.PutLength(count);
            buffer.Put(data, offset, count);
            try {
                // Any exception from the cipher is wrapped in MailException, so callers deal with
                // one exception type.
                return protection.CipherState.Encrypt(buffer.ToArray());
            } catch (Exception ex) {
                throw new MailException(ex);
            }
        }
        /// <summary>
        /// Throws MailException in two ways: by wrapping any exception from concatenation or
        /// verification, or with code 276 when verification returns false.
        /// </summary>
        private void VerifyKeyExchangeSignature(byte[] parameters, byte[] signature, string algorithm, bool flag) {
            // verified starts true, but the try either assigns the real result or throws, so the
            // check below always sees VerifySignature's answer.
            bool verified = true;
            try {
                // The signed bytes are the client random, the server random, then the parameters.
                // SignKeyExchange uses the same order, so a signature made there verifies here.
                byte[] signedData = TlsConstants.Concat(pendingSecurityContext.ClientRandom, pendingSecurityContext.ServerRandom, parameters);
                verified = pendingSecurityContext.VerifySignature(signedData, signature, algorithm, flag);
            } catch (Exception ex) {
                throw new MailException(ex);
            }
            if (!verified) {
                throw new MailException(276, "Failed to verify key exchange signature");
            }
        }
        /// <summary>
        /// Produces Finished verify data from the state's master secret, a hash of every buffered
        /// handshake message, the label and the suite's PRF hash.
        /// </summary>
        private async Task<byte[]> ComputeFinished(HandshakeState state, byte[] label, bool client) {
            try {
                byte[] masterSecret = state.MasterSecret;
                // Takes a snapshot of handshakeBuffer; messages appended after this point are not
                // covered by the hash.
                byte[] handshakeMessages = handshakeBuffer.ToArray();
                // Only a placeholder line is logged, and the master secret bytes never reach the
                // log. Both log calls do nothing unless readyToSend is set.
                await LogLine("masterSecret (redacted)").ConfigureAwait(false);
                await LogHexDump("data for hsMessages", handshakeMessages).ConfigureAwait(false);
                var messageHash = state.HashMessages(handshakeMessages);
                CipherSuite suite = state.WriteProtection.CipherState;
                // WriteProtection may have no cipher yet, so the read side's suite supplies the
                // PRF hash instead. If both are null, GetPrfHash throws, and the catch below wraps
                // that exception.
                if (suite == null) {
                    suite = state.ReadProtection.CipherState;
                }
                // The verify data is computed by securityContext, while the master secret comes
                // from state.
                return securityContext.ComputeVerifyData(masterSecret, label, messageHash, suite.GetPrfHash());
            } catch (Exception ex) {
                throw new MailException(ex);
            }
        }
        /// <summary>
        /// Starts master-secret derivation with the premaster secret; this machine names its
        /// back-reference Handshake.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(DeriveMasterSecretStateMachine))]
        private Task DeriveMasterSecret(byte[] preMasterSecret) {
            DeriveMasterSecretStateMachine stateMachine = default(DeriveMasterSecretStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Handshake = this;
            stateMachine.PreMasterSecret = preMasterSecret;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// Concat runs outside the try, so its exceptions pass through unwrapped, while signing
        /// errors become MailException. The false argument is passed to Sign unchanged.
        /// </summary>
        private byte[] SignKeyExchange(byte[] parameters, string algorithm) {
            byte[] signedData = TlsConstants.Concat(pendingSecurityContext.ClientRandom, pendingSecurityContext.ServerRandom, parameters);
            try {
                return pendingSecurityContext.Sign(signedData, algorithm, false);
            } catch (Exception ex) {
                throw new MailException(ex);
            }
        }
        /// <summary>
        /// Starts unexpected-message handling; messageType goes into MessageType, and the
        /// back-reference is named Connection.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(UnexpectedMessageStateMachine))]
        private Task HandleUnexpectedMessage(string messageType) {
            UnexpectedMessageStateMachine stateMachine = default(UnexpectedMessageStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Connection = this;
            stateMachine.MessageType = messageType;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// Zeroes the array in place, so every holder of the same reference sees the zeros. A null
        /// argument throws when Length is read.
        /// </summary>
        private void ClearBytes(byte[] data) {
            for (int i = 0; i < data.Length; i++) {
                data[i] = 0;
            }
        }
        /// <summary>
        /// Stores the session through keyExchange; when keyExchange is null, the session is dropped
        /// without error.
        /// </summary>
        private void SaveSession(ChangeCipherSpecMessage session) {
            if (keyExchange != null) {
                keyExchange.Store(session);
            }
        }
        /// <summary>
        /// Returns null when no keyExchange is configured, so callers get the same result as when
        /// Find yields null.
        /// </summary>
        private ChangeCipherSpecMessage LookupSession(byte[] sessionId) {
            if (keyExchange != null) {
                return keyExchange.Find(sessionId);
            }
            return null;
        }
        /// <summary>
        /// Returns 32 bytes straight from CryptoProvider, with no time prefix, unlike the randoms
        /// built in CreateHandshakeState.
        /// </summary>
        private byte[] GenerateRandom() {
            return CryptoProvider.GenerateRandomBytes(32);
        }
        /// <summary>
        /// Starts the error-sending machine with errorCode and description.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendErrorStateMachine))]
        internal Task SendError(int errorCode, string description) {
            SendErrorStateMachine stateMachine = default(SendErrorStateMachine);
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.errorCode = errorCode;
            stateMachine.description = description;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }
        /// <summary>
        /// Starts the error-logging machine with the message text.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(LogErrorStateMachine))]
        internal Task LogError(string message) {
            LogErrorStateMachine stateMachine = default(LogErrorStateMachine);
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.message = message;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }
        /// <summary>
        /// Starts the message-logging machine with category and message.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(LogMessageStateMachine))]
        internal Task LogMessage(string category, string message) {
            LogMessageStateMachine stateMachine = default(LogMessageStateMachine);
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.category = category;
            stateMachine.message = message;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }
        /// <summary>
        /// Starts AlertSender with reason in Reason and detail in Detail.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(AlertSender))]
        internal Task NotifyAlert(string reason, string detail) {
            AlertSender stateMachine = default(AlertSender);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Reason = reason;
            stateMachine.Detail = detail;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// The text and level go into fields named host and port of SendFragmentStateMachine.
        /// LogLine and LogHexDump both call this method with level "Info".
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendFragmentStateMachine))]
        internal Task WriteLog(string text, string level) {
            SendFragmentStateMachine stateMachine = default(SendFragmentStateMachine);
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.host = text;
            stateMachine.port = level;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }
        /// <summary>
        /// Starts the record-sending machine with fragmentLength, host and protocol.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendRecordStateMachine2))]
        internal Task SendRecordTo(int fragmentLength, string host, string protocol) {
            SendRecordStateMachine2 stateMachine = default(SendRecordStateMachine2);
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.fragmentLength = fragmentLength;
            stateMachine.host = host;
            stateMachine.protocol = protocol;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }
        /// <summary>
        /// Does nothing until readyToSend is set; otherwise it prefixes the text with "==".
        /// </summary>
        internal async Task LogLine(string text) {
            if (!readyToSend) {
                return;
            }
            await WriteLog("==" + text, "Info").ConfigureAwait(false);
        }
        /// <summary>
        /// Each byte becomes two hex digits and a space. After every ExtensionAlpn bytes, the line
        /// ends with the printable characters of those bytes.
        /// </summary>
        internal async Task LogHexDump(string label, byte[] data) {
            if (!readyToSend) {
                return;
            }
            // For example, label "keys" with a 3-byte array gives the header "==keys==(3 bytes)"
            // followed by CRLF.
            string text = "==" + label + "==(" + data.Length.ToString() + " bytes)\r\n";
            string hexDigits = "0123456789ABCDEF";
            string printable = "";
            for (int i = 0; i < data.Length; i++) {
                // The high digit comes from the top four bits: for byte 0x4A, (0x4A & 255) >> 4 =
                // 4, giving '4'. The low digit indexes hexDigits with data[i] &
                // ExtensionHeartbeat.
                text = text + hexDigits[(data[i] & 255) >> 4].ToString() + hexDigits[data[i] & ExtensionHeartbeat].ToString() + " ";
                // Only bytes 32 through 126 appear as themselves: byte 65 shows 'A', while byte 10
                // shows '.'.
                if (data[i] < 32 || data[i] > 126) {
                    printable += ".";
                } else {
                    printable += ((char)data[i]).ToString();
                }
                // i + 1 is the number of bytes written so far, so the line break comes after the
                // last byte of each full line.
                if ((i + 1) % ExtensionAlpn == 0) {
                    text = text + "    " + printable + "\r\n";
                    printable = "";
                }
            }
            // A partial last line is padded with three spaces per missing byte, matching the "XX "
            // cell width, so its text column lines up with the full lines; two missing bytes add
            // six spaces. An empty array skips this and logs only the header.
            if (printable.Length > 0) {
                for (int j = 0; j < ExtensionAlpn - printable.Length; j++) {
                    text += "   ";
                }
                text = text + "    " + printable;
            }
            await WriteLog(text, "Info").ConfigureAwait(false);
        }
        /// <summary>
        /// Starts the pending-record machine with the raw record, the decrypted bytes and the
        /// outgoing flag.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PendingRecordStateMachine2))]
        internal Task ProcessPendingRecord(byte[] record, byte[] decrypted, bool outgoing) {
            PendingRecordStateMachine2 stateMachine = default(PendingRecordStateMachine2);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Record = record;
            stateMachine.Decrypted = decrypted;
            stateMachine.Outgoing = outgoing;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// Appends one line of the form "label clientRandomHex secretHex" to the file whose path is
        /// held in applicationProtocol.
        /// </summary>
        private void WriteKeyLog(string label, byte[] clientRandom, byte[] secret) {
            // Creating the file and closing it at once makes sure the path exists before it is
            // opened for append.
            if (!File.Exists(applicationProtocol)) {
                File.Create(applicationProtocol).Close();
            }
            // FileShare.ReadWrite lets other handles read or write the file while this line is
            // appended.
            FileStream stream = File.Open(applicationProtocol, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            byte[] line = StringUtil.EncodeLabel(label + " " + StringUtil.ToHex(clientRandom) + " " + StringUtil.ToHex(secret) + "\n");
            stream.Write(line, 0, line.Length);
            stream.Close();
        }
        /// <summary>
        /// Starts the verification machine, storing the certificate as Auth; the returned Task
        /// yields the machine's bool result.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(VerifyStateMachine))]
        private Task<bool> VerifyPeer(byte[] data, Certificate2 certificate, uint code, string message) {
            VerifyStateMachine stateMachine = default(VerifyStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
            stateMachine.Handshake = this;
            stateMachine.Data = data;
            stateMachine.Auth = certificate;
            stateMachine.Code = code;
            stateMachine.Message = message;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// SendCommand and SendReply take the same arguments but drive different machines:
        /// ReportAlertStateMachine here, SendAlertStateMachine below.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ReportAlertStateMachine))]
        public Task SendCommand(int level, string description, CancellationToken cancellationToken) {
            ReportAlertStateMachine stateMachine = default(ReportAlertStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Level = level;
            stateMachine.Description = description;
            stateMachine.CancelToken = cancellationToken;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendAlertStateMachine))]
        public Task SendReply(int level, string description, CancellationToken cancellationToken) {
            SendAlertStateMachine stateMachine = default(SendAlertStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.Level = level;
            stateMachine.Description = description;
            stateMachine.CancelToken = cancellationToken;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// SendData and SendRaw both take bytes and a token but start WriteBytesStateMachine and
        /// SendDataStateMachine respectively.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(WriteBytesStateMachine))]
        public Task SendData(byte[] data, CancellationToken cancellationToken) {
            WriteBytesStateMachine stateMachine = default(WriteBytesStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Handshake = this;
            stateMachine.Data = data;
            stateMachine.CancelToken = cancellationToken;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendDataStateMachine))]
        public Task SendRaw(byte[] data, CancellationToken cancellationToken) {
            SendDataStateMachine stateMachine = default(SendDataStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Handshake = this;
            stateMachine.Data = data;
            stateMachine.CancelToken = cancellationToken;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// Starts FlushStateMachine with only the cancellation token.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(FlushStateMachine))]
        public Task Disconnect(CancellationToken cancellationToken) {
            FlushStateMachine stateMachine = default(FlushStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.CancelToken = cancellationToken;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// Forwards all six arguments into ProcessStateMachine. The flags array is stored as a
        /// reference, so changes made by either side are visible to the other.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ProcessStateMachine))]
        public Task SendMessage(byte[] data, string label, string secret, string context, bool[] flags, CancellationToken cancellationToken) {
            ProcessStateMachine stateMachine = default(ProcessStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Handshake = this;
            stateMachine.Data = data;
            stateMachine.Label = label;
            stateMachine.Secret = secret;
            stateMachine.Context = context;
            stateMachine.Flags = flags;
            stateMachine.CancelToken = cancellationToken;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// Starts the status-sending machine with code, name and value.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendStateMachine))]
        public Task SendStatus(int code, string name, string value, CancellationToken cancellationToken) {
            SendStateMachine stateMachine = default(SendStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Handshake = this;
            stateMachine.Code = code;
            stateMachine.Name = name;
            stateMachine.Value = value;
            stateMachine.CancelToken = cancellationToken;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        /// <summary>
        /// Starts the string-sending machine with the text and token.
        /// </summary>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendStringStateMachine))]
        public Task SendText(string text, CancellationToken cancellationToken) {
            SendStringStateMachine stateMachine = default(SendStringStateMachine);
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Handshake = this;
            stateMachine.Text = text;
            stateMachine.CancelToken = cancellationToken;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }
        [StructLayout(LayoutKind.Auto)]
        private partial struct DecodeRecordStateMachine : IAsyncStateMachine {
            /// <summary>
            /// Holds the resume position; by the builder convention used in every starter above, -1
            /// means running or not yet started.
            /// </summary>
            public int State;
            /// <summary>
            /// Its Task carries the decoded TlsRecord as the result.
            /// </summary>
            public AsyncTaskMethodBuilder<TlsRecord> Builder;
            public TlsRecord Input;
            public DtlsConnection2 Owner;
            /// <summary>
            /// These private fields keep working values alive across awaits: the output record,
            /// additional-data buffer, ciphertext, tag and plaintext.
            /// </summary>
            private TlsRecord output;
            private ByteBuffer2 additionalData;
            private byte[] ciphertext;
            private byte[] tag;
            /// <summary>
            /// Holds the awaiter while the machine is suspended, so the awaited result can be
            /// fetched when MoveNext resumes.
            /// </summary>
            private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;
            private object caughtException;
            private int failureFlag;
            private byte[] plaintext;
        }
    }
} // TlsHandshake
