using System.Collections.Generic;

namespace CertificateTools {
	/// <summary>
	/// A container with realm data, from a KRB5.INI file.
	/// </summary>
	internal class RealmConfig {
		/// <summary>The realm name.</summary>
		public string Name = "";
		/// <summary>The default domain.</summary>
		public string DefaultDomain = "";
		/// <summary>The admin server address.</summary>
		public string AdminServer = "";
		/// <summary>The list of KDC addresses.</summary>
		public List<string> KdcList = new List<string>();
	}
}
