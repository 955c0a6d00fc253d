namespace CertificateTools {
	/// <summary>
	/// A container for the values of a KDC request.
	/// </summary>
	internal class KdcRequest {
		/// <summary>
		/// Ticket, Authenticator and Checksum start null while AuthData and Salt start empty, so
		/// only the first three need null checks.
		/// </summary>
		public byte[] Ticket;
		public byte[] Authenticator;
		public byte[] Checksum;
		public string ServiceName = "";
		public ElementList Addresses = new ElementList();
		public byte[] AuthData = new byte[0];
		/// <summary>The key version, or -1.</summary>
		public int KeyVersion = -1;
		public byte[] Salt = new byte[0];
		public string Realm = "";
		public ElementList Hosts = new ElementList();
		public string Username = "";
		public string Hostname = "";
		public string Domain = "";
		public string Comment = "";
	}
}
