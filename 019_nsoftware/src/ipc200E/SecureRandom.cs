/*
 * Fills caller-supplied buffers with cryptographically strong random bytes from one generator
 * created per instance.
 */
using System.Security.Cryptography;

namespace ipc200E
{
    internal sealed class SecureRandom
    {
        private RNGCryptoServiceProvider rng;

        public SecureRandom()
        {
            rng = new RNGCryptoServiceProvider();
        }

        public void GetBytes(byte[] buffer)
        {
            // Fills every byte of the buffer; its length sets how many bytes are produced.
            rng.GetBytes(buffer);
        }
    }
}
