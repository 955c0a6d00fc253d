namespace CertificateTools {
	/// <summary>
	/// Holds an envelope.
	/// </summary>
	internal class EnvelopeHolder {
		/// <summary>The Envelope2 container.</summary>
		public Envelope2 Envelope = new Envelope2();
	}
}
