using System;

namespace CertificateTools
{
    /// <summary>
    /// Lattice KEM helpers (FIPS 203): hash functions, CBD sampling,
    /// matrix generation and polynomial vector operations.
    /// </summary>
    internal class SamplingHelpers
    {
        private const int Modulus = 3329;

        private SamplingHelpers()
        {
        }

        /// <summary>
        /// G(): SHA3-512 of the input; output needs at least 64 bytes.
        /// </summary>
        public static void Sha512(byte[] e, byte[] o, int As, int by_)
        {
            KeccakSponge.Sha3_512(e, o, As, by_);
        }

        /// <summary>
        /// H(): SHA3-256 of the input; output needs at least 32 bytes.
        /// </summary>
        public static void Sha256(byte[] e, byte[] o, int As, int by_)
        {
            KeccakSponge.Sha3_256(e, o, As, by_);
        }

        /// <summary>
        /// PRF(): SHAKE256 of the 32-byte seed followed by the nonce byte,
        /// filling the whole output buffer.
        /// </summary>
        private static void Prf(byte[] e, byte[] o, int As)
        {
            byte[] input = new byte[33];
            Array.Copy(o, 0, input, 0, 32);
            // Only the low 8 bits of the nonce are kept, so nonce 256 gives the same stream as
            // nonce 0.
            input[32] = (byte)As;
            // The output length comes from the buffer: 128 bytes for CBD_2, 192 for CBD_3.
            KeccakSponge.Shake256(e, 0, e.Length, input, 0, input.Length);
        }

        /// <summary>
        /// Sample a polynomial in the NTT domain from seed material
        /// by rejection sampling SHAKE128 output.
        /// </summary>
        private static void SampleNtt(KemPolynomial e, byte[] o)
        {
            // 672 is a multiple of 3, so a triple never straddles a refill, and it equals four
            // 168-byte SHAKE128 blocks.
            byte[] stream = new byte[672];
            var xof = new KeccakSponge();
            xof.Init(168);
            xof.Absorb(o, 0, o.Length);
            xof.Pad(0x1F);
            // consumed starts at the buffer length to force a squeeze before the first read.
            int readPos=0, consumed=stream.Length, count=0;
            while (count < 256)
            {
                if (consumed >= stream.Length)
                {
                    xof.Squeeze(stream, 0, stream.Length);
                    readPos = 0;
                    consumed = 0;
                }
                int b0 = stream[readPos++] & 0xFF, b1 = stream[readPos++] & 0xFF, b2 = stream[readPos++] & 0xFF;
                consumed += 3;
                // Each 3 bytes give two 12-bit candidates; e.g. bytes 0x01, 0x23, 0x45 give 0x301
                // (769) and 0x452 (1106), both kept.
                int d1 = b0 | ((b1 & 0x0F) << 8);
                // Candidates of 3329 or more are dropped, so the bytes read vary with the seed.
                // The break keeps a 257th write out of the array when the first candidate fills
                // the last slot.
                if (d1 < Modulus) { e.Coefficients[count++] = d1; if (count >= 256) break; }
                int d2 = (b1 >> 4) | (b2 << 4);
                if (d2 < Modulus) e.Coefficients[count++] = d2;
            }
        }

        /// <summary>
        /// CBD_2: Centered Binomial Distribution with eta=2.
        /// Post: e filled with deviations in [-2, 2] (mod q)
        /// </summary>
        private static void SampleCbd2(KemPolynomial e, byte[] o, int nonce)
        {
            // 256 coefficients at 4 bits each make 1024 bits, or 128 bytes.
            byte[] noise = new byte[128];
            Prf(noise, o, nonce);
            int readPos = 0;
            for (int i = 0; i < 256; i += 2)
            {
                int b = noise[readPos++] & 0xFF;
                // Two bits count plus and two count minus, giving [-2, 2]. A negative value is
                // stored as q minus its magnitude, e.g. -2 becomes 3327.
                int v0 = (b & 1) + ((b >> 1) & 1) - ((b >> 2) & 1) - ((b >> 3) & 1);
                int v1 = ((b >> 4) & 1) + ((b >> 5) & 1) - ((b >> 6) & 1) - ((b >> 7) & 1);
                e.Coefficients[i  ] = v0 < 0 ? v0 + Modulus : v0;
                e.Coefficients[i+1] = v1 < 0 ? v1 + Modulus : v1;
            }
        }

        /// <summary>
        /// CBD_3: Centered Binomial Distribution with eta=3.
        /// Post: e filled with deviations in [-3, 3] (mod q)
        /// </summary>
        private static void SampleCbd3(KemPolynomial e, byte[] o, int nonce)
        {
            // 256 coefficients at 6 bits each make 192 bytes; every 3 bytes give four
            // coefficients, some of whose bits cross byte boundaries.
            byte[] noise = new byte[192];
            Prf(noise, o, nonce);
            int readPos = 0;
            for (int i = 0; i < 256; i += 4)
            {
                int b0 = noise[readPos++] & 0xFF;
                int b1 = noise[readPos++] & 0xFF;
                int b2 = noise[readPos++] & 0xFF;
                int v0 = (b0 & 1) + ((b0 >> 1) & 1) + ((b0 >> 2) & 1) - ((b0 >> 3) & 1) - ((b0 >> 4) & 1) - ((b0 >> 5) & 1);
                int v1 = ((b0 >> 6) & 1) + ((b0 >> 7) & 1) + (b1 & 1) - ((b1 >> 1) & 1) - ((b1 >> 2) & 1) - ((b1 >> 3) & 1);
                int v2 = ((b1 >> 4) & 1) + ((b1 >> 5) & 1) + ((b1 >> 6) & 1) - ((b1 >> 7) & 1) - (b2 & 1) - ((b2 >> 1) & 1);
                int v3 = ((b2 >> 2) & 1) + ((b2 >> 3) & 1) + ((b2 >> 4) & 1) - ((b2 >> 5) & 1) - ((b2 >> 6) & 1) - ((b2 >> 7) & 1);
                e.Coefficients[i  ] = v0 < 0 ? v0 + Modulus : v0;
                e.Coefficients[i+1] = v1 < 0 ? v1 + Modulus : v1;
                e.Coefficients[i+2] = v2 < 0 ? v2 + Modulus : v2;
                e.Coefficients[i+3] = v3 < 0 ? v3 + Modulus : v3;
            }
        }

        /// <summary>
        /// Sample a noise polynomial from seed r and nonce using the CBD;
        /// useEta1 selects eta_1, otherwise eta_2.
        /// </summary>
        public static void SamplePolyCbd(KemPolynomial e, KemParameters o, byte[] r, int nonce, bool useEta1)
        {
            int eta = useEta1 ? o.NoiseEta1 : o.NoiseEta2;
            // Any eta other than 3 falls back to CBD_2.
            if (eta == 3) SampleCbd3(e, r, nonce);
            else          SampleCbd2(e, r, nonce);
        }

        /// <summary>
        /// Generate matrix A from seed rho.
        /// Post: result[row*k+col] sampled from rho || row || col in NTT domain
        /// </summary>
        public static KemPolynomial[] GenerateMatrix(KemParameters e, byte[] o)
        {
            KemPolynomial[] matrix = new KemPolynomial[e.Rank * e.Rank];
            // rho, the first 32 bytes of o, followed by a row byte and a column byte; o must hold
            // at least 32 bytes.
            byte[] input = new byte[34];
            Array.Copy(o, 0, input, 0, 32);
            int idx=0;
            for (int row=0;row<e.Rank;row++)
            {
                for (int col=0;col<e.Rank;col++)
                {
                    // Row comes before column in the XOF input, and swapping them would yield the
                    // transposed matrix. The indices are cast to byte, so Rank must stay at or
                    // below 256.
                    input[32]=(byte)row;
                    input[33]=(byte)col;
                    var poly=new KemPolynomial();
                    SampleNtt(poly, input);
                    matrix[idx++]=poly;
                }
            }
            return matrix;
        }

        /// <summary>
        /// Reduce all coefficients of each polynomial.
        /// </summary>
        private static void ReduceVector(KemPolyVector e)
        {
            for (int i = 0; i < e.Polys.Length; i++)
                PolyOps._lpC(e.Polys[i]);
        }

        /// <summary>
        /// Apply the given factor to every polynomial of the vector.
        /// </summary>
        public static void ScaleVector(KemPolyVector e, int factor)
        {
            for (int i = 0; i < e.Polys.Length; i++)
                PolyOps._qaH(e.Polys[i], factor);
        }

        /// <summary>
        /// Apply the given value to every polynomial of the vector.
        /// </summary>
        private static void OffsetVector(KemPolyVector e, int value)
        {
            for (int i = 0; i < e.Polys.Length; i++)
                PolyOps._Oqi(e.Polys[i], value);
        }

        /// <summary>
        /// Element-wise: e[i] combined with o[i].
        /// Pre:  e and o have same length
        /// </summary>
        public static void AddVectors(KemPolyVector e, KemPolyVector o)
        {
            for (int i = 0; i < e.Polys.Length; i++)
                PolyOps._ZPA(e.Polys[i], o.Polys[i]);
        }

        /// <summary>
        /// NTT-domain product: e[i] = sum_j(o[i*k+j] * A[j]) for each row i.
        /// </summary>
        public static void MatrixVectorMul(KemPolyVector e, KemPolynomial[] o, KemPolyVector A, int rank)
        {
            int idx = 0;
            for (int i = 0; i < rank; i++)
            {
                // idx walks the matrix row-major, so row i uses o[i*rank] through
                // o[i*rank+rank-1].
                PolyOps._mQj(e.Polys[i], o[idx++], A.Polys[0]);
                for (int j = 1; j < rank; j++)
                    PolyOps._LGh(e.Polys[i], o[idx++], A.Polys[j]);
                PolyOps._aGB(e.Polys[i]);
            }
        }

        /// <summary>
        /// Matrix-vector product with the transposed matrix in NTT domain,
        /// accumulating o[row*k+col] * A[row] into e[col].
        /// </summary>
        public static void MatrixTransposeVectorMul(KemPolyVector e, KemPolynomial[] o, KemPolyVector A, int rank)
        {
            for (int col = 0; col < rank; col++)
            {
                // o[col] is the row-0 entry of column col; e.g. with rank 3, column 1 reads o[1],
                // o[4] and o[7].
                PolyOps._LGh(e.Polys[col], o[col], A.Polys[0]);
                for (int row = 1; row < rank; row++)
                    PolyOps._LGh(e.Polys[col], o[row * rank + col], A.Polys[row]);
            }
        }

        /// <summary>
        /// Serialize the vector, 384 bytes per polynomial.
        /// Pre:  o has k*384 bytes free at position e
        /// </summary>
        public static void EncodeVector(byte[] o, int e, KemPolyVector A)
        {
            int pos = e;
            // 256 coefficients at 12 bits each make 384 bytes, so rank 3 needs 1152 bytes.
            for (int i = 0; i < A.Polys.Length; i++) { PolyOps._89I(o, pos, A.Polys[i]); pos += 384; }
        }

        /// <summary>
        /// Decode and check the vector, 384 bytes per polynomial.
        /// Returns false as soon as one polynomial is rejected.
        /// </summary>
        public static bool ValidateVector(KemPolyVector e, byte[] o, int offset)
        {
            int pos = offset;
            for (int i = 0; i < e.Polys.Length; i++)
            {
                // When a polynomial is rejected, those before it have already been overwritten.
                if (!PolyOps._azE(e.Polys[i], o, pos)) return false;
                pos += 384;
            }
            return true;
        }
    }
}
