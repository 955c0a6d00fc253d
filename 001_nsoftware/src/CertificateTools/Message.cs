using System.Collections.Generic;
using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A container that holds a header and a list of segments.
	/// </summary>
	internal class Message {
		/// <summary>The list of segments.</summary>
		public List<CryptoBlock> Segments = new List<CryptoBlock>();

		/// <summary>The header.</summary>
		public SafeBagEntry Header = new SafeBagEntry();
	}
}
