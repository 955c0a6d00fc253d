namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Extraction modes valued 0 to 3, with aemNone as the default zero.
	/// </summary>
	public enum ASiCVerifierExtractionModes {
		aemNone,
		aemAll,
		aemSigned,
		aemSignedAndValid
	}
}
