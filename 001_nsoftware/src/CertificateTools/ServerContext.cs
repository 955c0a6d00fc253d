using System;

namespace CertificateTools {
	/// <summary>
	/// A container for server settings.
	/// </summary>
	internal class ServerContext {
		/// <summary>
		/// Retries defaults to 5. Servers, Certificate, Key and Options start null.
		/// </summary>
		public int Retries = 5;

		public int Flags;

		/// <summary>The ErrorCollection container.</summary>
		public ErrorCollection Errors = new ErrorCollection();

		public ElementList Servers;

		public string Realm = "";

		public byte[] Certificate;

		public TypedKey Key;

		public AuthOptions Options;

		/// <summary>
		/// Test if this container has the given code.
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
