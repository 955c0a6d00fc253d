/*
 * Takes exactly two bytes, ignores them, and then reports done.
 */
using Asn1Support;

namespace CertificateTools {
internal class TwoByteReader : FixedLengthReader {
	public TwoByteReader() {
		SetRemaining(2);
	}

	public override void ProcessData(byte[] data, int offset, int length) {
		SetRemaining(0);
	}
} // TwoByteReader
} // end of namespace CertificateTools
