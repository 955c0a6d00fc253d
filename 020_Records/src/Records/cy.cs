/*
 * Holds the wire formats of TLS-style handshake messages, together with a proxy settings object.
 * Each message class keeps its fields public. Its Serialize writes them into a fresh ByteBuffer in
 * a fixed order and returns g(). Where a Parse exists, it reads the same fields back in the same
 * order, so the two must change together. HelloMessage keeps its extensions as type/value string
 * pairs, turns them into byte blocks through per-type builders, and decodes them back into strings
 * when parsing. FirewallSettings stores proxy values, refuses most changes while marked connected,
 * and derives an authorization string from user and password.
 */
using System;
using System.Net;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Records {
    /// <summary>
    /// Version and Reserved take their field defaults. The four-argument constructor leaves both at
    /// those defaults; the copy constructor carries Version over but not Reserved.
    /// </summary>
    internal sealed class RecordHeader {
        public int Epoch;
        public int Sequence;
        public long Timestamp;
        public byte[] Payload;
        public int Version = 0xfefd;
        public int Reserved = 0;

        public RecordHeader() { }

        public RecordHeader(int epoch, int sequence, long timestamp, byte[] payload) {
            this.Epoch = epoch;
            this.Sequence = sequence;
            this.Timestamp = timestamp;
            this.Payload = TextHelper.Q(payload);
        }

        public RecordHeader(RecordHeader copyfrom) {
            this.Epoch = copyfrom.Epoch;
            this.Version = copyfrom.Version;
            this.Sequence = copyfrom.Sequence;
            this.Timestamp = copyfrom.Timestamp;
            this.Payload = TextHelper.Q(copyfrom.Payload);
        }

        /// <summary>
        /// Writes Epoch, Version, Sequence and Timestamp, then the payload length ahead of the
        /// payload bytes. Reserved is not written. Payload must be non-null: after the
        /// parameterless constructor, this throws NullReferenceException until Payload is set.
        /// </summary>
        public byte[] Serialize() {
            ByteBuffer ss = new ByteBuffer();
            ss.r(this.Epoch);
            ss.kM(this.Version);
            ss.kM(this.Sequence);
            ss.kb(this.Timestamp);
            ss.kM(this.Payload.Length);
            ss.U(this.Payload);
            return ss.g();
        }
    }
    
    
    internal sealed class HandshakeFragment {
        public int MessageType;
        public int MessageSeq;
        public int TotalLength;
        public int FragmentOffset;
        public int FragmentLength;
        public byte[] Body;

        public HandshakeFragment() { }

        public HandshakeFragment(int messageType, int messageSeq, int totalLength, int fragmentOffset, int fragmentLength, byte[] body) {
            this.MessageType = messageType;
            this.MessageSeq = messageSeq;
            this.TotalLength = totalLength;
            this.FragmentOffset = fragmentOffset;
            this.FragmentLength = fragmentLength;
            this.Body = body;
        }

        /// <summary>
        /// Body is written with no length of its own. Parse takes FragmentLength bytes as the body,
        /// so a round trip keeps Body whole only when FragmentLength equals Body.Length.
        /// </summary>
        public byte[] Serialize() {
            byte[] ret = null;
            ByteBuffer ss = new ByteBuffer();

            ss.r(this.MessageType);
            ss.kv(this.MessageSeq);
            ss.kM(this.TotalLength);
            ss.kv(this.FragmentOffset);
            ss.kv(this.FragmentLength);
            ss.U(this.Body);

            ret = ss.g();
            return ret;
        }

        /// <summary>
        /// Reads the fields in the order Serialize writes them. Body takes exactly FragmentLength
        /// bytes, while TotalLength is only recorded.
        /// </summary>
        public void Parse(byte[] rvp) {
            ByteBuffer ss = new ByteBuffer(rvp);
            this.MessageType = ss.V();
            this.MessageSeq = ss.T();
            this.TotalLength = ss.l();
            this.FragmentOffset = ss.T();
            this.FragmentLength = ss.T();
            this.Body = ss.kN(FragmentLength);
        }
    }

    internal sealed class SecureBlob {
        public byte[] Data = EmptyArrays.ContentLength;
        
        /// <summary>
        /// Writes the fixed value 0xfefd, then the data length and the bytes. An empty Data gives a
        /// length of zero and no body.
        /// </summary>
        public byte[] Serialize() {
            byte[] ret;

            ByteBuffer ss = new ByteBuffer();
            ss.kM(0xfefd);
            ss.r(this.Data.Length);
            ss.U(this.Data);

            ret = ss.g();
            return ret;
        }

        /// <summary>
        /// The first value is read and discarded without being compared to the constant Serialize
        /// writes. The length read next decides how many bytes go into Data.
        /// </summary>
        public void Parse(byte[] data) {
            ByteBuffer lp = new ByteBuffer(data);
            
            lp.l();
            this.Data = lp.kN(lp.V());
        }
    }

    /// <summary>
    /// IsClient switches both Serialize and Parse between two hello layouts. The client form
    /// carries a cookie, a cipher suite list and a compression list; the server form carries one
    /// suite and one compression method. Extensions holds pairs: the type at an even index, its
    /// value string at the next index.
    /// </summary>
    internal sealed class HelloMessage {
        
        public int Version = 0;
        public byte[] Random = EmptyArrays.ContentLength;
        public byte[] SessionId = EmptyArrays.ContentLength, Cookie = EmptyArrays.ContentLength;
        public int[] CipherSuites = new int[0];
        public byte CompressionMethod = 0;

        public OptionList Extensions = new OptionList();

        public bool IsClient = true;

        internal HelloMessage(bool isClient) { 
            this.IsClient = isClient;
        }



        /// <summary>
        /// Checks only type positions, stepping by two, and returns the value of the first match,
        /// so later duplicates are never seen. An absent type gives the empty string, the same
        /// result as a present type whose value is empty.
        /// </summary>
        public string GetExtension(int type) {
            for(int index = 0; index < this.Extensions.M(); index += 2) {
                if(this.Extensions.X(index) == type)
                    return this.Extensions.Y(index + 1);
            }
            return "";
        }

        /// <summary>
        /// Adds the type and then the value, in that order. This keeps the pairing that
        /// GetExtension and Serialize depend on.
        /// </summary>
        public void SetExtension(int type, string value) {
            this.Extensions.F(type);
            this.Extensions.g(value);
        }

        /// <summary>
        /// Writes version and Random as given, with no length for Random. Parse reads exactly 32
        /// bytes back, so Random must be 32 bytes to round-trip. The session id is written with its
        /// length, or a zero length when null or empty. The IsClient-specific part and the
        /// extension block follow.
        /// </summary>
        public byte[] Serialize() {
            byte[] ret;
            ByteBuffer ss = new ByteBuffer();
            ss.kM(this.Version);
            ss.U(this.Random);

            if (this.SessionId != null && this.SessionId.Length != 0) {
                ss.r(this.SessionId.Length);
                ss.U(this.SessionId);
            } else
                ss.r(0);

            if (this.IsClient) {
                if (Cookie != null && this.Cookie.Length != 0) {
                    ss.r(this.Cookie.Length);
                    ss.U(this.Cookie);
                } else
                    ss.r(0);

                //CipherSuite
                ss.kM(this.CipherSuites.Length * 2);
                // The list length is written as twice the suite count. Three suites give 6, which
                // Parse halves back to 3.
                for (int i = 0; i < this.CipherSuites.Length; i++)
                    ss.kM(this.CipherSuites[i]);

                //CompressionMethods
                ss.r(0x01);
                // A compression list of exactly one entry is written, matching Parse, which
                // rejects a count above one.
                ss.j(this.CompressionMethod);
            } else { 
                // Only the first suite is written here, so CipherSuites needs at least one element
                // or indexing throws IndexOutOfRangeException.
                ss.kM(this.CipherSuites[0]); //CipherSuite
                ss.j(this.CompressionMethod); //CompressionMethod
            }

            // Extensions are built in a separate buffer so their total can be written ahead of
            // them.
            ByteBuffer mp;
            mp = new ByteBuffer();
            int extensionType = 0;
            // Known types go through builders that add their own type and length header. Type
            // 65281 goes through BuildExtension with a one-unit inner length. Any other type
            // writes the type and then UH(value) with no length added, so the value must already
            // carry its length, as Parse's default case stores it.
            for (int q = 0; q < this.Extensions.M(); q += 2) {
                extensionType = this.Extensions.X(q);

                switch (extensionType) {
                    case 0:
                        mp.U(this.BuildServerNameExtension(this.Extensions.Y(q + 1)));
                        break;
                    case 10:
                        mp.U(this.BuildSupportedGroupsExtension(this.Extensions.Y(q + 1)));
                        break;
                    case 11:
                        mp.U(this.BuildPointFormatsExtension(this.Extensions.Y(q + 1)));
                        break;
                    case 13:
                        mp.U(this.BuildSignatureAlgorithmsExtension(this.Extensions.Y(q + 1)));
                        break;
                    case 16:
                        mp.U(this.BuildAlpnExtension(this.Extensions.Y(q + 1)));
                        break;
                    case 65281:
                        mp.U(this.BuildExtension(65281, TextHelper.UH(this.Extensions.Y(q + 1)), 1));
                        break;
                    case 15:
                        mp.U(this.BuildHeartbeatExtension(this.Extensions.Y(q + 1)));
                        break;
                    case 19:
                    case 20:
                        mp.U(this.BuildCertificateTypeExtension(extensionType, this.Extensions.Y(q + 1)));
                        break;
                    default:
                        mp.kM(extensionType);
                        mp.U(TextHelper.UH(this.Extensions.Y(q + 1)));
                        break;
                }
            }
            // The value of X() is written even when zero; the block itself is appended only when
            // X() is positive.
            ss.kM(mp.X());
            if (mp.X() > 0)
                ss.U(mp.g());

            ret = ss.g();
            return ret;
        }

        /// <summary>
        /// Reads in the order Serialize writes. The version is masked to its low 16 bits, and
        /// anything other than 0xfefd throws error 276 before any other field is read.
        /// </summary>
        public void Parse(ByteBuffer rvp) {

            this.Version = rvp.l();
            if((this.Version & 0xffff) != 0xfefd) {
                throw new TlsException(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
            }

            this.Random = rvp.kN(32);
            // The session id, like the cookie below, is read as a V() length followed by that many
            // bytes.
            this.SessionId = rvp.kN(rvp.V());
            if (this.IsClient) { 
                this.Cookie = rvp.kN(rvp.V());

                // The list length is halved to a count, so an odd length drops its last unit. Each
                // suite is masked to 16 bits.
                int suiteCount = (rvp.l() & 0xffff) / 2;
                this.CipherSuites = new int[suiteCount];
                for (int i = 0; i < suiteCount; i++)
                    this.CipherSuites[i] = rvp.l() & 0xffff;

                int methodCount = rvp.V();
                // Only one compression method is accepted. A count of zero passes this check, and
                // the next value is still read as the method.
                if (methodCount > 1) throw new TlsException(702, "More than one compression methods, does not supported yet");
                this.CompressionMethod = rvp.V();
            } else {
                int suite = rvp.l() & 0xffff;
                this.CipherSuites = new int[] {suite};
                this.CompressionMethod = rvp.V();
            }

            string protocols = "";
            // When W() returns 0, no extensions are read. Parsed extensions are added to whatever
            // Extensions already holds.
            int extensionsLength = rvp.W() != 0 ? rvp.l() : 0;
            // q counts down the unread extension bytes, and each extension costs 4 plus its body
            // length. For a 16-unit block with two 4-unit bodies, q goes 16, 8, 0.
            for (int q = extensionsLength; q > 0; ) {
                int extensionType = rvp.l();
                // start marks the position just after the type, so the default case can keep the
                // length field together with the body.
                int start = rvp.s();
                int length = rvp.l();
                // The type is recorded before its value, and every branch below adds exactly one
                // value, keeping the pairs aligned.
                this.Extensions.F(extensionType);

                switch (extensionType) {
                    case 16:
                        int nameLength;
                        // Each name consumes its length byte plus the name from p. Names of 2 and
                        // 5 bytes take 3 + 6 = 9 and end the loop at zero. Names are joined with
                        // commas into one value.
                        int p = rvp.l();
                        while (p > 0) {
                            nameLength = rvp.V();
                            if (protocols.Length > 0) protocols += ",";
                            protocols += TextHelper.Ul(rvp.kN(nameLength));
                            p -= nameLength + 1;
                        }
                        this.Extensions.g(protocols);
                        break;
                    case 10:
                        // Groups and signature algorithms are decoded from a sub-buffer of exactly
                        // length bytes.
                        this.Extensions.g(this.ParseSupportedGroups(rvp.kN(length)));
                        break;
                    case 13:
                        this.Extensions.g(this.ParseSignatureAlgorithms(rvp.kN(length)));
                        break;
                    case 15:
                        // The mode is read as a single value and stored as its decimal string,
                        // which BuildHeartbeatExtension later turns back with Byte.Parse. The
                        // length read above does not size this read.
                        int mode = rvp.V();
                        this.Extensions.g(mode.ToString() ?? "");
                        break;
                    case 19:
                    case 20:
                        this.Extensions.g(this.ParseCertificateType(rvp.kN(length)));
                        break;
                    default:
                        // The body is skipped by reading it. Then the raw range from start to the
                        // current position, length field included, is stored as text.
                        rvp.kN(length);
                        this.Extensions.g(TextHelper.UQ(TextHelper.Q(rvp.G(start, rvp.s() - start))));
                        break;
                }
                q -= 4 + length;
            }
        }

        /// <summary>
        /// Writes type 15, a length of 1 and the mode. Byte.Parse throws FormatException for
        /// non-numeric text and OverflowException outside 0–255, and either exception escapes
        /// Serialize.
        /// </summary>
        private byte[] BuildHeartbeatExtension(string value) {
            ByteBuffer dp = new ByteBuffer();
            dp.kM(15);
            dp.kM(1);
            byte mode = Byte.Parse(value);
            dp.j(mode);
            return dp.g();
        }

        private byte[] BuildServerNameExtension(string hostName) {
            ByteBuffer vm;
            byte[] name;
            vm = new ByteBuffer();
            
            vm.kM(0);
            // Three lengths wrap the name. For an 11-byte name, the first is 16, the second 14,
            // then name type 0 and the name's own length 11.
            name = TextHelper.Ut(hostName);
            vm.kM(name.Length + 1 + 2 + 2); //(v) length
            vm.kM(name.Length + 1 + 2);//length
            vm.r(0); //name_type
            vm.kM(name.Length);
            vm.U(name);
            
            return vm.g();
        }

        private byte[] BuildSupportedGroupsExtension(string groups) {
            ByteBuffer rp;
            string[] names;
            rp = new ByteBuffer();
            // Each comma-separated group name becomes a number through ChainResultCodes.n. The
            // list gets a two-unit inner length.
            names = TextHelper.Q(groups, ",", true, false);

            for (int i = 0; i < names.Length; i++) rp.kM(ChainResultCodes.n(names[i]));
            return this.BuildExtension(10, rp.g(), 2);
        }

        private byte[] BuildPointFormatsExtension(string formats) {
            ByteBuffer lP;
            string[] values;
            lP = new ByteBuffer();
            // Each comma-separated entry goes through TextHelper.UI and is narrowed to a byte, so
            // values above 255 keep only their low 8 bits.
            values = TextHelper.E(formats, ",");

            for (int i = 0; i < values.Length; i++)
                lP.j((byte)TextHelper.UI(values[i]));

            return this.BuildExtension(11, lP.g(), 1);
        }

        private byte[] BuildSignatureAlgorithmsExtension(string algorithms) {
            byte[] data;

            // ClientHandshake.SM encodes the comma list; ParseSignatureAlgorithms maps values back
            // with ClientHandshake.SN.
            data = ClientHandshake.SM(algorithms);
            return this.BuildExtension(13, data, 2);
        }

        private byte[] BuildAlpnExtension(string protocols) {
            string[] names = TextHelper.E(protocols, ",");
            ByteBuffer buffer = new ByteBuffer();

            for(int i = 0; i < names.Length; i++) {
                // Names over 255 characters are skipped without notice, because each length goes
                // into a single byte. The others are written as length then bytes.
                if (names[i].Length > 255)
                    continue;
                buffer.j((byte)(names[i].Length & 255));
                buffer.U(TextHelper.UO(names[i]));
            }
            return this.BuildExtension(16, buffer.g(), 2);
        }

        private byte[] BuildCertificateTypeExtension(int type, string value) {
            ByteBuffer lf;
            byte[] data;
            lf = new ByteBuffer();
            data = TextHelper.UH(value);

            lf.kM(type);
            // One data byte gets length 1 and no inner length. Longer data gets an outer length of
            // 1 + n and an inner length n, so 2 bytes give 3 and then 2.
            if (data.Length == 1)
                lf.kM(0x01);
            else {
                lf.kM(0x01 + data.Length);
                lf.r(data.Length);
            }
            lf.U(data);

            return lf.g();
        }

        /// <summary>
        /// Wraps data with its type, an outer length and an inner length. Four data bytes with
        /// lengthSize 2 give 6 and 4. Any lengthSize other than 1 takes the kM form.
        /// </summary>
        private byte[] BuildExtension(int type, byte[] data, int lengthSize) {
            ByteBuffer rs;
            rs = new ByteBuffer();

            rs.kM(type);
            rs.kM(data.Length + lengthSize);
            if(lengthSize == 1) rs.r(data.Length);
            else rs.kM(data.Length);

            rs.U(data);
            return rs.g();
        }

        /// <summary>
        /// The first value is the list length, halved to an entry count, so a length of 6 yields
        /// three names. ChainResultCodes.Q names each number, and the names are joined with commas.
        /// </summary>
        private string ParseSupportedGroups(byte[] data) {
            ByteBuffer ev = new ByteBuffer(data);
            string result;
            int length;
            result = "";
            length = ev.l();

            for(int i = 0; i < length / 2; i++) {
                if(result.Length > 0)
                    result += ",";
                result += ChainResultCodes.Q(ev.l());
            }
            return result;
        }

        /// <summary>
        /// Same layout as ParseSupportedGroups, with ClientHandshake.SN naming each value.
        /// </summary>
        private string ParseSignatureAlgorithms(byte[] data) {
            ByteBuffer ay = new ByteBuffer(data);
            string result;
            int length;
            result = "";
            length = ay.l();

            for(int i = 0; i < length / 2; i++) {
                if(result.Length > 0) result += ",";
                result += ClientHandshake.SN(ay.l());
            }
            return result;
        }

        private string ParseCertificateType(byte[] data) {
            // A single byte is taken whole. Longer data drops its leading byte, mirroring
            // BuildCertificateTypeExtension.
            if(data.Length == 1) return TextHelper.UQ(data);
            else return TextHelper.UQ(TextHelper.M(data, 1, data.Length - 1));
        }

    }

    /// <summary>
    /// IsSingleEntry switches between two layouts: one block for a single certificate, or a list of
    /// individually length-prefixed certificates.
    /// </summary>
    internal sealed class CertificateChain {
        internal CertificateCollection Items = new CertificateCollection();
        internal bool IsSingleEntry = false;

        public byte[] Serialize() {
            ByteBuffer pf;
            pf = new ByteBuffer();
            pf.kv(0);

            // In single-entry mode, a chain is only written when it holds exactly one item; with
            // any other count no entry is written.
            if (this.IsSingleEntry) {
                if (Items.Count == 1) {
                    CertificateEntry entry = new CertificateEntry((byte[])Items[0]);
                    pf.U(entry.W.Y.q.r.s());
                }
            } else {
                for (int i = 0; i < Items.Count; i++) {
                    byte[] certificate = (byte[])Items[i];
                    pf.kv(certificate.Length);
                    pf.U(certificate);
                }
            }

            // The zero written first is patched with X() minus 3. Parse counts each kv-written
            // length as 3.
            pf.P(0, pf.X() - 3);
            return pf.g();
        }
        /// <summary>
        /// In single-entry mode, the whole total becomes one item. Otherwise entries are read until
        /// i reaches the total, each counted as 3 plus its length, so certificates of 100 and 200
        /// give 103 + 203 = 306.
        /// </summary>
        public void Parse(ByteBuffer rvp) {
            int totalLength;
            totalLength = rvp.T();

            if (this.IsSingleEntry) {
                Items.Add((object)rvp.kN(totalLength));
            } else {
                for (int i = 0; i < totalLength;) {
                    int certificateLength = rvp.T();
                    Items.Add((object)rvp.kN(certificateLength));
                    i += 3 + certificateLength;
                }
            }
        }
    }

    internal sealed class CertificateRequest {
        public int[] CertificateTypes = new int[0];
        public int[] SignatureAlgorithms = new int[0];
        public CertificateCollection Authorities = new CertificateCollection();

        /// <summary>
        /// Writes the type count and the types, then the algorithm list length as twice its count,
        /// then the authority list behind a zero placeholder. The placeholder is patched at the end
        /// with the bytes actually written.
        /// </summary>
        public byte[] Serialize(Logger logger) {
            ByteBuffer ct = new ByteBuffer();
            ct.r(this.CertificateTypes.Length);
            int lengthPosition, total;

            for (int i = 0; i < this.CertificateTypes.Length; i++) {
                ct.r(this.CertificateTypes[i]);
            }

            ct.kM(2 * this.SignatureAlgorithms.Length);
            for (int i = 0; i < this.SignatureAlgorithms.Length; i++) {
                ct.kM(this.SignatureAlgorithms[i]);
            }

            lengthPosition = ct.s();
            ct.kM(0);

            total = 0;

            for (int i = 0; i < this.Authorities.Count; i++) {
                byte[] authority = (byte[])this.Authorities[i];
                // Stops before any authority that would push the position past 16384, logs once,
                // and drops the rest. At position 16000, a 400-byte authority plus 2 gives 16402,
                // so it is left out.
                if (ct.s() + authority.Length + 2 > 16384) {
                    logger.s("CA certificates list exceeds 16K. The list will be truncated.");
                    break;
                }
                ct.kM(authority.Length);
                ct.U(authority);
                // total counts each written authority plus 2, so authorities of 100 and 200 give
                // 304.
                total += authority.Length + 2;
            }

            ct.M(lengthPosition, total);
            return ct.g();
        }

        /// <summary>
        /// Mirrors Serialize. The authority loop subtracts 2 plus each length from the list total,
        /// so 304 with entries of 100 and 200 reaches 0.
        /// </summary>
        public void Parse(ByteBuffer rvp) {
            int typeCount = rvp.V() & 0xff;
            this.CertificateTypes = new int[typeCount];
            for (int i = 0; i < typeCount; i++) {
                this.CertificateTypes[i] = rvp.V();
            }
            int algorithmCount = rvp.l() / 2;
            this.SignatureAlgorithms = new int[algorithmCount];
            for (int i = 0; i < this.SignatureAlgorithms.Length; i++) {
                this.SignatureAlgorithms[i] = rvp.l();
            }

            int remaining = rvp.l();
            while (remaining > 0) {
                int authorityLength = rvp.l();
                this.Authorities.Add((object)rvp.kN(authorityLength));
                remaining -= authorityLength + 2;
            }
        }
    }

    /// <summary>
    /// ExchangeType, fixed at construction, decides which parameter fields Serialize writes and
    /// Parse reads. The other fields stay empty.
    /// </summary>
    internal sealed class KeyExchange {
        public int ExchangeType = 0;
        public int SignatureScheme = 0;

        public byte[] RawParams = EmptyArrays.ContentLength;
        public byte[] Signature = EmptyArrays.ContentLength;
        public byte[] DhPrime = EmptyArrays.ContentLength;
        public byte[] DhGenerator = EmptyArrays.ContentLength;
        public byte[] DhPublicValue = EmptyArrays.ContentLength;
        public int CurveType = 0;
        public int CurveId = 0;
        public byte[] EcPublicPoint = EmptyArrays.ContentLength;
        public byte[] Modulus = EmptyArrays.ContentLength;
        public byte[] Exponent = EmptyArrays.ContentLength;
        public KeyExchange(int keyExchangeAlgorithm) { 
            this.ExchangeType = keyExchangeAlgorithm;
        }
        /// <summary>
        /// Types 1 and 2 write modulus and exponent, 5–10 the three DH values, and 11, 12 and 15
        /// the curve fields. Any other type writes nothing into the buffer.
        /// </summary>
        public byte[] Serialize() {
            byte[] ret;
            ByteBuffer ns = new ByteBuffer();
            switch (this.ExchangeType) {
                case 1:
                case 2:
                    ns.kM(this.Modulus.Length);
                    ns.U(this.Modulus);
                    ns.kM(this.Exponent.Length);
                    ns.U(this.Exponent);
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    ns.kM(this.DhPrime.Length);
                    ns.U(this.DhPrime);
                    ns.kM(this.DhGenerator.Length);
                    ns.U(this.DhGenerator);
                    ns.kM(this.DhPublicValue.Length);
                    ns.U(this.DhPublicValue);
                    break;

                case 11:
                case 12:
                case 15:
                    ns.r(this.CurveType);
                    ns.kM(this.CurveId);
                    ns.r(this.EcPublicPoint.Length);
                    ns.U(this.EcPublicPoint);
                    break;
            }
            ret = ns.g();
            return ret;
        }

        /// <summary>
        /// Appends SignatureScheme and the length-prefixed signature after the parameters, the
        /// order Parse reads them in.
        /// </summary>
        public byte[] SerializeSigned() {
            byte[] ret;
            ByteBuffer ha = new ByteBuffer();
            ha.U(this.Serialize());
            ha.kM(this.SignatureScheme);
            ha.kM(this.Signature.Length);
            ha.U(this.Signature);

            ret = ha.g();
            return ret;
        }
        
        /// <summary>
        /// location1 marks where the parameters start. Types 13 and 14 have none, and every type
        /// not listed is read as the three DH values.
        /// </summary>
        public void Parse(ByteBuffer rvp) {
            int location1;
            int location2;
            location1 = rvp.s();
            location2 = this.ExchangeType;
            switch (location2) {
                case 1:
                case 2:
                    this.Modulus = rvp.kN(rvp.l());
                    this.Exponent = rvp.kN(rvp.l());
                    break;

                case 11:
                case 12:
                case 15:
                    this.CurveType = rvp.V();
                    // Only curve type 3 is accepted; it carries a curve id and a point whose
                    // length is masked to 0–255. Other curve types throw.
                    if (this.CurveType == 3) {
                        this.CurveId = rvp.l() & 0xffff;
                        this.EcPublicPoint = rvp.kN(rvp.V() & 0xff);
                    } else
                        throw new TlsException("Unsupported curve type: " + this.CurveType);
                    break;
                case 13:
                case 14:
                    break;
                default:
                    this.DhPrime = rvp.kN(rvp.l());
                    this.DhGenerator = rvp.kN(rvp.l());
                    this.DhPublicValue = rvp.kN(rvp.l());
                    break;
            }
            // RawParams is the exact byte range just parsed, taken before the signature fields are
            // read.
            this.RawParams = rvp.G(location1, rvp.s() - location1);
            this.SignatureScheme = rvp.l();
            this.Signature = rvp.kN(rvp.l());
        }
    }

    internal sealed class Alert {
        public int Level;
        public int Description;

        /// <summary>
        /// Only level 2 counts as fatal; every other level, unexpected ones included, does not.
        /// </summary>
        public bool IsFatal() {
            return this.Level == 2;
        }
        public bool IsCloseNotify()
        {
            return this.Description == 0;
        }
        public string GetDescriptionText() {
            return ChainResultCodes.M(this.Description);
        }

        /// <summary>
        /// Reads level, then description, and nothing more.
        /// </summary>
        public void Parse(byte[] data) {
            ByteBuffer lp = new ByteBuffer(data);
            this.Level = lp.V();
            this.Description = lp.V();
        }
    }

    internal sealed class HelloVerifyRequest {
        internal byte[] Cookie = EmptyArrays.ContentLength;
        public int Version;

        /// <summary>
        /// Writes the version, then the cookie with its length. An empty cookie is replaced by a
        /// length of 1 and kl(1). kl(16) is appended in every case.
        /// </summary>
        public byte[] Serialize() {
            byte[] ret;
            ByteBuffer ss = new ByteBuffer();

            ss.r(this.Version);
            if (this.Cookie.Length != 0) {
                ss.kM(this.Cookie.Length);
                ss.U(this.Cookie);
            } else {
                ss.kM(1);
                ss.kl(1);
            }
            ss.kl(16);

            ret = ss.g();
            return ret;
        }

        /// <summary>
        /// Reads version, a cookie length and that many cookie bytes. Anything after the cookie is
        /// left unread.
        /// </summary>
        public void Parse(byte[] data) {
            ByteBuffer lp = new ByteBuffer(data);
            this.Version = lp.V();
            int cookieLength = lp.l();
            this.Cookie = lp.kN(cookieLength);
        }
    }

    /// <summary>
    /// Most setters throw error 211 while connected is true. SetTarget, SetAutoAuthorize and
    /// SetConnected skip that check. No method here assigns realm or secured, so they keep their
    /// initial values.
    /// </summary>
    internal sealed class FirewallSettings : SettingsBase {
        private bool connected = false;
        private string authorization = "";
        private string host = "";
        private string password = "";
        private int port = 0;
        private int firewallType = 0;
        private string user = "";
        private bool autoDetect = false;
        private string target = "";
        private string realm = "";
        private bool autoAuthorize = true;
        private bool secured = false;

        public FirewallSettings() { }

        public string GetAuthorization() {
            return this.authorization;
        }

        public string GetHost() {
            return this.host;
        }

        public string GetPassword() {
            return this.password;
        }

        public int GetPort() {
            return this.port;
        }

        public int GetFirewallType() {
            return this.firewallType;
        }

        public string GetUser() {
            return this.user;
        }

        public bool GetIsConnected() {
            return this.connected;
        }

        public bool GetAutoDetect() {
            return this.autoDetect;
        }

        public bool GetSecured() {
            return this.secured;
        }

        public string GetTarget() {
            return this.target;
        }

        public string GetRealm() {
            return this.realm;
        }

        public void SetAuthorization(string newFirewallAuthorization) {
            if (this.connected) {
                throw new TlsException(211, "Cannot change Firewall Authorization while connected.");
            }
            // A value set here is replaced the next time SetUser or SetPassword recomputes the
            // authorization.
            this.authorization = (newFirewallAuthorization != null) ? newFirewallAuthorization : "";
        }

        public void SetHost(string newFirewallHost) {
            if (this.connected) {
                throw new TlsException(211, "Cannot change Firewall Host while connected.");
            }
            this.host = (newFirewallHost != null) ? newFirewallHost : "";
        }

        public void SetPassword(string newFirewallPassword) {
            if (this.connected) {
                throw new TlsException(211, "Cannot change Firewall Password while connected.");
            }
            this.password = (newFirewallPassword != null) ? newFirewallPassword : "";
            // Null becomes empty, and the authorization is recomputed from the new user/password
            // pair.
            this.UpdateAuthorization();
        }

        public void SetPort(int newFirewallPort) {
            if (this.connected) {
                throw new TlsException(211, "Cannot change Firewall Port while connected.");
            }
            this.port = newFirewallPort;
        }

        public void SetFirewallType(int type) {
            if (this.connected) {
                throw new TlsException(211, "Cannot change Firewall Type while connected.");
            }
            this.firewallType = type;
            // A default port is filled only while port is still 0 and the type is nonzero: type 1
            // gets 80, every other nonzero type 1080. A port set earlier through SetPort is kept.
            if(this.port == 0 && type != 0) {
                this.port = (type == 1 ? 80 : 1080);
            }
        }

        public void SetUser(string newFirewallUser) {
            if (this.connected) {
                throw new TlsException(211, "Cannot change Firewall User while connected.");
            }
            this.user = (newFirewallUser != null) ? newFirewallUser : "";
            this.UpdateAuthorization();
        }

        public void SetAutoDetect(bool newFirewallAutoDetect) {
            if (this.connected) {
                throw new TlsException(211, "Cannot change Firewall AutoDetect while connected.");
            }
            this.autoDetect = newFirewallAutoDetect;
        }

        public void SetTarget(string newFirewallProxyURL) {
            this.target = (newFirewallProxyURL != null) ? newFirewallProxyURL : "";
        }

        /// <summary>
        /// With both user and password empty, the authorization is cleared. Otherwise
        /// "user:password" is fed through MimeCodec and its output becomes the authorization. A
        /// TlsException from cF is caught, so h() is still read.
        /// </summary>
        private void UpdateAuthorization() {
            if (this.user.Length == 0 && this.password.Length == 0) {
                this.authorization = "";
                return;
            }
            MimeCodec codec = new MimeCodec(null, new object());
            codec.M(1);
            codec.Q(65535);
            codec.F(TextHelper.ToBytes(this.user + ":" + this.password));
            try {
                codec.cF(2);
            } catch (TlsException) { }
            this.authorization = TextHelper.Ub(codec.h());
        }

        public bool GetAutoAuthorize() {
            return this.autoAuthorize;
        }

        public void SetAutoAuthorize(bool val) {
            this.autoAuthorize = val;
        }

        public void SetConnected(bool b) {
            this.connected = b;
        }

        /// <summary>
        /// Compares configuration values only: connected and secured are ignored, so settings
        /// compare equal whether or not connected.
        /// </summary>
        public override bool Equals(object obj) {
            if (this == obj) return true;
            if (!(obj is FirewallSettings)) return false;
            FirewallSettings po = (FirewallSettings)obj;
            return this.authorization.Equals(po.authorization) && this.host.Equals(po.host) && this.password.Equals(po.password) && this.user.Equals(po.user) && this.target.Equals(po.target) && this.realm.Equals(po.realm) && this.autoDetect == po.autoDetect && this.port == po.port && this.firewallType == po.firewallType && this.autoAuthorize == po.autoAuthorize;
        }
        /// <summary>
        /// XORs the hashes of the same fields Equals compares, so equal objects get equal hashes.
        /// </summary>
        public override int GetHashCode() {
            return this.authorization.GetHashCode() ^ this.host.GetHashCode() ^ this.password.GetHashCode() ^ this.user.GetHashCode() ^ this.target.GetHashCode() ^ this.realm.GetHashCode() ^ this.autoDetect.GetHashCode() ^ this.port.GetHashCode() ^ this.firewallType.GetHashCode() ^ this.autoAuthorize.GetHashCode();
        }
    }
}
