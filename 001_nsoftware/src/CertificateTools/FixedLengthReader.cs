/*
 * Splits incoming bytes into fixed-size pieces. remaining is the size of the next piece.
 * ConsumeInput buffers each chunk and calls ProcessData once a piece is complete, and subclasses
 * set the next size from there, with 0 meaning done.
 */
using Asn1Support;

namespace CertificateTools {
internal class FixedLengthReader {
	private int remaining;
	private int consumed;
	private TextBuffer buffer = new TextBuffer();

	public FixedLengthReader() {
		Reset();
	}

	public bool IsDone() {
		return remaining == 0;
	}

	public void Reset() {
		buffer._lk();
		remaining = 0;
		consumed = 0;
	}

	public int GetRemaining() {
		return remaining;
	}

	public void SetRemaining(int value) {
		remaining = value;
	}

	public int ConsumeInput(byte[] data, int offset, int length) {
		int position = offset;
		buffer._1mD(data, length);
		while (remaining > 0 && length > 0) {
			int available = buffer._jEh() - consumed;
			if (remaining <= available) {
				int used = length + remaining + consumed - buffer._jEh();
				position += used;
				length -= used;
				int count = remaining;
				ProcessData(buffer._Lve(), consumed, count);
				consumed += count;
			} else {
				position += length;
				length = 0;
				break;
			}
		}
		// Returns how far position advanced. This is 0 when remaining is already 0, as in the base
		// class, whose IsDone is true from construction.
		return position - offset;
	}

	public virtual void ProcessData(byte[] data, int offset, int length) {
	}
} // FixedLengthReader
} // end of namespace CertificateTools
