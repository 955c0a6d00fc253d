using System.Collections.Generic;
using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A list of PA-DATA items.
	/// </summary>
	internal class PaDataList {

		/// <summary>The items.</summary>
		public List<PaData> Items = new List<PaData>();
	}
}
