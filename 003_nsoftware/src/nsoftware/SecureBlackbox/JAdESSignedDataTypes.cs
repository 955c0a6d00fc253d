namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Signed data types valued 0 to 4; jasdtPayload is zero, the default.
	/// </summary>
	public enum JAdESSignedDataTypes {
		jasdtPayload,
		jasdtHttpHeaders,
		jasdtObjectIdByURI,
		jasdtObjectIdByURIHash,
		jasdtCustom
	}
}
