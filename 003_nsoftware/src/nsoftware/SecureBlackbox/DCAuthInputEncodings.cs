namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Input encodings: encNone is 0, encAuto is 1 and encBase64 is 2.
	/// </summary>
	public enum DCAuthInputEncodings {
		encNone,
		encAuto,
		encBase64
	}
}
