using System;
using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A typed key value.
	/// </summary>
	internal class KeyBlock {
		/// <summary>The type.</summary>
		public int Type = -1;
		/// <summary>The value.</summary>
		public byte[] Value = ByteConstants.Empty;

		/// <summary>Create a new empty value.</summary>
		public KeyBlock() {
		}

		/// <summary>Create a new value.</summary>
		/// <param name="type">type</param>
		/// <param name="value">value bytes</param>
		public KeyBlock(int type, byte[] value) {
			Type = type;
			// Stores the caller's array reference, so later changes to that array show through
			// Value.
			Value = value;
		}
	}
}
