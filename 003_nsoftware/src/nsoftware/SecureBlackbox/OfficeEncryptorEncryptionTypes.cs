namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Encryption types matching OfficeDecryptorEncryptionTypes value for value.
	/// </summary>
	public enum OfficeEncryptorEncryptionTypes {
		oetDefault,
		oetBinaryRC4,
		oetBinaryRC4CryptoAPI,
		oetOpenXMLStandard,
		oetOpenXMLAgile,
		oetOpenDocument
	}
}
