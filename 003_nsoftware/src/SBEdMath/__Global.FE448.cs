/*
 * Arithmetic modulo p = 2^448 − 2^224 − 1, with each value held in a TSBFieldElement448 as sixteen
 * 28-bit limbs: L0..L7 form the low half and L8..L15 the half weighted by 2^224. Overflow past
 * 2^448 is folded back as 2^224 + 1, adding the excess at both L0 and L8. FE448_Mul and FE448_MulW
 * therefore return values that keep this limb layout but can sit slightly above 28 bits per limb
 * or above p. FE448_StrongReduce turns such a value into its canonical form, and FE448_IsZero
 * depends on it. Inversion, inverse square root and batch inversion are built only from fixed
 * chains of Square448 and FE448_Mul.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using SBConstants;
using SBUtils;
using SBCustomCertStorage;

namespace SBEdMath
{
#pragma warning disable
	public partial class __Global
	{
		/// <summary>
		/// Brings h to its canonical value in [0, p) in place. It first folds the top bits of L15
		/// back in, then subtracts p once with a running signed borrow, then adds p back under a
		/// mask taken from the final borrow. Because p is subtracted only once, the folded value
		/// must be below 2p for the result to be fully reduced. Example: if h equals p, every limb
		/// subtracts to zero with no borrow and the result is 0. If h is 1, the borrow ends at −1
		/// and adding p back restores 1.
		/// </summary>
		internal static void FE448_StrongReduce(ref TSBFieldElement448 h)
		{
			UInt64 carry;
			Int64 V;
			uint addend;
			uint addend8;
			// Bits of L15 above 28 stand for multiples of 2^448, which is congruent to 2^224 + 1,
			// so they are added at limb 8 (2^224) and at limb 0 (1).
			h.L8 = h.L8 + ((h.L15) >> 28);
			h.L0 = h.L0 + ((h.L15) >> 28);
			h.L15 = (((uint)(h.L15)) & POINT448_MASK);
			// V is signed so that it can go negative while p is subtracted; the arithmetic shift
			// right by 28 moves a borrow of −1 into the next limb.
			V = 0;
			V = (V + ((Int64)(UInt64)(h.L0))) - 0xfffffff;
			h.L0 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L1))) - 0xfffffff;
			h.L1 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L2))) - 0xfffffff;
			h.L2 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L3))) - 0xfffffff;
			h.L3 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L4))) - 0xfffffff;
			h.L4 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L5))) - 0xfffffff;
			h.L5 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L6))) - 0xfffffff;
			h.L6 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L7))) - 0xfffffff;
			h.L7 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			// p has every limb equal to 0xfffffff except limb 8, which is 0xffffffe, so this step
			// subtracts one less than the others.
			V = (V + ((Int64)(UInt64)(h.L8))) - 0xfffffff + 1;
			h.L8 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L9))) - 0xfffffff;
			h.L9 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L10))) - 0xfffffff;
			h.L10 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L11))) - 0xfffffff;
			h.L11 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L12))) - 0xfffffff;
			h.L12 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L13))) - 0xfffffff;
			h.L13 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L14))) - 0xfffffff;
			h.L14 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			V = (V + ((Int64)(UInt64)(h.L15))) - 0xfffffff;
			h.L15 = (uint)((UInt64)(V & 0xfffffff));
			V = V >> 28;
			// After the last limb, V is 0 if h was at least p, so the subtraction stands, or −1 if
			// it borrowed. Masking turns it into 0, or into p's limb values (0xfffffff, or
			// 0xffffffe for limb 8), without a branch.
			addend = (uint)((UInt64)(V & 0xfffffff));
			addend8 = (uint)((UInt64)(V & 0xffffffe));
			// Adds back either 0 or p with carries. When p is added, the carry out of L15 cancels
			// the earlier borrow, so it is shifted out and dropped.
			carry = 0;
			carry = (carry + h.L0) + addend;
			h.L0 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L1 + addend;
			h.L1 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L2 + addend;
			h.L2 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L3 + addend;
			h.L3 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L4 + addend;
			h.L4 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L5 + addend;
			h.L5 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L6 + addend;
			h.L6 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L7 + addend;
			h.L7 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L8 + addend8;
			h.L8 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L9 + addend;
			h.L9 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L10 + addend;
			h.L10 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L11 + addend;
			h.L11 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L12 + addend;
			h.L12 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L13 + addend;
			h.L13 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L14 + addend;
			h.L14 = (uint)((UInt64)(carry & 0xfffffff));
			carry = (carry >> 28) + h.L15 + addend;
			h.L15 = (uint)((UInt64)(carry & 0xfffffff));
			carry = carry >> 28;
		}

		/// <summary>
		/// Returns 0xffffffff when a is congruent to zero mod p and 0 otherwise, so the result can
		/// be used directly as a bit mask. It works on a reduced copy, so the caller's value is
		/// left unchanged.
		/// </summary>
		internal static uint FE448_IsZero(TSBFieldElement448 a)
		{
			TSBFieldElement448 b;
			uint c;
			TSBFieldElement448 zero;
			zero = new TSBFieldElement448();
			b = zero;
			__Global.FE448_Copy(ref b, a);
			__Global.FE448_StrongReduce(ref b);
			// After the strong reduction, only the canonical zero has every limb clear. p itself
			// reduces to zero, so it is treated as zero here too.
			c = (uint)(((((((((((((((b.L0 | b.L1) | b.L2) | b.L3) | b.L4) | b.L5) | b.L6) | b.L7) | b.L8) | b.L9) | b.L10) | b.L11) | b.L12) | b.L13) | b.L14) | b.L15);
			uint result;
			if (c == 0)
			{
				result = 0xffffffff;
			}
			else
			{
				result = 0;
			}
			return result;
		}


		/// <summary>
		/// Sets h = f·g mod p using one Karatsuba step on the two halves. With X = 2^224 and X^2 ≡
		/// X + 1, the product is f0g0 + f1g1 + ((f0+f1)(g0+g1) − f0g0)·X. lo gathers column i of
		/// the low result and c gathers column i+8. The limbs are assumed to be near 28 bits so
		/// that the 64-bit sums do not overflow. h is written while f and g are still being read,
		/// so every caller here passes an output variable distinct from both inputs.
		/// </summary>
		internal static void FE448_Mul(ref TSBFieldElement448 h, TSBFieldElement448 f, TSBFieldElement448 g)
		{
			UInt64 lo = 0;
			UInt64 c = 0;
			UInt64 d;
			// fs and gs are the half sums f0+f1 and g0+g1 used for the middle Karatsuba term. Only
			// their limbs 0..7 are filled.
			TSBFieldElement448 fs = new TSBFieldElement448();
			fs.L0 = f.L0 + f.L8;
			fs.L1 = f.L1 + f.L9;
			fs.L2 = f.L2 + f.L10;
			fs.L3 = f.L3 + f.L11;
			fs.L4 = f.L4 + f.L12;
			fs.L5 = f.L5 + f.L13;
			fs.L6 = f.L6 + f.L14;
			fs.L7 = f.L7 + f.L15;
			TSBFieldElement448 gs = new TSBFieldElement448();
			gs.L0 = g.L0 + g.L8;
			gs.L1 = g.L1 + g.L9;
			gs.L2 = g.L2 + g.L10;
			gs.L3 = g.L3 + g.L11;
			gs.L4 = g.L4 + g.L12;
			gs.L5 = g.L5 + g.L13;
			gs.L6 = g.L6 + g.L14;
			gs.L7 = g.L7 + g.L15;
			// Each column has two passes. The first covers products whose limb indices sum to i: d
			// holds the f0g0 part, which c must lose and lo must gain. The second covers index
			// sums of i+8, which wrap past X and are folded back in through the same identity.
			d = 0;
			d = d + ((UInt64)((UInt64)(f.L0)) * (UInt64)((UInt64)(g.L0)));
			c = c + ((UInt64)((UInt64)(fs.L0)) * (UInt64)((UInt64)(gs.L0)));
			lo = lo + ((UInt64)((UInt64)(f.L8)) * (UInt64)((UInt64)(g.L8)));
			// The unsigned subtractions here and in the wrap pass can underflow for a moment. The
			// result is still correct because UInt64 arithmetic wraps, and the later additions
			// make each column's final total non-negative.
			c = c - d;
			lo = lo + d;
			d = 0;
			lo = lo - ((UInt64)((UInt64)(f.L7)) * (UInt64)((UInt64)(g.L1)));
			d = d + ((UInt64)((UInt64)(fs.L7)) * (UInt64)((UInt64)(gs.L1)));
			c = c + ((UInt64)((UInt64)(f.L15)) * (UInt64)((UInt64)(g.L9)));
			lo = lo - ((UInt64)((UInt64)(f.L6)) * (UInt64)((UInt64)(g.L2)));
			d = d + ((UInt64)((UInt64)(fs.L6)) * (UInt64)((UInt64)(gs.L2)));
			c = c + ((UInt64)((UInt64)(f.L14)) * (UInt64)((UInt64)(g.L10)));
			lo = lo - ((UInt64)((UInt64)(f.L5)) * (UInt64)((UInt64)(g.L3)));
			d = d + ((UInt64)((UInt64)(fs.L5)) * (UInt64)((UInt64)(gs.L3)));
			c = c + ((UInt64)((UInt64)(f.L13)) * (UInt64)((UInt64)(g.L11)));
			lo = lo - ((UInt64)((UInt64)(f.L4)) * (UInt64)((UInt64)(g.L4)));
			d = d + ((UInt64)((UInt64)(fs.L4)) * (UInt64)((UInt64)(gs.L4)));
			c = c + ((UInt64)((UInt64)(f.L12)) * (UInt64)((UInt64)(g.L12)));
			lo = lo - ((UInt64)((UInt64)(f.L3)) * (UInt64)((UInt64)(g.L5)));
			d = d + ((UInt64)((UInt64)(fs.L3)) * (UInt64)((UInt64)(gs.L5)));
			c = c + ((UInt64)((UInt64)(f.L11)) * (UInt64)((UInt64)(g.L13)));
			lo = lo - ((UInt64)((UInt64)(f.L2)) * (UInt64)((UInt64)(g.L6)));
			d = d + ((UInt64)((UInt64)(fs.L2)) * (UInt64)((UInt64)(gs.L6)));
			c = c + ((UInt64)((UInt64)(f.L10)) * (UInt64)((UInt64)(g.L14)));
			lo = lo - ((UInt64)((UInt64)(f.L1)) * (UInt64)((UInt64)(g.L7)));
			d = d + ((UInt64)((UInt64)(fs.L1)) * (UInt64)((UInt64)(gs.L7)));
			c = c + ((UInt64)((UInt64)(f.L9)) * (UInt64)((UInt64)(g.L15)));
			// In the wrap pass, d holds the wrapped (f0+f1)(g0+g1) terms. They count once toward
			// the low column and once toward the high column because X^2 ≡ X + 1.
			c = c + d;
			lo = lo + d;
			// Column i yields limb i of the result from lo and limb i+8 from c. The part above 28
			// bits carries into the next column.
			h.L0 = (uint)((UInt64)(lo & POINT448_MASK));
			h.L8 = (uint)((UInt64)(c & POINT448_MASK));
			lo = lo >> 28;
			c = c >> 28;
			d = 0;
			d = d + ((UInt64)((UInt64)(f.L1)) * (UInt64)((UInt64)(g.L0)));
			c = c + ((UInt64)((UInt64)(fs.L1)) * (UInt64)((UInt64)(gs.L0)));
			lo = lo + ((UInt64)((UInt64)(f.L9)) * (UInt64)((UInt64)(g.L8)));
			d = d + ((UInt64)((UInt64)(f.L0)) * (UInt64)((UInt64)(g.L1)));
			c = c + ((UInt64)((UInt64)(fs.L0)) * (UInt64)((UInt64)(gs.L1)));
			lo = lo + ((UInt64)((UInt64)(f.L8)) * (UInt64)((UInt64)(g.L9)));
			c = c - d;
			lo = lo + d;
			d = 0;
			lo = lo - ((UInt64)((UInt64)(f.L7)) * (UInt64)((UInt64)(g.L2)));
			d = d + ((UInt64)((UInt64)(fs.L7)) * (UInt64)((UInt64)(gs.L2)));
			c = c + ((UInt64)((UInt64)(f.L15)) * (UInt64)((UInt64)(g.L10)));
			lo = lo - ((UInt64)((UInt64)(f.L6)) * (UInt64)((UInt64)(g.L3)));
			d = d + ((UInt64)((UInt64)(fs.L6)) * (UInt64)((UInt64)(gs.L3)));
			c = c + ((UInt64)((UInt64)(f.L14)) * (UInt64)((UInt64)(g.L11)));
			lo = lo - ((UInt64)((UInt64)(f.L5)) * (UInt64)((UInt64)(g.L4)));
			d = d + ((UInt64)((UInt64)(fs.L5)) * (UInt64)((UInt64)(gs.L4)));
			c = c + ((UInt64)((UInt64)(f.L13)) * (UInt64)((UInt64)(g.L12)));
			lo = lo - ((UInt64)((UInt64)(f.L4)) * (UInt64)((UInt64)(g.L5)));
			d = d + ((UInt64)((UInt64)(fs.L4)) * (UInt64)((UInt64)(gs.L5)));
			c = c + ((UInt64)((UInt64)(f.L12)) * (UInt64)((UInt64)(g.L13)));
			lo = lo - ((UInt64)((UInt64)(f.L3)) * (UInt64)((UInt64)(g.L6)));
			d = d + ((UInt64)((UInt64)(fs.L3)) * (UInt64)((UInt64)(gs.L6)));
			c = c + ((UInt64)((UInt64)(f.L11)) * (UInt64)((UInt64)(g.L14)));
			lo = lo - ((UInt64)((UInt64)(f.L2)) * (UInt64)((UInt64)(g.L7)));
			d = d + ((UInt64)((UInt64)(fs.L2)) * (UInt64)((UInt64)(gs.L7)));
			c = c + ((UInt64)((UInt64)(f.L10)) * (UInt64)((UInt64)(g.L15)));
			c = c + d;
			lo = lo + d;
			h.L1 = (uint)((UInt64)(lo & POINT448_MASK));
			h.L9 = (uint)((UInt64)(c & POINT448_MASK));
			lo = lo >> 28;
			c = c >> 28;
			d = 0;
			d = d + ((UInt64)((UInt64)(f.L2)) * (UInt64)((UInt64)(g.L0)));
			c = c + ((UInt64)((UInt64)(fs.L2)) * (UInt64)((UInt64)(gs.L0)));
			lo = lo + ((UInt64)((UInt64)(f.L10)) * (UInt64)((UInt64)(g.L8)));
			d = d + ((UInt64)((UInt64)(f.L1)) * (UInt64)((UInt64)(g.L1)));
			c = c + ((UInt64)((UInt64)(fs.L1)) * (UInt64)((UInt64)(gs.L1)));
			lo = lo + ((UInt64)((UInt64)(f.L9)) * (UInt64)((UInt64)(g.L9)));
			d = d + ((UInt64)((UInt64)(f.L0)) * (UInt64)((UInt64)(g.L2)));
			c = c + ((UInt64)((UInt64)(fs.L0)) * (UInt64)((UInt64)(gs.L2)));
			lo = lo + ((UInt64)((UInt64)(f.L8)) * (UInt64)((UInt64)(g.L10)));
			c = c - d;
			lo = lo + d;
			d = 0;
			lo = lo - ((UInt64)((UInt64)(f.L7)) * (UInt64)((UInt64)(g.L3)));
			d = d + ((UInt64)((UInt64)(fs.L7)) * (UInt64)((UInt64)(gs.L3)));
			c = c + ((UInt64)((UInt64)(f.L15)) * (UInt64)((UInt64)(g.L11)));
			lo = lo - ((UInt64)((UInt64)(f.L6)) * (UInt64)((UInt64)(g.L4)));
			d = d + ((UInt64)((UInt64)(fs.L6)) * (UInt64)((UInt64)(gs.L4)));
			c = c + ((UInt64)((UInt64)(f.L14)) * (UInt64)((UInt64)(g.L12)));
			lo = lo - ((UInt64)((UInt64)(f.L5)) * (UInt64)((UInt64)(g.L5)));
			d = d + ((UInt64)((UInt64)(fs.L5)) * (UInt64)((UInt64)(gs.L5)));
			c = c + ((UInt64)((UInt64)(f.L13)) * (UInt64)((UInt64)(g.L13)));
			lo = lo - ((UInt64)((UInt64)(f.L4)) * (UInt64)((UInt64)(g.L6)));
			d = d + ((UInt64)((UInt64)(fs.L4)) * (UInt64)((UInt64)(gs.L6)));
			c = c + ((UInt64)((UInt64)(f.L12)) * (UInt64)((UInt64)(g.L14)));
			lo = lo - ((UInt64)((UInt64)(f.L3)) * (UInt64)((UInt64)(g.L7)));
			d = d + ((UInt64)((UInt64)(fs.L3)) * (UInt64)((UInt64)(gs.L7)));
			c = c + ((UInt64)((UInt64)(f.L11)) * (UInt64)((UInt64)(g.L15)));
			c = c + d;
			lo = lo + d;
			h.L2 = (uint)((UInt64)(lo & POINT448_MASK));
			h.L10 = (uint)((UInt64)(c & POINT448_MASK));
			lo = lo >> 28;
			c = c >> 28;
			d = 0;
			d = d + ((UInt64)((UInt64)(f.L3)) * (UInt64)((UInt64)(g.L0)));
			c = c + ((UInt64)((UInt64)(fs.L3)) * (UInt64)((UInt64)(gs.L0)));
			lo = lo + ((UInt64)((UInt64)(f.L11)) * (UInt64)((UInt64)(g.L8)));
			d = d + ((UInt64)((UInt64)(f.L2)) * (UInt64)((UInt64)(g.L1)));
			c = c + ((UInt64)((UInt64)(fs.L2)) * (UInt64)((UInt64)(gs.L1)));
			lo = lo + ((UInt64)((UInt64)(f.L10)) * (UInt64)((UInt64)(g.L9)));
			d = d + ((UInt64)((UInt64)(f.L1)) * (UInt64)((UInt64)(g.L2)));
			c = c + ((UInt64)((UInt64)(fs.L1)) * (UInt64)((UInt64)(gs.L2)));
			lo = lo + ((UInt64)((UInt64)(f.L9)) * (UInt64)((UInt64)(g.L10)));
			d = d + ((UInt64)((UInt64)(f.L0)) * (UInt64)((UInt64)(g.L3)));
			c = c + ((UInt64)((UInt64)(fs.L0)) * (UInt64)((UInt64)(gs.L3)));
			lo = lo + ((UInt64)((UInt64)(f.L8)) * (UInt64)((UInt64)(g.L11)));
			c = c - d;
			lo = lo + d;
			d = 0;
			lo = lo - ((UInt64)((UInt64)(f.L7)) * (UInt64)((UInt64)(g.L4)));
			d = d + ((UInt64)((UInt64)(fs.L7)) * (UInt64)((UInt64)(gs.L4)));
			c = c + ((UInt64)((UInt64)(f.L15)) * (UInt64)((UInt64)(g.L12)));
			lo = lo - ((UInt64)((UInt64)(f.L6)) * (UInt64)((UInt64)(g.L5)));
			d = d + ((UInt64)((UInt64)(fs.L6)) * (UInt64)((UInt64)(gs.L5)));
			c = c + ((UInt64)((UInt64)(f.L14)) * (UInt64)((UInt64)(g.L13)));
			lo = lo - ((UInt64)((UInt64)(f.L5)) * (UInt64)((UInt64)(g.L6)));
			d = d + ((UInt64)((UInt64)(fs.L5)) * (UInt64)((UInt64)(gs.L6)));
			c = c + ((UInt64)((UInt64)(f.L13)) * (UInt64)((UInt64)(g.L14)));
			lo = lo - ((UInt64)((UInt64)(f.L4)) * (UInt64)((UInt64)(g.L7)));
			d = d + ((UInt64)((UInt64)(fs.L4)) * (UInt64)((UInt64)(gs.L7)));
			c = c + ((UInt64)((UInt64)(f.L12)) * (UInt64)((UInt64)(g.L15)));
			c = c + d;
			lo = lo + d;
			h.L3 = (uint)((UInt64)(lo & POINT448_MASK));
			h.L11 = (uint)((UInt64)(c & POINT448_MASK));
			lo = lo >> 28;
			c = c >> 28;
			d = 0;
			d = d + ((UInt64)((UInt64)(f.L4)) * (UInt64)((UInt64)(g.L0)));
			c = c + ((UInt64)((UInt64)(fs.L4)) * (UInt64)((UInt64)(gs.L0)));
			lo = lo + ((UInt64)((UInt64)(f.L12)) * (UInt64)((UInt64)(g.L8)));
			d = d + ((UInt64)((UInt64)(f.L3)) * (UInt64)((UInt64)(g.L1)));
			c = c + ((UInt64)((UInt64)(fs.L3)) * (UInt64)((UInt64)(gs.L1)));
			lo = lo + ((UInt64)((UInt64)(f.L11)) * (UInt64)((UInt64)(g.L9)));
			d = d + ((UInt64)((UInt64)(f.L2)) * (UInt64)((UInt64)(g.L2)));
			c = c + ((UInt64)((UInt64)(fs.L2)) * (UInt64)((UInt64)(gs.L2)));
			lo = lo + ((UInt64)((UInt64)(f.L10)) * (UInt64)((UInt64)(g.L10)));
			d = d + ((UInt64)((UInt64)(f.L1)) * (UInt64)((UInt64)(g.L3)));
			c = c + ((UInt64)((UInt64)(fs.L1)) * (UInt64)((UInt64)(gs.L3)));
			lo = lo + ((UInt64)((UInt64)(f.L9)) * (UInt64)((UInt64)(g.L11)));
			d = d + ((UInt64)((UInt64)(f.L0)) * (UInt64)((UInt64)(g.L4)));
			c = c + ((UInt64)((UInt64)(fs.L0)) * (UInt64)((UInt64)(gs.L4)));
			lo = lo + ((UInt64)((UInt64)(f.L8)) * (UInt64)((UInt64)(g.L12)));
			c = c - d;
			lo = lo + d;
			d = 0;
			lo = lo - ((UInt64)((UInt64)(f.L7)) * (UInt64)((UInt64)(g.L5)));
			d = d + ((UInt64)((UInt64)(fs.L7)) * (UInt64)((UInt64)(gs.L5)));
			c = c + ((UInt64)((UInt64)(f.L15)) * (UInt64)((UInt64)(g.L13)));
			lo = lo - ((UInt64)((UInt64)(f.L6)) * (UInt64)((UInt64)(g.L6)));
			d = d + ((UInt64)((UInt64)(fs.L6)) * (UInt64)((UInt64)(gs.L6)));
			c = c + ((UInt64)((UInt64)(f.L14)) * (UInt64)((UInt64)(g.L14)));
			lo = lo - ((UInt64)((UInt64)(f.L5)) * (UInt64)((UInt64)(g.L7)));
			d = d + ((UInt64)((UInt64)(fs.L5)) * (UInt64)((UInt64)(gs.L7)));
			c = c + ((UInt64)((UInt64)(f.L13)) * (UInt64)((UInt64)(g.L15)));
			c = c + d;
			lo = lo + d;
			h.L4 = (uint)((UInt64)(lo & POINT448_MASK));
			h.L12 = (uint)((UInt64)(c & POINT448_MASK));
			lo = lo >> 28;
			c = c >> 28;
			d = 0;
			d = d + ((UInt64)((UInt64)(f.L5)) * (UInt64)((UInt64)(g.L0)));
			c = c + ((UInt64)((UInt64)(fs.L5)) * (UInt64)((UInt64)(gs.L0)));
			lo = lo + ((UInt64)((UInt64)(f.L13)) * (UInt64)((UInt64)(g.L8)));
			d = d + ((UInt64)((UInt64)(f.L4)) * (UInt64)((UInt64)(g.L1)));
			c = c + ((UInt64)((UInt64)(fs.L4)) * (UInt64)((UInt64)(gs.L1)));
			lo = lo + ((UInt64)((UInt64)(f.L12)) * (UInt64)((UInt64)(g.L9)));
			d = d + ((UInt64)((UInt64)(f.L3)) * (UInt64)((UInt64)(g.L2)));
			c = c + ((UInt64)((UInt64)(fs.L3)) * (UInt64)((UInt64)(gs.L2)));
			lo = lo + ((UInt64)((UInt64)(f.L11)) * (UInt64)((UInt64)(g.L10)));
			d = d + ((UInt64)((UInt64)(f.L2)) * (UInt64)((UInt64)(g.L3)));
			c = c + ((UInt64)((UInt64)(fs.L2)) * (UInt64)((UInt64)(gs.L3)));
			lo = lo + ((UInt64)((UInt64)(f.L10)) * (UInt64)((UInt64)(g.L11)));
			d = d + ((UInt64)((UInt64)(f.L1)) * (UInt64)((UInt64)(g.L4)));
			c = c + ((UInt64)((UInt64)(fs.L1)) * (UInt64)((UInt64)(gs.L4)));
			lo = lo + ((UInt64)((UInt64)(f.L9)) * (UInt64)((UInt64)(g.L12)));
			d = d + ((UInt64)((UInt64)(f.L0)) * (UInt64)((UInt64)(g.L5)));
			c = c + ((UInt64)((UInt64)(fs.L0)) * (UInt64)((UInt64)(gs.L5)));
			lo = lo + ((UInt64)((UInt64)(f.L8)) * (UInt64)((UInt64)(g.L13)));
			c = c - d;
			lo = lo + d;
			d = 0;
			lo = lo - ((UInt64)((UInt64)(f.L7)) * (UInt64)((UInt64)(g.L6)));
			d = d + ((UInt64)((UInt64)(fs.L7)) * (UInt64)((UInt64)(gs.L6)));
			c = c + ((UInt64)((UInt64)(f.L15)) * (UInt64)((UInt64)(g.L14)));
			lo = lo - ((UInt64)((UInt64)(f.L6)) * (UInt64)((UInt64)(g.L7)));
			d = d + ((UInt64)((UInt64)(fs.L6)) * (UInt64)((UInt64)(gs.L7)));
			c = c + ((UInt64)((UInt64)(f.L14)) * (UInt64)((UInt64)(g.L15)));
			c = c + d;
			lo = lo + d;
			h.L5 = (uint)((UInt64)(lo & POINT448_MASK));
			h.L13 = (uint)((UInt64)(c & POINT448_MASK));
			lo = lo >> 28;
			c = c >> 28;
			d = 0;
			d = d + ((UInt64)((UInt64)(f.L6)) * (UInt64)((UInt64)(g.L0)));
			c = c + ((UInt64)((UInt64)(fs.L6)) * (UInt64)((UInt64)(gs.L0)));
			lo = lo + ((UInt64)((UInt64)(f.L14)) * (UInt64)((UInt64)(g.L8)));
			d = d + ((UInt64)((UInt64)(f.L5)) * (UInt64)((UInt64)(g.L1)));
			c = c + ((UInt64)((UInt64)(fs.L5)) * (UInt64)((UInt64)(gs.L1)));
			lo = lo + ((UInt64)((UInt64)(f.L13)) * (UInt64)((UInt64)(g.L9)));
			d = d + ((UInt64)((UInt64)(f.L4)) * (UInt64)((UInt64)(g.L2)));
			c = c + ((UInt64)((UInt64)(fs.L4)) * (UInt64)((UInt64)(gs.L2)));
			lo = lo + ((UInt64)((UInt64)(f.L12)) * (UInt64)((UInt64)(g.L10)));
			d = d + ((UInt64)((UInt64)(f.L3)) * (UInt64)((UInt64)(g.L3)));
			c = c + ((UInt64)((UInt64)(fs.L3)) * (UInt64)((UInt64)(gs.L3)));
			lo = lo + ((UInt64)((UInt64)(f.L11)) * (UInt64)((UInt64)(g.L11)));
			d = d + ((UInt64)((UInt64)(f.L2)) * (UInt64)((UInt64)(g.L4)));
			c = c + ((UInt64)((UInt64)(fs.L2)) * (UInt64)((UInt64)(gs.L4)));
			lo = lo + ((UInt64)((UInt64)(f.L10)) * (UInt64)((UInt64)(g.L12)));
			d = d + ((UInt64)((UInt64)(f.L1)) * (UInt64)((UInt64)(g.L5)));
			c = c + ((UInt64)((UInt64)(fs.L1)) * (UInt64)((UInt64)(gs.L5)));
			lo = lo + ((UInt64)((UInt64)(f.L9)) * (UInt64)((UInt64)(g.L13)));
			d = d + ((UInt64)((UInt64)(f.L0)) * (UInt64)((UInt64)(g.L6)));
			c = c + ((UInt64)((UInt64)(fs.L0)) * (UInt64)((UInt64)(gs.L6)));
			lo = lo + ((UInt64)((UInt64)(f.L8)) * (UInt64)((UInt64)(g.L14)));
			c = c - d;
			lo = lo + d;
			d = 0;
			lo = lo - ((UInt64)((UInt64)(f.L7)) * (UInt64)((UInt64)(g.L7)));
			d = d + ((UInt64)((UInt64)(fs.L7)) * (UInt64)((UInt64)(gs.L7)));
			c = c + ((UInt64)((UInt64)(f.L15)) * (UInt64)((UInt64)(g.L15)));
			c = c + d;
			lo = lo + d;
			h.L6 = (uint)((UInt64)(lo & POINT448_MASK));
			h.L14 = (uint)((UInt64)(c & POINT448_MASK));
			lo = lo >> 28;
			c = c >> 28;
			d = 0;
			d = d + ((UInt64)((UInt64)(f.L7)) * (UInt64)((UInt64)(g.L0)));
			c = c + ((UInt64)((UInt64)(fs.L7)) * (UInt64)((UInt64)(gs.L0)));
			lo = lo + ((UInt64)((UInt64)(f.L15)) * (UInt64)((UInt64)(g.L8)));
			d = d + ((UInt64)((UInt64)(f.L6)) * (UInt64)((UInt64)(g.L1)));
			c = c + ((UInt64)((UInt64)(fs.L6)) * (UInt64)((UInt64)(gs.L1)));
			lo = lo + ((UInt64)((UInt64)(f.L14)) * (UInt64)((UInt64)(g.L9)));
			d = d + ((UInt64)((UInt64)(f.L5)) * (UInt64)((UInt64)(g.L2)));
			c = c + ((UInt64)((UInt64)(fs.L5)) * (UInt64)((UInt64)(gs.L2)));
			lo = lo + ((UInt64)((UInt64)(f.L13)) * (UInt64)((UInt64)(g.L10)));
			d = d + ((UInt64)((UInt64)(f.L4)) * (UInt64)((UInt64)(g.L3)));
			c = c + ((UInt64)((UInt64)(fs.L4)) * (UInt64)((UInt64)(gs.L3)));
			lo = lo + ((UInt64)((UInt64)(f.L12)) * (UInt64)((UInt64)(g.L11)));
			d = d + ((UInt64)((UInt64)(f.L3)) * (UInt64)((UInt64)(g.L4)));
			c = c + ((UInt64)((UInt64)(fs.L3)) * (UInt64)((UInt64)(gs.L4)));
			lo = lo + ((UInt64)((UInt64)(f.L11)) * (UInt64)((UInt64)(g.L12)));
			d = d + ((UInt64)((UInt64)(f.L2)) * (UInt64)((UInt64)(g.L5)));
			c = c + ((UInt64)((UInt64)(fs.L2)) * (UInt64)((UInt64)(gs.L5)));
			lo = lo + ((UInt64)((UInt64)(f.L10)) * (UInt64)((UInt64)(g.L13)));
			d = d + ((UInt64)((UInt64)(f.L1)) * (UInt64)((UInt64)(g.L6)));
			c = c + ((UInt64)((UInt64)(fs.L1)) * (UInt64)((UInt64)(gs.L6)));
			lo = lo + ((UInt64)((UInt64)(f.L9)) * (UInt64)((UInt64)(g.L14)));
			d = d + ((UInt64)((UInt64)(f.L0)) * (UInt64)((UInt64)(g.L7)));
			c = c + ((UInt64)((UInt64)(fs.L0)) * (UInt64)((UInt64)(gs.L7)));
			lo = lo + ((UInt64)((UInt64)(f.L8)) * (UInt64)((UInt64)(g.L15)));
			c = c - d;
			lo = lo + d;
			h.L7 = (uint)((UInt64)(lo & POINT448_MASK));
			h.L15 = (uint)((UInt64)(c & POINT448_MASK));
			lo = lo >> 28;
			c = c >> 28;
			// The carry out of lo lands at 2^224, which is limb 8. The carry out of c lands at
			// 2^448 ≡ 2^224 + 1, so it is added both at limb 8 (through lo) and at limb 0.
			lo = lo + c;
			lo = lo + h.L8;
			c = c + h.L0;
			h.L8 = (uint)((UInt64)(lo & POINT448_MASK));
			h.L0 = (uint)((UInt64)(c & POINT448_MASK));
			// The last carries are added to L9 and L1 without being reduced further. These two
			// limbs can therefore exceed 28 bits, and the result may not be canonical until
			// FE448_StrongReduce is applied.
			h.L9 = h.L9 + ((uint)(lo >> 28));
			h.L1 = h.L1 + ((uint)(c >> 28));
		}


		/// <summary>
		/// Squares f by calling FE448_Mul with f as both inputs. h must still be a different
		/// variable from f.
		/// </summary>
		internal static void Square448(ref TSBFieldElement448 h, TSBFieldElement448 f)
		{
			__Global.FE448_Mul(ref h, f, f);
		}




		/// <summary>
		/// Sets c = a·b mod p for a single word b, with b split into a low 28-bit digit d and a
		/// high digit hi. Only bits 28..59 of b survive in hi because of the uint cast. The hi
		/// products are shifted up by one limb, and the same two-accumulator layout and final carry
		/// folding as in FE448_Mul is used.
		/// </summary>
		internal static void FE448_MulW(ref TSBFieldElement448 c, TSBFieldElement448 a, UInt64 b)
		{
			UInt64 V, V2;
			uint hi = (uint)(b >> 28);
			uint d = (uint)(((uint)b) & POINT448_MASK);
			V = ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L0))));
			V2 = ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L8))));
			// Shifting a by one limb moves a.L15 past 2^448, which is congruent to 2^224 + 1. So
			// hi·a.L15 is added at limb 0, and at limb 8 it joins hi·a.L7, the term that lands
			// there normally.
			V = V + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L15)));
			V2 = V2 + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)((a.L15) + (a.L7))));
			c.L0 = (uint)((UInt64)(V & POINT448_MASK));
			c.L8 = (uint)((UInt64)(V2 & POINT448_MASK));
			V = V >> 28;
			V2 = V2 >> 28;
			V = V + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L1))));
			V2 = V2 + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L9))));
			V = V + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L0)));
			V2 = V2 + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L8)));
			c.L1 = (uint)((UInt64)(V & POINT448_MASK));
			c.L9 = (uint)((UInt64)(V2 & POINT448_MASK));
			V = V >> 28;
			V2 = V2 >> 28;
			V = V + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L2))));
			V2 = V2 + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L10))));
			V = V + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L1)));
			V2 = V2 + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L9)));
			c.L2 = (uint)((UInt64)(V & POINT448_MASK));
			c.L10 = (uint)((UInt64)(V2 & POINT448_MASK));
			V = V >> 28;
			V2 = V2 >> 28;
			V = V + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L3))));
			V2 = V2 + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L11))));
			V = V + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L2)));
			V2 = V2 + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L10)));
			c.L3 = (uint)((UInt64)(V & POINT448_MASK));
			c.L11 = (uint)((UInt64)(V2 & POINT448_MASK));
			V = V >> 28;
			V2 = V2 >> 28;
			V = V + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L4))));
			V2 = V2 + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L12))));
			V = V + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L3)));
			V2 = V2 + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L11)));
			c.L4 = (uint)((UInt64)(V & POINT448_MASK));
			c.L12 = (uint)((UInt64)(V2 & POINT448_MASK));
			V = V >> 28;
			V2 = V2 >> 28;
			V = V + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L5))));
			V2 = V2 + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L13))));
			V = V + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L4)));
			V2 = V2 + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L12)));
			c.L5 = (uint)((UInt64)(V & POINT448_MASK));
			c.L13 = (uint)((UInt64)(V2 & POINT448_MASK));
			V = V >> 28;
			V2 = V2 >> 28;
			V = V + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L6))));
			V2 = V2 + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L14))));
			V = V + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L5)));
			V2 = V2 + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L13)));
			c.L6 = (uint)((UInt64)(V & POINT448_MASK));
			c.L14 = (uint)((UInt64)(V2 & POINT448_MASK));
			V = V >> 28;
			V2 = V2 >> 28;
			V = V + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L7))));
			V2 = V2 + ((UInt64)(((UInt64)(d)) * ((UInt64)(a.L15))));
			V = V + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L6)));
			V2 = V2 + ((UInt64)((UInt64)(hi)) * (UInt64)((UInt64)(a.L14)));
			c.L7 = (uint)((UInt64)(V & POINT448_MASK));
			c.L15 = (uint)((UInt64)(V2 & POINT448_MASK));
			V = V >> 28;
			V2 = V2 >> 28;
			// V's carry lands at limb 8. V2's carry lands at 2^448 and so is added at both limb 8
			// and limb 0, leaving L9 and L1 possibly a little above 28 bits.
			V = V + V2 + c.L8;
			c.L8 = (uint)((UInt64)(V & POINT448_MASK));
			c.L9 = c.L9 + ((uint)(V >> 28));
			V2 = V2 + c.L0;
			c.L0 = (uint)((UInt64)(V2 & POINT448_MASK));
			c.L1 = c.L1 + ((uint)(V2 >> 28));
		}

		/// <summary>
		/// Raises z to the power (p − 3)/4 = 2^446 − 2^222 − 1 through a fixed addition chain. For
		/// a square z, the result squared equals 1/z. Tracing the exponents: z^7, then z^(2^9−1),
		/// z^(2^18−1), z^(2^37−1), z^(2^74−1), z^(2^111−1) and z^(2^222−1) are built in turn, and
		/// the final multiply gives the stated power.
		/// </summary>
		internal static void InverseSqrt448(ref TSBFieldElement448 outV, TSBFieldElement448 z)
		{
			int i;
			TSBFieldElement448 a;
			TSBFieldElement448 b;
			TSBFieldElement448 zero;
			TSBFieldElement448 c;
			TSBFieldElement448 d;
			TSBFieldElement448 e;
			zero = new TSBFieldElement448();
			a = zero;
			zero = new TSBFieldElement448();
			b = zero;
			zero = new TSBFieldElement448();
			c = zero;
			zero = new TSBFieldElement448();
			d = zero;
			zero = new TSBFieldElement448();
			e = zero;
			// The early steps build c = z^7 and a = z^(2^9 − 1). Each run of squarings then shifts
			// an exponent left, and a multiply fills in the low ones.
			__Global.Square448(ref b, z);
			__Global.FE448_Mul(ref c, z, b);
			__Global.Square448(ref b, c);
			__Global.FE448_Mul(ref c, z, b);
			__Global.Square448(ref d, c);
			__Global.Square448(ref e, d);
			__Global.Square448(ref b, e);
			__Global.FE448_Mul(ref a, c, b);
			__Global.Square448(ref d, a);
			__Global.Square448(ref e, d);
			__Global.Square448(ref b, e);
			__Global.FE448_Mul(ref a, c, b);
			__Global.Square448(ref c, a);
			// Each loop of this form sets V to k + 1 and runs k + 1 times with two squarings per
			// pass. So V = 3 gives 8 squarings, 8 gives 18, 17 gives 36, 54 gives 110 and 110
			// gives 222.
			int V = 3;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref e, c);
					__Global.Square448(ref c, e);
					i = i + 1;
				}
				while (i != V);
			}
			__Global.FE448_Mul(ref b, c, a);
			__Global.Square448(ref a, b);
			__Global.FE448_Mul(ref d, z, a);
			V = 8;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref e, d);
					__Global.Square448(ref d, e);
					i = i + 1;
				}
				while (i != V);
			}
			__Global.FE448_Mul(ref c, b, d);
			__Global.Square448(ref a, c);
			V = 17;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref e, a);
					__Global.Square448(ref a, e);
					i = i + 1;
				}
				while (i != V);
			}
			__Global.FE448_Mul(ref b, c, a);
			__Global.Square448(ref a, b);
			V = 17;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref e, a);
					__Global.Square448(ref a, e);
					i = i + 1;
				}
				while (i != V);
			}
			__Global.FE448_Mul(ref b, c, a);
			__Global.Square448(ref a, b);
			V = 54;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref e, a);
					__Global.Square448(ref a, e);
					i = i + 1;
				}
				while (i != V);
			}
			__Global.FE448_Mul(ref c, b, a);
			__Global.Square448(ref a, c);
			__Global.FE448_Mul(ref b, a, z);
			__Global.Square448(ref a, b);
			V = 110;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref e, a);
					__Global.Square448(ref a, e);
					i = i + 1;
				}
				while (i != V);
			}
			// Here c is z^(2^222 − 1) and a is z^(2^446 − 2^223), so their product has exponent
			// 2^446 − 2^222 − 1.
			__Global.FE448_Mul(ref outV, c, a);
		}

		/// <summary>
		/// Sets outV = z^(p − 2), which is 1/z by Fermat's little theorem. Tracing the chain gives
		/// z^(2^448 − 2^224 − 3). A zero input gives zero, since 0 raised to a positive power is 0.
		/// The chain uses the same doubling loops as InverseSqrt448, but with even-exponent
		/// intermediates such as z^2, z^6 and z^(2^10 − 2).
		/// </summary>
		internal static void FE448_Invert(ref TSBFieldElement448 outV, TSBFieldElement448 z)
		{
			int i;
			TSBFieldElement448 b;
			TSBFieldElement448 c;
			TSBFieldElement448 zero;
			TSBFieldElement448 d;
			TSBFieldElement448 e;
			TSBFieldElement448 f;
			TSBFieldElement448 g;
			zero = new TSBFieldElement448();
			b = zero;
			zero = new TSBFieldElement448();
			c = zero;
			zero = new TSBFieldElement448();
			d = zero;
			zero = new TSBFieldElement448();
			e = zero;
			zero = new TSBFieldElement448();
			f = zero;
			zero = new TSBFieldElement448();
			g = zero;
			// c keeps z^2, which is multiplied in twice more later to fill in low exponent bits.
			__Global.Square448(ref c, z);
			__Global.Square448(ref g, c);
			__Global.FE448_Mul(ref f, c, g);
			__Global.Square448(ref g, f);
			__Global.FE448_Mul(ref f, c, g);
			__Global.Square448(ref g, f);
			__Global.Square448(ref b, g);
			__Global.Square448(ref g, b);
			__Global.FE448_Mul(ref e, f, g);
			__Global.Square448(ref g, e);
			__Global.Square448(ref b, g);
			__Global.Square448(ref g, b);
			__Global.FE448_Mul(ref e, f, g);
			__Global.Square448(ref g, e);
			int V = 3;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref b, g);
					__Global.Square448(ref g, b);
					i = i + 1;
				}
				while (i != V);
			}
			__Global.FE448_Mul(ref f, e, g);
			__Global.Square448(ref g, f);
			__Global.FE448_Mul(ref e, c, g);
			// The 18 squarings that follow raise g = z^(2^20 − 2) to z^(2^38 − 2^19). e must keep
			// its value for the multiply after the loop, which is why this step copies rather than
			// aliases.
			__Global.FE448_Copy(ref g, e);
			V = 8;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref b, g);
					__Global.Square448(ref g, b);
					i = i + 1;
				}
				while (i != V);
			}
			__Global.FE448_Mul(ref e, f, g);
			__Global.Square448(ref g, e);
			V = 17;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref b, g);
					__Global.Square448(ref g, b);
					i = i + 1;
				}
				while (i != V);
			}
			__Global.FE448_Mul(ref f, e, g);
			__Global.Square448(ref g, f);
			V = 17;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref b, g);
					__Global.Square448(ref g, b);
					i = i + 1;
				}
				while (i != V);
			}
			__Global.FE448_Mul(ref f, e, g);
			__Global.Square448(ref g, f);
			V = 54;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref b, g);
					__Global.Square448(ref g, b);
					i = i + 1;
				}
				while (i != V);
			}
			__Global.FE448_Mul(ref e, f, g);
			__Global.Square448(ref g, e);
			__Global.FE448_Mul(ref f, c, g);
			__Global.Square448(ref g, f);
			V = 110;
			i = 0;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.Square448(ref b, g);
					__Global.Square448(ref g, b);
					i = i + 1;
				}
				while (i != V);
			}
			__Global.FE448_Mul(ref d, e, g);
			__Global.Square448(ref c, d);
			// Before this step c is z^(2^448 − 2^224 − 4). Multiplying by z adds 1 to the
			// exponent, giving z^(p − 2).
			__Global.FE448_Mul(ref d, c, z);
			__Global.FE448_Copy(ref outV, d);
		}

		/// <summary>
		/// Returns the lowest bit of the first byte of the 56-byte encoding produced by
		/// FE448_ToBytes, as 0 or 1.
		/// </summary>
		internal static int FE448_IsNegative(TSBFieldElement448 f)
		{
			byte[] a = null;
			// Fifty-six bytes hold all 448 bits of the value.
			SBUtils.__Global.SetLength(ref a, 56);
			__Global.FE448_ToBytes(a, f);
			int result = ((int)(a[0] & 1));
			SBUtils.__Global.ReleaseArray(ref a);
			return result;
		}



		/// <summary>
		/// Inverts InV[0..n−1] into OutV[0..n−1] with only one FE448_Invert call (Montgomery's
		/// batch trick). OutV must already have at least n entries. OutV[0] serves first as the
		/// running inverse and only at the end holds 1/InV[0]. Example with n = 3 and inputs a, b,
		/// c: the prefixes are OutV[1] = a and OutV[2] = ab, with abc inverted into OutV[0]. Then
		/// OutV[2] = ab/abc = 1/c, OutV[1] = a/ab = 1/b, and OutV[0] ends as 1/a. If any input is
		/// zero, the total product is zero, its inverse is zero, and every output becomes zero.
		/// </summary>
		internal static void FE448_SimultaneousInvert(ref TSBFieldElement448[] OutV, TSBFieldElement448[] InV, int n)
		{
			TSBFieldElement448 a;
			int i;
			TSBFieldElement448 zero;
			zero = new TSBFieldElement448();
			a = zero;
			// With n = 0 there is nothing to invert, and OutV is not touched.
			if (n == 0)
			{
				return;
			}
			// A single element skips the prefix products and is inverted directly.
			if (n == 1)
			{
				__Global.FE448_Invert(ref OutV[0], InV[0]);
				return;
			}
			// OutV[k] becomes the product of InV[0..k−1] for k = 1..n−1. This leaves OutV[0] free
			// to hold the inverse of the total.
			__Global.FE448_Copy(ref OutV[1], InV[0]);
			int V = n - 2;
			i = 1;
			if (i <= V)
			{
				V = V + 1;
				do
				{
					__Global.FE448_Mul(ref OutV[i + 1], OutV[i], InV[i]);
					i = i + 1;
				}
				while (i != V);
			}
			// n is at least 2 here, so OutV[n−1] and OutV[0] are different slots. The copy through
			// a avoids writing an output that is also an input.
			__Global.FE448_Mul(ref OutV[0], OutV[n - 1], InV[n - 1]);
			__Global.FE448_Invert(ref a, OutV[0]);
			__Global.FE448_Copy(ref OutV[0], a);
			// This walks i from n − 1 down to 1. On entry OutV[0] holds the inverse of InV[0..i].
			// Multiplying it by the prefix OutV[i] gives 1/InV[i], and multiplying it by InV[i]
			// drops that element from the running inverse.
			V = 1;
			i = n - 1;
			if (i >= V)
			{
				V = V - 1;
				do
				{
					// The temporary a receives each product before it is copied back. FE448_Mul
					// must not write into one of its own inputs, and both OutV[i] and OutV[0] are
					// read while being updated.
					__Global.FE448_Mul(ref a, OutV[i], OutV[0]);
					__Global.FE448_Copy(ref OutV[i], a);
					__Global.FE448_Mul(ref a, OutV[0], InV[i]);
					__Global.FE448_Copy(ref OutV[0], a);
					i = i - 1;
				}
				while (i != V);
			}
		}



	}
#pragma warning restore
}
