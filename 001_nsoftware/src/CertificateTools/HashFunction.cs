/*
 * Picks a .NET HashAlgorithm implementation by name and drives it through incremental or one-shot
 * hashing. WriteText must be called first, because the algorithm field is null until then.
 * WriteBlock feeds data, and a call with isFinal true finishes the digest and stores it for
 * ReadBlock. Reset restarts the same algorithm, and Clone builds a second instance for a limited
 * set of types. The static helpers use a fresh instance and report every failure as
 * NativeException.
 */
namespace CertificateTools {
	using System;
	using System.Security.Cryptography;


	internal class HashFunction : IBlockBuffer {
		private HashAlgorithm algorithm = null;
		public void WriteText(string name) {
            // Matching is case-insensitive through invariant-culture lowercasing, so "SHA-256" and
            // "sha256" pick the same class, while any spelling not listed falls through to the
            // exception.
            string lowered = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (lowered.Equals("sha1") || lowered.Equals("sha-1")) {
				algorithm = new DefaultHashAlgorithm();
            } else if (lowered.Equals("md2")) {
                algorithm = new Md2Hash();
            } else if (lowered.Equals("md4")) {
                algorithm = new Md4Digest2();
            } else if (lowered.Equals("md5")) {
                algorithm = new Md5Hash();
            } else if (lowered.Equals("md5sha1")) {
                algorithm = new Md5Sha1Hash();
            } else if (lowered.Equals("sha224") || lowered.Equals("sha-224")) {
                algorithm = new Sha224Hash();
            } else if (lowered.Equals("sha256") || lowered.Equals("sha-256")) {
                algorithm = new Sha256Hash();
            } else if (lowered.Equals("sha384") || lowered.Equals("sha-384")) {
                algorithm = new Sha384Hash();
            } else if (lowered.Equals("sha512") || lowered.Equals("sha-512")) {
                algorithm = new Sha512Hash();
            } else if (lowered.Equals("sha512/224") || lowered.Equals("sha-512/224")) {
                algorithm = new Sha512_224Digest2();
            } else if (lowered.Equals("sha512/256") || lowered.Equals("sha-512/256")) {
                algorithm = new Sha512_256Digest();
            } else if (lowered.Equals("ripemd160") || lowered.Equals("ripemd-160") || lowered.Equals("md160")) {
                algorithm = new Ripemd160Hash();
            } else if (lowered.Equals("sha3_224") || lowered.Equals("sha3-224")) {
                algorithm = new Sha3_224Digest();
            } else if (lowered.Equals("sha3_256") || lowered.Equals("sha3-256")) {
                algorithm = new Sha3_256Digest();
            } else if (lowered.Equals("sha3_384") || lowered.Equals("sha3-384")) {
                algorithm = new Sha3_384Digest();
            } else if (lowered.Equals("sha3_512") || lowered.Equals("sha3-512")) {
                algorithm = new Sha3_512Digest2();
            } else if (lowered.Equals("keccak224")) {
                algorithm = new Sha3_224Digest();
                ((Sha3_224Digest)algorithm)._WeE(true);
            } else if (lowered.Equals("keccak256")) {
                algorithm = new Sha3_256Digest();
                ((Sha3_256Digest)algorithm)._WeE(true);
            } else if (lowered.Equals("keccak384")) {
                algorithm = new Sha3_384Digest();
                ((Sha3_384Digest)algorithm)._WeE(true);
            } else if (lowered.Equals("keccak512")) {
                algorithm = new Sha3_512Digest2();
                ((Sha3_512Digest2)algorithm)._WeE(true);
            } else if (lowered.Equals("shake256")) {
                algorithm = new ShakeHash();
            } else if (lowered.Equals("shake128")) {
                algorithm = new Shake128Digest2();
            } else if (lowered.Equals("blake2b")) {
                algorithm = new Blake2bHasher();
            } else if (lowered.Equals("blake2s")) {
                algorithm = new Blake2sDigest();
            } else {
                // The message quotes the name as the caller gave it, before lowercasing.
                throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
			}   
            // Runs for every accepted name, so the new instance starts from a clean state.
            algorithm.Initialize();
		}
		public void Write(byte[] data, bool isFinal) {
			WriteBlock(data, 0, data.Length, isFinal);
		}
		/// <summary>
		/// Non-final blocks go through TransformBlock with no output buffer. Only the final call
		/// stores a digest, so until then ReadBlock keeps returning the previous result or an empty
		/// array.
		/// </summary>
		public void WriteBlock(byte[] data, int offset, int count, bool isFinal) {
            if (isFinal) {
                algorithm.TransformFinalBlock(data, offset, count);
                hash = algorithm.Hash;
			} else {
                algorithm.TransformBlock(data, offset, count, null, 0);
			}
		}
		public byte[] Compute(byte[] data) {
			Reset();
			Write(data, true);
			return ReadBlock();
		}
		/// <summary>
		/// Also clears the stored digest, so ReadBlock returns an empty array until the next final
		/// write.
		/// </summary>
		public void Reset() {
            algorithm.Initialize();
            hash = new byte[0];
		}
		public byte[] ReadBlock() {
			return hash;
		}
		/// <summary>
		/// HashSize is in bits, so for example 256 gives 32 bytes.
		/// </summary>
		public int GetHashSize() {
            return algorithm.HashSize/8;
		}
		/// <summary>
		/// Only the seven types tested below, or types derived from them, can be copied, and
		/// anything else throws. The clone's stored digest starts empty rather than copying this
		/// one's.
		/// </summary>
		public IBlockBuffer Clone() {
            HashFunction clone = new HashFunction();
            try {
                if (algorithm is Md5Hash) {
                    clone.algorithm = (HashAlgorithm)((Md5Hash)algorithm)._OEC();
                } else if (algorithm is DefaultHashAlgorithm) {
                    clone.algorithm = (HashAlgorithm)((DefaultHashAlgorithm)algorithm)._uxA();
                } else if (algorithm is Sha256Hash) {
                    clone.algorithm = (HashAlgorithm)((Sha256Hash)algorithm)._mhf();
                } else if (algorithm is Sha512Hash) {
                    clone.algorithm = (HashAlgorithm)((Sha512Hash)algorithm)._3FF();
                } else if (algorithm is Ripemd160Hash) {
                    clone.algorithm = (HashAlgorithm)((Ripemd160Hash)algorithm)._E1G();
                } else if (algorithm is Sha3_256Digest) {
                    clone.algorithm = (HashAlgorithm)((Sha3_256Digest)algorithm)._b9G();
                } else if (algorithm is Sha3_512Digest2) {
                    clone.algorithm = (HashAlgorithm)((Sha3_512Digest2)algorithm)._b9G();
                } else {
                    throw new NativeException("Cannot create hash algorithm.");
                }
            } catch (Exception ex) {
                // This handler also catches the NativeException thrown just above, so callers
                // receive it wrapped inside another NativeException.
                throw new NativeException(ex);
            }
            return clone;
		}
        public static byte[] ComputeHash(string name, byte[] data) {
            return ComputeHashRange(name, data, 0, data.Length);
        }
        /// <summary>
        /// A new instance per call keeps calls independent. An unsupported name's
        /// CryptographicException comes back wrapped in NativeException, like any other failure.
        /// </summary>
        public static byte[] ComputeHashRange(string name, byte[] data, int offset, int count) {
            HashFunction hasher = new HashFunction();

            try {
                hasher.WriteText(name);
                hasher.WriteBlock(data, offset, count, true);
                byte[] buf = hasher.ReadBlock();
                return buf;
            } catch (Exception ex) {
                throw new NativeException(ex);
            }
        }
		byte[] hash = new byte[0];
	}
}
