namespace CertificateTools {
	/// <summary>
	/// A container for a KDC reply.
	/// </summary>
	internal class KdcReply {
		/// <summary>
		/// Byte fields start as ByteConstants.Empty and strings as "", never null.
		/// </summary>
		public byte[] Key = ByteConstants.Empty;

		public string Realm = "";

		public string ClientName = "";

		public byte[] Ticket = ByteConstants.Empty;

		public ElementList Addresses = new ElementList();

		public long AuthTime;

		public long Expiry;

		public int Nonce;

		public byte[] EncryptedPart = ByteConstants.Empty;
	}
}
