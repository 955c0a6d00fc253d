using System.Collections.Generic;
using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A principal with its credentials.
	/// </summary>
	internal class CredentialSet {
		/// <summary>The principal.</summary>
		public PrincipalName Principal = new PrincipalName();
		/// <summary>The list of credentials.</summary>
		public List<Credential> Credentials = new List<Credential>();
	}
}
