using System.Collections.Generic;

namespace CertificateTools {
	/// <summary>
	/// Container for pre-authentication request data.
	/// </summary>
	internal class PreauthData {
		public int Type;

		public ElementList Addresses;

		public ElementList Flags;

		public int Count;

		public object Value;

		public byte[] Buffer;

		public string Realm = "";

		public string Name = "";

		public string Host = "";

		public string Message = "";

		/// <summary>
		/// Types and Values start empty. Nothing here keeps their lengths equal.
		/// </summary>
		public List<int> Types = new List<int>();

		public List<byte[]> Values = new List<byte[]>();
	}
}
