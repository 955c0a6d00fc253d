namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Encryption types valued 0 to 5; oetDefault is the zero default.
	/// </summary>
	public enum OfficeDecryptorEncryptionTypes {
		oetDefault,
		oetBinaryRC4,
		oetBinaryRC4CryptoAPI,
		oetOpenXMLStandard,
		oetOpenXMLAgile,
		oetOpenDocument
	}
}
