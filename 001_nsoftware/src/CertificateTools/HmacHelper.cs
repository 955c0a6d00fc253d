using System;
using System.Numerics;

namespace CertificateTools
{
    /// <summary>
    /// The Blowfish-based hash of bcrypt_pbkdf (the OpenSSH private-key KDF), written from its caller: BcryptHash
    /// keys an expensive Blowfish schedule with the SHA-512 digests of password and salt (64 rounds) and encrypts
    /// "OxychromaticBlowfishSwatDynamite" 64 times into 32 output bytes (little-endian words). The initial
    /// Blowfish state is the hexadecimal fraction of pi, computed once.
    /// </summary>
    internal static class HmacHelper
    {
        private const int Rounds = 16;
        private static uint[] initialState;
        private static readonly object stateLock = new object();

        public static void BcryptHash(byte[] sha2pass, byte[] sha2salt, byte[] output)
        {
            uint[] p = new uint[Rounds + 2];
            uint[][] s = { new uint[256], new uint[256], new uint[256], new uint[256] };
            uint[] init = InitialState();
            Array.Copy(init, 0, p, 0, p.Length);
            for (int i = 0; i < 4; i++) Array.Copy(init, p.Length + 256 * i, s[i], 0, 256);

            ExpandState(p, s, sha2salt, sha2pass);
            for (int i = 0; i < 64; i++)
            {
                ExpandState(p, s, null, sha2salt);
                ExpandState(p, s, null, sha2pass);
            }

            byte[] text = System.Text.Encoding.ASCII.GetBytes("OxychromaticBlowfishSwatDynamite");
            uint[] cdata = new uint[8];
            int j = 0;
            for (int i = 0; i < cdata.Length; i++) cdata[i] = StreamToWord(text, ref j);
            for (int i = 0; i < 64; i++)
                for (int k = 0; k < cdata.Length; k += 2) Encipher(p, s, ref cdata[k], ref cdata[k + 1]);
            for (int i = 0; i < cdata.Length; i++)
            {
                output[4 * i + 3] = (byte)(cdata[i] >> 24);
                output[4 * i + 2] = (byte)(cdata[i] >> 16);
                output[4 * i + 1] = (byte)(cdata[i] >> 8);
                output[4 * i] = (byte)cdata[i];
            }
        }

        /// <summary>Blowfish_expandstate (data given) or Blowfish_expand0state (data null).</summary>
        private static void ExpandState(uint[] p, uint[][] s, byte[] data, byte[] key)
        {
            int j = 0;
            for (int i = 0; i < p.Length; i++) p[i] ^= StreamToWord(key, ref j);
            j = 0;
            uint left = 0, right = 0;
            for (int i = 0; i < p.Length; i += 2)
            {
                if (data != null) { left ^= StreamToWord(data, ref j); right ^= StreamToWord(data, ref j); }
                Encipher(p, s, ref left, ref right);
                p[i] = left;
                p[i + 1] = right;
            }
            for (int b = 0; b < 4; b++)
            {
                for (int k = 0; k < 256; k += 2)
                {
                    if (data != null) { left ^= StreamToWord(data, ref j); right ^= StreamToWord(data, ref j); }
                    Encipher(p, s, ref left, ref right);
                    s[b][k] = left;
                    s[b][k + 1] = right;
                }
            }
        }

        private static uint StreamToWord(byte[] data, ref int j)
        {
            uint word = 0;
            for (int i = 0; i < 4; i++)
            {
                if (j >= data.Length) j = 0;
                word = (word << 8) | data[j++];
            }
            return word;
        }

        private static uint F(uint[][] s, uint x)
        {
            return ((s[0][x >> 24] + s[1][(x >> 16) & 0xFF]) ^ s[2][(x >> 8) & 0xFF]) + s[3][x & 0xFF];
        }

        private static void Encipher(uint[] p, uint[][] s, ref uint xl, ref uint xr)
        {
            uint l = xl ^ p[0], r = xr;
            for (int i = 1; i <= Rounds; i += 2)
            {
                r ^= F(s, l) ^ p[i];
                l ^= F(s, r) ^ p[i + 1];
            }
            xl = r ^ p[Rounds + 1];
            xr = l;
        }

        /// <summary>The 18 + 1024 words of pi's hexadecimal fraction (Machin's formula in fixed point).</summary>
        private static uint[] InitialState()
        {
            lock (stateLock)
            {
                if (initialState != null) return initialState;
                int words = Rounds + 2 + 1024;
                int bits = words * 32 + 64;
                BigInteger one = BigInteger.One << bits;
                BigInteger pi = 16 * ArcTanInverse(5, one) - 4 * ArcTanInverse(239, one);
                BigInteger fraction = (pi - (3 * one)) >> 64;
                uint[] state = new uint[words];
                BigInteger mask = uint.MaxValue;
                for (int i = words - 1; i >= 0; i--)
                {
                    state[i] = (uint)(fraction & mask);
                    fraction >>= 32;
                }
                initialState = state;
                return state;
            }
        }

        private static BigInteger ArcTanInverse(int x, BigInteger one)
        {
            BigInteger x2 = x * x;
            BigInteger term = one / x;
            BigInteger sum = term;
            for (int n = 1; !term.IsZero; n++)
            {
                term /= x2;
                BigInteger t = term / (2 * n + 1);
                sum = (n & 1) == 1 ? sum - t : sum + t;
            }
            return sum;
        }
    }
}
