namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Signature types matching MessageSignerSignatureTypes in name and value.
	/// </summary>
	public enum MessageVerifierSignatureTypes {
		stUnknown,
		stPKCS1Detached,
		stPKCS7Detached,
		stPKCS7Enveloping,
		stPKCS7MACDetached,
		stPKCS7MACEnveloping
	}
}
