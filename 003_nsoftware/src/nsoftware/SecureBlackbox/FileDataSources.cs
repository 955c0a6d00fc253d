namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Data sources: fdsFile is 0, fdsStream is 1 and fdsBuffer is 2.
	/// </summary>
	public enum FileDataSources {
		fdsFile,
		fdsStream,
		fdsBuffer
	}
}
