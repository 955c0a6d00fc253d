// Written from its callers (the built-in hash function TElBuiltInHashFunction): the GOST units' base class is absent from the
// first commit. Only the members called. A GOST object keeps the data it was given, so Clone copies a running computation; the
// substitution block is the 128-value S-box (8 rows of 16), as BouncyCastle's GOST 28147 classes take it.
namespace SBGOSTCommon
{
	public class TElGOSTBase : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FSubstBlock;
		protected internal System.IO.MemoryStream FData = new System.IO.MemoryStream();

		public virtual void Reset()
		{
			FData.SetLength(0);
		}

		public virtual void Init(byte[] SubstBlock)
		{
			FSubstBlock = SBBufferUtils.__Global.CloneArray(SubstBlock);
			Reset();
		}

		public virtual void Clone(TElGOSTBase Source)
		{
			FSubstBlock = Source.FSubstBlock == null ? null : SBBufferUtils.__Global.CloneArray(Source.FSubstBlock);
			FData.SetLength(0);
			byte[] D = Source.FData.ToArray();
			FData.Write(D, 0, D.Length);
		}
	}
}
