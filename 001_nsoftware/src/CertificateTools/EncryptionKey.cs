namespace CertificateTools {
	/// <summary>
	/// An encryption key with its type.
	/// </summary>
	internal class EncryptionKey {
		/// <summary>The key type.</summary>
		public int KeyType;
		/// <summary>The key bytes.</summary>
		public byte[] KeyBytes;
	}
}
