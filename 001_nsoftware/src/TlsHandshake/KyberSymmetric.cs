/*
 * Supplies the hashing, sampling, matrix and vector routines for ML-KEM on top of KeccakSponge and
 * NttOps. HashG and HashH wrap SHA3-512 and SHA3-256, and Prf feeds a 32-byte seed plus one nonce
 * byte to SHAKE256. GenerateMatrix expands rho into Rank × Rank uniformly sampled polynomials
 * stored row-major, while SampleNoise draws small centered-binomial coefficients through Prf. The
 * multiply, scale and add helpers combine these vectors through NttOps. PackVector and
 * TryUnpackVector move vectors to and from byte arrays with a 384-byte stride per polynomial.
 */
using System;

namespace TlsHandshake
{
    /// <summary>
    /// ML-KEM sampling, vector arithmetic, and serialization. Provider-private.
    /// </summary>
    internal static class KyberSymmetric
    {
        /// <summary>
        /// Writes 64 bytes at the start of output; Sha3512 throws ArgumentException if output is
        /// shorter.
        /// </summary>
        public static void HashG(byte[] output, byte[] input, int offset, int count)
        {
            KeccakSponge.Sha3512(output, input, offset, count);
        }

        /// <summary>
        /// Writes 32 bytes, with the same length check in Sha3256.
        /// </summary>
        public static void HashH(byte[] output, byte[] input, int offset, int count)
        {
            KeccakSponge.Sha3256(output, input, offset, count);
        }

        // PRF(seed, index) = SHAKE256(seed || index)
        private static void Prf(byte[] output, byte[] seed, int nonce)
        {
            // Only the first 32 seed bytes are used and the nonce is cast to a byte, so nonces 0
            // and 256 give the same stream.
            byte[] input = new byte[33];
            Array.Copy(seed, 0, input, 0, 32);
            input[32] = (byte)nonce;
            KeccakSponge.Shake256(output, 0, output.Length, input, 0, input.Length);
        }

        // ParseNTT sampling: rejection sample per FIPS 203 Algorithm 6
        private static void SampleUniform(KemPolynomial poly, byte[] seed)
        {
            // The standard requires SHAKE128 with rate 168.
            byte[] pad = new byte[672]; // 168 * 4
            // The sponge is squeezed in 672-byte chunks (four 168-byte blocks); 672 is a multiple
            // of 3, so a byte triple never straddles a refill.
            KeccakSponge sponge = new KeccakSponge();
            sponge.Initialize(168);
            sponge.Absorb(seed, 0, seed.Length);
            sponge.PadAndFinalize(0x1f);

            int pos = 0;
            // Starting avail at pad.Length forces a squeeze before the first read; after that it
            // counts bytes consumed from pad.
            int avail = pad.Length;
            int j = 0;
            while (j < 256) {
                if (avail >= pad.Length) {
                    sponge.Squeeze(pad, 0, pad.Length);
                    pos = 0;
                    avail = 0;
                }
                int d1 = pad[pos++] & 0xff;
                int d2 = pad[pos++] & 0xff;
                int d3 = pad[pos++] & 0xff;
                avail += 3;

                // Each 3 bytes give two 12-bit candidates. Example d1 = 0xFF, d2 = 0x0C, d3 =
                // 0x01: c1 = 0xCFF = 3327, kept since it is below 3329; c2 = 0 | 16 = 16, also
                // kept.
                int c1 = d1 | ((d2 & 0x0f) << 8);
                if (c1 < 3329) {
                    poly.Coefficients[j++] = c1;
                    // Stopping at the 256th coefficient keeps c2 from writing past the array.
                    if (j >= 256) break;
                }
                int c2 = (d2 >> 4) | (d3 << 4);
                // Values of 3329 or more are dropped, so every stored coefficient is in 0..3328
                // and the number of bytes consumed depends on the data.
                if (c2 < 3329) {
                    poly.Coefficients[j++] = c2;
                }
            }
        }

        // Sample centered binomial distribution, eta = 2 (128 bytes per poly).
        private static void SampleCbdEta2(KemPolynomial poly, byte[] seed, int nonce)
        {
            byte[] buf = new byte[128];
            Prf(buf, seed, nonce);
            int bi = 0;
            for (int i = 0; i < 256; i += 2) {
                int b = buf[bi++] & 0xff;
                // Each coefficient is two bits minus two bits, in -2..2. Example b = 0x0E: v1 = 0
                // + 1 - 1 - 1 = -1, stored as 3328; v2 = 0.
                int v1 = ((b & 1) + ((b >> 1) & 1)) - ((b >> 2) & 1) - ((b >> 3) & 1);
                int v2 = (((b >> 4) & 1) + ((b >> 5) & 1)) - ((b >> 6) & 1) - ((b >> 7) & 1);
                // Negative values are shifted by 3329 so coefficients stay in 0..3328.
                poly.Coefficients[i] = v1 < 0 ? v1 + 3329 : v1;
                poly.Coefficients[i + 1] = v2 < 0 ? v2 + 3329 : v2;
            }
        }

        // Sample centered binomial distribution, eta = 3 (192 bytes per poly).
        private static void SampleCbdEta3(KemPolynomial poly, byte[] seed, int nonce)
        {
            byte[] buf = new byte[192];
            Prf(buf, seed, nonce);
            int bi = 0;
            // Every 3 bytes (24 bits) yield four coefficients of six bits each, three added and
            // three subtracted, giving -3..3; 64 iterations use all 192 bytes.
            for (int i = 0; i < 256; i += 4) {
                int b0 = buf[bi++] & 0xff;
                int b1 = buf[bi++] & 0xff;
                int b2 = buf[bi++] & 0xff;
                int v1 = ((b0 & 1) + ((b0 >> 1) & 1) + ((b0 >> 2) & 1))
                       - ((b0 >> 3) & 1) - ((b0 >> 4) & 1) - ((b0 >> 5) & 1);
                int v2 = (((b0 >> 6) & 1) + ((b0 >> 7) & 1) + (b1 & 1))
                       - ((b1 >> 1) & 1) - ((b1 >> 2) & 1) - ((b1 >> 3) & 1);
                int v3 = ((b1 >> 4) & 1) + ((b1 >> 5) & 1) + ((b1 >> 6) & 1)
                       - ((b1 >> 7) & 1) - (b2 & 1) - ((b2 >> 1) & 1);
                int v4 = ((b2 >> 2) & 1) + ((b2 >> 3) & 1) + ((b2 >> 4) & 1)
                       - ((b2 >> 5) & 1) - ((b2 >> 6) & 1) - ((b2 >> 7) & 1);
                poly.Coefficients[i] = v1 < 0 ? v1 + 3329 : v1;
                poly.Coefficients[i + 1] = v2 < 0 ? v2 + 3329 : v2;
                poly.Coefficients[i + 2] = v3 < 0 ? v3 + 3329 : v3;
                poly.Coefficients[i + 3] = v4 < 0 ? v4 + 3329 : v4;
            }
        }

        public static void SampleNoise(KemPolynomial poly, KemParameters parameters, byte[] seed, int nonce, bool useEta1)
        {
            // Any eta other than 3 takes the eta = 2 path.
            int eta = useEta1 ? parameters.Eta1 : parameters.Eta2;
            if (eta == 3) {
                SampleCbdEta3(poly, seed, nonce);
            } else {
                SampleCbdEta2(poly, seed, nonce);
            }
        }

        public static KemPolynomial[] GenerateMatrix(KemParameters parameters, byte[] rho)
        {
            KemPolynomial[] rows = new KemPolynomial[parameters.Rank * parameters.Rank];
            // The seed is rho's first 32 bytes followed by two index bytes that are rewritten for
            // each entry.
            byte[] seed = new byte[34];
            Array.Copy(rho, 0, seed, 0, 32);
            int idx = 0;
            for (int i = 0; i < parameters.Rank; i++) {
                for (int j = 0; j < parameters.Rank; j++) {
                    // Entry (i, j) is sampled from rho || i || j and stored at i * Rank + j.
                    seed[32] = (byte)i;
                    seed[33] = (byte)j;
                    KemPolynomial p = new KemPolynomial();
                    SampleUniform(p, seed);
                    rows[idx++] = p;
                }
            }
            return rows;
        }

        public static void ScaleVector(KemPolyVector vector, int factor)
        {
            // Loops over the vector's own length and changes it in place.
            for (int i = 0; i < vector.Polys.Length; i++)
                NttOps.Scale(vector.Polys[i], factor);
        }

        public static void AddVector(KemPolyVector target, KemPolyVector addend)
        {
            // Iterates over target's length, so addend needs at least as many polynomials.
            for (int i = 0; i < target.Polys.Length; i++)
                NttOps.Add(target.Polys[i], addend.Polys[i]);
        }

        public static void MulMatrixVector(KemPolyVector result, KemPolynomial[] matrix, KemPolyVector vector, int rank)
        {
            int idx = 0;
            for (int i = 0; i < rank; i++) {
                // Row i combines matrix[i * rank + j] with vector polynomial j for each j; the
                // first product goes through MultiplyNtt, the rest through MultiplyAccumulateNtt,
                // and Normalize runs once per row.
                NttOps.MultiplyNtt(result.Polys[i], matrix[idx++], vector.Polys[0]);
                for (int j = 1; j < rank; j++) {
                    NttOps.MultiplyAccumulateNtt(result.Polys[i], matrix[idx++], vector.Polys[j]);
                }
                NttOps.Normalize(result.Polys[i]);
            }
        }

        public static void MulMatrixVectorTransposed(KemPolyVector result, KemPolynomial[] matrix, KemPolyVector vector, int rank)
        {
            for (int i = 0; i < rank; i++) {
                // Uses column i, matrix[j * rank + i], to apply the transpose; unlike
                // MulMatrixVector, the j = 0 term also goes through MultiplyAccumulateNtt and no
                // Normalize follows.
                NttOps.MultiplyAccumulateNtt(result.Polys[i], matrix[i], vector.Polys[0]);
                for (int j = 1; j < rank; j++) {
                    NttOps.MultiplyAccumulateNtt(result.Polys[i], matrix[j * rank + i], vector.Polys[j]);
                }
            }
        }

        public static void PackVector(byte[] output, int offset, KemPolyVector vector)
        {
            int off = offset;
            for (int i = 0; i < vector.Polys.Length; i++) {
                NttOps.Encode(output, off, vector.Polys[i]);
                // Each polynomial occupies 384 bytes (256 coefficients at 12 bits), so a rank-3
                // vector fills 1152 bytes from offset.
                off += 384;
            }
        }

        public static bool TryUnpackVector(KemPolyVector vector, byte[] input, int offset)
        {
            int off = offset;
            for (int i = 0; i < vector.Polys.Length; i++) {
                bool ok = NttOps.TryDecode(vector.Polys[i], input, off);
                // Returns false at the first polynomial that fails to decode; the polynomials
                // before it have already been decoded into vector.
                if (!ok) return false;
                off += 384;
            }
            return true;
        }
    }
}
