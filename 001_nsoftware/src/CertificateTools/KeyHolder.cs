using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A wrapper for a session key.
	/// </summary>
	internal class KeyHolder {
		/// <summary>The session key.</summary>
		public KeyBlock SessionKey;
	}
}
