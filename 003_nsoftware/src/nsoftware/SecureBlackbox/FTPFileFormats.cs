namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Listing formats valued 0 to 3; cfefUnknown is zero.
	/// </summary>
	public enum FTPFileFormats {
		cfefUnknown,
		cfefUnix,
		cfefWindows,
		cfefMLSD
	}
}
