namespace CertificateTools {
	/// <summary>
	/// A container with service data.
	/// </summary>
	internal class ServiceInfo {
		/// <summary>
		/// Addresses and Key start null. Realm and Principal start empty.
		/// </summary>
		public int Kind;

		public ElementList Addresses;

		public EncryptionKey Key;

		public string Realm = "";

		public string Principal = "";
	}
}
