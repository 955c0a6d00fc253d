using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// Holds a section.
	/// </summary>
	internal class SectionHolder {
		/// <summary>
		/// The section.
		/// </summary>
		public Section Section;
	}
}
