/*
 * Models a JOSE encryption header, the kind JWE uses. It holds the key-management algorithm and
 * content-encryption algorithm as integer codes and maps them to and from their standard names.
 * Binary parameters are kept in pC/pp buffers: compression, party U and V info, the ephemeral EC
 * key, and the PBES2 salt and count. vn writes only the parameters that are set into an Ob header.
 * The static p and G convert an ephemeral key between uw and an EC JSON Web Key. Call TT before
 * reusing an instance so that every field returns to its zero/empty state.
 */
using System.Security.Cryptography.X509Certificates;

namespace ipc200V
{
    internal sealed class bxA : uZ
    {
        /// <summary>
        /// Codes 0..16 are the ones ParseKeyAlgorithm assigns, and -1 means an unrecognized name.
        /// </summary>
        private int keyAlgorithm;

        /// <summary>
        /// Codes 0..5 are the ones ParseContentAlgorithm assigns, and -1 means an unrecognized
        /// name.
        /// </summary>
        private int contentAlgorithm;

        /// <summary>
        /// Written to the header as p2c only when greater than zero.
        /// </summary>
        private int pbes2Count;

        /// <summary>
        /// Optional override of the content key length. u() uses it only when it is positive.
        /// </summary>
        private int contentKeyLength;

        private pC compression = new pC(); // "zip"

        private pC partyUInfo = new pC(); // "apu"

        private pC partyVInfo = new pC(); // "apv"

        /// <summary>
        /// The ephemeral public key, serialized by the static p as the epk JSON object.
        /// </summary>
        private uw ephemeralKey = new uw(); // "epk"

        private pp pbes2Salt = new pp(); // "p2s"

        public bxA()
        {
            // The constructor goes through TT so that a fresh instance and a reset instance start
            // from the same state.
            TT();
        }

        public int N() 
        {
            return keyAlgorithm;
        }
        public string k()
        {
            // An unrecognized code yields an empty string, so vn then writes alg with an empty
            // value.
            return KeyAlgorithmName(keyAlgorithm);
        }
        public void R(int value)
        {
            keyAlgorithm = value;
        }
        /// <summary>
        /// The name is matched against the fixed table in ParseKeyAlgorithm. Any other text stores
        /// -1, which kk() reports.
        /// </summary>
        public void N(string value)
        {
            keyAlgorithm = ParseKeyAlgorithm(value);
        }
        public void I(string value)
        {
            compression.p(value);
        }
        public string y()
        {
            return compression.t();
        }
        public void k(string value)
        {
            // Accepts either plain text or a "[b64]"-tagged encoded string; SetBinaryValue handles
            // both forms.
            SetBinaryValue(value, partyUInfo);
        }
        public void D(byte[] value)
        {
            partyUInfo.m(value);
        }
        public byte[] j()
        {
            return partyUInfo.b();
        }
        public string x()
        {
            return partyUInfo.t();
        }
        public void x(string value)
        {
            SetBinaryValue(value, partyVInfo);
        }
        public void p(byte[] value)
        {
            partyVInfo.m(value);
        }
        public byte[] V() 
        {
            return partyVInfo.b();
        }
        public string c()
        {
            return partyVInfo.t();
        }
        public void m(SC value)
        {
            // Parses a JWK JSON node into the ephemeral key through the static G. Fields already
            // on the key are overwritten only for the members present.
            G(value, ephemeralKey);
        }
        public void F(uw value)
        {
            ephemeralKey.c(value);
        }
        public void l(pC value)
        {
            // Serializes the ephemeral key as JWK JSON into value through the static p.
            p(ephemeralKey, value);
        }
        public uw I()
        {
            return ephemeralKey;
        }
        public void b(byte[] value)
        {
            pbes2Salt.R(value);
        }
        public byte[] s() 
        {
            return pbes2Salt.x();
        }
        public void gY(int value)
        {
            pbes2Count = value;
        }
        public int H() 
        {
            return pbes2Count;
        }
        public void gg(string value)
        {
            gS(ParseContentAlgorithm(value));
        }
        public void gS(int value) 
        {
            contentAlgorithm = value;
        }
        public int b() 
        {
            return contentAlgorithm;
        }
        public string t()
        {
            return ContentAlgorithmName(contentAlgorithm);
        }
        /// <summary>
        /// base.TT runs first, then this class clears its own buffers and zeroes every integer
        /// field. Afterwards keyAlgorithm and contentAlgorithm are 0, so k() and t() report RSA1_5
        /// and A128CBC-HS256 rather than an unknown value.
        /// </summary>
        public override void TT() {
            base.TT();
            compression.x();
            partyUInfo.x();
            partyVInfo.x();
            ephemeralKey.s();
            pbes2Salt.s();
            pbes2Count = 0;
            keyAlgorithm = 0;
            contentAlgorithm = 0;
            contentKeyLength = 0;
        }
        public int u() {
            // Example: with contentKeyLength 0 and contentAlgorithm 5 (A256GCM), this returns m()
            // = 32.
            return (contentKeyLength > 0) ? contentKeyLength : this.m();
        }
        /// <summary>
        /// Returns the content key size in bytes. For the CBC-HS codes this is the AES key and the
        /// HMAC key together: A128CBC-HS256 is 16 + 16 = 32. The GCM codes need only the AES key,
        /// for example 16 for A128GCM. Any other code, including -1, falls through to 16.
        /// </summary>
        public int m() {
            switch (contentAlgorithm)
            {
                case 0:
                    return 32;
                case 1:
                    return 48;
                case 2:
                    return 64;
                case 3:
                    return 16;
                case 4:
                    return 24;
                case 5:
                    return 32;
            }
            return 16;
        }
        /// <summary>
        /// PBES2 key wrapping, codes 14 to 16.
        /// </summary>
        public bool G() 
        {
            return keyAlgorithm == 14 || keyAlgorithm == 15 || keyAlgorithm == 16;
        }
        /// <summary>
        /// Direct use of a shared key ("dir").
        /// </summary>
        public bool F() 
        {
            return keyAlgorithm == 6;
        }
        /// <summary>
        /// The RSA family, codes 0 to 2.
        /// </summary>
        public bool p() 
        {
            return keyAlgorithm == 0 || keyAlgorithm == 1 || keyAlgorithm == 2;
        }
        /// <summary>
        /// The ECDH-ES family, codes 7 to 10, whether bare or with AES key wrap.
        /// </summary>
        public bool R() 
        {
            return keyAlgorithm == 7 || keyAlgorithm == 8 || keyAlgorithm == 9 || keyAlgorithm == 10;
        }
        /// <summary>
        /// AES key wrap, codes 3 to 5.
        /// </summary>
        public bool O() 
        {
            return keyAlgorithm == 3 || keyAlgorithm == 4 || keyAlgorithm == 5;
        }
        /// <summary>
        /// AES-GCM key wrap, codes 11 to 13.
        /// </summary>
        public bool kN() 
        {
            return keyAlgorithm == 11 || keyAlgorithm == 12 || keyAlgorithm == 13;
        }
        public bool kk() 
        {
            return keyAlgorithm == -1;
        }
        public bool kL()
        {
            // GCM content encryption, codes 3 to 5. ky() covers the CBC-HS codes 0 to 2, and kj()
            // covers an unrecognized name.
            return contentAlgorithm == 3 || contentAlgorithm == 4 || contentAlgorithm == 5;
        }
        public bool ky()
        {
            return contentAlgorithm == 0 || contentAlgorithm == 1 || contentAlgorithm == 2;
        }
        public bool kj()
        {
            return contentAlgorithm == -1;
        }

        /// <summary>
        /// The same buffer is reused for every parameter, and x() is called on it before each one
        /// is filled. alg is always written. enc is written only when pG.hu rejects its name, and
        /// each remaining parameter is written only when its buffer length or count is positive.
        /// </summary>
        protected internal override void vn(Ob header) {
            pC buffer = new pC();
            uZ.j(header, "alg", k(), 2);
            string encryption = this.t();
            if (!pG.hu(encryption))
            {
                uZ.j(header, "enc", encryption, 2);
            }
            if (compression.u() > 0)
            {
                uZ.j(header, "zip", compression.t(), 2);
            }
            // epk is written only when ephemeralKey.u() is false. Its JSON text is produced by l
            // and passed with a different last argument than the other parameters.
            if (!ephemeralKey.u())
            {
                buffer.x();
                this.l(buffer);
                uZ.j(header, "epk", buffer.t(), 0);
            }
            if (partyUInfo.u() > 0)
            {
                buffer.x();
                // apu is not written as the raw stored bytes. They are run through Zt.j first, and
                // the same holds for apv and p2s below.
                Zt.j(partyUInfo.b(), 0, partyUInfo.u(), buffer);
                uZ.j(header, "apu", buffer.t(), 2);
            }
            if (partyVInfo.u() > 0)
            {
                buffer.x();
                Zt.j(partyVInfo.b(), 0, partyVInfo.u(), buffer);
                uZ.j(header, "apv", buffer.t(), 2);
            }
            if (pbes2Count > 0)
            {
                buffer.x();
                // The count goes through the buffer so that it can be passed as a string, with the
                // last argument 3 instead of 2.
                buffer.I(pbes2Count);
                uZ.j(header, "p2c", buffer.t(), 3);
            }
            if (pbes2Salt.R() > 0)
            {
                buffer.x();
                Zt.j(pbes2Salt.x(), 0, pbes2Salt.R(), buffer);
                uZ.j(header, "p2s", buffer.t(), 2);
            }
        }
        /// <summary>
        /// MemberwiseClone copies references, so the clone shares the same pC, uw and pp instances
        /// with the original.
        /// </summary>
        public override object Clone() { return this.MemberwiseClone(); }
        /// <summary>
        /// Builds an EC JWK object with kty, crv, x, y and, unless key.R() is true, the private
        /// value d. Each coordinate goes through Zt.j and is written as text. Curve code 0 gives
        /// P-256 and 1 gives P-384; any other code falls back to P-521.
        /// </summary>
        public static void p(uw key, pC output)
        {
            int curve = key.F();
            string curveName;
            if (curve == 0)
            {
                curveName = "P-256";
            }
            else if (curve == 1)
            {
                curveName = "P-384";
            }
            else
            {
                curveName = "P-521";
            }
            SC json = new SC(null, new object());
            json.l();
            json.G("kty", "EC", 2);
            json.G("crv", curveName, 2);
            pC encoded = new pC();
            byte[] xCoordinate = key.H();
            Zt.j(xCoordinate, 0, xCoordinate.Length, encoded);
            json.G("x", encoded.t(), 2);
            byte[] yCoordinate = key.e();
            encoded.x();
            Zt.j(yCoordinate, 0, yCoordinate.Length, encoded);
            json.G("y", encoded.t(), 2);
            if (!key.R())
            {
                byte[] privateValue = key.j();
                encoded.x();
                Zt.j(privateValue, 0, privateValue.Length, encoded);
                json.G("d", encoded.t(), 2);
            }
            json.b();
            output.R(json.N());
        }
        /// <summary>
        /// Walks the children of the current JSON node one by one. The path starts at "[1]"; after
        /// the first member index becomes 2 and the path becomes "../[2]", and so on until json.m
        /// rejects the path. The starting position from json.D() is saved and restored at the end
        /// so that the caller's position is unchanged.
        /// </summary>
        public static void G(SC json, uw key) 
        {
            pC savedPath = new pC();
            savedPath.p(json.D());
            pC decoded = new pC();
            pC path = new pC();
            path.p("[1]");
            int index = 1;
            pC name = new pC();
            pC value = new pC();
            while (json.m(path.t()))
            {
                index++;
                name.p(json.I());
                value.p(json.x());
                if (name.b("kty"))
                {
                    // A kty other than EC stops the walk, and any members after it are not read.
                    if (!value.b("EC"))
                    {
                        break;
                    }
                }
                else if (name.b("crv"))
                {
                    if (value.b("P-256"))
                    {
                        key.b(0);
                    }
                    else if (value.b("P-384"))
                    {
                        key.b(1);
                    }
                    else
                    {
                        // Any unrecognized curve name is stored as code 2, the same code that p
                        // maps back to P-521.
                        key.b(2);
                    }
                }
                else if (name.b("x"))
                {
                    decoded.x();
                    Zt.w(value.t(), decoded);
                    key.k(decoded.b(), 0, decoded.u());
                }
                else if (name.b("y"))
                {
                    decoded.x();
                    Zt.w(value.t(), decoded);
                    key.R(decoded.b(), 0, decoded.u());
                }
                else if (name.b("d"))
                {
                    decoded.x();
                    Zt.w(value.t(), decoded);
                    key.m(decoded.b(), 0, decoded.u());
                }
                // The path is rebuilt from scratch each round, so it always names a sibling of the
                // member just read.
                path.p("../[");
                path.I(index);
                path.F(']');
            }
            json.x(savedPath.t());
            value.H();
            decoded.H();
        }
        private static int ParseKeyAlgorithm(string value)
        {
            pC name = new pC();
            name.p(value);
            // Matching is done through pC.b against this fixed list of names. The codes are the
            // exact inverse of KeyAlgorithmName.
            if (name.b("RSA1_5"))return 0;
            if (name.b("RSA-OAEP"))return 1;
            if (name.b("RSA-OAEP-256"))return 2;
            if (name.b("A128KW"))return 3;
            if (name.b("A192KW"))return 4;
            if (name.b("A256KW"))return 5;
            if (name.b("dir"))return 6;
            if (name.b("ECDH-ES"))return 7;
            if (name.b("ECDH-ES+A128KW"))return 8;
            if (name.b("ECDH-ES+A192KW"))return 9;
            if (name.b("ECDH-ES+A256KW"))return 10;
            if (name.b("A128GCMKW"))return 11;
            if (name.b("A192GCMKW"))return 12;
            if (name.b("A256GCMKW"))return 13;
            if (name.b("PBES2-HS256+A128KW"))return 14;
            if (name.b("PBES2-HS384+A192KW"))return 15;
            if (name.b("PBES2-HS512+A256KW"))return 16;
            return -1;
        }
        private static string KeyAlgorithmName(int value)
        {
            switch (value)
            {
                case 0:
                    return "RSA1_5";
                case 1:
                    return "RSA-OAEP";
                case 2:
                    return "RSA-OAEP-256";
                case 3:
                    return "A128KW";
                case 4:
                    return "A192KW";
                case 5:
                    return "A256KW";
                case 6:
                    return "dir";
                case 7:
                    return "ECDH-ES";
                case 8:
                    return "ECDH-ES+A128KW";
                case 9:
                    return "ECDH-ES+A192KW";
                case 10:
                    return "ECDH-ES+A256KW";
                case 11:
                    return "A128GCMKW";
                case 12:
                    return "A192GCMKW";
                case 13:
                    return "A256GCMKW";
                case 14:
                    return "PBES2-HS256+A128KW";
                case 15:
                    return "PBES2-HS384+A192KW";
                case 16:
                    return "PBES2-HS512+A256KW";
                default:
                    return "";
            }
        }
        private static int ParseContentAlgorithm(string value)
        {
            pC name = new pC();
            name.p(value);
            if (name.b("A128CBC-HS256"))return 0;
            if (name.b("A192CBC-HS384"))return 1;
            if (name.b("A256CBC-HS512"))return 2;
            if (name.b("A128GCM"))return 3;
            if (name.b("A192GCM"))return 4;
            if (name.b("A256GCM"))return 5;
            return -1;
        }
        private static string ContentAlgorithmName(int value)
        {
            switch (value)
            {
                case 0:
                    return "A128CBC-HS256";
                case 1:
                    return "A192CBC-HS384";
                case 2:
                    return "A256CBC-HS512";
                case 3:
                    return "A128GCM";
                case 4:
                    return "A192GCM";
                case 5:
                    return "A256GCM";
                default:
                    return "";
            }
        }
        /// <summary>
        /// When target matches either form of the "[b64]" marker tested here, the text from offset
        /// 5 on (the marker's length) is decoded by Zt.w into target, replacing the tagged string.
        /// Otherwise the value stays as given.
        /// </summary>
        private static void SetBinaryValue(string value, pC target)
        {
            target.p(value);
            if (target.gY("[b64]") || target.gY("[B64]"))
            {
                pC encoded = new pC();
                encoded.p(target.gD(5));
                target.x();
                Zt.w(encoded.t(), target);
            }
        }
    }
}
