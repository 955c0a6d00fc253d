namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Output encodings numbered the same as DCAuthInputEncodings.
	/// </summary>
	public enum DCAuthOutputEncodings {
		encNone,
		encAuto,
		encBase64
	}
}
