namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Encryption types valued 0 to 3; metUnknown is zero.
	/// </summary>
	public enum MessageDecryptorEncryptionTypes {
		metUnknown,
		metCertEncrypted,
		metKeyEncrypted,
		metCertEncryptedAndAuthenticated
	}
}
