/*
 * Turns arbitrary chunks into fixed-size requests: x() appends input to a buffer and hands each
 * completed request of r(n) bytes to the overridable Ij(), which sets the next request; L() is
 * true once nothing is requested.
 */
namespace ipz220c {
	class DDH {
		private int bytesNeeded;
		private int position;
		private Zp buffer = new Zp();

		public DDH() {
			G();
		}

		public bool L() {
			return bytesNeeded == 0;
		}

		public void G() {
			buffer.f();
			bytesNeeded = 0;
			position = 0;
		}

		public void r(int n) {
			bytesNeeded = n;
		}

		public int x(byte[] src, int offset, int n) {
			int origOffset = offset;
			byte[] input = new byte[n];
			System.Array.Copy(src, offset, input, 0, n);
			buffer.Q(input, n);
			while (bytesNeeded > 0 && n > 0) {
				int available = buffer.n() - position;
				if (bytesNeeded <= available) {
					// Worked case: n 10, position 0, buffer.n() 12 and 3 needed give consumed 1.
					int consumed = n + bytesNeeded + position - buffer.n();
					offset += consumed;
					n -= consumed;
					int count = bytesNeeded;

					Ij(buffer.o(), position, count);
					position += count;
				}
				else {
					offset += n;
					n = 0;
					break;
				}
			}
			return offset - origOffset;
		}

		public virtual void Ij(byte[] buf, int off, int len) { }
	}
}
