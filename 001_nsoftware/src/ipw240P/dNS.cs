/*
 * Encodes and decodes a SEQUENCE of O (oW) followed by V (@or). Decoding reads them strictly in
 * that order and returns early while either one is incomplete.
 */
namespace ipw240P {
	sealed class dNS : oB {
		internal oW O = new oW();
		internal @or V = new @or();
		public dNS() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			O.Na(content);
			V.Na(content);
			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = O.f(data, offset);
			if(!O.m)
				return offset;

			offset = V.f(data, offset);
			if(!V.m)
				return offset;

			offset = w(data, offset);
			return offset;
		}
	}

}
