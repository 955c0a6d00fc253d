/*
 * Wraps DSA and elliptic-curve operations behind small classes that forward each call to an engine
 * object, and builds PBKDF2 key derivation and a Poly1305 authenticator on top of the library's
 * primitives. Pbkdf2Deriver drives HmacEngine: for each output block it keys one HMAC, then
 * repeatedly resets it, feeds the previous output with the final flag set and reads the result
 * back. HmacEngine and HashEngine share one pattern: a name picks and initializes an algorithm,
 * blocks are pushed in until a final block stores the digest, and a reset clears it. Poly1305Mac
 * keeps its accumulator, key halves and a partial-block buffer across calls, so SetKey must come
 * before Update, and ComputeTag ends the message.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace TlsHandshake {
    /// <summary>
    /// Holds a DsaEngine and passes each call to it; ImportParameters swaps in a fresh engine
    /// before loading, so earlier key state is dropped, and keeps the imported parameters so
    /// GetCachedParameters returns what was imported rather than anything read back from the
    /// engine.
    /// </summary>
    internal class DsaSigner : CngAlgorithmBase {
        private DSAParameters _parameters;
        public void ImportParameters(DSAParameters parameters) { _engine = new DsaEngine(); _engine.LoadParameters(parameters); _parameters = parameters; }
        public DSAParameters GetCachedParameters() { return _parameters; }
        /// <summary>
        /// The key size is set on the current engine before the export call; the two boolean
        /// arguments are passed through unchanged.
        /// </summary>
        public DSAParameters ExportParameters(int keySize) { _engine.KeySize = keySize; return _engine.ExportKeyParameters(true, false); }
        public void ResetState() { _engine.ClearKey(); }
        /// <summary>
        /// The format is applied to the engine on every call, right before signing, so each call
        /// signs with the format it was given.
        /// </summary>
        public byte[] SignHash(byte[] hash, string hashAlgorithm, int signatureFormat) { _engine.SetSignatureFormat(signatureFormat); return _engine.SignHashData(hash, hashAlgorithm); }
        public bool VerifySignature(byte[] signature, byte[] hash, string hashAlgorithm) { return _engine.VerifyHashData(hash, hashAlgorithm, signature); }
        private DsaEngine _engine = new DsaEngine();
    }

    /// <summary>
    /// Forwards every operation to one EllipticCurveAlgorithm instance; LoadKey replaces that
    /// instance before importing, so any key loaded earlier is dropped.
    /// </summary>
    internal class RsaWrapper : EdDsaEngine {
        public void LoadKey(AlgorithmParameters parameters) { _curve = new EllipticCurveAlgorithm(); _curve.ImportEccParameters(parameters); }
        public void ResetKey() { _curve.ExportEccParameters().Clear(); }
        public AlgorithmParameters GetKey() { return _curve.ExportEccParameters(); }
        /// <summary>
        /// The curve type is set first, then ExportEccParameters(true) is called and its result
        /// returned; GetKey uses the parameterless overload instead.
        /// </summary>
        public AlgorithmParameters GenerateKey(int curveType) { _curve.SetCurveType(curveType); return _curve.ExportEccParameters(true); }
        public void SetKeySize(int pointFormat) { _curve.SetPointFormat(pointFormat); }
        public byte[] EncryptData(byte[] hash) { return _curve.SignHash(hash); }
        public bool VerifySignature(byte[] hash, byte[] signature) { return _curve.VerifyHash(hash, signature); }
        /// <summary>
        /// The flag and context are handed unchanged to EddsaSign, just as
        /// VerifySignatureWithPadding hands them to EddsaVerify.
        /// </summary>
        public byte[] SignData(byte[] data, bool flag, byte[] context) { return _curve.EddsaSign(data, flag, context); }
        public bool VerifySignatureWithPadding(byte[] data, byte[] signature, bool flag, byte[] context) { return _curve.EddsaVerify(data, signature, flag, context); }
        /// <summary>
        /// Both derivation methods pass the peer key and the byte parts to the curve unchanged and
        /// in the order given.
        /// </summary>
        public byte[] EncryptPadded(AlgorithmParameters peerKey, int keyLength, byte[] part1, byte[] part2, byte[] part3) { return _curve.DeriveTlsKey(peerKey, keyLength, part1, part2, part3); }
        public byte[] EncryptOaep(AlgorithmParameters peerKey, string hashAlgorithm, byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5) { return _curve.DeriveKeyConcat(peerKey, hashAlgorithm, part1, part2, part3, part4, part5); }
        private EllipticCurveAlgorithm _curve = new EllipticCurveAlgorithm();
    }

    /// <summary>
    /// Stores the PBKDF2 inputs through setters so DeriveKey can run with them; unset fields
    /// default to HMACSHA1, an empty password, an empty salt, and zero iterations and key bits, and
    /// zero key bits yields an empty array.
    /// </summary>
    internal class Pbkdf2Deriver {
        /// <summary>
        /// Error code carried by the MailException thrown when the requested length exceeds the
        /// PBKDF2 limit.
        /// </summary>
        public const int DerivedKeyErrorCode = 200;
        private int _iterationCount;
        /// <summary>
        /// Requested output length in bits; DeriveBytes divides it by 8, so a value such as 260
        /// loses its remainder and yields 32 bytes.
        /// </summary>
        private int _keyBits;
        /// <summary>
        /// DeriveBytes allocates a new array here on each call and returns it, so the caller
        /// receives the same array this field holds.
        /// </summary>
        private byte[] _derivedKey;

        public string GetAlgorithmName() { return _algorithmName; }
        public void SetAlgorithmName(string name) { _algorithmName = name; }
        public byte[] GetPassword() { return _password; }
        public void SetPassword(byte[] password) { _password = password; }
        public byte[] GetSalt() { return _salt; }
        public void SetSalt(byte[] salt) { _salt = salt; }
        public int GetIterationCount() { return _iterationCount; }
        public void SetIterationCount(int count) { _iterationCount = count; }
        public int GetKeyBits() { return _keyBits; }
        public void SetKeyBits(int bits) { _keyBits = bits; }
        public byte[] DeriveKey() { return DeriveBytes(GetAlgorithmName(), GetPassword(), GetSalt(), GetIterationCount(), GetKeyBits()); }

        /// <summary>
        /// keyLength arrives as bits. Example with HMACSHA1 (20-byte output) and 256 bits:
        /// keyLength becomes 32, BlockCount gives 1 + 1 = 2, two 20-byte blocks fill a 40-byte
        /// buffer, and its first 32 bytes are copied into the result.
        /// </summary>
        public byte[] DeriveBytes(string algorithmName, byte[] password, byte[] salt, int iterations, int keyLength) {
            keyLength /= 8;
            int hashLength = CryptoProvider.GetHmacSizeByName(algorithmName);
            _derivedKey = new byte[keyLength];

            // Rejects lengths above (2^32 − 1) times the HMAC output size, the most a 32-bit block
            // counter can address; Math.Pow makes the product a double, so it cannot overflow int.
            if (keyLength > (Math.Pow(2, 32) - 1) * hashLength) { throw new MailException(DerivedKeyErrorCode, "derived key too long"); }

            // Null password or salt is treated as empty rather than failing later in the HMAC key
            // or copy steps.
            if (password == null) password = EmptyBytes;
            if (salt == null) salt = EmptyBytes;
            int blockCount = BlockCount(keyLength, hashLength);
            byte[] blocks = new byte[blockCount * hashLength];
            int position = 0;
            // Blocks are laid end to end; position advances by one HMAC output per block so each
            // block lands right after the previous one.
            for (int blockIndex = 0; blockIndex < blockCount; blockIndex++) {
                DeriveBlock(algorithmName, password, salt, iterations, blockIndex, blocks, position);
                position += hashLength;
            }
            // Only keyLength bytes are kept, which trims the unused tail of the last block.
            NetworkHelpers.CopyBytes(blocks, 0, _derivedKey, 0, keyLength);

            return _derivedKey;
        }

        /// <summary>
        /// Computes one PBKDF2 block: U1 is the HMAC of the salt followed by the 1-based block
        /// number, each later U is the HMAC of the previous U, and every U is XORed into block,
        /// which starts zeroed. With iterations set to 0 the loop never runs and the block stays
        /// all zeros.
        /// </summary>
        private static void DeriveBlock(string algorithmName, byte[] password, byte[] salt, int iterations, int blockIndex, byte[] output, int outputOffset) {
            // The caller counts from 0 but the counter written after the salt starts at 1.
            blockIndex++;
            byte[] u = new byte[salt.Length + 4];
            NetworkHelpers.CopyBytes(salt, 0, u, 0, salt.Length);
            // The counter is appended big-endian: block 2 gives the bytes 00 00 00 02.
            u[salt.Length] = (byte)((blockIndex & 0xff000000L) >> 24);
            u[salt.Length + 1] = (byte)((blockIndex & 0x00ff0000) >> 16);
            u[salt.Length + 2] = (byte)((blockIndex & 0x0000ff00) >> 8);
            u[salt.Length + 3] = (byte)((blockIndex & 0x000000ff));

            byte[] block = new byte[CryptoProvider.GetHmacSizeByName(algorithmName)];
            // The HMAC is keyed with the password once; every round reuses that key.
            HmacEngine hmac = new HmacEngine(); hmac.WriteEntry(algorithmName, password);
            for (int i = 0; i < iterations; i++) {
                // Finish reinitializes the HMAC so each round hashes only the current u, not
                // everything fed so far.
                hmac.Finish();
                hmac.UpdateAll(u, true);
                // u is replaced by the new output, so from the second round on the input is the
                // previous HMAC result rather than salt plus counter.
                u = hmac.ReadBuffer();

                XorInto(block, u);
            }
            NetworkHelpers.CopyBytes(block, 0, output, outputOffset, block.Length);
        }
        /// <summary>
        /// Loops over target's length, so source must be at least as long; here both are one HMAC
        /// output.
        /// </summary>
        private static void XorInto(byte[] target, byte[] source) { for (int i = 0; i < target.Length; i++) { target[i] ^= source[i]; } }
        private static byte[] EmptyBytes = new byte[0];
        /// <summary>
        /// Ceiling division: 32 bytes with 20-byte blocks gives 1 + 1 = 2, while 40 bytes gives
        /// exactly 2.
        /// </summary>
        private int BlockCount(int length, int blockSize) { return (length / blockSize) + (length % blockSize > 0 ? 1 : 0); }
        private string _algorithmName = "HMACSHA1";
        private byte[] _password = new byte[0];
        private byte[] _salt = new byte[0];
    }

    /// <summary>
    /// Keyed-hash adapter: WriteEntry must run first to choose and key the algorithm, after which
    /// data can be streamed in pieces; only a call with final set produces a MAC readable through
    /// ReadBuffer.
    /// </summary>
    internal class HmacEngine : IStreamAdapter {
        private KeyedHashAlgorithm _algorithm;

        public void WriteEntry(string name, byte[] key) {

            // Names are matched in lower case with the invariant culture, so HMACSHA256 and
            // hmacsha256 select the same algorithm under any locale; an unknown name throws
            // CryptographicException before _algorithm is reassigned.
            string lowered = name.ToLower(CultureInfo.InvariantCulture);
            if (lowered.Equals("hmacsha1")) _algorithm = new HmacSha1(key);
            else if (lowered.Equals("hmacmd5")) _algorithm = new HmacMd5(key);
            else if (lowered.Equals("hmacsha256")) _algorithm = new HmacSha256(key);
            else if (lowered.Equals("hmacsha224")) _algorithm = new HmacSha224(key);
            else if (lowered.Equals("hmacsha384")) _algorithm = new HmacSha384(key);
            else if (lowered.Equals("hmacsha512")) _algorithm = new HmacSha512(key);
            else if (lowered.Equals("hmacripemd160")) _algorithm = new HmacRipemd160(key);
            else if (lowered.Equals("hmacblake2s")) _algorithm = new HmacBlake2s(key);
            else throw new CryptographicException("Could not create keyed hash algorithm: \"" + name + "\" not supported.");
            _algorithm.Initialize();
        }
        public void UpdateAll(byte[] data, bool final) { WriteBlock(data, 0, data.Length, final); }
        /// <summary>
        /// Non-final pieces go through TransformBlock with no output buffer, only advancing the
        /// running state; the final piece closes the computation and copies Hash into _mac.
        /// </summary>
        public void WriteBlock(byte[] data, int offset, int count, bool final) {
            if (final) {
                _algorithm.TransformFinalBlock(data, offset, count);
                _mac = _algorithm.Hash;
            } else _algorithm.TransformBlock(data, offset, count, null, 0);
        }
        /// <summary>
        /// Restarts the keyed computation with the same key and clears the stored MAC, so
        /// ReadBuffer returns an empty array until the next final block.
        /// </summary>
        public void Finish() { _algorithm.Initialize(); _mac = new byte[0]; }
        public byte[] ReadBuffer() { return _mac; }
        private byte[] _mac = new byte[0];
    }

    /// <summary>
    /// Unkeyed counterpart of HmacEngine with the same select, stream and finalize pattern, plus
    /// helpers for one-shot hashing, size lookup and copying mid-stream state.
    /// </summary>
    internal class HashEngine : IBufferStream {
        private HashAlgorithm _algorithm;
        public void SendText(string name) {
            // Matching ignores case via the invariant culture; most algorithms accept both a plain
            // and a hyphenated spelling, and the keccak names reuse the SHA-3 classes with Keccak
            // mode switched on.
            string lowered = name.ToLower(CultureInfo.InvariantCulture);
            if (lowered.Equals("sha1") || lowered.Equals("sha-1")) _algorithm = new Sha256Algorithm();
            else if (lowered.Equals("md2")) _algorithm = new Md2Algorithm();
            else if (lowered.Equals("md4")) _algorithm = new Md4Digest();
            else if (lowered.Equals("md5")) _algorithm = new MD5Algorithm();
            else if (lowered.Equals("md5sha1")) _algorithm = new Md5Sha1Algorithm();
            else if (lowered.Equals("sha224") || lowered.Equals("sha-224")) _algorithm = new Sha224Algorithm();
            else if (lowered.Equals("sha256") || lowered.Equals("sha-256")) _algorithm = new global::Sha256Algorithm();
            else if (lowered.Equals("sha384") || lowered.Equals("sha-384")) _algorithm = new Sha384Algorithm();
            else if (lowered.Equals("sha512") || lowered.Equals("sha-512")) _algorithm = new Sha512Algorithm();
            else if (lowered.Equals("sha512/224") || lowered.Equals("sha-512/224")) _algorithm = new Sha512_224Digest();
            else if (lowered.Equals("sha512/256") || lowered.Equals("sha-512/256")) _algorithm = new Sha512_256Digest2();
            else if (lowered.Equals("ripemd160") || lowered.Equals("ripemd-160") || lowered.Equals("md160")) _algorithm = new Ripemd160Algorithm();
            else if (lowered.Equals("sha3_224") || lowered.Equals("sha3-224")) _algorithm = new Sha3_224Digest2();
            else if (lowered.Equals("sha3_256") || lowered.Equals("sha3-256")) _algorithm = new Sha3_256Digest2();
            else if (lowered.Equals("sha3_384") || lowered.Equals("sha3-384")) _algorithm = new Sha3_384Digest2();
            else if (lowered.Equals("sha3_512") || lowered.Equals("sha3-512")) _algorithm = new Sha3_512Digest();
            else if (lowered.Equals("keccak224")) { _algorithm = new Sha3_224Digest2(); ((Sha3_224Digest2)_algorithm).SetKeccakMode(true); }
            else if (lowered.Equals("keccak256")) { _algorithm = new Sha3_256Digest2(); ((Sha3_256Digest2)_algorithm).SetKeccakMode(true); }
            else if (lowered.Equals("keccak384")) { _algorithm = new Sha3_384Digest2(); ((Sha3_384Digest2)_algorithm).SetKeccakMode(true); }
            else if (lowered.Equals("keccak512")) { _algorithm = new Sha3_512Digest(); ((Sha3_512Digest)_algorithm).SetKeccakMode(true); }
            else if (lowered.Equals("shake256")) _algorithm = new Shake256();
            else if (lowered.Equals("shake128")) _algorithm = new Shake128Digest();
            else if (lowered.Equals("blake2b")) _algorithm = new Blake2bAlgorithm();
            else if (lowered.Equals("blake2s")) _algorithm = new Blake2sAlgorithm();
            else throw new CryptographicException("Could not create hash algorithm: \"" + name + "\" not supported.");
            // Initialize runs after the choice so the engine starts hashing from a fresh state.
            _algorithm.Initialize();
        }
        public void HashAll(byte[] data, bool final) { SendBytes(data, 0, data.Length, final); }
        public void SendBytes(byte[] data, int offset, int count, bool final) {
            if (final) {
                _algorithm.TransformFinalBlock(data, offset, count);
                _hash = _algorithm.Hash;
            } else _algorithm.TransformBlock(data, offset, count, null, 0);
        }
        /// <summary>
        /// Resets first, so anything streamed earlier without a final block is discarded before
        /// data is hashed.
        /// </summary>
        public byte[] ComputeHash(byte[] data) { Flush(); HashAll(data, true); return ReadBytes(); }
        public void Flush() { _algorithm.Initialize(); _hash = new byte[0]; }
        public byte[] ReadBytes() { return _hash; }
        /// <summary>
        /// HashSize is in bits; a 256-bit digest reports 32.
        /// </summary>
        public int GetHashSize() { return _algorithm.HashSize / 8; }
        /// <summary>
        /// Clones the current mid-stream state so the original and the copy can be finished
        /// separately. Only the algorithm types tested below can be cloned; any other type, or a
        /// failing Clone, ends in MailException. The copy's _hash starts empty.
        /// </summary>
        public IBufferStream Duplicate() {
            HashEngine copy = new HashEngine();
            try {
                if (_algorithm is MD5Algorithm) copy._algorithm = ((MD5Algorithm)_algorithm).Clone();
                else if (_algorithm is Sha256Algorithm) copy._algorithm = ((Sha256Algorithm)_algorithm).Clone();
                else if (_algorithm is global::Sha256Algorithm) copy._algorithm = ((global::Sha256Algorithm)_algorithm).Clone();
                else if (_algorithm is Sha512Algorithm) copy._algorithm = ((Sha512Algorithm)_algorithm).Clone();
                else if (_algorithm is Ripemd160Algorithm) copy._algorithm = ((Ripemd160Algorithm)_algorithm).Clone();
                else if (_algorithm is Sha3_256Digest2) copy._algorithm = ((Sha3_256Digest2)_algorithm).Clone();
                else if (_algorithm is Sha3_512Digest) copy._algorithm = ((Sha3_512Digest)_algorithm).Clone();
                else throw new MailException("Cannot create hash algorithm.");
            } catch (Exception ex) { throw new MailException(ex); }
            return copy;
        }
        public static byte[] ComputeHashByName(string name, byte[] data) { return ComputeHashRange(name, data, 0, data.Length); }
        /// <summary>
        /// Builds a throwaway engine, so this static helper shares no state between calls; an
        /// unknown name or any exception from the hash surfaces as MailException wrapping the
        /// original error.
        /// </summary>
        public static byte[] ComputeHashRange(string name, byte[] data, int offset, int count) {
            HashEngine engine = new HashEngine();
            try { engine.SendText(name); engine.SendBytes(data, offset, count, true); return engine.ReadBytes(); } catch (Exception ex) { throw new MailException(ex); }
        }
        private byte[] _hash = new byte[0];
    }

    #region Poly1305
    /// <summary>
    /// Poly1305 with 32-bit limbs: the 130-bit accumulator h sits in five words, r and the final
    /// pad come from a 32-byte key, and data is consumed in 16-byte blocks with any remainder held
    /// in _buffer. Calls run SetKey, any number of Update calls, then ComputeTag and GetTag;
    /// ComputeTag changes h, and ResetState zeros the key too, so a new message needs Reset
    /// followed by SetKey.
    /// </summary>
    internal class Poly1305Mac {
        public const int BlockSize = 16;
        public const int TagSizeBits = 128;
        /// <summary>
        /// Shifts the sign bit of the constant-time comparison down to 0 or 1.
        /// </summary>
        const int CarryShift = 31;

        private int _bufferLength;

        private uint[] _pad = new uint[4];
        private uint[] _r = new uint[4];
        /// <summary>
        /// Accumulator: words 0 to 3 hold the low 128 bits and word 4 the bits above, kept small by
        /// the reduction at the end of each block.
        /// </summary>
        private uint[] _h = new uint[5];

        private byte[] _buffer = new byte[16];
        /// <summary>
        /// Empty until ComputeTag runs.
        /// </summary>
        private byte[] _tag = new byte[0];

        public Poly1305Mac() { ResetState(); }

        public void ResetState() {
            _bufferLength = 0;

            int i = 0; i = 0;
            for (; i < BlockSize; i++) _buffer[i] = 0;
            i = 0; for (; i < 4; i++) _pad[i] = _r[i] = 0;
            i = 0; for (; i < 5; i++) _h[i] = 0;

            _tag = new byte[0];
        }

        public void Reset() { ResetState(); }
        /// <summary>
        /// Key bytes 0 to 15 become r and bytes 16 to 31 the pad added at the end, each read as
        /// little-endian words, so the key needs at least 32 bytes. Always returns 0.
        /// </summary>
        public int SetKey(byte[] key) { ReadWords(key, 0, BlockSize, _r); ReadWords(key, BlockSize, BlockSize, _pad); ClampR(); return 0; }
        public void Update(byte[] data, int offset, int length) { AppendData(data, offset, length, this); }
        public void UpdateBytes(byte[] data, int length) { Update(data, 0, length); }

        public void ComputeTag() { _tag = FinishTag(this); }
        public byte[] GetTag() { return _tag; }

        /// <summary>
        /// Tops up a partly filled buffer first, then processes all whole 16-byte blocks straight
        /// from data, and keeps the tail. Example: with 10 bytes buffered and 20 arriving, 6 bytes
        /// complete the buffer, which is processed; the remaining 14 are under one block, so they
        /// are copied into the buffer and _bufferLength becomes 14.
        /// </summary>
        private void AppendData(byte[] data, int offset, int length, Poly1305Mac state) {
            if (data == null) throw new ArgumentNullException("data");
            // An empty update returns before touching the buffer; a null array is still rejected
            // by the check above.
            if (length == 0) return;
            int count;
            if (state._bufferLength > 0) {
                count = BlockSize - state._bufferLength;
                if (length >= count) {
                    Array.Copy(data, offset, state._buffer, state._bufferLength, count);
                    ProcessBlocks(state._buffer, BlockSize, 0, 1, state);
                    offset += count; length -= count;
                } else {
                    Array.Copy(data, offset, state._buffer, state._bufferLength, length);
                    state._bufferLength += length; return;
                }
            }
            count = length % BlockSize; length -= count;
            // Full blocks from the caller go in with hibit 1, which adds 2^128 to each block as
            // its padding bit.
            if (length >= BlockSize) { ProcessBlocks(data, length, offset, 1, state); offset += length; }
            if (count > 0) Array.Copy(data, offset, state._buffer, 0, count);
            state._bufferLength = count;
        }

        /// <summary>
        /// Pads any leftover bytes with a 1 byte and zeros and processes them with hibit 0, since
        /// the 1 is already in the data; then reduces h fully modulo 2^130 − 5 and adds the pad
        /// modulo 2^128.
        /// </summary>
        private byte[] FinishTag(Poly1305Mac state) {
            uint[] g = new uint[5]; uint mask;
            ulong sum;
            if (state._bufferLength > 0) {
                state._buffer[state._bufferLength++] = 1; for (int i = state._bufferLength; i < BlockSize; i++) { state._buffer[i] = 0; }
                ProcessBlocks(state._buffer, BlockSize, 0, 0, state);
            }

            // g = h + 5. If h is at least 2^130 − 5, the sum carries into bit 130, and g's low 130
            // bits equal h − (2^130 − 5).
            g[0] = (uint)(sum = (state._h[0] & 0xffffffffUL) + 5); g[1] = (uint)(sum = (state._h[1] & 0xffffffffUL) + (sum >> 32));
            g[2] = (uint)(sum = (state._h[2] & 0xffffffffUL) + (sum >> 32)); g[3] = (uint)(sum = (state._h[3] & 0xffffffffUL) + (sum >> 32));
            g[4] = state._h[4] + (uint)(sum >> 32);


            // mask is all ones when g's bit 130 is set and zero when it is clear, so g or h is
            // chosen below without a branch on secret data.
            mask = (uint)(0 - (g[4] >> 2));
            g[0] &= mask; g[1] &= mask; g[2] &= mask; g[3] &= mask; mask = ~mask;
            state._h[0] = (state._h[0] & mask) | g[0]; state._h[1] = (state._h[1] & mask) | g[1];
            state._h[2] = (state._h[2] & mask) | g[2]; state._h[3] = (state._h[3] & mask) | g[3];

            // Adds the pad with carries across the four low words; the carry out of word 3 and all
            // of h[4] are dropped, which is the reduction modulo 2^128.
            state._h[0] = (uint)(sum = (state._h[0] & 0xffffffffUL) + (state._pad[0] & 0xffffffffUL));
            state._h[1] = (uint)(sum = (state._h[1] & 0xffffffffUL) + (sum >> 32) + (state._pad[1] & 0xffffffffUL));
            state._h[2] = (uint)(sum = (state._h[2] & 0xffffffffUL) + (sum >> 32) + (state._pad[2] & 0xffffffffUL));
            state._h[3] = (uint)(sum = (state._h[3] & 0xffffffffUL) + (sum >> 32) + (state._pad[3] & 0xffffffffUL));

            state._tag = WordsToBytes(state._h);
            return state._tag;
        }

        /// <summary>
        /// Writes the four low words little-endian; the loop stops at 16 bytes, so h[4] is never
        /// read.
        /// </summary>
        private byte[] WordsToBytes(uint[] words) {
            uint wordIndex, byteIndex;
            byte[] result = new byte[BlockSize];
            wordIndex = 0; byteIndex = 0;
            while (byteIndex < 16) {
                result[byteIndex++] = (byte)(words[wordIndex] & 0xff); result[byteIndex++] = (byte)(words[wordIndex] >> 8 & 0xff);
                result[byteIndex++] = (byte)(words[wordIndex] >> 16 & 0xff); result[byteIndex++] = (byte)(words[wordIndex] >> 24 & 0xff); wordIndex++;
            }
            return result;
        }


        /// <summary>
        /// Reads length bytes starting at offset as little-endian 32-bit words; length must be a
        /// multiple of 4, and both callers pass 16.
        /// </summary>
        private void ReadWords(byte[] data, int offset, int length, uint[] words) {
            length += offset; int index = 0;
            for (int position = offset; position < length; index++) {
                words[index] = (uint)(data[position++] & 0xff)
                    | (uint)((data[position++] & 0xff) << 8)
                    | (uint)((data[position++] & 0xff) << 16)
                    | (uint)((data[position++] & 0xff) << 24);
            }
        }

        /// <summary>
        /// Clamping clears the top 4 bits of each word of r and the low 2 bits of words 1 to 3; the
        /// latter keeps those words multiples of 4, which ProcessBlocks relies on.
        /// </summary>
        private void ClampR() { _r[0] &= 0x0fffffff; _r[1] &= 0x0ffffffc; _r[2] &= 0x0ffffffc; _r[3] &= 0x0ffffffc; }

        private void ProcessBlocks(byte[] data, int length, int offset, uint hibit, Poly1305Mac state) {
            // s_i = r_i + r_i/4 = 5·r_i/4. A product landing at 2^128 or above equals, modulo
            // 2^130 − 5, the same product times 5/4 placed 2^128 lower, and because r1 to r3 are
            // multiples of 4 the division is exact. For r1 = 8, s1 = 10.
            uint s1 = state._r[1] + (state._r[1] >> 2); uint s2 = state._r[2] + (state._r[2] >> 2); uint s3 = state._r[3] + (state._r[3] >> 2);
            // Each pass adds one 16-byte block plus hibit·2^128 into h, multiplies by r and partly
            // reduces.
            for (; length >= BlockSize; length -= BlockSize) {
                uint word = (uint)(data[offset++] & 0xff) | (uint)((data[offset++] & 0xff) << 8)
                    | (uint)((data[offset++] & 0xff) << 16) | (uint)((data[offset++] & 0xff) << 24);
                ulong d0;
                // Block words are added with carries passed upward through d0 to d3; the last
                // carry and hibit go into h[4].
                state._h[0] = (uint)(d0 = (state._h[0] & 0xffffffffUL) + (word & 0xffffffffUL));
                word = (uint)(data[offset++] & 0xff) | (uint)((data[offset++] & 0xff) << 8)
                    | (uint)((data[offset++] & 0xff) << 16) | (uint)((data[offset++] & 0xff) << 24);
                ulong d1;
                state._h[1] = (uint)(d1 = (state._h[1] & 0xffffffffUL) + (d0 >> 32) + (word & 0xffffffffUL));
                word = (uint)(data[offset++] & 0xff) | (uint)((data[offset++] & 0xff) << 8)
                    | (uint)((data[offset++] & 0xff) << 16) | (uint)((data[offset++] & 0xff) << 24);
                ulong d2;
                state._h[2] = (uint)(d2 = (state._h[2] & 0xffffffffUL) + (d1 >> 32) + (word & 0xffffffffUL));
                word = (uint)(data[offset++] & 0xff) | (uint)((data[offset++] & 0xff) << 8)
                    | (uint)((data[offset++] & 0xff) << 16) | (uint)((data[offset++] & 0xff) << 24);
                ulong d3;
                state._h[3] = (uint)(d3 = (state._h[3] & 0xffffffffUL) + (d2 >> 32) + (word & 0xffffffffUL));
                state._h[4] += (uint)(d3 >> 32) + hibit;

                // Schoolbook multiply of h by r: terms whose word positions add up to 4 or more
                // use s in place of r, folding them back below 2^128.
                d0 = (state._h[0] & 0xffffffffUL) * state._r[0]
                          + (state._h[1] & 0xffffffffUL) * s3
                          + (state._h[2] & 0xffffffffUL) * s2
                          + (state._h[3] & 0xffffffffUL) * s1;

                d1 = (state._h[0] & 0xffffffffUL) * state._r[1]
                    + (state._h[1] & 0xffffffffUL) * state._r[0]
                    + (state._h[2] & 0xffffffffUL) * s3
                    + (state._h[3] & 0xffffffffUL) * s2
                    + (state._h[4] & 0xffffffffUL) * s1;

                d2 = (state._h[0] & 0xffffffffUL) * state._r[2]
                    + (state._h[1] & 0xffffffffUL) * state._r[1]
                    + (state._h[2] & 0xffffffffUL) * state._r[0]
                    + (state._h[3] & 0xffffffffUL) * s3
                    + (state._h[4] & 0xffffffffUL) * s2;

                d3 = (state._h[0] & 0xffffffffUL) * state._r[3]
                      + (state._h[1] & 0xffffffffUL) * state._r[2]
                      + (state._h[2] & 0xffffffffUL) * state._r[1]
                      + (state._h[3] & 0xffffffffUL) * state._r[0]
                      + (state._h[4] & 0xffffffffUL) * s3;

                // h[4]·r[0] lands exactly at 2^128 and stays in word 4; r[0] keeps its low bits
                // after clamping, so it is not folded the way r1 to r3 are.
                state._h[4] *= state._r[0];

                // Carries each 64-bit column into the next so words 0 to 3 hold 32 bits each and
                // the overflow lands in h[4].
                state._h[0] = (uint)d0;
                d1 += d0 >> 32;
                state._h[1] = (uint)d1;
                d2 += d1 >> 32;
                state._h[2] = (uint)d2;
                d3 += d2 >> 32;
                state._h[3] = (uint)d3;
                state._h[4] += (uint)(d3 >> 32);
                
                // Folds everything above 2^130 back in: with q = h[4] >> 2 the carry is q + 4q =
                // 5q, since 2^130 ≡ 5. Example: h[4] = 13 gives q = 3, carry 15, and h[4] keeps 1.
                uint carry = (state._h[4] >> 2) + (state._h[4] & ~3u);
                state._h[4] &= 3;
                // After each addition the expression yields 1 exactly when the new word is smaller
                // than the carry just added, meaning the addition wrapped, and passes that carry
                // upward without branching.
                state._h[0] += carry; carry = (state._h[0] ^ (state._h[0] ^ carry | state._h[0] - carry ^ carry)) >> CarryShift;
                state._h[1] += carry; carry = (state._h[1] ^ (state._h[1] ^ carry | state._h[1] - carry ^ carry)) >> CarryShift;
                state._h[2] += carry; carry = (state._h[2] ^ (state._h[2] ^ carry | state._h[2] - carry ^ carry)) >> CarryShift;
                state._h[3] += carry; carry = (state._h[3] ^ (state._h[3] ^ carry | state._h[3] - carry ^ carry)) >> CarryShift;
                state._h[4] += carry;
            }
        }
    }
    #endregion
}
