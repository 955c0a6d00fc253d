namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Encryption types: petNone is 0, petPassword is 1 and petCertificate is 2.
	/// </summary>
	public enum PDFEncryptionTypes {
		petNone,
		petPassword,
		petCertificate
	}
}
