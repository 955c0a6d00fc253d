namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Six signature types, from stUnknown at 0 through stPKCS7MACEnveloping at 5.
	/// </summary>
	public enum MessageSignerSignatureTypes {
		stUnknown,
		stPKCS1Detached,
		stPKCS7Detached,
		stPKCS7Enveloping,
		stPKCS7MACDetached,
		stPKCS7MACEnveloping
	}
}
