/*
 * Encodes and decodes a sequence whose identifier Q chooses the class of mmn's inner value. An
 * optional set mmo follows only when tag 49, the ASN.1 SET tag, comes next. If Q matches none of
 * the three listed OIDs, mmn is not read at all.
 */
namespace ipw240P {
	using System;

	sealed class dBL : oB {
		internal dBz Q = new dBz();
		internal doQ mmn = new doQ(160);
		internal dNd mmo = new dNd();
		private bool attributesChecked = false;
		public dBL() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			this.Q.Na(content);
			mmn.Na(content);
			if(mmo.o()) {
				// k(49) is applied before every write, matching the tag that CheckAttributes
				// requires when decoding.
				mmo.k(49);
				mmo.Na(content);
			}

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override int I(byte[] data, int offset) {
			offset = this.Q.f(data, offset);
			if(!this.Q.m)
				return offset;

			// Each branch passes a fresh instance to R, but doQ.R keeps it only on the first call.
			// A resumed decode therefore continues with the object it started with.
			if(this.Q.Q.Equals("1.2.840.113549.1.12.10.1.2")) {
				offset = mmn.R(data, offset, new dNe());
				if(!mmn.m)
					return offset;
			}
			else if(this.Q.Q.Equals("1.2.840.113549.1.12.10.1.3")) {
				offset = mmn.R(data, offset, new dNu());
				if(!mmn.m)
					return offset;
			}
			else if(this.Q.Q.Equals("1.2.840.113549.1.12.10.1.1")) {
				offset = mmn.R(data, offset, new dNM());
				if(!mmn.m)
					return offset;
			}

			if(offset < data.Length) {
				if(!attributesChecked) {
					CheckAttributes(data, offset);
				}

				if(mmo.o()) {
					offset = mmo.f(data, offset);
				}
			}

			offset = w(data, offset);
			return offset;
		}

		private void CheckAttributes(byte[] data, int offset) {
			if(this.J(data, offset) == 49)
				mmo.P(true);
			else
				mmo.P(false);

			attributesChecked = true;
		}
	}

}
