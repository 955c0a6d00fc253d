/*
 * Picks a keyed hash algorithm by name, keys it with the given bytes, and runs it incrementally in
 * the same way as HashFunction, storing the digest only when a write is final.
 */
namespace CertificateTools {
    using System.Security.Cryptography;
	
    internal class HmacFunction : IMessageDigest {
        private KeyedHashAlgorithm keyedAlgorithm = null;
        public void Update(string name, byte[] key) {
            // Only the exact names listed match after lowercasing, and unlike HashFunction no
            // hyphenated spellings are accepted.
            string lowered = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (lowered.Equals("hmacsha1")) {
                keyedAlgorithm = new HmacSha1(key);
            } else if (lowered.Equals("hmacmd5")) {
                keyedAlgorithm = new HmacMd5(key);
            } else if (lowered.Equals("hmacsha256")) {
                keyedAlgorithm = new HmacSha256(key);
            } else if (lowered.Equals("hmacsha224")) {
                keyedAlgorithm = new HmacSha224(key);
            } else if (lowered.Equals("hmacsha384")) {
                keyedAlgorithm = new HmacSha384(key);
            } else if (lowered.Equals("hmacsha512")) {
                keyedAlgorithm = new HmacSha512(key);
            } else if (lowered.Equals("hmacripemd160")) {
                keyedAlgorithm = new HmacRipemd160(key);
            } else if (lowered.Equals("hmacblake2s")) {
                keyedAlgorithm = new HmacBlake2s(key);
            } else {
                throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
            }
            keyedAlgorithm.Initialize();
        }

        public void Write(byte[] data, bool isFinal) {
            UpdateRange(data, 0, data.Length, isFinal);
        }
        /// <summary>
        /// Update must have run first, or keyedAlgorithm is still null.
        /// </summary>
        public void UpdateRange(byte[] data, int offset, int count, bool isFinal) {
            if (isFinal) {
                keyedAlgorithm.TransformFinalBlock(data, offset, count);
                digest = keyedAlgorithm.Hash;
            } else {
                keyedAlgorithm.TransformBlock(data, offset, count, null, 0);
            }
        }
        /// <summary>
        /// Despite the name, this restarts the keyed algorithm and clears the stored digest.
        /// Pbkdf2Generator calls it before every iteration so that each HMAC starts fresh.
        /// </summary>
        public void CompleteDigest() {
            keyedAlgorithm.Initialize();
            digest = new byte[0];
        }
        /// <summary>
        /// Returns the digest of the last final write, or an empty array before any final write or
        /// after CompleteDigest.
        /// </summary>
        public byte[] GetDigest() {
            return digest;
        }
        byte[] digest = new byte[0];
    }
}
