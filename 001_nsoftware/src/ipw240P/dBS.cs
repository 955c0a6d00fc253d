/*
 * Encodes and decodes a sequence of Q, then mmj, then an optional dBI b. b is taken as present
 * when tag 48 (SEQUENCE) follows mmj.
 */
namespace ipw240P {
	sealed class dBS : oB {
		internal doJ Q = new doJ();
		internal doN mmj = new doN();
		internal dBI b = new dBI();
		private bool macDataChecked = false;
		public dBS() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			this.Q.Na(content);
			mmj.Na(content);
			if(b.o()) {
				b.Na(content);
			}

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = this.Q.f(data, offset);
			if(!this.Q.m)
				return offset;

			offset = mmj.f(data, offset);
			if(!mmj.m)
				return offset;

			if(!macDataChecked) {
				// When no byte is left, b is marked absent but macDataChecked stays false. A later
				// call with more data then tests the tag again.
				if(!(offset < data.Length))
					b.P(false);
				else
					CheckMacData(data, offset);
			}

			if(b.o()) {
				offset = b.f(data, offset);
			}

			offset = w(data, offset);
			return offset;
		}

		private void CheckMacData(byte[] data, int offset) {
			if(this.J(data, offset) == 48)
				b.P(true);

			macDataChecked = true;
		}
	}

}
