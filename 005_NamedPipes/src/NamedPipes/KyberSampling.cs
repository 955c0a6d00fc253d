/*
 * Provides the static sampling and vector helpers for polynomials with 256 coefficients kept in
 * the range 0 to 3328. It draws uniform coefficients from a KeccakSponge stream by rejection,
 * small noise coefficients as differences of bit sums, and a K-by-K matrix from a 32-byte seed.
 * The vector helpers loop over PolynomialVector entries and leave scaling, addition,
 * multiplication, reduction and encoding to PolyArith. Callers pass polynomials and vectors that
 * already exist, and these methods fill or change them in place.
 */
using System;

namespace NamedPipes
{
    internal class KyberSampling
    {
        /// <summary>
        /// Prevents instances, since every member is static.
        /// </summary>
        private KyberSampling()
        {

        }

        public static void PrfExpand(byte[] output, byte[] input, int offset, int length)
        {
            KeccakSponge.Sha3_512(output, input, offset, length);
        }

        public static void XofExpand(byte[] output, byte[] input, int offset, int length)
        {
            KeccakSponge.Sha3_256(output, input, offset, length);
        }

        /// <summary>
        /// Hashes the first 32 seed bytes followed by one nonce byte through KeccakSponge.Shake256
        /// and fills the whole output. A nonce above 255 keeps only its low byte.
        /// </summary>
        private static void Prf(byte[] output, byte[] seed, int nonce)
        {
            byte[] input = new byte[33];
            Array.Copy(seed, 0, input, 0, 32);
            input[32] = (byte)nonce;
            KeccakSponge.Shake256(output, 0, output.Length, input, 0, input.Length);
        }

        /// <summary>
        /// Every 3 bytes give two 12-bit candidates, and any candidate of 3329 or more is rejected.
        /// Another 672 bytes are squeezed when the buffer runs out, until 256 coefficients are
        /// accepted. Example: bytes 0x01, 0x23 and 0x45 give 769 and 1106, and both are kept.
        /// </summary>
        private static void SampleUniform(Polynomial poly, byte[] seed)
        {
            byte[] buffer = new byte[672];
            var sponge = new KeccakSponge();
            sponge.Initialize(168);
            sponge.Absorb(seed, 0, seed.Length);
            sponge.AbsorbFinalBlock(31);
            int pos = 0;
            int consumed = buffer.Length;
            int i;
            for (i = 0; i < 256;)
            {
                if (consumed >= buffer.Length)
                {
                    sponge.Squeeze(buffer, 0, buffer.Length);
                    pos = 0;
                    consumed = 0;
                }
                int b0 = buffer[pos++] & 0xFF;
                int b1 = buffer[pos++] & 0xFF;
                int b2 = buffer[pos++] & 0xFF;
                consumed += 3;
                int first = b0 | ((b1 & 0xF) << 8);
                if (first < 3329)
                {
                    poly.coefficients[i++] = first;
                    // Stops right after the 256th coefficient, so the second candidate cannot
                    // write past the end of the array.
                    if (i >= 256)
                    {
                        break;
                    }
                }

                int second = (b1 >> 4) | (b2 << 4);
                if (second < 3329)
                {
                    poly.coefficients[i++] = second;
                }
            }
        }

        /// <summary>
        /// Draws 128 bytes and makes two coefficients from each byte: two bits added minus the next
        /// two bits, giving a value from -2 to 2. Negative values are stored with 3329 added, so -1
        /// becomes 3328.
        /// </summary>
        private static void SampleCbd2(Polynomial poly, byte[] seed, int nonce)
        {
            byte[] buffer = new byte[2 * 64];
            Prf(buffer, seed, nonce);
            int pos = 0;
            for (int i = 0; i < 256; i += 2)
            {
                int b = buffer[pos++] & 0xFF;
                int first = (b & 1) + ((b >> 1) & 1) - ((b >> 2) & 1) - ((b >> 3) & 1);
                int second = ((b >> 4) & 1) + ((b >> 5) & 1) - ((b >> 6) & 1) - ((b >> 7) & 1);
                poly.coefficients[i] = ((first < 0) ? (first + 3329) : first);
                poly.coefficients[i + 1] = ((second < 0) ? (second + 3329) : second);
            }
        }

        /// <summary>
        /// Each 3 bytes (24 bits) give four coefficients of six bits each: three bits added minus
        /// three bits subtracted, giving a value from -3 to 3. 192 bytes cover all 256
        /// coefficients.
        /// </summary>
        private static void SampleCbd3(Polynomial poly, byte[] seed, int nonce)
        {
            byte[] buffer = new byte[3 * 64];
            Prf(buffer, seed, nonce);
            int pos = 0;
            for (int i = 0; i < 256; i += 4)
            {
                int b0 = buffer[pos++] & 0xFF;
                int b1 = buffer[pos++] & 0xFF;
                int b2 = buffer[pos++] & 0xFF;
                int c0 = (b0 & 1) + ((b0 >> 1) & 1) + ((b0 >> 2) & 1) - ((b0 >> 3) & 1) - ((b0 >> 4) & 1) - ((b0 >> 5) & 1);
                int c1 = ((b0 >> 6) & 1) + ((b0 >> 7) & 1) + (b1 & 1) - ((b1 >> 1) & 1) - ((b1 >> 2) & 1) - ((b1 >> 3) & 1);
                int c2 = ((b1 >> 4) & 1) + ((b1 >> 5) & 1) + ((b1 >> 6) & 1) - ((b1 >> 7) & 1) - (b2 & 1) - ((b2 >> 1) & 1);
                int c3 = ((b2 >> 2) & 1) + ((b2 >> 3) & 1) + ((b2 >> 4) & 1) - ((b2 >> 5) & 1) - ((b2 >> 6) & 1) - ((b2 >> 7) & 1);
                poly.coefficients[i] = ((c0 < 0) ? (c0 + 3329) : c0);
                poly.coefficients[i + 1] = ((c1 < 0) ? (c1 + 3329) : c1);
                poly.coefficients[i + 2] = ((c2 < 0) ? (c2 + 3329) : c2);
                poly.coefficients[i + 3] = ((c3 < 0) ? (c3 + 3329) : c3);
            }
        }

        /// <summary>
        /// Uses the three-bit sampler when the chosen eta is 3, and the two-bit sampler for any
        /// other value.
        /// </summary>
        public static void SamplePolyNoise(Polynomial poly, KemParameters parameters, byte[] seed, int nonce, bool useEta1)
        {
            if ((useEta1 ? parameters.Eta1 : parameters.Eta2) == 3)
            {
                SampleCbd3(poly, seed, nonce);
            }
            else
            {
                SampleCbd2(poly, seed, nonce);
            }
        }

        /// <summary>
        /// The entry at index i * K + j is sampled from the seed followed by the bytes i and j, so
        /// each entry gets its own hash input. Only the first 32 seed bytes are used.
        /// </summary>
        public static Polynomial[] GenerateMatrix(KemParameters parameters, byte[] seed)
        {
            Polynomial[] matrix = new Polynomial[parameters.K * parameters.K];
            byte[] input = new byte[34];
            Array.Copy(seed, 0, input, 0, 32);
            int index = 0;
            for (int i = 0; i < parameters.K; i++)
            {
                for (int j = 0; j < parameters.K; j++)
                {
                    input[32] = (byte)i;
                    input[33] = (byte)j;
                    Polynomial poly = new Polynomial();
                    SampleUniform(poly, input);
                    matrix[index++] = poly;
                }
            }
            return matrix;
        }

        public static void ScaleVector(PolynomialVector vector, int bits)
        {
            for (int i = 0; i < vector.polynomials.Length; i++)
            {
                PolyArith.Scale(vector.polynomials[i], bits);
            }
        }

        public static void AddVectors(PolynomialVector target, PolynomialVector other)
        {
            for (int i = 0; i < target.polynomials.Length; i++)
            {
                PolyArith.Add(target.polynomials[i], other.polynomials[i]);
            }
        }

        /// <summary>
        /// Row i of the result sums matrix entries i*bits to i*bits+bits-1 times the vector entries
        /// and is then reduced. The first product goes through Multiply rather than
        /// MultiplyAccumulate.
        /// </summary>
        public static void MulMatrixVector(PolynomialVector result, Polynomial[] matrix, PolynomialVector vector, int bits)
        {
            int index = 0;
            for (int i = 0; i < bits; i++)
            {
                PolyArith.Multiply(result.polynomials[i], matrix[index++], vector.polynomials[0]);
                for (int j = 1; j < bits; j++)
                {
                    PolyArith.MultiplyAccumulate(result.polynomials[i], matrix[index++], vector.polynomials[j]);
                }
                PolyArith.Reduce(result.polynomials[i]);
            }
        }

        /// <summary>
        /// Uses column i (entries j * bits + i) and accumulates from the first product, so result
        /// must already hold the intended starting values. Unlike MulMatrixVector, this method does
        /// not call Reduce.
        /// </summary>
        public static void MulMatrixTransposeVector(PolynomialVector result, Polynomial[] matrix, PolynomialVector vector, int bits)
        {
            for (int i = 0; i < bits; i++)
            {
                PolyArith.MultiplyAccumulate(result.polynomials[i], matrix[i], vector.polynomials[0]);
                for (int j = 1; j < bits; j++)
                {
                    PolyArith.MultiplyAccumulate(result.polynomials[i], matrix[j * bits + i], vector.polynomials[j]);
                }
            }
        }

        /// <summary>
        /// Each polynomial takes 384 bytes, so output needs offset + 384 * count bytes.
        /// </summary>
        public static void EncodeVector(byte[] output, int offset, PolynomialVector vector)
        {
            int pos = offset;
            for (int i = 0; i < vector.polynomials.Length; i++)
            {
                PolyArith.Encode(output, pos, vector.polynomials[i]);
                pos += 384;
            }
        }

        /// <summary>
        /// Returns false at the first polynomial whose 384-byte slice fails PolyArith.CheckBytes,
        /// and true only if every slice passes.
        /// </summary>
        public static bool CheckVectorBytes(PolynomialVector vector, byte[] input, int offset)
        {
            int pos = offset;
            for (int i = 0; i < vector.polynomials.Length; i++)
            {
                if (!PolyArith.CheckBytes(vector.polynomials[i], input, pos))
                {
                    return false;
                }
                pos += 384;
            }
            return true;
        }
    }
}
