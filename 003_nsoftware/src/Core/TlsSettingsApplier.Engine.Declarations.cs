namespace Core
{
	// Minimal declaration: Core.TlsClientSettingsBase (the TLS settings base of the CRL/OCSP managers and the
	// HTTP client) names these. The first-commit TlsSettingsApplier.cs stays out: it sets the extension sets and options of
	// the SSL engine's client, which is in no file of the repo; applying TLS settings to that client raises "unsupported".
	// The simple SSL client's settings and the socket settings are applied by the first-commit members in
	// TlsSettingsApplier.Client.cs.
	public partial class TlsSettingsApplier
	{
		// ApplySettings(TElSSLClient, ...) and ApplySettings(TElSimpleFTPSClient, ...): the first-commit members, moved unchanged
		// to TlsSettingsApplier.FTPS.cs (the FTPS client's SSL engine client holds the settings).

		// The first-commit member, moved unchanged out of TlsSettingsApplier.cs (the DTLS client's datagram socket).
		/// <summary>
		/// Unlike the socket client overload, this one sets no timeout and no proxy.
		/// </summary>
		public static void ApplySocketSettings(SBSocket.TElSocket Socket, SocketSettingsStore SocketSettings)
		{
			if (SocketSettings != null)
			{
				Socket.OutgoingLocalBinding.LocalIntfAddress = SocketSettings.LocalAddress;
				Socket.OutgoingLocalBinding.Port = SocketSettings.LocalPort;
				Socket.IncomingSpeedLimit = SocketSettings.IncomingSpeedLimit;
				Socket.OutgoingSpeedLimit = SocketSettings.OutgoingSpeedLimit;
				Socket.UseIPv6 = SocketSettings.UseIPv6;
			}
		}

		public static void ApplyTLSExtensions(SBSSLClient.TElSSLClient Client, string Extensions)
		{
			ValueUtilities.ThrowNotSupported();
		}

		// The written simple SSL client's data channel stands where the engine's client was (TElCustomSimpleSSLClient.Client).
		// Its cipher suites are set by the first-commit ApplyTLSCiphersuites (TlsSettingsApplier.FTPS.cs; the channel is an
		// engine client) and offered by the written client. Its TLS (BouncyCastle) offers its default groups and extensions:
		// an empty list, the default, changes nothing (as in the first-commit members); a list that names any raises
		// "unsupported".
		protected internal static void ApplyTLSECCurves(SBSimpleSSL.TElSimpleSSLDataChannel Client, string Value)
		{
			if (!string.IsNullOrEmpty(Value))
				ValueUtilities.ThrowNotSupported();
		}

		public static void ApplyTLSExtensions(SBSimpleSSL.TElSimpleSSLDataChannel Client, string Extensions)
		{
			if (!string.IsNullOrEmpty(Extensions))
				ValueUtilities.ThrowNotSupported();
		}
	}
}
