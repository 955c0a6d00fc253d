/*
 * Implements Curve448 scalar arithmetic and scalar multiplication on extensible and twisted
 * extensible group elements. SC448_BarrettMulOrMac multiplies two multiword numbers and,
 * optionally, adds an accumulator, reducing modulo a Barrett prime. SC448_BarrettDeserialize reads
 * a little-endian scalar and returns a mask from a final carry. The multipliers use a fixed table
 * of powers, a signed 5-bit window, signed combs from a precomputed table, and a variable-time
 * interleaved wNAF combination. The fixed-base routines first check that the table holds the
 * layout they read.
 */
using System.Numerics;
using SBCustomCertStorage;
using SBUtils;
using SBBaseClasses;

namespace SBEdMath
{
	public partial class __Global
	{

		/// <summary>
		/// Horner scheme over b's words, most significant first: each pass shifts mactmp up one
		/// word (times 2^32), adds a*b[j], then reduces. accum is read as the addend when doMac is
		/// nonzero and is always overwritten with the result.
		/// </summary>
		internal static void SC448_BarrettMulOrMac(ref uint[] accum, int nwords_accum, uint[] a, int nwords_a, uint[] b, int nwords_b, TSBBarrettPrime prime, uint doMac)
		{
			uint[] mactmp = null;
			int i;
			int j;
			int mactmp_len;
			if (nwords_a > prime.WordsCount)
			{
				mactmp_len = nwords_a;
			}
			else
			{
				mactmp_len = prime.WordsCount;
			}
			// The extra word holds the limb moved in by the shift before the reduction brings it
			// back down.
			mactmp_len += 1;
			if ((mactmp_len < nwords_accum) && (doMac != 0))
			{
				mactmp_len = nwords_accum;
			}
			SBUtils.__Global.SetLength(ref mactmp, mactmp_len);
			for (i = 0; i < mactmp_len - 1 + 1; i++)
			{
				mactmp[i] = ((uint)(0));
			}
			for (j = nwords_b-1; j >= 0; j += -1)
			{
				for (i = mactmp_len - 2; i >= 0; i += -1)
				{
					mactmp[i + 1] = mactmp[i];
				}
				mactmp[0] = 0;
				uint carry = SC448_WideMac(ref mactmp, 0, mactmp_len, a, nwords_a, b[j], 0);
				SC448_BarrettReduce(ref mactmp, mactmp_len, carry, prime);
			}
			if (doMac != 0)
			{
				uint carry;
				// Adds accum to the product, then reduces again so the final carry is folded back
				// in.
				carry = SC448_AddNrPacked(ref mactmp, accum, nwords_accum);
				SC448_BarrettReduce(ref mactmp, mactmp_len, carry, prime);
			}
			// Copies at most nwords_accum words and zero-fills any remaining words of accum.
			for (i = 0; (i) < (mactmp_len) && (i) < (nwords_accum); i++)
			{
				accum[i] = mactmp[i];
			}
			for (; i < nwords_accum; i++)
			{
				accum[i] = 0;
			}
		}

		/// <summary>
		/// Double-and-add from the least significant bit. working is both the input point and the
		/// output; current_power runs through P, 2P, 4P, and so on. For example, a first word of 5
		/// (binary 101) adds P and 4P.
		/// </summary>
		public static void GE448_ScalarMult(ref TSBGroupElement448_Extensible working, uint[] scalar)
		{
			TSBGroupElement448_Extensible current_power = default(TSBGroupElement448_Extensible);
			uint cur_scalar_word;
			int i;
			int j;
			if ((scalar == null ? 0 : scalar.Length) != SCALAR448_WORDS)
			{
				throw(new EElBasicCryptoError(SEDIncorrectParamLength));
			}
			GE448_Extensible_Copy(ref current_power, working);
			GE448_Extensible_Identity(ref working);
			if (scalar != null)
				for (i = 0; i < scalar.Length; i++)
				{
					cur_scalar_word = scalar[i];
					for (j = 0; j <= 31; j++)
					{
						if ((cur_scalar_word & 1) > 0)
						{
							GE448_AddExtensible(ref working, current_power);
						}
						GE448_DoubleExtensible(ref current_power);
						cur_scalar_word = (uint)((cur_scalar_word >> 1));
					}
				}
		}


		public static void GE448_ScalarMultTwisted(ref TSBGroupElement448_TwistedExtensible working, uint[] scalar)
		{
			uint[] adjusted_scalar = null;
			uint[] adjustment = null;
			TSBGroupElement448_TwistedExtensible a = default(TSBGroupElement448_TwistedExtensible);
			TSBGroupElement448_TwistedProjectiveNiels twice_a = default(TSBGroupElement448_TwistedProjectiveNiels);
			TSBGroupElement448_TwistedProjectiveNiels[] lookup_table = null;
			int idx;
			int aux;
			int sign_mask;
			int i;
			SBUtils.__Global.SetLength(ref adjusted_scalar, SCALAR448_WORDS);
			SBUtils.__Global.SetLength(ref adjustment, 28);
			// Copies 112 bytes, which fills the 28 words of the adjustment exactly.
			SBBufferUtils.__Global.SBMove(SCALARMUL448_FIXED_WINDOW_ADJUSTMENT, 0, adjustment, 0, 112);
			SC448_ConvertToSignedWindowForm(ref adjusted_scalar, scalar, SCALAR448_WORDS, adjustment, SCALAR448_WORDS);
			GE448_TwistedExtensible_Copy(ref a, working);
			GE448_DoubleTwistedExtensible(ref a);
			// Entry i holds (2i+1)·P: entry 0 is P, and each pass adds 2P. working is used as
			// scratch here and is replaced at the first window.
			lookup_table = new TSBGroupElement448_TwistedProjectiveNiels[16];
			GE448_TwistedExtensibleToTwistedPNiels(ref twice_a, a);
			GE448_TwistedExtensibleToTwistedPNiels(ref lookup_table[0], working);
			for (i = 1; i <= 15; i++)
			{
				GE448_AddTwistedPNielsToTwistedExtensible(ref working, twice_a);
				GE448_TwistedExtensibleToTwistedPNiels(ref lookup_table[i], working);
			}
			// The top window starts at bit 445. Word 13 shifted by 29 yields bits 445 to 447, so
			// this window holds at most three bits. From here there are 89 further 5-bit windows
			// down to bit 0.
			i = 445;
			idx = (int)(adjusted_scalar[i / 32] >> (i % 32)) & 0x1f;
			// A top bit of 1 gives a mask of 0, so the low 4 bits select the entry directly. A top
			// bit of 0 gives an all-ones mask, which inverts the index and negates the entry. For
			// example, 19 (10011) selects +7P and 12 (01100) selects −7P.
			sign_mask = (idx >> 4) - 1;
			idx ^= sign_mask;
			GE448_ConstantTimeLookupTwistedPNiels(ref twice_a, lookup_table, 16, idx & 0xf);
			GE448_CondNegateTwistedPNiels(ref twice_a, (uint)sign_mask);
			GE448_TwistedPNielsToTwistedExtensible(ref working, twice_a);
			for (i = i - 5; i >= 0; i -= 5)
			{
				for (aux = 0; aux <= 4; aux++)
				{
					GE448_DoubleTwistedExtensible(ref working);
				}
				idx = (int)(adjusted_scalar[i / 32] >> (i % 32));
				// A window starting at bit 27 or higher of a word spills into the next word. Those
				// bits are shifted into place and XORed in; the positions do not overlap. For
				// example, at i=30, bits 30–31 come from word 0 and bits 32–34 from word 1 shifted
				// left by 2. The top word has no successor to read.
				if ((i / 32 < 13) && (i % 32 >= 27))
				{
					idx ^= (int)(adjusted_scalar[i / 32 + 1] << (32 - i % 32));
				}
				idx &= 0x1f;
				sign_mask = (idx >> 4) - 1;
				idx ^= sign_mask;
				GE448_ConstantTimeLookupTwistedPNiels(ref twice_a, lookup_table, (int)(16), (int)(idx & 0xf));
				GE448_CondNegateTwistedPNiels(ref twice_a, (uint)(sign_mask));
				GE448_AddTwistedPNielsToTwistedExtensible(ref working, twice_a);
			}
		}


		/// <summary>
		/// Signed comb multiplication with FN combs, FT teeth and spacing FS. If scheduling the
		/// scalar returns 0, the method returns 0 immediately and OutV is left untouched. Otherwise
		/// OutV is overwritten and the scheduling result is returned.
		/// </summary>
		public static uint GE448_ScalarMultTwistedFixedBase(ref TSBGroupElement448_TwistedExtensible OutV, uint[] scalar, int nbits, TElFixedBaseTable448 table)
		{
			int i;
			int j;
			int k;
			int limit;
			int limit2;
			int limit3;
			int N_min;
			uint[] adjusted_scalar = null;
			TSBGroupElement448_TwistedNiels twisted_niels = default(TSBGroupElement448_TwistedNiels);
			uint buffer;
			uint sign_mask;
			uint absolute_value;
			table.RequireTwistedFixedBase();
			limit = table.FN;
			limit2 = table.FT;
			limit3 = table.FS;
			// Rounds nbits up to whole words, with a floor of SCALAR448_WORDS.
			N_min = (nbits + 32 - 1) / 32;
			if (N_min < SCALAR448_WORDS)
			{
				N_min = SCALAR448_WORDS;
			}
			SBUtils.__Global.SetLength(ref adjusted_scalar, N_min);
			uint result = SC448_ScheduleScalarForCombs(ref adjusted_scalar, scalar, nbits, table);
			if (result == 0)
			{
				return (uint)(result);
			}
			for (k = 0; k <= limit3 - 1; k++)
			{
				if (k > 0)
				{
					GE448_DoubleTwistedExtensible(ref OutV);
				}
				for (i = 0; i <= limit - 1; i++)
				{
					buffer = 0;
					for (j = 0; j <= limit2 - 1; j++)
					{
						// Tooth j of comb i reads bit (FS−1−k) + j·FS + i·FS·FT. For example, with
						// FS=3, FT=2, k=0 and i=1, the bits read are 8 and 11. Bits past the
						// buffer count as zero.
						absolute_value = (uint)(limit3 - 1 - k + j * limit3 + i * limit3 * limit2);
						if (absolute_value < 32 * N_min)
						{
							buffer |= ((adjusted_scalar[absolute_value / 32] >> (int)(absolute_value % 32)) & 1) << j;
						}
					}

					// The top tooth acts as the sign, using the same mask trick as the windowed
					// method. The remaining FT−1 bits index the block of 2^(FT−1) entries that
					// belongs to comb i.
					sign_mask = (buffer >> (limit2 - 1)) - 1;
					buffer ^= sign_mask;
					buffer &= (uint)((1 << (limit2 - 1)) - 1);
					GE448_ConstantTimeLookupTwistedNiels(ref twisted_niels, table.FTwistedNielsTable, (i << (limit2 - 1)), (1 << (limit2 - 1)), (int)(buffer));
					GE448_CondNegateTwistedNiels(ref twisted_niels, sign_mask);
					// The first lookup initializes OutV instead of adding, so OutV need not be set
					// beforehand.
					if ((k > 0) || (i > 0))
					{
						GE448_AddTwistedNielsToTwistedExtensible(ref OutV, twisted_niels);
					}
					else
					{
						GE448_TwistedNielsToTwistedExtensible(ref OutV, twisted_niels);
					}
				}
			}
			return (uint)(result);
		}


		/// <summary>
		/// Adds the variable point scaled by scalar_var (4-bit wNAF) to the table's base scaled by
		/// scalar_pre (FWnafBitsPre wNAF). Both are processed in one shared doubling chain. Timing
		/// depends on the scalars. index_pre counts entries consumed from control_var, and
		/// index_var counts entries consumed from control_pre.
		/// </summary>
		public static void GE448_LinearComboVarFixedVartime(ref TSBGroupElement448_TwistedExtensible working, uint[] scalar_var, int nbits_var, uint[] scalar_pre, int nbits_pre, TElFixedBaseTable448 table)
		{
			table.RequireTwistedFixedBaseWnaf();
			int newbits = table.FWnafBitsPre;
			TSBScalarMultVarTimeControl448[] control_var = null;
			TSBScalarMultVarTimeControl448[] control_pre = null;
			TSBGroupElement448_TwistedProjectiveNiels[] lookup_table = null;
			int ncb_var;
			int ncb_pre;
			int index_var;
			int index_pre;
			int power;
			control_var = new TSBScalarMultVarTimeControl448[(nbits_var / 5) + 3];
			control_pre = new TSBScalarMultVarTimeControl448[(nbits_pre / (newbits + 1)) + 3];
			ncb_var = SC448_RecodeWnaf(control_var, scalar_var, nbits_var, 4);
			ncb_pre = SC448_RecodeWnaf(control_pre, scalar_pre, nbits_pre, newbits);
			lookup_table = new TSBGroupElement448_TwistedProjectiveNiels[16];
			SC448_PrepareWnafTable(lookup_table, ref working, 4);
			index_var = 0;
			index_pre = 0;
			power = control_var[0].Power;
			// Starts from the digit with the highest power. When both powers match, both digits
			// are combined. A negative power means both recodings are empty, so the result is the
			// identity.
			if (power > control_pre[0].Power)
			{
				GE448_TwistedPNielsToTwistedExtensible(ref working, lookup_table[control_var[0].AddEnd >> 1]);
				index_pre++;
			}
			else if ((power == control_pre[0].Power) && (power >= 0))
			{
				GE448_TwistedPNielsToTwistedExtensible(ref working, lookup_table[control_var[0].AddEnd >> 1]);
				GE448_AddTwistedNielsToTwistedExtensible(ref working, table.FWnaf[control_pre[0].AddEnd >> 1]);
				index_pre++;
				index_var++;
			}
			else
			{
				power = control_pre[0].Power;
				GE448_TwistedNielsToTwistedExtensible(ref working, table.FWnaf[control_pre[0].AddEnd >> 1]);
				index_var++;
			}
			if (power < 0)
			{
				GE448_TwistedExtensible_Identity(ref working);
				return;
			}
			for (power = power - 1; power >= 0; power += -1)
			{
				GE448_DoubleTwistedExtensible(ref working);
				if (power == control_var[index_pre].Power)
				{
					if (control_var[index_pre].AddEnd > 0)
					{
						// Digits are odd, and AddEnd>>1 maps them to table slots. For example, 7
						// adds slot 3, while −7 negates before the shift and subtracts slot 3.
						GE448_AddTwistedPNielsToTwistedExtensible(ref working, lookup_table[control_var[index_pre].AddEnd >> 1]);
					}
					else
					{
						GE448_SubTwistedPNielsFromTwistedExtensible(ref working, lookup_table[-control_var[index_pre].AddEnd >> 1]);
					}
					index_pre++;
				}
				if (power == control_pre[index_var].Power)
				{
					if (control_pre[index_var].AddEnd > 0)
					{
						GE448_AddTwistedNielsToTwistedExtensible(ref working, table.FWnaf[control_pre[index_var].AddEnd >> 1]);
					}
					else
					{
						GE448_SubTwistedNielsFromTwistedExtensible(ref working, table.FWnaf[-control_pre[index_var].AddEnd >> 1]);
					}
					index_var++;
				}
			}
		}

		public static uint SC448_BarrettDeserialize(ref uint[] x, byte[] serial)
		{
			// Initializes the curve order on first use, when its low words are still empty.
			uint[] PrimeLow = G_Curve448_PrimeOrder.PrimeLow;
			if ((PrimeLow == null ? 0 : PrimeLow.Length) == 0)
			{
				InitializeCurve448Order();
			}
			uint result = SC448_BarrettDeserialize(ref x, serial, G_Curve448_PrimeOrder);
			return result;
		}

		/// <summary>
		/// x must already hold at least ceil(avail/4) words, and serial at least avail bytes. The
		/// method returns all ones when the final carry is zero and 0 when it is nonzero.
		/// </summary>
		internal static uint SC448_BarrettDeserialize(ref uint[] x, byte[] serial, TSBBarrettPrime prime)
		{
			ulong carry;
			long signed_carry;
			uint temp;
			int i;
			int j;
			int avail;
			avail = prime.WordsCount * 4;
			if (prime.PrimeShift > 0)
			{
				// Drops whole unused bytes from the top word. For instance, 14 words with a shift
				// of 16 gives 56−2 = 54 bytes.
				avail -= (int)((32 - prime.PrimeShift) / 8);
			}
			carry = 0;
			for (i = 0; i <= ((avail + 3) >> 2) - 1; i++)
			{
				// Keeps only the overflow from the previous word, so carry sums serial words with
				// PrimeLow words as one multiword addition.
				carry = carry >> 32;
				temp = 0;
				for (j = 0; (j < 4) && (4 * i + j < avail); j++)
				{
					temp |= ((uint)(((uint)(serial[4 * i + j]))) << (8 * j));
				}
				x[i] = temp;
				carry += temp;
				if (i < prime.LowWordsCount)
				{
					carry += prime.PrimeLow[i];
				}
			}
			if (prime.PrimeShift > 0)
			{
				carry = carry >> (int)(prime.PrimeShift);
			}
			else
			{
				carry = (carry >> 32);
			}
			signed_carry = (long)carry;
			signed_carry = -signed_carry;
			// Shifts twice because a C# long shift uses only the low 6 bits of the count, so a
			// shift by 64 would do nothing. Any positive carry becomes −1 and then 0 after the
			// complement; a zero carry gives all ones.
			signed_carry = (signed_carry >> 32);
			signed_carry = (signed_carry >> 32);
			uint result = (uint)(~signed_carry);
			return (uint)(result);
		}


		/// <summary>
		/// Adds table entry k for each set scalar bit k, counting from bit 0 of word 0.
		/// FDoubleExtensibleTable must therefore hold 32 entries per scalar word.
		/// </summary>
		public static void GE448_ScalarMultFixedBase(ref TSBGroupElement448_Extensible working, uint[] scalar, TElFixedBaseTable448 FixedBase)
		{
			int i;
			int j;
			int scalar_index;
			uint cur_scalar_word;
			if ((scalar == null ? 0 : scalar.Length) != SCALAR448_WORDS)
			{
				throw(new EElBasicCryptoError(SEDIncorrectParamLength));
			}
			FixedBase.RequireDoubleExtensibleTable();
			GE448_Extensible_Identity(ref working);
			scalar_index = 0;
			if (scalar != null)
				for (i = 0; i < scalar.Length; i++)
				{
					cur_scalar_word = scalar[i];
					for (j = 0; j <= 31; j++)
					{
						if ((cur_scalar_word & 1) > 0)
						{
							GE448_AddExtensible(ref working, FixedBase.FDoubleExtensibleTable[scalar_index]);
						}
						cur_scalar_word = (uint)((cur_scalar_word >> 1));
						scalar_index += 1;
					}
				}
		}
	}
}
