/*
 * Carries a DSA private value x with the domain parameters p, q and g for
 * DsaKeyFactory.GeneratePrivate, storing each reference as given with no checks.
 */
using System.Runtime.Serialization.Formatters.Binary;
using CertificateTools;

namespace CertificateTools
{
	internal class DsaPrivateKeySpec : IKeyParameters
	{
		private BigIntValue x;
		private BigIntValue p;
		private BigIntValue q;
		private BigIntValue g;
		
		public DsaPrivateKeySpec(BigIntValue x, BigIntValue p, BigIntValue q, BigIntValue g)
		{
			this.x = x;
			this.p = p;
			this.q = q;
			this.g = g;
		}
		public BigIntValue GetX()
		{
			return x;
		}
		public BigIntValue GetP()
		{
			return p;
		}
		public BigIntValue GetQ()
		{
			return q;
		}
		public BigIntValue GetG()
		{
			return g;
		}
	}
}
