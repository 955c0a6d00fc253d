/*
 * Groups static byte and text helpers in BufferCipher with two JOSE header types. Most
 * BufferCipher helpers either wrap StringUtils calls or run an ArmorStream in one direction with a
 * format code. The Write and Decode helpers swallow ArchiveException from the stream, while
 * EncodeBytes and DecodeBytes let it propagate. JweHeader keeps its settings as integer codes plus
 * ByteBuffer3, ByteBuffer2 and EcKey fields, maps codes to and from header names, and emits them
 * in WriteHeaders. IJoseHeaderReader does the same for signing algorithm codes and uses bit flags
 * to choose which certificate headers to add.
 */
namespace XmlEncryption {
    using System;
#pragma warning disable 1591

    internal sealed partial class BufferCipher {
    
        /// <summary>
        /// Fills a buffer of exactly length bytes through StringUtils.G and appends it, so the
        /// value is written at a fixed width; WriteLengthPrefixedPair relies on this with a width
        /// of 2.
        /// </summary>
        public static void WriteUInt64(ByteBuffer3 sb, long v, int length) {
            byte[] v2 = new byte[length];
            StringUtils.G(v, v2, 0, length);
            sb.m(v2);
        }
    
        public static int ReadUnsignedBytes(byte[] v, int b, int length) {
            return StringUtils.U(v, b, length);
        }
    
        public static void WriteIntegerBytes(ByteBuffer3 b2, int number) {
            b2.m(Argon2Engine.he(number));
        }
    
        public static void TrimLeadingZeros(ByteBuffer3 d2) {
            while (d2.xu() > 0 && d2.EU(0) == 0) d2.Ev(1);
        }


        /// <summary>
        /// Throws ArchiveException 501, naming stype in the message, whenever Constants.x is set;
        /// otherwise it returns with no effect.
        /// </summary>
        public static void ValidateNotFips(string stype) {
            if (Constants.x) throw new ArchiveException(501, stype + " is not supported in FIPS mode.");
        }

        public static bool IsNumericString(string str) {
            return new ArchiveFile(str).o();
        }

        /// <summary>
        /// Maps a code 0–8 to a hash name, for example 3 to "SHA384" and 8 to "MD5SHA1"; any other
        /// code, negative ones included, gives an empty string.
        /// </summary>
        public static string GetHashAlgorithmName(int alg) {
            switch (alg) {
              case 0: return "SHA1";
              case 1: return "SHA224";
              case 2: return "SHA256";
              case 3: return "SHA384";
              case 4: return "SHA512";
              case 5: return "RIPEMD160";
              case 6: return "MD2";
              case 7: return "MD5";
              case 8: return "MD5SHA1";
              default: return "";
            }
        }

        /// <summary>
        /// Writes f's size as a two-byte prefix and then f's bytes into a. ReadLengthPrefixed reads
        /// the same layout back, so both must keep the width at 2.
        /// </summary>
        public static void WriteLengthPrefixedPair(ByteBuffer3 a, ByteBuffer3 f) {
            ByteBuffer3 length = new ByteBuffer3();
            WriteUInt64(length, f.xu(), 2);
            a.Y(length.xg(), length.xu());
            a.Y(f.xg(), f.xu());
        }

        /// <summary>
        /// Reads the two-byte length at offset 0, copies that many bytes starting at offset 2 into
        /// f, and then consumes length + 2 bytes from d. For example, a prefix giving 5 takes bytes
        /// 2–6 and consumes 7 bytes, leaving d positioned at the next pair.
        /// </summary>
        public static void ReadLengthPrefixed(ByteBuffer3 d, ByteBuffer3 f) {
            int length = ReadUnsignedBytes(d.xg(), 0, 2);
            f.W(d.Ex(2), length);
            d.Ev(length + 2);
        }


        public static void WriteEncodedBytes(byte[] data, int length, ByteBuffer3 d) {
            d.v(StringUtils.nP(StringUtils.W(8, data, 0, length, true)));
        }

        public static void WriteEncodedText(byte[] data, int ofs, string base64, ByteBuffer3 d) {
            d.m(StringUtils.G(data, base64));
        }

        public static void WriteUtf8Joined(string pwd, string salt, ByteBuffer3 d) {
            d.m(StringUtils.m(StringUtils.nJ(pwd), salt));
        }

        /// <summary>
        /// Accepts only ASCII letters and digits, so characters such as 'é' or '_' return false.
        /// </summary>
        public static bool IsAlphanumeric(char c) {
            if (c >= 'a' && c <= 'z') return true;
            if (c >= 'A' && c <= 'Z') return true;
            if (c >= '0' && c <= '9') return true;
            return false;
        }

        /// <summary>
        /// Input of odd length returns without touching d.
        /// </summary>
        public static void WriteHexBytes(string str, ByteBuffer3 d) {
            if ((str.Length % 2) != 0) return;
            d.m(StringUtils.f(8, StringUtils.nJ(str)));
        }
        /// <summary>
        /// An empty string counts as hex, because its length is even and the loop never runs; both
        /// letter cases are accepted.
        /// </summary>
        public static bool IsHexString(string str) {
            if ((str.Length % 2) != 0) return false;
            foreach (char ch in str) { if (!(ch >= 'a' && ch <= 'f' || ch >= 'A' && ch <= 'F' || ch >= '0' && ch <= '9')) return false; }
            return true;
        }

        /// <summary>
        /// Returns false only when the prepared text matches "-----BEGIN"; every other input, empty
        /// text included, returns true.
        /// </summary>
        public static bool IsNotPemEncoded(string s) {
            ByteBuffer3 w = new ByteBuffer3(); w.v(s); w.xq(); w.xP();
            if (w.G("-----BEGIN")) return false; else return true;
        }


        public static void WriteByteRange(byte[] bytes, int offset, int length, ByteBuffer3 res) {
            res.m(StringUtils.T(8, bytes, offset, length));
        }

        public static void WriteDeflatedString(string str, ByteBuffer3 d) {
            byte[] bytes = StringUtils.nJ(str);
            WriteDeflatedBytes(bytes, 0, bytes.Length, d);
        }

        /// <summary>
        /// Runs ArmorStream in the nO(2) direction with format 14, which is the same code that
        /// Format gives for 3. Any ArchiveException from nO is swallowed, so res receives whatever
        /// r() holds at that point.
        /// </summary>
        public static void WriteDeflatedBytes(byte[] bytes, int offset, int length, ByteBuffer3 res) {
            ArmorStream rng = new ArmorStream(null, new object());
            rng.nu(false); rng.nT(false); rng.H(bytes, offset, length); rng.Q(14);
            try { rng.nO(2); } catch (ArchiveException) { }
            res.m(rng.r());
        }

        /// <summary>
        /// Decodes with format 14 through WriteDecodedBytes, so bad input produces no exception
        /// here.
        /// </summary>
        public static void DecodeBase64UrlString(string str, ByteBuffer3 d) {
            byte[] bytes = StringUtils.nJ(str);
            WriteDecodedBytes(bytes, 0, bytes.Length, 14, d);
        }

        /// <summary>
        /// Checks the characters before decoding, because DecodeBase64UrlString itself reports no
        /// error on bad input.
        /// </summary>
        public static void DecodeBase64UrlStrict(string str, ByteBuffer3 d) {
            if (!IsBase64UrlString(str)) throw new ArchiveException(502, "Invalid character in base64url string.");

            DecodeBase64UrlString(str, d);
        }


        /// <summary>
        /// An ArchiveException from nO(1) is swallowed, so res receives whatever b() holds at that
        /// point.
        /// </summary>
        public static void WriteDecodedBytes(byte[] bytes, int offset, int length, int format, ByteBuffer3 res) {
            ArmorStream rng = new ArmorStream(null, new object());
            rng.P(bytes, offset, length);
            rng.Q(format);
            try {
                rng.nO(1);
            } catch (ArchiveException) { }
            res.m(rng.b());
        }

        /// <summary>
        /// A null or empty string returns true. Only letters, digits, '-' and '_' pass, so a string
        /// with '=' padding, '+' or '/' returns false.
        /// </summary>
        public static bool IsBase64UrlString(string base64url) {
            int len = (base64url == null) ? 0 : base64url.Length;
            for (int i = 0; i < len; i++) {
              char c = base64url[i];
              bool v = c >= 'a' && c <= 'z' ||
                       c >= 'A' && c <= 'Z' ||
                       c >= '0' && c <= '9' ||
                       c == '-' || c == '_';
              if (!v) return false;
            }
            return true;
        }


        /// <summary>
        /// Maps public format codes to ArmorStream codes: 1 stays 1, 2 becomes 8, 3 becomes 14, and
        /// anything else gives -1, which callers turn into error 500.
        /// </summary>
        private static int Format(int format) {
            if (format == 1) return 1;
            else if (format == 2) return 8;
            else if (format == 3) return 14;
            else return -1;
        }

        public static void ConvertBuffer(ByteBuffer2 a, int format, ByteBuffer2 r) {
            r.o(DecodeBytes(format, a.m(), 0, a.v()));
        }

        /// <summary>
        /// Format 0 returns through StringUtils.m without using ArmorStream. Other formats go
        /// through Format, and errors from nO(1) propagate to the caller, unlike in
        /// WriteDecodedBytes.
        /// </summary>
        public static byte[] DecodeBytes(int format, byte[] bytes, int offset, int length) {
          if (format == 0) { //none
            return StringUtils.m(bytes, offset, length);
          }
          else {
            int encform = Format(format);
            if (encform == -1) throw new ArchiveException(500, "Unsupported encoding format.");

            ArmorStream rng = new ArmorStream(null, new object());
            rng.P(bytes, offset, length);
            rng.Q(encform);
            rng.nO(1);

            return rng.b();
          }
        }

        /// <summary>
        /// Mirrors DecodeBytes but runs nO(2) after nT(true). Format 0 bypasses ArmorStream, an
        /// unmapped format throws 500, and stream errors propagate.
        /// </summary>
        public static byte[] EncodeBytes(int format, byte[] bytes, int offset, int length) {
          if (format == 0) { //none
            return StringUtils.m(bytes, offset, length);
          }
          else {
            int encform = Format(format);
            if (encform == -1) throw new ArchiveException(500, "Unsupported encoding format.");

            ArmorStream rng = new ArmorStream(null, new object());
            rng.nT(true); rng.H(bytes, offset, length); rng.Q(encform); rng.nO(2);

            return rng.r();
          }
        }

        public static long ParseLong(string filename) {
            ArchiveFile file = new ArchiveFile(filename);
            return file.b();
        }


        /// <summary>
        /// Reads in 262144-byte chunks (1024*256) and appends each chunk until VF returns zero or
        /// less. Only IOException is wrapped, as ArchiveException 104; other exceptions pass
        /// through.
        /// </summary>
        public static void CopyStream(ByteStream stream, ByteBuffer3 dst) {
          try {
              int length = 0;
              byte[] chunk = new byte[1024*256];
              while ((length = stream.VF(chunk)) > 0) {
                dst.Y(chunk, length);
              }
            }
            catch (System.IO.IOException e) {
              throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(e));
            }
        }

        /// <summary>
        /// Same loop as CopyStream, but each read is awaited through Vu; despite its name, src is
        /// the destination buffer.
        /// </summary>
        public static async System.Threading.Tasks.Task CopyStreamAsync(ByteStream stream, ByteBuffer3 src) {
          try {
              int length = 0;
              byte[] chunk = new byte[1024*256];
              while ((length = await stream.Vu(chunk)) > 0) {
                src.Y(chunk, length);
              }
            }
            catch (System.IO.IOException e) {
              throw new ArchiveException(104, "An I/O exception has occurred: " + ArchiveException.k(e));
            }
        }
    }


    /// <summary>
    /// Holds the algorithm and content-encryption settings of a JWE header as integer codes.
    /// ParseAlgorithm and ParseEncryption turn names into codes, and unknown names give -1, which
    /// the IsUnknown checks detect.
    /// </summary>
    internal sealed class JweHeader : JoseHeader {
      /// <summary>
      /// Algorithm code 0–16 from ParseAlgorithm, or -1 when the name was not recognised; the Is
      /// checks below test ranges of this value.
      /// </summary>
      private int algorithm;
      /// <summary>
      /// Encryption code 0–5 from ParseEncryption, or -1; GetCertificateChain and the Gcm and
      /// CbcHmac checks read it.
      /// </summary>
      private int encryption;
      private int pbesCount;
      private int keyLength;
      private ByteBuffer3 zip = new ByteBuffer3();
      private ByteBuffer3 partyUInfo = new ByteBuffer3();
      private ByteBuffer3 partyVInfo = new ByteBuffer3();
      private EcKey ephemeralKey = new EcKey();
      private ByteBuffer2 pbes2Salt = new ByteBuffer2();

      public JweHeader() {
        Reset();
      }

      public int GetAlgorithm() {
        return algorithm;
      }

      public string GetAlgorithmName() {
        return AlgorithmName(algorithm);
      }

      public void SetAlgorithm(int o) {
        algorithm = o;
      }

      /// <summary>
      /// Parses an algorithm name into a code, for example "A256KW" gives 5 and an unrecognised
      /// name gives -1.
      /// </summary>
      public void AddX5t(string o) {
        algorithm = ParseAlgorithm(o);
      }

      public void SetZip(string o) {
        zip.v(o);
      }

      public string GetZip() {
        return zip.xw();
      }

      /// <summary>
      /// Input starting with the "[b64]" or "[B64]" marker is base64url-decoded through
      /// SetBinaryValue; other text is passed to v unchanged.
      /// </summary>
      public void AddJwk(string o) {
        SetBinaryValue(o, partyUInfo);
      }

      public void SetPartyUInfoBytes(byte[] o) {
        partyUInfo.o(o);
      }

      public byte[] ValidateCriticalHeaders() {
        return partyUInfo.xg();
      }

      public string GetPartyUInfo() {
        return partyUInfo.xw();
      }

      public void SetType(string o) {
        SetBinaryValue(o, partyVInfo);
      }

      public void SetPartyVInfoBytes(byte[] o) {
        partyVInfo.o(o);
      }

      public byte[] GetPartyVInfoBytes() {
        return partyVInfo.xg();
      }

      public string GetPartyVInfo() {
        return partyVInfo.xw();
      }

      public void SetEphemeralJwk(JsonWriter o) {
        ReadEcJwk(o, ephemeralKey);
      }

      public void CopyEphemeralKey(EcKey o) {
        ephemeralKey.CopyFrom(o);
      }

      public void WriteEphemeralKey(ByteBuffer3 o) {
        WriteEcJwk(ephemeralKey, o);
      }

      public EcKey GetEphemeralKey() {
        return ephemeralKey;
      }

      public void SetPbes2Salt(byte[] o) {
        pbes2Salt.o(o);
      }

      public byte[] GetPbes2Salt() {
        return pbes2Salt.m();
      }

      public void SetPbesCount(int o) {
        this.pbesCount = o;
      }

      public int GetPbesCount() {
        return this.pbesCount;
      }

      /// <summary>
      /// Unrecognised names store -1, which makes GetEncryptionName return "" and WriteHeaders
      /// leave out "enc".
      /// </summary>
      public void SetEncryptionName(string o) {
        this.SetEncryption(ParseEncryption(o));
      }

      public void SetEncryption(int o) {
        this.encryption = o;
      }

      public int GetKeyId() {
        return this.encryption;
      }

      public string GetEncryptionName() {
        return EncryptionName(this.encryption);
      }


      /// <summary>
      /// The base reset runs first, then every JWE-specific field is cleared and all codes return
      /// to 0, so a reset header names RSA1_5 and A128CBC-HS256.
      /// </summary>
      public override void Reset() {
        base.Reset();

        this.zip.xF();
        partyUInfo.xF();
        partyVInfo.xF();
        ephemeralKey.Reset();
        pbes2Salt.U();

        pbesCount = 0;
        algorithm = 0;
        encryption = 0;

        keyLength = 0;
      }

      /// <summary>
      /// A keyLength above zero takes precedence; otherwise the value comes from the encryption
      /// code, for example 64 for A256CBC-HS512.
      /// </summary>
      public int ClearState() {
        return keyLength > 0 ? keyLength : GetCertificateChain();
      }

      /// <summary>
      /// The value per encryption code is: 0 gives 32, 1 gives 48, 2 gives 64, 3 gives 16, 4 gives
      /// 24, and 5 gives 32. Any other code, including -1, falls back to 16.
      /// </summary>
      public int GetCertificateChain() {
        switch (encryption) {
          case 0: return 32;
          case 1: return 48;
          case 2: return 64;
          case 3: return 16;
          case 4: return 24;
          case 5: return 32;
          default: return 16;
        }
      }

      public bool IsPbes2Algorithm() {
        return algorithm == 14 || algorithm == 15 || algorithm == 16;
      }

      public bool IsDirectAlgorithm() {
        return algorithm == 6;
      }

      public bool IsRsaAlgorithm() {
        return algorithm == 0 || algorithm == 1 || algorithm == 2;
      }

      public bool IsEcdhEsKeyWrap() {
        return algorithm == 7 || algorithm == 8 || algorithm == 9 || algorithm == 10;
      }

      public bool IsAesKeyWrap() {
        return algorithm == 3 || algorithm == 4 || algorithm == 5;
      }

      public bool IsAesGcmKeyWrap() {
        return algorithm == 11 || algorithm == 12 || algorithm == 13;
      }

      public bool IsUnknownAlgorithm() {
        return algorithm == -1;
      }

      public bool IsGcmEncryption() {
        return encryption == 3 || encryption == 4 || encryption == 5;
      }

      public bool IsCbcHmacEncryption() {
        return encryption == 0 || encryption == 1 || encryption == 2;
      }

      public bool IsUnknownEncryption() {
        return encryption == -1;
      }


      /// <summary>
      /// Header order is alg, enc, zip, epk, apu, apv, p2c, p2s. "alg" is always written, even as
      /// "" for an unknown code, while each later header is written only when its value is present.
      /// One scratch buffer is reused, so xF runs before each use.
      /// </summary>
      protected internal override void WriteHeaders(EntryList json) {
        ByteBuffer3 value = new ByteBuffer3();

        AddHeader(json, "alg", this.GetAlgorithmName(), 2);

        string enc = GetEncryptionName();
        if (!StringUtils.ny(enc)) AddHeader(json, "enc", enc, 2);

        if (this.zip.xu() > 0) AddHeader(json, "zip", this.zip.xw(), 2);

        if (!ephemeralKey.IsEmpty()) {
          value.xF();
          WriteEphemeralKey(value);
          AddHeader(json, "epk", value.xw(), 0);
        }

        if (partyUInfo.xu() > 0) {
            value.xF();
            BufferCipher.WriteDeflatedBytes(partyUInfo.xg(), 0, partyUInfo.xu(), value);
            AddHeader(json, "apu", value.xw(), 2);
        }
        if (partyVInfo.xu() > 0) {
            value.xF();
            BufferCipher.WriteDeflatedBytes(partyVInfo.xg(), 0, partyVInfo.xu(), value);
            AddHeader(json, "apv", value.xw(), 2);
        }

        // A zero iteration count leaves out "p2c".
        if (this.pbesCount > 0) {
            value.xF();
            value.U(this.pbesCount);
            AddHeader(json, "p2c", value.xw(), 3);
        }
        if (pbes2Salt.v() > 0) {
            value.xF();
            BufferCipher.WriteDeflatedBytes(pbes2Salt.m(), 0, pbes2Salt.v(), value); //b64url encoded
            AddHeader(json, "p2s", value.xw(), 2);
        }
      }


      /// <summary>
      /// MemberwiseClone copies references, so the clone shares the ByteBuffer3, ByteBuffer2 and
      /// EcKey objects with the original, and changes through one show in the other.
      /// </summary>
      public override object Clone() {
        return MemberwiseClone();
      }


      /// <summary>
      /// Curve codes map as 0 to P-256, 1 to P-384, 2 to P-521 and 10 to secp256k1, and any other
      /// code throws 101. The coordinates come from components B and C, and "d" from component A,
      /// written only when a private part is present.
      /// </summary>
      public static void WriteEcJwk(EcKey _eckey, ByteBuffer3 edch) {
        int crvname1 = _eckey.GetFormat();
        string crvname2;
        if (crvname1 == 0) crvname2 = "P-256";
        else if (crvname1 == 1) crvname2 = "P-384";
        else if (crvname1 == 2) crvname2 = "P-521";
        else if (crvname1 == 10) crvname2 = "secp256k1";
        else throw new ArchiveException(101, "Invalid EC curve.");

        JsonWriter r = new JsonWriter(null, new object());
        r.WriteStartObject();
        r.WritePropertyAndToken("kty", "EC", 2);
        r.WritePropertyAndToken("crv", crvname2, 2);

        ByteBuffer3 hs = new ByteBuffer3();
        byte[] k1 = _eckey.GetComponentB();
        BufferCipher.WriteDeflatedBytes(k1, 0, k1.Length, hs);
        r.WritePropertyAndToken("x", hs.xw(), 2);

        byte[] k2 = _eckey.GetComponentC();
        hs.xF();
        BufferCipher.WriteDeflatedBytes(k2, 0, k2.Length, hs);
        r.WritePropertyAndToken("y", hs.xw(), 2);

        if (!_eckey.HasNoPrivateKey()) {
          byte[] k3 = _eckey.GetComponentA();
          hs.xF();
          BufferCipher.WriteDeflatedBytes(k3, 0, k3.Length, hs);
          r.WritePropertyAndToken("d", hs.xw(), 2);
        }

        r.WriteEndObject();
        edch.k(r.GetOutput());
      }


      /// <summary>
      /// Walks the children of the current node by path: "[1]" first, then "../[2]", "../[3]" and
      /// so on, until IsValidToken fails. Unknown keys and unknown curve names are ignored. A "kty"
      /// other than "EC" stops the walk early, keeping the members already read. The reader's
      /// original path is restored at the end, so the caller's position is unchanged.
      /// </summary>
      public static void ReadEcJwk(JsonWriter rr, EcKey _eckey)
      {
        ByteBuffer3 node = new ByteBuffer3();
        node.v(rr.GetPath());

        bool b;
        ByteBuffer3 hs = new ByteBuffer3();
        ByteBuffer3 path = new ByteBuffer3();
        int i = 1;
        ByteBuffer3 key = new ByteBuffer3();
        ByteBuffer3 value = new ByteBuffer3();

        path.v("[1]");
        b = rr.IsValidToken(path.xw());
        while (b) {
          // i is increased before the next path is built, so after "[1]" the next path is
          // "../[2]".
          i++;
          key.v(rr.GetCurrentText());
          value.v(rr.GetRecordEnd());
          if (key.Q("kty")) {
            if (!value.Q("EC")) break;
          }
          else if (key.Q("crv")) {
            if (value.Q("P-256"))
              _eckey.SetFormat(0);
            else if (value.Q("P-384"))
              _eckey.SetFormat(1);
            else if (value.Q("P-521"))
              _eckey.SetFormat(2);
            else if (value.Q("secp256k1"))
              _eckey.SetFormat(10);
          }
          else if (key.Q("x")) {
            hs.xF();
            BufferCipher.DecodeBase64UrlString(value.xw(), hs); //b64url decoding
            _eckey.SetComponentB(hs.xg(), 0, hs.xu());
          }
          else if (key.Q("y")) {
            hs.xF();
            BufferCipher.DecodeBase64UrlString(value.xw(), hs); //b64url decoding
            _eckey.SetComponentC(hs.xg(), 0, hs.xu());
          }
          else if (key.Q("d")) {
            hs.xF();
            BufferCipher.DecodeBase64UrlString(value.xw(), hs); //b64url decoding
            _eckey.SetComponentA(hs.xg(), 0, hs.xu());
          }
          path.v("../[");
          path.U(i);
          path.I(']');
          b = rr.IsValidToken(path.xw());
        }

        rr.SetPath(node.xw());
        value.xN();
        hs.xN();
      }


      /// <summary>
      /// Matching stops at the first equal name, so "RSA-OAEP-256" reaches its own branch only if Q
      /// does not also match "RSA-OAEP". AlgorithmName is the reverse table and gives "" for -1.
      /// </summary>
      private static int ParseAlgorithm(string str) {
        ByteBuffer3 buf = new ByteBuffer3();
        buf.v(str);
        if (buf.Q("RSA1_5")) return 0;
        else if (buf.Q("RSA-OAEP")) return 1;
        else if (buf.Q("RSA-OAEP-256")) return 2;
        else if (buf.Q("A128KW")) return 3;
        else if (buf.Q("A192KW")) return 4;
        else if (buf.Q("A256KW")) return 5;
        else if (buf.Q("dir"))  return 6;
        else if (buf.Q("ECDH-ES")) return 7;
        else if (buf.Q("ECDH-ES+A128KW")) return 8;
        else if (buf.Q("ECDH-ES+A192KW")) return 9;
        else if (buf.Q("ECDH-ES+A256KW")) return 10;
        else if (buf.Q("A128GCMKW")) return 11;
        else if (buf.Q("A192GCMKW")) return 12;
        else if (buf.Q("A256GCMKW")) return 13;
        else if (buf.Q("PBES2-HS256+A128KW")) return 14;
        else if (buf.Q("PBES2-HS384+A192KW")) return 15;
        else if (buf.Q("PBES2-HS512+A256KW")) return 16;
        else return -1;
      }

      private static string AlgorithmName(int o) {
        switch (o) {
          case 0: return "RSA1_5";
          case 1: return "RSA-OAEP";
          case 2: return "RSA-OAEP-256";
          case 3: return "A128KW";
          case 4: return "A192KW";
          case 5: return "A256KW";
          case 6: return "dir";
          case 7: return "ECDH-ES";
          case 8: return "ECDH-ES+A128KW";
          case 9: return "ECDH-ES+A192KW";
          case 10: return "ECDH-ES+A256KW";
          case 11: return "A128GCMKW";
          case 12: return "A192GCMKW";
          case 13: return "A256GCMKW";
          case 14: return "PBES2-HS256+A128KW";
          case 15: return "PBES2-HS384+A192KW";
          case 16: return "PBES2-HS512+A256KW";
          default: return "";
        }
      }

      private static int ParseEncryption(string str) {
        ByteBuffer3 buf = new ByteBuffer3();
        buf.v(str);
        if (buf.Q("A128CBC-HS256")) return 0;
        else if (buf.Q("A192CBC-HS384")) return 1;
        else if (buf.Q("A256CBC-HS512")) return 2;
        else if (buf.Q("A128GCM")) return 3;
        else if (buf.Q("A192GCM")) return 4;
        else if (buf.Q("A256GCM")) return 5;
        else return -1;
      }

      private static string EncryptionName(int o) {
          switch (o) {
          case 0: return "A128CBC-HS256";
          case 1: return "A192CBC-HS384";
          case 2: return "A256CBC-HS512";
          case 3: return "A128GCM";
          case 4: return "A192GCM";
          case 5: return "A256GCM";
          default: return "";
        }
      }

      /// <summary>
      /// Five is the length of the "[b64]" marker; the text after it is decoded into idb in place
      /// of the raw value. Text without the marker stays as given.
      /// </summary>
      private static void SetBinaryValue(string pwd, ByteBuffer3 idb) {
        idb.v(pwd);
        if (idb.G("[b64]") || idb.G("[B64]")) {
            ByteBuffer3 usr = new ByteBuffer3();
            usr.v(idb.Em(5));
            idb.xF();
            BufferCipher.DecodeBase64UrlString(usr.xw(), idb);
        }
      }
    }



    /// <summary>
    /// Holds a signing algorithm code and certificate-inclusion flags. WriteHeaders uses them to
    /// emit "alg" and, depending on the bits, certificate chain and thumbprint headers taken from
    /// signingKey.
    /// </summary>
    internal sealed class IJoseHeaderReader : JoseHeader {
      /// <summary>
      /// Algorithm code 0–12 for the names in ParseAlgorithm, 99 for "none", or -1 for an unknown
      /// name.
      /// </summary>
      private int _hashAlg;
      /// <summary>
      /// Bit flags read by the Includes checks: 1, 2, 4 and 8 are each tested separately, so
      /// several can be set at once.
      /// </summary>
      private int format;
      private ByteBuffer3 certificateName = new ByteBuffer3();

      public IJoseHeaderReader() {
        Reset();
      }

      public int GetInitVector() {
        return _hashAlg;
      }

      public void SetAlgorithm(int o) {
        _hashAlg = o;
      }

      public string GetAlgorithmName() {
        return AlgorithmName(_hashAlg);
      }

      public void AddX5t(string o) {
        _hashAlg = ParseAlgorithm(o);
      }


      public override void Reset() {
        base.Reset();

        _hashAlg = 0;
        format = 0;
        certificateName.xF();
      }

      public bool IsHmacAlgorithm() {
        return _hashAlg == 0 || _hashAlg == 1 || _hashAlg == 2;
      }

      /// <summary>
      /// True for the RS and PS codes (3–5 and 9–11).
      /// </summary>
      public bool ValidateCriticalHeaders() {
        return _hashAlg == 3 || _hashAlg == 4 || _hashAlg == 5 || _hashAlg == 9 || _hashAlg == 10 || _hashAlg == 11;
      }

      /// <summary>
      /// True for the ES codes 6–8 and 12, the last being ES256K.
      /// </summary>
      public bool IsEcdsaAlgorithm() {
        return _hashAlg == 6 || _hashAlg == 7 || _hashAlg == 8 || _hashAlg == 12;
      }

      public bool ClearCertificates() {
        return _hashAlg == 99;
      }

      public bool IsUnknownAlgorithm() {
        return _hashAlg == -1;
      }

      public void SetCertificateName(string o) {
        certificateName.v(o);
      }

      public string GetCertificateName() {
        return certificateName.xw();
      }

      public void SetIncludeFlags(int o) {
        format = o;
      }

      public int GetIncludeFlags() {
        return format;
      }

      public bool IncludesCertificate() {
        return (format & 1) != 0;
      }

      public bool IncludesCertificateChain() {
        return (format & 2) != 0;
      }

      public bool IncludesThumbprint() {
        return (format & 4) != 0;
      }

      public bool GetCertificateChain() {
        return (format & 8) != 0;
      }


      /// <summary>
      /// When any flag is set and the algorithm is RS, PS or ES, bits 1, 2 or 4 require a usable
      /// certificate in signingKey; otherwise error 205 is thrown. The base certificate list is
      /// then rebuilt from KeyFormatter.AS. Bit 1 adds an x5c entry only for those algorithms,
      /// while bits 2 and 4 derive thumbprints from the first list entry. Bit 8 throws 206 only
      /// after the other headers have already been added.
      /// </summary>
      protected internal override void WriteHeaders(EntryList json) {
        AddHeader(json, "alg", GetAlgorithmName(), 2);

        if (GetIncludeFlags() != 0 && (IsEcdsaAlgorithm() || ValidateCriticalHeaders())) {
          if ((IncludesCertificate() || IncludesCertificateChain() || IncludesThumbprint()) && (signingKey.ke() || StringUtils.ny(signingKey.ne()))) throw new ArchiveException(205, "Certificate must be set to " + "an X.509 certificate for the specified IncludeCertificateFormat.");
          base.ClearCertificates();

          EntryList certs = new EntryList();
          KeyFormatter.AS(signingKey, KeyFormatter.ul(this.certificateName.xw()), certs);
          for (int i = 0; i < certs.Count; i++) {
            AddCertificate(StringUtils.nP(((CertificateRef)certs[i]).ns()));
          }
        }


        StringList misc = base.GetCertificateChain();
        if (IncludesCertificate()) {
          if (ValidateCriticalHeaders() || IsEcdsaAlgorithm()) {
            ByteBuffer3 that = new ByteBuffer3();
            JoseHeader.WriteChainJson(misc, that);
            AddX5c(that.xw());
          }
        }
        if (IncludesCertificateChain()) {
          // Both thumbprint branches build a CertificateRef from entry 0 of the list, which is the
          // first certificate added above.
          CertificateRef that = new CertificateRef(7, misc.p(0), "", "*");
          SetX5t(that.kQ());
        }
        if (IncludesThumbprint()) {
          CertificateRef that = new CertificateRef(7, misc.p(0), "", "*");
          SetX5tS256(that.kM());
        }

        if (GetCertificateChain()) throw new ArchiveException(206, "JWK is not yet implemented for IncludeCertificateFormat.");
      }


      public override object Clone() {
        return MemberwiseClone();
      }

      /// <summary>
      /// "ES256K" is tested after "ES256"; its code 12 comes after 99 in the order of checks, but
      /// numbering is independent of that order.
      /// </summary>
      private static int ParseAlgorithm(string str) {
        ByteBuffer3 buf = new ByteBuffer3();
        buf.v(str);
        if (buf.Q("HS256")) return 0;
        else if (buf.Q("HS384")) return 1;
        else if (buf.Q("HS512")) return 2;
        else if (buf.Q("RS256")) return 3;
        else if (buf.Q("RS384")) return 4;
        else if (buf.Q("RS512")) return 5;
        else if (buf.Q("ES256")) return 6;
        else if (buf.Q("ES384")) return 7;
        else if (buf.Q("ES512")) return 8;
        else if (buf.Q("PS256")) return 9;
        else if (buf.Q("PS384")) return 10;
        else if (buf.Q("PS512")) return 11;
        else if (buf.Q("none")) return 99;
        else if (buf.Q("ES256K")) return 12;
        else return -1;
      }

      private static string AlgorithmName(int o) {
        switch (o) {
          case 0: return "HS256";
          case 1: return "HS384";
          case 2: return "HS512";
          case 3: return "RS256";
          case 4: return "RS384";
          case 5: return "RS512";
          case 6: return "ES256";
          case 7: return "ES384";
          case 8: return "ES512";
          case 9: return "PS256";
          case 10: return "PS384";
          case 11: return "PS512";
          case 99: return "none";
          case 12: return "ES256K";
        }
        return "";
      }
    }

#pragma warning restore 1591
}
