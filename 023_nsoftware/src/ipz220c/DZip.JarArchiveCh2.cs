/*
 * Walks a gzip-style header through the DDH byte feed: three leading bytes, one flag byte, six
 * ignored bytes, then the optional fields selected by flag bits 4, 8, 16 and 2, each state asking
 * for its next field with r() and r(0) ending the parse.
 */
namespace ipz220c
{
	sealed class DDw : DDH {
		internal int flags = 0;
		internal int state = 100;
		internal Zp buffer = new Zp();

		public DDw() {
			r(3);
			state = 100;
		}

		public override void Ij(byte[] buf, int off, int len) {
			switch (state) {
				case 100:	// read signature
					state = 110;
					r(1);
					break;

				case 110:	// read flags
					flags = buf[off];
					state = 120;
					r(6);
					break;

				// The six bytes just read are not used; this state and each later one move on to
				// the next set flag bit in this same order.
				case 120:
					if ((flags & 4) != 0) {
						state = 130;
						r(2);
					}
					else if ((flags & 8) != 0) {
						state = 140;
						r(1);
					}
					else if ((flags & 16) != 0) {
						state = 150;
						r(1);
					}
					else if ((flags & 2) != 0) {
						state = 160;
						r(2);
					}
					else {
						r(0);
					}
					break;

				case 130:
					// Little-endian length: bytes 0x10, 0x01 give 16 + (1 << 8) = 272 bytes for
					// state 131 to skip.
					int
						a1 = buf[off] & 0xff,
						a2 = buf[off + 1] & 0xff,
						safety = a1 + (a2 << 8);

					if (safety > 0) {
						state = 131;
						r(safety);
					}
					else {
						if ((flags & 8) != 0) {
							state = 140;
							r(1);
						}
						else if ((flags & 16) != 0) {
							state = 150;
							r(1);
						}
						else if ((flags & 2) != 0) {
							state = 160;
							r(2);
						}
						else {
							r(0);
						}
					}

					break;

				case 131:
					r(0);

					if ((flags & 8) != 0) {
						state = 140;
						r(1);
					}
					else if ((flags & 16) != 0) {
						state = 150;
						r(1);
					}
					else if ((flags & 2) != 0) {
						state = 160;
						r(2);
					}
					else {
						r(0);
					}
					break;

				// A nonzero byte leaves the one-byte request in place, so states 140 and 150 keep
				// reading until a zero byte.
				case 140:
					byte scheme = (byte)(buf[off] & 0xff);
					if (scheme == 0) {
						if ((flags & 16) != 0) {
							state = 150;
							r(1);
						}
						else if ((flags & 2) != 0) {
							state = 160;
							r(2);
						}
						else {
							r(0);
						}
					}
					break;

				case 150:
					byte method = (byte)(buf[off] & 0xff);
					if (method == 0) {
						if ((flags & 2) != 0) {
							state = 160;
							r(2);
						}
						else {
							r(0);
						}
					}
					break;

				case 160:
					r(0);
					break;
			}
		}
	}
}
