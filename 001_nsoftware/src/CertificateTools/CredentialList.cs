using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A list of credentials.
	/// </summary>
	internal class CredentialList {
		/// <summary>The entries.</summary>
		public ObjectList Entries = new ObjectList();
	}
}
