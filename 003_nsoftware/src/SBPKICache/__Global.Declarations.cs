// Minimal declaration (issue 21): only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBPKICache
{
	public class TElPKICache
	{
		public string CachePath = "";
	}

	// A switchable cache; Clear empties it (nothing is cached while its units are out of the build).
	public class TElCacheSwitch
	{
		public bool Enabled;
		public int PurgeInterval;
		public void Clear() { }
	}

	public class __Global
	{
		static readonly TElPKICache G_Cache = new TElPKICache();

		public static TElPKICache PKICache() { return G_Cache; }
	}
}
