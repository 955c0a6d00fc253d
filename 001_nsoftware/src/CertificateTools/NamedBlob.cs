using System.Runtime.CompilerServices;
using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// Named data with a length.
	/// </summary>
	internal class NamedBlob {
		/// <summary>
		/// Length is a separate field and nothing here keeps it in step with Data.
		/// </summary>
		public byte[] Data;
		public int Length;
		public string Name = "";
	}
}
