/*
 * Encodes and decodes a sequence of up to three optional parts tagged 160, 161 and 162. Absent
 * parts keep their defaults, and V defaults to the OID that dNQ.b maps to "sha1". Na writes a part
 * only when it differs from its default.
 */
namespace ipw240P {
	using System;

	sealed class dNI : oP {
		internal dNc V = new dNc();
		internal doS b = new doS();
		internal dNc S = new dNc();
		public dNI() {
			dmd = 48;
			V.U.Q = "1.3.14.3.2.26";
		}

		protected internal override void NZ() {
		}

		/// <summary>
		/// The tags are tested in the order 160, 161, 162, so a part can only follow those before
		/// it. Any part may be missing, and m is set to true whichever parts appear.
		/// </summary>
		protected internal override int I(byte[] data, int offset) {
			if(this.J(data, offset) == 160) {
				// A present part is read into a wrapper. The wrapper's dme is then handed through
				// n to a fresh object, which replaces the default.
				oB hashWrapper = new oB();
				hashWrapper.k(160);
				offset = hashWrapper.f(data, offset);
				V = new dNc();
				V.n(hashWrapper.dme);
			}

			if(this.J(data, offset) == 161) {
				oB maskWrapper = new oB();
				maskWrapper.k(161);
				offset = maskWrapper.f(data, offset);
				b = new doS();
				b.n(maskWrapper.dme);
			}

			if(this.J(data, offset) == 162) {
				oB sourceWrapper = new oB();
				sourceWrapper.k(162);
				offset = sourceWrapper.f(data, offset);
				S = new dNc();
				S.n(sourceWrapper.dme);
			}

			m = true;
			return offset;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			if(!V.U.Q.Equals("1.3.14.3.2.26")) {
				kJ hashEncoded = new kJ();
				V.Na(hashEncoded);
				hashEncoded.V(160);
				content.e(hashEncoded.LE());
			}

			// b's identifier, reached through b.U.U.Q, is compared with the same default OID as
			// V's.
			if(!b.U.U.Q.Equals("1.3.14.3.2.26")) {
				kJ maskEncoded = new kJ();
				b.Na(maskEncoded);
				maskEncoded.V(161);
				content.e(maskEncoded.LE());
			}

			// The [2] part is written only when its algorithm identifier is set.
			if(!string.IsNullOrEmpty(S.U.Q)) {
				kJ sourceEncoded = new kJ();
				S.Na(sourceEncoded);
				sourceEncoded.V(162);
				content.e(sourceEncoded.LE());
			}
			content.V(dmd);
			output.e(content.LE());
		}
	}

}
