using System.Collections.Generic;

namespace CertificateTools {
	/// <summary>
	/// A parsed PA-DATA container.
	/// </summary>
	internal class PaDataMap {
		/// <summary>
		/// Each constant's value is the number in its name.
		/// </summary>
		public const int PaTypeOne = 1;
		public const int PaTypeFour = 4;
		public const int PaTypeFive = 5;
		public const int PaTypeEight = 8;
		public const int PaTypeOneTwentyNine = 129;

		/// <summary>The list of padata types.</summary>
		public List<int> Types = new List<int>();

		/// <summary>The list of PA-DATA bytes that match the types.</summary>
		public List<byte[]> Values = new List<byte[]>();

		/// <summary>Get bytes of a PA-DATA item.</summary>
		/// <param name="type">int type of item to retrieve</param>
		/// <returns>array of bytes for a PA-DATA type, or a null if not found</returns>
		public byte[] Find(int type) {
			// Types and Values are read by the same index, so Values must be at least as long as
			// Types. With duplicate types the first match wins. Absent types return null.
			for (int i = 0; i < Types.Count; i++) {
				if (Types[i] == type) {
					return Values[i];
				}
			}
			return null;
		}
	}
}
