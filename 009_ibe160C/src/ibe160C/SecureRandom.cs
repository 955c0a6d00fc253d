
/*
 * Wraps one RNGCryptoServiceProvider to fill buffers and to draw bounded integers from four random
 * bytes.
 */
namespace ibe160C {
    internal sealed class SecureRandom {
        private System.Security.Cryptography.RNGCryptoServiceProvider rngCsp;
        public SecureRandom() {
            this.rngCsp = new System.Security.Cryptography.RNGCryptoServiceProvider();
            }

        public void NextBytes(byte[] data) {
            this.rngCsp.GetBytes(data);
            }

        public int Next(int mod) {
            byte[] data = new byte[4];
            NextBytes(data);

            // Example: bytes AB 12 34 56 give 0xAB123456, which the mask reduces to 0x0B123456,
            // keeping the result non-negative.
            long result = ((data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3]);
            result = result & 0x0FFFFFFF; // the most significant nibble is blocked

            // For positive mod the result lies in 0..mod-1. A mod of 0 throws
            // DivideByZeroException.
            return (int)(result % mod);
            }
        }
    }
