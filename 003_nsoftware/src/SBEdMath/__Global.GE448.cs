/*
 * Implements elliptic-curve arithmetic over 448-bit field elements. It provides a
 * Montgomery-ladder scalar multiplication on 56-byte inputs and copy, reset and conversion helpers
 * for points in affine, extensible, twisted extensible and Niels forms. It also has in-place
 * addition and subtraction of Niels points, a curve-equation check and a square test, and
 * multi-word scalar arithmetic on 32-bit words. Scalar recoding covers fixed-base combs, wNAF with
 * its table of odd multiples, and a 256-bit sliding window. The only shared state it touches is
 * the order record G_Curve448_PrimeOrder, filled once under the global lock, and two conditional
 * moves serve 25519 precomputed points.
 */
using SBConstants;
using SBUtils;
using SBBaseClasses;
using SBCryptoTypes;
using SBDL;
using SBRandom;
using SBCrypto;
using SBAlgorithm;
using SBBufferUtils;
using SBTypes;

namespace SBEdMath
{
    public partial class __Global
    {
        /// <summary>
        /// Computes Q from scalar N and coordinate P with a Montgomery ladder over the 448 bits of
        /// a clamped copy of N. The ladder runs over (x2,z2) and (z1,t0), and swaps them before
        /// each step based on the scalar bit. At the end it converts x2/z2 to an affine value by
        /// inversion and writes it into Q. Each of the three arrays must be exactly 56 bytes long.
        /// N and P are only read; Q is overwritten.
        /// </summary>
        internal static void CryptoScalarMultGeneric448(byte[] N,
                                                        byte[] P,
                                                        byte[] Q)
        {
            int i;
            int t;
            uint swap;
            uint b;

            // Working copy of the scalar, so that clamping below never changes the caller's N.
            byte[] e = new byte[56];
            TSBFieldElement448 x1, x2, z1, z2, t0, t1, t2;
            byte mask;

            x1 = new TSBFieldElement448();
            x2 = new TSBFieldElement448();
            z1 = new TSBFieldElement448();
            z2 = new TSBFieldElement448();
            t0 = new TSBFieldElement448();
            t1 = new TSBFieldElement448();
            t2 = new TSBFieldElement448();


            // Rejects a null or wrong-length array before anything is read or written, so Q is
            // left unchanged on this path.
            if (N == null ||
                (N != null && ((N.Length) != (int)56)) ||
                (P == null) ||
                (P != null && ((P.Length) != (int)56)) ||
                (Q == null) ||
                (Q != null && ((Q.Length) != (int)56)))
            {
                throw new EZalreNoError(SEDIncorrectParamLength);
            }


            for (i = 0; i < 56; i++)
            {
                e[i] = N[i];
            }
            // Clears the two lowest bits and sets the top bit of byte 55, which is bit 447, the
            // first bit the ladder reads. For example, a low byte of 0x07 becomes 0x04.
            e[0] = (byte)((e[0] & 0xfc));
            e[55] = (byte)((e[55] | 0x80));
            // Starting state: x1 holds the input coordinate, (x2,z2) = (1,0), and (z1,t0) = (P,1).
            FE448_FromBytes(ref x1, P);
            FE448_One(ref x2);
            FE448_Zero(ref z2);
            FE448_Copy(ref z1, x1);
            FE448_One(ref t0);
            // swap remembers the bit used on the previous step, so each step swaps only when the
            // current bit differs from the last one.
            swap = (uint)(0);
            for (t = (int)447; t >= (int)(0); t--)
            {
                // Reads bit t of the little-endian scalar: byte t/8, bit t%8. For example, t=447
                // reads bit 7 of e[55], which is always 1 after clamping.
                b = (uint)(e[t / 8]) >> (int)((t % 8));
                b &= 1U;
                // After the XOR, swap is 1 only if this bit differs from the previous one. For
                // bits 1 then 1, swap is 0 the second time, and the pairs stay as they are.
                swap ^= b;
                FE448_CondSwap(ref x2, ref z1, swap);
                FE448_CondSwap(ref z2, ref t0, swap);
                // Saves this bit so the next step, or the final swap after the loop, can undo the
                // pending exchange.
                swap = b;

                // One combined ladder step: it doubles (x2,z2) and adds the two points, using x1
                // as the fixed difference. The temporaries t1 and t2 hold x2+z2 and x2-z2 until
                // both results are complete.
                FE448_Add(ref t1, x2, z2);
                FE448_Sub(ref t2, x2, z2);
                FE448_Sub(ref z2, z1, t0);
                FE448_Mul(ref x2, t1, z2);
                FE448_Add(ref z2, t0, z1);
                FE448_Mul(ref z1, t2, z2);
                FE448_Sub(ref t0, x2, z1);
                Square448(ref z2, t0);
                FE448_Mul(ref t0, x1, z2);
                FE448_Add(ref z2, x2, z1);
                Square448(ref z1, z2);
                Square448(ref z2, t1);
                Square448(ref t1, t2);
                FE448_Mul(ref x2, z2, t1);
                FE448_Sub(ref t2, z2, t1);
                // Multiplies by the ladder's small constant. Together with the next two lines,
                // this forms z2 = t2*(z2 + 39081*t2).
                FE448_MulW(ref t1, t2, 39081UL);
                FE448_Add(ref t1, t1, z2);
                FE448_Mul(ref z2, t2, t1);
            }

            // Applies the swap still pending from bit 0, so that x2/z2 holds the result rather
            // than its partner.
            FE448_CondSwap(ref x2, ref z1, swap);
            FE448_CondSwap(ref z2, ref t0, swap);

            // Converts the projective result to affine as x2 / z2 through a field inversion, then
            // encodes it into Q.
            FE448_Invert(ref z2, z2);
            FE448_Mul(ref x1, x2, z2);
            FE448_ToBytes(Q, x1);

            // ORs all 56 output bytes together. The mask stays 0 only if every byte of Q is zero,
            // and in that case an exception is raised after Q has already been written.
            mask = (byte)(0);
            for (i = 0; i <= (int)(56 - 1); i++)
            {
                mask = (byte)(mask | Q[i]);
            }
            if (mask == (int)(0))
            {
                throw new EZalreNoError(SEDAbortAllZeroResult);
            }
        }



        // Misc. methods
        internal static void GE448_Affine_Copy(ref TSBGroupElement448_Affine b,
                                               TSBGroupElement448_Affine
                                                   a)
        {
            // Copies each coordinate field by field, so b ends up with its own values rather than
            // sharing a's fields.
            FE448_Copy(ref b.XCoordinate, a.XCoordinate);
            FE448_Copy(ref b.YCoordinate, a.YCoordinate);
        }

        /// <summary>
        /// Copies all five coordinates (X, Y, Z, T, U) of an extensible point.
        /// </summary>
        internal static void GE448_Extensible_Copy(ref
                                                       TSBGroupElement448_Extensible
                                                           b,
                                                   TSBGroupElement448_Extensible
                                                       a)
        {
            FE448_Copy(ref b.XCoordinate, a.XCoordinate);
            FE448_Copy(ref b.YCoordinate, a.YCoordinate);
            FE448_Copy(ref b.ZCoordinate, a.ZCoordinate);
            FE448_Copy(ref b.TCoordinate, a.TCoordinate);
            FE448_Copy(ref b.UCoordinate, a.UCoordinate);
        }

        /// <summary>
        /// Same five-coordinate copy as the extensible version, but for the twisted representation.
        /// </summary>
        internal static void GE448_TwistedExtensible_Copy(ref
                                                              TSBGroupElement448_TwistedExtensible
                                                                  b,
                                                          TSBGroupElement448_TwistedExtensible
                                                              a)
        {
            FE448_Copy(ref b.XCoordinate, a.XCoordinate);
            FE448_Copy(ref b.YCoordinate, a.YCoordinate);
            FE448_Copy(ref b.ZCoordinate, a.ZCoordinate);
            FE448_Copy(ref b.TCoordinate, a.TCoordinate);
            FE448_Copy(ref b.UCoordinate, a.UCoordinate);
        }

        /// <summary>
        /// Copies the three precomputed Niels values. The twisted projective form reuses this and
        /// then adds its own Z.
        /// </summary>
        internal static void GE448_TwistedNiels_Copy(ref
                                                         TSBGroupElement448_TwistedNiels
                                                             b,
                                                     TSBGroupElement448_TwistedNiels
                                                         a)
        {
            FE448_Copy(ref b.YPlusX, a.YPlusX);
            FE448_Copy(ref b.YMinusX, a.YMinusX);
            FE448_Copy(ref b.TwoDXY, a.TwoDXY);
        }

        internal static void GE448_TwistedProjectiveNiels_Copy(ref
                                                                   TSBGroupElement448_TwistedProjectiveNiels
                                                                       b,
                                                               TSBGroupElement448_TwistedProjectiveNiels
                                                                   a)
        {
            GE448_TwistedNiels_Copy(ref b.Niels, a.Niels);
            FE448_Copy(ref b.ZCoordinate, a.ZCoordinate);
        }

        /// <summary>
        /// Sets the point (0,1) with Z=1. T and U are zero, consistent with X*Y being zero.
        /// </summary>
        internal static void GE448_Extensible_Identity(ref
                                                           TSBGroupElement448_Extensible
                                                               a)
        {
            FE448_Zero(ref a.XCoordinate);
            FE448_One(ref a.YCoordinate);
            FE448_One(ref a.ZCoordinate);
            FE448_Zero(ref a.TCoordinate);
            FE448_Zero(ref a.UCoordinate);
        }

        /// <summary>
        /// Sets the twisted form to the same coordinates as the extensible identity: X=0, Y=Z=1,
        /// T=U=0.
        /// </summary>
        internal static void GE448_TwistedExtensible_Identity(ref
                                                                  TSBGroupElement448_TwistedExtensible
                                                                      a)
        {
            FE448_Zero(ref a.XCoordinate);
            FE448_One(ref a.YCoordinate);
            FE448_One(ref a.ZCoordinate);
            FE448_Zero(ref a.TCoordinate);
            FE448_Zero(ref a.UCoordinate);
        }

        /// <summary>
        /// Sets all three Niels fields to zero. The lookup helpers below return this value for an
        /// index at or beyond the table size.
        /// </summary>
        internal static void GE448_TwistedNiels_Zero(ref TSBGroupElement448_TwistedNiels n)
        {
            FE448_Zero(ref n.YPlusX);
            FE448_Zero(ref n.YMinusX);
            FE448_Zero(ref n.TwoDXY);
        }

        /// <summary>
        /// Clears both the Niels part and the projective Z of a projective Niels point.
        /// </summary>
        internal static void GE448_TwistedProjectiveNiels_Zero(ref
                                                                   TSBGroupElement448_TwistedProjectiveNiels
                                                                       p)
        {
            GE448_TwistedNiels_Zero(ref p.Niels);
            FE448_Zero(ref p.ZCoordinate);
        }

        /// <summary>
        /// Lifts an affine point with Z=1, and sets T=X and U=Y so that the product T*U equals X*Y.
        /// </summary>
        internal static void GE448_AffineToExtensible(ref
                                                          TSBGroupElement448_Extensible
                                                              b,
                                                      TSBGroupElement448_Affine
                                                          a)
        {
            FE448_Copy(ref b.XCoordinate, a.XCoordinate);
            FE448_Copy(ref b.YCoordinate, a.YCoordinate);
            FE448_One(ref b.ZCoordinate);
            FE448_Copy(ref b.TCoordinate, a.XCoordinate);
            FE448_Copy(ref b.UCoordinate, a.YCoordinate);
        }

        /*
         * Addition and doubling.
         */

        internal static void GE448_AddTwistedNielsToTwistedExtensible(ref
                                                                          TSBGroupElement448_TwistedExtensible
                                                                              val_d,
                                                                      TSBGroupElement448_TwistedNiels
                                                                          val_e)
        {
            // Adds a Niels point into val_d in place, with the formula steps noted below. The
            // differences and sums of X and Y are taken before either coordinate is overwritten.
            // The A, Y, U, T and Z values are then chained in the order shown, because each step
            // reads results of the earlier ones.
            TSBFieldElement448 a, b;
            a = new TSBFieldElement448();
            b = new TSBFieldElement448();
            FE448_Sub(ref b, val_d.YCoordinate, val_d.XCoordinate);
            /* A = (Y-X)*YPlusX */
            FE448_Mul(ref a, val_e.YPlusX, b);
            FE448_Add(ref b, val_d.XCoordinate, val_d.YCoordinate);
            /* Y = (Y+X)*YMinusX */
            FE448_Mul(ref val_d.YCoordinate, val_e.YMinusX, b);
            FE448_Mul(ref b, val_d.UCoordinate, val_d.TCoordinate);
            /* X = T*TwoDXY */
            FE448_Mul(ref val_d.XCoordinate, val_e.TwoDXY, b);
            /* U = A+Y */
            FE448_Add(ref val_d.UCoordinate, a, val_d.YCoordinate);
            /* T = Y-A */
            FE448_Sub(ref val_d.TCoordinate, val_d.YCoordinate, a);
            /* Y = Z-X */
            FE448_Sub(ref val_d.YCoordinate, val_d.ZCoordinate, val_d.XCoordinate);
            /* A = Z+X */
            FE448_Add(ref a, val_d.XCoordinate, val_d.ZCoordinate);
            /* Z = A*Y */
            FE448_Mul(ref val_d.ZCoordinate, a, val_d.YCoordinate);
            /* X = Y*T */
            FE448_Mul(ref val_d.XCoordinate, val_d.YCoordinate, val_d.TCoordinate);
            /* Y = A*U */
            FE448_Mul(ref val_d.YCoordinate, a, val_d.UCoordinate);
        }

        /// <summary>
        /// Subtracts a Niels point in place. It follows the add formula with YPlusX and YMinusX
        /// exchanged and Z±X exchanged, which is the same as adding the negated point.
        /// </summary>
        internal static void GE448_SubTwistedNielsFromTwistedExtensible(ref
                                                                            TSBGroupElement448_TwistedExtensible
                                                                                val_d,
                                                                        TSBGroupElement448_TwistedNiels
                                                                            val_e)
        {
            TSBFieldElement448 a, b;
            a = new TSBFieldElement448();
            b = new TSBFieldElement448();
            FE448_Sub(ref b, val_d.YCoordinate, val_d.XCoordinate);
            /* A = (Y-X)*YMinusX */
            FE448_Mul(ref a, val_e.YMinusX, b);
            FE448_Add(ref b, val_d.XCoordinate, val_d.YCoordinate);
            /* Y = (Y+X)*YPlusX */
            FE448_Mul(ref val_d.YCoordinate, val_e.YPlusX, b);
            FE448_Mul(ref b, val_d.UCoordinate, val_d.TCoordinate);
            /* X = T*TwoDXY */
            FE448_Mul(ref val_d.XCoordinate, val_e.TwoDXY, b);
            /* U = A+Y */
            FE448_Add(ref val_d.UCoordinate, a, val_d.YCoordinate);
            /* T = Y-A */
            FE448_Sub(ref val_d.TCoordinate, val_d.YCoordinate, a);
            /* Y = Z+X */
            FE448_Add(ref val_d.YCoordinate, val_d.XCoordinate, val_d.ZCoordinate);
            /* A = Z-X */
            FE448_Sub(ref a, val_d.ZCoordinate, val_d.XCoordinate);
            /* Z = A*Y */
            FE448_Mul(ref val_d.ZCoordinate, a, val_d.YCoordinate);
            /* X = Y*T */
            FE448_Mul(ref val_d.XCoordinate, val_d.YCoordinate, val_d.TCoordinate);
            /* Y = A*U */
            FE448_Mul(ref val_d.YCoordinate, a, val_d.UCoordinate);
        }

        /// <summary>
        /// Folds the projective Niels Z into e by multiplying the two Z values first. After that,
        /// the affine Niels subtraction gives the projective result.
        /// </summary>
        internal static void GE448_SubTwistedPNielsFromTwistedExtensible(ref
                                                                             TSBGroupElement448_TwistedExtensible
                                                                                 e,
                                                                         TSBGroupElement448_TwistedProjectiveNiels
                                                                             a)
        {
            TSBFieldElement448 b;
            b = new TSBFieldElement448();
            FE448_Mul(ref b, e.ZCoordinate, a.ZCoordinate);
            FE448_Copy(ref e.ZCoordinate, b);
            GE448_SubTwistedNielsFromTwistedExtensible(ref e, a.Niels);
        }
        /// <summary>
        /// Builds e from a projective Niels point. U and T are computed first from the two Niels
        /// sums, because X and Y are then scaled by d's Z, and Z becomes d's Z squared.
        /// </summary>
        internal static void GE448_TwistedPNielsToTwistedExtensible(ref
                                                                          TSBGroupElement448_TwistedExtensible
                                                                              e,
                                                                      TSBGroupElement448_TwistedProjectiveNiels
                                                                          d)
        {
            FE448_Add(ref e.UCoordinate, d.Niels.YMinusX, d.Niels.YPlusX);
            FE448_Sub(ref e.TCoordinate, d.Niels.YMinusX, d.Niels.YPlusX);
            FE448_Mul(ref e.XCoordinate, d.ZCoordinate, e.TCoordinate);
            FE448_Mul(ref e.YCoordinate, d.ZCoordinate, e.UCoordinate);
            Square448(ref e.ZCoordinate, d.ZCoordinate);
        }

        /// <summary>
        /// Inverse of the Niels encoding for an affine Niels point: Y and X are recovered from the
        /// sum and difference of YMinusX and YPlusX. Z is set to 1.
        /// </summary>
        internal static void GE448_TwistedNielsToTwistedExtensible(ref
                                                                       TSBGroupElement448_TwistedExtensible
                                                                           e,
                                                                   TSBGroupElement448_TwistedNiels
                                                                       d)
        {
            /* Y=b+a */
            FE448_Add(ref e.YCoordinate, d.YMinusX, d.YPlusX);
            /* X=b-a */
            FE448_Sub(ref e.XCoordinate, d.YMinusX, d.YPlusX);
            // With Z=1, setting T=X and U=Y keeps T*U equal to X*Y.
            FE448_One(ref e.ZCoordinate);
            FE448_Copy(ref e.TCoordinate, e.XCoordinate);
            FE448_Copy(ref e.UCoordinate, e.YCoordinate);
        }


        /// <summary>
        /// Maps a twisted extensible point to the untwisted extensible form. It builds a combined
        /// value in b.YCoordinate, takes one inverse square root of it, and rescales X and Y by the
        /// factor derived from it. b's fields serve as scratch until the final assignments, so the
        /// order of steps must be kept.
        /// </summary>
        internal static void GE448_Untwist(ref
                                               TSBGroupElement448_Extensible b,
                                           TSBGroupElement448_TwistedExtensible
                                               a)
        {
            Square448(ref b.YCoordinate, a.ZCoordinate);
            Square448(ref b.ZCoordinate, a.XCoordinate);
            FE448_Add(ref b.UCoordinate, b.YCoordinate, b.ZCoordinate);
            FE448_Add(ref b.ZCoordinate, a.ZCoordinate, a.XCoordinate);
            FE448_Mul(ref b.YCoordinate, b.ZCoordinate, a.YCoordinate);
            FE448_Add(ref b.ZCoordinate, a.ZCoordinate, a.YCoordinate);
            FE448_Mul(ref b.XCoordinate, b.ZCoordinate, b.YCoordinate);
            FE448_Mul(ref b.TCoordinate, b.XCoordinate, b.UCoordinate);
            FE448_Mul(ref b.YCoordinate, b.XCoordinate, b.TCoordinate);
            // The single inverse square root shared by the whole conversion. The lines that follow
            // derive the scale factor in U from it.
            InverseSqrt448(ref b.TCoordinate, b.YCoordinate);
            FE448_Mul(ref b.UCoordinate, b.XCoordinate, b.TCoordinate);
            Square448(ref b.XCoordinate, b.TCoordinate);
            FE448_Mul(ref b.TCoordinate, b.YCoordinate, b.XCoordinate);
            FE448_Mul(ref b.XCoordinate, a.XCoordinate, b.UCoordinate);
            FE448_Mul(ref b.YCoordinate, a.YCoordinate, b.UCoordinate);
            {
                uint c;
                // d is FE448_IsZero of the intermediate sum in b.ZCoordinate, and c turns it into
                // a full mask: 0xFFFFFFFF when that check is set and 0 otherwise. Y is changed
                // through FE448_AddW only in that case.
                uint d = FE448_IsZero(b.ZCoordinate);
                c = (uint)(-(int)d);
                FE448_AddW(ref b.YCoordinate, c);
                // Normalises the result to Z=1 with T=X and U=Y, the same layout
                // GE448_AffineToExtensible produces.
                FE448_One(ref b.ZCoordinate);
                FE448_Copy(ref b.TCoordinate, b.XCoordinate);
                FE448_Copy(ref b.UCoordinate, b.YCoordinate);
            }

        }

        /// <summary>
        /// Tests whether x is a square: it squares x's inverse square root and multiplies by x,
        /// expecting 1. The result is the OR of two FE448_IsZero checks, so zero input also counts
        /// as a square.
        /// </summary>
        internal static uint GE448_IsSquare(TSBFieldElement448 x)
        {
            TSBFieldElement448 t1, t2;
            t1 = new TSBFieldElement448();
            t2 = new TSBFieldElement448();
            uint ret, z;
            InverseSqrt448(ref t1, x);
            Square448(ref t2, t1);
            FE448_Mul(ref t1, x, t2);
            // Subtracting 1 makes the test a zero check: t1 is zero only when x * invsqrt(x)^2
            // equals 1.
            FE448_SubW(ref t1, 1);
            z = FE448_IsZero(t1);
            ret = FE448_IsZero(x);
            return (z | ret);
        }

        /// <summary>
        /// Checks that (X,Y) satisfies X^2 + Y^2 = 1 - 39081 X^2 Y^2, as traced step by step below.
        /// It returns FE448_IsZero of the difference between the two sides.
        /// </summary>
        internal static uint GE448_ValidateAffine(TSBGroupElement448_Affine a)
        {
            TSBFieldElement448 aa, bb, cc, lhs;
            aa = new TSBFieldElement448();
            bb = new TSBFieldElement448();
            cc = new TSBFieldElement448();
            lhs = new TSBFieldElement448();
            uint ret;
            Square448(ref aa, a.YCoordinate);
            /* aa = Y^2 */
            Square448(ref bb, a.XCoordinate);
            /* bb = X^2 */
            FE448_Add(ref lhs, bb, aa);
            /* lhs = X^2+Y^2 */
            FE448_SubW(ref lhs, 1);
            /* lhs = X^2+Y^2-1 */
            FE448_MulW(ref cc, bb, 39081);
            /* cc = 39081X^2 */
            FE448_Neg(ref bb, cc);
            /* bb = -39081X^2 */
            FE448_Mul(ref cc, aa, bb);
            /* cc = -39081X^2Y^2 */
            FE448_Sub(ref aa, lhs, cc);
            /* aa = X^2+Y^2-1+39081X^2Y^2 */
            ret = FE448_IsZero(aa);
            /* aa should be zero */
            return ret;
        }

        /**
         * \brief Base point for Ed448
         */
        internal static void GE448_BasePoint(ref TSBGroupElement448_Affine BasePoint)
        {
            // Copies the stored constant coordinates into the caller's point rather than handing
            // out the shared constants.
            FE448_Copy(ref BasePoint.XCoordinate, BASE_POINT448_X);
            FE448_Copy(ref BasePoint.YCoordinate, BASE_POINT448_Y);
        }

        /**
         * \brief Base point for Ed448Goldilocks
         */
        internal static void GE448_BasePoint_Goldilocks(ref
                                                            TSBGroupElement448_Affine
                                                                BasePoint)
        {
            FE448_Copy(ref BasePoint.XCoordinate, BASE_POINT448_GOLDILOCKS_X);
            // The Goldilocks base point takes X from a stored constant and sets Y directly from a
            // small integer.
            FE448_Set(ref BasePoint.YCoordinate, 19);
        }

        /// <summary>
        /// Adds c into a word by word over nwords 32-bit words, using a 64-bit accumulator, and
        /// returns the carry out, which is 0 or 1. For example, a=[0xFFFFFFFF], c=[1] gives a=[0]
        /// and returns 1.
        /// </summary>
        internal static uint SC448_AddNrPacked(ref uint[] a, uint[] c, int nwords)
        {
            int i;
            ulong accum = 0;
            for (i = 0; i < nwords; i++)
            {
                accum += a[i];
                accum += c[i];
                a[i] = (uint)accum;
                // Shifting the accumulator keeps only the carry for the next word. The sum of two
                // words plus a carry always fits in 64 bits.
                accum >>= 32;
            }

            uint carry = (uint)accum;
            return carry;
        }
        /// <summary>
        /// Writes a minus (c &amp; mask) into outRes starting at outIdx. With mask 0 it just copies
        /// a; with mask 0xFFFFFFFF it subtracts c. The first nwords_c words subtract, and the rest
        /// only propagate the borrow, so nwords_a should be at least nwords_c.
        /// </summary>
        internal static uint SC448_SubNrExtPacked(ref uint[] outRes,
                                                  int outIdx,
                                                  uint[] a,
                                                  int nwords_a,
                                                  uint[] c,
                                                  int nwords_c,
                                                  uint mask)
        {
            int i;
            long accum = 0;
            for (i = 0; i < nwords_c; i++)
            {
                accum += a[i];
                accum -= (long)(c[i] & mask);
                outRes[outIdx + i] = (uint)accum;
                // The signed shift carries -1 forward when the word went negative. For example,
                // a=[0], c=[1] with a full mask leaves 0xFFFFFFFF and accum = -1.
                accum >>= 32;
            }
            for (; i < nwords_a; i++)
            {
                accum += a[i];
                outRes[outIdx + i] = (uint)accum;
                accum >>= 32;
            }


            // The returned borrow is 0 when there is none and 0xFFFFFFFF when there is, so it can
            // serve directly as a mask.
            uint borrow = (uint)accum;
            return borrow;
        }

        /// <summary>
        /// Adds mand*mier plus an incoming carry into accum, from pos_accum over nwords_accum
        /// words, and returns the final carry word. The 64-bit product cannot overflow: (2^32-1)^2
        /// + 2*(2^32-1) = 2^64-1.
        /// </summary>
        internal static uint SC448_WideMac(ref uint[] accum,
                                           int pos_accum,
                                           int nwords_accum,
                                           uint[] mier,
                                           int nwords_mier,
                                           uint mand,
                                           uint carry)
        {
            int i;
            ulong product;
            for (i = 0; i < nwords_mier; i++)
            {
                product = (ulong)mand * (ulong)mier[i];
                product += accum[i + pos_accum];
                product += carry;
                accum[i + pos_accum] = (uint)product;
                carry = (uint)(product >> 32);
            }
            // Words past the multiplier's length only absorb the running carry, up to
            // nwords_accum.
            for (; i < nwords_accum; i++)
            {
                product = (ulong)carry + accum[i + pos_accum];
                accum[i + pos_accum] = (uint)product;
                carry = (uint)(product >> 32);
            }
            return carry;
        }


//------------------------------------------------------------------------------

        internal static void InitializeCurve448Order()
        {
            // Fills the shared order record once, the first time PrimeLow is null or empty. The
            // same test is repeated after taking the global lock, so a second thread that was
            // waiting does not fill it again.
            if (G_Curve448_PrimeOrder.PrimeLow == null ||
                (G_Curve448_PrimeOrder.PrimeLow != null && ((G_Curve448_PrimeOrder.PrimeLow.Length) == (int)0)))
            {
            SBUtils.__Global.AcquireGlobalLock();
            try {
            if (G_Curve448_PrimeOrder.PrimeLow == null ||
                (G_Curve448_PrimeOrder.PrimeLow != null && ((G_Curve448_PrimeOrder.PrimeLow.Length) == (int)0)))
            {
                // Word count, shift and low-word count are assigned before PrimeLow, the field
                // both checks test.
                G_Curve448_PrimeOrder.WordsCount = (int)(SCALAR448_WORDS);
                G_Curve448_PrimeOrder.PrimeShift = (uint)(30);
                G_Curve448_PrimeOrder.LowWordsCount =
                    ((CURVE448_PRIME_ORDER_LOW == null)
                        ? 0
                        : CURVE448_PRIME_ORDER_LOW.Length);
                // PrimeLow is set to the constant array itself, not to a copy of it.
                G_Curve448_PrimeOrder.PrimeLow = (uint[])(CURVE448_PRIME_ORDER_LOW);
            }
            } finally {
                SBUtils.__Global.ReleaseGlobalLock();
            }
            }
        }
//------------------------------------------------------------------------------

        internal static void GE448_CondNegateTwistedNiels
            (ref TSBGroupElement448_TwistedNiels n, uint doNegate)
        {
            // Negates a Niels point by swapping YPlusX and YMinusX and negating TwoDXY. CondSwap
            // receives the all-ones mask made from doNegate, while CondNeg receives doNegate
            // itself, 0 or 1.
            FE448_CondSwap(ref n.YPlusX, ref n.YMinusX, (uint)(-(int)doNegate));
            FE448_CondNeg(ref n.TwoDXY, doNegate);
        }

        internal static void GE448_CondNegateTwistedPNiels
            (ref TSBGroupElement448_TwistedProjectiveNiels n,
             uint doNegate)
        {
            // A projective Niels point is negated through its Niels part only; Z is left as it is.
            GE448_CondNegateTwistedNiels(ref n.Niels, doNegate);
        }

        internal static void GE448_ConstantTimeLookupTwistedPNiels
            (ref TSBGroupElement448_TwistedProjectiveNiels OutP,
             TSBGroupElement448_TwistedProjectiveNiels[] InP,
             int nin,
             int idx)
        {
//We do not use constant time; for standard time will work
            if (idx < nin)
            {
                // Any idx at or beyond nin gives the all-zero projective Niels value instead of a
                // table entry.
                GE448_TwistedProjectiveNiels_Copy(ref OutP, InP[idx]);
            }
            else
            {
                GE448_TwistedProjectiveNiels_Zero(ref OutP);
            }
        }

        internal static void GE448_ConstantTimeLookupTwistedNiels
            (ref TSBGroupElement448_TwistedNiels OutP,
             TSBGroupElement448_TwistedNiels[] InP,
             int inidx,
             int nin,
             int idx)
        {
//We do not use constant time; for standard time will work
            if (@idx < nin)
            {
                // Reads entry idx of a sub-table that starts at inidx inside InP. Only idx is
                // checked against nin; inidx is added without a check.
                GE448_TwistedNiels_Copy(ref OutP, InP[@inidx + @idx]);
            }
            else
            {
                GE448_TwistedNiels_Zero(ref OutP);
            }
        }

        /// <summary>
        /// Prepares scalar for the fixed-base comb described by table's FN, FT and FS. It returns 0
        /// when the comb cannot cover nbits, meaning FN*FT*FS &lt; nbits, or when any of the three
        /// is below 1. Otherwise it copies the scalar, masks it to nbits, pads it to at least
        /// SCALAR448_WORDS words, converts it to signed window form in scalar2, and returns
        /// 0xFFFFFFFF.
        /// </summary>
        internal static uint SC448_ScheduleScalarForCombs(ref uint[] scalar2,
                                                          uint[] scalar,
                                                          int nbits,
                                                          TElFixedBaseTable448
                                                              table)
        {
            int b, fn, ft, fs, nwords;
            uint[] local_scalar = null;
            fn = (int)(table.FN);
            ft = (int)(table.FT);
            fs = (int)(table.FS);
            // The ternary tests FN < 1 only when the product is large enough; if the product is
            // too small, the whole condition is already true.
            if ((((fn) * (ft) * (fs) >= (int)(nbits)) ? (int)(fn) < 1 : true) ||
                (int)(ft) < 1 ||
                (int)(fs) < 1)
            {
                return 0;
            }

            // Rounds up to whole 32-bit words: for example, nbits=446 gives 14 words.
            nwords = ((nbits) + 32 - 1) / 32;
            int scheduled_nwords = nwords;

            if (scheduled_nwords < SCALAR448_WORDS)
            {
                scheduled_nwords = SCALAR448_WORDS;
            }
            /*
             * Schedule the scalar forc combs
             */
            SBUtils.__Global.SetLength(ref local_scalar, scheduled_nwords);
            for (b = 0; b < nwords; b++)
            {
                local_scalar[b] = scalar[b];
            }
            // Clears the bits above nbits in the top word. For 446 bits, 446%32 = 30, so word 13
            // keeps only its low 30 bits.
            if ((b > 0) && ((nbits) % 32 > 0))
            {
                local_scalar[(b - 1)] = (uint)(local_scalar[(b - 1)] & (((1U) << (int)((nbits) % 32)) - 1U));
            }
            // Zero-pads up to the scheduled length, so the conversion always reads at least
            // SCALAR448_WORDS defined words.
            for (; b < scheduled_nwords; b++)
            {
                local_scalar[b] = 0;
            }
            SC448_ConvertToSignedWindowForm
                (ref scalar2,
                 local_scalar,
                 scheduled_nwords,
                 table.FScalarAdjustments,
                 SCALAR448_WORDS);

            return 0xffffffff;
        }
        /// <summary>
        /// Recodes scalar into (Power, AddEnd) pairs with odd digits, scanning bits from the top.
        /// An entry is emitted whenever the running value reaches ±(2&lt;&lt;tableBits). It returns
        /// the number of entries, and ends the list with a Power=-1 entry, so control needs room
        /// for one more slot than that count.
        /// </summary>
        internal static int SC448_RecodeWnaf
            (TSBScalarMultVarTimeControl448[] control,
             uint[] scalar,
             int nbits,
             int tableBits)
             {
            int j, i;
            int current = 0;
            int v;
            int position = 0;
            int low_bound = 0;
            for (i = nbits - 1; i >= low_bound; --i) {
                // Reads bit i of the little-endian word array, from word i/32 and bit i%32.
                v = ((int)(scalar[i / 32] >> (i % 32))) & 1;
                current = 2 * current + v;
                if (current >= (2 << tableBits) ||
                    current <= -1 - (2 << tableBits)) {
                    // Splits current so that current = 2v - r, with r being 0 or 1. The remainder
                    // r is left in current as -r, and digit 2v applies at bit i.
                    v = current + 1 >> 1;
                    current = -(current & 1);
                    // Strips trailing zeros from v so the stored digit is odd; each one moves the
                    // power up a bit. For example, scalar 5 with nbits=3 and tableBits=0 emits
                    // (Power 2, AddEnd 1) here at i=1.
                    for (j = i; (v & 1) == 0; ++j)
                        v >>= 1;

                    control[position].Power = j + 1;
                    control[position].AddEnd = v;
                    ++position;
                }
            }

            // Leftover low bits become a final entry. Continuing the 5 example, current=1 after
            // bit 0 gives (Power 0, AddEnd 1), and the function returns 2.
            if (current != 0) {
                for (j = 0; (current & 1) == 0; ++j) {
                    current >>= 1;
                }

                control[position].Power = j;
                control[position].AddEnd = current;
                ++position;
            }

            control[position].Power = -1;
            control[position].AddEnd = 0;
            return position;
        }

        /// <summary>
        /// Fills output with odd multiples of the starting point: entry i holds (2i+1) times it,
        /// over 1&lt;&lt;tbits entries. For example, tbits=2 gives P, 3P, 5P, 7P. working is
        /// changed along the way and ends at the largest multiple.
        /// </summary>
        internal static void SC448_PrepareWnafTable
            (TSBGroupElement448_TwistedProjectiveNiels[] output,
             ref TSBGroupElement448_TwistedExtensible working,
             int tbits)
        {
            TSBGroupElement448_TwistedProjectiveNiels tmp;
            int i;
            tmp = new TSBGroupElement448_TwistedProjectiveNiels();
            GE448_TwistedExtensibleToTwistedPNiels(ref output[0], working);
            if (0 == tbits)
                return;

            // tmp receives 2P after this doubling and is then added repeatedly, so each step moves
            // up by two multiples.
            GE448_DoubleTwistedExtensible(ref working);

            GE448_TwistedExtensibleToTwistedPNiels(ref tmp, working);
            GE448_AddTwistedPNielsToTwistedExtensible(ref working, output[0]);
            GE448_TwistedExtensibleToTwistedPNiels(ref output[1], working);
            for (i = 2; i < (1 << tbits); i++)
            {
                GE448_AddTwistedPNielsToTwistedExtensible(ref working, tmp);
                GE448_TwistedExtensibleToTwistedPNiels(ref output[i], working);
            }
        }

        /// <summary>
        /// Turns the 256 low bits of a (at least 32 bytes, little-endian) into signed digits in r,
        /// each between -15 and 15. Runs of nonzero bits are merged into a single odd digit
        /// followed by zeros, and r must hold at least 256 entries.
        /// </summary>
        internal static void ComputeSignedDigits(ref sbyte[] r,
                                                 byte[] a)
        {
            int b, i, j;


            for (i = 256 - 1; i >= 0; i--)
            {
                r[i] = (sbyte)(1 & ((a[i >> 3]) >> (i & 7)));
            }
            // For each nonzero digit, this looks up to six positions ahead and folds a later
            // nonzero digit into it when the sum still fits. For example, bits at 0 and 1 give
            // r[0]=3 and r[1]=0.
            for (i = 0; i < 256; i++)
            {
                if (r[i] != 0)
                {
                    for (b = 1; b <= 6 && i + b < 256; b++)
                    {
                        if (r[i + b] != 0)
                        {
                            if (r[i] + (r[i + b] << b) <= 15)
                            {
                                r[i] = (sbyte)(r[i] + (sbyte)(r[i + b] << b));
                                r[i + b] = 0;
                            }
                            else if (r[i] - (r[i + b] << b) >= -15)
                            {
                                // If adding would exceed 15, the later digit is subtracted
                                // instead, and +1 is carried into position i+b. The loop below
                                // ripples that carry upward through set digits, clearing each one
                                // until it reaches a zero.
                                r[i] = (sbyte)(r[i] - (sbyte)(r[i + b] << b));
                                for (j = i + b; j < 256; j++)
                                {
                                    if (r[j] == 0)
                                    {
                                        r[j] = 1;
                                        break;
                                    }
                                    else
                                    {
                                        r[j] = 0;
                                    }
                                }
                            }
                            else
                            {
                                // When neither the sum nor the difference fits, the look-ahead
                                // stops for this i.
                                break;
                            }
                        }
                    }
                }
            }
        }

        internal struct ByteBuffer
        {
            internal byte[] Bytes;
        }

        /// <summary>
        /// Writes the low 7 bytes of Limb into a.Bytes at Pos, least significant byte first. Any
        /// bits above the 56th are dropped; for example, 0x0102 writes 02 01 00 00 00 00 00.
        /// </summary>
        internal static void WriteLimbBytes(ref __Global.ByteBuffer a,
                                            ulong Limb,
                                            int Pos)
        {
            int j;
            for (j = 0; j <= (int)6; j++)
            {
                a.Bytes[Pos + j] = (byte)Limb;
                Limb >>= 8;
            }

        }

        /// <summary>
        /// Conditionally replaces each of the three precomputed values in t with those from u. Each
        /// FE25519_CondMov call receives the same b.
        /// </summary>
        internal static void CondMovGroupPrecomp(
            ref TSBGroupElement25519_Precomp t,
            TSBGroupElement25519_Precomp u,
            int b)
        {
            FE25519_CondMov(ref t.YplusX, u.YplusX, b);
            FE25519_CondMov(ref t.YminusX, u.YminusX, b);
            FE25519_CondMov(ref t.xy2d, u.xy2d, b);
        }

        /// <summary>
        /// Same conditional move, but the source is entry uPos of the shared precomputed table.
        /// Each entry spans 30 values, with offsets 0, 10 and 20 for its three fields.
        /// </summary>
        internal static void CondMovPrecompTable(
            ref TSBGroupElement25519_Precomp t,
            int uPos,
            int b)
        {
            // Converts the entry index to a value offset: for example, uPos=2 reads at 60, 70 and
            // 80.
            uPos = (((uPos) * 3 * 10));
            FE25519_CondMovPrecomp(ref t.YplusX, uPos, b);
            FE25519_CondMovPrecomp(ref t.YminusX, uPos + 10, b);
            FE25519_CondMovPrecomp(ref t.xy2d, uPos + 20, b);
        }
    }
}
