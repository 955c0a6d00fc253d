namespace Core
{
	// Minimal declaration (issue 21): Core.TlsClientSettingsBase (the TLS settings base of the CRL/OCSP managers) names
	// these. The first-commit TlsSettingsApplier.cs stays out: it sets the extension sets and options of the SSL engine's
	// client, which is in no file of the repo. Applying TLS settings raises "unsupported".
	public class TlsSettingsApplier
	{
		public static void ApplySettings(SBSimpleSSL.TElCustomSimpleSSLClient Client, SocketSettingsStore SocketSettings, ProxyOptions ProxySettings, TlsSettingsData TLSSettings)
		{
			ValueUtilities.ThrowNotSupported();
		}

		public static void ApplySettings(SBSSLClient.TElSSLClient Client, TlsSettingsData TLSSettings)
		{
			ValueUtilities.ThrowNotSupported();
		}

		public static void ApplySettings(SBSimpleFTPS.TElSimpleFTPSClient Client, TlsSettingsData TLSSettings)
		{
			ValueUtilities.ThrowNotSupported();
		}

		public static void ApplySocketSettings(SBSocketClient.TElBaseSocketClient SocketClient, SocketSettingsStore SocketSettings, ProxyOptions ProxySettings)
		{
			ValueUtilities.ThrowNotSupported();
		}

		public static void ApplySocketSettings(SBSocket.TElSocket Socket, SocketSettingsStore SocketSettings)
		{
			ValueUtilities.ThrowNotSupported();
		}

		public static void ApplyTLSExtensions(SBSSLClient.TElSSLClient Client, string Extensions)
		{
			ValueUtilities.ThrowNotSupported();
		}

		// The written simple SSL client's data channel stands where the engine's client was (TElCustomSimpleSSLClient.Client).
		public static void ApplyTLSExtensions(SBSimpleSSL.TElSimpleSSLDataChannel Client, string Extensions)
		{
			ValueUtilities.ThrowNotSupported();
		}

		public static int FindCipherSuiteIndex(string name)
		{
			ValueUtilities.ThrowNotSupported();
			return -1;
		}
	}
}
