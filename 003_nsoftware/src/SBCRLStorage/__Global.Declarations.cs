// Minimal declaration (issue 21): only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBCRLStorage
{
	public class TElCRLManager
	{
		public readonly SBPKICache.TElCacheSwitch CRLCache = new SBPKICache.TElCacheSwitch();
	}

	public class __Global
	{
		static readonly TElCRLManager G_Manager = new TElCRLManager();

		public static TElCRLManager CRLManagerAddRef() { return G_Manager; }
	}
}
