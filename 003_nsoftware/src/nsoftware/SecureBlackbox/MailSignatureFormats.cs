namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Formats: msMultipartSigned is 0 and msSignedData is 1.
	/// </summary>
	public enum MailSignatureFormats {
		msMultipartSigned,
		msSignedData
	}
}
