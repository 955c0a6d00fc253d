/*
 * Holds a SET (tag 49) of dNo items. It also keeps the element's value bytes in dme and, when dmh
 * is set, the element's tag-and-length header bytes in mmp.
 */
namespace ipw240P {
	using System;

	sealed class dNr : oI {
		internal byte[] mmp = null;
		public dNr() {
			dmd = 49;
		}

		public override int f(byte[] data, int offset) {
			int result = base.f(data, offset);
			if(dmh && mmp == null) {
				// The byte after the tag is the length. If its high bit is set, the low seven bits
				// count the length bytes that follow, so 31 82 01 20 keeps 2 + 2 = 4 bytes; the
				// short form 31 10 keeps two.
				int lengthByte = data[offset + 1]&0xFF;
				if((lengthByte & 0x80) > 0) {
					lengthByte &= ~(128);
					mmp = new byte[2 + lengthByte];
					for(int index = 0; index < mmp.Length; index++)
						mmp[index] = data[offset + index];
				}
				else {
					mmp = new byte[]{data[offset], data[offset + 1]};
				}
			}

			return result;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			for(int i = 0; i < V.Count; i++) {
				if(!(V[i] is dNo))
					throw new dxQ(222, "Type validation error in SetOfAttributeValues.");

				((dNo)V[i]).Na(content);
			}

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			dme = dxa.s(data, offset, dmg);
			return base.I(data, offset);
		}

		protected internal override oB yU() {
			return new dNo();
		}
	}

}
