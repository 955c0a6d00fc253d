namespace ipw240P {
	/// <summary>
	/// Integer that keeps its raw content so writing reproduces the input bytes.
	/// </summary>
	sealed class dNW : oy {
		internal byte[] Q = null;
		public override void Na(kJ output) {
			if(this.Q != null) {
				output.F(this.Q, dmd);
			}
			else {
				base.Na(output);
			}
		}

		protected internal override int I(byte[] data, int offset) {
			if(dmg > 0)
				this.Q = dxa.s(data, offset, dmg);

			return base.I(data, offset);
		}
	}

}
