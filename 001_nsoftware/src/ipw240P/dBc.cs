/*
 * Holds a SEQUENCE (tag 48) of doN items. yU supplies a new doN for each decoded element, and Na
 * throws dxQ 222 for an item of any other type.
 */
namespace ipw240P {
	using System;

	sealed class dBc : oI {
		public dBc() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			for(int i = 0; i < V.Count; i++) {
				if(!(V[i] is doN))
					throw new dxQ(222, "Type validation error in ContentInfos.");

				((doN)V[i]).Na(content);
			}

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override oB yU() {
			return new doN();
		}
	}

}
