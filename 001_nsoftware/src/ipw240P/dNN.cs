/*
 * Holds a SET (tag 49) of values of any oB type. yU creates a plain oB for each element read, and
 * Na throws dxQ 222 for any item that is not an oB.
 */
namespace ipw240P {
	using System;

	sealed class dNN : oI {
		public dNN() {
			dmd = 49;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			for(int i = 0; i < V.Count; i++) {
				if(!(V[i] is oB))
					throw new dxQ(222, "Type validation error in SetOfAttributeValues.");

				((oB)V[i]).Na(content);
			}

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override oB yU() {
			return new oB();
		}
	}

}
