namespace CertificateTools {
	/// <summary>
	/// A name and realm pair.
	/// </summary>
	internal class PrincipalInfo {
		/// <summary>
		/// Both start as empty strings, not null.
		/// </summary>
		public string Name = "";
		public string Realm = "";
	}
}
