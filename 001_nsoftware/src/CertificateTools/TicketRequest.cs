namespace CertificateTools {
	using Asn1Support;

	/// <summary>
	/// A container with the values of a ticket request.
	/// </summary>
	internal class TicketRequest {
		/// <summary>
		/// SessionKey and Service start null. Options is always created.
		/// </summary>
		public KeyBlock SessionKey;

		public ServiceInfo Service;

		public int Nonce;

		/// <summary>The ErrorCollection container.</summary>
		public ErrorCollection Options = new ErrorCollection();
	}
}
