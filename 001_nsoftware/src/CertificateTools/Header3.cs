using System;
using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// Encoded data with a version.
	/// </summary>
	internal class Header3 {
		/// <summary>The encoded data.</summary>
		public byte[] Data;

		/// <summary>The version, 1 by default.</summary>
		public int Version = 1;
	}
}
