/*
 * A context-tagged wrapper, tag 160 unless another tag is given, around a single inner value V. V
 * must be set before Na is called.
 */
namespace ipw240P {
	sealed class doQ : oB {
		internal oB V = null;
		public doQ() {
			dmd = 160;
		}

		public doQ(int tag) {
			dmd = tag;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			V.Na(content);
			content.V(dmd);
			output.e(content.LE());
		}

		public override int f(byte[] data, int offset) {
			if(m)
				return offset;

			offset = base.f(data, offset);
			if(V == null)
				V = new oB();

			offset = V.f(data, offset);
			if(!V.m)
				return offset;

			offset = w(data, offset);
			return offset;
		}

		/// <summary>
		/// value is kept only while V is still null, so a resumed call continues with the object
		/// from the first call. A V that has already finished is not read again.
		/// </summary>
		public int R(byte[] data, int offset, oB value) {
			offset = base.f(data, offset);
			if(V == null)
				V = value;

			if(!V.m) {
				offset = V.f(data, offset);
				if(!V.m)
					return offset;
			}

			offset = w(data, offset);
			return offset;
		}

		/// <summary>
		/// Returns offset unchanged and leaves the contents to V.
		/// </summary>
		protected internal override int I(byte[] data, int offset) {
			return offset;
		}
	}

}
