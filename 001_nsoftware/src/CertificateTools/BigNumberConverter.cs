using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace CertificateTools
{
    /// <summary>
    /// Big-endian integer byte helpers (written from their callers): leading-zero stripping of values and of
    /// RSA/DSA key fields, unsigned bytes of a BigIntValue, and the DER SEQUENCE { r, s } of a (EC)DSA signature.
    /// </summary>
    internal static class BigNumberConverter
    {
        /// <summary>value without its leading zero bytes (one byte kept for zero); null stays null.</summary>
        public static byte[] Normalize(byte[] value)
        {
            if (value == null) return null;
            int i = 0;
            while (i < value.Length - 1 && value[i] == 0) i++;
            byte[] r = new byte[value.Length - i];
            Array.Copy(value, i, r, 0, r.Length);
            return r;
        }

        public static void Normalize(ref RSAParameters key)
        {
            key.Modulus = Normalize(key.Modulus); key.Exponent = Normalize(key.Exponent); key.D = Normalize(key.D);
            key.P = Normalize(key.P); key.Q = Normalize(key.Q); key.DP = Normalize(key.DP); key.DQ = Normalize(key.DQ);
            key.InverseQ = Normalize(key.InverseQ);
        }
        public static void NormalizeRsa(ref RSAParameters key) { Normalize(ref key); }

        public static void NormalizeDsa(ref DSAParameters key)
        {
            key.P = Normalize(key.P); key.Q = Normalize(key.Q); key.G = Normalize(key.G); key.Y = Normalize(key.Y); key.X = Normalize(key.X);
        }

        /// <summary>Unsigned big-endian bytes of value.</summary>
        public static byte[] _jJc(BigIntValue value) { return Normalize(value.ToByteArray()); }

        /// <summary>DER SEQUENCE { INTEGER r, INTEGER s } of unsigned r and s.</summary>
        public static byte[] _Fjd(byte[] r, byte[] s)
        {
            return Asn1Der.Tlv(48, Asn1Der.Concat(new byte[][] { Asn1Der.Tlv(2, PositiveInteger(r)), Asn1Der.Tlv(2, PositiveInteger(s)) }));
        }

        /// <summary>Reads r and s (unsigned) of a DER (EC)DSA signature into parts; false when it is not one.</summary>
        public static bool _yLg(byte[] signature, BytePair parts)
        {
            try
            {
                if (signature == null || signature.Length < 8 || signature[0] != 48) return false;
                int t, start, length;
                Asn1Der.ReadHeader(signature, 0, out t, out start, out length);
                if (start + length != signature.Length) return false;
                List<KeyValuePair<int, byte[][]>> c = Asn1Der.Children(Asn1Der.Slice(signature, start, length));
                if (c.Count != 2 || c[0].Key != 2 || c[1].Key != 2) return false;
                parts.FirstBytes = Normalize(c[0].Value[0]);
                parts.SecondBytes = Normalize(c[1].Value[0]);
                return true;
            }
            catch (NativeException)
            {
                return false;
            }
        }

        private static byte[] PositiveInteger(byte[] value)
        {
            value = Normalize(value);
            if ((value[0] & 0x80) == 0) return value;
            byte[] r = new byte[value.Length + 1];
            Array.Copy(value, 0, r, 1, value.Length);
            return r;
        }
    }
}
