/*
 * Encodes and decodes a SEQUENCE of a dNk followed by a dNW. Both fields keep copies of the bytes
 * they decoded, and their Na writes those copies back when present.
 */
namespace ipw240P {
	sealed class dNT : oB {
		internal dNk b = new dNk();
		internal dNW A = new dNW();
		public dNT() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			b.Na(content);
			A.Na(content);
			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = b.f(data, offset);
			if(!b.m)
				return offset;

			offset = A.f(data, offset);
			if(!A.m)
				return offset;

			offset = w(data, offset);
			return offset;
		}
	}

}
