/*
 * Streams the body of an OCTET STRING (tag 4) in chunks. Each chunk is passed through R.O into
 * dSN.b, and its length is added to b. The decoding state survives between calls, and Na always
 * throws dxQ 702.
 */
namespace ipw240P {
	using System;

	sealed class doB : oW {
		internal dQM R = null;
		internal int b = 0;
		/// <summary>
		/// A value of -2 means the header has not been read yet; otherwise the field holds what
		/// reader.Pf() returned.
		/// </summary>
		private long contentLength = -2;
		private long bytesRead = 0;
		public doB() {
			dmd = 4;
		}

		public doB(dQM processor) {
			dmd = 4;
			R = processor;
			b = 0;
		}

		public override int f(byte[] data, int offset) {
			if(m)
				return offset;

			kM reader = new kM(data, offset);
			if(this.contentLength == -2) {
				try {
					reader.Pm();
					this.contentLength = reader.Pf();
				}
				catch(System.Exception) {
					// A failure while reading the header leaves contentLength at -2, so the next
					// call starts the header over from the same offset.
					return offset;
				}
			}

			if(this.contentLength == -1) {
				while(!reader.Pb()) {
					byte[] chunk;
					try {
						offset = reader.V();
						chunk = reader.PO();
					}
					catch(System.Exception) {
						return offset;
					}
					b += chunk.Length;
					dSN.b(R.O(chunk, 0, chunk.Length));
				}

				m = true;
				// The extra 2 steps past two bytes that follow the last chunk.
				return reader.V() + 2;
			}
			else {
				while(bytesRead < this.contentLength) {
					byte[] chunk;
					try {
						offset = reader.V();
						chunk = reader.PO();
					}
					catch(System.Exception) {
						return offset;
					}
					// Adds how far reader.V() moved during PO rather than the chunk's length. The
					// loop ends once that running total reaches contentLength.
					bytesRead += reader.V() - offset;
					b += chunk.Length;
					dSN.b(R.O(chunk, 0, chunk.Length));
				}

				m = true;
				return reader.V();
			}
		}

		public override void Na(kJ output) {
			throw new dxQ(702, "CompressedDataContent.append() is not supported.");
		}
	}

}
