namespace CertificateTools {
	/// <summary>
	/// A ticket with its request.
	/// </summary>
	internal class TicketMessage {

		/// <summary>
		/// Both members are created with the message, so neither starts null.
		/// </summary>
		public TypedKey Ticket = new TypedKey();

		public TicketRequest Request = new TicketRequest();
	}
}
