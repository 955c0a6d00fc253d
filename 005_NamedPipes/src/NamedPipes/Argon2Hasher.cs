/*
 * Derives a key of configurable length from a password, an optional salt, an optional secret and a
 * caller-supplied byte range, using a memory-hard block-filling scheme. Callers set the type, cost
 * parameters and inputs through the Set methods and then call DeriveKey, which reads all of those
 * fields. DeriveKey first hashes the parameters and inputs into a 64-byte initial hash with
 * Blake2b. It then stretches that hash into the first two 1024-byte blocks of every lane and fills
 * the remaining blocks with CompressBlock, choosing each reference block from either earlier block
 * contents or generated address blocks. Finally it XORs every lane's last block together and
 * hashes the result to the output length. CompressBlock, Permute and Mix do the block mixing on
 * 64-bit values held as int pairs, while ResetHash and ExtractHash produce hash outputs longer
 * than 64 bytes.
 */
using System;
using System.Security.Cryptography;

namespace NamedPipes
{
    /// <summary>
    /// Settings are plain fields with no validation. DeriveKey reads _password.Length, so
    /// SetPassword must be called before it, while the salt and the secret may stay null.
    /// </summary>
    internal class Argon2Hasher
    {
        /// <summary>
        /// Values for _type. With 0 every block uses data-dependent references, 1 uses generated
        /// address blocks throughout, and 2 switches from address blocks to data-dependent
        /// references at the third slice of the first pass.
        /// </summary>
        private const int TypeArgon2d = 0;

        private const int TypeArgon2i = 1;

        private const int TypeArgon2id = 2;

        /// <summary>
        /// Holds 0 until a setter changes it.
        /// </summary>
        private int _type;

        private int _iterations;

        /// <summary>
        /// Total block budget. DeriveKey divides it by 4 * _parallelism with integer division, so
        /// 4096 with parallelism 2 gives segments of 512 blocks, lanes of 2048 blocks and 4096
        /// blocks of 1024 bytes in all.
        /// </summary>
        private int _memoryCost;

        /// <summary>
        /// Lane count, used as a divisor and a modulus in DeriveKey. A value of zero makes
        /// DeriveKey throw DivideByZeroException.
        /// </summary>
        private int _parallelism;

        /// <summary>
        /// Defaults to 80 bytes. Any length above 64 goes through the chained digest loop in
        /// ExtractHash.
        /// </summary>
        private int _outputLength = 80;

        private byte[] _password;

        private byte[] _salt;

        private byte[] _secret;
        public void SetType(int value)
        {
            _type = value;
        }

        public void SetIterations(int value)
        {
            _iterations = value;
        }

        public void SetMemoryCost(int value)
        {
            _memoryCost = value;
        }

        public void SetParallelism(int value)
        {
            _parallelism = value;
        }

        public void SetOutputLength(int value)
        {
            _outputLength = value;
        }

        public void SetPassword(byte[] value)
        {
            _password = value;
        }

        public void SetSalt(byte[] value)
        {
            _salt = value;
        }

        public void SetSecret(byte[] value)
        {
            _secret = value;
        }

        /// <summary>
        /// Compares the name against the three type names through StringHelper.EqualsIgnoreCase. A
        /// name matching none of them leaves _type unchanged and does not throw.
        /// </summary>
        public void SetTypeFromName(string name)
        {
            if (StringHelper.EqualsIgnoreCase(name, "Argon2d"))
            {
                _type = TypeArgon2d;
            }
            else if (StringHelper.EqualsIgnoreCase(name, "Argon2i"))
            {
                _type = TypeArgon2i;
            }
            else if (StringHelper.EqualsIgnoreCase(name, "Argon2id"))
            {
                _type = TypeArgon2id;
            }
        }

        /// <summary>
        /// Returns a new array of _outputLength bytes. Only the length bytes of data starting at
        /// offset are used, and they are hashed after their length word.
        /// </summary>
        public byte[] DeriveKey(byte[] data, int offset, int length)
        {
            Blake2b buffer = (Blake2b)HashFactory.Create("blake2B");
            // The initial hash input is a fixed sequence of little-endian 32-bit words and
            // length-prefixed byte strings, so changing the order or adding a field changes every
            // output.
            buffer.TransformBlock(ToBytes(_parallelism), 0, 4, null, 0);
            buffer.TransformBlock(ToBytes(_outputLength), 0, 4, null, 0);
            buffer.TransformBlock(ToBytes(_memoryCost), 0, 4, null, 0);
            buffer.TransformBlock(ToBytes(_iterations), 0, 4, null, 0);
            buffer.TransformBlock(ToBytes(19), 0, 4, null, 0);
            buffer.TransformBlock(ToBytes(_type), 0, 4, null, 0);
            buffer.TransformBlock(ToBytes(length), 0, 4, null, 0);
            buffer.TransformBlock(data, offset, length, null, 0);
            buffer.TransformBlock(ToBytes(_password.Length), 0, 4, null, 0);
            buffer.TransformBlock(_password, 0, _password.Length, null, 0);
            // A null salt and an empty salt both contribute only a zero length word, so they give
            // identical output. The secret below is handled the same way and ends the hash input.
            if (_salt == null || _salt.Length == 0)
            {
                buffer.TransformBlock(ToBytes(0), 0, 4, null, 0);
            }
            else
            {
                buffer.TransformBlock(ToBytes(_salt.Length), 0, 4, null, 0);
                buffer.TransformBlock(_salt, 0, _salt.Length, null, 0);
            }

            if (_secret == null || _secret.Length == 0)
            {
                buffer.TransformFinalBlock(ToBytes(0), 0, 4);
            }
            else
            {
                buffer.TransformBlock(ToBytes(_secret.Length), 0, 4, null, 0);
                buffer.TransformFinalBlock(_secret, 0, _secret.Length);
            }

            byte[] initialHash = HashFactory.GetHash(buffer);
            // Each lane is split into four slices of segmentLength blocks. Integer division drops
            // any remainder of _memoryCost.
            int segmentLength = _memoryCost / (4 * _parallelism);
            int laneLength = 4 * segmentLength;
            int blockCount = laneLength * _parallelism;
            byte[][] blocks = new byte[blockCount][];
            for (int i = 0; i < blockCount; i++)
            {
                blocks[i] = new byte[1024];
            }

            // Seeds block 0 of each lane from the initial hash, block index 0 and the lane number,
            // stretched to 1024 bytes through ResetHash and ExtractHash.
            for (int lane = 0; lane < _parallelism; lane++)
            {
                // ResetHash reuses the same Blake2b instance and hashes the requested output
                // length as a prefix, so that prefix is part of every seeded block's input.
                buffer = ResetHash(buffer, 1024);
                buffer.TransformBlock(initialHash, 0, 64, null, 0);
                buffer.TransformBlock(ToBytes(0), 0, 4, null, 0);
                buffer.TransformFinalBlock(ToBytes(lane), 0, 4);
                ExtractHash(buffer, 1024, blocks[lane * laneLength], 0);
            }

            // Seeds block 1 of each lane the same way with index 1. These two seeded blocks are
            // why filling starts at index 2 in the first slice of the first pass.
            for (int lane = 0; lane < _parallelism; lane++)
            {
                buffer = ResetHash(buffer, 1024);
                buffer.TransformBlock(initialHash, 0, 64, null, 0);
                buffer.TransformBlock(ToBytes(1), 0, 4, null, 0);
                buffer.TransformFinalBlock(ToBytes(lane), 0, 4);
                ExtractHash(buffer, 1024, blocks[lane * laneLength + 1], 0);
            }

            // After the first slice finishes, startIndex is set to 0, so every later segment fills
            // from its first block.
            int startIndex = 2;
            // Once this becomes true it is never reset, so for type 2 every block from pass 0,
            // slice 2 onward, including all later passes, uses data-dependent references.
            bool dataDependent = _type == TypeArgon2d;
            byte[] addressBlock = new byte[1024];
            for (int pass = 0; pass < _iterations; pass++)
            {
                for (int slice = 0; slice < 4; slice++)
                {
                    if (pass == 0 && slice == 2 && _type == TypeArgon2id)
                    {
                        dataDependent = true;
                    }

                    for (int lane = 0; lane < _parallelism; lane++)
                    {
                        for (int index = startIndex; index < segmentLength; index++)
                        {
                            // current is the position inside the lane. previous wraps to the
                            // lane's last block when current is 0, which can only happen from the
                            // second pass on.
                            int current = slice * segmentLength + index;
                            int previous = ((current == 0) ? (laneLength - 1) : (current - 1));
                            int rand1 = 0;
                            int rand2 = 0;
                            if (dataDependent)
                            {
                                // In data-dependent mode the two pseudo-random words are the first
                                // 8 bytes of the previous block in the same lane.
                                rand1 = ReadInt32(blocks[lane * laneLength + previous], 0);
                                rand2 = ReadInt32(blocks[lane * laneLength + previous], 4);
                            }
                            else
                            {
                                // A new address block is made at the segment's first filled index
                                // and at every multiple of 128. Each 8-byte entry serves one
                                // index, so one 1024-byte address block covers 128 indices.
                                if (index == startIndex || index % 128 == 0)
                                {
                                    // The input block holds pass, lane, slice, total block count,
                                    // iteration count, type and a counter (index / 128 + 1) as
                                    // little-endian 64-bit words, with the rest zero. For example,
                                    // index 2 and index 127 both use counter 1, and index 128 uses
                                    // counter 2.
                                    byte[] inputBlock = new byte[1024];
                                    WriteInt64(inputBlock, 0, pass);
                                    WriteInt64(inputBlock, 8, lane);
                                    WriteInt64(inputBlock, 16, slice);
                                    WriteInt64(inputBlock, 24, blockCount);
                                    WriteInt64(inputBlock, 32, _iterations);
                                    WriteInt64(inputBlock, 40, _type);
                                    WriteInt64(inputBlock, 48, index / 128 + 1);
                                    byte[] tempBlock = new byte[1024];
                                    // tempBlock and addressBlock start zeroed, and CompressBlock
                                    // XORs its result into its output. These two calls therefore
                                    // compress a zero block with the input block, then compress a
                                    // zero block with that result.
                                    CompressBlock(tempBlock, 0, tempBlock, 0, inputBlock, 0);
                                    addressBlock = new byte[1024];
                                    CompressBlock(addressBlock, 0, addressBlock, 0, tempBlock, 0);
                                }

                                rand1 = ReadInt32(addressBlock, 8 * (index % 128));
                                rand2 = ReadInt32(addressBlock, 8 * (index % 128) + 4);
                            }

                            // In the first slice of the first pass the reference lane is always
                            // the current lane. Otherwise rand2, read as unsigned, modulo the lane
                            // count picks the lane.
                            int refLane = ((pass == 0 && slice == 0) ? lane : (int)((rand2 & 0xFFFFFFFFu) % _parallelism));
                            // On the first pass the reference window starts at block 0. On later
                            // passes it starts at the slice after the current one: with
                            // segmentLength 512, slice 1 gives 1024, and slice 3 gives 2048, which
                            // equals laneLength and wraps to 0 in the final modulo.
                            int startPosition = ((pass == 0) ? 0 : ((slice + 1) % laneLength * segmentLength));
                            int refBase;
                            // In the same lane the window reaches up to the previous block. In
                            // another lane it reaches only up to the start of the current slice,
                            // stepping back one more block when index is 0.
                            if (refLane == lane)
                            {
                                refBase = previous;
                            }
                            else
                            {
                                refBase = segmentLength * slice;
                                if (index == 0)
                                {
                                    refBase = (refBase + laneLength - 1) % laneLength;
                                }
                            }
                            long areaSize = (refBase + laneLength - startPosition) % laneLength;
                            // square keeps the high 32 bits of rand1 squared, read as unsigned,
                            // and scaled maps it onto the window, which skews choices towards the
                            // newest blocks. Example: areaSize 4 and rand1 0x80000000 give square
                            // 2^30, scaled 1 and relativePosition 2.
                            long square = (rand1 & 0xFFFFFFFFu) * (rand1 & 0xFFFFFFFFu) >> 32;
                            long scaled = (areaSize & 0xFFFFFFFFu) * (square & 0xFFFFFFFFu) >> 32;
                            int relativePosition = (int)(areaSize - 1 - scaled);
                            int refIndex = (startPosition + relativePosition) % laneLength;
                            // CompressBlock XORs its result into the current block's existing
                            // bytes, so on later passes the old contents of the block are folded
                            // into the new value.
                            CompressBlock(blocks[lane * laneLength + current], 0, blocks[lane * laneLength + previous], 0, blocks[refLane * laneLength + refIndex], 0);
                        }
                    }

                    startIndex = 0;
                }
            }

            // The final block is the XOR of every lane's last block. XorBytes writes only when the
            // length is a multiple of 16, which 1024 is.
            byte[] finalBlock = new byte[1024];
            Array.Copy(blocks[laneLength - 1], 0, finalBlock, 0, 1024);
            for (int lane = 1; lane < _parallelism; lane++)
            {
                XorBytes(finalBlock, 0, finalBlock, 0, blocks[lane * laneLength + (laneLength - 1)], 0, 1024);
            }

            byte[] result = new byte[_outputLength];
            // The folded block is hashed with the output length as a prefix and stretched to
            // _outputLength bytes.
            buffer = ResetHash(buffer, _outputLength);
            buffer.TransformFinalBlock(finalBlock, 0, 1024);
            ExtractHash(buffer, _outputLength, result, 0);
            return result;
        }

        /// <summary>
        /// Encodes the value as little-endian bytes, so 1024 becomes 00 04 00 00.
        /// </summary>
        private byte[] ToBytes(int value)
        {
            return new byte[4]
            {
                (byte)(value & 0xFF),
                (byte)((value >> 8) & 0xFF),
                (byte)((value >> 16) & 0xFF),
                (byte)((value >> 24) & 0xFF)
            };
        }

        /// <summary>
        /// Works in rounds of 16 bytes and does nothing at all when length is not a multiple of 16.
        /// output may be the same array as left, because each byte is read before it is written.
        /// </summary>
        private void XorBytes(byte[] output, int outputOffset, byte[] left, int leftOffset, byte[] right, int rightOffset, int length)
        {
            if ((length & 0xF) == 0)
            {
                while (length >= 16)
                {
                    length -= 16;
                    for (int i = 0; i < 16; i++)
                    {
                        output[outputOffset++] = (byte)(left[leftOffset++] ^ right[rightOffset++]);
                    }
                }
            }
        }

        private int ReadInt32(byte[] buffer, int offset)
        {
            // Reads a little-endian 32-bit value, the inverse of WriteInt32.
            return (buffer[offset] & 0xFF) | ((buffer[offset + 1] & 0xFF) << 8) | ((buffer[offset + 2] & 0xFF) << 16) | ((buffer[offset + 3] & 0xFF) << 24);
        }

        private void WriteInt32(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
        }

        private void WriteInt64(byte[] buffer, int offset, long value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
            buffer[offset + 4] = (byte)(value >> 32);
            buffer[offset + 5] = (byte)(value >> 40);
            buffer[offset + 6] = (byte)(value >> 48);
            buffer[offset + 7] = (byte)(value >> 56);
        }

        /// <summary>
        /// Caps the digest size at 64 bytes, but hashes the full requested length, not the capped
        /// one, as a 4-byte prefix. The same instance is returned so callers can keep using it.
        /// </summary>
        private Blake2b ResetHash(Blake2b hash, int length)
        {
            hash.Initialize();
            hash.SetHashLength((length > 64) ? 64 : length);
            hash.TransformBlock(ToBytes(length), 0, 4, null, 0);
            return hash;
        }

        /// <summary>
        /// While more than 64 bytes remain, each round emits the first 32 bytes of a 64-byte digest
        /// and rehashes that whole digest; the last digest supplies what is left. Example: 1024
        /// bytes take 30 rounds of 32 bytes and then one 64-byte digest, and 80 bytes take one
        /// round and then a 48-byte digest.
        /// </summary>
        private Blake2b ExtractHash(Blake2b hash, int length, byte[] output, int outputOffset)
        {
            int pos = outputOffset;
            byte[] digest = null;
            while (length > 64)
            {
                digest = HashFactory.GetHash(hash);
                Array.Copy(digest, 0, output, pos, 32);
                pos += 32;
                length -= 32;
                hash.Initialize();
                hash.SetHashLength((length > 64) ? 64 : length);
                hash.TransformFinalBlock(digest, 0, 64);
            }

            digest = HashFactory.GetHash(hash);
            Array.Copy(digest, 0, output, pos, length);
            return hash;
        }

        /// <summary>
        /// Splits both operands into 16-bit halves and adds the high-half product, the upper part
        /// of the cross products and a carry taken from the low partial products. Mix pairs this
        /// with MulLow.
        /// </summary>
        private int MulHigh(int a, int b)
        {
            int aHigh = (a >> 16) & 0xFFFF;
            int aLow = a & 0xFFFF;
            int bHigh = (b >> 16) & 0xFFFF;
            int bLow = b & 0xFFFF;
            int carry = ((aHigh * bLow + aLow * bHigh & 0xFFFF) + (aLow * bLow >> 16 & 0xFFFF) >> 16);
            return (int)(aHigh * (long)bLow + aLow * (long)bHigh >> 16 & 0xFFFFF) + aHigh * bHigh + carry;
        }

        /// <summary>
        /// Builds the low product word from 16-bit halves. In the default unchecked context
        /// anything past 32 bits wraps away.
        /// </summary>
        private int MulLow(int a, int b)
        {
            int aHigh = (a >> 16) & 0xFFFF;
            int aLow = a & 0xFFFF;
            int bHigh = (b >> 16) & 0xFFFF;
            int bLow = b & 0xFFFF;
            return ((aHigh * bLow + aLow * bHigh & 0xFFFF) << 16) + aLow * bLow;
        }

        /// <summary>
        /// Works on 64-bit values stored as int pairs, with the high word at the even index and the
        /// low word at index + 1, as CompressBlock loads them. Each of the four add steps adds the
        /// pair and twice the low-word product. Each XOR step then swaps or shifts the result
        /// across the two words, by a word swap or by 8, 16 or 1 bits.
        /// </summary>
        private void Mix(int[] v, int a, int b, int c, int d)
        {
            int high = 0;
            int low = 0;
            long sum = 0L;
            high = MulHigh(v[a + 1], v[b + 1]);
            low = MulLow(v[a + 1], v[b + 1]);
            // Doubles the product. The high word picks up bit 31 of the low word before the low
            // word shifts left.
            high = (high << 1) + ((low >> 24 & 0xFF) >> 7);
            low <<= 1;
            // The sum is kept in a long so that its bit 32 carries into the high word on the next
            // line.
            sum = (v[a + 1] & 0xFFFFFFFFu) + (v[b + 1] & 0xFFFFFFFFu) + (low & 0xFFFFFFFFu);
            v[a] = v[a] + v[b] + high + (int)(sum >> 32);
            v[a + 1] = (int)(sum & 0xFFFFFFFFu);
            high = v[d] ^ v[a];
            low = v[d + 1] ^ v[a + 1];
            v[d] = low;
            v[d + 1] = high;
            high = MulHigh(v[c + 1], v[d + 1]);
            low = MulLow(v[c + 1], v[d + 1]);
            high = (high << 1) + ((low >> 24 & 0xFF) >> 7);
            low <<= 1;
            sum = (v[c + 1] & 0xFFFFFFFFu) + (v[d + 1] & 0xFFFFFFFFu) + (low & 0xFFFFFFFFu);
            v[c] = v[c] + v[d] + high + (int)(sum >> 32);
            v[c + 1] = (int)(sum & 0xFFFFFFFFu);
            high = v[b] ^ v[c];
            low = v[b + 1] ^ v[c + 1];
            v[b] = low << 8 | (high >> 24 & 0xFF);
            v[b + 1] = high << 8 | (low >> 24 & 0xFF);
            high = MulHigh(v[a + 1], v[b + 1]);
            low = MulLow(v[a + 1], v[b + 1]);
            high = (high << 1) + ((low >> 24 & 0xFF) >> 7);
            low <<= 1;
            sum = (v[a + 1] & 0xFFFFFFFFu) + (v[b + 1] & 0xFFFFFFFFu) + (low & 0xFFFFFFFFu);
            v[a] = v[a] + v[b] + high + (int)(sum >> 32);
            v[a + 1] = (int)(sum & 0xFFFFFFFFu);
            high = v[d] ^ v[a];
            low = v[d + 1] ^ v[a + 1];
            v[d] = low << 16 ^ ((high >> 16) & 0xFFFF);
            v[d + 1] = high << 16 ^ ((low >> 16) & 0xFFFF);
            high = MulHigh(v[c + 1], v[d + 1]);
            low = MulLow(v[c + 1], v[d + 1]);
            high = (high << 1) + ((low >> 24 & 0xFF) >> 7);
            low <<= 1;
            sum = (v[c + 1] & 0xFFFFFFFFu) + (v[d + 1] & 0xFFFFFFFFu) + (low & 0xFFFFFFFFu);
            v[c] = v[c] + v[d] + high + (int)(sum >> 32);
            v[c + 1] = (int)(sum & 0xFFFFFFFFu);
            high = v[b] ^ v[c];
            low = v[b + 1] ^ v[c + 1];
            v[b] = (high << 1) ^ ((low >> 24 & 0xFF) >> 7);
            v[b + 1] = (low << 1) ^ ((high >> 24 & 0xFF) >> 7);
        }

        /// <summary>
        /// Copies eight pairs of adjacent 64-bit values (four ints per step) from source into the
        /// same slots of target at the given stride, then mixes them in target. The first four Mix
        /// calls work on one grouping of the 16 values and the last four on a shifted grouping. For
        /// example, a row with stride 2 covers values 16*row to 16*row + 15, which is 128 bytes.
        /// </summary>
        private void Permute(int[] target, int targetStart, int targetStep, int[] source, int sourceStart, int sourceStep)
        {
            for (int n = 0; n < 8; n++)
            {
                target[(targetStart + n * targetStep) * 2] = source[(sourceStart + n * sourceStep) * 2];
                target[(targetStart + n * targetStep) * 2 + 1] = source[(sourceStart + n * sourceStep) * 2 + 1];
                target[(targetStart + n * targetStep) * 2 + 2] = source[(sourceStart + n * sourceStep) * 2 + 2];
                target[(targetStart + n * targetStep) * 2 + 3] = source[(sourceStart + n * sourceStep) * 2 + 3];
            }

            int i = targetStart;
            int j = targetStep;
            Mix(target, i * 2, (i + 2 * j) * 2, (i + 4 * j) * 2, (i + 6 * j) * 2);
            Mix(target, (i + 1) * 2, (i + 2 * j + 1) * 2, (i + 4 * j + 1) * 2, (i + 6 * j + 1) * 2);
            Mix(target, (i + j) * 2, (i + 3 * j) * 2, (i + 5 * j) * 2, (i + 7 * j) * 2);
            Mix(target, (i + j + 1) * 2, (i + 3 * j + 1) * 2, (i + 5 * j + 1) * 2, (i + 7 * j + 1) * 2);
            Mix(target, i * 2, (i + 2 * j + 1) * 2, (i + 5 * j) * 2, (i + 7 * j + 1) * 2);
            Mix(target, (i + 1) * 2, (i + 3 * j) * 2, (i + 5 * j + 1) * 2, (i + 6 * j) * 2);
            Mix(target, (i + j) * 2, (i + 3 * j + 1) * 2, (i + 4 * j) * 2, (i + 6 * j + 1) * 2);
            Mix(target, (i + j + 1) * 2, (i + 2 * j) * 2, (i + 4 * j + 1) * 2, (i + 7 * j) * 2);
        }

        /// <summary>
        /// Sets output ^= X ^ P(X), where X = left XOR right is mixed row-wise and then
        /// column-wise. output may be the same array as left, because X is read fully into state
        /// before anything is written. Every buffer needs 1024 bytes from its offset.
        /// </summary>
        private void CompressBlock(byte[] output, int outputOffset, byte[] left, int leftOffset, byte[] right, int rightOffset)
        {
            int[] state = new int[256];
            int[] rowMixed = new int[256];
            int[] columnMixed = new int[256];
            for (int i = 0; i < 256; i += 2)
            {
                // Each little-endian 8-byte group becomes an int pair: bytes 4 to 7 go to the even
                // index as the high word, as Mix expects.
                state[i + 1] = ReadInt32(left, leftOffset + 4 * i) ^ ReadInt32(right, rightOffset + 4 * i);
                state[i] = ReadInt32(left, leftOffset + 4 * i + 4) ^ ReadInt32(right, rightOffset + 4 * i + 4);
            }

            // Mixes eight rows of 16 values each.
            for (int row = 0; row < 8; row++)
            {
                Permute(rowMixed, 16 * row, 2, state, 16 * row, 2);
            }

            // Then mixes eight columns built from the value pairs 2c and 2c+1 at stride 16 over
            // the row-mixed result.
            for (int column = 0; column < 8; column++)
            {
                Permute(columnMixed, 2 * column, 16, rowMixed, 2 * column, 16);
            }

            for (int i = 0; i < 256; i += 2)
            {
                // Writes back in the same word order, XORing into output's existing contents.
                WriteInt32(output, outputOffset + 4 * i, ReadInt32(output, outputOffset + 4 * i) ^ state[i + 1] ^ columnMixed[i + 1]);
                WriteInt32(output, outputOffset + 4 * i + 4, ReadInt32(output, outputOffset + 4 * i + 4) ^ state[i] ^ columnMixed[i]);
            }
        }
    }
}
