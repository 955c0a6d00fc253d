namespace CertificateTools {
	/// <summary>
	/// A key with its type and salt.
	/// </summary>
	internal class KeyData {
		/// <summary>
		/// key type.
		/// </summary>
		public int KeyType;
		/// <summary>
		/// key bytes.
		/// </summary>
		public byte[] Key;
		/// <summary>
		/// salt bytes.
		/// </summary>
		public byte[] Salt;
	}
}
