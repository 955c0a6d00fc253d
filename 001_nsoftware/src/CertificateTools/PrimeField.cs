/*
 * Wraps the prime of a prime field, rejecting null and any value the sign check reports as not
 * positive. Equality and hashing rest only on the stored prime, and GetCount returns prime._OGB().
 */
using System;
using CertificateTools;

namespace CertificateTools
{
	internal class PrimeField : ICountProvider
	{
		private BigIntValue prime;

		public PrimeField(BigIntValue p)
		{
			if (p == null)
			{
				throw new NullReferenceException("P is null");
			}

			if (p._3yE() != 1)
			{
				throw new System.ArgumentException("P is not positive");
			}

			prime = p;
		}

		public int GetCount()
		{
			return prime._OGB();
		}

		public BigIntValue GetPrime()
		{
			return prime;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			// The types must match exactly, so equal primes held in different subclasses compare
			// unequal.
			if (obj.GetType() != this.GetType())
			{
				return false;
			}
			PrimeField other = (PrimeField)obj;

			return prime.Equals(other.prime);
		}

		public override int GetHashCode()
		{
			return prime.GetHashCode();
		}
	}
}
