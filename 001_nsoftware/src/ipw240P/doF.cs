/*
 * Extends doa with an optional [1] set R (dNr), a field mmt and an optional [2] mmu, all read
 * after doa's b, Q and mms. Presence of R and of mmu is each decided once, from the tag found at
 * that position.
 */
namespace ipw240P {
	sealed class doF : doa {
		internal dNr R = new dNr();
		internal oW mmt = new oW();
		internal oN mmu = new oN();
		private bool attributesChecked = false;
		private bool trailerChecked = false;
		public doF() {
			// Both constructors start R and mmu absent, with tags 161 and 162. A new object
			// therefore writes neither of them until P(true) is called.
			R.P(false);
			R.dmd = 161;
			mmu.P(false);
			mmu.dmd = 162;
		}

		public doF(dQM processor) : base(processor) {
			R.P(false);
			R.dmd = 161;
			mmu.P(false);
			mmu.dmd = 162;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			base.b.Na(content);
			this.Q.Na(content);
			mms.Na(content);
			if(R.o()) {
				// k(161) is applied again before writing, matching the tag that b(data, offset)
				// looks for when decoding.
				R.k(161);
				R.Na(content);
			}

			mmt.Na(content);
			if(mmu.o()) {
				mmu.k(162);
				mmu.Na(content);
			}

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = base.b.f(data, offset);
			if(!base.b.m)
				return offset;

			offset = this.Q.f(data, offset);
			if(!this.Q.m)
				return offset;

			offset = mms.f(data, offset);
			if(!mms.m)
				return offset;

			if(!attributesChecked) {
				// At least one byte must be available before the [1] test, so the test is never
				// made against data that has not arrived.
				if(!(offset < data.Length))
					return offset;

				b(data, offset);
			}

			if(R.o()) {
				offset = R.f(data, offset);
				if(!R.m)
					return offset;
			}

			offset = mmt.f(data, offset);
			if(!mmt.m)
				return offset;

			// mmu is tested only when bytes remain after mmt; if the data ends there, mmu keeps
			// its current presence setting.
			if(offset < data.Length) {
				if(!trailerChecked) {
					X(data, offset);
				}

				if(mmu.o()) {
					offset = mmu.f(data, offset);
					if(!mmu.m)
						return offset;
				}
			}

			offset = w(data, offset);
			return offset;
		}

		protected internal void b(byte[] data, int offset) {
			if(this.J(data, offset) == 161)
				R.P(true);
			else
				R.P(false);

			attributesChecked = true;
		}

		protected internal void X(byte[] data, int offset) {
			if(this.J(data, offset) == 162)
				mmu.P(true);
			else
				mmu.P(false);

			trailerChecked = true;
		}
	}

}
