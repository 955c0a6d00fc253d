namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Certificate kinds valued 0 to 2, with ctUnknown as the default zero.
	/// </summary>
	public enum CertTypes {
		ctUnknown,
		ctX509Certificate,
		ctX509CertificateRequest
	}
}
