using System;

namespace CertificateTools {
	/// <summary>
	/// A container for client settings.
	/// </summary>
	internal class ClientContext {
		/// <summary>
		/// Numbers default to 0 except Retries 5 and TimeoutSeconds 30. Timeout and TimeoutSeconds
		/// are separate fields.
		/// </summary>
		public int Port;
		public int Timeout;
		public int Flags;
		public int Retries = 5;

		public ElementList Servers;
		public ElementList Hosts;

		public int TimeoutSeconds = 30;

		public byte[] Certificate;

		public string Realm = "";

		public string Kdc = "";

		public string Domain = "";

		public string Proxy = "";

		public string Username = "";

		/// <summary>The ErrorCollection container.</summary>
		public ErrorCollection Errors = new ErrorCollection();

		/// <summary>
		/// Test if the given code is contained in this container.
		/// </summary>
		public bool HasError(int code) {
			// Delegates to Errors, where the earliest entry with a code wins.
			return Errors.Contains(code);
		}

		/// <summary>
		/// Get the entry for the given code.
		/// </summary>
		public ProtocolError GetError(int code) {
			return Errors.Find(code);
		}
	}
}
