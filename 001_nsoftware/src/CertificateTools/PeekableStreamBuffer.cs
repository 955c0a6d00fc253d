/*
 * Holds a buffer that is appended to and read one byte at a time. position is the index of the
 * last byte read, with -1 meaning none, and DiscardRead drops the part already read.
 */
using Asn1Support;

namespace CertificateTools {
internal class PeekableStreamBuffer : ByteSourceStream {
	private ByteBuffer2 buffer = new ByteBuffer2();
	private int position = -1;

	public PeekableStreamBuffer() {}

	public void AppendBytes(byte[] data) {
		buffer._j6j(data);
	}

	public void AppendRange(byte[] data, int offset, int length) {
		buffer._fBg(data, offset, length);
	}

	public void DiscardRead() {
		if (position >= 0 && buffer._a7F() > 0) {
			buffer._Vnh(0, position + 1);
			position = -1;
		}
	}

	public override int ReadSourceByte() {
		position++;
		// Reading past the end clears the whole buffer and returns -1.
		if (position >= 0 && position < buffer._a7F()) {
			return buffer._v8j(position) & 255;
		}
		position = -1;
		buffer._3vf();
		return -1;
	}

	public override int ComputeLength() {
		if (position < 0) {
			return buffer._a7F();
		}
		// With 10 bytes buffered and position 3, 6 bytes remain unread.
		return buffer._a7F() - position - 1;
	}

	public void ResetPosition() {
		buffer._3vf();
		position = -1;
	}
} // PeekableStreamBuffer
} // end of namespace CertificateTools
