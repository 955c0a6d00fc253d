namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Encryption choices valued 0 to 4; aetDefault holds zero.
	/// </summary>
	public enum ArchiveWriterEncryptionTypes {
		aetDefault,
		aetNoEncryption,
		aetGeneric,
		aetWinZip,
		aetStrong
	}
}
