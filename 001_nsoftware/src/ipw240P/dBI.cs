/*
 * Encodes and decodes a sequence of B, then b, then an optional mml. Whether mml is present is
 * decided once while decoding, by whether the next tag equals 2, the ASN.1 INTEGER tag. Decoding
 * stops at the first child whose m flag is still false.
 */
namespace ipw240P {
	sealed class dBI : oB {
		internal drF B = new drF();
		internal oW b = new oW();
		internal @or mml = new @or();
		private bool iterationsChecked = false;
		public dBI() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			B.Na(content);
			b.Na(content);
			if(mml.o()) {
				mml.Na(content);
			}

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = B.f(data, offset);
			if(!B.m)
				return offset;

			offset = b.f(data, offset);
			if(!b.m)
				return offset;

			// The check waits until at least one byte follows b. The flag keeps a resumed decode
			// from testing the tag again at a later offset.
			if(!iterationsChecked) {
				if(!(offset < data.Length))
					return offset;

				CheckIterations(data, offset);
			}

			if(mml.o()) {
				offset = mml.f(data, offset);
			}

			offset = w(data, offset);
			return offset;
		}

		private void CheckIterations(byte[] data, int offset) {
			mml.P(this.J(data, offset) == 2);
			iterationsChecked = true;
		}
	}

}
