/*
 * Wraps a keyed BLAKE2b or BLAKE2s hash chosen by name and fed in chunks through UpdateHash;
 * InitializeHash must run first. The finished digest is kept so GetHash returns it until ResetHash
 * clears it to an empty array.
 */
using System;
using System.Security.Cryptography;

namespace NamedPipes
{
    internal class Blake2Hasher
    {

        private HashAlgorithm _hashAlgorithm;
        private byte[] _hash = new byte[0];

        public void InitializeHash(string algorithm, byte[] key, int hashSize)
        {
            // Case-insensitive match, so "BLAKE2b" and "blake2b" both choose Blake2b; any other
            // name throws.
            var lower = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (lower.Equals("blake2b")) {
                _hashAlgorithm = new Blake2b(key, hashSize);
            } else if (lower.Equals("blake2s")) {
                _hashAlgorithm = new Blake2sAlgorithm(key, hashSize);
            } else {
                throw new CryptographicException("Could not create hash algorithm: \"" + algorithm + "\" not supported.");
            }
            _hashAlgorithm.Initialize();
        }
        public void UpdateHash(byte[] data, int offset, int count, bool isFinal)
        {
            if (isFinal) {
                _hashAlgorithm.TransformFinalBlock(data, offset, count);
                // Only the final call captures a digest; until then GetHash returns an empty
                // array.
                _hash = _hashAlgorithm.Hash;
            } else {
                _hashAlgorithm.TransformBlock(data, offset, count, null, 0);
            }
        }

		public void ResetHash()
        {
			_hashAlgorithm.Initialize();
			_hash = new byte[0];
		}

		public byte[] GetHash()
        {
			return _hash;
		}

		public IStreamWriter CreateHashState()
        {
			return new Blake2bInstance();
		}
	}
}
