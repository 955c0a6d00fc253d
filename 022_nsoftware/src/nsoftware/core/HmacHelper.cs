/*
 * Computes an HMAC-style tag over a 64-byte block as hash((key XOR 0x5C) || hash((key XOR 0x36) ||
 * message)), using the caller's hash algorithm for both passes.
 */
using System;
using nsoftware.core.j2cs;
namespace nsoftware.core
{
    internal class HmacHelper
    {

        /// <summary>
        /// Only key bytes 0 to 63 are read, so key must hold at least 64 bytes; a shorter key
        /// throws IndexOutOfRangeException.
        /// </summary>
        internal static byte[] ComputeHmac(System.Security.Cryptography.HashAlgorithm hash, byte[] key, byte[] message)
        {


            byte[] ipth = new byte[64];
            int i = 0;
            for (; i < 64; i++)
            {
                ipth[i] = (byte)(key[i] ^ 0x36);
            }

            byte[] hashOfInnerPad;
            byte[] opth;
            {
                hashOfInnerPad = new byte[64 + message.Length];
                ipn80a.a(ipth, 0, hashOfInnerPad, 0, 64);

                for (i = 0; i < 64; i++)
                {
                    // The ipth buffer is reused here to hold the outer pad.
                    ipth[i] = (byte)(key[i] ^ 0x5C);
                }
                ipn80a.a(message, 0, hashOfInnerPad, 64, message.Length);
                opth = new byte[64];
                Array.Copy(ipth, 0, opth, 0, 64);
            }
            var hashOfOpth = hash.ComputeHash(hashOfInnerPad);

            // Hash opth with the previous hash and return
            {
                // The inner digest length follows the hash, for example 32 bytes for SHA-256,
                // which gives a 96-byte outer input.
                var opthwh = new byte[64 + hashOfOpth.Length];
                ipn80a.a(opth, 0, opthwh, 0, 64);
                ipn80a.a(hashOfOpth, 0, opthwh, 64, hashOfOpth.Length);
                return hash.ComputeHash(opthwh);
            }
        }
    }


}
