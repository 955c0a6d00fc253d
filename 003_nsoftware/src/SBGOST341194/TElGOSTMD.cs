// Written from its callers (the built-in hash function TElBuiltInHashFunction): the GOST R 34.11-94 digest class is absent from
// the first commit. Only the members called, over BouncyCastle's GOST 3411 digest with the substitution block set by Init
// (BouncyCastle's default block otherwise).
namespace SBGOST341194
{
	public class TElGOSTMD : SBGOSTCommon.TElGOSTBase
	{
		public void Update(byte[] Buffer, uint StartIndex, uint Count)
		{
			FData.Write(Buffer, (int)StartIndex, (int)Count);
		}

		public void Final(out byte[] Digest)
		{
			var D = FSubstBlock == null ? new Org.BouncyCastle.Crypto.Digests.Gost3411Digest() : new Org.BouncyCastle.Crypto.Digests.Gost3411Digest(FSubstBlock);
			byte[] Data = FData.ToArray();
			D.BlockUpdate(Data, 0, Data.Length);
			Digest = new byte[D.GetDigestSize()];
			D.DoFinal(Digest, 0);
			Reset();
		}
	}
}
