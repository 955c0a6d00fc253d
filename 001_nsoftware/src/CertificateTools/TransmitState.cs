using System;

namespace CertificateTools {
	/// <summary>
	/// A container for transmit settings and data.
	/// </summary>
	internal class TransmitState {
		/// <summary>
		/// Data and Key start null. Type starts at zero.
		/// </summary>
		public int Type;

		public byte[] Data;

		public TypedKey Key;

		/// <summary>The maximum attempts, 5 by default.</summary>
		public int MaxAttempts = 5;

		/// <summary>The buffer size, 14 by default.</summary>
		public int BufferSize = 14;
	}
}
