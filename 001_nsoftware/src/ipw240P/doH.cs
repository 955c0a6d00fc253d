/*
 * Decodes a data content through a state machine that keeps its reader and state across calls.
 * State 0 inspects the first tag, 1 enters a [0] wrapper, 2 reads the items inside that wrapper, 3
 * reads the primitive pieces of a constructed item, and 4 handles an OCTET STRING found directly.
 * When a processor b is set, each chunk goes through b.O into dSN.b; otherwise it goes to G.
 */
namespace ipw240P {
	sealed class doH : oW {
		internal dQM b = null;
		private int state = 0;
		private bool directOctetString = false;
		private kM reader = null;
		public doH() {
			dmd = 4;
		}

		public doH(dQM processor) {
			dmd = 4;
			b = processor;
		}

		public override void Na(kJ output) {
			// When dme is empty, writes a tN(false) body under the constructed tag 4 | 32 = 36
			// instead of calling base.Na.
			if(dme.Length == 0) {
				kJ content = new kJ();
				content.tN(false);
				content.V(dmd | 32);
				output.e(content.LE());
			}
			else {
				base.Na(output);
			}
		}

		public override int f(byte[] data, int offset) {
			if(m)
				return offset;

			// On a later call, the new data is handed to the existing reader with t, so a partly
			// read structure and its state carry over.
			if(this.reader == null)
				this.reader = new kM(data, offset);
			else
				this.reader.t(data, offset);

			while(this.reader.R()) {
				switch (state) {
				case 0:
					int tag = this.reader.PP();
					if(tag == 160) {
						state = 1;
					}
					else if((tag & 15) == 4) {
						state = 4;
						directOctetString = true;
					}
					else if(tag == 128) {
						byte[] chunk = this.reader.PO();
						// If the chunk is null, the call returns with state left unchanged.
						if(chunk == null)
							return this.reader.V();

						if(b != null) {
							dSN.b(b.O(chunk, 0, chunk.Length));
						}
						else {
							G(chunk, 0, chunk.Length);
						}

						m = true;
						return this.reader.V();
					}
					else
						throw new dxQ(446, "invalid Data");

					break;
				case 1:
					tag = this.reader.PP();
					this.reader.w(tag);
					state = 2;
					break;

				case 2:
					if(this.reader.Pt()) {
						tag = this.reader.PP();
						// Bit 32 marks a constructed item; reader.w(tag) is called and its pieces
						// are read in state 3.
						if((tag & 32) == 32) {
							this.reader.w(tag);
							state = 3;
						}
						else {
							byte[] chunk = this.reader.PO();
							if(chunk == null)
								return this.reader.V();

							if(b != null) {
								dSN.b(b.O(chunk, 0, chunk.Length));
							}
							else {
								G(chunk, 0, chunk.Length);
							}
						}
					}
					else {
						this.reader.Pj();
						m = true;
						return this.reader.V();
					}

					break;

				case 3:
					if(this.reader.Pt()) {
						tag = this.reader.PP();
						// Constructed pieces nested inside state 3 are not accepted and throw dxQ
						// 446.
						if((tag & 32) == 32)
							throw new dxQ(446, "Failed to ASN.1 decode Data");

						byte[] chunk = this.reader.PO();
						if(chunk == null)
							return this.reader.V();

						if(b != null) {
							dSN.b(b.O(chunk, 0, chunk.Length));
						}
						else {
							G(chunk, 0, chunk.Length);
						}
					}
					else {
						this.reader.Pj();
						// An OCTET STRING found directly ends decoding here. Inside a [0] wrapper,
						// control returns to state 2 to read further items.
						if(directOctetString) {
							m = true;
							return this.reader.V();
						}

						state = 2;
					}

					break;

				case 4:
					tag = this.reader.PP();
					if((tag & 32) == 32) {
						this.reader.w(tag);
						state = 3;
					}
					else {
						byte[] chunk = this.reader.PO();
						if(chunk == null)
							return this.reader.V();

						if(b != null) {
							dSN.b(b.O(chunk, 0, chunk.Length));
						}
						else {
							G(chunk, 0, chunk.Length);
						}

						m = true;
						return this.reader.V();
					}

					break;
				}
			}

			return this.reader.V();
		}
	}

}
