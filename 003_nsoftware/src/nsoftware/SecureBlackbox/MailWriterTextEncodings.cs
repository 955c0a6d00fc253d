namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Text encodings valued 0 to 3, with meQuotedPrintable as 3.
	/// </summary>
	public enum MailWriterTextEncodings {
		meAuto,
		me8bit,
		meBase64,
		meQuotedPrintable
	}
}
