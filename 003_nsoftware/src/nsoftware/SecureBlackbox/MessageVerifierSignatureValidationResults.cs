namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Validation results valued 0 to 5; svtFailure is 4.
	/// </summary>
	public enum MessageVerifierSignatureValidationResults {
		svtValid,
		svtUnknown,
		svtCorrupted,
		svtSignerNotFound,
		svtFailure,
		svtReferenceCorrupted
	}
}
