/*
 * Decodes an identifier U followed by an optional value Q whose class is chosen from U's OID; an
 * OID not listed keeps the default oB. yf decides once whether Q is present, before any byte of Q
 * is read.
 */
namespace ipw240P {
	using System;

	class dNc : oB {
		internal oP U = new oP();
		public oB Q = new oB();
		private bool parametersChecked = false;
		public dNc() {
			dmd = 48;
			this.Q.q(false);
			this.Q.P(true);
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			U.Na(content);
			if(this.Q.o())
				this.Q.Na(content);

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = U.f(data, offset);
			// When W is set, two bytes must be available so that yf can test for the pair 0, 0.
			// Otherwise the call returns and waits for more data.
			if(!U.m || W && !(offset + 1 < data.Length)) {
				return offset;
			}

			bool first = !parametersChecked;
			if(first) {
				// consumed is U.C + U.dmg. For example, 11 against a dmg of 11 marks Q absent,
				// because consumed is not below dmg.
				yf(U.C + U.dmg, data, offset);
			}

			if(this.Q.o()) {
				if(!first) { } // class was chosen on an earlier call; keep its decode state
				else if(U.Q.Equals("1.2.840.113549.1.1.10")) {
					this.Q = new doI();
				}
				else if(U.Q.Equals("1.2.840.10045.2.1")) {
					// Tag 6 (OBJECT IDENTIFIER) decodes Q as an oP; any other tag decodes it as an
					// oB forced to tag 48.
					if(this.J(data, offset) == 6) {
						this.Q = new oP();
					}
					else {
						this.Q = new oB();
						this.Q.k(48);
					}
				}
				else if(U.Q.Equals("1.2.840.113549.1.1.7")) {
					this.Q = new dNI();
				}
				else if(U.Q.Equals("1.2.840.113549.1.1.9")) {
					this.Q = new oW();
				}
				else if(U.Q.Equals("1.2.840.113549.3.2")) {
					this.Q = new dNx();
				}
				else if(U.Q.Equals("2.16.840.1.101.3.4.1.6") || U.Q.Equals("2.16.840.1.101.3.4.1.26") || U.Q.Equals("2.16.840.1.101.3.4.1.46")) {
					this.Q = new dNS();
				}

				offset = this.Q.f(data, offset);
				if(!this.Q.m)
					return offset;

				this.Q.b();
			}

			offset = w(data, offset);
			return offset;
		}

		protected internal void yf(int consumed, byte[] data, int offset) {
			if(W) {
				if(this.J(data, offset) == 0 && this.J(data, offset + 1) == 0) {
					this.Q.P(false);
				}
			}
			else if(!(consumed < dmg))
				this.Q.P(false);

			parametersChecked = true;
		}
	}

}
