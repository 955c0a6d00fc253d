using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// A frame with inbound and outbound buffers.
	/// </summary>
	internal class PipelineFrame : Frame {
		/// <summary>
		/// The state constants hold the values 0, 1 and 2.
		/// </summary>
		public const int StateZero = 0;
		public const int StateOne = 1;
		public CryptoFacade Sink;

		public int Offset;

		public const int StateTwo = 2;

		public TextBuffer Outbound = new TextBuffer();

		public TextBuffer Inbound = new TextBuffer();

		/// <summary>
		/// Passes everything to Frame. Outbound and Inbound are created per frame.
		/// </summary>
		public PipelineFrame(int mode, int flags, TextBuffer buffer) : base(mode, flags, buffer) {
		}

	}
}
