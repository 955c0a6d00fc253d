using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A response with status, error entries and details.
	/// </summary>
	internal class Response {

		/// <summary>The status.</summary>
		public int Status;

		/// <summary>The ErrorCollection container.</summary>
		public ErrorCollection Keys = new ErrorCollection();

		/// <summary>The details.</summary>
		public PreauthData Details = new PreauthData();
	}
}
