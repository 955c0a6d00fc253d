namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Archive types numbered like ArchiveReaderArchiveTypes, with aftSFX as 7.
	/// </summary>
	public enum ArchiveWriterArchiveTypes {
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
