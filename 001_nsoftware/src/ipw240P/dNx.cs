/*
 * Encodes and decodes a SEQUENCE of b (@or) followed by h (oW). Decoding reads them in that order
 * and returns early while either one is incomplete.
 */
namespace ipw240P {
	sealed class dNx : oB {
		internal @or b = new @or();
		internal oW h = new oW();
		public dNx() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			b.Na(content);
			h.Na(content);
			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = b.f(data, offset);
			if(!b.m)
				return offset;

			offset = h.f(data, offset);
			if(!h.m)
				return offset;

			offset = w(data, offset);
			return offset;
		}
	}

}
