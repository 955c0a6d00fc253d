namespace CertificateTools {
	/// <summary>
	/// A list of string elements.
	/// </summary>
	internal class ElementList {
		/// <summary>The number of elements.</summary>
		public int Length;

		/// <summary>The string data.</summary>
		public string[] Items = new string[0];
	}
}
