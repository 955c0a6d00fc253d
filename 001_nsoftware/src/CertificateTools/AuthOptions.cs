namespace CertificateTools {
	/// <summary>
	/// A container for authentication values.
	/// </summary>
	internal class AuthOptions {
		/// <summary>
		/// Reference fields start null. The strings start empty.
		/// </summary>
		public KeyBlock SessionKey;
		public byte[] Ticket;
		public int Lifetime;
		public byte[] Authenticator;
		public ElementList Addresses;
		public byte[] Nonce;

		public string Realm = "";
		public string Principal = "";
		public string Service = "";
		public string Host = "";
		public string Domain = "";
		public string Password = "";
	}
}
