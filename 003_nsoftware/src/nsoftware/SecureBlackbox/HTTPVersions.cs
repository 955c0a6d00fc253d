namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// HTTP versions: chvHTTP10 is 0 and chvHTTP11 is 1.
	/// </summary>
	public enum HTTPVersions {
		chvHTTP10,
		chvHTTP11
	}
}
