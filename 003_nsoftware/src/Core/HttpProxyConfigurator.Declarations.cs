namespace Core
{
	// Minimal declaration (issue 21): CertificateLoader's CRL download names it. The first-commit HttpProxyConfigurator.cs
	// stays out (it applies the TLS settings through TlsSettingsApplier and the TLS client units, which are out), so the
	// download raises "unsupported".
	public class HttpProxyConfigurator
	{
		public static void ApplySettings(SBHTTPSClient.TElHTTPSClient Client, SocketSettingsStore SocketSettings, ProxyOptions ProxySettings, TlsSettingsData TLSSettings)
		{
			ValueUtilities.ThrowNotSupported();
		}
	}
}
