using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A container for raw bytes, a named blob and a header.
	/// </summary>
	internal class Section {
		/// <summary>
		/// Raw and Named start null. Header is always created.
		/// </summary>
		public byte[] Raw;

		public NamedBlob Named;

		public SafeBagEntry Header = new SafeBagEntry();
	}
}
