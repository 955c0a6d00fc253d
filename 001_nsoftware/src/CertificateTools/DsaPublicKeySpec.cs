/*
 * Carries a DSA public value y with the domain parameters p, q and g for
 * DsaKeyFactory.GeneratePublic, storing each reference as given with no checks.
 */
using System.Runtime.Serialization.Formatters.Binary;
using CertificateTools;

namespace CertificateTools
{
	internal class DsaPublicKeySpec : IKeyParameters
	{
		private BigIntValue y;
		private BigIntValue p;
		private BigIntValue q;
		private BigIntValue g;
		
		public DsaPublicKeySpec(BigIntValue y, BigIntValue p, BigIntValue q, BigIntValue g)
		{
			this.y = y;
			this.p = p;
			this.q = q;
			this.g = g;
		}
		public BigIntValue GetY()
		{
			return y;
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
