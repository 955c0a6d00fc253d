/*
 * Holds a SET (tag 49) of dNB items. yU supplies a new dNB for each element, and Na throws dxQ 222
 * for an item of any other type.
 */
namespace ipw240P {
	using System;

	sealed class dNy : oI {
		public dNy() {
			dmd = 49;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			for(int i = 0; i < V.Count; i++) {
				if(!(V[i] is dNB))
					throw new dxQ(222, "Type validation error in RDNSequence.");

				((dNB)V[i]).Na(content);
			}

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override oB yU() {
			return new dNB();
		}
	}

}
