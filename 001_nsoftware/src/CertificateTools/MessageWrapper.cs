namespace CertificateTools {
	/// <summary>
	/// Holds a ticket message.
	/// </summary>
	internal class MessageWrapper {
		/// <summary>
		/// Starts null until a message is assigned.
		/// </summary>
		public TicketMessage Message;
	}
}
