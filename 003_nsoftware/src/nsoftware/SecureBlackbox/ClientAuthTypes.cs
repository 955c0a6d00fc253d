namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Client auth modes valued 0 to 2; ccatNoAuth is the zero default.
	/// </summary>
	public enum ClientAuthTypes {
		ccatNoAuth,
		ccatRequestCert,
		ccatRequireCert
	}
}
