/*
 * Holds a SEQUENCE (tag 48) of dNy items. yU supplies a new dNy for each element, and Na throws
 * dxQ 222 for an item of any other type.
 */
namespace ipw240P {
	using System;

	sealed class dNP : oI {
		public dNP() {
			dmd = 48;
		}

		public override void Na(kJ output) {
			kJ content = new kJ();
			for(int i = 0; i < V.Count; i++) {
				if(!(V[i] is dNy))
					throw new dxQ(222, "Type validation error in RDNSequence.");

				((dNy)V[i]).Na(content);
			}

			content.V(dmd);
			output.e(content.LE());
		}

		protected internal override oB yU() {
			return new dNy();
		}
	}

}
