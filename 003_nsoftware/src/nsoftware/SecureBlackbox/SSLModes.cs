namespace nsoftware.SecureBlackbox
{
	// Written from its caller (TLSSettings.TLSMode, the TLS settings CertificateManager's CRL loader takes): only the
	// member named.
	public enum SSLModes
	{
		smDefault = 0
	}
}
