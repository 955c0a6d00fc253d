using System;

namespace CertificateTools {
	/// <summary>
	/// A single PA-DATA item.
	/// </summary>
	internal class PaData {
		/// <summary>The type.</summary>
		public int Type;
		/// <summary>The data.</summary>
		public byte[] Data = ByteConstants.Empty;
	}
}
