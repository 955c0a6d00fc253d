/*
 * Holds a SEQUENCE (tag 48) of dBL items. yU supplies a new dBL for each decoded element, and Na
 * throws dxQ 222 for an item of any other type.
 */
namespace ipw240P {
	using System;

	sealed class dBg : oI {
		public dBg() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			for(int i = 0; i < V.Count; i++) {
				if(!(V[i] is dBL))
					throw new dxQ(222, "Type validation error in SafeContents.");

				((dBL)V[i]).Na(content);
			}

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override oB yU() {
			return new dBL();
		}
	}

}
