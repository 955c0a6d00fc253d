// Minimal declaration (issue 21): only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBCookieMgr
{
	public class TElCookieManager
	{
		// The cookie store format is the unit's own (not in the build): raises "unsupported".
		public void LoadFromStream(System.IO.Stream stream) { throw new System.NotSupportedException("SBCookieMgr is not in the build"); }
		public void SaveToStream(System.IO.Stream stream) { throw new System.NotSupportedException("SBCookieMgr is not in the build"); }
		// TElHTTPSClient's Cookie header from a manager it was given: the manager's store is the unit's own (not in the build).
		public string GetCookiesForURL(string URL, bool Secure, out int Format) { throw new System.NotSupportedException("SBCookieMgr is not in the build"); }
		// Settings Core.SecureHttpClient sets and reads (held). The declared manager holds no cookies (loading raises), so
		// Clear has nothing to remove.
		public bool IgnoreSecureFlag;
		public int DefClientCookieFmt;
		public void Clear() { }
	}

	public class __Global
	{
		static readonly TElCookieManager G_Cookies = new TElCookieManager();

		public static TElCookieManager GlobalCookies() { return G_Cookies; }
	}
}
