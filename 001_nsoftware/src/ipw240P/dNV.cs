/*
 * Encodes and decodes a SEQUENCE of Q (oW) followed by U (@or). Decoding reads them in that order
 * and returns early while either one is incomplete.
 */
namespace ipw240P {
	sealed class dNV : oB {
		internal oW Q = new oW();
		internal @or U = new @or();
		public dNV() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			this.Q.Na(content);
			U.Na(content);
			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = this.Q.f(data, offset);
			if(!this.Q.m)
				return offset;

			offset = U.f(data, offset);
			if(!U.m)
				return offset;

			offset = w(data, offset);
			return offset;
		}
	}

}
