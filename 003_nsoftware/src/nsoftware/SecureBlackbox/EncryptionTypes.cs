namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Encryption types valued 0 to 4, matching ArchiveWriterEncryptionTypes name for name.
	/// </summary>
	public enum EncryptionTypes {
		aetDefault,
		aetNoEncryption,
		aetGeneric,
		aetWinZip,
		aetStrong
	}
}
