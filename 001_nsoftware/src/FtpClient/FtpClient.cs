/*
 * Implements three internal crypto helpers. KyberCore samples polynomials with coefficients mod
 * 3329 from Keccak output, builds a K×K matrix from a seed, and runs vector arithmetic and
 * 384-byte-per-polynomial encoding through PolyMath. Argon2Hasher collects its parameters through
 * setters, then DeriveKey fills a memory-hard grid of 1024-byte blocks over Blake2b and folds it
 * into a tag. ChaCha20Cipher keeps a 16-word state and a 64-byte keystream block that carry over
 * between calls. SetupState may run one extra block first to derive a subkey for a 24-byte nonce.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions; //for Regex
using System.Runtime.InteropServices; //for DllImport

namespace FtpClient {
    /// <summary>
    /// Static helpers only. Sampling writes all 256 coefficients of a caller-supplied Polynomial,
    /// and vector helpers change their first argument in place.
    /// </summary>
    internal class KyberCore {
        private KyberCore() {
        }
        /// <summary>
        /// Passes straight through to KeccakSponge.Prf. Buffer sizing and output length are set by
        /// that class.
        /// </summary>
        public static void PrfExpand(byte[] output, byte[] input, int offset, int length) {
            KeccakSponge.Prf(output, input, offset, length);
        }

        public static void XofExpand(byte[] output, byte[] input, int offset, int length) {
            KeccakSponge.Xof(output, input, offset, length);
        }

        /// <summary>
        /// Hashes the 32-byte seed followed by one nonce byte with SHAKE256, filling all of output.
        /// The output length chooses how many noise bits come out (128 or 192 bytes here).
        /// </summary>
        private static void NoisePrf(byte[] output, byte[] seed, int nonce) {
            byte[] input = new byte[33];

            Array.Copy(seed, 0, input, 0, 32);
            // Only the low 8 bits of nonce are kept, so nonces 1 and 257 give the same stream.
            input[32] = (byte)nonce;
            KeccakSponge.Shake256(output, 0, output.Length, input, 0, input.Length);
        }

        /// <summary>
        /// Rejection sampling. Each 3 squeezed bytes give two 12-bit candidates, and only values
        /// below 3329 are kept until 256 coefficients are filled. The whole seed array is absorbed,
        /// whatever its length.
        /// </summary>
        private static void SampleUniform(Polynomial poly, byte[] seed) {
            // 672 is 4 × 168, four blocks at the 168-byte rate, and a multiple of 3, so a triple
            // never straddles a refill.
            byte[] buffer = new byte[672];
            KeccakSponge sponge = new KeccakSponge();

            sponge.InitRate(168);
            sponge.Absorb(seed, 0, seed.Length);
            // 31 is the padding/domain byte passed to the sponge before squeezing starts.
            sponge.FinishAbsorb(31);

            int pos = 0;
            // Starting used at the buffer length forces a squeeze on the first pass of the loop.
            int used = buffer.Length;
            int count = 0;

            while (count < 256) {
                if (used >= buffer.Length) {
                    sponge.Squeeze(buffer, 0, buffer.Length);
                    pos = 0;
                    used = 0;
                }

                // Example: bytes 0x01, 0x23, 0x45 give d1 = 0x01 | (0x3 << 8) = 769 (kept) and d2
                // = (0x23 >> 4) | (0x45 << 4) = 1106 (kept).
                int b0 = buffer[pos++] & 0xFF;
                int b1 = buffer[pos++] & 0xFF;
                int b2 = buffer[pos++] & 0xFF;
                used += 3;
                int d1 = b0 | ((b1 & 0x0F) << 8);
                if (d1 < 3329) {
                    poly.Coefficients[count++] = d1;
                    // Stops before d2 when the first candidate fills slot 255, so index 256 is
                    // never written.
                    if (count >= 256) {
                        break;
                    }
                }

                int d2 = (b1 >> 4) | (b2 << 4);
                if (d2 < 3329) {
                    poly.Coefficients[count++] = d2;
                }
            }
        }

        /// <summary>
        /// Centered binomial sampling with eta 2. Each coefficient is the sum of two bits minus the
        /// sum of two other bits, giving -2..2 stored mod 3329.
        /// </summary>
        private static void SampleCbd2(Polynomial poly, byte[] seed, int nonce) {
            byte[] buffer = new byte[128];

            // 128 bytes = 256 coefficients × 4 bits each.
            NoisePrf(buffer, seed, nonce);

            int pos = 0;

            for (int i = 0; i < 256; i += 2) {
                int b = buffer[pos++] & 0xFF;
                // Example: b = 0x0D (bits 1,0,1,1 from the bottom) gives a0 = 1 + 0 - 1 - 1 = -1,
                // which is stored as 3328.
                int a0 = (b & 0x01) + ((b >> 1) & 0x01) - ((b >> 2) & 0x01) - ((b >> 3) & 0x01);
                int a1 = ((b >> 4) & 0x01) + ((b >> 5) & 0x01) - ((b >> 6) & 0x01) - ((b >> 7) & 0x01);

                // Negative values are lifted into 0..3328 by adding the modulus once, which is
                // enough because the value is at least -2.
                poly.Coefficients[i] = (a0 < 0) ? (a0 + 3329) : a0;
                poly.Coefficients[i + 1] = (a1 < 0) ? (a1 + 3329) : a1;
            }
        }

        /// <summary>
        /// Same scheme with eta 3. Three bits plus and three bits minus give -3..3, and every 3
        /// bytes (24 bits) yield 4 coefficients.
        /// </summary>
        private static void SampleCbd3(Polynomial poly, byte[] seed, int nonce) {
            byte[] buffer = new byte[192];

            KyberCore.NoisePrf(buffer, seed, nonce);

            int pos = 0;

            // 64 iterations × 3 bytes use exactly the 192-byte buffer.
            for (int i = 0; i < 256; i += 4) {
                int b0 = buffer[pos++] & 0xFF;
                int b1 = buffer[pos++] & 0xFF;
                int b2 = buffer[pos++] & 0xFF;
                int a0 = (b0 & 0x01) + ((b0 >> 1) & 0x01) +
                             ((b0 >> 2) & 0x01) - ((b0 >> 3) & 0x01) -
                             ((b0 >> 4) & 0x01) - ((b0 >> 5) & 0x01);

                int a1 = ((b0 >> 6) & 0x01) + ((b0 >> 7) & 0x01) +
                         (b1 & 0x01) - ((b1 >> 1) & 0x01) -
                         ((b1 >> 2) & 0x01) - ((b1 >> 3) & 0x01);

                int a2 = ((b1 >> 4) & 0x01) + ((b1 >> 5) & 0x01) +
                              ((b1 >> 6) & 0x01) - ((b1 >> 7) & 0x01) -
                              (b2 & 0x01) - ((b2 >> 1) & 0x01);

                int a3 = ((b2 >> 2) & 0x01) + ((b2 >> 3) & 0x01) +
                         ((b2 >> 4) & 0x01) - ((b2 >> 5) & 0x01) -
                         ((b2 >> 6) & 0x01) - ((b2 >> 7) & 0x01);

                poly.Coefficients[i] = (a0 < 0) ? (a0 + 3329) : a0;
                poly.Coefficients[i + 1] = (a1 < 0) ? (a1 + 3329) : a1;
                poly.Coefficients[i + 2] = (a2 < 0) ? (a2 + 3329) : a2;
                poly.Coefficients[i + 3] = (a3 < 0) ? (a3 + 3329) : a3;
            }
        }

        /// <summary>
        /// Picks the sampler from Eta1 or Eta2. Only an eta of exactly 3 uses the 6-bit sampler;
        /// any other value falls back to the 4-bit one.
        /// </summary>
        public static void SampleNoisePoly(Polynomial poly, KyberParams parameters, byte[] seed, int nonce, bool useEta1) {
            if ((useEta1 ? parameters.Eta1 : parameters.Eta2) == 3) {
                KyberCore.SampleCbd3(poly, seed, nonce);
                return;
            }
            KyberCore.SampleCbd2(poly, seed, nonce);
        }

        /// <summary>
        /// Builds K*K uniform polynomials in row-major order. Entry (i, j) is sampled from the
        /// first 32 seed bytes followed by the bytes i and j, so a seed shorter than 32 bytes
        /// throws.
        /// </summary>
        public static Polynomial[] GenerateMatrix(KyberParams parameters, byte[] seed) {
            Polynomial[] matrix = new Polynomial[parameters.K * parameters.K];
            byte[] input = new byte[34];

            Array.Copy(seed, 0, input, 0, 32);

            int index = 0;

            for (int i = 0; i < parameters.K; ++i) {
                for (int j = 0; j < parameters.K; ++j) {
                    // Row index comes before column index in the sampler input; swapping them
                    // would give the transposed matrix.
                    input[32] = (byte)(i);
                    input[33] = (byte)(j);

                    Polynomial poly = new Polynomial();
                    KyberCore.SampleUniform(poly, input);
                    // Entry (i, j) lands at i*K + j, the layout both matrix-vector routines below
                    // index into.
                    matrix[index++] = poly;
                }
            }

            return matrix;
        }

        /// <summary>
        /// Clears every polynomial of the vector in place through PolyMath.Clear.
        /// </summary>
        private static void ClearVector(PolyVector vector) {
            for (int i = 0; i < vector.Polys.Length; ++i) {
                PolyMath.Clear(vector.Polys[i]);
            }
        }

        public static void ScaleVector(PolyVector vector, int factor) {
            for (int i = 0; i < vector.Polys.Length; ++i) {
                PolyMath.Scale(vector.Polys[i], factor);
            }
        }

        private static void InverseScaleVector(PolyVector vector, int factor) {
            for (int i = 0; i < vector.Polys.Length; ++i) {
                PolyMath.InverseScale(vector.Polys[i], factor);
            }
        }

        /// <summary>
        /// Adds other into target polynomial by polynomial. other must hold at least as many
        /// polynomials as target.
        /// </summary>
        public static void AddVectors(PolyVector target, PolyVector other) {
            for (int i = 0; i < target.Polys.Length; ++i) {
                PolyMath.Add(target.Polys[i], other.Polys[i]);
            }
        }

        /// <summary>
        /// Computes result[i] = sum over j of matrix[i*k + j] · vector[j]. Each row is started
        /// fresh, so earlier contents of result are discarded.
        /// </summary>
        public static void MatrixVectorMul(PolyVector result, Polynomial[] matrix, PolyVector vector, int k) {
            int index = 0;

            for (int i = 0; i < k; ++i) {
                // Multiply (not MultiplyAdd) for j = 0 overwrites the row, and the remaining
                // columns then accumulate onto it.
                PolyMath.Multiply(result.Polys[i], matrix[index++], vector.Polys[0]);
                for (int j = 1; j < k; ++j) {
                    PolyMath.MultiplyAdd(result.Polys[i], matrix[index++], vector.Polys[j]);
                }
                // Reduces once per row after all k products are summed, not after each product.
                PolyMath.Reduce(result.Polys[i]);
            }
        }

        /// <summary>
        /// Multiplies by the transpose, using matrix[j*k + i] for row i. Unlike MatrixVectorMul it
        /// only accumulates, so result must already be cleared or hold a value to add to, and no
        /// reduction is done here.
        /// </summary>
        public static void TransposedMatrixVectorMul(PolyVector result, Polynomial[] matrix, PolyVector vector, int k) {
            for (int i = 0; i < k; ++i) {
                PolyMath.MultiplyAdd(result.Polys[i], matrix[i], vector.Polys[0]);

                for (int j = 1; j < k; ++j) {
                    // Example with k = 2, i = 0: j = 0 uses matrix[0], j = 1 uses matrix[2], which
                    // is column 0 of the row-major layout.
                    PolyMath.MultiplyAdd(result.Polys[i], matrix[(j * k) + i], vector.Polys[j]);
                }
            }
        }

        /// <summary>
        /// Writes each polynomial as 384 bytes (256 × 12 bits) back to back, so output needs
        /// Polys.Length × 384 bytes from offset.
        /// </summary>
        public static void EncodeVector(byte[] output, int offset, PolyVector vector) {
            int pos = offset;

            for (int i = 0; i < vector.Polys.Length; ++i) {
                PolyMath.Encode(output, pos, vector.Polys[i]);
                pos += 384;
            }
        }

        /// <summary>
        /// Decodes 384-byte chunks in order and returns false at the first chunk PolyMath rejects.
        /// Polynomials decoded before the failure keep their new values.
        /// </summary>
        public static bool TryDecodeVector(PolyVector vector, byte[] input, int offset) {
            int pos = offset;

            for (int i = 0; i < vector.Polys.Length; ++i) {
                if (!PolyMath.TryDecode(vector.Polys[i], input, pos)) {
                    return false;
                }
                pos += 384;
            }

            return true;
        }
    }

    /// <summary>
    /// Holds Argon2 parameters set one by one, then DeriveKey runs the whole memory fill and
    /// returns a tag. There is no validation, so every setter must be called with sensible values
    /// before deriving.
    /// </summary>
    internal class Argon2Hasher { // Argon2_Internal
        //Constants
        private const int Argon2dVariant = 0;
        private const int Argon2iVariant = 1;
        private const int Argon2idVariant = 2;

        private int _variant;
        private int _passes;
        private int _memoryKiB;
        private int _lanes;
        /// <summary>
        /// Tag length in bytes, 80 unless SetTagLength is called.
        /// </summary>
        private int _tagLength = 0x50;
        private byte[] _password;
        private byte[] _salt;
        private byte[] _associatedData;

        public void SetVariant(int value) {
            _variant = value;
        }

        public void SetPasses(int value) {
            _passes = value;
        }

        public void SetMemoryKiB(int value) {
            _memoryKiB = value;
        }

        public void SetLanes(int value) {
            _lanes = value;
        }

        public void SetTagLength(int value) {
            _tagLength = value;
        }

        public void SetPassword(byte[] value) {
            _password = value;
        }

        public void SetSalt(byte[] value) {
            _salt = value;
        }

        public void SetAssociatedData(byte[] value) {
            _associatedData = value;
        }

        /// <summary>
        /// Case-insensitive match of the three names to 0, 1 or 2. An unknown name leaves the
        /// current variant unchanged.
        /// </summary>
        public void SetVariantByName(string name) {
            if (StringUtil.EqualsIgnoreCase(name, "Argon2d")) {
                _variant = 0;
            } else if (StringUtil.EqualsIgnoreCase(name, "Argon2i")) {
                _variant = 1;
            } else if (StringUtil.EqualsIgnoreCase(name, "Argon2id")) {
                _variant = 2;
            }
        }

        /// <summary>
        /// Derives a _tagLength-byte tag. It hashes the parameters into h0, seeds the first two
        /// blocks of each lane, and fills the rest in passes × 4 slices. The last block of every
        /// lane is then XORed together and hashed. _lanes must be positive and _memoryKiB at least
        /// 4 × _lanes, otherwise segmentLength is 0 and no blocks exist.
        /// </summary>
        public byte[] DeriveKey(byte[] data, int offset, int length) {
            Blake2bHash hash = (Blake2bHash)HashFactory.Create("blake2B");

            // Every field goes in as a 4-byte little-endian integer, in this fixed order: lanes,
            // tag length, memory, passes, version, variant. Then come four length-prefixed fields:
            // data, _password, _salt, _associatedData.
            hash.TransformBlock(IntToBytes(_lanes), 0, 4, null, 0);
            hash.TransformBlock(IntToBytes(_tagLength), 0, 4, null, 0);
            hash.TransformBlock(IntToBytes(_memoryKiB), 0, 4, null, 0);
            hash.TransformBlock(IntToBytes(_passes), 0, 4, null, 0);
            hash.TransformBlock(IntToBytes(0x13), 0, 4, null, 0); // argon2 version
            hash.TransformBlock(IntToBytes(_variant), 0, 4, null, 0);
            hash.TransformBlock(IntToBytes(length), 0, 4, null, 0);
            hash.TransformBlock(data, offset, length, null, 0);
            hash.TransformBlock(IntToBytes(_password.Length), 0, 4, null, 0);
            hash.TransformBlock(_password, 0, _password.Length, null, 0);

            // A null or empty field contributes only a zero length prefix, so null and empty give
            // the same tag.
            if ((_salt == null) || (_salt.Length == 0)) {
                hash.TransformBlock(IntToBytes(0), 0, 4, null, 0);
            } else {
                hash.TransformBlock(IntToBytes(_salt.Length), 0, 4, null, 0);
                hash.TransformBlock(_salt, 0, _salt.Length, null, 0);
            }

            if ((_associatedData == null) || (_associatedData.Length == 0)) {
                hash.TransformFinalBlock(IntToBytes(0), 0, 4);
            } else {
                hash.TransformBlock(IntToBytes(_associatedData.Length), 0, 4, null, 0);
                hash.TransformFinalBlock(_associatedData, 0, _associatedData.Length);
            }

            // The seeding steps below read 64 bytes of h0.
            byte[] h0 = HashFactory.GetHash(hash);
            // Example: 4096 KiB and 4 lanes give segmentLength 256, laneLength 1024 and blockCount
            // 4096. Integer division drops any remainder of memory.
            int segmentLength = _memoryKiB / (4 * _lanes); //length of a segment
            int laneLength = 4 * segmentLength; //length of each lane
            int blockCount = laneLength * _lanes; //total number of blocks in the memory

            byte[][] blocks = new byte[blockCount][];

            for (int i = 0; i < blockCount; ++i) {
                blocks[i] = new byte[1024];
            }

            int startIndex;
            bool dataDependent;
            byte[] addressBlock;

            // Block 0 of each lane is the 1024-byte hash of h0, then 0, then the lane number.
            for (int lane = 0; lane < _lanes; ++lane) { // first two columns
                hash = InitializeHash(hash, 1024);
                hash.TransformBlock(h0, 0, 64, null, 0);
                hash.TransformBlock(IntToBytes(0), 0, 4, null, 0);
                hash.TransformFinalBlock(IntToBytes(lane), 0, 4);
                FinalizeHash(hash, 1024, blocks[lane * laneLength], 0);
            }

            for (int lane = 0; lane < _lanes; ++lane) { // first two columns
                hash = InitializeHash(hash, 1024);
                hash.TransformBlock(h0, 0, 64, null, 0);
                hash.TransformBlock(IntToBytes(1), 0, 4, null, 0);
                hash.TransformFinalBlock(IntToBytes(lane), 0, 4);
                FinalizeHash(hash, 1024, blocks[(lane * laneLength) + 1], 0);
            }

            // Blocks 0 and 1 of each lane are already filled, so the first segment of the first
            // pass starts at index 2.
            startIndex = 2;
            // Variant 0 takes reference positions from the previous block's contents. Variants 1
            // and 2 start with the precomputed address blocks.
            dataDependent = (_variant == 0);
            addressBlock = new byte[1024];
            byte[] finalBlock;

            for (int pass = 0; pass < _passes; ++pass) {
                for (int slice = 0; slice < 4; ++slice) { //4 is the number of segments per pass
                    // For variant 2 the switch happens halfway through the first pass and is never
                    // reset, so all later segments use data-dependent addressing too.
                    if ((pass == 0) && (slice == 2) && (_variant == 2)) {
                        dataDependent = true;
                    }

                    for (int lane = 0; lane < _lanes; ++lane) {
                        // index runs within the segment, and current is the block's position
                        // within its lane.
                        for (int index = startIndex; index <= (segmentLength - 1); ++index) {
                            int current = (slice * segmentLength) + index; //index of current block in the lane
                            // Only index 0 of slice 0 wraps back to the lane's last block, and
                            // that case arises only after the first pass.
                            int previous = (current == 0) ? (laneLength - 1) : current - 1; //index of previous block in the lane
                            int rand1 = 0;
                            int rand2 = 0;

                            // The first two 32-bit words of the previous block supply the
                            // pseudo-random pair.
                            if (dataDependent) {
                                rand1 = ReadInt32(blocks[(lane * laneLength) + previous], 0);
                                rand2 = ReadInt32(blocks[(lane * laneLength) + previous], 4);
                            } else {
                                // A new address block is made at the start of each segment and
                                // after every 128 blocks, because one address block supplies 128
                                // pairs.
                                if (index == startIndex || (index % 128) == 0) {
                                    byte[] inputBlock = new byte[1024];

                                    WriteInt64(inputBlock, 0, pass);
                                    WriteInt64(inputBlock, 8, lane);
                                    WriteInt64(inputBlock, 16, slice);
                                    WriteInt64(inputBlock, 24, blockCount);
                                    WriteInt64(inputBlock, 32, _passes);
                                    WriteInt64(inputBlock, 40, _variant);
                                    WriteInt64(inputBlock, 48, (index / 128) + 1);

                                    byte[] zeroBlock = new byte[1024];
                                    // Compresses the counter block against zeros twice: first into
                                    // zeroBlock, then into a fresh addressBlock. Compress XORs
                                    // into its output, so both targets must start zeroed.
                                    Compress(zeroBlock, 0, zeroBlock, 0, inputBlock, 0);
                                    addressBlock = new byte[1024];
                                    Compress(addressBlock, 0, addressBlock, 0, zeroBlock, 0);
                                }

                                // Pair n of the address block sits at bytes 8n (rand1) and 8n+4
                                // (rand2).
                                rand1 = ReadInt32(addressBlock, 8 * (index % 128));
                                rand2 = ReadInt32(addressBlock, (8 * (index % 128)) + 4);
                            }

                            // Blocks in the first slice of the first pass reference only their own
                            // lane, since other lanes have nothing finished yet.
                            int refLane = (pass == 0 && slice == 0) ? lane : (int)((rand2 & (0xffffffff)) % _lanes);
                            int startPosition = (pass == 0) ? 0 : (((slice + 1) % laneLength) * segmentLength);
                            int areaEnd;

                            // In the own lane every block before the current one can be
                            // referenced. In another lane only completed segments count, and index
                            // 0 also excludes that lane's last finished block.
                            if (refLane == lane) {
                                areaEnd = previous;
                            } else {
                                areaEnd = segmentLength * slice;
                                if (index == 0) {
                                    areaEnd = (areaEnd + laneLength - 1) % laneLength;
                                }
                            }

                            // Window size measured forward from startPosition to areaEnd, wrapping
                            // around the lane.
                            int areaSize = (areaEnd + laneLength - startPosition) % laneLength;
                            // Squares rand1 as an unsigned 32-bit value and keeps the high half.
                            // That is then scaled by areaSize, so the pick leans toward blocks
                            // near areaEnd before it is counted back from the window end.
                            int x = (int)(((rand1 & (0xffffffff)) * (rand1 & (0xffffffff))) >> 32);
                            int y = (int)(((areaSize & (0xffffffff)) * (x & (0xffffffff))) >> 32);
                            int relativePosition = areaSize - 1 - y;
                            int refIndex = (startPosition + relativePosition) % laneLength;

                            // New block = Compress(previous, reference). Compress XORs into the
                            // block's existing bytes, so later passes mix with the old contents.
                            Compress(blocks[(lane * laneLength) + current], 0, blocks[(lane * laneLength) + previous], 0, blocks[(refLane * laneLength) + refIndex], 0);
                        }
                    }

                    // Every segment after the first starts at index 0.
                    startIndex = 0;
                }
            }

            // Starts from lane 0's last block and XORs in the last block of every other lane.
            finalBlock = new byte[1024];
            Array.Copy(blocks[laneLength - 1], 0, finalBlock, 0, 1024);

            for (int lane = 1; lane < _lanes; ++lane) {
                XorBlocks(finalBlock, 0, finalBlock, 0, blocks[(lane * laneLength) + laneLength - 1], 0, 1024);
            }

            // The folded block is hashed to the tag length with the same variable-length Blake2b
            // construction used for block seeding.
            byte[] result = new byte[this._tagLength];
            hash = InitializeHash(hash, result.Length);
            hash.TransformFinalBlock(finalBlock, 0, 1024);
            FinalizeHash(hash, this._tagLength, result, 0);

            return result;
        }

        /// <summary>
        /// Little-endian 4 bytes; negative values keep their two's-complement bits.
        /// </summary>
        private byte[] IntToBytes(int value) {
            return new byte[] {
                (byte)(value & 0xff),
                (byte)((value >> 8) & 0xff),
                (byte)((value >> 16) & 0xff),
                (byte)((value >> 24) & 0xff)
            };
        }

        /// <summary>
        /// XORs 16 bytes per step. When length isn't a multiple of 16 nothing is written; the only
        /// caller passes 1024.
        /// </summary>
        private void XorBlocks(byte[] output, int outOffset, byte[] x, int xOffset, byte[] y, int yOffset, int length) {
            if ((length & 15) == 0) {
                while (length >= 16) {
                    length -= 16;

                    for (int i = 0; i < 16; i++) {
                        output[outOffset++] = (byte)(x[xOffset++] ^ y[yOffset++]);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a little-endian 32-bit value. The top byte can set the sign bit, so results may be
        /// negative.
        /// </summary>
        private int ReadInt32(byte[] buffer, int offset) {
            return (buffer[offset] & 0xff) |
                ((buffer[offset + 1] & 0xff) << 8) |
                ((buffer[offset + 2] & 0xff) << 16) |
                ((buffer[offset + 3] & 0xff) << 24);
        }

        private void WriteInt32(byte[] buffer, int offset, int value) {
            buffer[offset] = (byte)(value);
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
        }

        private void WriteInt64(byte[] buffer, int offset, long value) {
            buffer[offset] = (byte)(value);
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
            buffer[offset + 4] = (byte)(value >> 32);
            buffer[offset + 5] = (byte)(value >> 40);
            buffer[offset + 6] = (byte)(value >> 48);
            buffer[offset + 7] = (byte)(value >> 56);
        }

        /// <summary>
        /// Prepares a Blake2b run whose digest is at most 64 bytes and prefixes the full requested
        /// length as 4 little-endian bytes. Callers then feed the data and call FinalizeHash.
        /// </summary>
        private Blake2bHash InitializeHash(Blake2bHash hash, int outputLength) { // blake_initialize
            hash.Initialize();
            hash.SetOutputLength((outputLength > 64) ? 64 : outputLength);
            hash.TransformBlock(IntToBytes(outputLength), 0, 4, null, 0);
            return hash;
        }

        /// <summary>
        /// Produces outputLength bytes. While more than 64 remain, it writes the first 32 bytes of
        /// the current digest and hashes the whole 64-byte digest again; the last digest supplies
        /// the rest.
        /// </summary>
        private Blake2bHash FinalizeHash(Blake2bHash hash, int outputLength, byte[] output, int offset) { // blake_final
            int pos = offset;
            byte[] digest = null;

            // Example: 80 bytes writes 32, leaves 48, and the final 48-byte digest fills the rest.
            // For 1024 there are 30 rounds of 32 bytes, then one 64-byte digest.
            while (outputLength > 64) {
                digest = HashFactory.GetHash(hash);
                Array.Copy(digest, 0, output, pos, 32);
                pos += 32;
                outputLength -= 32;

                hash.Initialize();
                hash.SetOutputLength((outputLength > 64) ? 64 : outputLength);
                hash.TransformFinalBlock(digest, 0, 64);
            }

            digest = HashFactory.GetHash(hash);
            Array.Copy(digest, 0, output, pos, outputLength);
            return hash;
        }

        /// <summary>
        /// High 32 bits of the unsigned 32×32 product, built from 16-bit halves so the partial
        /// products fit the integer arithmetic used here; carry collects the overflow from the
        /// middle terms.
        /// </summary>
        private int MulHigh(int a, int b) {
            int aHigh = (a >> 16) & 0xFFFF;
            int aLow = a & 0xFFFF;
            int bHigh = (b >> 16) & 0xFFFF;
            int bLow = b & 0xFFFF;
            int carry = ((((aHigh * bLow) + (aLow * bHigh)) & 0xFFFF) + (((aLow * bLow) >> 16) & 0xFFFF)) >> 16;

            return ((int)((((long)aHigh * (long)bLow) + ((long)aLow * (long)bHigh)) >> 16) & 0xFFFFF) + (aHigh * bHigh) + carry;
        }

        /// <summary>
        /// Low 32 bits of the unsigned product. Overflow past bit 31 simply wraps.
        /// </summary>
        private int MulLow(int a, int b) {
            int aHigh = (a >> 16) & 0xFFFF;
            int aLow = a & 0xFFFF;
            int bHigh = (b >> 16) & 0xFFFF;
            int bLow = b & 0xFFFF;

            return (((((aHigh * bLow) + (aLow * bHigh)) & 0xFFFF) << 16) + (aLow * bLow));
        }

        /// <summary>
        /// Works on 64-bit words stored as int pairs, with v[i] the high half and v[i+1] the low
        /// half. Each quarter computes a + b + 2·lo(a)·lo(b), XORs, and rotates right by 32, 24, 16
        /// and 63 in turn.
        /// </summary>
        private void Mix(int[] v, int a, int b, int c, int d) {
            int high = 0;
            int low = 0;
            long sum = 0;

            high = MulHigh(v[a + 1], v[b + 1]);
            low = MulLow(v[a + 1], v[b + 1]);
            // Doubles the 64-bit product by shifting both halves left one bit and carrying bit 31
            // of low into high.
            high = (high << 1) + (((low >> 24) & 0xff) >> 7);
            low <<= 1;
            // Adds the low halves and the doubled product's low half in 64 bits; the carry above
            // bit 31 goes into the high half on the next line.
            sum = (v[a + 1] & 0xffffffffL) + (v[b + 1] & 0xffffffffL) + (low & 0xffffffffL);
            v[a] += v[b] + high + (int)(sum >> 32);
            v[a + 1] = (int)(sum & 0xffffffffL);
            high = v[d] ^ v[a];
            low = v[d + 1] ^ v[a + 1];
            // Swapping the two halves is a rotation by 32.
            v[d] = low;
            v[d + 1] = high;

            high = MulHigh(v[c + 1], v[d + 1]);
            low = MulLow(v[c + 1], v[d + 1]);
            high = (high << 1) + (((low >> 24) & 0xff) >> 7);
            low <<= 1;
            sum = (v[c + 1] & 0xffffffffL) + (v[d + 1] & 0xffffffffL) + (low & 0xffffffffL);
            v[c] += v[d] + high + (int)(sum >> 32);
            v[c + 1] = (int)(sum & 0xffffffffL);
            high = v[b] ^ v[c];
            low = v[b + 1] ^ v[c + 1];
            // Rotation right by 24, with bytes moving across the halves.
            v[b] = (low << 8) | ((high >> 24) & 0xFF);
            v[b + 1] = (high << 8) | ((low >> 24) & 0xFF);

            high = MulHigh(v[a + 1], v[b + 1]);
            low = MulLow(v[a + 1], v[b + 1]);
            high = (high << 1) + (((low >> 24) & 0xff) >> 7);
            low <<= 1;
            sum = (v[a + 1] & 0xffffffffL) + (v[b + 1] & 0xffffffffL) + (low & 0xffffffffL);
            v[a] += v[b] + high + (int)(sum >> 32);
            v[a + 1] = (int)(sum & 0xffffffffL);
            high = v[d] ^ v[a];
            low = v[d + 1] ^ v[a + 1];
            // Rotation right by 16.
            v[d] = (low << 16) ^ ((high >> 16) & 0xFFFF);
            v[d + 1] = (high << 16) ^ ((low >> 16) & 0xFFFF);

            high = MulHigh(v[c + 1], v[d + 1]);
            low = MulLow(v[c + 1], v[d + 1]);
            high = (high << 1) + (((low >> 24) & 0xff) >> 7);
            low <<= 1;
            sum = (v[c + 1] & 0xffffffffL) + (v[d + 1] & 0xffffffffL) + (low & 0xffffffffL);
            v[c] += v[d] + high + (int)(sum >> 32);
            v[c + 1] = (int)(sum & 0xffffffffL);
            high = v[b] ^ v[c];
            low = v[b + 1] ^ v[c + 1];
            // Rotation right by 63, which equals left by 1; bit 31 of each half moves into the
            // other.
            v[b] = (high << 1) ^ ((low >> 24) & 0xff) >> 7;
            v[b + 1] = (low << 1) ^ ((high >> 24) & 0xff) >> 7;
        }

        /// <summary>
        /// Gathers eight pairs of 64-bit words (16 words) from input into output at the given
        /// strides. It then mixes four columns and four diagonals of that 4×4 word arrangement in
        /// place.
        /// </summary>
        private void Permute(int[] output, int outStart, int outStride, int[] input, int inStart, int inStride) {
            for (int i = 0; i < 8; i++) {
                output[(outStart + (i * outStride)) * 2] = input[(inStart + (i * inStride)) * 2];
                output[((outStart + (i * outStride)) * 2) + 1] = input[((inStart + (i * inStride)) * 2) + 1];
                output[((outStart + (i * outStride)) * 2) + 2] = input[((inStart + (i * inStride)) * 2) + 2];
                output[((outStart + (i * outStride)) * 2) + 3] = input[((inStart + (i * inStride)) * 2) + 3];
            }

            // Column steps: words 0-4-8-12, 1-5-9-13, 2-6-10-14, 3-7-11-15.
            Mix(output, outStart * 2, (outStart + (2 * outStride)) * 2, (outStart + (4 * outStride)) * 2, (outStart + (6 * outStride)) * 2);
            Mix(output, (outStart + 1) * 2, (outStart + (2 * outStride) + 1) * 2, (outStart + (4 * outStride) + 1) * 2, (outStart + (6 * outStride) + 1) * 2);
            Mix(output, (outStart + outStride) * 2, (outStart + (3 * outStride)) * 2, (outStart + (5 * outStride)) * 2, (outStart + (7 * outStride)) * 2);
            Mix(output, (outStart + outStride + 1) * 2, (outStart + (3 * outStride) + 1) * 2, (outStart + (5 * outStride) + 1) * 2, (outStart + (7 * outStride) + 1) * 2);

            // Diagonal steps, the usual order after the column steps.
            Mix(output, outStart * 2, (outStart + (2 * outStride) + 1) * 2, (outStart + (5 * outStride)) * 2, (outStart + (7 * outStride) + 1) * 2);
            Mix(output, (outStart + 1) * 2, (outStart + (3 * outStride)) * 2, (outStart + (5 * outStride) + 1) * 2, (outStart + (6 * outStride)) * 2);
            Mix(output, (outStart + outStride) * 2, (outStart + (3 * outStride) + 1) * 2, (outStart + (4 * outStride)) * 2, (outStart + (6 * outStride) + 1) * 2);
            Mix(output, (outStart + outStride + 1) * 2, (outStart + (2 * outStride)) * 2, (outStart + (4 * outStride) + 1) * 2, (outStart + (7 * outStride)) * 2);
        }

        /// <summary>
        /// XORs x and y into r, permutes eight rows and then eight columns into z, and XORs r and z
        /// into output. Output's existing bytes are part of the result.
        /// </summary>
        private void Compress(byte[] output, int outOffset, byte[] x, int xOffset, byte[] y, int yOffset) {
            int[] r = new int[256];
            int[] q = new int[256];
            int[] z = new int[256];

            // Each 8-byte little-endian word is split with the high half at r[i] and the low half
            // at r[i+1], the layout Mix expects.
            for (int i = 0; i < 256; i += 2) {
                r[i + 1] = ReadInt32(x, xOffset + 4 * i) ^ ReadInt32(y, yOffset + 4 * i);
                r[i] = ReadInt32(x, (xOffset + 4 * i) + 4) ^ ReadInt32(y, (yOffset + 4 * i) + 4);
            }

            // Row phase: eight groups of 16 contiguous words.
            for (int i = 0; i < 8; i++) {
                Permute(q, 16 * i, 2, r, 16 * i, 2);
            }

            // Column phase reads q at stride 16, so each call takes word pairs spread across all
            // eight rows.
            for (int i = 0; i < 8; i++) {
                Permute(z, 2 * i, 16, q, 2 * i, 16);
            }

            // Result = old output ^ r ^ z, written back with the same half ordering.
            for (int i = 0; i < 256; i += 2) {
                WriteInt32(output, outOffset + 4 * i, ReadInt32(output, outOffset + (4 * i)) ^ r[i + 1] ^ z[i + 1]);
                WriteInt32(output, (outOffset + (4 * i)) + 4, ReadInt32(output, (outOffset + (4 * i)) + 4) ^ r[i] ^ z[i]);
            }
        }
    }

    /// <summary>
    /// Stream cipher with a 16-word state whose keystream position and cached block carry across
    /// calls. XORing the same data twice from the same state restores it.
    /// </summary>
    internal class ChaCha20Cipher { //ChaCha
        public const int StateSize = 16;
        private const int Rounds = 20;

        public const int OriginalNonceMode = 0;
        public const int IetfNonceMode = 1;

        /// <summary>
        /// Offset (0-63) into the current keystream block. A nonzero value means the next call
        /// keeps using the cached block.
        /// </summary>
        private int _position;
        /// <summary>
        /// Only Reset and SetCounter change this field; keystream generation advances state word 12
        /// instead.
        /// </summary>
        private ulong _counter;
        private int _mode;

        /// <summary>
        /// The four fixed ChaCha constant words that open every state.
        /// </summary>
        static uint[] Sigma = new uint[] { 0x61707865, 0x3320646e, 0x79622d32, 0x6b206574 };

        private uint[] _state = new uint[StateSize];
        private uint[] _working = new uint[StateSize];
        private byte[] _keystream = new byte[64];

        public ChaCha20Cipher() {
            Reset();
        }

        /// <summary>
        /// Zeroes the state, working copy and cached keystream, and rewinds position and counter.
        /// Key and nonce must be set again afterwards.
        /// </summary>
        public void Reset() {
            int i;

            for (i = 0; i < StateSize; i++) {
                _state[i] = _working[i] = 0;
            }

            for (i = 0; i < 64; i++) {
                _keystream[i] = 0;
            }

            _position = 0;
            _counter = 0;
        }

        /// <summary>
        /// Loads key, nonce and counter into the state for the given nonce mode. Position and the
        /// cached block are not touched, so call Reset first when reusing the object.
        /// </summary>
        public void InitializeKeyNonce(byte[] key, byte[] nonce, long counter, int mode) {
            SetupState(_state, key, nonce, counter, mode);
            _mode = mode;
        }

        /// <summary>
        /// XORs data in place with the keystream, continuing from the current position.
        /// </summary>
        public void Encrypt(byte[] data) {
            XorKeystream(data, _state, _working, _keystream, _position);
            _position += data.Length;
            _position %= 64;
        }

        /// <summary>
        /// Same steps as Encrypt.
        /// </summary>
        public void EncryptFinal(byte[] data) {
            XorKeystream(data, _state, _working, _keystream, _position);
            _position += data.Length;
            _position %= 64;
        }

        /// <summary>
        /// Returns the last value set, not the block counter as advanced by encryption.
        /// </summary>
        public ulong GetCounter() {
            return _counter;
        }

        /// <summary>
        /// A value whose top 32 bits are nonzero writes both words 12 and 13. Otherwise only word
        /// 12 is written and word 13 keeps its old value. Always returns 0.
        /// </summary>
        public int SetCounter(ulong counter) {
            uint high = (uint)(counter >> 32);
            uint low = (uint)counter;

            if ((counter > 0) && (high > 0)) {
                _state[12] = high;
                _state[13] = low;
            } else {
                _state[12] = low;
            }

            _counter = counter;
            return 0;
        }

        public void SetMode(int mode) {
            _mode = mode;
        }

        public int GetMode() {
            return _mode;
        }

        /// <summary>
        /// Copies input to x, runs the rounds on x, and writes x + input as 64 little-endian bytes.
        /// x itself keeps the values without the added input, which SetupState relies on.
        /// </summary>
        private static void ComputeBlock(int rounds, uint[] input, uint[] x, byte[] output) {
            Array.Copy(input, 0, x, 0, StateSize);

            // Each iteration is a double round (four column quarter-rounds, then four diagonal
            // ones), so 20 rounds take 10 iterations. StateSize doubles here as the rotation by
            // 16.
            for (int i = rounds; i > 0; i -= 2) {
                x[0] += x[4];
                x[12] = RotateLeft(x[12] ^ x[0], StateSize);
                x[8] = x[8] + x[12];
                x[4] = RotateLeft(x[4] ^ x[8], 12);
                x[0] = x[0] + x[4];
                x[12] = RotateLeft(x[12] ^ x[0], 8);
                x[8] = x[8] + x[12];
                x[4] = RotateLeft(x[4] ^ x[8], 7);
                x[1] = x[1] + x[5];
                x[13] = RotateLeft(x[13] ^ x[1], StateSize);
                x[9] = x[9] + x[13];
                x[5] = RotateLeft(x[5] ^ x[9], 12);
                x[1] = x[1] + x[5];
                x[13] = RotateLeft(x[13] ^ x[1], 8);
                x[9] = x[9] + x[13];
                x[5] = RotateLeft(x[5] ^ x[9], 7);
                x[2] = x[2] + x[6];
                x[14] = RotateLeft(x[14] ^ x[2], StateSize);
                x[10] = x[10] + x[14];
                x[6] = RotateLeft(x[6] ^ x[10], 12);
                x[2] = x[2] + x[6];
                x[14] = RotateLeft(x[14] ^ x[2], 8);
                x[10] = x[10] + x[14];
                x[6] = RotateLeft(x[6] ^ x[10], 7);
                x[3] = x[3] + x[7];
                x[15] = RotateLeft(x[15] ^ x[3], StateSize);
                x[11] = x[11] + x[15];
                x[7] = RotateLeft(x[7] ^ x[11], 12);
                x[3] = x[3] + x[7];
                x[15] = RotateLeft(x[15] ^ x[3], 8);
                x[11] = x[11] + x[15];
                x[7] = RotateLeft(x[7] ^ x[11], 7);
                x[0] = x[0] + x[5];
                x[15] = RotateLeft(x[15] ^ x[0], StateSize);
                x[10] = x[10] + x[15];
                x[5] = RotateLeft(x[5] ^ x[10], 12);
                x[0] = x[0] + x[5];
                x[15] = RotateLeft(x[15] ^ x[0], 8);
                x[10] = x[10] + x[15];
                x[5] = RotateLeft(x[5] ^ x[10], 7);
                x[1] = x[1] + x[6];
                x[12] = RotateLeft(x[12] ^ x[1], StateSize);
                x[11] = x[11] + x[12];
                x[6] = RotateLeft(x[6] ^ x[11], 12);
                x[1] = x[1] + x[6];
                x[12] = RotateLeft(x[12] ^ x[1], 8);
                x[11] = x[11] + x[12];
                x[6] = RotateLeft(x[6] ^ x[11], 7);
                x[2] = x[2] + x[7];
                x[13] = RotateLeft(x[13] ^ x[2], StateSize);
                x[8] = x[8] + x[13];
                x[7] = RotateLeft(x[7] ^ x[8], 12);
                x[2] = x[2] + x[7];
                x[13] = RotateLeft(x[13] ^ x[2], 8);
                x[8] = x[8] + x[13];
                x[7] = RotateLeft(x[7] ^ x[8], 7);
                x[3] = x[3] + x[4];
                x[14] = RotateLeft(x[14] ^ x[3], StateSize);
                x[9] = x[9] + x[14];
                x[4] = RotateLeft(x[4] ^ x[9], 12);
                x[3] = x[3] + x[4];
                x[14] = RotateLeft(x[14] ^ x[3], 8);
                x[9] = x[9] + x[14];
                x[4] = RotateLeft(x[4] ^ x[9], 7);
            }

            // Adding the input words back makes the block one-way.
            for (int i = 0; i < StateSize; i++) {
                WriteUInt32LE(x[i] + input[i], output, i * 4);
            }
        }

        /// <summary>
        /// Little-endian read; StateSize is used as the shift of 16.
        /// </summary>
        private static uint ReadUInt32LE(byte[] buffer, int offset) {
            return (buffer[offset] & (uint)(0xff)) |
                ((uint)buffer[offset + 1] << 8 & (uint)(0xff00)) |
                ((uint)buffer[offset + 2] << StateSize & (uint)(0xff0000)) |
                ((uint)buffer[offset + 3] << 24 & (uint)(0xff000000));
        }

        public static void WriteUInt32LE(uint value, byte[] buffer, int offset) {
            buffer[offset++] = (byte)(value);
            buffer[offset++] = (byte)(value >> 8);
            buffer[offset++] = (byte)(value >> StateSize);
            buffer[offset++] = (byte)(value >> 24);
        }

        /// <summary>
        /// C# masks the shift count to 5 bits, so value &gt;&gt; -count shifts right by 32 - count.
        /// </summary>
        private static uint RotateLeft(uint value, int count) {
            return value << count | value >> -count;
        }

        /// <summary>
        /// Puts constants in words 0-3 and the 32-byte key in 4-11, then fills words 12-15 by mode.
        /// Mode 0 takes a 12- or 8-byte nonce; any other mode takes 24 bytes and derives a subkey
        /// first.
        /// </summary>
        public static void SetupState(uint[] state, byte[] key, byte[] nonce, long counter, int mode) {
            Array.Copy(Sigma, 0, state, 0, 4);
            state[4] = ReadUInt32LE(key, 0);
            state[5] = ReadUInt32LE(key, 4);
            state[6] = ReadUInt32LE(key, 8);
            state[7] = ReadUInt32LE(key, 12);
            // StateSize (16) and Rounds (20) serve here as byte offsets 16 and 20 into the key.
            state[8] = ReadUInt32LE(key, StateSize);
            state[9] = ReadUInt32LE(key, Rounds);
            state[10] = ReadUInt32LE(key, 24);
            state[11] = ReadUInt32LE(key, 28);
            if (mode == 0) {
                // A 32-bit counter in word 12, then the three nonce words.
                if (nonce.Length == 12) {  //12-byte nonce with a 32-bit counter
                    state[12] = (uint)counter;
                    state[13] = ReadUInt32LE(nonce, 0);
                    state[14] = ReadUInt32LE(nonce, 4);
                    state[15] = ReadUInt32LE(nonce, 8);
                    return;
                }

                // A 64-bit counter in words 12-13, then two nonce words.
                if (nonce.Length == 8) { //8-byte nonce with a 64-bit counter

                    state[12] = (uint)counter;
                    state[13] = (uint)(counter >> 32);
                    state[14] = ReadUInt32LE(nonce, 0);
                    state[15] = ReadUInt32LE(nonce, 4);
                }
                // In mode 0 any other nonce length leaves words 12-15 as they were.
                return;
            }

            // The first 16 nonce bytes fill words 12-15 for the subkey step.
            state[12] = ReadUInt32LE(nonce, 0);
            state[13] = ReadUInt32LE(nonce, 4);
            state[14] = ReadUInt32LE(nonce, 8);
            state[15] = ReadUInt32LE(nonce, 12);
            uint[] mixed = new uint[StateSize];
            // mixed holds the raw round output; its words 0-3 and 12-15 become the 32-byte subkey.
            ComputeBlock(Rounds, state, mixed, new byte[64]);
            byte[] subKey = new byte[32];

            for (int i = 0; i < 4; i++) {
                WriteUInt32LE(mixed[i], subKey, i * 4);
            }
            for (int i = 12; i < StateSize; i++) {
                WriteUInt32LE(mixed[i], subKey, (i * 4) - 32);
            }

            state[4] = ReadUInt32LE(subKey, 0);
            state[5] = ReadUInt32LE(subKey, 4);
            state[6] = ReadUInt32LE(subKey, 8);
            state[7] = ReadUInt32LE(subKey, 12);
            state[8] = ReadUInt32LE(subKey, StateSize);
            state[9] = ReadUInt32LE(subKey, Rounds);
            state[10] = ReadUInt32LE(subKey, 24);
            state[11] = ReadUInt32LE(subKey, 28);
            // The new state uses the subkey, the counter in word 12, zero in word 13 and nonce
            // bytes 16-23.
            state[12] = (uint)counter;
            state[13] = 0;
            state[14] = ReadUInt32LE(nonce, StateSize);
            state[15] = ReadUInt32LE(nonce, Rounds);
        }

        /// <summary>
        /// Makes a new block whenever the stream offset reaches a 64-byte boundary, so a call
        /// starting mid-block first uses the cached bytes. Example: position 60 with 10 bytes uses
        /// cached bytes 60-63, then a new block for offsets 0-5.
        /// </summary>
        internal static void XorKeystream(byte[] data, uint[] state, uint[] working, byte[] keystream, int position) {
            int offset;

            for (int i = 0; i < data.Length; i++) {
                offset = (i + position) % 64;
                if (offset == 0) {
                    ComputeBlock(Rounds, state, working, keystream);
                    // Only word 12 is incremented. Wrapping it to zero throws rather than carrying
                    // into word 13 or reusing keystream.
                    uint next = state[12] + 1;

                    if ((state[12] = next) == 0) {
                        throw new System.Security.Cryptography.CryptographicException("The ChaCha counter overflow.");
                    }
                }
                // Data bytes before a thrown overflow have already been XORed in place.
                data[i] = (byte)((keystream[offset]) ^ data[i]);
            }
        }
    }
}
