/*
 * Implements constant-time arithmetic for the Curve25519/Ed25519 field (ten limbs) and its twisted
 * Edwards group, plus a 448-bit field held as sixteen 28-bit limbs. The X25519 scalar
 * multiplication reads a 32-byte point into a field element and runs a Montgomery ladder over the
 * clamped scalar. It then inverts the projective Z with an exponentiation chain and writes the
 * affine result back as bytes. The group routines move points between forms: P3 and Cached points
 * enter additions, additions and doublings yield P1P1, and P1P1 converts back to P2 or P3.
 * Secret-dependent choices use XOR-and-mask swaps or moves rather than branches.
 */
using SBBaseClasses;

namespace SBEdMath;
#pragma warning disable IDE1006

    public partial class __Global
    {
        /// <summary>
        /// Inverts z by raising it to 2^255-21 with a fixed square-and-multiply chain of 254
        /// squarings and 11 multiplications. The running exponents are t0=11, t1=2^5-1, then
        /// 2^10-1, 2^20-1, 2^40-1, 2^50-1, 2^100-1, 2^200-1 and 2^250-1. Five more squarings give
        /// 2^255-32, and the final multiply by t0 (z^11) yields 2^255-21. The work is the same for
        /// every z, and z=0 gives 0.
        /// </summary>
        internal static void FE25519_Invert(ref TSBFieldElement25519 outV, TSBFieldElement25519 z)
        {
            var i = 0;
            TSBFieldElement25519 t0 = default, t1 = default, t2 = default, t3 = default;
            // t0=z^2, t1=z^8, then t1=z^9 and t0=z^11; t2=z^22 times t1 gives z^31 = z^(2^5-1).
            Square(ref t0, z);
            Square(ref t1, t0);
            Square(ref t1, t1);
            FE25519_Mul(ref t1, z, t1);
            FE25519_Mul(ref t0, t0, t1);
            Square(ref t2, t0);
            FE25519_Mul(ref t1, t1, t2);
            Square(ref t2, t1);
            // Each run of squarings below starts with one Square outside the loop, so "i = 1; i <
            // n" makes n squarings in total.
            for (i = 1; i < 5; ++i)
                Square(ref t2, t2);
            FE25519_Mul(ref t1, t2, t1);
            Square(ref t2, t1);
            for (i = 1; i < 10; ++i)
                Square(ref t2, t2);
            FE25519_Mul(ref t2, t2, t1);
            Square(ref t3, t2);
            for (i = 1; i < 20; ++i)
                Square(ref t3, t3);
            FE25519_Mul(ref t2, t3, t2);
            Square(ref t2, t2);
            for (i = 1; i < 10; ++i)
                Square(ref t2, t2);
            FE25519_Mul(ref t1, t2, t1);
            Square(ref t2, t1);
            for (i = 1; i < 50; ++i)
                Square(ref t2, t2);
            FE25519_Mul(ref t2, t2, t1);
            Square(ref t3, t2);
            for (i = 1; i < 100; ++i)
                Square(ref t3, t3);
            FE25519_Mul(ref t2, t3, t2);
            Square(ref t2, t2);
            for (i = 1; i < 50; ++i)
                Square(ref t2, t2);
            FE25519_Mul(ref t1, t2, t1);
            Square(ref t1, t1);
            for (i = 1; i < 5; ++i)
                Square(ref t1, t1);
            FE25519_Mul(ref outV, t1, t0);
        }

        /// <summary>
        /// Raises z to 2^252-3 using the same chain shape as FE25519_Invert, reaching z^(2^250-1)
        /// in t0. Two squarings then give 2^252-4, and the final multiply by z adds one. The loops
        /// starting at 0 square a value already in place, so they also make exactly 10 or 50
        /// squarings.
        /// </summary>
        internal static void FE25519_Pow22523(ref TSBFieldElement25519 h, TSBFieldElement25519 z)
        {
            TSBFieldElement25519 t0 = default, t1 = default, t2 = default;
            int horizVar;
            Square(ref t0, z);
            Square(ref t1, t0);
            Square(ref t1, t1);
            FE25519_Mul(ref t1, z, t1);
            FE25519_Mul(ref t0, t0, t1);
            Square(ref t0, t0);
            FE25519_Mul(ref t0, t1, t0);
            Square(ref t1, t0);
            for (horizVar = 1; horizVar < 5; ++horizVar)
                Square(ref t1, t1);
            FE25519_Mul(ref t0, t1, t0);
            Square(ref t1, t0);
            for (horizVar = 1; horizVar < 10; ++horizVar)
                Square(ref t1, t1);
            FE25519_Mul(ref t1, t1, t0);
            Square(ref t2, t1);
            for (horizVar = 1; horizVar < 20; ++horizVar)
                Square(ref t2, t2);
            FE25519_Mul(ref t1, t2, t1);
            for (horizVar = 0; horizVar < 10; ++horizVar)
                Square(ref t1, t1);
            FE25519_Mul(ref t0, t1, t0);
            Square(ref t1, t0);
            for (horizVar = 1; horizVar < 50; ++horizVar)
                Square(ref t1, t1);
            FE25519_Mul(ref t1, t1, t0);
            Square(ref t2, t1);
            for (horizVar = 1; horizVar < 100; ++horizVar)
               Square(ref t2, t2);
            FE25519_Mul(ref t1, t2, t1);
            for (horizVar = 0; horizVar < 50; ++horizVar)
                Square(ref t1, t1);
            FE25519_Mul(ref t0, t1, t0);
            Square(ref t0, t0);
            Square(ref t0, t0);
            FE25519_Mul(ref h, t0, z);
        }

        /// <summary>
        /// Computes Q = clamp(N)·P on the Montgomery curve using x-coordinates only, where N is the
        /// scalar, P the input u-coordinate and Q the 32-byte output. N is copied before clamping,
        /// so the caller's scalar bytes are left unchanged. All three arrays must be exactly 32
        /// bytes. An all-zero output raises an exception instead of returning.
        /// </summary>
        internal static void CryptoScalarMultGeneric25519(byte[] N, byte[] P, byte[] Q)
        {
            var horizVar1 = default(int);
            var b = default(int);
            var bswap = default(int);
            var horizVar2 = default(int);
            var tempSByteArray1 = new byte[32];
            TSBFieldElement25519 x1 = default, 
                x2 = default,
                x3 = default,
                z2 = default,
                z3 = default,
                C = default, 
                tempSByteArray2 = default;
            var cmp = default(byte);
            // Any null array or wrong length fails before any arithmetic is done.
            if (N == null || N.Length != 32 || P == null || P.Length != 32 || Q == null || Q.Length != 32)
            {
                throw new EElBasicCryptoError(SEDIncorrectParamLength);
            } /* if */
            
            for (horizVar1 = 0; horizVar1 < 32; ++horizVar1)
            {
                tempSByteArray1[horizVar1] = N[horizVar1];
            } /* for */
            // Clamping clears the low three bits, clears bit 255 and sets bit 254. The ladder
            // therefore always starts at bit 254 and runs a fixed 255 steps.
            tempSByteArray1[0] &= 0xF8;
            tempSByteArray1[31] &= 0x7F;
            tempSByteArray1[31] |= 0x40;

            // (x2:z2) starts as the point at infinity (1:0) and (x3:z3) as P (x1:1). The ladder
            // keeps x3/z3 equal to x2/z2 plus P at every step.
            FE25519_FromBytes(ref x1, P);
            FE25519_One(ref x2); // set x2 to 1
            FE25519_Zero(ref z2); // set z2 to 0
            FE25519_Copy(ref x3, x1);
            FE25519_One(ref z3);

            bswap = 0;
            // A swap is done only when the current bit differs from the previous one. bswap
            // carries the previous bit, and the XOR gives the change. For bits 1,1 the second step
            // sees 1^1=0 and leaves the pair as it was.
            for (horizVar1 = 254; horizVar1 >= 0; --horizVar1)
            {
                // Picks bit horizVar1 of the little-endian scalar, e.g. bit 254 is bit 6 of byte
                // 31.
                b = tempSByteArray1[horizVar1 / 8] >> (horizVar1 & 7);
                b &= 1;
                bswap ^= b;
                FE25519_CondSwap(ref x2, ref x3, bswap); // swaps if bswap = 1
                FE25519_CondSwap(ref z2, ref z3, bswap);
                bswap = b;
                // One combined differential add and double. When it ends, x2/z2 holds twice the
                // old x2 point and x3/z3 holds their sum. The order of temporaries matters because
                // C and tempSByteArray2 are reused for different values within the step.
                FE25519_Sub(ref tempSByteArray2, x3, z3);
                FE25519_Sub(ref C, x2, z2);
                FE25519_Add(ref x2, x2, z2);
                FE25519_Add(ref z2, x3, z3);
                FE25519_Mul(ref z3, tempSByteArray2, x2);
                FE25519_Mul(ref z2, z2, C);
                Square(ref tempSByteArray2, C);
                Square(ref C, x2);
                FE25519_Add(ref x3, z3, z2);
                FE25519_Sub(ref z2, z3, z2);
                FE25519_Mul(ref x2, C, tempSByteArray2);
                FE25519_Sub(ref C, C, tempSByteArray2);
                Square(ref z2, z2);
                // The multiply by 121666 is the curve's (A+2)/4 term in the doubling formula.
                FE25519_Mul121666(ref z3, C);
                Square(ref x3, x3);
                FE25519_Add(ref tempSByteArray2, tempSByteArray2, z3);
                FE25519_Mul(ref z3, x1, z2);
                FE25519_Mul(ref z2, C, tempSByteArray2);
            } /* for */

            // Undoes the swap still pending from bit 0, so x2/z2 ends up as the scalar multiple.
            FE25519_CondSwap(ref x2, ref x3, bswap);
            FE25519_CondSwap(ref z2, ref z3, bswap);

            // Converts from projective to affine by computing x2/z2 through the exponentiation
            // inverse. If z2 is zero the result is zero, which the check below rejects.
            FE25519_Invert(ref z2, z2);
            FE25519_Mul(ref x2, x2, z2);
            FE25519_ToBytes(Q, x2);
            // ORs every byte rather than exiting early, so the test takes the same time for any
            // output.
            cmp = 0;
            for (horizVar2 = 0; horizVar2 < 32; ++horizVar2)
            {
                cmp |= Q[horizVar2];
            } /* for */
            if (cmp == 0)
            {
                throw new EElBasicCryptoError(SEDAbortAllZeroResult);
            } /* if */
        }

        /// <summary>
        /// Sets a P2 point to the neutral element (X:Y:Z) = (0:1:1).
        /// </summary>
        internal static void GE25519_P2_Zero(ref TSBGroupElement25519_P2 h)
        {
            FE25519_Zero(ref h.X);
            FE25519_One(ref h.Y);
            FE25519_One(ref h.Z);
        }

        /// <summary>
        /// Sets a P3 point to the neutral element. T is zero, consistent with T = XY/Z.
        /// </summary>
        internal static void GE25519_P3_Zero(ref TSBGroupElement25519_P3 h)
        {
            FE25519_Zero(ref h.X);
            FE25519_One(ref h.Y);
            FE25519_One(ref h.Z);
            FE25519_Zero(ref h.T);
        }

        /// <summary>
        /// The precomputed form of the neutral element: y+x = 1, y-x = 1 and xy2d = 0.
        /// </summary>
        internal static void GE25519_Precomp_Zero(ref TSBGroupElement25519_Precomp h)
        {
            FE25519_One(ref h.YplusX);
            FE25519_One(ref h.YminusX);
            FE25519_Zero(ref h.xy2d); // zero
        }

        /// <summary>
        /// Drops T from an extended point, giving a P2 point that can only be doubled.
        /// </summary>
        internal static void GE25519_P3_to_P2(ref TSBGroupElement25519_P2 r, TSBGroupElement25519_P3 p)
        {
            FE25519_Copy(ref r.X, p.X);
            FE25519_Copy(ref r.Y, p.Y);
            FE25519_Copy(ref r.Z, p.Z);
        }

        /// <summary>
        /// Prepares an addend by storing Y+X, Y-X, Z and T times CurveConstantD2. These are the
        /// factors GE25519_Add and GE25519_Sub multiply against, so each addition reuses them
        /// without computing them again.
        /// </summary>
        internal static void GE25519_P3_to_Cached(ref TSBGroupElement25519_Cached r, TSBGroupElement25519_P3 p)
        {
            FE25519_Add(ref r.YplusX, p.Y, p.X);
            FE25519_Sub(ref r.YminusX, p.Y, p.X);
            FE25519_Copy(ref r.Z, p.Z);
            FE25519_Mul(ref r.T2d, p.T, CurveConstantD2);
        }

        /// <summary>
        /// Maps a completed point to projective form with three multiplications, skipping T when
        /// only doubling follows.
        /// </summary>
        internal static void GE25519_P1P1_to_P2(ref TSBGroupElement25519_P2 r, TSBGroupElement25519_P1P1 p)
        {
            FE25519_Mul(ref r.X, p.X, p.T);
            FE25519_Mul(ref r.Y, p.Y, p.Z);
            FE25519_Mul(ref r.Z, p.Z, p.T);
        }

        /// <summary>
        /// Same as the P2 conversion plus T = X·Y. The result can be cached and added to.
        /// </summary>
        internal static void GE25519_P1P1_to_P3(ref TSBGroupElement25519_P3 r, TSBGroupElement25519_P1P1 p)
        {
            FE25519_Mul(ref r.X, p.X, p.T);
            FE25519_Mul(ref r.Y, p.Y, p.Z);
            FE25519_Mul(ref r.Z, p.Z, p.T);
            FE25519_Mul(ref r.T, p.X, p.Y);
        }

        /// <summary>
        /// Doubles a projective point into completed form. X², Y² and 2Z² are formed first, and
        /// (X+Y)² then supplies the 2XY term. r.Y is a temporary for X+Y before it is reused for
        /// Y²+X². The result must go through a P1P1 conversion before reuse.
        /// </summary>
        internal static void GE25519_P2_Double(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P2 p)
        {
            TSBFieldElement25519 t0 = default;
            Square(ref r.X, p.X);
            Square(ref r.Z, p.Y);
            SquareTimesTwo(ref r.T, p.Z);
            FE25519_Add(ref r.Y, p.X, p.Y);
            Square(ref t0, r.Y);
            FE25519_Add(ref r.Y, r.Z, r.X);
            FE25519_Sub(ref r.Z, r.Z, r.X);
            FE25519_Sub(ref r.X, t0, r.Y);
            FE25519_Sub(ref r.T, r.T, r.Z);
        }

        /// <summary>
        /// Doubling does not need T, so the P3 point goes through the cheaper P2 doubling.
        /// </summary>
        internal static void GE25519_P3_Double(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p)
        {
            TSBGroupElement25519_P2 q = default;
            GE25519_P3_to_P2(ref q, p);
            GE25519_P2_Double(ref r, q);
        }

        /// <summary>
        /// Adds a cached point to an extended point, producing a completed P1P1 result. The first
        /// products are (Y1+X1)(Y2+X2) and (Y1-X1)(Y2-X2). The terms 2·Z1·Z2 and T1·2d·T2 then
        /// supply the remaining terms.
        /// </summary>
        internal static void GE25519_Add(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Cached q)
        {
            TSBFieldElement25519 t0 = default;
            FE25519_Add(ref r.X, p.Y, p.X);
            FE25519_Sub(ref r.Y, p.Y, p.X);
            FE25519_Mul(ref r.Z, r.X, q.YplusX);
            FE25519_Mul(ref r.Y, r.Y, q.YminusX);
            // q.T2d already carries 2d from GE25519_P3_to_Cached, so one multiplication gives the
            // cross term.
            FE25519_Mul(ref r.T, q.T2d, p.T);
            FE25519_Mul(ref r.X, p.Z, q.Z);
            FE25519_Add(ref t0, r.X, r.X);
            FE25519_Sub(ref r.X, r.Z, r.Y);
            FE25519_Add(ref r.Y, r.Z, r.Y);
            FE25519_Add(ref r.Z, t0, r.T);
            FE25519_Sub(ref r.T, t0, r.T);
        }

        /// <summary>
        /// Mixed addition with a precomputed point. It matches GE25519_Add, but the addend's Z is
        /// taken as 1, so 2·Z1 replaces the Z1·Z2 product.
        /// </summary>
        internal static void GE25519_MAdd(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Precomp q)
        {
            TSBFieldElement25519 t0 = default;
            FE25519_Add(ref r.X, p.Y, p.X);
            FE25519_Sub(ref r.Y, p.Y, p.X);
            FE25519_Mul(ref r.Z, r.X, q.YplusX);
            FE25519_Mul(ref r.Y, r.Y, q.YminusX);
            FE25519_Mul(ref r.T, q.xy2d, p.T);
            FE25519_Add(ref t0, p.Z, p.Z);
            FE25519_Sub(ref r.X, r.Z, r.Y);
            FE25519_Add(ref r.Y, r.Z, r.Y);
            FE25519_Add(ref r.Z, t0, r.T);
            FE25519_Sub(ref r.T, t0, r.T);
        }

        /// <summary>
        /// Subtracts q by adding its negation. Negating swaps Y+X with Y-X and flips the sign of
        /// the T term, which appears here as swapped multipliers and swapped Z/T combinations.
        /// </summary>
        internal static void GE25519_Sub(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Cached q)
        {
            TSBFieldElement25519 t0 = default;
            FE25519_Add(ref r.X, p.Y, p.X);
            FE25519_Sub(ref r.Y, p.Y, p.X);
            FE25519_Mul(ref r.Z, r.X, q.YminusX);
            FE25519_Mul(ref r.Y, r.Y, q.YplusX);
            FE25519_Mul(ref r.T, q.T2d, p.T);
            FE25519_Mul(ref r.X, p.Z, q.Z);
            FE25519_Add(ref t0, r.X, r.X);
            FE25519_Sub(ref r.X, r.Z, r.Y);
            FE25519_Add(ref r.Y, r.Z, r.Y);
            FE25519_Sub(ref r.Z, t0, r.T);
            FE25519_Add(ref r.T, t0, r.T);
        }

        /// <summary>
        /// Subtracts a precomputed point. It mixes the swaps of GE25519_Sub with the Z=1 shortcut
        /// of GE25519_MAdd.
        /// </summary>
        internal static void GE25519_MSub(ref TSBGroupElement25519_P1P1 r, TSBGroupElement25519_P3 p, TSBGroupElement25519_Precomp q)
        {
            TSBFieldElement25519 t0 = default;
            FE25519_Add(ref r.X, p.Y, p.X);
            FE25519_Sub(ref r.Y, p.Y, p.X);
            FE25519_Mul(ref r.Z, r.X, q.YminusX);
            FE25519_Mul(ref r.Y, r.Y, q.YplusX);
            FE25519_Mul(ref r.T, q.xy2d, p.T);
            FE25519_Add(ref t0, p.Z, p.Z);
            FE25519_Sub(ref r.X, r.Z, r.Y);
            FE25519_Add(ref r.Y, r.Z, r.Y);
            FE25519_Sub(ref r.Z, t0, r.T);
            FE25519_Add(ref r.T, t0, r.T);
        }

        /// <summary>
        /// Replaces f with ten limbs read from GE25519_PRECOMP_TABLE_RAW at index gPos when b is 1,
        /// and leaves f unchanged when b is 0. The table is read in both cases, so memory access
        /// does not depend on b. b must be exactly 0 or 1.
        /// </summary>
        internal static void FE25519_CondMovPrecomp(ref TSBFieldElement25519 f, int gPos, int b)
        {
            var gPosGE25519Raw = GE25519_PRECOMP_TABLE_RAW;
            TSBFieldElement25519 precompT = default;
            precompT.V0 = f.V0 ^ gPosGE25519Raw[gPos + 0];
            precompT.V1 = f.V1 ^ gPosGE25519Raw[gPos + 1];
            precompT.V2 = f.V2 ^ gPosGE25519Raw[gPos + 2];
            precompT.V3 = f.V3 ^ gPosGE25519Raw[gPos + 3];
            precompT.V4 = f.V4 ^ gPosGE25519Raw[gPos + 4];
            precompT.V5 = f.V5 ^ gPosGE25519Raw[gPos + 5];
            precompT.V6 = f.V6 ^ gPosGE25519Raw[gPos + 6];
            precompT.V7 = f.V7 ^ gPosGE25519Raw[gPos + 7];
            precompT.V8 = f.V8 ^ gPosGE25519Raw[gPos + 8];
            precompT.V9 = f.V9 ^ gPosGE25519Raw[gPos + 9];
            // The limb difference masked with b is XORed back into f. With the full mask this
            // gives f^(f^table) = table, and with the zero mask it gives f.
            b = -b; // all bits set if b was 1, zero if b was 0
            precompT.V0 &= b;
            precompT.V1 &= b;
            precompT.V2 &= b;
            precompT.V3 &= b;
            precompT.V4 &= b;
            precompT.V5 &= b;
            precompT.V6 &= b;
            precompT.V7 &= b;
            precompT.V8 &= b;
            precompT.V9 &= b;
            f.V0 = f.V0 ^ precompT.V0;
            f.V1 = f.V1 ^ precompT.V1;
            f.V2 = f.V2 ^ precompT.V2;
            f.V3 = f.V3 ^ precompT.V3;
            f.V4 = f.V4 ^ precompT.V4;
            f.V5 = f.V5 ^ precompT.V5;
            f.V6 = f.V6 ^ precompT.V6;
            f.V7 = f.V7 ^ precompT.V7;
            f.V8 = f.V8 ^ precompT.V8;
            f.V9 = f.V9 ^ precompT.V9;
        }

        /// <summary>
        /// Sets all sixteen limbs to zero.
        /// </summary>
        internal static void FE448_Zero(ref TSBFieldElement448 h)
        {
            h.L0 = 0;
            h.L1 = 0;
            h.L2 = 0;
            h.L3 = 0;
            h.L4 = 0;
            h.L5 = 0;
            h.L6 = 0;
            h.L7 = 0;
            h.L8 = 0;
            h.L9 = 0;
            h.L10 = 0;
            h.L11 = 0;
            h.L12 = 0;
            h.L13 = 0;
            h.L14 = 0;
            h.L15 = 0;
        }

        /// <summary>
        /// Only the lowest limb is 1, giving the field value one.
        /// </summary>
        internal static void FE448_One(ref TSBFieldElement448 h)
        {
            h.L0 = 1;
            h.L1 = 0;
            h.L2 = 0;
            h.L3 = 0;
            h.L4 = 0;
            h.L5 = 0;
            h.L6 = 0;
            h.L7 = 0;
            h.L8 = 0;
            h.L9 = 0;
            h.L10 = 0;
            h.L11 = 0;
            h.L12 = 0;
            h.L13 = 0;
            h.L14 = 0;
            h.L15 = 0;
        }

        /// <summary>
        /// Splits a 64-bit value into the low-limb bits (through POINT448_MASK) and the bits from
        /// 28 upward in L1. L1 is not masked, so it only fits the limb width when x is below 2^56.
        /// </summary>
        internal static void FE448_Set(ref TSBFieldElement448 h, ulong x)
        {
            h.L0 = (uint)(x & POINT448_MASK);
            h.L1 = (uint)(x >> 28);
            h.L2 = 0;
            h.L3 = 0;
            h.L4 = 0;
            h.L5 = 0;
            h.L6 = 0;
            h.L7 = 0;
            h.L8 = 0;
            h.L9 = 0;
            h.L10 = 0;
            h.L11 = 0;
            h.L12 = 0;
            h.L13 = 0;
            h.L14 = 0;
            h.L15 = 0;
        }

        /// <summary>
        /// A struct assignment, so h gets its own limb values.
        /// </summary>
        internal static void FE448_Copy(ref TSBFieldElement448 h, TSBFieldElement448 f)
        {
            h = f;
        }

        /// <summary>
        /// Adds Amt times a fixed limb pattern: POINT448_MASK·Amt to every limb, with L8 getting
        /// Amt less. This raises every limb so later subtractions of normal-sized limbs do not wrap
        /// below zero. The caller must keep the limbs from overflowing 32 bits.
        /// </summary>
        internal static void FE448_Bias(ref TSBFieldElement448 h, uint Amt)
        {
            uint tempVar = POINT448_MASK * Amt;
            h.L0 += tempVar;
            h.L1 += tempVar;
            h.L2 += tempVar;
            h.L3 += tempVar;
            h.L4 += tempVar;
            h.L5 += tempVar;
            h.L6 += tempVar;
            h.L7 += tempVar;
            h.L8 += tempVar;
            h.L8 -= Amt;
            h.L9 += tempVar;
            h.L10 += tempVar;
            h.L11 += tempVar;
            h.L12 += tempVar;
            h.L13 += tempVar;
            h.L14 += tempVar;
            h.L15 += tempVar;
        }

        /// <summary>
        /// Runs a single carry pass: each limb keeps its masked low bits and gains the bits of the
        /// limb below from 28 upward. Limbs are handled from L15 down, so each uses the lower
        /// limb's value from before this pass. The results can still slightly exceed 28 bits, so
        /// this is not a full reduction.
        /// </summary>
        internal static void FE448_Reduce(ref TSBFieldElement448 h)
        {
            // The carry out of L15 is worth 2^448. It is folded into both L0 and L8 (bit 224),
            // matching 2^448 ≡ 2^224 + 1 in this field. It is read before L15 is overwritten.
            uint tempVar = h.L15 >> 28;
            h.L8 += tempVar;
            h.L15 = (h.L15 & POINT448_MASK) + (h.L14 >> 28);
            h.L14 = (h.L14 & POINT448_MASK) + (h.L13 >> 28);
            h.L13 = (h.L13 & POINT448_MASK) + (h.L12 >> 28);
            h.L12 = (h.L12 & POINT448_MASK) + (h.L11 >> 28);
            h.L11 = (h.L11 & POINT448_MASK) + (h.L10 >> 28);
            h.L10 = (h.L10 & POINT448_MASK) + (h.L9 >> 28);
            h.L9 = (h.L9 & POINT448_MASK) + (h.L8 >> 28);
            h.L8 = (h.L8 & POINT448_MASK) + (h.L7 >> 28);
            h.L7 = (h.L7 & POINT448_MASK) + (h.L6 >> 28);
            h.L6 = (h.L6 & POINT448_MASK) + (h.L5 >> 28);
            h.L5 = (h.L5 & POINT448_MASK) + (h.L4 >> 28);
            h.L4 = (h.L4 & POINT448_MASK) + (h.L3 >> 28);
            h.L3 = (h.L3 & POINT448_MASK) + (h.L2 >> 28);
            h.L2 = (h.L2 & POINT448_MASK) + (h.L1 >> 28);
            h.L1 = (h.L1 & POINT448_MASK) + (h.L0 >> 28);
            h.L0 = (h.L0 & POINT448_MASK) + tempVar;
        }

        /// <summary>
        /// Computes f - g limb by limb. POINT448_MASK2 is added first so no limb goes negative as
        /// an unsigned value. This holds while g's limbs stay at or below that constant (L8 keeps
        /// two less headroom after the -2).
        /// </summary>
        internal static void FE448_Sub(ref TSBFieldElement448 h, TSBFieldElement448 f, TSBFieldElement448 g)
        {
            h.L0 = POINT448_MASK2 + f.L0 - g.L0;
            h.L1 = POINT448_MASK2 + f.L1 - g.L1;
            h.L2 = POINT448_MASK2 + f.L2 - g.L2;
            h.L3 = POINT448_MASK2 + f.L3 - g.L3;
            h.L4 = POINT448_MASK2 + f.L4 - g.L4;
            h.L5 = POINT448_MASK2 + f.L5 - g.L5;
            h.L6 = POINT448_MASK2 + f.L6 - g.L6;
            h.L7 = POINT448_MASK2 + f.L7 - g.L7;
            h.L8 = POINT448_MASK2 + f.L8 - g.L8;
            h.L9 = POINT448_MASK2 + f.L9 - g.L9;
            h.L10 = POINT448_MASK2 + f.L10 - g.L10;
            h.L11 = POINT448_MASK2 + f.L11 - g.L11;
            h.L12 = POINT448_MASK2 + f.L12 - g.L12;
            h.L13 = POINT448_MASK2 + f.L13 - g.L13;
            h.L14 = POINT448_MASK2 + f.L14 - g.L14;
            h.L15 = POINT448_MASK2 + f.L15 - g.L15;
            // The extra -2 on L8 keeps the added bias in the same limb shape FE448_Bias uses.
            h.L8 -= 2;
            FE448_Reduce(ref h);
        }

        /// <summary>
        /// Adds without any bias; FE448_Reduce then carries once, so the inputs should already have
        /// limbs near 28 bits to keep sums under 32 bits.
        /// </summary>
        internal static void FE448_Add(ref TSBFieldElement448 h, TSBFieldElement448 f, TSBFieldElement448 g)
        {
            h.L0 = f.L0 + g.L0;
            h.L1 = f.L1 + g.L1;
            h.L2 = f.L2 + g.L2;
            h.L3 = f.L3 + g.L3;
            h.L4 = f.L4 + g.L4;
            h.L5 = f.L5 + g.L5;
            h.L6 = f.L6 + g.L6;
            h.L7 = f.L7 + g.L7;
            h.L8 = f.L8 + g.L8;
            h.L9 = f.L9 + g.L9;
            h.L10 = f.L10 + g.L10;
            h.L11 = f.L11 + g.L11;
            h.L12 = f.L12 + g.L12;
            h.L13 = f.L13 + g.L13;
            h.L14 = f.L14 + g.L14;
            h.L15 = f.L15 + g.L15;
            FE448_Reduce(ref h);
        }

        /// <summary>
        /// Adds a small word to L0 and carries only into L1; L1 is not carried further. x should be
        /// small enough that L1 stays within range.
        /// </summary>
        internal static void FE448_AddW(ref TSBFieldElement448 h, uint x)
        {
            h.L0 += x;
            h.L1 += h.L0 >> 28;
            h.L0 &= POINT448_MASK;
        }

        /// <summary>
        /// L0 may wrap below zero after the subtraction. Adding one bias pattern brings it back in
        /// range modulo 2^32, and the reduce then spreads the carries.
        /// </summary>
        internal static void FE448_SubW(ref TSBFieldElement448 h, uint x)
        {
            h.L0 -= x;
            FE448_Bias(ref h, 1);
            FE448_Reduce(ref h);
        }

        /// <summary>
        /// Computes 0 - g using the same biased form as FE448_Sub, so every limb stays non-negative
        /// before the carry pass.
        /// </summary>
        internal static void FE448_Neg(ref TSBFieldElement448 h, TSBFieldElement448 g) 
        {
            h.L0 = POINT448_MASK2 - g.L0;
            h.L1 = POINT448_MASK2 - g.L1;
            h.L2 = POINT448_MASK2 - g.L2;
            h.L3 = POINT448_MASK2 - g.L3;
            h.L4 = POINT448_MASK2 - g.L4;
            h.L5 = POINT448_MASK2 - g.L5;
            h.L6 = POINT448_MASK2 - g.L6;
	        h.L7 = POINT448_MASK2 - g.L7;
            h.L8 = POINT448_MASK2 - g.L8;
            h.L9 = POINT448_MASK2 - g.L9;
            h.L10 = POINT448_MASK2 - g.L10;
            h.L11 = POINT448_MASK2 - g.L11;
            h.L12 = POINT448_MASK2 - g.L12;
            h.L13 = POINT448_MASK2 - g.L13;
            h.L14 = POINT448_MASK2 - g.L14;
            h.L15 = POINT448_MASK2 - g.L15;
	        h.L8 -= 2;
            FE448_Reduce(ref h);
        }

        /// <summary>
        /// DoSwap must be 0 or 1. It becomes an all-zero or all-ones mask, and each limb pair is
        /// exchanged through a masked XOR difference, so the same operations run either way.
        /// </summary>
        internal static void FE448_CondSwap(ref TSBFieldElement448 f, ref TSBFieldElement448 g, uint DoSwap)
        {
            // Unary minus turns 1 into 0xFFFFFFFF and leaves 0 as 0.
            DoSwap = (uint)-DoSwap;
            uint t = (f.L0 ^ g.L0) & DoSwap;
            f.L0 ^= t;
            g.L0 ^= t;
            t = (f.L1 ^ g.L1) & DoSwap;
            f.L1 ^= t;
            g.L1 ^= t;
            t = (f.L2 ^ g.L2) & DoSwap;
            f.L2 ^= t;
            g.L2 ^= t;
            t = (f.L3 ^ g.L3) & DoSwap;
            f.L3 ^= t;
            g.L3 ^= t;
            t = (f.L4 ^ g.L4) & DoSwap;
            f.L4 ^= t;
            g.L4 ^= t;
            t = (f.L5 ^ g.L5) & DoSwap;
            f.L5 ^= t;
            g.L5 ^= t;
            t = (f.L6 ^ g.L6) & DoSwap;
            f.L6 ^= t;
            g.L6 ^= t;
            t = (f.L7 ^ g.L7) & DoSwap;
            f.L7 ^= t;
            g.L7 ^= t;
            t = (f.L8 ^ g.L8) & DoSwap;
            f.L8 ^= t;
            g.L8 ^= t;
            t = (f.L9 ^ g.L9) & DoSwap;
            f.L9 ^= t;
            g.L9 ^= t;
            t = (f.L10 ^ g.L10) & DoSwap;
            f.L10 ^= t;
            g.L10 ^= t;
            t = (f.L11 ^ g.L11) & DoSwap;
            f.L11 ^= t;
            g.L11 ^= t;
            t = (f.L12 ^ g.L12) & DoSwap;
            f.L12 ^= t;
            g.L12 ^= t;
            t = (f.L13 ^ g.L13) & DoSwap;
            f.L13 ^= t;
            g.L13 ^= t;
            t = (f.L14 ^ g.L14) & DoSwap;
            f.L14 ^= t;
            g.L14 ^= t;
            t = (f.L15 ^ g.L15) & DoSwap;
            f.L15 ^= t;
            g.L15 ^= t;
        }

        /// <summary>
        /// Picks either a or its negation without branching. Unlike FE448_CondSwap, doNegate is
        /// used directly as the mask, so callers must pass 0 or 0xFFFFFFFF rather than 0 or 1.
        /// </summary>
        internal static void FE448_CondNeg(ref TSBFieldElement448 a, uint doNegate)
        {
            TSBFieldElement448 n = default;
            // The negation is computed every time, whichever branch is chosen. Two more bias
            // patterns are added to it, and no reduction follows.
            FE448_Neg(ref n, a); 
            FE448_Bias(ref n, 2);
            // Each limb keeps a's bits where the mask is clear and the negation's bits where it is
            // set.
            a.L0 = (a.L0 & ~doNegate) | (n.L0 & doNegate);
            a.L1 = (a.L1 & ~doNegate) | (n.L1 & doNegate);
            a.L2 = (a.L2 & ~doNegate) | (n.L2 & doNegate);
            a.L3 = (a.L3 & ~doNegate) | (n.L3 & doNegate);
            a.L4 = (a.L4 & ~doNegate) | (n.L4 & doNegate);
            a.L5 = (a.L5 & ~doNegate) | (n.L5 & doNegate);
            a.L6 = (a.L6 & ~doNegate) | (n.L6 & doNegate);
            a.L7 = (a.L7 & ~doNegate) | (n.L7 & doNegate);
            a.L8 = (a.L8 & ~doNegate) | (n.L8 & doNegate);
            a.L9 = (a.L9 & ~doNegate) | (n.L9 & doNegate);
            a.L10 = (a.L10 & ~doNegate) | (n.L10 & doNegate);
            a.L11 = (a.L11 & ~doNegate) | (n.L11 & doNegate);
            a.L12 = (a.L12 & ~doNegate) | (n.L12 & doNegate);
            a.L13 = (a.L13 & ~doNegate) | (n.L13 & doNegate);
            a.L14 = (a.L14 & ~doNegate) | (n.L14 & doNegate);
            a.L15 = (a.L15 & ~doNegate) | (n.L15 & doNegate);
        }
    }
