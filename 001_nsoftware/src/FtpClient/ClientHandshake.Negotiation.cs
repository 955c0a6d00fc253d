/*
 * Formats TLS diagnostics, validates configured signature-algorithm and group lists, and drives
 * record-level handshake processing for the client handshake class. The debug helpers build text
 * and pass it to FireStatus, but only when DebugEnabled or RecordLogEnabled is set. Version
 * negotiation tests the enabled-version predicates and sends an alert before throwing when none
 * match. Incoming bytes flow from ReceiveDataAsync into ProcessRecordAsync. ReceiveDataAsync first
 * joins them with pendingInput under stateLock, and ProcessRecordAsync decrypts them when a
 * context is encrypting, then dispatches on the content type. SendDataAsync runs
 * ProcessHandshakeAsync repeatedly before sending.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using FtpLogging;

namespace FtpClient {
    internal partial class ClientHandshake : ISocketClient
    {
        #region Debugging

        /// <summary>
        /// Maps a numeric protocol version to a label that starts with "Selected TLS Version: ". A
        /// value outside the four fixed cases is masked to its low 16 bits and tested with
        /// VersionPolicy.IsTls13Version; if that fails, it is shown as Unknown with the number. For
        /// example, 771 gives "Selected TLS Version: TLS1.2".
        /// </summary>
        internal static String VersionName(int version)
        {
            TextBuilder text = new TextBuilder();
            text.Append("Selected TLS Version: ");
            switch (version)
            {
                case 771: text.Append("TLS1.2"); break;
                case 770: text.Append("TLS1.1"); break;
                case 769: text.Append("TLS1.0"); break;
                case 768: text.Append("SSL3.0"); break;
                default:
                {
                    if (VersionPolicy.IsTls13Version((short)(version & 0xFFFF)))
                        text.Append("TLS1.3");
                    else
                        text.Append("Unknown (" + version.ToString() + ")");
                    break;
                }
            }
            return text.ToText();
        }

        /// <summary>
        /// Lists the enabled versions from newest to oldest by probing five mask predicates, each
        /// mapped to one label. If none is set, only the prefix is returned. Every label except the
        /// last keeps a trailing space.
        /// </summary>
        internal String EnabledVersionsText()
        {
            TextBuilder text = new TextBuilder();
            text.Append("Enabling TLS versions: ");
            if (HasProtocolMask())
                text.Append("TLS1.3 ");
            if (HasSignatureMask())
                text.Append("TLS1.2 ");
            if (HasKeyExchangeMask())
                text.Append("TLS1.1 ");
            if (HasCipherModeMask())
                text.Append("TLS1.0 ");
            if (HasHashAlgorithmMask())
                text.Append("SSL3.0");
            return text.ToText();
        }

        internal void LogMessage(String message)
        {
            // Returns without firing when debugging is off; the "==" prefix marks the text as a
            // debug line.
            if (!DebugEnabled) return;
            FireStatus("==" + message);
        }

        /// <summary>
        /// Builds a hex dump: a header with the title and byte count, then rows of 16 bytes as
        /// two-digit uppercase hex followed by their character column. For example, 20 bytes give
        /// one full row, then a row of 4 bytes padded with 12 blank three-character cells so its
        /// character column lines up.
        /// </summary>
        internal void LogHexDump(String title, byte[] data)
        {
            if (!DebugEnabled) return;
            String dump = "==" + title + "==(" + data.Length.ToString() + " bytes)\r\n",
                hexDigits = "0123456789ABCDEF", ascii = "";

            for (int i = 0; i < data.Length; i++)
            {
                // Takes the high nibble, then the low nibble, so 0x4F becomes "4F ".
                dump = dump + hexDigits[(data[i] & 0xff) >> 4].ToString()
                        + hexDigits[data[i] & 15].ToString() + " ";
                // A byte below AsciiPrintableStart or above 126 is shown as a dot, so the column
                // keeps one character per byte.
                if (data[i] < AsciiPrintableStart || data[i] > 126) ascii = ascii + '.';
                else ascii = ascii + (char)data[i];

                // Every 16th byte closes the row with its character column and resets the column.
                if (((i + 1) % 16) == 0)
                {
                    dump = dump + "    " + ascii + "\r\n";
                    ascii = "";
                }
            }
            if (ascii.Length > 0)
            {
                // Pads the missing hex cells of a short final row, three characters each, so the
                // character column aligns with the full rows.
                for (int pad = 0; pad < 16 - ascii.Length; pad++)
                {
                    dump = dump + "   ";
                }
                dump = dump + "    " + ascii;
            }
            FireStatus(dump);
        }

        /// <summary>
        /// Describes a plaintext record for the record log from its first byte, the content type.
        /// For handshake records it also uses the byte at offset 5, right after the five-byte
        /// record header. It then appends hex of the ciphertext, when given, and of the plaintext.
        /// The size in the header line is raw's length when that is nonzero, otherwise the
        /// plaintext length.
        /// </summary>
        internal void LogRecord(
             ByteBuffer2 record, ByteBuffer2 encrypted, bool outgoing
        )
        {
            if (!RecordLogEnabled) return;

            // With no ciphertext, raw falls back to Defaults.Standard, so its length can still be
            // tested below.
            byte[] plain = record.ToArray(), raw = encrypted != null ? encrypted.ToArray() : Defaults.Standard;
            BodyBuilder output = new BodyBuilder(), description = new BodyBuilder();

            // Bytes 0 and 5 are read without a length check, so the record must hold at least one
            // byte, and six for handshake records.
            int contentType = plain[0];
            if (contentType == 22)
            {
                int handshakeType = plain[5];
                switch ((byte)handshakeType)
                {
                    case 1: description.Append("Handshake Protocol: Client Hello"); break;
                    case 2: description.Append("Handshake Protocol: Server Hello"); break;
                    case 11: description.Append("Handshake Protocol: Certificate"); break;
                    case 12: description.Append("Handshake Protocol: Server Key Exchange"); break;
                    case 13: description.Append("Handshake Protocol: Certificate Request"); break;
                    case 15: description.Append("Handshake Protocol: Certificate Verify"); break;
                    case 14: description.Append("Handshake Protocol: Server Hello Done"); break;
                    case 16: description.Append("Handshake Protocol: Client Key Exchange"); break;
                    case 20: description.Append("Handshake Protocol: Finished"); break;
                    case 0: description.Append("Handshake Protocol: Hello Request"); break;
                    case 4: description.Append("Handshake Protocol: New Session Ticket"); break;
                    case 8: description.Append("Handshake Protocol: Encrypted Extensions"); break;
                    case 5: description.Append("Handshake Protocol: End of Early Data"); break;
                    default: description.AppendFormat("Handshake Protocol: Unknown (%d)", handshakeType); break;
                }
            }
            else if (contentType == ChangeCipherSpecType)
                description.Append("ChangeCipherSpecProtocol: ChangeCipherSpec");
            else if (contentType == 21)
                description.Append("Alert");
            else if (contentType == 23)
                description.Append("Application Data Protocol: Application Data");
            else description.AppendFormat("Unknown SSL Content Type (%d)", contentType);

            output.AppendFormat("[TLS] %s %s (%d bytes)\r\n",
                outgoing ? "Outgoing" : "Incoming",
                description.ToText(), raw.Length != 0 ? raw.Length : plain.Length);
            // The ciphertext and a separator giving the decrypted length are written only when an
            // encrypted copy was captured.
            if (encrypted != null)
            {
                output.AppendHex(raw);
                output.AppendFormatLine("\r\n-----Decrypted (%d bytes)-----\r\n", plain.Length);
            }
            output.AppendHex(plain);
            FireStatus(output.ToText());
        }

        #endregion

        #region Cipher suite groups

        /// <summary>
        /// True only for the five group codes named in the inline IANA notes; the last one is
        /// compared through the FlagRenegotiate constant.
        /// </summary>
        public static bool IsNamedGroup(int group)
        {
            return group == 23 ||   // secp256r1 (aka NIST P-256). IANA code 23
                   group == 24 ||	  // secp384r1 (aka NIST P-384). IANA code 24
                   group == 25 ||	  // secp521r1 (aka NIST P-521). IANA code 25
                   group == 29   ||	  // x25519. IANA code 29
                   group == FlagRenegotiate;	  // x448. IANA code 30
        }

        /// <summary>
        /// Accepts exactly three signature scheme codes, 512 through 514; any other value returns
        /// false.
        /// </summary>
        public static bool IsSignatureSchemeCode(int code)
        {
            return code == 512 ||
                   code == 513 ||
                   code == 514;
        }

        /// <summary>
        /// Accepts exactly the three hybrid group codes 4587, 4588 and 4589.
        /// </summary>
        public static bool IsHybridGroup(int group)
        {
            return group == 4588 ||
                   group == 4587 ||
                   group == 4589;
        }

        /// <summary>
        /// Validates a comma-separated list of hash-signature pairs and returns the trimmed input,
        /// not a rebuilt list; null or blank input gives an empty string. Each item must split on
        /// "-" into exactly two parts whose trimmed, lower-cased values belong to the allowed sets.
        /// So "SHA256-RSA" passes, while "sha256" or "sha256-rsa-x" throws OAuthException with code
        /// 202.
        /// </summary>
        public static String NormalizeTls12SignatureAlgorithms(String value)
        {
            if (value == null)
                return "";

            // Trim whitespace from the ends of the value
            value = value.Trim();
            if (value.Length == 0)
                return "";

            // Split and verify each element of the list
            String[] items = StringUtil.Split(value, ",", true, false);
            for (int i = 0; i < items.Length; i++)
            {
                String[] parts = StringUtil.Split(items[i], "-", true, false);
                if (parts.Length == 2)
                {
                    // The invariant culture keeps lower-casing independent of the current locale,
                    // so the comparisons below match the same way everywhere.
                    String hash = parts[0].Trim().ToLower(CultureInfo.InvariantCulture),
                        signature = parts[1].Trim().ToLower(CultureInfo.InvariantCulture);
                    if (!(hash.Equals("none") || hash.Equals("md5") || hash.Equals("sha1") || hash.Equals("sha224") ||
                        hash.Equals("sha256") || hash.Equals("sha384") || hash.Equals("sha512") || hash.Equals("all")) ||
                        !(signature.Equals("anonymous") || signature.Equals("rsa") || signature.Equals("dsa") || signature.Equals("ecdsa") ||
                        signature.Equals("all")))
                        throw new OAuthException(202, "Invalid TLS12SignatureAlgorithms value '" + items[i] + "'.");
                }
                else
                    throw new OAuthException(202, "Invalid TLS12SignatureAlgorithms value '" + items[i] + "'.");
            }

            return value;
        }

        /// <summary>
        /// Checks each comma-separated item with DefaultSignatureSchemes.Contains and returns the
        /// trimmed input unchanged. Null or blank input gives an empty string, and the first
        /// rejected item throws OAuthException 202 naming that item.
        /// </summary>
        public static String NormalizeTls13SignatureAlgorithms(String value)
        {
            if (value == null)
                return "";

            // Trim whitespace from the ends of the value
            value = value.Trim();
            if (value.Length == 0)
                return "";

            // Split and verify each element of the list
            String[] items = StringUtil.Split(value, ",", true, false);
            for (int i = 0; i < items.Length; i++)
            {
                if (!DefaultSignatureSchemes.Contains(items[i]))
                    throw new OAuthException(202, "Invalid TLS13SignatureAlgorithms value '" + items[i] + "'.");
            }

            return value;
        }

        /// <summary>
        /// Validates a comma-separated group list against DefaultNamedGroups when extended is true,
        /// otherwise against DefaultCurvesLegacy, and returns the trimmed input. Null or blank
        /// input gives an empty string, and the first item not found throws OAuthException 202.
        /// </summary>
        public static String NormalizeSupportedGroups(String value, bool extended)
        {
            if (value == null)
                return "";

            // Trim whitespace from the ends of the value
            value = value.Trim();
            if (value.Length == 0)
                return "";

            // Split and verify each element of the list
            String[] items = StringUtil.Split(value, ",", true, false);
            String allowed = extended ? DefaultNamedGroups : DefaultCurvesLegacy;
            for (int i = 0; i < items.Length; i++)
            {
                // allowed is a single string, so this is a substring test against it rather than a
                // lookup in a list.
                if (!allowed.Contains(items[i]))
                    throw new OAuthException(202, "Invalid TLSSupportedGroups value '" + items[i] + "'.");
            }

            return value;
        }
        #endregion

        #region Handshake Protocol

        public static int[] ScratchInts = new int[1];

        /// <summary>
        /// Returns the highest enabled version not above the client's, testing from the top down.
        /// For example, a client at 771 with only the key-exchange mask set gets 770. A version
        /// below MaskKeyExchange throws at once without an alert. When nothing matches, an alert is
        /// sent before the exception, so the peer is told of the failure.
        /// </summary>
        private async Task<short> NegotiateVersionAsync(short clientVersion)
        {
            if (clientVersion < MaskKeyExchange)
                throw new OAuthException(ErrorCodeHandshake, "SSL 2.0 not supported");
            // Either of these two masks allows 771; this path never returns a value above 771.
            if ((HasSignatureMask() || HasProtocolMask()) && clientVersion >= 771)
                return 771;
            if (HasKeyExchangeMask() && clientVersion >= 770)
                return 770;
            if (HasCipherModeMask() && clientVersion >= 769)
                return 769;
            if (HasHashAlgorithmMask() && clientVersion >= MaskKeyExchange)
                return MaskKeyExchange;

            await SendAlertAsync(2, 40);
            throw new OAuthException(ErrorCodeInvalidPacket, "Client wants " + GetVersionName(clientVersion) + " protocol, but the lowest enabled protocol is " + GetVersionName(GetMinSupportedVersion()));
        }

        /// <summary>
        /// Walks the client's supported-versions list in the client's order and returns the first
        /// enabled entry, so the client's preference decides. 772 is eligible only when
        /// handshakeOnly is false and the protocol mask is set. Each rejected version is added to
        /// offered, so the failure message lists every version the client sent.
        /// </summary>
        private async Task<short> NegotiateSslVersionAsync(ClientHelloMessage hello, bool handshakeOnly)
        {
            if (hello.Version < MaskKeyExchange)
                throw new OAuthException(ErrorCodeHandshake, "SSL 2.0 not supported");
            int[] versions = hello.GetSupportedVersions();
            String offered = "";
            for (int i = 0; i < versions.Length; i++)
            {
                int version = versions[i];
                if (!handshakeOnly && version == 772 && HasProtocolMask() ||
                    version == 771 && HasSignatureMask() ||
                    version == 770 && HasKeyExchangeMask() ||
                    version == 769 && HasCipherModeMask() ||
                    version == MaskKeyExchange && HasHashAlgorithmMask())
                {
                    return (short)version;
                }
                if (offered.Length > 0) offered += ",";
                offered += GetVersionName((short)version);
            }
            await SendAlertAsync(2, 40);
            throw new OAuthException(ErrorCodeInvalidPacket, "Negotiate SSL version failed: client wants " + offered);
        }

        /// <summary>
        /// Prepends any bytes held in pendingInput to the new data under stateLock. It then
        /// processes the combined buffer after the lock is released, because a Monitor cannot be
        /// held across an await. Empty input returns without touching any state.
        /// </summary>
        private async Task ReceiveDataAsync(byte[] data, int offset, int length)
        {
            if (length == 0)
                return;

            ByteBuffer2 record;
            object sync = stateLock;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(sync, ref lockTaken);
                int pendingLength = pendingInput != null ? pendingInput.Length : 0;
                record = new ByteBuffer2(pendingLength + length);
                if (pendingLength > 0) record.AppendBytes(pendingInput);
                record.AppendRange(data, offset, length);
            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit(sync);
            }

            Exception failure = null;
            try
            {
                await ProcessRecordAsync(record);
            }
            catch (Exception ex)
            {
                failure = ex;
            }
            // Any failure is first passed to HandleExceptionAsync, then rethrown as an
            // OAuthException, wrapping any other exception type.
            if (failure != null)
            {
                await HandleExceptionAsync(failure);
                if (failure is OAuthException)
                    throw (OAuthException)failure;
                throw new OAuthException(failure);
            }
            // Once processing leaves the state at ChangeCipherSpecType and a sink exists, the sink
            // is marked closed.
            if (connectionState == ChangeCipherSpecType && exceptionSink != null)
                exceptionSink.SetClosed(true);
        }

        /// <summary>
        /// When the state equals ChangeCipherSpecType and a sink exists, the data bypasses record
        /// framing and goes to the sink. Send failures are handled, then rethrown as
        /// OAuthException.
        /// </summary>
        private async Task SendDataAsync(
            byte[] buffer, int offset, int length, int count
        )
        {
            if (connectionState == ChangeCipherSpecType && exceptionSink != null)
            {
                await exceptionSink.ForwardAsync(buffer, offset, length, count, length);
                return;
            }
            // On the client side, handshake steps keep running while IsConnected2 reports true, so
            // the record is sent only after this loop ends.
            while (IsConnected2() && !isServer)
                await ProcessHandshakeAsync();

            try
            {
                await SendRecordAsync(buffer, offset, length, count);
            }
            catch (Exception ex)
            {
                await HandleExceptionAsync(ex);
                if (ex is OAuthException)
                    throw;
                throw new OAuthException(ex);
            }
        }

        /// <summary>
        /// Turns one received buffer into a parsed record and dispatches it on its content type. A
        /// buffer is decrypted when a context is encrypting, except during session resumption, when
        /// only type 23 records are decrypted. The five-byte header is then read: type, a skipped
        /// 16-bit field and a 16-bit length.
        /// </summary>
        private async Task ProcessRecordAsync(ByteBuffer2 record)
        {
            ByteBuffer2 packet = record;
            ByteBuffer2 encrypted = new ByteBuffer2();
            // In this state the raw bytes skip record parsing and go straight to ReadBytesAsync.
            if (connectionState == ChangeCipherSpecType)
            {
                await ReadBytesAsync(packet.GetBuffer(), 0, packet.GetLength());
                return;
            }

            byte contentType = packet.PeekByte(0);
            if (context != null && context.IsEncrypting() && (!resumingSession || contentType == 23))
            {
                // The ciphertext copy is kept only for the record log.
                if (RecordLogEnabled)
                    encrypted.AppendBytes(record.ToArray());
                packet = await ReadRecordAsync(packet);
            }
            if (context == null)
            {
                if (currentContext == null)
                    GetMaxSupportedVersion();
                else
                    _ = currentContext.CipherSuite;
            }
            else
                _ = context.CipherSuite;
            int length = 0;
            // Bytes held in writeBuffer are joined with the body of this record and handled as
            // handshake data. Clearing writeBuffer afterwards makes it apply to one record only.
            if (writeBuffer != null)
            {
                // Skipping the five header bytes leaves only body bytes in the combined buffer, so
                // length is the whole combined size.
                byte[] combined = TlsConstants.Combine(writeBuffer, packet.GetBytesFrom(5));
                packet = new ByteBuffer2(combined);
                contentType = 22;
                length = combined.Length;
                writeBuffer = null;
            }
            else
            {
                // Reads the header in order: content type, a 16-bit field that is not kept, then
                // the 16-bit body length.
                contentType = packet.ReadByte();
                packet.ReadUInt16();
                length = packet.ReadUInt16();
            }
            if (RecordLogEnabled)
                LogRecord(packet, encrypted.GetLength() > 0 ? encrypted : null, false);
            switch (contentType)
            {
                case 22:
                    await WriteRecordAsync(packet, length);
                    break;
                case 21:
                    await ProcessChangeCipherAsync(packet);
                    break;
                case 20:
                    // During session resumption a type 20 record is ignored here, and the read
                    // context stays unchanged.
                    if (resumingSession)
                        break;
                    // On the server side, if no server name has been recorded yet, one is set
                    // before the read context switches.
                    if (!isClientSide && currentContext.ServerName == null)
                        await SetServerNameAsync("ChangeCipherSpec");
                    SwitchReadContext();
                    break;
                case 23:
                    await ProcessFragmentAsync(packet, length);
                    break;
                default:
                    // An unrecognised type is passed to ProcessCertificateRequestAsync only in
                    // state 2, using the record as received, before decryption. In every other
                    // state it is rejected.
                    if (connectionState == 2)
                        await ProcessCertificateRequestAsync(record);
                    else
                        throw new OAuthException(ErrorCodeHandshake, "SSL data packet with unknown Content Type");
                    break;
            }
        }
        #endregion
    }
}
