// Written from its callers (the built-in hash function TElBuiltInHashFunction): TElUMAC is absent from the first commit (the
// unit's UHASH/PDF context records are there, without the NH context they need). UMAC (RFC 4418) is not written here and no
// library at hand has it: making one fails as the hash function fails for an algorithm it does not support.
namespace SBUMAC
{
	public class TElUMAC : SBBaseClasses.TSBDisposableBase
	{
		public TElUMAC(byte[] Key, int TagLength)
		{
			throw new SBHashFunction.EElHashFunctionError(88081, "Unsupported algorithm (UMAC)");
		}

		public void Update(byte[] Buffer, uint StartIndex, uint Count)
		{
		}

		public void Final_(byte[] Nonce, out byte[] Tag)
		{
			Tag = null;
		}

		public TElUMAC Clone()
		{
			return this;
		}
	}
}
