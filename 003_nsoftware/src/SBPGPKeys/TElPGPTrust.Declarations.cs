// Minimal declaration of TElPGPTrust (the first-commit class in sbpgpkeys.cs stays out: that unit's __Global needs the
// absent SBEdMath): only what the first-commit TElPGPSignature calls, the trust packet it holds and Assign.
namespace SBPGPKeys
{
	public class TElPGPTrust : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBPGPEntities.TElPGPTrustEntity FTrust = new SBPGPEntities.TElPGPTrustEntity();

		public void Assign(TElPGPTrust Source)
		{
			FTrust.Assign(Source.FTrust);
		}
	}
}
