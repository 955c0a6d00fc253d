/*
 * Provides the polynomial types and coefficient arithmetic modulo 8380417 that the ML-DSA signer
 * builds on. A Polynomial holds 256 integer coefficients, PolyVector and PolyMatrix group them,
 * and PolyArithmetic adds, subtracts, multiplies, rounds and splits them. Multiplication is
 * pointwise, so callers run ForwardNtt on both operands first and InverseNtt on the result.
 * Coefficients are expected in [0, 8380417), except LowBits output, which is signed and is
 * measured with RawInfinityNorm instead of InfinityNorm. HashHelper feeds byte arrays through the
 * Keccak sponge for the SHAKE256 hashes the signer needs.
 */
using System;

namespace CertificateTools
{
    internal class Polynomial
    {
        public readonly int[] Coefficients = new int[256];

        public Polynomial Clone()
        {
            Polynomial copy = new Polynomial();
            System.Array.Copy(Coefficients, 0, copy.Coefficients, 0, Coefficients.Length);
            return copy;
        }

        public void Clear()
        {
            for (int i = 0; i < Coefficients.Length; i++)
            {
                Coefficients[i] = 0;
            }
        }
    }

    /// <summary>
    /// A fixed-length vector of polynomials; Add and Subtract work in place and read the other
    /// vector at the same positions, so it must have at least as many polynomials.
    /// </summary>
    internal class PolyVector
    {
        public readonly Polynomial[] Polys;

        public PolyVector(int length)
        {
            Polys = new Polynomial[length];
            for (int i = 0; i < length; i++)
            {
                Polys[i] = new Polynomial();
            }
        }

        public PolyVector Clone()
        {
            PolyVector copy = new PolyVector(Polys.Length);
            for (int i = 0; i < Polys.Length; i++)
            {
                copy.Polys[i] = Polys[i].Clone();
            }
            return copy;
        }

        public void ForwardNtt()
        {
            for (int i = 0; i < Polys.Length; i++)
            {
                NttTransform.Forward(Polys[i]);
            }
        }

        public void InverseNtt()
        {
            for (int i = 0; i < Polys.Length; i++)
            {
                NttTransform.Inverse(Polys[i]);
            }
        }

        /// <summary>
        /// Sums stay in range only if both inputs already lie in [0, 8380417), because ReduceOnce
        /// subtracts the modulus at most once.
        /// </summary>
        public void Add(PolyVector other)
        {
            for (int i = 0; i < Polys.Length; i++)
            {
                PolyArithmetic.AddPolynomials(Polys[i], other.Polys[i], Polys[i]);
            }
        }

        public void Subtract(PolyVector other)
        {
            for (int i = 0; i < Polys.Length; i++)
            {
                PolyArithmetic.SubtractPolynomials(Polys[i], other.Polys[i], Polys[i]);
            }
        }

        /// <summary>
        /// Reads each coefficient in [0, 8380417) as a centred signed value: values up to 4190208
        /// count as positive, larger ones as 8380417 minus the value, so 8380410 counts as 7.
        /// Negative inputs are never counted as a maximum.
        /// </summary>
        public int InfinityNorm()
        {
            int max = 0;
            for (int i = 0; i < Polys.Length; i++)
            {
                for (int j = 0; j < 256; j++)
                {
                    int value = Polys[i].Coefficients[j];
                    int magnitude = value <= 4190208 ? value : 8380417 - value;
                    if (magnitude > max)
                    {
                        max = magnitude;
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// Plain absolute value, for vectors that already hold signed coefficients such as
        /// LowBitsVector output, which InfinityNorm would misread.
        /// </summary>
        public int RawInfinityNorm()
        {
            int max = 0;
            for (int i = 0; i < Polys.Length; i++)
            {
                for (int j = 0; j < 256; j++)
                {
                    int value = Polys[i].Coefficients[j];
                    int magnitude = value < 0 ? -value : value;
                    if (magnitude > max)
                    {
                        max = magnitude;
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// On a hint vector, whose entries are 0 or 1, the sum is the number of set hints.
        /// </summary>
        public int CoefficientSum()
        {
            int sum = 0;
            for (int i = 0; i < Polys.Length; i++)
            {
                for (int j = 0; j < 256; j++)
                {
                    sum += Polys[i].Coefficients[j];
                }
            }
            return sum;
        }
    }

    /// <summary>
    /// Row-major grid: entry (row, column) sits at row * Columns + column, so in a 4 by 4 matrix
    /// entry (2, 3) is index 11.
    /// </summary>
    internal class PolyMatrix
    {
        public readonly Polynomial[] Entries;
        public readonly int Rows;
        public readonly int Columns;

        public PolyMatrix(int rows, int columns)
        {
            Rows = rows;
            Columns = columns;
            Entries = new Polynomial[rows * columns];
            for (int i = 0; i < Entries.Length; i++)
            {
                Entries[i] = new Polynomial();
            }
        }

        public Polynomial GetPolynomial(int row, int column)
        {
            return Entries[row * Columns + column];
        }
    }

    internal class HashHelper
    {
        private HashHelper() { }

        public static void Shake256Digest(byte[] output, int outputOffset, int outputLength, byte[] input, int inputOffset, int inputLength)
        {
            KeccakSponge.Shake256(output, outputOffset, outputLength, input, inputOffset, inputLength);
        }

        public static void Shake256Expand(byte[] output, int outputOffset, int outputLength, byte[] input, int inputOffset, int inputLength)
        {
            KeccakSponge.Shake256(output, outputOffset, outputLength, input, inputOffset, inputLength);
        }

        public static void HashTwoInputs(byte[] output, int outputOffset, int outputLength, byte[] first, byte[] second)
        {
            HashInputs(output, outputOffset, outputLength, new byte[][] { first, second });
        }

        public static void HashThreeInputs(byte[] output, int outputOffset, int outputLength, byte[] first, byte[] second, byte[] third)
        {
            HashInputs(output, outputOffset, outputLength, new byte[][] { first, second, third });
        }

        /// <summary>
        /// Absorbs the inputs in order into one sponge, so the output is the hash of their
        /// concatenation. Null or empty inputs are skipped rather than throwing. The 136-byte rate
        /// and padding byte 31 are SHAKE256's parameters.
        /// </summary>
        private static void HashInputs(byte[] output, int outputOffset, int outputLength, byte[][] inputs)
        {
            KeccakSponge sponge = new KeccakSponge();
            sponge.Init(136);
            for (int i = 0; i < inputs.Length; i++)
            {
                if (inputs[i] != null && inputs[i].Length != 0)
                {
                    sponge.Absorb(inputs[i], 0, inputs[i].Length);
                }
            }
            sponge.Pad(31);
            sponge.Squeeze(output, outputOffset, outputLength);
        }
    }

    internal class PolyArithmetic
    {
        private PolyArithmetic() { }

        /// <summary>
        /// Maps [0, 2 * 8380417) into [0, 8380417) with one conditional subtraction; larger inputs
        /// stay partly reduced and negative ones come back unchanged.
        /// </summary>
        public static int ReduceOnce(int value)
        {
            int reduced = value - 8380417;
            if (reduced >= 0)
            {
                return reduced;
            }
            return value;
        }

        /// <summary>
        /// Adding 8380417 first keeps the intermediate non-negative for inputs in [0, 8380417);
        /// left 5 and right 10 give 8380412, the representative of -5.
        /// </summary>
        public static int SubtractModulo(int left, int right)
        {
            return ReduceOnce(8380417 + left - right);
        }

        public static void AddPolynomials(Polynomial left, Polynomial right, Polynomial result)
        {
            for (int i = 0; i < 256; i++)
            {
                result.Coefficients[i] = ReduceOnce(left.Coefficients[i] + right.Coefficients[i]);
            }
        }

        public static void SubtractPolynomials(Polynomial left, Polynomial right, Polynomial result)
        {
            for (int i = 0; i < 256; i++)
            {
                result.Coefficients[i] = SubtractModulo(left.Coefficients[i], right.Coefficients[i]);
            }
        }

        /// <summary>
        /// Matrix and vector must be in the NTT domain. Each output row is overwritten by the first
        /// column's product and then accumulates the others, so result needs no clearing but must
        /// not share polynomials with vector.
        /// </summary>
        public static void MultiplyMatrixVector(PolyMatrix matrix, PolyVector vector, PolyVector result)
        {
            for (int row = 0; row < matrix.Rows; row++)
            {
                NttTransform.MultiplyPointwise(matrix.GetPolynomial(row, 0), vector.Polys[0], result.Polys[row]);
                for (int column = 1; column < matrix.Columns; column++)
                {
                    Polynomial product = new Polynomial();
                    NttTransform.MultiplyPointwise(matrix.GetPolynomial(row, column), vector.Polys[column], product);
                    AddPolynomials(result.Polys[row], product, result.Polys[row]);
                }
            }
        }

        public static PolyVector MultiplyVectorByPoly(PolyVector vector, Polynomial poly)
        {
            PolyVector result = new PolyVector(vector.Polys.Length);
            for (int i = 0; i < vector.Polys.Length; i++)
            {
                NttTransform.MultiplyPointwise(vector.Polys[i], poly, result.Polys[i]);
            }
            return result;
        }

        /// <summary>
        /// Splits each coefficient over 2^13 into a high part and a low part. Low starts in [0,
        /// 8191]; above 4096 it is lowered by 8192 (stored modulo 8380417) and high rises by one,
        /// so low ends in [-4095, 4096]. Example: 12289 gives high 1 and low 4097, then low 8376322
        /// (that is -4095) and high 2.
        /// </summary>
        public static void Power2Round(PolyVector input, PolyVector high, PolyVector low)
        {
            for (int i = 0; i < input.Polys.Length; i++)
            {
                for (int j = 0; j < 256; j++)
                {
                    int value = input.Polys[i].Coefficients[j];
                    int highPart = value >> 13;
                    int lowPart = value - (highPart << 13);
                    if (lowPart > 4096)
                    {
                        lowPart = SubtractModulo(lowPart, 8192);
                        highPart++;
                    }
                    high.Polys[i].Coefficients[j] = highPart;
                    low.Polys[i].Coefficients[j] = lowPart;
                }
            }
        }

        public static void ShiftLeftDropped(PolyVector vector)
        {
            for (int i = 0; i < vector.Polys.Length; i++)
            {
                for (int j = 0; j < 256; j++)
                {
                    vector.Polys[i].Coefficients[j] <<= 13;
                }
            }
        }

        /// <summary>
        /// Rounds a coefficient in [0, 8380417) to its high part with multiply-and-shift instead of
        /// division. With 261888 the result is masked to 0..15; otherwise it lies in 0..43 and 44
        /// wraps to 0. With 261888, 261888 maps to 0, 261889 to 1 and 8380416 to 16 masked to 0.
        /// </summary>
        public static int HighBits(int value, int twiceGamma2)
        {
            int high = (value + 127) >> 7;
            if (twiceGamma2 == 261888)
            {
                high = (int)(((long)high * 1025 + (1L << 21)) >> 22);
                return high & 15;
            }
            high = (int)(((long)high * 11275 + (1L << 23)) >> 24);
            if (high >= 44)
            {
                high = 0;
            }
            return high;
        }

        /// <summary>
        /// Subtracts the high part times 2 * twiceGamma2 and re-centres results above 4190208, so
        /// the output is signed. With 261888, 261889 gives 261889 - 523776 = -261887, and 8380416
        /// gives -1.
        /// </summary>
        public static int LowBits(int value, int twiceGamma2)
        {
            int high = HighBits(value, twiceGamma2);
            int low = value - high * 2 * twiceGamma2;
            if (low > 4190208)
            {
                low -= 8380417;
            }
            return low;
        }

        public static PolyVector HighBitsVector(PolyVector vector, int twiceGamma2)
        {
            PolyVector result = new PolyVector(vector.Polys.Length);
            for (int i = 0; i < vector.Polys.Length; i++)
            {
                for (int j = 0; j < 256; j++)
                {
                    result.Polys[i].Coefficients[j] = HighBits(vector.Polys[i].Coefficients[j], twiceGamma2);
                }
            }
            return result;
        }

        public static PolyVector LowBitsVector(PolyVector vector, int twiceGamma2)
        {
            PolyVector result = new PolyVector(vector.Polys.Length);
            for (int i = 0; i < vector.Polys.Length; i++)
            {
                for (int j = 0; j < 256; j++)
                {
                    result.Polys[i].Coefficients[j] = LowBits(vector.Polys[i].Coefficients[j], twiceGamma2);
                }
            }
            return result;
        }

        /// <summary>
        /// A hint is 1 where adding ct0 to w minus cs2 changes the high part; ct0 must be in [0,
        /// 8380417) for ReduceOnce to wrap the sum.
        /// </summary>
        public static PolyVector MakeHint(PolyVector ct0, PolyVector cs2, PolyVector w, int twiceGamma2)
        {
            PolyVector hint = new PolyVector(w.Polys.Length);
            for (int i = 0; i < hint.Polys.Length; i++)
            {
                for (int j = 0; j < 256; j++)
                {
                    int adjusted = SubtractModulo(w.Polys[i].Coefficients[j], cs2.Polys[i].Coefficients[j]);
                    int shifted = ReduceOnce(adjusted + ct0.Polys[i].Coefficients[j]);
                    hint.Polys[i].Coefficients[j] = HighBits(shifted, twiceGamma2) == HighBits(adjusted, twiceGamma2) ? 0 : 1;
                }
            }
            return hint;
        }

        /// <summary>
        /// With the hint set, the high part steps up when the low part is positive and down
        /// otherwise, wrapping modulo 16 for 261888 and modulo 44 otherwise. In the 44 case, high
        /// 43 with positive low becomes 0, and high 0 with non-positive low becomes 43.
        /// </summary>
        public static PolyVector UseHint(PolyVector hint, PolyVector vector, int twiceGamma2)
        {
            PolyVector result = new PolyVector(vector.Polys.Length);
            for (int i = 0; i < result.Polys.Length; i++)
            {
                for (int j = 0; j < 256; j++)
                {
                    int hintBit = hint.Polys[i].Coefficients[j];
                    int high = HighBits(vector.Polys[i].Coefficients[j], twiceGamma2);
                    int low = LowBits(vector.Polys[i].Coefficients[j], twiceGamma2);
                    if (hintBit == 0)
                    {
                        result.Polys[i].Coefficients[j] = high;
                    }
                    else if (twiceGamma2 == 261888)
                    {
                        result.Polys[i].Coefficients[j] = low > 0 ? (high + 1) & 15 : (high - 1) & 15;
                    }
                    else
                    {
                        result.Polys[i].Coefficients[j] = low > 0 ? (high == 43 ? 0 : (high + 1)) : (high == 0 ? 43 : (high - 1));
                    }
                }
            }
            return result;
        }
    }
}
