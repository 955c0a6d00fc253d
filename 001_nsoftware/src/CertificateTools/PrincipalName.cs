using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A container for a Kerberos principal. This can be either the client or server.
	/// </summary>
	internal class PrincipalName {
		/// <summary>The name type, or -1.</summary>
		public int NameType = -1;

		/// <summary>The name.</summary>
		public string Name = "";

		/// <summary>The parts of the principal.</summary>
		public string[] Components = new string[0];
	}
}
