/*
 * Decodes a dNP while keeping a copy of exactly the bytes V consumed, possibly gathered over
 * several calls. Na writes that copy with th instead of re-encoding V.
 */
namespace ipw240P {
	sealed class dNk : oB {
		internal byte[] mmq = null;
		internal dNP V = new dNP();
		public override void Na(kJ output) {
			if(mmq != null)
				output.th(mmq);
			else
				V.Na(output);
		}

		public override int f(byte[] data, int offset) {
			if(m)
				return offset;

			int start = offset;
			offset = V.f(data, offset);
			if(mmq == null) {
				mmq = dxa.s(data, start, offset - start);
			}
			else {
				// A resumed call appends to the saved bytes; for example, 10 bytes already kept
				// plus 5 newly consumed give a 15-byte copy.
				byte[] combined = new byte[mmq.Length + (offset - start)];
				MM.O(mmq, 0, combined, 0, mmq.Length);
				MM.O(data, start, combined, mmq.Length, offset - start);
				mmq = combined;
			}

			m = V.m;
			return offset;
		}
	}

}
