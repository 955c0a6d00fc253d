// Written from its callers (TElPublicKeyMaterial's key fingerprint): SBHashFunction's TElHashFunction is absent from the first
// commit. Only the static one-shot Hash, computed by the built-in provider's first-commit hash function.
namespace SBHashFunction
{
	public partial class TElHashFunction : SBBaseClasses.TSBDisposableBase
	{
		public static byte[] Hash(int Algorithm, byte[] Buffer, int StartIndex, int Count)
		{
			var Hash = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(Algorithm, SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto);
			try
			{
				Hash.Update(Buffer, StartIndex, Count);
				return Hash.Finish();
			}
			finally
			{
				Hash.Free();
			}
		}
	}
}
