/*
 * Encodes and decodes a SEQUENCE of a dNH identifier followed by a dNN set of values. Decoding
 * reads them in order, and Na finishes with Li() rather than V(dmd).
 */
namespace ipw240P {
	class dNo : oB {
		internal dNH b = new dNH();
		internal dNN V = new dNN();
		public dNo() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			b.Na(content);
			V.Na(content);
			content.Li();
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = b.f(data, offset);
			if(!b.m)
				return offset;

			offset = V.f(data, offset);
			if(!V.m)
				return offset;

			offset = w(data, offset);
			return offset;
		}
	}

}
