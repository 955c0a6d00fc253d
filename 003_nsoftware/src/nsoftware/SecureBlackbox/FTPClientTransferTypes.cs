namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Transfer types: cttText is 0 and cttBinary is 1.
	/// </summary>
	public enum FTPClientTransferTypes {
		cttText,
		cttBinary
	}
}
