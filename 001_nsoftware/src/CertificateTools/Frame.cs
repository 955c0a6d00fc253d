using System;

namespace CertificateTools {
	using Asn1Support;

	/// <summary>
	/// A frame with mode, flags and buffers.
	/// </summary>
	internal class Frame {
		/// <summary>
		/// The -1 defaults are always overwritten, since the only constructor sets Mode and Flags.
		/// </summary>
		public int Mode = -1;
		public int Flags = -1;
		public CryptoFacade Handler;
		/// <summary>Message byte container.</summary>
		public TextBuffer Buffer;
		public TextBuffer Pending = new TextBuffer();

		/// <summary>
		/// Creates a new frame.
		/// </summary>
		/// <param name="mode">the mode</param>
		/// <param name="flags">the flags</param>
		/// <param name="buffer">the message byte container</param>
		public Frame(int mode, int flags, TextBuffer buffer) {
			Mode = mode;
			Flags = flags;
			// Buffer is shared with the caller by reference. Pending is created per frame.
			Buffer = buffer;
		}
	}
}
