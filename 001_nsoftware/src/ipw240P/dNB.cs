/*
 * Encodes and decodes a dNH identifier V followed by a value U of any type. U is set up with
 * q(false) and has b() called once it is decoded. Na finishes with Li() rather than V(dmd).
 */
namespace ipw240P {
	sealed class dNB : oB {
		internal dNH V = new dNH();
		internal oB U = new oB();
		public dNB() {
			dmd = 48;
			U.q(false);
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			V.Na(content);
			U.Na(content);
			content.Li();
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = V.f(data, offset);
			if(!V.m)
				return offset;

			offset = U.f(data, offset);
			if(!U.m)
				return offset;

			U.b();
			offset = w(data, offset);
			return offset;
		}
	}

}
