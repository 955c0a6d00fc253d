/*
 * Qvj is a set of stateless static helpers. They cover fixed-width numeric fields, two-byte
 * length-prefixed framing, feeding hash blocks, hash names by code, character and hex checks,
 * encoding and decoding through jXY, key parsing and reading whole streams. Crypto, format and I/O
 * failures are rethrown as jAv with numeric codes.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ipc220B
{
    internal sealed class Qvj
    {
        /// <summary>
        /// Fills an nSize-byte array from value with jAU.FP and appends it; O(jEW, jEW) uses this
        /// with size 2.
        /// </summary>
        public static void G(jEW output, long value, int nSize)
        {
            byte[] t = new byte[nSize];

            jAU.FP(value, t, 0, nSize);
            output.s(t);
        }

        public static int O(byte[] inBuf, int start, int len)
        {
            return jAU.W(inBuf, start, len);
        }

        public static void G(jEW buf, int val)
        {
            buf.s(jvY.c(val));
        }

        public static void H(jEW buffer)
        {
            while ((buffer.N() > 0) &&
                (buffer.QG(0) == 0))
            {
                buffer.QF(1);
            }
        }

        /// <summary>
        /// With g false the block is hashed with the input array also given as output at the same
        /// offset, which HashAlgorithm.TransformBlock allows. With g true the last block is
        /// processed and the result appended to buf.
        /// </summary>
        public static void Q(HashAlgorithm pHash, byte[] data, int len, bool g, jEW buf)
        {
            try
            {
                if (g)
                {
                    pHash.TransformFinalBlock(data, 0, len);
                    buf.c(jvY.Q(pHash), jvY.K(pHash)); // doesn't need to reverse the byte array
                }
                else
                {
                    pHash.TransformBlock(data, 0, len, data, 0);
                }
            }
            catch (CryptographicException lt2)
            {
                throw new jAv(lt2);
            }
        }

        public static bool W(string value)
        {
            Qkf t = new Qkf(value);
            bool returnC = t.Y();
            return returnC;
        }

        /// <summary>
        /// Codes 0 to 8 each name a hash algorithm; any other code returns an empty string.
        /// </summary>
        public static string B(int alg)
        {
            switch (alg)
            {
                case 0:
                    return "SHA1";
                case 1:
                    return "SHA224";
                case 2:
                    return "SHA256";
                case 3:
                    return "SHA384";
                case 4:
                    return "SHA512";
                case 5:
                    return "RIPEMD160";
                case 6:
                    return "MD2";
                case 7:
                    return "MD5";
                case 8:
                    return "MD5SHA1";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Writes the name's size as a two-byte field followed by the name bytes; p(jEW, jEW) reads
        /// this layout back.
        /// </summary>
        public static void O(jEW output, jEW pRawSignKeyName)
        {
            jEW lenBuf = new jEW();

            G(lenBuf, pRawSignKeyName.N(), 2);

            output.O(lenBuf.H(), lenBuf.N());
            output.O(pRawSignKeyName.H(), pRawSignKeyName.N());
        }

        /// <summary>
        /// Reads the two-byte count through O and copies that many bytes starting at offset 2. It
        /// then removes count plus 2 from the input, so repeated calls walk a sequence of framed
        /// fields.
        /// </summary>
        public static void p(jEW input, jEW output)
        {
            int nSizeLen = O(input.H(), 0, 2);
            output.c(input.Qk(2), nSizeLen);
            input.QF(nSizeLen + 2);
        }

        public static void p(byte[] data, int length, jEW output)
        {
            output.W(jAU.oC(jAU.L(8, data, 0, length, true)));
        }

        public static void I(byte[] bytes, int encoding, string str, jEW buf)
        {
            buf.s(jAU.I(bytes, str));
        }

        public static void M(string vt, string encoding, jEW PwdBuf)
        {
            PwdBuf.s(jAU.O(jAU.ok(vt), encoding));
        }

        /// <summary>
        /// ASCII letters and digits only, so '_' and 'é' both return false.
        /// </summary>
        public static bool V(char htq)
        {
            if (((htq >= 'a') && (htq <= 'z')) ||
                    ((htq >= 'A') && (htq <= 'Z')) ||
                    ((htq >= '0') && (htq <= '9')))
                return true;
            return false;
        }

        public static void M(string vt, jEW rawValue)
        {
            // An odd-length string is ignored without error, leaving rawValue unchanged.
            if ((vt.Length % 2) != 0)
                return;

            rawValue.s(jAU.L(8, jAU.ok(vt)));
        }

        /// <summary>
        /// True only for even length with every character in 0-9, a-f or A-F: "0a1F" passes, "abc"
        /// fails on length and "0g" fails on the g. An empty string passes.
        /// </summary>
        public static bool p(string vt)
        {
            if ((vt.Length % 2) != 0)
                return false;

            for (int i = 0; i < vt.Length; i++)
            {
                char ch = vt[i];
                bool isHex = (ch >= 'a' && ch <= 'f')
                             || (ch >= 'A' && ch <= 'F')
                             || (ch >= '0' && ch <= '9');
                if (!isHex)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false only when QD finds "-----BEGIN" after Y() and e() have been applied to the
        /// buffer.
        /// </summary>
        public static bool j(string s)
        {
            jEW buf = new jEW();
            buf.W(s);
            buf.Y();
            buf.e();
            if (buf.QD("-----BEGIN"))
                return false;

            return true;
        }

        /// <summary>
        /// A CryptographicException from key parsing is rethrown as jAv 101 carrying the same
        /// message.
        /// </summary>
        public static AsymmetricAlgorithm T(string keyData)
        {
            try
            {
                return jvY.V(keyData);
            }
            catch (CryptographicException ex)
            {
                throw new jAv(101, ex.Message);
            }
        }

        public static void Q(byte[] pR, int offset, int length, jEW output)
        {
            output.s(jAU.Fo(8, pR, offset, length));
        }

        public static void Y(string value, jEW encoded)
        {
            byte[] t = jAU.ok(value);
            H(t, 0, t.Length, encoded);
        }

        /// <summary>
        /// Errors from Z are swallowed here and in r, so whatever jXY holds is appended even after
        /// a failed run; a and N let such errors propagate.
        /// </summary>
        public static void H(byte[] data, int offset, int count, jEW bp)
        {
            jXY encoder = new jXY(null, new object());
            encoder.QQ(false);
            encoder.QL(false);
            encoder.d(data, offset, count);
            encoder.B(14);
            try
            {
                encoder.Z(2);
            }
            catch (jAv)
            {
            }
            bp.s(encoder.L());
        }

        public static void I(string value, jEW bp)
        {
            byte[] t = jAU.ok(value);
            r(t, 0, t.Length, 14, bp);
        }

        /// <summary>
        /// Any character outside A-Z, a-z, 0-9, '-' and '_' throws jAv 502 before the value reaches
        /// I.
        /// </summary>
        public static void W(string value, jEW bp)
        {
            if (!K(value))
                throw new jAv(502, "Invalid character in base64url string.");

            I(value, bp);
        }

        public static void r(byte[] data, int offset, int count, int format, jEW bp)
        {
            jXY encoder = new jXY(null, new object());
            encoder.L(data, offset, count);
            encoder.B(format);
            try
            {
                encoder.Z(1);
            }
            catch (jAv)
            {
            }
            bp.s(encoder.B());
        }

        /// <summary>
        /// Null and empty strings count as valid because the loop never runs.
        /// </summary>
        public static bool K(string value)
        {
            int length = value == null ? 0 : value.Length;

            for (int i = 0; i < length; i++)
            {
                char ch = value[i];
                bool invalid = !((ch >= 'a' && ch <= 'z')
                                 || (ch >= 'A' && ch <= 'Z')
                                 || (ch >= '0' && ch <= '9')
                                 || (ch == '-')
                                 || (ch == '_'));
                if (invalid)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Any value other than 1, 2 or 3 maps to -1, which a and N turn into jAv 500; a and N
        /// handle 0 themselves, so 0 never reaches this method.
        /// </summary>
        private static int ToEncodingFormat(int alg)
        {
            if (alg == 1) // Base64
            {
                return 1;
            }
            else if (alg == 2) // UU encoded
            {
                return 8;
            }
            else if (alg == 3) // XX encoded
            {
                return 14;
            }
            else
            {
                return -1;
            }
        }


        public static void Y(jEY buf, int format, jEY cp)
        {
            cp.H(a(format, buf.p(), 0, buf.U()));
        }

        /// <summary>
        /// Format 0 goes straight to jAU.Q. Formats 1 to 3 run jXY with the mapped format and Z(1),
        /// and any other value throws 500.
        /// </summary>
        public static byte[] a(int customSpecial, byte[] input, int start, int size)
        {
            if (customSpecial == 0)
            {
                return jAU.Q(input, start, size);
            }
            else
            {
                int encodngAlg = ToEncodingFormat(customSpecial);

                if (encodngAlg == -1)
                {
                    throw new jAv(500,"Unsupported encoding format.");
                }
                jXY encoder = new jXY(null, new object());

                encoder.L(input, start, size);
                encoder.B(encodngAlg);
                encoder.Z(1);
                return encoder.B();
            }
        }

        /// <summary>
        /// Counterpart of a: 0 goes to jAU.Q, and 1 to 3 run jXY with QL(true), d and Z(2),
        /// returning L(). Other values throw 500.
        /// </summary>
        public static byte[] N(int customSpecial, byte[] input, int start, int size)
        {
            if (customSpecial == 0)
            {
                return jAU.Q(input, start, size);
            }
            else
            {
                int dec = ToEncodingFormat(customSpecial);

                if (dec == -1)
                {
                    throw new jAv(500, "Unsupported encoding format.");
                }
                jXY decoder = new jXY(null, new object());
                decoder.QL(true);
                decoder.d(input, start, size);

                decoder.B(dec);
                decoder.Z(2);
                return decoder.L();
            }
        }

        public static long s(string value)
        {
            Qkf parser = new Qkf(value);
            return parser.W();
        }

        /// <summary>
        /// Reads in 262144-byte (256 KiB) chunks until ow returns 0 or less, appending only the r
        /// bytes read each time. An IOException becomes jAv 104.
        /// </summary>
        public static void e(QEE stream, jEW buf)
        {
            int r = 0;

            byte[] chunk = new byte[262144];

            try
            {
                while ((r = stream.ow(chunk)) > 0)
                {
                    buf.O(chunk, r);
                }
            }
            catch (System.IO.IOException ol)
            {
                throw new jAv(104,"An I/O exception has occurred: " + jAv.d(ol));
            }
        }

    }

}
