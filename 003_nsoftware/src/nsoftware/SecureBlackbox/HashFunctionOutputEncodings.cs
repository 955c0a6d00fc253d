namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Output encodings valued 0 to 4; cetDefault holds zero.
	/// </summary>
	public enum HashFunctionOutputEncodings {
		cetDefault,
		cetBinary,
		cetBase64,
		cetCompact,
		cetJSON
	}
}
