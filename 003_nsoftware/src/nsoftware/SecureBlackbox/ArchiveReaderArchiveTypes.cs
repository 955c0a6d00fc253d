namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Archive types valued 0 to 7, with aftUnknown as the zero default.
	/// </summary>
	public enum ArchiveReaderArchiveTypes {
		aftUnknown,
		aftZip,
		aftGzip,
		aftBzip2,
		aftTar,
		aftTarGzip,
		aftTarBzip2,
		aftSFX
	}
}
