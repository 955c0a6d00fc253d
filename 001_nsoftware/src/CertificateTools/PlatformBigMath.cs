using System;

namespace CertificateTools
{
    /// <summary>
    /// The Diffie-Hellman arithmetic of CryptoFacade's FIPS and platform modes, on the framework's
    /// random source and big integers.
    /// </summary>
    internal static class PlatformBigMath
    {
        /// <summary>A random exponent of bits/8 bytes and generator^exponent mod modulus.</summary>
        public static BigIntValue[] GenerateExponentPair(BigIntValue generator, BigIntValue modulus, int bits)
        {
            byte[] random = new byte[bits / 8];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                rng.GetBytes(random);
            }
            BigIntValue exponent = new BigIntValue(1, random);
            return new BigIntValue[] { exponent, generator.ModPow(exponent, modulus) };
        }

        /// <summary>
        /// value^exponent mod modulus, as an unsigned big-endian number padded to the modulus
        /// length (the form the platform DH agreement gives). auxiliary (the generator) is not
        /// needed for the arithmetic.
        /// </summary>
        public static byte[] ModPow(BigIntValue value, BigIntValue exponent, BigIntValue modulus, BigIntValue auxiliary)
        {
            byte[] result = value.ModPow(exponent, modulus).ToUnsignedByteArray();
            int length = modulus.ToUnsignedByteArray().Length;
            if (result.Length >= length) return result;
            byte[] padded = new byte[length];
            Array.Copy(result, 0, padded, length - result.Length, result.Length);
            return padded;
        }
    }
}
