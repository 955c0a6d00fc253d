/*
 * Builds and reads the byte layouts of records and handshake messages, and sends records and
 * checks peer certificates for a connection class. TlsRecord, HandshakeMessage,
 * HelloVerifyRequest, HelloMessage and CertificateMessage2 each write their public fields through
 * a ByteBuffer2 in Serialize. The last four also read them back through Deserialize or Parse.
 * HelloMessage keeps its extensions as alternating type and value entries in one StringList and
 * converts each type to and from a text value. DtlsConnection2 serializes records, encodes them
 * when required, and packs them into send buffers bounded by recordBufferSize. It also runs peer
 * certificate chains through CertificateHelper before a final acceptance call.
 */
using System;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
    /// <summary>
    /// A record made of header fields and a payload. Version defaults to 65277, the only version
    /// HelloMessage.Parse accepts.
    /// </summary>
    internal class TlsRecord {
        // Fields


        public int  ContentType   = 0;
        public int  Version   = 65277; 
        public int  Epoch    = 0;
        public long SequenceNumber    = 0;
        public int  Flags   = 0;
        public byte[] Fragment;

        public TlsRecord() {
        }

        /// <summary>
        /// Leaves Version at its default of 65277. The fragment passes through StringUtil._cQH
        /// before it is stored.
        /// </summary>
        public TlsRecord(int contentType, int epoch, long sequenceNumber, byte[] fragment) {
            this.ContentType  = contentType;
            this.Epoch   = epoch;
            this.SequenceNumber   = sequenceNumber;
            this.Fragment = StringUtil._cQH(fragment);
        }

        /// <summary>
        /// Builds a record from another one and carries over its Version as well as its epoch and
        /// sequence number.
        /// </summary>
        public TlsRecord(TlsRecord other) {
            this.ContentType  = other.ContentType;
            this.Version  = other.Version; 
            this.Epoch   = other.Epoch;
            this.SequenceNumber   = other.SequenceNumber;
            this.Fragment = StringUtil._cQH(other.Fragment);
        }

        /// <summary>
        /// Writes content type, version, epoch, sequence number, fragment length and then the
        /// fragment bytes. The length comes from Fragment, so Fragment must be non-null.
        /// SendRecordsAsync sends this layout as it is when a record needs no encoding.
        /// </summary>
        public byte[] Serialize() {
            var buffer = new ByteBuffer2();
            buffer._1Ed(this.ContentType);
            buffer._AeF(this.Version);
            buffer._AeF(this.Epoch);
            buffer._44I(this.SequenceNumber);
            buffer._AeF(this.Fragment.Length);
            buffer._IhC(this.Fragment);

            return buffer._9RC();
        }
    }

    /// <summary>
    /// Carries only a cookie. Serialize writes the fixed version 65277, then the cookie length,
    /// then the cookie.
    /// </summary>
    internal class HelloVerifyRequest {
        public byte[] Cookie = LicenseChecker.Empty;

        public byte[] Serialize() {
            var buffer = new ByteBuffer2();
            buffer._AeF(65277);
            buffer._1Ed(this.Cookie.Length);
            buffer._IhC(this.Cookie);

            return buffer._9RC();
        }


        /// <summary>
        /// Reads past the version field with _RgJ without checking it, then reads a length with
        /// _XmD and that many cookie bytes.
        /// </summary>
        public void Deserialize(byte[] data) {
            var reader = new ByteBuffer2(data);
            reader._RgJ();
            this.Cookie = reader._dLf(reader._XmD());
        }
    }

    /// <summary>
    /// Handshake header with fragment fields: Length is the full message length, while
    /// FragmentOffset and FragmentLength describe the slice held in Body.
    /// </summary>
    internal class HandshakeMessage {
        public int  MsgType = 0;
        public int  Length = 0;
        public int  MessageSeq = 0;
        public int  FragmentOffset = 0;
        public int  FragmentLength = 0;
        public byte[] Body;

        public HandshakeMessage() {        
        }

        public HandshakeMessage(int msgType, int length, int messageSeq, int fragmentOffset, int fragmentLength, byte[] body) {
            this.MsgType = msgType;
            this.Length = length;
            this.MessageSeq = messageSeq;
            this.FragmentOffset = fragmentOffset;
            this.FragmentLength = fragmentLength;
            this.Body = body;
        }

        /// <summary>
        /// Length and both fragment fields are written with _s1h and MessageSeq with _AeF, which
        /// mirrors the _wxA and _RgJ reads in Deserialize. Body is written as given.
        /// </summary>
        public byte[] Serialize() {
            var buffer = new ByteBuffer2();
            buffer._1Ed(this.MsgType);
            buffer._s1h(this.Length);
            buffer._AeF(this.MessageSeq);
            buffer._s1h(this.FragmentOffset);
            buffer._s1h(this.FragmentLength);
            buffer._IhC(this.Body);
            
            return buffer._9RC();
        }

        /// <summary>
        /// Reads exactly FragmentLength body bytes after the header, so any bytes past that in data
        /// are ignored.
        /// </summary>
        public void Deserialize(byte[] data) {
            var reader = new ByteBuffer2(data);
            this.MsgType = reader._XmD();
            this.Length = reader._wxA();
            this.MessageSeq = reader._RgJ();
            this.FragmentOffset = reader._wxA();
            this.FragmentLength = reader._wxA();
            this.Body = reader._dLf(this.FragmentLength);
        }
    }

    /// <summary>
    /// A hello message for both sides. IsClient decides whether a cookie, a cipher suite list and a
    /// compression list are present, or a single suite and method.
    /// </summary>
    internal class HelloMessage {
        public int  Version  = 0;  
        public byte[] Random = LicenseChecker.Empty;
        public byte[] SessionId = LicenseChecker.Empty;
        public byte[] Cookie = LicenseChecker.Empty;
        public int[]  CipherSuites = new int[0];
        public byte CompressionMethod = 0;
        /// <summary>
        /// Holds pairs: each even index is a type, read with _WEA, and the next index is its value
        /// as text, read with _XwH.
        /// </summary>
        public StringList Extensions = new StringList();

        public bool IsClient = true;
        internal HelloMessage(bool isClient) { this.IsClient = isClient; }
        
        /// <summary>
        /// Steps over the pairs two at a time and returns the first matching value. A missing type
        /// returns an empty string, the same as an extension whose value is empty.
        /// </summary>
        public string GetExtension(int type) {
            for (int i = 0; i < this.Extensions._4F(); i = i + 2) {
                if (this.Extensions._WEA(i) == type) {
                    return this.Extensions._XwH(i + 1);
                }
            }

            return "";
        }

        /// <summary>
        /// Appends a pair without checking for the same type. With duplicates, GetExtension returns
        /// the first one and Serialize writes both.
        /// </summary>
        public void SetExtension(int type, string value) {
            this.Extensions._oc(type);
            this.Extensions._QGg(value);
        }

        /// <summary>
        /// Writes version, random and session ID, then the side-specific fields, then the extension
        /// block behind its total length. A null or empty session ID or cookie is written as a
        /// length of zero.
        /// </summary>
        public byte[] Serialize() {
            var writer = new ByteBuffer2();
            writer._AeF((int) this.Version);
            writer._IhC(this.Random);
            
            if (this.SessionId != null && this.SessionId.Length != 0) {
                writer._1Ed(this.SessionId.Length);
                writer._IhC(this.SessionId);
            } else {
                writer._1Ed(0);
            }

            if (this.IsClient) {
                if (this.Cookie != null && this.Cookie.Length != 0) {
                    writer._1Ed(this.Cookie.Length);
                    writer._IhC(this.Cookie);
                } else {
                    writer._1Ed(0);
                }

                // The list length counts bytes, two per suite. For example, three suites write 6
                // followed by the three values.
                writer._AeF(this.CipherSuites.Length * 2);

                for (int i = 0; i < this.CipherSuites.Length; i++) {
                    writer._AeF((int) this.CipherSuites[i]);
                }

                // The client side always offers exactly one compression method.
                writer._1Ed(1);
                writer._UMc((byte) this.CompressionMethod);
            } else {
                // The server side writes only the first cipher suite, so CipherSuites must hold at
                // least one entry.
                writer._AeF(this.CipherSuites[0]);
                writer._UMc(this.CompressionMethod);
            }

            var extensions = new ByteBuffer2();
            for (int i = 0; i < this.Extensions._4F(); i = i + 2) {
                int type = this.Extensions._WEA(i);
                string value = this.Extensions._XwH(i + 1);

                // Known types go to an encoder that writes its own type and length header. For any
                // other type, the value text goes through StringUtil._58C right after the type
                // with no added length. Parse stores such values starting at their length field.
                switch (type) {
                case  0: extensions._IhC(this.EncodeServerName(value));
                    break;
                case 10: extensions._IhC(this.EncodeSupportedGroups(value));
                    break;
                case 11: extensions._IhC(this.EncodePointFormats(value));
                    break;
                case 13: extensions._IhC(this.EncodeSignatureAlgorithms(value));
                    break;
                case 16: extensions._IhC(this.EncodeAlpn(value));
                    break;
                case 65281: extensions._IhC(this.EncodeExtension(65281, StringUtil._58C(value), 1));
                    break;
                case 15: extensions._IhC(this.EncodeHeartbeat(value));
                    break;
                // Types 19 and 20 share one encoder, which receives the type as a parameter.
                case 19:
                case 20: extensions._IhC(this.EncodeCertificateType(type, value));
                    break;
                default:
                    extensions._AeF(type);
                    extensions._IhC(StringUtil._58C(value));
                    break;
                }
            }

            // The block length is written even when it is zero, but the block itself only when it
            // has bytes.
            writer._AeF(extensions._8yC());
            
            if (extensions._8yC() > 0) {
                writer._IhC(extensions._9RC());
            }

            return writer._9RC();
        }

        /// <summary>
        /// Reads fields in the order Serialize writes them and throws error 276 unless the low 16
        /// bits of the version are 65277. Extensions are appended to the existing list, so a reused
        /// instance keeps its earlier entries.
        /// </summary>
        public void Parse(ByteBuffer2 reader) {
            Version = reader._RgJ();

            if ((Version & 65535) != 65277) {
                throw new MailException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
            }
            
            // Random is a fixed 32 bytes.
            Random = reader._dLf(32);
            SessionId = reader._dLf(reader._XmD());

            if (this.IsClient) {
                Cookie = reader._dLf(reader._XmD());

                // The list length counts bytes, so masking to 16 bits and halving gives the suite
                // count. For example, 4 gives two suites.
                int count = (reader._RgJ() & 65535) / 2;
                
                this.CipherSuites = new int[count];
                for (int i = 0; i < count; i++) {
                    this.CipherSuites[i] = reader._RgJ() & 65535;
                }

                if (reader._XmD() > 1) {
                    throw new MailException(702, "More than one compression methods, does not supported yet");
                }

                this.CompressionMethod = reader._XmD();
            } else {
                int suite = reader._RgJ() & 65535;
                this.CipherSuites = new int[] { suite };
                this.CompressionMethod = reader._XmD();
            }

            string protocols = "";
            // Extensions are optional. When _xlf returns zero, no length is read and the loop
            // below does not run.
            int extensionsLength = (int) (reader._xlf() != 0 ? reader._RgJ() : 0);

            // Each pass subtracts 4 plus the body length, which covers the type and length fields.
            // This only stays aligned if each case consumes exactly len body bytes.
            for (int remaining = extensionsLength; remaining > 0;) {
                int do_type = reader._RgJ();
                // start holds the position of the length field before it is read. The default case
                // uses it.
                int start = reader._7hf();
                int len = reader._RgJ();

                // The type goes in before its value, which keeps the pair order GetExtension
                // relies on.
                this.Extensions._oc(do_type);

                switch (do_type) {
                // Reads an inner list length, then names that each have a length prefix, and joins
                // them with commas. Each name uses its length plus one prefix byte, so names of 2
                // and 8 bytes use 3 plus 9, 12 in all.
                case 16: {
                    int truncatedListLen = reader._RgJ();
                    while (truncatedListLen > 0) {
                        int tlen = reader._XmD();
                        protocols = protocols.Length > 0 ? (protocols + ",") : "";
                        protocols += StringUtil._JM(reader._dLf(tlen));
                        truncatedListLen -= 1 + tlen;
                    }
                    this.Extensions._QGg(protocols);
                }
                    break;
                case 10:
                    this.Extensions._QGg(this.DecodeSupportedGroups(reader._dLf(len)));
                    break;
                case 13:
                    this.Extensions._QGg(this.DecodeSignatureAlgorithms(reader._dLf(len)));
                    break;
                // Reads one byte and stores it as decimal text.
                case 15:
                    this.Extensions._QGg(reader._XmD() + "");
                    break;
                case 19:
                case 20:
                    this.Extensions._QGg(this.DecodeCertificateType(reader._dLf(len)));
                    break;
                // Skips the body, then takes the raw bytes from start up to the current position.
                // The stored value therefore holds the length field as well as the body.
                default:
                    reader._dLf(len);
                    this.Extensions._QGg(StringUtil._uxe(StringUtil._cQH(reader._JFg(start, reader._7hf() - start))));
                    break;
                }

                remaining -= (4 + len);
            }
        }

        /// <summary>
        /// Writes type 15, a length of 1, and one byte parsed from mode. byte.Parse throws on text
        /// outside 0 to 255.
        /// </summary>
        private byte[] EncodeHeartbeat(string mode) {
            var buffer = new ByteBuffer2();
            buffer._AeF(15);
            buffer._AeF(1);
            buffer._UMc(byte.Parse(mode));
            
            return buffer._9RC();
        }

        /// <summary>
        /// Nests three lengths around the name. An 11-byte name writes type 0, then 16, then 14,
        /// then a name type of 0, then 11, then the name.
        /// </summary>
        private byte[] EncodeServerName(string hostName) {
            var buffer = new ByteBuffer2();
            buffer._AeF(0);

            byte[] name = StringUtil._SE(hostName);
            buffer._AeF(name.Length + 1 + 2 + 2);
            buffer._AeF(name.Length + 1 + 2);
            buffer._1Ed(0);
            buffer._AeF(name.Length);
            buffer._IhC(name);

            return buffer._9RC();
        }

        /// <summary>
        /// Splits the comma list with StringUtil._F2g and maps each name to a number with
        /// TlsConstants._1Ii. The numbers are then wrapped as type 10 with lengthSize 2.
        /// </summary>
        private byte[] EncodeSupportedGroups(string groups) {
            var buffer = new ByteBuffer2();

            string[] names = StringUtil._F2g(groups, ",", true, false);
            for (int i = 0; i < names.Length; i++) {
                buffer._AeF((int)TlsConstants._1Ii(names[i]));
            }

            return this.EncodeExtension(10, buffer._9RC(), 2);
        }

        /// <summary>
        /// Converts each comma-separated entry with StringUtil._5eJ and casts it to a byte. The
        /// result is wrapped as type 11 with lengthSize 1.
        /// </summary>
        private byte[] EncodePointFormats(string formats) {
            var buffer = new ByteBuffer2();

            string[] m_array = StringUtil._Ptj(formats, ",");
            for (int i = 0; i < m_array.Length; i++) {
                buffer._UMc((byte) StringUtil._5eJ(m_array[i]));
            }

            return this.EncodeExtension(11, buffer._9RC(), 1);
        }

        private byte[] EncodeSignatureAlgorithms(string algorithms) {
            byte[] data = ClientHandshake._7aJ(algorithms);
            return this.EncodeExtension(13, data, 2);
        }

        /// <summary>
        /// Skips names longer than 255 characters. Each prefix byte is the name's character count,
        /// followed by the bytes from EncodeLabel.
        /// </summary>
        private byte[] EncodeAlpn(string protocols) {
            string[] names = StringUtil._Ptj(protocols, ",");
            var buffer = new ByteBuffer2();

            for (int i = 0; i < names.Length; i++) {
                if (names[i].Length <= 255) {
                    buffer._UMc((byte) (names[i].Length & 255));
                    buffer._IhC(StringUtil.EncodeLabel(names[i]));
                }
            }

            return this.EncodeExtension(16, buffer._9RC(), 2);
        }

        /// <summary>
        /// A one-byte value is written with length 1 and no inner count. A longer value gets a
        /// count byte before the data, and the outer length includes that byte.
        /// DecodeCertificateType reads both shapes.
        /// </summary>
        private byte[] EncodeCertificateType(int type, string value) {
            byte[] data = StringUtil._58C(value);

            var buffer = new ByteBuffer2();
            buffer._AeF(type);
            if (data.Length == 1) {
                buffer._AeF(1);
            } else {
                buffer._AeF(1 + data.Length);
                buffer._1Ed(data.Length);
            }
            buffer._IhC(data);

            return buffer._9RC();
        }

        /// <summary>
        /// Writes the type, then an outer length covering the inner length field and the data, then
        /// the inner length and the data. lengthSize 1 uses _1Ed and any other value uses _AeF. For
        /// example, 4 data bytes with lengthSize 2 give an outer length of 6.
        /// </summary>
        private byte[] EncodeExtension(int type, byte[] data, int lengthSize) {
            var buffer = new ByteBuffer2();

            buffer._AeF(type);
            buffer._AeF(data.Length + lengthSize);
            if (lengthSize == 1) {
                buffer._1Ed(data.Length);
            } else {
                buffer._AeF(data.Length);
            }
            buffer._IhC(data);

            return buffer._9RC();
        }

        /// <summary>
        /// Reads the list length, then one value per two bytes, names each value with
        /// TlsConstants._VZF and joins them with commas. An odd length leaves its last byte unread.
        /// </summary>
        private string DecodeSupportedGroups(byte[] data) {
            string result = "";

            var reader = new ByteBuffer2(data);
            int len = (int) reader._RgJ();

            for (int i = 0; i < (len / 2); i++) {
                result = result.Length > 0 ? (result + ",") : "";
                result = result + TlsConstants._VZF(reader._RgJ());
            }

            return result;
        }

        /// <summary>
        /// Uses the same layout as DecodeSupportedGroups, with names taken from
        /// ClientHandshake._vnI.
        /// </summary>
        private string DecodeSignatureAlgorithms(byte[] data) {
            string result = "";

            var reader = new ByteBuffer2(data);
            int len = (int) reader._RgJ();

            for (int i = 0; i < (len / 2); i++) {
                result = result.Length > 0 ? (result + ",") : "";
                result = result + ClientHandshake._vnI(reader._RgJ());
            }

            return result;
        }

        /// <summary>
        /// Mirrors EncodeCertificateType: a single byte is converted as it is, and otherwise the
        /// leading count byte is dropped.
        /// </summary>
        private string DecodeCertificateType(byte[] data) {
            if (data.Length == 1) {
                return StringUtil._uxe(data);
            }

            return StringUtil._uxe(StringUtil._z0j(data, 1, data.Length - 1));
        }
    }

    /// <summary>
    /// The list starts with a total length that is written as 0 and patched at offset 0 once the
    /// content is known.
    /// </summary>
    internal class CertificateMessage2 {
        internal Common.ObjectList Certificates = new Common.ObjectList();
        internal bool SingleCertificate = false;
        public byte[] Serialize() {
            var buffer = new ByteBuffer2();
            buffer._s1h(0);

            // In single mode, only a one-entry list writes anything. The entry is parsed as
            // CertificateData and a value reached through its members is written without its own
            // length. Otherwise each certificate gets a length prefix.
            if (this.SingleCertificate) {
                if (this.Certificates.Count == 1) {
                    var entry = new CertificateData((byte[])this.Certificates[0]);
                    buffer._IhC(entry._s6I._GrA._g2d._s4C._PTH());
                }
            } else {
                for (int i = 0; i < this.Certificates.Count; i++) {
                    byte[] cert = (byte[])this.Certificates[i];
                    buffer._s1h(cert.Length);
                    buffer._IhC(cert);
                }
            }
            
            // The patched total leaves out the three bytes of its own field. One 100-byte
            // certificate in list mode fills 3 + 3 + 100 bytes, which is patched to 103.
            buffer._mmh(0, buffer._8yC() - 3);
            return buffer._9RC();
        }

        /// <summary>
        /// In single mode the whole body becomes one entry. Otherwise entries are read until the
        /// offset, which grows by 3 plus each length, reaches totalLength.
        /// </summary>
        public void Parse(ByteBuffer2 reader) {
            int totalLength = reader._wxA();
            if (this.SingleCertificate) {
                this.Certificates.Add((object) reader._dLf(totalLength));
            } else {
                int offset = 0;
                while (offset < totalLength) {
                    int length = reader._wxA();
                    this.Certificates.Add((object) reader._dLf(length));
                    offset = offset + 3 + length;
                }
            }
        }
    }

    internal partial class DtlsConnection2 : ExpectSession, IAsyncSender {
        /// <summary>
        /// Serializes each record and swaps in the output of EncodeRecordAsync when
        /// RequiresEncryption says so. Payloads are packed into one buffer, which is sent first
        /// whenever the next payload would push it past recordBufferSize. With finalFlush,
        /// ProcessFlightAsync runs on the whole list before the last buffer is sent.
        /// </summary>
        private async Task SendRecordsAsync(ObjectList records, bool finalFlush) {
            var buffer = new ByteBuffer2();

            for (int index = 0; index < records.Count; index++) {
                TlsRecord record = (TlsRecord)records[index];
                byte[] serialized = record.Serialize();
                byte[] encrypted = LicenseChecker.Empty;
                byte[] payload = serialized;

                if (this.RequiresEncryption(record)) {
                    encrypted = await this.EncodeRecordAsync(record).ConfigureAwait(false);
                    payload = encrypted;
                }

                if (buffer._8yC() + payload.Length > this.recordBufferSize) {
                    await this.SendData(buffer._9RC(), this.GetCancellationToken()).ConfigureAwait(false);
                    // _GHB runs only after the send, so the payload appended next starts a new
                    // buffer.
                    buffer._GHB();
                }

                buffer._IhC(payload);
                // Receives both the plain serialized bytes and the encoded bytes. The encoded
                // array stays LicenseChecker.Empty when no encoding was done.
                await this._8eD(serialized, encrypted, true).ConfigureAwait(false);
            }

            if (finalFlush) {
                await this.ProcessFlightAsync(records).ConfigureAwait(false);
            }

            if (buffer._8yC() > 0) {
                await this.SendData(buffer._9RC(), this.GetCancellationToken()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reports the message through _dVi, then throws error 276 carrying the message type. The
        /// task always ends in that exception.
        /// </summary>
        private async Task UnexpectedMessageAsync(string messageType) {
            await this._dVi("Unexpected " + messageType + " message received from peer. Aborting.").ConfigureAwait(false);
            throw new MailException(276, messageType);
        }

        /// <summary>
        /// Joins the chain into text with StringUtil._ONe and _PQG, adding CRLF after each
        /// certificate, and passes it to CertificateHelper.ParseAsyncWithOptions. While the result
        /// equals TlsConstants._vvd and isActive is set, signature-algorithm and server-name checks
        /// may replace it. The server-name check runs only while bit 31 of retransmitCount is
        /// clear. _sdG makes the final decision.
        /// </summary>
        private async Task<bool> VerifyCertificateChainAsync(ObjectList certificates, Certificate2 host) {
            // One-element arrays are handed to the helpers and read back at index 0 as the warning
            // and error text.
            string[] warnings = new string[1];
            string[] errors = new string[1];
            string certificatePem = "";

            for (int i = 0; i < certificates.Count; i++) {
                certificatePem = certificatePem + StringUtil._PQG(StringUtil._ONe((byte[])certificates[i], "CERTIFICATE")) + "\r\n";
            }

            int revocationMode = this.sessionOptions._nzI();
            uint verifyResult = await CertificateHelper.ParseAsyncWithOptions(host, certificatePem, this.clientIdentity, this.sessionOptions._njb, this.cookie, this.retransmitCount, warnings, errors, revocationMode, true, "").ConfigureAwait(false);

            if (verifyResult == TlsConstants._vvd && this.isActive && this.pendingSecurityContext._1jD() && !StringUtil._Hch(this.signatureAlgorithmList)) {
                verifyResult = CertificateHelper.ValidateSignatureAlgorithm(this.signatureAlgorithmList, host, errors);
            }

            if (verifyResult == TlsConstants._vvd && this.isActive && (this.retransmitCount & 2147483648L) == 0L) {
                verifyResult = CertificateHelper.ValidateServerName(this.serverNameIndication, host, errors);
            }

            if (revocationMode != 0 && verifyResult == TlsConstants._vvd) {
                await this._bxH("OCSP/CRL check OK.", "SSL").ConfigureAwait(false);
            }

            if (!StringUtil._Hch(warnings[0])) {
                await this._MPJ(280, warnings[0]).ConfigureAwait(false);
            }

            // A result of 280 throws here, before the private key match below can override it.
            if (verifyResult == 280u) {
                await this._MPJ(280, errors[0]).ConfigureAwait(false);
                throw new MailException(280, errors[0]);
            }

            string certificateKind = this.isActive ? "Server" : "Client";

            if (verifyResult != TlsConstants._vvd) {
                await this._MPJ(280, "Error verifying " + certificateKind + " certificate: " + StringUtil._tKE(verifyResult, 4, true) + " " + errors[0]).ConfigureAwait(false);
            }

            // On the active side, a failing result is set back to TlsConstants._vvd when
            // peerCertificate has a non-empty private key PEM that StringUtil._T5C matches with
            // the host's.
            if (verifyResult != TlsConstants._vvd && this.isActive && this.peerCertificate != null) {
                byte[] expected = this.peerCertificate.GetPrivateKeyPem();
                if (expected.Length != 0 && StringUtil._T5C(expected, host.GetPrivateKeyPem())) {
                    verifyResult = TlsConstants._vvd;
                }
            }

            bool trusted = await this._sdG(StringUtil.EncodeLabel(certificatePem), host, verifyResult, errors[0]).ConfigureAwait(false);

            // On rejection, WaitForRetransmitAsync(2, 46) and the _dVi report run before the
            // throw, so the method never returns false.
            if (!trusted) {
                await this.WaitForRetransmitAsync(2, 46).ConfigureAwait(false);
                await this._dVi(certificateKind + " certificate verification failed. Aborting connection...").ConfigureAwait(false);
                throw new MailException(280, certificateKind + " certificate verification failed. Connection aborted.");
            }

            return trusted;
        }
    }
}
