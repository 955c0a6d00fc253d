namespace Core
{
	// Minimal declaration: the encoders Core.TlsClient (the TLSClient engine) reads its own and the peer's TLS
	// extensions with. The first-commit members (TlsSettingsApplier.cs, not built) read the extension sets of the SSL
	// engine's client, which is in no file of the repo; the written simple SSL client's data channel has none, so both
	// raise "unsupported".
	public partial class TlsSettingsApplier
	{
		public static string EncodeTLSExtensions(SBSimpleSSL.TElSimpleSSLDataChannel Client)
		{
			ValueUtilities.ThrowNotSupported();
			return "";
		}

		public static string EncodeTLSPeerExtensions(SBSimpleSSL.TElSimpleSSLDataChannel Client)
		{
			ValueUtilities.ThrowNotSupported();
			return "";
		}
	}
}
