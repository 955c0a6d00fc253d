/*
 * Arithmetic on elements of the integers modulo 2^255 − 19, each held as ten signed int limbs
 * V0..V9 that alternate 26 and 25 bits (even limbs 26, odd limbs 25), so limb i has weight
 * 2^ceil(25.5·i). Add, Sub and Neg work limb by limb without carrying. Mul, Square, SquareTimesTwo
 * and FE25519_Mul121666 widen to the long limbs of TSBFieldElement25519_Ex, accumulate, then carry
 * back down before casting to int. Overflow above bit 255 is folded into limb 0 times 19, since
 * 2^255 ≡ 19 modulo 2^255 − 19. CondSwap and CondMov choose by a 0/1 flag using masks instead of
 * branches, and the sign and zero tests read the 32-byte encoding written by FE25519_ToBytes.
 */
using SBUtils;
using SBEdMath;

using SBConstants;

namespace SBEdMath
{
	public partial class __Global
	{
		/// <summary>
		/// Sets h to the element 1; only the lowest limb is non-zero.
		/// </summary>
		static internal void FE25519_One(ref TSBFieldElement25519 h)
		{
			h.V0 = 1;
			h.V1 = 0;
			h.V2 = 0;
			h.V3 = 0;
			h.V4 = 0;
			h.V5 = 0;
			h.V6 = 0;
			h.V7 = 0;
			h.V8 = 0;
			h.V9 = 0;
		}

		/// <summary>
		/// Sets every limb to zero, the element 0.
		/// </summary>
		static internal void FE25519_Zero(ref TSBFieldElement25519 h)
		{
			h.V0 = 0;
			h.V1 = 0;
			h.V2 = 0;
			h.V3 = 0;
			h.V4 = 0;
			h.V5 = 0;
			h.V6 = 0;
			h.V7 = 0;
			h.V8 = 0;
			h.V9 = 0;
		}
		/// <summary>
		/// Copies limb by limb; h1 arrives by value, so passing the same variable as h and h1
		/// leaves it unchanged.
		/// </summary>
		static internal void FE25519_Copy(ref TSBFieldElement25519 h, TSBFieldElement25519 h1)
		{
			h.V0 = h1.V0;
			h.V1 = h1.V1;
			h.V2 = h1.V2;
			h.V3 = h1.V3;
			h.V4 = h1.V4;
			h.V5 = h1.V5;
			h.V6 = h1.V6;
			h.V7 = h1.V7;
			h.V8 = h1.V8;
			h.V9 = h1.V9;
		}

		/// <summary>
		/// Returns 1 or 0, the low bit of byte 0 of the 32-byte encoding from FE25519_ToBytes. It
		/// reads the encoding rather than the raw limbs, which are signed and unreduced and so can
		/// hold one value in several forms.
		/// </summary>
		static internal int FE25519_IsNegative(TSBFieldElement25519 f)
		{
			byte[] s = null;
			int R;
			SBUtils.__Global.SetLength(ref s, 32);
			FE25519_ToBytes(s, f);
			R = s[0] & 1;
			SBUtils.__Global.ReleaseArray(ref s);
			return R;
		}

		/// <summary>
		/// True when any of the 32 encoded bytes is non-zero; the loop stops at the first such
		/// byte, and an all-zero encoding returns false.
		/// </summary>
		static internal bool FE25519_IsNonZero(TSBFieldElement25519 f)
		{
			byte[] s = null;
			int i;
			bool R = false;

			SBUtils.__Global.SetLength(ref s, 32);
			FE25519_ToBytes(s, f);
			if (s != null)
			{
					for (i = 0; i < s.Length; i++)
					{
						if (s[i] != 0)
						{
							R = true;
							break;
						}
					}
			}
			SBUtils.__Global.ReleaseArray(ref s);
			return R;
		}

		/// <summary>
		/// Swaps f and g when b is 1 and leaves both unchanged when b is 0, running the same
		/// operations either way. b must be 0 or 1: any other value gives a partial mask that mixes
		/// bits of the two elements.
		/// </summary>
		static internal void FE25519_CondSwap(ref TSBFieldElement25519 f, ref TSBFieldElement25519 g, int b)
		{
			int x;
			// Negation turns 1 into -1 (all 32 bits set) and 0 into 0, so each (f ^ g) & b is
			// either the full difference or nothing. Example: f.V0 = 5, g.V0 = 3, b = 1 gives x =
			// 6, then f.V0 = 5 ^ 6 = 3 and g.V0 = 3 ^ 6 = 5; with b = 0, x is 0 and nothing
			// changes.
			b = -b;

			x = (f.V0 ^ g.V0) & b;
			f.V0 = f.V0 ^ x;
			g.V0 = g.V0 ^ x;

			x = (f.V1 ^ g.V1) & b;
			f.V1 = f.V1 ^ x;
			g.V1 = g.V1 ^ x;

			x = (f.V2 ^ g.V2) & b;
			f.V2 = f.V2 ^ x;
			g.V2 = g.V2 ^ x;

			x = (f.V3 ^ g.V3) & b;
			f.V3 = f.V3 ^ x;
			g.V3 = g.V3 ^ x;

			x = (f.V4 ^ g.V4) & b;
			f.V4 = f.V4 ^ x;
			g.V4 = g.V4 ^ x;

			x = (f.V5 ^ g.V5) & b;
			f.V5 = f.V5 ^ x;
			g.V5 = g.V5 ^ x;

			x = (f.V6 ^ g.V6) & b;
			f.V6 = f.V6 ^ x;
			g.V6 = g.V6 ^ x;

			x = (f.V7 ^ g.V7) & b;
			f.V7 = f.V7 ^ x;
			g.V7 = g.V7 ^ x;

			x = (f.V8 ^ g.V8) & b;
			f.V8 = f.V8 ^ x;
			g.V8 = g.V8 ^ x;

			x = (f.V9 ^ g.V9) & b;
			f.V9 = f.V9 ^ x;
			g.V9 = g.V9 ^ x;
		}

		/// <summary>
		/// Limbwise difference with no carry or reduction. Limbs may turn negative or grow past
		/// their 25/26-bit widths, and that growth is left to the carry steps of Mul and the
		/// squaring routines.
		/// </summary>
		static internal void FE25519_Sub(ref TSBFieldElement25519 h, TSBFieldElement25519 f, TSBFieldElement25519 g)
		{
			h.V0 = f.V0 - g.V0;
			h.V1 = f.V1 - g.V1;
			h.V2 = f.V2 - g.V2;
			h.V3 = f.V3 - g.V3;
			h.V4 = f.V4 - g.V4;
			h.V5 = f.V5 - g.V5;
			h.V6 = f.V6 - g.V6;
			h.V7 = f.V7 - g.V7;
			h.V8 = f.V8 - g.V8;
			h.V9 = f.V9 - g.V9;
		}
		/// <summary>
		/// Limbwise sum with no carry. As with Sub, each call widens the limbs, and the products in
		/// Mul must still fit in a long.
		/// </summary>
		static internal void FE25519_Add(ref TSBFieldElement25519 h, TSBFieldElement25519 f, TSBFieldElement25519 g)
		{
			h.V0 = f.V0 + g.V0;
			h.V1 = f.V1 + g.V1;
			h.V2 = f.V2 + g.V2;
			h.V3 = f.V3 + g.V3;
			h.V4 = f.V4 + g.V4;
			h.V5 = f.V5 + g.V5;
			h.V6 = f.V6 + g.V6;
			h.V7 = f.V7 + g.V7;
			h.V8 = f.V8 + g.V8;
			h.V9 = f.V9 + g.V9;
		}

		
		/// <summary>
		/// Replaces f with g when b is 1 and keeps f when b is 0, without branching on b; g is
		/// never written. x first holds f ^ g, is masked by -b, and XORing it into f yields either
		/// g or f itself.
		/// </summary>
		static internal void FE25519_CondMov(ref TSBFieldElement25519 f, TSBFieldElement25519 g, int b)
		{
			TSBFieldElement25519 x;
			x.V0 = f.V0 ^ g.V0;
			x.V1 = f.V1 ^ g.V1;
			x.V2 = f.V2 ^ g.V2;
			x.V3 = f.V3 ^ g.V3;
			x.V4 = f.V4 ^ g.V4;
			x.V5 = f.V5 ^ g.V5;
			x.V6 = f.V6 ^ g.V6;
			x.V7 = f.V7 ^ g.V7;
			x.V8 = f.V8 ^ g.V8;
			x.V9 = f.V9 ^ g.V9;
			// The mask is applied only after all ten differences are formed; with b = 0, every x
			// limb becomes 0.
			b = -b;

			x.V0 = x.V0 & b;
			x.V1 = x.V1 & b;
			x.V2 = x.V2 & b;
			x.V3 = x.V3 & b;
			x.V4 = x.V4 & b;
			x.V5 = x.V5 & b;
			x.V6 = x.V6 & b;
			x.V7 = x.V7 & b;
			x.V8 = x.V8 & b;
			x.V9 = x.V9 & b;

			f.V0 = f.V0 ^ x.V0;
			f.V1 = f.V1 ^ x.V1;
			f.V2 = f.V2 ^ x.V2;
			f.V3 = f.V3 ^ x.V3;
			f.V4 = f.V4 ^ x.V4;
			f.V5 = f.V5 ^ x.V5;
			f.V6 = f.V6 ^ x.V6;
			f.V7 = f.V7 ^ x.V7;
			f.V8 = f.V8 ^ x.V8;
			f.V9 = f.V9 ^ x.V9;
		}

		/// <summary>
		/// Negates each limb. The value is the sum of limbs times their weights, so negating every
		/// limb negates the element; no reduction is done.
		/// </summary>
		static internal void FE25519_Neg(ref TSBFieldElement25519 h, TSBFieldElement25519 f)
		{
			h.V0 = -f.V0;
			h.V1 = -f.V1;
			h.V2 = -f.V2;
			h.V3 = -f.V3;
			h.V4 = -f.V4;
			h.V5 = -f.V5;
			h.V6 = -f.V6;
			h.V7 = -f.V7;
			h.V8 = -f.V8;
			h.V9 = -f.V9;
		}

		/// <summary>
		/// Computes h = f·g mod 2^255 − 19 as a schoolbook product. Each h_ext limb k sums f_i·g_j
		/// over i + j = k, plus the pairs with i + j = k + 10, which lie above 2^255 and are folded
		/// down times 19. A product of two odd-index limbs gets an extra factor 2, because their
		/// weights add to one bit more than the target limb's weight. Example: f1·g1 has weight
		/// 2^26·2^26 = 2^52 but h2 has weight 2^51, hence 2·f1·g1. Likewise f1·g9 has weight 2^256
		/// = 2·2^255, hence 38 = 2·19 in h0.
		/// </summary>
		static internal void FE25519_Mul(ref TSBFieldElement25519 h, TSBFieldElement25519 f, TSBFieldElement25519 g)
		{
			TSBFieldElement25519_Ex h_ext; 
			TSBFieldElement25519_Ex x;
			TSBFieldElement25519_Ex post_carry;
			// Products are taken in long. Input limbs must be small enough that ten products, some
			// scaled by 38, still sum within a long.
			x.V0 = (long)f.V0 * (long)g.V0;
			x.V1 = (long)38 * (long)f.V1 * (long)g.V9;
			x.V2 = (long)19 * (long)f.V2 * (long)g.V8;
			x.V3 = (long)38 * (long)f.V3 * (long)g.V7;
			x.V4 = (long)19 * (long)f.V4 * (long)g.V6;
			x.V5 = (long)38 * (long)f.V5 * (long)g.V5;
			x.V6 = (long)19 * (long)f.V6 * (long)g.V4;
			x.V7 = (long)38 * (long)f.V7 * (long)g.V3;
			x.V8 = (long)19 * (long)f.V8 * (long)g.V2;
			x.V9 = (long)38 * (long)f.V9 * (long)g.V1;
			// x is scratch, reused for every output limb; each h_ext limb is the sum of its ten
			// terms.
			h_ext.V0 = x.V0 + x.V1 + x.V2 + x.V3 + x.V4 + x.V5 + x.V6 + x.V7 + x.V8 + x.V9;
			x.V0 = (long)f.V0 * (long)g.V1;
			x.V1 = (long)f.V1 * (long)g.V0;
			x.V2 = (long)19 * (long)f.V2 * (long)g.V9;
			x.V3 = (long)19 * (long)f.V3 * (long)g.V8;
			x.V4 = (long)19 * (long)f.V4 * (long)g.V7;
			x.V5 = (long)19 * (long)f.V5 * (long)g.V6;
			x.V6 = (long)19 * (long)f.V6 * (long)g.V5;
			x.V7 = (long)19 * (long)f.V7 * (long)g.V4;
			x.V8 = (long)19 * (long)f.V8 * (long)g.V3;
			x.V9 = (long)19 * (long)f.V9 * (long)g.V2;
			h_ext.V1 = x.V0 + x.V1 + x.V2 + x.V3 + x.V4 + x.V5 + x.V6 + x.V7 + x.V8 + x.V9;
			x.V0 = (long)f.V0 * (long)g.V2;
			x.V1 = (long)2 * (long)f.V1 * (long)g.V1;
			x.V2 = (long)f.V2 * (long)g.V0;
			x.V3 = (long)38 * (long)f.V3 * (long)g.V9;
			x.V4 = (long)19 * (long)f.V4 * (long)g.V8;
			x.V5 = (long)38 * (long)f.V5 * (long)g.V7;
			x.V6 = (long)19 * (long)f.V6 * (long)g.V6;
			x.V7 = (long)38 * (long)f.V7 * (long)g.V5;
			x.V8 = (long)19 * (long)f.V8 * (long)g.V4;
			x.V9 = (long)38 * (long)f.V9 * (long)g.V3;
			h_ext.V2 = x.V0 + x.V1 + x.V2 + x.V3 + x.V4 + x.V5 + x.V6 + x.V7 + x.V8 + x.V9;
			x.V0 = (long)f.V0 * (long)g.V3;
			x.V1 = (long)f.V1 * (long)g.V2;
			x.V2 = (long)f.V2 * (long)g.V1;
			x.V3 = (long)f.V3 * (long)g.V0;
			x.V4 = (long)19 * (long)f.V4 * (long)g.V9;
			x.V5 = (long)19 * (long)f.V5 * (long)g.V8;
			x.V6 = (long)19 * (long)f.V6 * (long)g.V7;
			x.V7 = (long)19 * (long)f.V7 * (long)g.V6;
			x.V8 = (long)19 * (long)f.V8 * (long)g.V5;
			x.V9 = (long)19 * (long)f.V9 * (long)g.V4;
			h_ext.V3 = x.V0 + x.V1 + x.V2 + x.V3 + x.V4 + x.V5 + x.V6 + x.V7 + x.V8 + x.V9;
			x.V0 = (long)f.V0 * (long)g.V4;
			x.V1 = (long)2 * (long)f.V1 * (long)g.V3;
			x.V2 = (long)f.V2 * (long)g.V2;
			x.V3 = (long)2 * (long)f.V3 * (long)g.V1;
			x.V4 = (long)f.V4 * (long)g.V0;
			x.V5 = (long)38 * (long)f.V5 * (long)g.V9;
			x.V6 = (long)19 * (long)f.V6 * (long)g.V8;
			x.V7 = (long)38 * (long)f.V7 * (long)g.V7;
			x.V8 = (long)19 * (long)f.V8 * (long)g.V6;
			x.V9 = (long)38 * (long)f.V9 * (long)g.V5;
			h_ext.V4 = x.V0 + x.V1 + x.V2 + x.V3 + x.V4 + x.V5 + x.V6 + x.V7 + x.V8 + x.V9;
			x.V0 = (long)f.V0 * (long)g.V5;
			x.V1 = (long)f.V1 * (long)g.V4;
			x.V2 = (long)f.V2 * (long)g.V3;
			x.V3 = (long)f.V3 * (long)g.V2;
			x.V4 = (long)f.V4 * (long)g.V1;
			x.V5 = (long)f.V5 * (long)g.V0;
			x.V6 = (long)19 * (long)f.V6 * (long)g.V9;
			x.V7 = (long)19 * (long)f.V7 * (long)g.V8;
			x.V8 = (long)19 * (long)f.V8 * (long)g.V7;
			x.V9 = (long)19 * (long)f.V9 * (long)g.V6;
			h_ext.V5 = x.V0 + x.V1 + x.V2 + x.V3 + x.V4 + x.V5 + x.V6 + x.V7 + x.V8 + x.V9;
			x.V0 = (long)f.V0 * (long)g.V6;
			x.V1 = (long)2 * (long)f.V1 * (long)g.V5;
			x.V2 = (long)f.V2 * (long)g.V4;
			x.V3 = (long)2 * (long)f.V3 * (long)g.V3;
			x.V4 = (long)f.V4 * (long)g.V2;
			x.V5 = (long)2 * (long)f.V5 * (long)g.V1;
			x.V6 = (long)f.V6 * (long)g.V0;
			x.V7 = (long)38 * (long)f.V7 * (long)g.V9;
			x.V8 = (long)19 * (long)f.V8 * (long)g.V8;
			x.V9 = (long)38 * (long)f.V9 * (long)g.V7;
			h_ext.V6 = x.V0 + x.V1 + x.V2 + x.V3 + x.V4 + x.V5 + x.V6 + x.V7 + x.V8 + x.V9;
			x.V0 = (long)f.V0 * (long)g.V7;
			x.V1 = (long)f.V1 * (long)g.V6;
			x.V2 = (long)f.V2 * (long)g.V5;
			x.V3 = (long)f.V3 * (long)g.V4;
			x.V4 = (long)f.V4 * (long)g.V3;
			x.V5 = (long)f.V5 * (long)g.V2;
			x.V6 = (long)f.V6 * (long)g.V1;
			x.V7 = (long)f.V7 * (long)g.V0;
			x.V8 = (long)19 * (long)f.V8 * (long)g.V9;
			x.V9 = (long)19 * (long)f.V9 * (long)g.V8;
			h_ext.V7 = x.V0 + x.V1 + x.V2 + x.V3 + x.V4 + x.V5 + x.V6 + x.V7 + x.V8 + x.V9;
			x.V0 = (long)f.V0 * (long)g.V8;
			x.V1 = (long)2 * (long)f.V1 * (long)g.V7;
			x.V2 = (long)f.V2 * (long)g.V6;
			x.V3 = (long)2 * (long)f.V3 * (long)g.V5;
			x.V4 = (long)f.V4 * (long)g.V4;
			x.V5 = (long)2 * (long)f.V5 * (long)g.V3;
			x.V6 = (long)f.V6 * (long)g.V2;
			x.V7 = (long)2 * (long)f.V7 * (long)g.V1;
			x.V8 = (long)f.V8 * (long)g.V0;
			x.V9 = (long)38 * (long)f.V9 * (long)g.V9;
			h_ext.V8 = x.V0 + x.V1 + x.V2 + x.V3 + x.V4 + x.V5 + x.V6 + x.V7 + x.V8 + x.V9;
			x.V0 = (long)f.V0 * (long)g.V9;
			x.V1 = (long)f.V1 * (long)g.V8;
			x.V2 = (long)f.V2 * (long)g.V7;
			x.V3 = (long)f.V3 * (long)g.V6;
			x.V4 = (long)f.V4 * (long)g.V5;
			x.V5 = (long)f.V5 * (long)g.V4;
			x.V6 = (long)f.V6 * (long)g.V3;
			x.V7 = (long)f.V7 * (long)g.V2;
			x.V8 = (long)f.V8 * (long)g.V1;
			x.V9 = (long)f.V9 * (long)g.V0;
			h_ext.V9 = x.V0 + x.V1 + x.V2 + x.V3 + x.V4 + x.V5 + x.V6 + x.V7 + x.V8 + x.V9;
			/* reduce */

			post_carry.V0 = h_ext.V0 + (long)0x2000000;
			// Adding 2^25 before the arithmetic shift by 26 rounds the carry to nearest instead of
			// down. Subtracting the carried part, selected by Top38Bits, leaves h0 centred on
			// zero, so it may be negative. Example: h0 = 2^26 + 2^25 gives post = 2^27, carry 2,
			// and h0 = 2^26 + 2^25 − 2^27 = −2^25.
			h_ext.V1 += post_carry.V0 >> 26;
			h_ext.V0 -= post_carry.V0 & Top38Bits;
			// Two carry chains run side by side, one from h0 up to h4 and one from h4 up to h9. h4
			// is carried twice: once here, and again after h3 has fed into it.
			post_carry.V4 = h_ext.V4 + ((long)0x2000000);
			h_ext.V5 += post_carry.V4 >> 26;
			h_ext.V4 -= post_carry.V4 & Top38Bits;

			// Odd limbs hold 25 bits, so their rounding offset is 2^24 and the shift is 25;
			// Top39Bits selects the carried part for these.
			post_carry.V1 = h_ext.V1 + ((long)0x1000000);
			h_ext.V2 += post_carry.V1 >> 25;
			h_ext.V1 -= post_carry.V1 & Top39Bits;
			post_carry.V5 = h_ext.V5 + ((long)0x1000000);
			h_ext.V6 += post_carry.V5 >> 25;
			h_ext.V5 -= post_carry.V5 & Top39Bits;

			post_carry.V2 = h_ext.V2 + ((long)0x2000000);
			h_ext.V3 += post_carry.V2 >> 26;
			h_ext.V2 -= post_carry.V2 & Top38Bits;
			post_carry.V6 = h_ext.V6 + ((long)0x2000000);
			h_ext.V7 += post_carry.V6 >> 26;
			h_ext.V6 -= post_carry.V6 & Top38Bits;

			post_carry.V3 = h_ext.V3 + ((long)0x1000000);
			h_ext.V4 += post_carry.V3 >> 25;
			h_ext.V3 -= post_carry.V3 & Top39Bits;
			post_carry.V7 = h_ext.V7 + ((long)0x1000000);
			h_ext.V8 += post_carry.V7 >> 25;
			h_ext.V7 -= post_carry.V7 & Top39Bits;

			post_carry.V4 = h_ext.V4 + ((long)0x2000000);
			h_ext.V5 += post_carry.V4 >> 26;
			h_ext.V4 -= post_carry.V4 & Top38Bits;
			post_carry.V8 = h_ext.V8 + ((long)0x2000000);
			h_ext.V9 += post_carry.V8 >> 26;
			h_ext.V8 -= post_carry.V8 & Top38Bits;

			// The carry out of h9 lies above 2^255 and re-enters at h0 multiplied by 19. Because
			// that addition can push h0 past its width, h0 is then carried once more into h1.
			post_carry.V9 = h_ext.V9 + ((long)0x1000000);
			h_ext.V0 += (post_carry.V9 >> 25) * 19;
			h_ext.V9 -= post_carry.V9 & Top39Bits;
			post_carry.V0 = h_ext.V0 + ((long)0x2000000);
			h_ext.V1 += post_carry.V0 >> 26;
			h_ext.V0 -= post_carry.V0 & Top38Bits;
			// The casts to int keep only the low 32 bits without a check. They depend on the carry
			// chain above having brought each limb back near its 25- or 26-bit width.
			h.V0 = (int)h_ext.V0;
			h.V1 = (int)h_ext.V1;
			h.V2 = (int)h_ext.V2;
			h.V3 = (int)h_ext.V3;
			h.V4 = (int)h_ext.V4;
			h.V5 = (int)h_ext.V5;
			h.V6 = (int)h_ext.V6;
			h.V7 = (int)h_ext.V7;
			h.V8 = (int)h_ext.V8;
			h.V9 = (int)h_ext.V9;
		}

		/// <summary>
		/// Computes h = f² mod 2^255 − 19 as FE25519_Mul would with g = f, but each cross product
		/// f_i·f_j with i ≠ j appears once with a factor 2 instead of twice. That gives 55 products
		/// instead of 100, while the odd-limb 2 and the wrap 19 combine as in Mul. Example: the two
		/// terms 38·f1·f9 in Mul's h0 become f1·(f9·2·2·19) here.
		/// </summary>
		static internal void Square(ref TSBFieldElement25519 h, TSBFieldElement25519 f)
		{
			TSBFieldElement25519_Ex h_ext;
			h_ext.V0 = ((long)f.V0) * ((long)f.V0) + ((long)f.V1) * ((long)f.V9 * 2 * 2 * 19) + ((long)f.V2) * ((long)f.V8 * 2 * 19) + ((long)f.V3) * ((long)f.V7 * 2 * 2 * 19) + ((long)f.V4) * ((long)f.V6 * 2 * 19) + ((long)f.V5) * ((long)f.V5 * 2 * 19);
			h_ext.V1 = ((long)f.V0) * ((long)f.V1 * 2) + ((long)f.V2) * ((long)f.V9 * 2 * 19) + ((long)f.V3) * ((long)f.V8 * 2 * 19) + ((long)f.V4) * ((long)f.V7 * 2 * 19) + ((long)f.V5) * ((long)f.V6 * 2 * 19);
			h_ext.V2 = ((long)f.V0) * ((long)f.V2 * 2) + ((long)f.V1) * ((long)f.V1 * 2) + ((long)f.V3) * ((long)f.V9 * 2 * 2 * 19) + ((long)f.V4) * ((long)f.V8 * 2 * 19) + ((long)f.V5) * ((long)f.V7 * 2 * 2 * 19) + ((long)f.V6) * ((long)f.V6 * 19);
			h_ext.V3 = ((long)f.V0) * ((long)f.V3 * 2) + ((long)f.V1) * ((long)f.V2 * 2) + ((long)f.V4) * ((long)f.V9 * 2 * 19) + ((long)f.V5) * ((long)f.V8 * 2 * 19) + ((long)f.V6) * ((long)f.V7 * 2 * 19);
			h_ext.V4 = ((long)f.V0) * ((long)f.V4 * 2) + ((long)f.V1) * ((long)f.V3 * 2 * 2) + ((long)f.V2) * ((long)f.V2) + ((long)f.V5) * ((long)f.V9 * 2 * 2 * 19) + ((long)f.V6) * ((long)f.V8 * 2 * 19) + ((long)f.V7) * ((long)f.V7 * 2 * 19);
			h_ext.V5 = ((long)f.V0) * ((long)f.V5 * 2) + ((long)f.V1) * ((long)f.V4 * 2) + ((long)f.V2) * ((long)f.V3 * 2) + ((long)f.V6) * ((long)f.V9 * 2 * 19) + ((long)f.V7) * ((long)f.V8 * 2 * 19);
			h_ext.V6 = ((long)f.V0) * ((long)f.V6 * 2) + ((long)f.V1) * ((long)f.V5 * 2 * 2) + ((long)f.V2) * ((long)f.V4 * 2) + ((long)f.V3) * ((long)f.V3 * 2) + ((long)f.V7) * ((long)f.V9 * 2 * 2 * 19) + ((long)f.V8) * ((long)f.V8 * 19);
			h_ext.V7 = ((long)f.V0) * ((long)f.V7 * 2) + ((long)f.V1) * ((long)f.V6 * 2) + ((long)f.V2) * ((long)f.V5 * 2) + ((long)f.V3) * ((long)f.V4 * 2) + ((long)f.V8) * ((long)f.V9 * 2 * 19);
			h_ext.V8 = ((long)f.V0) * ((long)f.V8 * 2) + ((long)f.V1) * ((long)f.V7 * 2 * 2) + ((long)f.V2) * ((long)f.V6 * 2) + ((long)f.V3) * ((long)f.V5 * 2 * 2) + ((long)f.V4) * ((long)f.V4) + ((long)f.V9) * ((long)f.V9 * 2 * 19);
			h_ext.V9 = ((long)f.V0) * ((long)f.V9 * 2) + ((long)f.V1) * ((long)f.V8 * 2) + ((long)f.V2) * ((long)f.V7 * 2) + ((long)f.V3) * ((long)f.V6 * 2) + ((long)f.V4) * ((long)f.V5 * 2);

			// The carry sequence matches FE25519_Mul step for step, including the double carry of
			// h4 and the second carry of h0.
			TSBFieldElement25519_Ex postCarry;
			postCarry.V0 = h_ext.V0 + ((long)0x2000000);
			h_ext.V1 += postCarry.V0 >> 26;
			h_ext.V0 -= postCarry.V0 & Top38Bits;
			postCarry.V4 = h_ext.V4 + ((long)0x2000000);
			h_ext.V5 += postCarry.V4 >> 26;
			h_ext.V4 -= postCarry.V4 & Top38Bits;

			postCarry.V1 = h_ext.V1 + ((long)0x1000000);
			h_ext.V2 += postCarry.V1 >> 25;
			h_ext.V1 -= postCarry.V1 & Top39Bits;
			postCarry.V5 = h_ext.V5 + ((long)0x1000000);
			h_ext.V6 += postCarry.V5 >> 25;
			h_ext.V5 -= postCarry.V5 & Top39Bits;

			postCarry.V2 = h_ext.V2 + ((long)0x2000000);
			h_ext.V3 += postCarry.V2 >> 26;
			h_ext.V2 -= postCarry.V2 & Top38Bits;
			postCarry.V6 = h_ext.V6 + ((long)0x2000000);
			h_ext.V7 += postCarry.V6 >> 26;
			h_ext.V6 -= postCarry.V6 & Top38Bits;

			postCarry.V3 = h_ext.V3 + ((long)0x1000000);
			h_ext.V4 += postCarry.V3 >> 25;
			h_ext.V3 -= postCarry.V3 & Top39Bits;
			postCarry.V7 = h_ext.V7 + ((long)0x1000000);
			h_ext.V8 += postCarry.V7 >> 25;
			h_ext.V7 -= postCarry.V7 & Top39Bits;

			postCarry.V4 = h_ext.V4 + ((long)0x2000000);
			h_ext.V5 += postCarry.V4 >> 26;
			h_ext.V4 -= postCarry.V4 & Top38Bits;
			postCarry.V8 = h_ext.V8 + ((long)0x2000000);
			h_ext.V9 += postCarry.V8 >> 26;
			h_ext.V8 -= postCarry.V8 & Top38Bits;

			postCarry.V9 = h_ext.V9 + ((long)0x1000000);
			h_ext.V0 += (postCarry.V9 >> 25) * 19;
			h_ext.V9 -= postCarry.V9 & Top39Bits;
			postCarry.V0 = h_ext.V0 + ((long)0x2000000);
			h_ext.V1 += postCarry.V0 >> 26;
			h_ext.V0 -= postCarry.V0 & Top38Bits;
			h.V0 = (int)h_ext.V0;
			h.V1 = (int)h_ext.V1;
			h.V2 = (int)h_ext.V2;
			h.V3 = (int)h_ext.V3;
			h.V4 = (int)h_ext.V4;
			h.V5 = (int)h_ext.V5;
			h.V6 = (int)h_ext.V6;
			h.V7 = (int)h_ext.V7;
			h.V8 = (int)h_ext.V8;
			h.V9 = (int)h_ext.V9;

		}

		/// <summary>
		/// Computes h = 2·f² mod 2^255 − 19. The unreduced square limbs are built exactly as in
		/// Square, then doubled before the carry pass.
		/// </summary>
		static internal void SquareTimesTwo(ref TSBFieldElement25519 h, TSBFieldElement25519 f)
		{
			TSBFieldElement25519_Ex h_ext;
			h_ext.V0 = ((long)f.V0) * ((long)f.V0) + ((long)f.V1) * ((long)f.V9 * 2 * 2 * 19) + ((long)f.V2) * ((long)f.V8 * 2 * 19) + ((long)f.V3) * ((long)f.V7 * 2 * 2 * 19) + ((long)f.V4) * ((long)f.V6 * 2 * 19) + ((long)f.V5) * ((long)f.V5 * 2 * 19);
			h_ext.V1 = ((long)f.V0) * ((long)f.V1 * 2) + ((long)f.V2) * ((long)f.V9 * 2 * 19) + ((long)f.V3) * ((long)f.V8 * 2 * 19) + ((long)f.V4) * ((long)f.V7 * 2 * 19) + ((long)f.V5) * ((long)f.V6 * 2 * 19);
			h_ext.V2 = ((long)f.V0) * ((long)f.V2 * 2) + ((long)f.V1) * ((long)f.V1 * 2) + ((long)f.V3) * ((long)f.V9 * 2 * 2 * 19) + ((long)f.V4) * ((long)f.V8 * 2 * 19) + ((long)f.V5) * ((long)f.V7 * 2 * 2 * 19) + ((long)f.V6) * ((long)f.V6 * 19);
			h_ext.V3 = ((long)f.V0) * ((long)f.V3 * 2) + ((long)f.V1) * ((long)f.V2 * 2) + ((long)f.V4) * ((long)f.V9 * 2 * 19) + ((long)f.V5) * ((long)f.V8 * 2 * 19) + ((long)f.V6) * ((long)f.V7 * 2 * 19);
			h_ext.V4 = ((long)f.V0) * ((long)f.V4 * 2) + ((long)f.V1) * ((long)f.V3 * 2 * 2) + ((long)f.V2) * ((long)f.V2) + ((long)f.V5) * ((long)f.V9 * 2 * 2 * 19) + ((long)f.V6) * ((long)f.V8 * 2 * 19) + ((long)f.V7) * ((long)f.V7 * 2 * 19);
			h_ext.V5 = ((long)f.V0) * ((long)f.V5 * 2) + ((long)f.V1) * ((long)f.V4 * 2) + ((long)f.V2) * ((long)f.V3 * 2) + ((long)f.V6) * ((long)f.V9 * 2 * 19) + ((long)f.V7) * ((long)f.V8 * 2 * 19);
			h_ext.V6 = ((long)f.V0) * ((long)f.V6 * 2) + ((long)f.V1) * ((long)f.V5 * 2 * 2) + ((long)f.V2) * ((long)f.V4 * 2) + ((long)f.V3) * ((long)f.V3 * 2) + ((long)f.V7) * ((long)f.V9 * 2 * 2 * 19) + ((long)f.V8) * ((long)f.V8 * 19);
			h_ext.V7 = ((long)f.V0) * ((long)f.V7 * 2) + ((long)f.V1) * ((long)f.V6 * 2) + ((long)f.V2) * ((long)f.V5 * 2) + ((long)f.V3) * ((long)f.V4 * 2) + ((long)f.V8) * ((long)f.V9 * 2 * 19);
			h_ext.V8 = ((long)f.V0) * ((long)f.V8 * 2) + ((long)f.V1) * ((long)f.V7 * 2 * 2) + ((long)f.V2) * ((long)f.V6 * 2) + ((long)f.V3) * ((long)f.V5 * 2 * 2) + ((long)f.V4) * ((long)f.V4) + ((long)f.V9) * ((long)f.V9 * 2 * 19);
			h_ext.V9 = ((long)f.V0) * ((long)f.V9 * 2) + ((long)f.V1) * ((long)f.V8 * 2) + ((long)f.V2) * ((long)f.V7 * 2) + ((long)f.V3) * ((long)f.V6 * 2) + ((long)f.V4) * ((long)f.V5 * 2);

			// Doubling the wide limbs before carrying lets one reduction pass cover the factor 2,
			// instead of running a separate Add after Square.
			h_ext.V0 = h_ext.V0 + h_ext.V0;
			h_ext.V1 = h_ext.V1 + h_ext.V1;
			h_ext.V2 = h_ext.V2 + h_ext.V2;
			h_ext.V3 = h_ext.V3 + h_ext.V3;
			h_ext.V4 = h_ext.V4 + h_ext.V4;
			h_ext.V5 = h_ext.V5 + h_ext.V5;
			h_ext.V6 = h_ext.V6 + h_ext.V6;
			h_ext.V7 = h_ext.V7 + h_ext.V7;
			h_ext.V8 = h_ext.V8 + h_ext.V8;
			h_ext.V9 = h_ext.V9 + h_ext.V9;

			// Same carry sequence as Mul and Square, now applied to the doubled limbs.
			TSBFieldElement25519_Ex postCarry;
			postCarry.V0 = h_ext.V0 + ((long)0x2000000);
			h_ext.V1 += postCarry.V0 >> 26;
			h_ext.V0 -= postCarry.V0 & Top38Bits;
			postCarry.V4 = h_ext.V4 + ((long)0x2000000);
			h_ext.V5 += postCarry.V4 >> 26;
			h_ext.V4 -= postCarry.V4 & Top38Bits;

			postCarry.V1 = h_ext.V1 + ((long)0x1000000);
			h_ext.V2 += postCarry.V1 >> 25;
			h_ext.V1 -= postCarry.V1 & Top39Bits;
			postCarry.V5 = h_ext.V5 + ((long)0x1000000);
			h_ext.V6 += postCarry.V5 >> 25;
			h_ext.V5 -= postCarry.V5 & Top39Bits;

			postCarry.V2 = h_ext.V2 + ((long)0x2000000);
			h_ext.V3 += postCarry.V2 >> 26;
			h_ext.V2 -= postCarry.V2 & Top38Bits;
			postCarry.V6 = h_ext.V6 + ((long)0x2000000);
			h_ext.V7 += postCarry.V6 >> 26;
			h_ext.V6 -= postCarry.V6 & Top38Bits;

			postCarry.V3 = h_ext.V3 + ((long)0x1000000);
			h_ext.V4 += postCarry.V3 >> 25;
			h_ext.V3 -= postCarry.V3 & Top39Bits;
			postCarry.V7 = h_ext.V7 + ((long)0x1000000);
			h_ext.V8 += postCarry.V7 >> 25;
			h_ext.V7 -= postCarry.V7 & Top39Bits;

			postCarry.V4 = h_ext.V4 + ((long)0x2000000);
			h_ext.V5 += postCarry.V4 >> 26;
			h_ext.V4 -= postCarry.V4 & Top38Bits;
			postCarry.V8 = h_ext.V8 + ((long)0x2000000);
			h_ext.V9 += postCarry.V8 >> 26;
			h_ext.V8 -= postCarry.V8 & Top38Bits;

			postCarry.V9 = h_ext.V9 + ((long)0x1000000);
			h_ext.V0 += (postCarry.V9 >> 25) * 19;
			h_ext.V9 -= postCarry.V9 & Top39Bits;
			postCarry.V0 = h_ext.V0 + ((long)0x2000000);
			h_ext.V1 += postCarry.V0 >> 26;
			h_ext.V0 -= postCarry.V0 & Top38Bits;
			h.V0 = (int)h_ext.V0;
			h.V1 = (int)h_ext.V1;
			h.V2 = (int)h_ext.V2;
			h.V3 = (int)h_ext.V3;
			h.V4 = (int)h_ext.V4;
			h.V5 = (int)h_ext.V5;
			h.V6 = (int)h_ext.V6;
			h.V7 = (int)h_ext.V7;
			h.V8 = (int)h_ext.V8;
			h.V9 = (int)h_ext.V9;
		}

		/// <summary>
		/// Multiplies f by the constant 121666. Each limb is scaled in long, then a single round of
		/// carries brings the limbs back down before the casts.
		/// </summary>
		static internal void FE25519_Mul121666(ref TSBFieldElement25519 h, TSBFieldElement25519 f)
		{
			TSBFieldElement25519_Ex feLocal;
			feLocal.V0 = (long)f.V0 * 121666;
			feLocal.V1 = (long)f.V1 * 121666;
			feLocal.V2 = (long)f.V2 * 121666;
			feLocal.V3 = (long)f.V3 * 121666;
			feLocal.V4 = (long)f.V4 * 121666;
			feLocal.V5 = (long)f.V5 * 121666;
			feLocal.V6 = (long)f.V6 * 121666;
			feLocal.V7 = (long)f.V7 * 121666;
			feLocal.V8 = (long)f.V8 * 121666;
			feLocal.V9 = (long)f.V9 * 121666;

			TSBFieldElement25519_Ex postCarry;
			// The order differs from Mul. Odd limbs go first: h9 wraps into h0 times 19, then h1,
			// h3, h5 and h7 carry into their upper neighbours. The even limbs h0 through h8
			// follow, so every limb is carried once and h9 takes the last carry from h8 without
			// being carried again.
			postCarry.V9 = feLocal.V9 + ((long)0x1000000);
			feLocal.V0 += (postCarry.V9 >> 25) * 19;
			feLocal.V9 -= postCarry.V9 & Top39Bits;
			postCarry.V1 = feLocal.V1 + ((long)0x1000000);
			feLocal.V2 += postCarry.V1 >> 25;
			feLocal.V1 -= postCarry.V1 & Top39Bits;

			postCarry.V3 = feLocal.V3 + ((long)0x1000000);
			feLocal.V4 += postCarry.V3 >> 25;
			feLocal.V3 -= postCarry.V3 & Top39Bits;
			postCarry.V5 = feLocal.V5 + ((long)0x1000000);
			feLocal.V6 += postCarry.V5 >> 25;
			feLocal.V5 -= postCarry.V5 & Top39Bits;

			postCarry.V7 = feLocal.V7 + ((long)0x1000000);
			feLocal.V8 += postCarry.V7 >> 25;
			feLocal.V7 -= postCarry.V7 & Top39Bits;
			// h0 is carried only after it has received the wrapped carry from h9, so that
			// contribution is also passed up into h1.
			postCarry.V0 = feLocal.V0 + ((long)0x2000000);
			feLocal.V1 += postCarry.V0 >> 26;
			feLocal.V0 -= postCarry.V0 & Top38Bits;

			postCarry.V2 = feLocal.V2 + ((long)0x2000000);
			feLocal.V3 += postCarry.V2 >> 26;
			feLocal.V2 -= postCarry.V2 & Top38Bits;
			postCarry.V4 = feLocal.V4 + ((long)0x2000000);
			feLocal.V5 += postCarry.V4 >> 26;
			feLocal.V4 -= postCarry.V4 & Top38Bits;
			postCarry.V6 = feLocal.V6 + ((long)0x2000000);
			feLocal.V7 += postCarry.V6 >> 26;
			feLocal.V6 -= postCarry.V6 & Top38Bits;
			postCarry.V8 = feLocal.V8 + ((long)0x2000000);
			feLocal.V9 += postCarry.V8 >> 26;
			feLocal.V8 -= postCarry.V8 & Top38Bits;
			// As in Mul, the casts keep the low 32 bits and rely on the single carry round having
			// brought each limb back near its width.
			h.V0 = (int)feLocal.V0;
			h.V1 = (int)feLocal.V1;
			h.V2 = (int)feLocal.V2;
			h.V3 = (int)feLocal.V3;
			h.V4 = (int)feLocal.V4;
			h.V5 = (int)feLocal.V5;
			h.V6 = (int)feLocal.V6;
			h.V7 = (int)feLocal.V7;
			h.V8 = (int)feLocal.V8;
			h.V9 = (int)feLocal.V9;
		}

	}
}
