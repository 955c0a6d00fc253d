namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Same four names and values as MessageDecryptorEncryptionTypes.
	/// </summary>
	public enum MessageEncryptorEncryptionTypes {
		metUnknown,
		metCertEncrypted,
		metKeyEncrypted,
		metCertEncryptedAndAuthenticated
	}
}
