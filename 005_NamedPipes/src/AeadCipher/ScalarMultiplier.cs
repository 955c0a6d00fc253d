/*
 * Implements arithmetic on field elements held as sixteen 28-bit limbs, plus a scalar
 * multiplication routine built on top of it. The limb code folds any carry out of the top limb
 * back into limbs 0 and 8, so 2^448 counts as 2^224 + 1 and values are taken modulo p = 2^448 -
 * 2^224 - 1. Subtract and Negate add a bias of 2p so unsigned limbs never go below zero, and
 * CarryPropagate then brings limbs back near 28 bits. Normalize gives the single canonical value
 * below p, which the zero and equality tests compare. ScalarMultiply turns two 32-byte scalars
 * into signed digits with ToSignedDigits and walks them from the top digit down, combining a table
 * built from the point with the static _HzB table.
 */
namespace AeadCipher
{
    partial class ScalarMultiplier
    {
        /// <summary>
        /// Recodes a 256-bit little-endian scalar into 256 signed digits, written in place into the
        /// caller's array (at least 256 entries). Every nonzero digit comes out odd and in [-15,
        /// 15], and the digits still sum to the scalar when digit i is weighted by 2^i. Example: a
        /// low byte of 0x0B gives bits 1,1,0,1; the second loop folds them into digits[0] = 11 and
        /// clears digits 1 and 3.
        /// </summary>
        public static void ToSignedDigits(ref int[] digits, byte[] scalar)
        {
            int i, j, n;

            // Splits the scalar into one bit per digit, starting with the least significant bit of
            // byte 0.
            for (i = 0; i <= 255; i++)
            {
                digits[i] = 1 & (scalar[i >> 3] >> (i & 7));
            }
            // At each nonzero digit, tries to absorb the next up to six higher digits into it. The
            // digit stays odd because every absorbed term is shifted left by at least 1.
            for (i = 0; i <= 255; i++)
            {
                if (digits[i] != 0)
                {
                    // The i + j < 256 bound stops the window at the top of the array, so a digit
                    // near the end absorbs fewer bits.
                    for (j = 1; j <= 6 && i + j < 256; j++)
                    {
                        if (digits[i + j] != 0)
                        {
                            // Absorbing is allowed only while the digit stays at or below 15,
                            // which is the largest value the table lookup can index.
                            if (digits[i] + (digits[i + j] << j) <= 15)
                            {
                                digits[i] += digits[i + j] << j;
                                digits[i + j] = 0;
                            }
                            else if (digits[i] - (digits[i + j] << j) >= -15)
                            {
                                // If adding would go past 15, the code subtracts instead and
                                // pushes a carry upward. Example: bits 0..4 all set (31). Digit 0
                                // grows to 15, then 15 + 16 is too big, so digit 0 becomes -1 and
                                // a carry moves into bit 4.
                                digits[i] -= digits[i + j] << j;
                                // Ripples the carry the way binary +1 does: set digits turn to 0
                                // until the first 0, which turns to 1. In the 31 example bit 4
                                // clears and bit 5 is set, so -1 + 32 = 31.
                                for (n = i + j; n <= 255; n++)
                                {
                                    if (digits[n] != 0)
                                    {
                                        digits[n] = 0;
                                    }
                                    else
                                    {
                                        digits[n] = 1;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Neither adding nor subtracting stays within ±15, so no more bits
                                // are absorbed into this digit.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Computes a combination of pointScalar applied to point and baseScalar applied to the
        /// static _HzB table, writing it into result. Both scalars are read as 32 bytes, and the
        /// digit buffers are sized 256 to match ToSignedDigits.
        /// </summary>
        public static void ScalarMultiply(ref GroupElement result, byte[] pointScalar, ProjectivePoint point, byte[] baseScalar)
        {
            int[] pointDigits = new int[256];
            int[] baseDigits = new int[256];
            // Eight entries, one for each odd digit magnitude 1, 3, ..., 15; a digit d is looked
            // up at index |d| / 2.
            PrecomputedPoint[] table = new PrecomputedPoint[8];
            WorkingPoint working = new WorkingPoint();
            ProjectivePoint temp = new ProjectivePoint();
            ProjectivePoint doubled = new ProjectivePoint();

            int i = 0;
            for (; i < 8; i++)
            {
                table[i] = new PrecomputedPoint();
            }

            ToSignedDigits(ref pointDigits, pointScalar);
            ToSignedDigits(ref baseDigits, baseScalar);

            // The first entry comes from the point itself. doubled is derived once from the point
            // and then reused to step from each entry to the next.
            _Ywb(ref table[0], point);
            _Ye(ref working, point);
            _Nm(ref doubled, working);


            // Each entry is produced from the previous entry and doubled. The chain has to run in
            // order, because entry k needs entry k-1.
            _Vyb(ref working, doubled, table[0]);
            _Nm(ref temp, working);
            _Ywb(ref table[1], temp);

            _Vyb(ref working, doubled, table[1]);
            _Nm(ref temp, working);
            _Ywb(ref table[2], temp);

            _Vyb(ref working, doubled, table[2]);
            _Nm(ref temp, working);
            _Ywb(ref table[3], temp);

            _Vyb(ref working, doubled, table[3]);
            _Nm(ref temp, working);
            _Ywb(ref table[4], temp);

            _Vyb(ref working, doubled, table[4]);
            _Nm(ref temp, working);
            _Ywb(ref table[5], temp);

            _Vyb(ref working, doubled, table[5]);
            _Nm(ref temp, working);
            _Ywb(ref table[6], temp);

            _Vyb(ref working, doubled, table[6]);
            _Nm(ref temp, working);
            _Ywb(ref table[7], temp);

            // result must be set up before the main loop, because each iteration starts from it.
            _SQb(result);

            // Finds the highest position where either scalar has a nonzero digit, so leading zero
            // digits cost no work. If both scalars are zero, i ends at -1, the next loop is
            // skipped, and result stays as _SQb left it.
            for (i = 255; i >= 0; --i)
            {
                if (pointDigits[i] != 0 || baseDigits[i] != 0)
                {
                    break;
                }
            }
            // Goes from the top digit down to digit 0, continuing from the index the search left
            // in i.
            for (; i >= 0; --i)
            {
                // Every position runs _snb on result, including positions where both digits are
                // zero, so each position keeps its weight.
                _snb(ref working, result);

                // A positive digit goes through _Vyb and a negative one through _gQB, with the
                // same table entry for |d|, so the digit's sign picks the operation. A zero digit
                // skips both.
                if (pointDigits[i] > 0)
                {
                    _Nm(ref temp, working);
                    _Vyb(ref working, temp, table[pointDigits[i] / 2]);
                }
                else if (pointDigits[i] < 0)
                {
                    _Nm(ref temp, working);
                    _gQB(ref working, temp, table[(-pointDigits[i]) / 2]);
                }
                // The base scalar's digits are handled the same way, but against the static _HzB
                // table with _U0A and _3Gb.
                if (baseDigits[i] > 0)
                {
                    _Nm(ref temp, working);
                    _U0A(ref working, temp, _HzB[baseDigits[i] / 2]);
                }
                else if (baseDigits[i] < 0)
                {
                    _Nm(ref temp, working);
                    _3Gb(ref working, temp, _HzB[(-baseDigits[i]) / 2]);
                }
                // Writes the accumulated working value back into result, ready for the next
                // position or as the final answer.
                _XQb(ref result, working);
            }
        }

        /// <summary>
        /// Sets all sixteen limbs to zero, which is the value 0.
        /// </summary>
        public static void SetZero(FieldElement fe)
        {
            fe._to = 0;
            fe._UFA = 0;
            fe._TrB = 0;
            fe._rgA = 0;
            fe._dKA = 0;
            fe._I0 = 0;
            fe._2xB = 0;
            fe._Rd = 0;
            fe._8yb = 0;
            fe._lrA = 0;
            fe._kpB = 0;
            fe._fq = 0;
            fe._f6B = 0;
            fe._ydc = 0;
            fe._IZb = 0;
            fe._D4B = 0;
        } // fe_0

        /// <summary>
        /// Sets limb 0 to 1 and all other limbs to zero, which is the value 1.
        /// </summary>
        public static void SetOne(FieldElement fe)
        {
            fe._to = 1;
            fe._UFA = 0;
            fe._TrB = 0;
            fe._rgA = 0;
            fe._dKA = 0;
            fe._I0 = 0;
            fe._2xB = 0;
            fe._Rd = 0;
            fe._8yb = 0;
            fe._lrA = 0;
            fe._kpB = 0;
            fe._fq = 0;
            fe._f6B = 0;
            fe._ydc = 0;
            fe._IZb = 0;
            fe._D4B = 0;
        } // fe_1

        public static void SetFromUint(FieldElement fe, uint value)
        {
            // Limb 0 takes the low 28 bits and limb 1 the top 4 bits, so every 32-bit value fits
            // without carrying. Example: 0x30000005 gives limb0 = 5 and limb1 = 3.
            fe._to = value & ((1 << 28) - 1);
            fe._UFA = value >> 28;
            fe._TrB = 0;
            fe._rgA = 0;
            fe._dKA = 0;
            fe._I0 = 0;
            fe._2xB = 0;
            fe._Rd = 0;
            fe._8yb = 0;
            fe._lrA = 0;
            fe._kpB = 0;
            fe._fq = 0;
            fe._f6B = 0;
            fe._ydc = 0;
            fe._IZb = 0;
            fe._D4B = 0;
        }

        /// <summary>
        /// Copies each limb into result field by field, so result and x stay separate objects.
        /// </summary>
        public static void Copy(ref FieldElement result, FieldElement x)
        {
            result._to = x._to;
            result._UFA = x._UFA;
            result._TrB = x._TrB;
            result._rgA = x._rgA;
            result._dKA = x._dKA;
            result._I0 = x._I0;
            result._2xB = x._2xB;
            result._Rd = x._Rd;
            result._8yb = x._8yb;
            result._lrA = x._lrA;
            result._kpB = x._kpB;
            result._fq = x._fq;
            result._f6B = x._f6B;
            result._ydc = x._ydc;
            result._IZb = x._IZb;
            result._D4B = x._D4B;
        } // fe_copy

        /// <summary>
        /// Adds count copies of p without carrying. Each limb gains 0x0fffffff * count, which
        /// together make count * (2^448 - 1), and limb 8 then loses count, which is count * 2^224.
        /// The value stays the same modulo p while every limb grows, so a later subtraction cannot
        /// wrap a limb below zero.
        /// </summary>
        public static void AddModulusMultiple(ref FieldElement fe, uint count)
        {
            // Wraps for large count. Callers pass 1 or 2, which keeps each limb under 2^30 before
            // the limb's own value is added.
            uint offset = 0x0fffffff * count;

            fe._to += offset;
            fe._UFA += offset;
            fe._TrB += offset;
            fe._rgA += offset;
            fe._dKA += offset;
            fe._I0 += offset;
            fe._2xB += offset;
            fe._Rd += offset;
            fe._8yb += offset;
            fe._lrA += offset;
            fe._kpB += offset;
            fe._fq += offset;
            fe._f6B += offset;
            fe._ydc += offset;
            fe._IZb += offset;
            fe._D4B += offset;
            // Limb 8 carries the -2^224 term of p, so the correction goes there only.
            fe._8yb -= count;
        }

        /// <summary>
        /// Pushes each limb's bits above 28 into the next limb, once, without fully reducing. Limbs
        /// end near 28 bits but may hold a small carry. Example: limb15 = 0x10000005 gives top = 1;
        /// limbs 0 and 8 each gain 1, and limb 15 becomes 5 plus limb 14's carry.
        /// </summary>
        public static void CarryPropagate(ref FieldElement fe)
        {
            // The top limb's carry is taken first, before limb 15 is overwritten. Its weight 2^448
            // folds to 2^224 + 1, so it is added to limb 8 and, at the end, to limb 0.
            uint top = fe._D4B >> 28;
            fe._8yb = fe._8yb + top;
            // Limbs are updated from the top down, so each one reads the lower limb's carry before
            // that lower limb is masked.
            fe._D4B = (fe._D4B & 0x0fffffff) + (fe._IZb >> 28);
            fe._IZb = (fe._IZb & 0x0fffffff) + (fe._ydc >> 28);
            fe._ydc = (fe._ydc & 0x0fffffff) + (fe._f6B >> 28);
            fe._f6B = (fe._f6B & 0x0fffffff) + (fe._fq >> 28);
            fe._fq = (fe._fq & 0x0fffffff) + (fe._kpB >> 28);
            fe._kpB = (fe._kpB & 0x0fffffff) + (fe._lrA >> 28);
            fe._lrA = (fe._lrA & 0x0fffffff) + (fe._8yb >> 28);
            fe._8yb = (fe._8yb & 0x0fffffff) + (fe._Rd >> 28);
            fe._Rd = (fe._Rd & 0x0fffffff) + (fe._2xB >> 28);
            fe._2xB = (fe._2xB & 0x0fffffff) + (fe._I0 >> 28);
            fe._I0 = (fe._I0 & 0x0fffffff) + (fe._dKA >> 28);
            fe._dKA = (fe._dKA & 0x0fffffff) + (fe._rgA >> 28);
            fe._rgA = (fe._rgA & 0x0fffffff) + (fe._TrB >> 28);
            fe._TrB = (fe._TrB & 0x0fffffff) + (fe._UFA >> 28);
            fe._UFA = (fe._UFA & 0x0fffffff) + (fe._to >> 28);
            // Limb 0 gets no carry from below, only the folded top carry saved at the start.
            fe._to = (fe._to & 0x0fffffff) + top;
        }

        /// <summary>
        /// Copies x limb by limb through a 64-bit mask. Even limbs use the low 32 bits and odd
        /// limbs use the high 32 bits, so an all-ones or all-zero mask keeps or clears every limb.
        /// </summary>
        public static void MaskWith(ref FieldElement result, FieldElement x, ulong mask)
        {
            // Splits the 64-bit mask into its two halves once, before the limbs are masked.
            uint maskHigh = (uint)(mask >> 32), maskLow = (uint)mask;
            result._to = (x._to) & maskLow;
            result._UFA = (x._UFA) & maskHigh;
            result._TrB = (x._TrB) & maskLow;
            result._rgA = (x._rgA) & maskHigh;
            result._dKA = (x._dKA) & maskLow;
            result._I0 = (x._I0) & maskHigh;
            result._2xB = (x._2xB) & maskLow;
            result._Rd = (x._Rd) & maskHigh;
            result._8yb = (x._8yb) & maskLow;
            result._lrA = (x._lrA) & maskHigh;
            result._kpB = (x._kpB) & maskLow;
            result._fq = (x._fq) & maskHigh;
            result._f6B = (x._f6B) & maskLow;
            result._ydc = (x._ydc) & maskHigh;
            result._IZb = (x._IZb) & maskLow;
            result._D4B = (x._D4B) & maskHigh;
        }

        /// <summary>
        /// Computes x - y + 2p, then carries. The precondition is that each limb of y is at most
        /// 0x1ffffffe plus the same limb of x; otherwise the unsigned limb wraps.
        /// </summary>
        public static void Subtract(ref FieldElement result, FieldElement x, FieldElement y)
        {
            // 0x1ffffffe is 2 * 0x0fffffff. Together with the -2 on limb 8 below, the sixteen
            // biases add exactly 2p.
            result._to = 0x1ffffffe + x._to - y._to;
            result._UFA = 0x1ffffffe + x._UFA - y._UFA;
            result._TrB = 0x1ffffffe + x._TrB - y._TrB;
            result._rgA = 0x1ffffffe + x._rgA - y._rgA;
            result._dKA = 0x1ffffffe + x._dKA - y._dKA;
            result._I0 = 0x1ffffffe + x._I0 - y._I0;
            result._2xB = 0x1ffffffe + x._2xB - y._2xB;
            result._Rd = 0x1ffffffe + x._Rd - y._Rd;
            result._8yb = 0x1ffffffe + x._8yb - y._8yb;
            result._lrA = 0x1ffffffe + x._lrA - y._lrA;
            result._kpB = 0x1ffffffe + x._kpB - y._kpB;
            result._fq = 0x1ffffffe + x._fq - y._fq;
            result._f6B = 0x1ffffffe + x._f6B - y._f6B;
            result._ydc = 0x1ffffffe + x._ydc - y._ydc;
            result._IZb = 0x1ffffffe + x._IZb - y._IZb;
            result._D4B = 0x1ffffffe + x._D4B - y._D4B;
            // This is the 2^224 part of the 2p bias, made up at limb 8 after all sixteen limbs are
            // set.
            result._8yb -= 2;
            CarryPropagate(ref result);
        }

        /// <summary>
        /// Adds limb by limb with no bias, so each input limb should be near 28 bits to keep the
        /// sums inside 32 bits before the carry pass.
        /// </summary>
        public static void Add(ref FieldElement result, FieldElement x, FieldElement y)
        {
            result._to = x._to + y._to;
            result._UFA = x._UFA + y._UFA;
            result._TrB = x._TrB + y._TrB;
            result._rgA = x._rgA + y._rgA;
            result._dKA = x._dKA + y._dKA;
            result._I0 = x._I0 + y._I0;
            result._2xB = x._2xB + y._2xB;
            result._Rd = x._Rd + y._Rd;
            result._8yb = x._8yb + y._8yb;
            result._lrA = x._lrA + y._lrA;
            result._kpB = x._kpB + y._kpB;
            result._fq = x._fq + y._fq;
            result._f6B = x._f6B + y._f6B;
            result._ydc = x._ydc + y._ydc;
            result._IZb = x._IZb + y._IZb;
            result._D4B = x._D4B + y._D4B;
            CarryPropagate(ref result);
        }

        /// <summary>
        /// Adds value into limb 0 and carries only into limb 1; limb 1 is not masked, so a later
        /// carry pass still has to bring it back to 28 bits.
        /// </summary>
        public static void AddSmall(ref FieldElement fe, uint value)
        {
            fe._to += value;
            // 268435455 is 0x0fffffff, the same 28-bit limb mask used elsewhere.
            fe._UFA += fe._to >> 28;
            fe._to = fe._to & 268435455;
        }

        /// <summary>
        /// Subtracts from limb 0 first, then adds p so that a wrapped limb 0 comes back to a
        /// nonnegative total, then carries. value should be small, or limb 0 stays wrapped.
        /// </summary>
        public static void SubtractSmall(ref FieldElement fe, uint value)
        {
            fe._to -= value;
            // Adding one p is enough for a small value, and it leaves the result unchanged modulo
            // p.
            AddModulusMultiple(ref fe, 1);
            CarryPropagate(ref fe);
        }

        /// <summary>
        /// Computes 2p - x with the same bias as Subtract, so each limb of x must be at most
        /// 0x1ffffffe.
        /// </summary>
        public static void Negate(ref FieldElement result, FieldElement x)
        {
            // Same as Subtract with x set to zero: each limb is 2 * 0x0fffffff minus x's limb.
            result._to = 0x1ffffffe - x._to;
            result._UFA = 0x1ffffffe - x._UFA;
            result._TrB = 0x1ffffffe - x._TrB;
            result._rgA = 0x1ffffffe - x._rgA;
            result._dKA = 0x1ffffffe - x._dKA;
            result._I0 = 0x1ffffffe - x._I0;
            result._2xB = 0x1ffffffe - x._2xB;
            result._Rd = 0x1ffffffe - x._Rd;
            result._8yb = 0x1ffffffe - x._8yb;
            result._lrA = 0x1ffffffe - x._lrA;
            result._kpB = 0x1ffffffe - x._kpB;
            result._fq = 0x1ffffffe - x._fq;
            result._f6B = 0x1ffffffe - x._f6B;
            result._ydc = 0x1ffffffe - x._ydc;
            result._IZb = 0x1ffffffe - x._IZb;
            result._D4B = 0x1ffffffe - x._D4B;
            result._8yb -= 2;
            CarryPropagate(ref result);
        }

        /// <summary>
        /// Swaps x and y when swap is 1 and leaves both alone when swap is 0, running the same
        /// steps in both cases. Any other value of swap gives a partial bit mix.
        /// </summary>
        public static void ConditionalSwap(ref FieldElement x, ref FieldElement y, int swap)
        {
            // Two's complement negation: 1 becomes 0xFFFFFFFF and 0 becomes 0, so the mask is all
            // ones or all zeros.
            swap = ~(swap) + 1;
            uint diff;
            uint mask = (uint)swap;

            // The pattern is the same for every limb: diff holds the differing bits, or none, and
            // XORing diff into both limbs swaps them.
            diff = (x._to ^ y._to) & mask;
            x._to = x._to ^ diff;
            y._to = y._to ^ diff;
            diff = (x._UFA ^ y._UFA) & mask;
            x._UFA = x._UFA ^ diff;
            y._UFA = y._UFA ^ diff;
            diff = (x._TrB ^ y._TrB) & mask;
            x._TrB = x._TrB ^ diff;
            y._TrB = y._TrB ^ diff;
            diff = (x._rgA ^ y._rgA) & mask;
            x._rgA = x._rgA ^ diff;
            y._rgA = y._rgA ^ diff;
            diff = (x._dKA ^ y._dKA) & mask;
            x._dKA = x._dKA ^ diff;
            y._dKA = y._dKA ^ diff;
            diff = (x._I0 ^ y._I0) & mask;
            x._I0 = x._I0 ^ diff;
            y._I0 = y._I0 ^ diff;
            diff = (x._2xB ^ y._2xB) & mask;
            x._2xB = x._2xB ^ diff;
            y._2xB = y._2xB ^ diff;
            diff = (x._Rd ^ y._Rd) & mask;
            x._Rd = x._Rd ^ diff;
            y._Rd = y._Rd ^ diff;
            diff = (x._8yb ^ y._8yb) & mask;
            x._8yb = x._8yb ^ diff;
            y._8yb = y._8yb ^ diff;
            diff = (x._lrA ^ y._lrA) & mask;
            x._lrA = x._lrA ^ diff;
            y._lrA = y._lrA ^ diff;
            diff = (x._kpB ^ y._kpB) & mask;
            x._kpB = x._kpB ^ diff;
            y._kpB = y._kpB ^ diff;
            diff = (x._fq ^ y._fq) & mask;
            x._fq = x._fq ^ diff;
            y._fq = y._fq ^ diff;
            diff = (x._f6B ^ y._f6B) & mask;
            x._f6B = x._f6B ^ diff;
            y._f6B = y._f6B ^ diff;
            diff = (x._ydc ^ y._ydc) & mask;
            x._ydc = x._ydc ^ diff;
            y._ydc = y._ydc ^ diff;
            diff = (x._IZb ^ y._IZb) & mask;
            x._IZb = x._IZb ^ diff;
            y._IZb = y._IZb ^ diff;
            diff = (x._D4B ^ y._D4B) & mask;
            x._D4B = x._D4B ^ diff;
            y._D4B = y._D4B ^ diff;
        }

        /// <summary>
        /// Replaces fe with its negation when mask is all ones and keeps it when mask is zero. Both
        /// values are always computed and chosen bit by bit without a branch.
        /// </summary>
        public static void ConditionalNegate(ref FieldElement fe, uint mask)
        {
            FieldElement negated = new FieldElement();
            Negate(ref negated, fe);
            // Negate gives 2p - x. Another 2p makes it 4p - x, which raises the negated limbs
            // before the bitwise choice.
            AddModulusMultiple(ref negated, 2);
            // Each limb keeps fe's bits where mask is 0 and takes negated's bits where mask is 1;
            // a mixed mask mixes bits of the two.
            fe._to = (fe._to & ~mask) | (negated._to & mask);
            fe._UFA = (fe._UFA & ~mask) | (negated._UFA & mask);
            fe._TrB = (fe._TrB & ~mask) | (negated._TrB & mask);
            fe._rgA = (fe._rgA & ~mask) | (negated._rgA & mask);
            fe._dKA = (fe._dKA & ~mask) | (negated._dKA & mask);
            fe._I0 = (fe._I0 & ~mask) | (negated._I0 & mask);
            fe._2xB = (fe._2xB & ~mask) | (negated._2xB & mask);
            fe._Rd = (fe._Rd & ~mask) | (negated._Rd & mask);
            fe._8yb = (fe._8yb & ~mask) | (negated._8yb & mask);
            fe._lrA = (fe._lrA & ~mask) | (negated._lrA & mask);
            fe._kpB = (fe._kpB & ~mask) | (negated._kpB & mask);
            fe._fq = (fe._fq & ~mask) | (negated._fq & mask);
            fe._f6B = (fe._f6B & ~mask) | (negated._f6B & mask);
            fe._ydc = (fe._ydc & ~mask) | (negated._ydc & mask);
            fe._IZb = (fe._IZb & ~mask) | (negated._IZb & mask);
            fe._D4B = (fe._D4B & ~mask) | (negated._D4B & mask);
        }

        /// <summary>
        /// Brings fe to its canonical value in [0, p) with 28-bit limbs, and throws
        /// CryptographicException with message _Drb if the limbs are too large for one subtraction
        /// of p to finish the job.
        /// </summary>
        public static void Normalize(ref FieldElement fe)
        {
            // Folds the top limb's carry into limbs 8 and 0 first, so limb 15 is 28 bits before p
            // is subtracted.
            fe._8yb = fe._8yb + (fe._D4B >> 28);
            fe._to = fe._to + (fe._D4B >> 28);
            fe._D4B &= 0x0fffffff;

            // Subtracts p limb by limb with a signed borrow. Shifting right 28 on a long is
            // arithmetic, so a negative borrow becomes -1 rather than a large positive carry.
            long borrow = 0;
            borrow += (long)fe._to - 0x0fffffff;
            fe._to = (uint)(borrow & 0x0fffffff);
            // The borrow is rescaled by 2^28 after each limb, so it stays a small signed amount
            // carried into the next limb.
            borrow >>= 28;
            borrow += (long)fe._UFA - 0x0fffffff;
            fe._UFA = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._TrB - 0x0fffffff;
            fe._TrB = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._rgA - 0x0fffffff;
            fe._rgA = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._dKA - 0x0fffffff;
            fe._dKA = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._I0 - 0x0fffffff;
            fe._I0 = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._2xB - 0x0fffffff;
            fe._2xB = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._Rd - 0x0fffffff;
            fe._Rd = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            // The +1 here subtracts 0x0ffffffe instead of 0x0fffffff, which is limb 8's digit of
            // p.
            borrow += (long)fe._8yb - 0x0fffffff + 1;
            fe._8yb = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._lrA - 0x0fffffff;
            fe._lrA = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._kpB - 0x0fffffff;
            fe._kpB = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._fq - 0x0fffffff;
            fe._fq = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._f6B - 0x0fffffff;
            fe._f6B = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._ydc - 0x0fffffff;
            fe._ydc = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._IZb - 0x0fffffff;
            fe._IZb = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            borrow += (long)fe._D4B - 0x0fffffff;
            fe._D4B = (uint)(borrow & 0x0fffffff);
            borrow >>= 28;
            // After subtracting p the final borrow must be 0 (value was at least p) or -1 (value
            // was below p). Anything else means the input was outside the range one subtraction
            // handles.
            if ((borrow != 0) && (borrow != -1))
            {
                throw (new System.Security.Cryptography.CryptographicException(_Drb));
            }
            // When borrow is -1, the masks give p's limb digits so p can be added back; when
            // borrow is 0 they give zero and the addition changes nothing.
            uint addend, addendMiddle;
            addend = (uint)(borrow & 0x0fffffff);
            addendMiddle = (uint)(borrow & 0x0ffffffe);

            ulong sum = 0;
            sum += fe._to + addend;
            fe._to = (uint) (sum & 0x0fffffff);
            sum = (sum >> 28) + fe._UFA + addend;
            fe._UFA = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._TrB + addend;
            fe._TrB = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._rgA + addend;
            fe._rgA = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._dKA + addend;
            fe._dKA = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._I0 + addend;
            fe._I0 = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._2xB + addend;
            fe._2xB = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._Rd + addend;
            fe._Rd = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._8yb + addendMiddle;
            fe._8yb = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._lrA + addend;
            fe._lrA = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._kpB + addend;
            fe._kpB = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._fq + addend;
            fe._fq = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._f6B + addend;
            fe._f6B = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._ydc + addend;
            fe._ydc = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._IZb + addend;
            fe._IZb = (uint)(sum & 0x0fffffff);
            sum = (sum >> 28) + fe._D4B + addend;
            fe._D4B = (uint)(sum & 0x0fffffff);
            sum >>= 28;
            // Adding p back after a -1 borrow must carry exactly 1 out of the top limb, cancelling
            // the borrow. With borrow 0 there must be no carry. Any other outcome throws.
            if ((long)sum + borrow != 0)
            {
                throw (new System.Security.Cryptography.CryptographicException(_Drb));
            }
        }

        /// <summary>
        /// Returns -1 (all bits set) when fe is 0 modulo p and 0 otherwise, a mask that can feed
        /// straight into the masked helpers.
        /// </summary>
        public static int IsZeroMask(FieldElement fe)
        {
            // Normalizes a copy so the caller's fe keeps its limbs. Normalize is needed because a
            // zero value can also be stored as p or 2p with nonzero limbs.
            FieldElement tmp = new FieldElement();
            Copy(ref tmp, fe);
            Normalize(ref tmp);
            if ((tmp._to | tmp._UFA | tmp._TrB | tmp._rgA | tmp._dKA | tmp._I0 | tmp._2xB
                | tmp._Rd | tmp._8yb | tmp._lrA | tmp._kpB | tmp._fq | tmp._f6B | tmp._ydc
                | tmp._IZb | tmp._D4B) == 0)
            {
                // -1 is all ones as an int, matching the mask form that ConditionalNegate and
                // MaskWith use.
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Tests equality modulo p by checking whether x - y is zero. The copies keep both inputs
        /// unchanged, and the result is the same -1 or 0 mask.
        /// </summary>
        public static int IsEqualMask(FieldElement x, FieldElement y)
        {
            FieldElement dx = new FieldElement();
            FieldElement dy = new FieldElement();
            Copy(ref dx, x);
            Copy(ref dy, y);
            // Carrying both copies first keeps their limbs near 28 bits, which Subtract needs so
            // its 2p bias is enough to keep limbs from wrapping.
            CarryPropagate(ref dx);
            CarryPropagate(ref dy);
            Subtract(ref dx, dx, dy);
            return IsZeroMask(dx);
        }

    }
}
