// Minimal declaration: only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBSSLSessionCache
{
	public class __Global
	{
		static readonly SBPKICache.TElCacheSwitch G_Cache = new SBPKICache.TElCacheSwitch();

		public static SBPKICache.TElCacheSwitch SSLSessionCache() { return G_Cache; }
	}
}
