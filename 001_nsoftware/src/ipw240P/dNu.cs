/*
 * Encodes and decodes a SEQUENCE of a dNa identifier and a [0] value Q. Q is read as a dNF only
 * for the "1.2.840.113549.1.9.22.1" identifier and is skipped for any other.
 */
namespace ipw240P {
	using System;

	sealed class dNu : oB {
		internal dNa V = new dNa();
		internal doQ Q = new doQ(160);
		public dNu() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			V.Na(content);
			this.Q.Na(content);
			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = V.f(data, offset);
			if(!V.m)
				return offset;

			if(V.Q.Equals("1.2.840.113549.1.9.22.1")) {
				offset = this.Q.R(data, offset, new dNF());
				if(!this.Q.m)
					return offset;
			}

			offset = w(data, offset);
			return offset;
		}
	}

}
