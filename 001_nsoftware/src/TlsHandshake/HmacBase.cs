using System;
using System.Security.Cryptography;

namespace TlsHandshake {
    /*
     * HMAC implementation built on the internal hash engine.
     * */
    internal abstract class HmacBase : KeyedHashAlgorithm {
        //private
        private const int InnerPad = 0x36;
        /// <summary>
        /// HMAC as H((K ^ opad) || H((K ^ ipad) || message)), with K zero-padded to the hash block
        /// size.
        /// </summary>
        private const int OuterPad = 0x5C;
        private bool hashingStarted;
        private HashEngine innerHash;
        private HashEngine outerHash;
        private string hashName;
        private byte[] innerPadKey;
        private byte[] outerPadKey;
        private byte[] blockBuffer;
        private int bufferedCount;

        //public
        /**
         * Builds the default keyed hash algorithm.
         * @return a {@code HashAlgorithm} representing the requested algoritm.
         * */
        public static HashAlgorithm CreateDefault() {
            return Create("HMACSHA1");
        }

        /**
         * Builds an {@code HmacBase} using its own base C# implementation.
         * @param name the HashAlgorithm to be used.
         * @return an {@code HmacBase} implementing the requested algorithm.
         * */
        public static HashAlgorithm Create(string name) {
            // Names match case-insensitively. BLAKE2S is not offered here; HmacBlake2s must be
            // built directly.
            if (StringUtil.EqualsIgnoreCase(name, "HMACSHA1")) {
                return new HmacSha1();
            } else if (StringUtil.EqualsIgnoreCase(name, "HMACMD5")) {
                return new HmacMd5();
            } else if (StringUtil.EqualsIgnoreCase(name, "HMACSHA224")) {
                return new HmacSha224();
            } else if (StringUtil.EqualsIgnoreCase(name, "HMACSHA256")) {
                return new HmacSha256();
            } else if (StringUtil.EqualsIgnoreCase(name, "HMACSHA384")) {
                return new HmacSha384();
            } else if (StringUtil.EqualsIgnoreCase(name, "HMACSHA512")) {
                return new HmacSha512();
            } else if (StringUtil.EqualsIgnoreCase(name, "HMACRIPEMD160")) {
                return new HmacRipemd160();
            }

            throw new CryptographicException("Keyed hash algorithm " + name + " is not supported.");
        }

        /**
         * The constructor.
         * @param name the hash algorithm.
         * */
        protected HmacBase(string name) : this(name, null) { }

        private int blockSize = 64;
        /// <summary>
        /// Order matters. SetBlockSizeFor allocates the pad arrays and SetHashName creates the hash
        /// that shortens long keys, and SetKey uses both.
        /// </summary>
        protected HmacBase(string name, byte[] key) {
            //set the size of ipad and opad.
            SetBlockSizeFor(name);
            SetHashName(name);
            SetKey(key);
        }

        /**
         * Sets the size of ipad and opad, given the algorithm name.
         * @param name the hash algorithm without 'HMAC'.
         * */
        public void SetBlockSizeFor(string name) {
            // Block size in bytes: 128 for SHA-384 and SHA-512, 64 for the rest. Reallocating the
            // pads clears them, so SetKey must run again after this call.
            if (StringUtil.EqualsIgnoreCase(name, "SHA1")) {
                blockSize = 64;
            } else if (StringUtil.EqualsIgnoreCase(name, "SHA224")) {
                blockSize = 64;
            } else if (StringUtil.EqualsIgnoreCase(name, "SHA256")) {
                blockSize = 64;
            } else if (StringUtil.EqualsIgnoreCase(name, "SHA384")) {
                blockSize = 128;
            } else if (StringUtil.EqualsIgnoreCase(name, "SHA512")) {
                blockSize = 128;
            } else if (StringUtil.EqualsIgnoreCase(name, "MD5")) {
                blockSize = 64;
            } else if (StringUtil.EqualsIgnoreCase(name, "RIPEMD160")) {
                blockSize = 64;
            } else if (StringUtil.EqualsIgnoreCase(name, "BLAKE2S")) {
                blockSize = 64;
            } else {
                throw new CryptographicException("Keyed hash algorithm " + name + " is not supported.");
            }

            innerPadKey = new byte[blockSize];
            outerPadKey = new byte[blockSize];
        }

        /**
         * Gets the hash algorithm name.
         * @return the hash algorithm name.
         * */
        public string GetHashName() {
            return hashName;
        }

        /**
         * Sets the name of the hash algorithm to be implemented, without
         * the 'HMAC' prepended.
         * @param name the hash algorithm to be used in the HMAC.
         * */
        public void SetHashName(string name) {
            // Resets hashing but leaves the pad keys built under the previous hash. HashSizeValue
            // is in bits.
            hashName = name;
            innerHash = new HashEngine();
            innerHash.SendText(hashName);
            outerHash = new HashEngine();
            outerHash.SendText(hashName);
            hashingStarted = false;
            HashSizeValue = innerHash.GetHashSize() * 8;
            HashValue = new byte[HashSizeValue / 8];
        }

        /**
         * Overrides the key getter from KeyedHashAlgorithm to return an accurate key.
         * */
        public override byte[] Key {
            // Returns the stored key, which for a key longer than the block is its hash, not the
            // bytes given.
            get { return base.Key; }
            set { SetKey(value); }
        }

        /**
         * Sets the key to be used in the HMAC.
         * @param key the key to be used.
         * */
        public void SetKey(byte[] key) {
            // Once HashCore runs, the inner hash already holds the old ipad block, so a new key is
            // refused until Initialize.
            if (hashingStarted) {
                throw new CryptographicException("Cannot set key once hashing has begun.");
            }
            // Null means an empty key, leaving the pads as plain 0x36 and 0x5C bytes. A key over
            // the block size is replaced by its hash, so a 100-byte key with SHA-256 becomes 32
            // bytes; shorter keys are zero-padded by the clearing below.
            if (key == null) {
                KeyValue = new byte[0];
            } else if (key.Length > blockSize) {
                KeyValue = innerHash.ComputeHash(key);
            } else {
                KeyValue = (byte[])key.Clone();
            }

            //fill key padding with correct values.
            for (int i = 0; i < blockSize; i++) {
                // Clearing is needed because the pads keep bytes from any earlier, longer key.
                innerPadKey[i] = outerPadKey[i] = (byte)0x00;
            }

            Array.Copy(KeyValue, 0, innerPadKey, 0, KeyValue.Length);
            Array.Copy(KeyValue, 0, outerPadKey, 0, KeyValue.Length);
            for (int i = 0; i < blockSize; i++) {
                innerPadKey[i] ^= InnerPad;
                outerPadKey[i] ^= OuterPad;
            }
        }

        /**
         * Sets the name of the hash algorithm to be implemented, without
         * the 'HMAC' prepended.
         * @param name the hash algorithm to be used.
         * @see #SetHashName
         * */
        public string HashName {
            set { SetBlockSizeFor(value); SetHashName(value); SetKey(KeyValue); }
            get { return GetHashName(); }
        }

        //Abstract methods from KeyedHashAlgorithm
        /**
         * Most users will not call Dispose, as it is included in the
         * C# abstract {@code HmacBase}. It does nothing at this time.
         * */
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }

        /**
         * Initialize the HmacBase to its original state. It clears the 
         * {@code HashEngine}s used.
         * */
        public override void Initialize() {
            // After this, the next HashCore primes the inner hash with the ipad block again.
            hashingStarted = false;
            bufferedCount = 0;
            innerHash.Flush();
            outerHash.Flush();
        }

        /**
         * Run the data through the hash algorithm.
         * @param array the data to run through.
         * @param offset the beginning of the array to be used.
         * @param length the length of the array to be used starting from
         * {@code offset}.
         * */
        protected override void HashCore(byte[] array, int offset, int length) {
            // The first call feeds the ipad block; later calls skip it so chunks of one message
            // accumulate.
            if (!hashingStarted) {
                innerHash.Flush();
                innerHash.SendBytes(innerPadKey, 0, blockSize, false);
                blockBuffer = new byte[blockSize];
                hashingStarted = true;
            }

            int processed = 0;
            // Input is buffered so the inner hash receives only whole blocks. A partial block
            // stays in blockBuffer for the next call or HashFinal.
            while (processed < length) {
                int count = Math.Min(blockBuffer.Length - bufferedCount, length - processed);
                Array.Copy(array, offset + processed, blockBuffer, bufferedCount, count);
                bufferedCount += count;
                processed += count;
                if (bufferedCount == blockBuffer.Length) {
                    innerHash.HashAll(blockBuffer, false);
                    bufferedCount = 0;
                }
            }
        }

        protected override byte[] HashFinal() {
            // Expects HashCore to have run, since it allocates blockBuffer and primes the inner
            // hash. The remainder goes in with the final flag set.
            innerHash.SendBytes(blockBuffer, 0, bufferedCount, true);
            bufferedCount = 0;
            byte[] innerResult = innerHash.ReadBytes();
            outerHash.Flush();
            outerHash.SendBytes(outerPadKey, 0, blockSize, false);
            // The outer hash is H(opad block || inner result).
            outerHash.HashAll(innerResult, true);
            Array.Copy(outerHash.ReadBytes(), 0, HashValue, 0, HashSizeValue / 8);
            return HashValue;
        }
    }

    internal class HmacBlake2s : HmacBase {
        public HmacBlake2s() : this(null) { }
        public HmacBlake2s(byte[] key) : base("BLAKE2S", key) { }
    }

    internal class HmacMd5 : HmacBase {
        public HmacMd5() : this(null) { }
        public HmacMd5(byte[] key) : base("MD5", key) { }
    }

    internal class HmacRipemd160 : HmacBase {
        public HmacRipemd160() : this(null) { }
        public HmacRipemd160(byte[] key) : base("RIPEMD160", key) { }
    }

    internal class HmacSha1 : HmacBase {
        public HmacSha1() : this(null) { }
        public HmacSha1(byte[] key) : base("SHA1", key) { }
    }

    internal class HmacSha224 : HmacBase {
        public HmacSha224() : this(null) { }
        public HmacSha224(byte[] key) : base("SHA224", key) { }
    }

    internal class HmacSha256 : HmacBase {
        public HmacSha256() : this(null) { }
        public HmacSha256(byte[] key) : base("SHA256", key) { }
    }

    internal class HmacSha384 : HmacBase {
        public HmacSha384() : this(null) { }
        public HmacSha384(byte[] key) : base("SHA384", key) { }
    }

    internal class HmacSha512 : HmacBase {
        public HmacSha512() : this(null) { }
        public HmacSha512(byte[] key) : base("SHA512", key) { }
    }
}
