namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Formats numbered like MessageTimestampVerifierTimestampFormats, with mtfCMS as 2.
	/// </summary>
	public enum MessageTimestamperTimestampFormats {
		mtfUnknown,
		mtfRFC5544,
		mtfCMS,
		mtfTSPReply
	}
}
