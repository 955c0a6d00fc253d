using System.Collections.Generic;

namespace CertificateTools {
	/// <summary>
	/// A [capaths] entry from a KRB5.INI file.
	/// </summary>
	internal class CapathEntry {
		/// <summary>The client realm.</summary>
		public string ClientRealm = "";
		/// <summary>The target realms.</summary>
		public List<string> TargetRealms = new List<string>();
		/// <summary>The intermediate realms, matching the target realms.</summary>
		public List<string> IntermediateRealms = new List<string>();
	}
}
