namespace ipw240P {
	/// <summary>
	/// Entry whose second field depends on the version: dNT for 0, dod for 2, nothing otherwise.
	/// </summary>
	sealed class doM : oB {
		internal doJ U = new doJ();
		internal dNT f = new dNT();
		internal dod mmr = new dod();
		internal dNg R = new dNg();
		internal dNz Q = new dNz();
		public doM() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			U.Na(content);
			if(U.V == 0) {
				f.Na(content);
			}
			else if(U.V == 2) {
				mmr.Na(content);
			}

			R.Na(content);
			this.Q.Na(content);
			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = U.f(data, offset);
			if(!U.m)
				return offset;

			if(U.V == 0) {
				offset = f.f(data, offset);
				if(!f.m)
					return offset;
			}
			else if(U.V == 2) {
				offset = mmr.f(data, offset);
				if(!mmr.m)
					return offset;
			}

			offset = R.f(data, offset);
			if(!R.m)
				return offset;

			offset = this.Q.f(data, offset);
			if(!this.Q.m)
				return offset;

			offset = w(data, offset);
			return offset;
		}
	}

}
