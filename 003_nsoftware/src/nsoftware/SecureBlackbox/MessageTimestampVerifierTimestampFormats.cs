namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Timestamp formats valued 0 to 3; mtfUnknown is the default.
	/// </summary>
	public enum MessageTimestampVerifierTimestampFormats {
		mtfUnknown,
		mtfRFC5544,
		mtfCMS,
		mtfTSPReply
	}
}
