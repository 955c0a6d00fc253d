// Minimal declaration (issue 21): only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBHTTPSClient
{
	public class TElHTTPSClient : System.IDisposable
	{
		public SBCookieMgr.TElCookieManager CookieManager;
		// CertificateLoader's CRL download; the HTTP transport unit stays out, so a request raises "unsupported".
		public System.IO.Stream OutputStream;

		public TElHTTPSClient() { }

		public TElHTTPSClient(SBBaseClasses.TSBComponentBase Owner) { }

		public int Get(string URL) { throw new System.NotSupportedException("HTTP requests are not supported"); }

		public void Dispose() { }
	}

	public class __Global
	{
		static string G_UserAgent = "";
		static SBHTTPSConstants.TSBHTTPVersion G_Version = SBHTTPSConstants.TSBHTTPVersion.hvHTTP11;

		public static string HTTPGetUserAgent() { return G_UserAgent; }
		public static void HTTPSetUserAgent(string value) { G_UserAgent = value; }
		public static SBHTTPSConstants.TSBHTTPVersion HTTPGetVersion() { return G_Version; }
		public static void HTTPSetVersion(SBHTTPSConstants.TSBHTTPVersion value) { G_Version = value; }
	}
}
