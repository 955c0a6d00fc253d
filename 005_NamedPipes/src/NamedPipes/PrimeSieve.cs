/*
 * Enumerates values start + t·increment up to an upper bound, skipping any found divisible by an
 * odd prime from a fixed table. The table of odd primes up to 32719 is built once. Each window of
 * at most 32768 candidates gets a bool array in which a marked position has a small factor.
 * NextCandidate walks the unmarked positions, moves on to the next window when one runs out, and
 * returns null once past the bound.
 */
using System;
using System.Security.Cryptography;

namespace NamedPipes {
	internal class PrimeSieve {
		private const int SmallPrimeCount = 3511;
		private const int SmallPrimeLimit = 32719;
		private const int MaxSieveLength = 32768;
		private BigNumber current;
		private BigNumber upperBound;
		private BigNumber step;
		private int position;
		private int[] smallPrimes;
		private bool[] sieve;

		public PrimeSieve(BigNumber start, BigNumber end, BigNumber increment) {
			smallPrimes = new int[SmallPrimeCount];
			current = start;
			upperBound = end;
			step = increment;
			position = 0;
			GenerateSmallPrimes();
			BuildSieve();
		}

		private void GenerateSmallPrimes() {
			int i = 1;
			int j = 0;
			int k = 0;
			// Entry 0 holds 1 rather than a prime; trial division below starts at index 1 to skip
			// it.
			smallPrimes[j++] = 1;
			for (int currPrime = 3; currPrime <= SmallPrimeLimit; currPrime += 2) {
				k = 1;
				for (; k < i; k++) {
					if ((currPrime % smallPrimes[k]) == 0)
						break;
				}
				if (k == i) {
					smallPrimes[j] = currPrime;
					// Trial division uses at most the first 53 odd primes, 3 to 251; since 251² =
					// 63001 exceeds 32719, that is enough for every odd number tested.
					i = (((54 < j) ? 54 : j));
					j++;
				}
			}
		}

		public BigNumber NextCandidate() {
			for (; position < sieve.Length; position++) {
				if (sieve[position] == false) {
					break;
				}
			}
			if (position == sieve.Length) {
				// Window exhausted: start moves on by step times the window length, and a new
				// sieve is built for the next window.
				current = current.Add(step.Multiply(BigNumber.FromInt(sieve.Length)));
				if (current.CompareTo(upperBound) > 0) return null;

				position = 0;
				BuildSieve();
				return NextCandidate();
			}
			// position is left one past the returned index, so the next call resumes after it.
			position++;
			return current.Add(step.Multiply(BigNumber.FromInt(position - 1)));
		}

		private void BuildSieve() {
			if (step.Equals(BigNumber.Zero))
				throw new CryptographicException("m_Step should not be ZERO.");
			// Candidates still in range, capped at one window; e.g. current 100, bound 200, step 2
			// gives 50 + 1 = 51 positions.
			int delta = upperBound.Subtract(current).Divide(step).Add(BigNumber.One).ToInt32();
			if (delta > MaxSieveLength)
				delta = MaxSieveLength;
			sieve = new bool[delta];
            {
                for (int i = 0; i < SmallPrimeCount; i++) {
                    BigNumber inc = step.ModInverse(BigNumber.FromInt(smallPrimes[i]));
                    MarkMultiples(sieve, smallPrimes[i], current, step, inc.ToInt32());
                }
            }
        }

		private void MarkMultiples(bool[] marks, int prime, BigNumber start, BigNumber increment, int inverse) {

			if (inverse > 0) {
				BigNumber remainder = start.Mod(BigNumber.FromInt(prime));

				// First t with start + t·increment divisible by prime is (−start)·increment⁻¹ mod
				// prime; e.g. start 10, increment 2, prime 3: (3 − 1)·2 % 3 = 1, and 12 is
				// divisible by 3. The product stays below 32719², which fits an int.
				int startPos = (((prime - remainder.ToInt32())* inverse) % prime);
				// When start fits in 32 bits and the first hit is the prime itself, marking starts
				// one prime later so that prime stays unmarked.
				if (((start.BitLength() + 31) / 32 <= 1) && (((start.Add(increment.Multiply(BigNumber.FromInt(startPos))))).ToInt32() == prime)) {
					startPos += prime;
				}
				for (; startPos < sieve.Length; startPos += prime) {
					sieve[startPos] = true;
				}
			}
		}

	}
}
