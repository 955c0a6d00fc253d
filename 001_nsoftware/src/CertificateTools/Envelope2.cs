namespace CertificateTools {
	/// <summary>
	/// A container with a header, a key and a ticket.
	/// </summary>
	internal class Envelope2 {
		/// <summary>
		/// Header starts null while Key and Ticket are created up front.
		/// </summary>
		public Header3 Header;

		public EncryptionKey Key = new EncryptionKey();
		
		public TypedKey Ticket = new TypedKey();
	}
}
