/*
 * EncryptedData gathers four child parts; wC passes each child, in a fixed order, a fresh jGC e,
 * then hands G to e and passes e.ra() to b. tm calls tS on the same children in the same order,
 * carrying the offset e forward.
 */
using System.Runtime.ExceptionServices;

namespace ipc220B
{
	sealed class EncryptedData : jAE //EncryptedData
	{
		internal jYX EncryptionMethod = new jYX(); // EncryptionMethod
		internal jYb KeyInfo = new jYb(); // KeyInfo
		internal jzv CipherData = new jzv(); // CipherData
		internal jYi EncryptionProperties = new jYi(); // EncryptionProperties
		
		public EncryptedData()
		{
			G = 48;
			EncryptionProperties.G = 160;
		}

		public override void wC( jGC b) 
		{
			jGC e = new jGC();

			EncryptionMethod.wC(e);
			KeyInfo.wC(e);
			CipherData.wC(e);
			EncryptionProperties.wC(e);
			// G goes to e only after all four children.
			e.K(G);
			b.Y(e.ra());
		}

		protected internal override int tm(byte[] b, int e)
		{
			e=EncryptionMethod.tS(b,e);
			// Returns early with the offset reached so far when a child's J is false.
			if (!EncryptionMethod.J)
				return e;
			e=KeyInfo.tS(b,e);
			if (!KeyInfo.J)
				return e;
			e=CipherData.tS(b,e);
			if (!CipherData.J)
				return e;
			e=EncryptionProperties.tS(b,e);
			if (!EncryptionProperties.J)
				return e;
			// j is reached only when all four children report J true.
			e=j(b,e);
			return e;
		}

	}
}
